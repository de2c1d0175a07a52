namespace EventApp
{
    /// <summary>
    /// One interest row: its title, the interest's id and whether the participant has picked it.
    /// </summary>
    public class InterestBaseClass
    {
        public int listId { get; set; }
        public string InterestsTitle { get; set; }
        public bool Selected { get; set; }
    }
}
