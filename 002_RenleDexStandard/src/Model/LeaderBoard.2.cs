using SQLiteNetExtensions.Attributes;
using SQLite;
using System.Text.Json.Serialization;

namespace RenleDex.Standard.Model
{
}
