namespace EventApp.Models
{
    /// <summary>
    /// Whether a pick-correct item shows its feedback, and which option is the correct one.
    /// </summary>
    public class PickCorrectFeedbackUI
    {
        public bool IsVisible { get; set; }

        public string CorrectOptionHash { get; set; }
    }
}
