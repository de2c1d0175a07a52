namespace EventApp
{
    /// <summary>
    /// One row of the participant's own information: a key and its text.
    /// </summary>
    public class MyInformationBaseClass
    {
        public int Id { get; set; }
        public int participantId { get; set; }
        public string KeyValue { get; set; }
        public string KeyInformation { get; set; }
    }
}
