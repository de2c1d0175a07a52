using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Models
{
    /// <summary>
    /// Pre-v43 application and event tables. The version chain reads them, copies them into the
    /// shared model's tables and drops them.
    /// </summary>
    public class ApplicationInfo
    {
        [PrimaryKey]
        public int AppId { get; set; }
        public string AppName { get; set; }
        public string AuthenticationMode { get; set; }
        public string StartBackgroundImageUri { get; set; }
        public string StartBackgroundColor { get; set; }
        public string StartForegroundColor { get; set; }
        public string BrandPageImageUri { get; set; }
        public string LogoUri { get; set; }
        public string LogoUriDarkMode { get; set; }
        public string IconUrl { get; set; }
        public string AdMode { get; set; }
        public string IntroductionText { get; set; }
        public int ColorProfileId { get; set; }
        public string ColorTopNavBackgroundColor { get; set; }
        public string ColorTopNavForegroundColor { get; set; }
        public string ColorMenuBackgroundColor { get; set; }
        public string ColorMenuForegroundColor { get; set; }
        public string ColorLogoUri { get; set; }
        public string DetailPageColorTheme { get; set; }
        public bool AskForParticipantDetailsUponRegistration { get; set; }
        public bool DisplayPoweredByRenleDex { get; set; }
        public bool EnableMessaging { get; set; }
        public bool EnableActivityFeed { get; set; }
        public bool EnableAppRatingFeature { get; set; }
    }

    public class ApplicationInstanceTags
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ApplicationInstanceId { get; set; }
        public string TagName { get; set; }
    }

    /// <summary>
    /// The current event's menu record, richer than the event list entries.
    /// </summary>
    public class MenuEvents
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string ListLogoUrl { get; set; }
        public bool IsCurrent { get; set; }
        public bool RequiresApplicationCode { get; set; }
        public string TimeZoneIanaName { get; set; }
        public string TimeZoneDotNetId { get; set; }
        public bool HasTicket { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public bool EnableNewsFeeds { get; set; }
        public bool EnableMyProgram { get; set; }
        public bool EnableNotes { get; set; }
        public bool EnableMessaging { get; set; }
        public bool EnableMyInformation { get; set; }
        public bool EnableImageArchive { get; set; }
        public bool EnableActivityFeeds { get; set; }
        public bool EnableGamification { get; set; }
        public bool EnableProgram { get; set; }
        public bool EnableInformation { get; set; }
        public bool EnableDialogue { get; set; }
        public bool RequireEventCheckIn { get; set; }
        public bool EnableParticipantList { get; set; }
        public bool EnableUserEditedParticipant { get; set; }
        public bool EnableParticipantSelfCheckIn { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? GamificationLastModifiedDate { get; set; }
        public bool IsArchived { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class Interests
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
    }

    public class EventAdvertisements
    {
        [PrimaryKey]
        public string AdvertisementsId { get; set; }
        public string PageUrl { get; set; }
        public string BannerUrl { get; set; }
    }

    /// <summary>
    /// Meeting state of the event's live stream; one row per event, keyed by the stream's event id.
    /// </summary>
    public class VirtualMeetingEventDetails
    {
        [PrimaryKey, ForeignKey(typeof(Core.Model.LiveStreaming))]
        public int EventId { get; set; }
        public int VirtualMeetingStatus { get; set; }
        public DateTime VirtualMeetingItemStartUTC { get; set; }
        public DateTime VirtualMeetingItemEndUTC { get; set; }
        public DateTime CurrentUTC { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VODEventDetails VODEventDetails { get; set; }
    }

    public class VODEventDetails
    {
        [PrimaryKey, ForeignKey(typeof(VirtualMeetingEventDetails))]
        public int EventId { get; set; }
        public int VodStreamingType { get; set; }
        public int VodDetailId { get; set; }
        public int ApplicationId { get; set; }
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public string EntityTitle { get; set; }
        public string VodType { get; set; }
        public bool IsDeleted { get; set; }
        public string PlayBackUrl { get; set; }
        public string LiveStreamPlayBackUrl { get; set; }
        public int VodVideoDetailId { get; set; }
        public int VodDetailApplicationInstanceId { get; set; }
        public int? LiveStreamId { get; set; }
        public DateTime StorageTillUTCDate { get; set; }
        public DateTime StorageTillDate { get; set; }
        public DateTime PublishUTCDate { get; set; }
        public DateTime PublishDate { get; set; }
        public string VideoUrl { get; set; }
        public string VideoPosterUrl { get; set; }
        public string VideoId { get; set; }
        public string VideoFullUrl { get; set; }
        public string VODLatestStatus { get; set; }
        public bool IsRecorded { get; set; }
        public int? AssetId { get; set; }
        public bool IsLiveVideo { get; set; }
    }

    /// <summary>
    /// Per-event sync timestamps; dropped and recreated at version 8, copied into the requested
    /// time utility from version 45 on.
    /// </summary>
    public class Utility
    {
        [PrimaryKey]
        public int eventId { get; set; }
        public DateTime ProgramDatetime { get; set; }
        public DateTime customCategoryDatetime { get; set; }
        public DateTime NotificationDatetime { get; set; }
        /// <summary>
        /// When the start page's brand items were last fetched for the event.
        /// </summary>
        public DateTime BrandDatetime { get; set; }
        /// <summary>
        /// When the participants were last fetched for the event.
        /// </summary>
        public DateTime ParticipantDatetime { get; set; }
        /// <summary>
        /// When the participant's own information was last fetched for the event.
        /// </summary>
        public DateTime MyInformationDateTime { get; set; }
    }

    /// <summary>
    /// Tables of the older modules that the chain and the initial schema only create.
    /// </summary>
    /// <summary>
    /// An item of the start page, kept for the event it was fetched for, in the server's order.
    /// </summary>
    public class Brand
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int brandId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// How the item answers: TextAction, TextMultipleAnswersOption, ChoiceAction,
        /// MultipleChoiceAction or NoAction.
        /// </summary>
        public string BrandTypeName { get; set; }
        /// <summary>
        /// A page the item opens instead of its own screen.
        /// </summary>
        public string ContentUrl { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public bool EnableResultToShowInApp { get; set; }
        public bool EnableToSelectMultipleOptions { get; set; }
        /// <summary>
        /// The user's own text answer.
        /// </summary>
        public string TextAnswer { get; set; }
    }

    /// <summary>
    /// A choice of a brand item, with whether the user picked it (1) or not (0).
    /// </summary>
    public class BrandOptions
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int subBrandId { get; set; }
        public int brandId { get; set; }
        public string Text { get; set; }
        public int IsSelected { get; set; }
    }

    /// <summary>
    /// A social-media feed of an event (news, RSS, Facebook, Twitter) as the social-media screen
    /// lists it.
    /// </summary>
    public class NewsFeeds
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int feedId { get; set; }
        public string Name { get; set; }
        public string FeedType { get; set; }
        public string Source { get; set; }
    }

    /// <summary>
    /// One item of a social-media feed: a news item (title, text, link) or a tweet (its author).
    /// </summary>
    public class NewsRSSFeeds
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int feedId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public string PubDate { get; set; }
        public string ProfileImageUrl { get; set; }
        public string ProfileName { get; set; }
        public string ScreenName { get; set; }
    }

    /// <summary>
    /// A note the participant wrote in the app for an event; kept on the phone only.
    /// </summary>
    public class Notes
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int participantId { get; set; }
        public string NoteDescription { get; set; }
        /// <summary>
        /// When the note's screen was opened for the last save.
        /// </summary>
        public DateTime NoteDateTime { get; set; }
        /// <summary>
        /// False until the saved note is opened again.
        /// </summary>
        public bool IsRead { get; set; }
    }

    public class ImageArchive
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }

    public class MyTicket
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
