/*
 * Database access exposing one call that returns a Participant record.
 */
using RenleDex.Standard.Model;

namespace EventApp.Core.Interfaces
{
    public interface IDBManager
    {
        Participant GetMyInfo();

    }
}
