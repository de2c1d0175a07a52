/*
 * Declares SQLite tables for information items, their media, their linked programs, and the item's
 * meeting and video details. Media and linked-program rows carry the item's id as a plain column.
 * The meeting details form a one-to-one chain that shares the item's id as its key.
 * SQLiteNetExtensions saves and loads that chain with the item only through its WithChildren
 * calls, deleting it too when CascadeOperation.All applies.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Models
{
    /// <summary>
    /// Pre-v47 information item, one row per item keyed by its server id, carrying its folder
    /// columns. Medias and linked programs refer to it by customCategoryItemId.
    /// </summary>
    public class CustomCategories
    {
        /// <summary>
        /// The server's item id is the key, so each item is one row.
        /// </summary>
        [PrimaryKey]
        public int customCategoryItemId { get; set; }
        public int eventId { get; set; }
        public int ApplicationId { get; set; }
        public bool HasLinks { get; set; }
        public bool HasMedia { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public string IconUrl { get; set; }
        public string FeaturedImageUrl { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SortOrder { get; set; }
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
        public bool ShowFeatureImageBelowTitle { get; set; }
        public bool PinnedToMenu { get; set; }
        public string VirtualMeetingType { get; set; }
        public string VirtualMeetingLink { get; set; }
        public string VirtualMeetingCode { get; set; }
        public string VirtualMeetingAdminBaseUrl { get; set; }
        public string LinkedParticipantsIds { get; set; }
        public string ParticipantGroups { get; set; }
        /// <summary>
        /// The folder's id, name and icons are copied into every item row in that folder. A renamed
        /// folder therefore needs all its item rows rewritten.
        /// </summary>
        public int folderId { get; set; }
        public string folderName { get; set; }
        public string folderIconUrl { get; set; }
        public string folderIconUrlOriginal { get; set; }

        /// <summary>
        /// Joined to InfoVirtualMeetingDetails through that table's InformationId, which must equal
        /// this row's customCategoryItemId.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public InfoVirtualMeetingDetails InfoVirtualMeetingDetails { get; set; }
    }

    public class CustomCategoryMedias
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Two separate ids: customCategoryItemId below is the one matching CustomCategories' key.
        /// </summary>
        public int CustomCategoryId { get; set; }
        public int customCategoryItemId { get; set; }
        public bool IsImage { get; set; }
        public bool IsVideo { get; set; }
        public string Url { get; set; }
        public string ThumbUrl { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }

    public class LinkedPrograms
    {
        /// <summary>
        /// The database assigns the id, so a re-saved link becomes a new row unless the old ones
        /// were removed.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ProgramId { get; set; }
        public int customCategoryItemId { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Meeting details of one information item, keyed by the item's id.
    /// </summary>
    public class InfoVirtualMeetingDetails
    {
        /// <summary>
        /// Both key and foreign key, so an item has at most one meeting-details row under the same
        /// id.
        /// </summary>
        [PrimaryKey, ForeignKey(typeof(CustomCategories))]
        public int InformationId { get; set; }
        public int VirtualMeetingStatus { get; set; }
        /// <summary>
        /// Not nullable: a row saved without these times holds DateTime's minimum value.
        /// </summary>
        public DateTime VirtualMeetingItemStartUTC { get; set; }
        public DateTime VirtualMeetingItemEndUTC { get; set; }
        public DateTime CurrentUTC { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public InfoVODDetails VODDetails { get; set; }
    }

    public class InfoVODDetails
    {
        /// <summary>
        /// Again shares the item's id as its key, giving at most one video row per meeting-details
        /// row.
        /// </summary>
        [PrimaryKey, ForeignKey(typeof(InfoVirtualMeetingDetails))]
        public int InformationId { get; set; }
        public int VodDetailId { get; set; }
        public int ApplicationId { get; set; }
        public int EventId { get; set; }
        public string EntityName { get; set; }
        public string EntityTitle { get; set; }
        public string VodType { get; set; }
        public bool IsDeleted { get; set; }
        public string PlayBackUrl { get; set; }
        public int VodVideoDetailId { get; set; }
        /// <summary>
        /// Required, so an unset value is stored as DateTime's minimum.
        /// </summary>
        public DateTime StorageTillUTCDate { get; set; }
        public DateTime PublishUTCDate { get; set; }
        public string VideoUrl { get; set; }
        public string VideoPosterUrl { get; set; }
        public string VideoId { get; set; }
        public string VideoFullUrl { get; set; }
    }
}
