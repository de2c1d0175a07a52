/*
 * Recorded-video details for a program's virtual meeting: playback and video URLs, UTC publish and
 * storage-until times, and flags for deletion and recording.
 */
using EventApp.Core.HelperClasses;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace EventApp.Core.Model
{
    public class VODDetails
    {
        /// <summary>
        /// ProgramId is both the key and the link to VirtualMeetingDetails, so a program has at
        /// most one VOD row, and inserting a second row with the same ProgramId violates the key.
        /// </summary>
        [ForeignKey(typeof(VirtualMeetingDetails))]
        [PrimaryKey]
        public int ProgramId { get; set; }
        public int VodStreamingType { get; set; }
        public int VodDetailId { get; set; }
        public int ApplicationId { get; set; }
        public int EventId { get; set; }
        public string EntityName { get; set; }
        public string VodType { get; set; }
        public bool IsDeleted { get; set; }
        public string PlayBackUrl { get; set; }
        public int VodVideoDetailId { get; set; }
        public int VodDetailApplicationInstanceId { get; set; }
        public DateTime StorageTillUTCDate { get; set; }
        public DateTime PublishUTCDate { get; set; }
        public string EntityTitle { get; set; }
        public string VideoUrl { get; set; }
        public string VideoPosterUrl { get; set; }
        public string VideoId { get; set; }
        public string VideoFullUrl { get; set; }
        public bool IsRecorded { get; set; }
    }
}
