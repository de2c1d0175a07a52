/*
 * Declares SQLite tables through sqlite-net attributes: the event list, pinned menu folders,
 * per-event live-stream settings, and the participant's own information rows. PrimaryKey marks the
 * column that identifies a row, and AutoIncrement lets the database assign that value on insert.
 * The OneToOne property on LiveStreaming is handled by SQLiteNetExtensions. It is read and written
 * together with its parent only by that library's WithChildren calls; plain sqlite-net calls
 * ignore it.
 */
using System;
using EventApp.Models;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Core.Model
{
    /// <summary>
    /// Pre-v43 event list entry. ListApplicationId becomes the event id in the shared model.
    /// </summary>
    public class AllEvents
    {
        /// <summary>
        /// The server's id is the key, so saving the same event twice with an insert-or-replace
        /// keeps a single row.
        /// </summary>
        [PrimaryKey]
        public int ListApplicationId { get; set; }
        public string Name { get; set; }
        public string ListLogoUrl { get; set; }
        public bool IsCurrent { get; set; }
        public bool RequiresApplicationCode { get; set; }
        public bool HasTicket { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public bool EnableNewsFeeds { get; set; }
        public bool EnableMyProgram { get; set; }
        public bool EnableNotes { get; set; }
        public bool EnableMyInformation { get; set; }
        public bool EnableImageArchive { get; set; }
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
        /// <summary>
        /// Nullable, so an event without dates stores NULL rather than a default date.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? GamificationLastModifiedDate { get; set; }
    }

    /// <summary>
    /// A folder shown in the menu, keyed by its server id, with its display name and icon.
    /// </summary>
    public class PinnedFolder
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>
    /// Live stream settings of one event, with its meeting and recording details as children.
    /// </summary>
    public class LiveStreaming
    {
        /// <summary>
        /// One row per event; the event id is both the key and the link to the event.
        /// </summary>
        [PrimaryKey]
        public int EventId { get; set; }
        public bool EnableLiveStreaming { get; set; }
        /// <summary>
        /// The local and UTC forms of the window are stored side by side as separate nullable
        /// columns; nothing here derives one from the other.
        /// </summary>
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
        /// With CascadeOperation.All, inserting, reading or deleting the stream through the
        /// WithChildren calls also does so for its meeting details.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VirtualMeetingEventDetails virtualMeetingEventDetails { get; set; }
    }

    /// <summary>
    /// One row of the participant's own information for the event (a key and its text), as the
    /// server last sent it.
    /// </summary>
    public class MyInformation
    {
        /// <summary>
        /// The database assigns the id, so saving the same key twice without deleting first leaves
        /// two rows.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int participantId { get; set; }
        public string KeyValue { get; set; }
        public string KeyInformation { get; set; }
    }
}
