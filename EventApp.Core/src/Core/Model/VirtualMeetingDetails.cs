/*
 * Meeting status and UTC times for one program, keyed and linked by ProgramId, with its VOD
 * details cascading.
 */
using EventApp.Core.HelperClasses;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace EventApp.Core.Model
{
    public class VirtualMeetingDetails
    {
        public int VirtualMeetingStatus { get; set; }

        /// <summary>
        /// Casts the stored integer to the enum on every read; this getter-only property is derived
        /// from VirtualMeetingStatus.
        /// </summary>
        public VirtualMeetingItemStatus VirtualMeetingItemStatus => (VirtualMeetingItemStatus)VirtualMeetingStatus;

        [ForeignKey(typeof(Programs))]
        [PrimaryKey]
        public int ProgramId { get; set; }

        public DateTime VirtualMeetingItemStartUTC { get; set; }

        public DateTime VirtualMeetingItemEndUTC { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VODDetails VODDetails { get; set; }

        public DateTime CurrentUTC { get; set; }
    }
}
