/*
 * A track within an event with a name, icon and color; NoOfItems is held in memory only and is not
 * stored.
 */
using SQLite;

namespace EventApp.Core.Model
{
    public class ProgramTrack
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int trackId { get; set; }
        public string Name { get; set; }
        public int eventId { get; set; }
        public string IconUrl { get; set; }
        [Ignore]
        public int NoOfItems { get; set; }
        public string TrackColor { get; set; }

    }
}
