/*
 * Stores virtual-meeting timing and video-on-demand data for a program or an information item.
 * Either ProgramId or InformationId links a row to its owner, and VODDetails is a one-to-one child
 * saved and deleted together with it through cascade.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace RenleDex.Standard.Model.Programs
{
    public class VirtualMeetingDetails
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int VirtualMeetingStatus { get; set; }
        /// <summary>
        /// Casts the stored integer without checking it; an integer with no matching enum member
        /// still casts without error. The property gets no column.
        /// </summary>
        [Ignore]
        public VirtualMeetingItemStatus VirtualMeetingItemStatus { get { return (VirtualMeetingItemStatus)VirtualMeetingStatus; } }
        [ForeignKey(typeof(ProgramItems))]
        public int? ProgramId { get; set; }
        [ForeignKey(typeof(CustomCategoryItem))]
        public int? InformationId { get; set; }
        /// <summary>
        /// Nullable UTC times; null means the value was not supplied.
        /// </summary>
        public DateTime? VirtualMeetingItemStartUTC { get; set; }
        public DateTime? VirtualMeetingItemEndUTC { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VODDetails VODDetails { get; set; }
        public DateTime? CurrentUTC { get; set; }
    }
    /// <summary>
    /// Its own auto-increment Id is separate from the nullable ProgramId and InformationId that
    /// point back to the meeting row.
    /// </summary>
    public class VODDetails
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [ForeignKey(typeof(VirtualMeetingDetails), Name = "ProgramId")]
        public int? ProgramId { get; set; }
        [ForeignKey(typeof(VirtualMeetingDetails),Name ="InformationId")]
        public int? InformationId { get; set; }
        public int VodDetailId { get; set; }
        public int ApplicationId { get; set; }
        public int EventId { get; set; }
        public string EntityName { get; set; }
        public string VodType { get; set; }
        public string VideoId { get; set; }
        public bool IsDeleted { get; set; }
        public string PlayBackUrl { get; set; }
        public int VodVideoDetailId { get; set; }
        public DateTime StorageTillUTCDate { get; set; }
        public DateTime PublishUTCDate { get; set; }
        public string EntityTitle { get; set; }
        public string VideoUrl { get; set; }
        public string VideoPosterUrl { get; set; }
        public string VideoFullUrl { get; set; }
    }
}
