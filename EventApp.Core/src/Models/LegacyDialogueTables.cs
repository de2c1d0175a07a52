/*
 * Declares SQLite tables for dialogues (polls and questions), their answer options, scale labels,
 * and evaluation questions with the answers given to them. The tables hold ids of their parents as
 * plain integer columns with no relationship attributes. Joining rows, and removing children when
 * a parent goes, is therefore left to the code that queries them.
 */
using System;
using SQLite;

namespace EventApp.Models
{
    /// <summary>
    /// Pre-v45 dialogue row. Its options and scale dimensions are separate tables joined by
    /// NotificationId.
    /// </summary>
    public class Dialogue
    {
        /// <summary>
        /// The server's notification id is the key, and option and scale rows point back to it.
        /// </summary>
        [PrimaryKey]
        public int NotificationId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Created is required, while PublishedUTCDate may be NULL when no publish time is known.
        /// </summary>
        public DateTime Created { get; set; }
        public DateTime? PublishedUTCDate { get; set; }
        public string NotificationType { get; set; }
        public string NotificationGroup { get; set; }
        public int SortOrder { get; set; }
        public string Group { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Code { get; set; }
        public string ImageUrl { get; set; }
        public bool EnableClientShowResults { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        /// <summary>
        /// Kept only on the device, next to the server's fields in the same row.
        /// </summary>
        public bool isRead { get; set; }
        /// <summary>
        /// Holds the participant's free-text answer for text-type dialogues.
        /// </summary>
        public string TextAnswer { get; set; }
        public bool IsRespondOnlyOnce { get; set; }
        public bool IsAllowNoResponse { get; set; }
        /// <summary>
        /// Refers by plain integer to a parent questionnaire; no attribute enforces the link.
        /// </summary>
        public int ParentQuestionnaireId { get; set; }
        public int IndentityId { get; set; }
        public bool ShowCorrectFeedbackToClients { get; set; }
        public string NotificationCorrectOption { get; set; }
    }

    /// <summary>
    /// IsSelected is stored as an integer; 1 means selected.
    /// </summary>
    public class NotificationOptions
    {
        [PrimaryKey]
        public int NotificationItemId { get; set; }
        public int NotificationId { get; set; }
        public string Text { get; set; }
        public int IsSelected { get; set; }
        /// <summary>
        /// The initial rank is where the option starts; the given rank is where the participant
        /// placed it.
        /// </summary>
        public int NotificationItemInitialRank { get; set; }
        public int NotificationItemGivenRank { get; set; }
        public int GivenScaleValue { get; set; }
    }

    public class ScaleStatementDimensions
    {
        /// <summary>
        /// The server's id is the key; NotificationId groups the labels under their dialogue.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public int NotificationId { get; set; }
        public string Label { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Pre-v47 evaluation question and the answers given per program item.
    /// </summary>
    public class EvaluationQuestion
    {
        /// <summary>
        /// The question's server id, which answer rows repeat in their own EQID column.
        /// </summary>
        [PrimaryKey]
        public int EQID { get; set; }
        public int SortOrder { get; set; }
        public string Question { get; set; }
        public string Type { get; set; }
        public bool Anynomous { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Required, so it always holds a date.
        /// </summary>
        public DateTime Modified { get; set; }
    }

    public class EvaluationQuestionAnswer
    {
        /// <summary>
        /// The database assigns the id. Nothing here stops two answers for the same question and
        /// program item; only the calling code can keep them unique.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EQID { get; set; }
        public int ProgramItemID { get; set; }
        public string Answer { get; set; }
    }
}
