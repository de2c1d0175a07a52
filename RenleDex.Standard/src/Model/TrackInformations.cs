using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A programme track, stored per event; NoOfItems is counted locally from the programme list.
    /// </summary>
    public class TrackInformations
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        public string TrackColor { get; set; }
        public int NoOfItems { get; set; }
    }
}
