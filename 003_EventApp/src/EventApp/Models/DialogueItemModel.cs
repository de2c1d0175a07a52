namespace EventApp.Models
{
    /// <summary>
    /// A dialogue item as the dialogue screens show it.
    /// </summary>
    public class DialogueItemModel
    {
        public bool ShowCorrectFeedbackToClients { get; set; }

        /// <summary>
        /// Hash of the correct option of a pick-correct item.
        /// </summary>
        public string NotificationCorrectOption { get; set; }
    }
}
