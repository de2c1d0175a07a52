namespace EventApp
{
    /// <summary>
    /// One interest of a participant, as the profile lists it.
    /// </summary>
    public class ParticipantInterestBaseClass
    {
        public int Id { get; set; }
        public string title { get; set; }
        public int EventId { get; set; }
        public int participantId { get; set; }
    }
}
