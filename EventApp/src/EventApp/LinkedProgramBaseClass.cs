namespace EventApp
{
    /// <summary>
    /// A session linked to an information item or a session: its id and title, as listed under
    /// the item.
    /// </summary>
    public class LinkedProgramBaseClass
    {
        public int Id { get; set; }
        public string LinkedProgramTitle { get; set; }
    }
}
