/*
 * Defines the stored and transferred shapes of an event. AllEvents is a SQLite row whose child
 * tables (pinned folders, live streaming, advertisements, menu translations, branding) hang off it
 * through cascade relationships linked by each child's EventId. The streaming chain nests further,
 * down to virtual meeting and video-on-demand details. The same classes are filled from JSON, and
 * most child foreign keys are JsonIgnore, so their values come from outside the payload.
 * EventDetails is an in-memory view built from an AllEvents by GetEventDetailModel, which copies a
 * subset of fields, sorts the pinned folders and drops menu translations unless custom names are
 * needed.
 */
using RenleDex.Standard.HelperClasses;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Each relationship attribute below depends on the child class's ForeignKey EventId to find
    /// its rows. CascadeOperation.All lets the extension library's WithChildren reads, inserts and
    /// deletes carry the children along with the event when they are called recursively.
    /// </summary>
    public class AllEvents
    {
        /// <summary>
        /// The attributes mark Id as the row key for both sqlite-net ([PrimaryKey]) and data
        /// annotations ([Key]). This value is what the children's EventId columns point to.
        /// </summary>
        [PrimaryKey]
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string ListLogoUrl { get; set; }

        public bool IsCurrent { get; set; }

        public bool RequiresApplicationCode { get; set; }

        /// <summary>
        /// [Ignore] keeps this computed value out of the table; it is rebuilt from IanaTimeZone on
        /// every read.
        /// </summary>
        [Ignore]
        public string TimeZoneIanaDisplayName
        {
            get
            {
                // A null or empty zone gives an empty string rather than null, so callers get a
                // string either way.
                if (string.IsNullOrEmpty(IanaTimeZone))
                    return string.Empty;

                // Only underscores change, so "Europe/Isle_of_Man" displays as "Europe/Isle of
                // Man" and the slash stays.
                return IanaTimeZone.Replace('_', ' ');
            }
        }

        public string IanaTimeZone { get; set; }
        public bool IsCheckedIn { get; set; }

        public string WindowsTimeZone { get; set; }

        public bool HasTicket { get; set; }

        public string Description { get; set; }

        public int SortOrder { get; set; }

        public bool EnableNewsFeeds { get; set; }

        public bool EnableMyProgram { get; set; }

        public bool EnableNotes { get; set; }

        public bool EnableMessaging { get; set; }

        public bool EnableMyExtraInformation { get; set; }

        public bool EnableImageArchive { get; set; }

        public bool EnableActivityFeeds { get; set; }

        public bool EnableGamification { get; set; }

        public bool EnableProgram { get; set; }

        public bool EnableInformation { get; set; }

        public bool EnableDialogue { get; set; }

        public bool RequireEventCheckIn { get; set; }

        public bool RequiredEventTicket { get; set; }

        public bool EnableParticipantList { get; set; }

        public bool EnableGroupSelectionOnAppLevel { get; set; }

        public bool EnableUserEditedParticipant { get; set; }
        public bool IsParticipantQRVisible { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<PinnedFolder> PinnedFolders { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public bool IsArchived { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// LiveStreamingDto uses the event's id as its own primary key, so each event has at most
        /// one streaming row.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public LiveStreamingDto LiveStreamingDto { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<EventAdvertisements> Advertisements { get; set; }

        public bool EnableParticipantSelfCheckIn { get; set; }

        public string EventCode { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<CustomMenuItemTranslations> CustomMenuItemTranslations { get; set; }
        public bool NeedCustomMenuNames { get; set; }
        public string LanguageCode { get; set; }

        /// <summary>
        /// Defaults to a fixed early date rather than null on construction. JSON or the database
        /// can still overwrite it, including with null.
        /// </summary>
        public DateTime? GamificationLastModifiedDate { get; set; } = new DateTime(2000, 01, 01);

        public bool IsGamificationLastTimeUpdated { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// [Ignore] means this list is not stored; only the string column below persists, and
        /// nothing in this class converts between the two.
        /// </summary>
        [Ignore]
        public List<string> ParticipantGroups { get; set; }

        /// <summary>
        /// Starts empty instead of null, so string calls on a new event need no null check.
        /// </summary>
        public string ParticipantstringGroups { get; set; } = string.Empty;
        public DateTime? GroupSelectionLastModifiedDate { get; set; }

        public bool IsCustomBranding { get; set; }
        /// <summary>
        /// Unlike the other children, CustomBranding is keyed by its own autoincrement Id, so the
        /// link back to the event rests only on its EventId column.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public CustomBranding CustomBrandingTheme { get; set; }

        public bool EnableWebApp { get; set; }
    }

    public class LiveStreamingDto
    {
        /// <summary>
        /// Shares the event's id as its primary key. JsonIgnore means Json.NET neither reads nor
        /// writes it, so its value must come from the owning event rather than the payload.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }

        public bool EnableLiveStreaming { get; set; }

        public DateTime? LiveStreamingStartDate { get; set; }

        public DateTime? LiveStreamingEndDate { get; set; }

        public DateTime? LiveStreamingStartDateUtc { get; set; }

        public DateTime? LiveStreamingEndDateUtc { get; set; }

        public string LiveStreamingAccessCode { get; set; }

        public bool EnableWebAccessToStream { get; set; }

        public string LiveStreamType { get; set; }

        public string LiveStreamData { get; set; }
        public string LiveStreamBaseLink { get; set; }

        /// <summary>
        /// The JSON name matches the property name. The one-to-one link goes through
        /// EventVirtualMeetingDetails.EventId, which points at this row's EventId.
        /// </summary>
        [JsonProperty("VirtualMeetingDetails")]
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public EventVirtualMeetingDetails VirtualMeetingDetails { get; set; }

        public bool EnableChat { get; set; }
    }

    public class EventVirtualMeetingDetails
    {
        /// <summary>
        /// Acts as primary key and foreign key at once, pointing at LiveStreamingDto's EventId, so
        /// the whole streaming chain is keyed by the same event id.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
        [ForeignKey(typeof(LiveStreamingDto))]
        public int EventId { get; set; }

        public int VirtualMeetingStatus { get; set; }

        /// <summary>
        /// These are non-nullable DateTimes: when the payload omits them they stay at
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime VirtualMeetingItemStartUTC { get; set; }

        public DateTime VirtualMeetingItemEndUTC { get; set; }

        [JsonProperty("VODDetails")]
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public EventVODDetails VODDetails { get; set; }
        public DateTime CurrentUTC { get; set; }
    }

    public class EventVODDetails
    {
        /// <summary>
        /// The same event id again, linking this row to EventVirtualMeetingDetails; with cascade on
        /// the parent, it is read and written together with that row.
        /// </summary>
        [JsonIgnore]
        [ForeignKey(typeof(EventVirtualMeetingDetails))]
        [PrimaryKey]
        public int EventId { get; set; }

        public int VodStreamingType { get; set; }

        public int VodDetailId { get; set; }

        public int ApplicationId { get; set; }

        public int EntityId { get; set; }

        public string EntityName { get; set; }

        public string VodType { get; set; }

        public bool IsDeleted { get; set; }

        public string PlayBackUrl { get; set; }
        public string LiveStreamPlayBackUrl { get; set; }

        public int VodVideoDetailId { get; set; }

        public int VodDetailApplicationInstanceId { get; set; }

        /// <summary>
        /// LiveStreamId and AssetId are nullable, unlike the other ids, so a missing value stays
        /// distinct from zero.
        /// </summary>
        public int? LiveStreamId { get; set; }

        public DateTime StorageTillUTCDate { get; set; }

        public DateTime PublishUTCDate { get; set; }

        public DateTime PublishDate { get; set; }

        public DateTime StorageTillDate { get; set; }

        public string EntityTitle { get; set; }

        public string VideoUrl { get; set; }

        public string VideoPosterUrl { get; set; }

        public string VideoId { get; set; }

        public string VODLatestStatus { get; set; }

        public string VideoFullUrl { get; set; }

        public bool IsRecorded { get; set; }
        public int? AssetId { get; set; }
        public bool IsLiveVideo { get; set; }
    }

    public class PinnedFolder
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// [Ignore]: derived from Icon on each read and never stored.
        /// </summary>
        [Ignore]
        public string FontAwesomeIcon
        {
            get
            {
                // A null, empty or whitespace Icon falls back to a fixed character reference
                // instead of reaching Substring.
                if (string.IsNullOrWhiteSpace(Icon))
                    return "&#xf05a;";

                // Drops the first two characters and wraps the rest, so "0xf05a" becomes
                // "&#xf05a;". An icon of one character makes Substring throw.
                return "&#x" + Icon.Substring(2, Icon.Length - 2) + ";";
            }
        }

        public string FontAwesomeIconName { get; set; }

        /// <summary>
        /// Links the folder into AllEvents.PinnedFolders. It is excluded from JSON, so its value
        /// comes from the owning event.
        /// </summary>
        [JsonIgnore]
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }
    }

    public class CustomMenuItemTranslations
    {
        /// <summary>
        /// Local autoincrement key. Id holds the incoming value and is not unique here, so the same
        /// Id can be stored in several rows, for example under different events.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int CId { get; set; }
        public int Id { get; set; }
        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string Value { get; set; }

        public string Key { get; set; }

        [JsonIgnore]
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }
        public int CustomMenuItemKeyId { get; set; }
    }

    public class CustomBranding
    {
        /// <summary>
        /// CId is a plain column here while Id is the autoincrement key, the reverse of
        /// CustomMenuItemTranslations.
        /// </summary>
        public int CId { get; set; }
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Not JsonIgnore, unlike the other child foreign keys, so a value for EventId in the
        /// payload is kept.
        /// </summary>
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }
        public string LightModeLogoUrl { get; set; }
        public string DarkModeLogoUrl { get; set; }
        public string PrimaryBackgroundColor { get; set; }
        public string PrimaryFontColor { get; set; }
        public string MenuBackgroundColor { get; set; }
        public string MenuFontColor { get; set; }
        public string CTABackgroundColor { get; set; }
        public string CTAFontColor { get; set; }
        public bool IsDeleted { get; set; }
    }
    public class ChangeEventResponseModel
    {
        public bool Valid { get; set; }
        public string ErrorMessage { get; set; }
        public string SessionIdentifier { get; set; }

        public bool IsApplicationAdmin { get; set; }

        public bool AuthIsMissingInstanceId { get; set; }
    }

    public class EventAdvertisements
    {
        /// <summary>
        /// The lowercase id is the primary key, so two advertisements with the same id map to the
        /// same row.
        /// </summary>
        [PrimaryKey]
        public int id { get; set; }
        public string AdvertisementsId { get; set; }
        public string ApplicationId { get; set; }
        public string PageUrl { get; set; }
        public string BannerUrl { get; set; }
        [JsonIgnore]
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }
    }

    /// <summary>
    /// Not a table: a display view of one event, built by GetEventDetailModel.
    /// </summary>
    public class EventDetails
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ListLogoUrl { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool EnableActivityFeed { get; set; }

        public bool EnableProgram { get; set; }

        public bool EnableInformation { get; set; }

        public bool EnableDialogue { get; set; }

        public bool EnableParticipantList { get; set; }

        public bool EnableGamification { get; set; }

        public bool EnableMyExtraInformation { get; set; }
        public bool EnableMessaging { get; set; }
        public bool IsParticipantQRVisible { get; set; }
        public bool EnableGroupSelectionOnAppLevel { get; set; }

        public LiveStreamingDto LiveStreamingDto { get; set; }

        public List<PinnedFolder> PinnedFolders { get; set; }

        public string EventDates
        {
            get
            {
                // Both dates must be set; if either is missing, the property yields an empty
                // string.
                if (StartDate != null && EndDate != null)
                {
                    // Equality compares whole DateTime values, time included. A start of 09:00 and
                    // an end of 17:00 on the same day therefore take the multi-day formatter; only
                    // identical values use the same-day one.
                    return (StartDate == EndDate) ? DateTimeStandardFormatsHelper.Instance.GetEventMenuSameDayDateTime((DateTime)StartDate)
                                : DateTimeStandardFormatsHelper.Instance.GetEventMenuMultiDayeDateTime((DateTime)StartDate, (DateTime)EndDate);

                }
                return string.Empty;
            }
        }

        public List<CustomMenuItemTranslations> CustomMenuItemTranslations { get; set; }

        /// <summary>
        /// eventInformation must not be null. LiveStreamingDto and the translation list are shared
        /// references, not copies, so changes made through EventDetails show in the source event.
        /// PinnedFolders becomes a new list of the same folder objects sorted by Name, or null when
        /// the source is null. Translations pass through only when NeedCustomMenuNames is true.
        /// EnableActivityFeed takes its value from EnableActivityFeeds.
        /// </summary>
        public static EventDetails GetEventDetailModel(AllEvents eventInformation)
        {
            return new EventDetails
            {
                Id = eventInformation.Id,
                Name = eventInformation.Name,
                StartDate = eventInformation.StartDate,
                EndDate = eventInformation.EndDate,
                LiveStreamingDto = eventInformation.LiveStreamingDto,
                PinnedFolders = (eventInformation.PinnedFolders != null) ? eventInformation.PinnedFolders.OrderBy(e => e.Name).ToList() : eventInformation.PinnedFolders,
                EnableProgram = eventInformation.EnableProgram,
                EnableInformation = eventInformation.EnableInformation,
                EnableDialogue = eventInformation.EnableDialogue,
                EnableParticipantList = eventInformation.EnableParticipantList,
                EnableGamification = eventInformation.EnableGamification,
                EnableMessaging = eventInformation.EnableMessaging,
                EnableMyExtraInformation = eventInformation.EnableMyExtraInformation,
                EnableActivityFeed = eventInformation.EnableActivityFeeds,
                CustomMenuItemTranslations = (eventInformation.NeedCustomMenuNames && eventInformation.CustomMenuItemTranslations != null)
                ? eventInformation.CustomMenuItemTranslations : null,
                IsParticipantQRVisible = eventInformation.IsParticipantQRVisible,
                EnableGroupSelectionOnAppLevel = eventInformation.EnableGroupSelectionOnAppLevel
            };
        }
    }
}
