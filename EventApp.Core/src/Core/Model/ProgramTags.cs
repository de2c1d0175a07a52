/*
 * Links a program to a tag, one row per pair.
 */
using SQLite;

namespace EventApp.Core.Model
{
    public class ProgramTags
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int programId { get; set; }
        public int tagId { get; set; }
    }
}
