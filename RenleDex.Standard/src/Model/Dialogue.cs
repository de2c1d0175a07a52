/*
 * Dialogue data (notifications and questions) received as JSON and cached in SQLite. Dialogue
 * carries one fetch result: its request time, new or changed notifications, and the ids of deleted
 * ones. Each Notification owns options, dimensions and linked items through cascading one-to-many
 * relations whose children hold NotificationId foreign keys, while sub-questions exist only in
 * memory. The response classes hold answers (chosen options, free text, ranks and scale values),
 * and their list parts are kept out of the SQLite table.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class Dialogue
    {
        public DateTime RequestTime { get; set; }
        public List<Notification> Notifications { get; set; }
        public List<int> DeletedNotifications { get; set; }
    }


    public class Notification
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int eventId { get; set; }
        public DateTime Modififed { get; set; }
        public DateTime Created { get; set; }
        public string NotificationType { get; set; }
        /// <summary>
        /// Parsed from the NotificationType string on each read with Enum.Parse, which here is
        /// case-sensitive and throws for null or an unknown name. The setter discards its value, so
        /// assigning Type changes nothing; set NotificationType instead.
        /// </summary>
        public NotificationType Type { get { return (NotificationType)Enum.Parse(typeof(NotificationType), this.NotificationType); } set { } }
        public string NotificationGroup { get; set; }
        public string CreatedBy { get; set; }
        public bool IsRespondOnlyOnce { get; set; }
        public bool IsAllowNoResponse { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<NotificationOption> NotificationOptions { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<NotificationDimension> NotificationDimensions { get; set; }
        public int SortOrder { get; set; }
        public bool EnableClientShowResults { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ImageUrl { get; set; }
        public string Group { get; set; }
        public string Code { get; set; }
        public int ParentQuestionnaireId { get; set; }
        /// <summary>
        /// Not stored in SQLite; nested questions live only on the in-memory object.
        /// </summary>
        [Ignore]
        public List<Notification> QuestionSubNotifications { get; set; }
        public bool IsRead { get; set; }
        public bool IsAnswered { get; set; }
        public int IdentityIndex { get; set; }
        public string TextAnswer { get; set; }
        public DateTime? PublishedUTCDate { get; set; }
        public bool ShowCorrectFeedbackToClients { get; set; }
        public string NotificationCorrectOption { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<NotificationLinkedItems> NotificationLinkedItems { get; set; }
    }


    public class NotificationDimension
    {

        [PrimaryKey]
        public int Id { get; set; }
        public string NotificationDimensionLabel { get; set; }
        public int NotificationDimensionValue { get; set; }
        /// <summary>
        /// Left out of JSON; holds the parent Notification's Id for the cascading relation.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [ForeignKey(typeof(Notification))]
        public int NotificationId { get; set; }
    }

    public class NotificationOption
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Text { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Plays the same foreign key role as in NotificationDimension.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [ForeignKey(typeof(Notification))]
        public int NotificationId { get; set; }

        // this will be useful when user select the multiple option and we need to post all the selectede value with notificationOption ID on feedback.
        public bool IsSelected { get; set; }
        /// <summary>
        /// The initial rank, given rank and given scale value hold ranking and scale answers on the
        /// option itself.
        /// </summary>
        public int NotificationItemInitialRank { get; set; }
        public int NotificationItemGivenRank { get; set; }
        public int GivenScaleValue { get; set; }
    }

    public class QuestionSubNotification
    {

        /// <summary>
        /// SQLite assigns this key on insert, unlike Notification's plain primary key. CreatedBy,
        /// Group and Code are object-typed here, while Notification uses strings for them.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime Modififed { get; set; }
        public DateTime Created { get; set; }
        public string NotificationType { get; set; }
        public string NotificationGroup { get; set; }
        public object CreatedBy { get; set; }
        public bool IsRespondOnlyOnce { get; set; }
        public bool IsAllowNoResponse { get; set; }
        public List<NotificationOption> NotificationOptions { get; set; }
        public List<NotificationDimension> NotificationDimensions { get; set; }
        public int SortOrder { get; set; }
        public bool EnableClientShowResults { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ImageUrl { get; set; }
        public object Group { get; set; }
        public object Code { get; set; }
        public int ParentQuestionnaireId { get; set; }
        public List<QuestionSubNotification> QuestionSubNotifications { get; set; }
    }

    public class NotificationLinkedItems
    {
        [PrimaryKey]
        public int Id { get; set; }

        [ForeignKey(typeof(Notification))]
        public int NotificationId { get; set; }

        public int EntityId { get; set; }

        public int EntityType { get; set; }


        /// <summary>
        /// Casts the stored int directly. A C# enum cast does no range check, so a number with no
        /// matching EntityType member still yields an enum value.
        /// </summary>
        public EntityType Type { get { return (EntityType)this.EntityType; } }
    }

    public class DialogueOptionsResponse
    {
        /// <summary>
        /// Local auto-increment key, left out of JSON so it is not sent with the response.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Newtonsoft.Json.JsonIgnore]
        public int Id { get; set; }
        public int NotificationId { get; set; }
        /// <summary>
        /// OptionIds and the scaling and ranking lists are not SQLite columns, so only
        /// NotificationId and Text are persisted, while JSON carries all of them.
        /// </summary>
        [Ignore]
        public List<int> OptionIds { get; set; }
        public string Text { get; set; }

        [Ignore]
        public List<ScalingDialougeResponse> scalingDialougeResponses { get; set; }

        [Ignore]
        public List<RankingDialougeResponse> rankingDialougeResponses { get; set; }
    }

    /// <summary>
    /// One ranking answer: an item id and the rank given to it.
    /// </summary>
    public class RankingDialougeResponse
    {
        public int NotificationItemId { get; set; }
        public int NotificationItemRank { get; set; }
    }

    public class ScalingDialougeResponse
    {
        public int NotificationItemId { get; set; }
        public int NotificationItemValue { get; set; }
    }

    /// <summary>
    /// Free-text answer with a local auto-increment key that is hidden from JSON.
    /// </summary>
    public class DialogueTextResponse
    {
        [PrimaryKey]
        [AutoIncrement]
        [Newtonsoft.Json.JsonIgnore]
        public int id { get; set; }
        public string text { get; set; }
        public int notificationid { get; set; }
    }

  


}
