namespace EventApp
{
    /// <summary>
    /// An item linked to a session or information page, by id and title.
    /// </summary>
    public class LinkedProgramBaseClass
    {
        public int Id { get; set; }
        public string LinkedProgramTitle { get; set; }
    }
}
