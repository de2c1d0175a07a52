namespace EventApp
{
    /// <summary>
    /// One row of the participant search: the participant's id with the texts the row shows.
    /// </summary>
    public class ParticipantBaseClass
    {
        public int ParticipantId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string IconUrl { get; set; }
    }
}
