using System;
using System.Collections.Generic;
using RenleDex.Standard.Model;

namespace EventApp.Models
{
    /// <summary>
    /// A dialogue item as the dialogue screens show it: a notification of the event, or a folder of
    /// them (DialogueType ItemFolder).
    /// </summary>
    public class DialogueItemModel
    {
        public int DialogueItemId { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// The notification's type name (ScalingAction, RankingAction, TextAction, ...).
        /// </summary>
        public string DialogueType { get; set; }
        public bool IsAnswered { get; set; }

        /// <summary>
        /// The number of a questionnaire's questions; -1 for other items.
        /// </summary>
        public int SubItemsCount { get; set; }
        public string ItemFolderName { get; set; }
        public bool IsItemInsideFolder { get; set; }
        public bool IsRead { get; set; }
        public DateTime PublishedUTCDate { get; set; }

        /// <summary>
        /// How long ago it was published, as shown and as read aloud.
        /// </summary>
        public string PublishedTime { get; set; }
        public string SpeakableText { get; set; }

        /// <summary>
        /// The secret code that opens the item; empty for none.
        /// </summary>
        public string Code { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Description { get; set; }
        public bool EnableClientShowResults { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public bool IsRespondOnlyOnce { get; set; }
        public bool IsAllowNoResponse { get; set; }
        public int ParentQuestionnaireId { get; set; }

        /// <summary>
        /// The user's answer to a text item.
        /// </summary>
        public string UserEnteredText { get; set; }

        /// <summary>
        /// Set when the user closed the item's anonymity notice (its cross).
        /// </summary>
        public bool IsCrossClicked { get; set; }
        public List<NotificationLinkedItems> NotificationLinkedItems { get; set; }

        public bool ShowCorrectFeedbackToClients { get; set; }

        /// <summary>
        /// Hash of the correct option of a pick-correct item.
        /// </summary>
        public string NotificationCorrectOption { get; set; }
    }
}
