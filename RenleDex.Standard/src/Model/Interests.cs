/*
 * Event interests stored in SQLite under local autoincrement ids, the interests a participant has
 * chosen, and the request body that sends chosen interest names.
 */
using SQLite;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class Interest
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }

    }

    public class ParticipantInterest
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// [Ignore] keeps InterestId out of the table, so after a database round trip it reads back
        /// as zero.
        /// </summary>
        [Ignore]
        public int InterestId { get; set; }
        public int ParticipantId { get; set; }
        public int EventId { get; set; }
        public string Title { get; set; }
    }

    public class InterestsSetRequestModel
    {
        public int participantId { get; set; }
        public List<string> selectedInterests { get; set; }
    }
}
