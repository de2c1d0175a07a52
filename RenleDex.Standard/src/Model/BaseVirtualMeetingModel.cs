/*
 * Virtual meeting fields for a model stored through SQLite, with VirtualMeetingDetails kept as a
 * cascaded one-to-one child.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model.Programs;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Text.Json.Serialization;

namespace RenleDex.Standard.Model
{
    public class BaseVirtualMeetingModel
    {
        public bool HasExternalZoomLink { get; set; }

        public string VirtualMeetingType { get; set; }
        public string VirtualMeetingLink { get; set; }
        public string VirtualMeetingCode { get; set; }
        public string VirtualMeetingAdminBaseUrl { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VirtualMeetingDetails VirtualMeetingDetails { get; set; }

        /// <summary>
        /// Computed on each read from the VirtualMeetingType string through ToEnum, with Others
        /// passed as the second argument. It is excluded from both the SQLite table and
        /// System.Text.Json output.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public VirtualMeetingType MeetingType { 
            get {
                return VirtualMeetingType.ToEnum(HelperClasses.VirtualMeetingType.Others);
            } 
        }
    }
}
