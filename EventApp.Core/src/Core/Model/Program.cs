/*
 * Table and serialization models for schedule items and their media. Programs is keyed by an Id
 * supplied by the caller and links one-to-one to VirtualMeetingDetails, which links on to
 * VODDetails, so saving or loading with children through SQLiteNetExtensions walks that chain.
 * Program is a smaller variant with an auto-increment key, and ProgramMedia rows point to an item
 * through ProgramId.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;
using VirtualMeetingType = EventApp.Core.HelperClasses.VirtualMeetingType;


namespace EventApp.Core.Model
{
    public class Programs
    {
        /// <summary>
        /// There is no AutoIncrement, so Id must be set before insert, and a plain insert that
        /// repeats an existing Id violates the key.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public int programItemId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime dateTime { get; set; }
        public DateTime EndDate { get; set; }

        public string Modified { get; set; }
        public string MainMediaUrl { get; set; }
        public bool HasLinks { get; set; }
        public bool HasMedia { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }

        public double Longitude { get; set; }
        public string Location { get; set; }
        public string Track { get; set; }


        public string FeaturedImageUrl { get; set; }
        public int MyProgram { get; set; }
        public string EQIDs { get; set; }
        public bool IsEvaluated { get; set; }
        /// <summary>
        /// Not a column, so its value is neither saved nor read back from the table.
        /// </summary>
        [Ignore]
        public int NoOfItems { get; set; }
        public bool ShowFeatureImageBelowTitle { get; set; }
        public bool HideEndTimeDuration { get; set; }
        public bool IsManuallyAdded { get; set; }

        public string PQIDs { get; set; }

        public string VirtualMeetingType { get; set; }
        public string VirtualMeetingLink { get; set; }
        public string VirtualMeetingCode { get; set; }
        public string VirtualMeetingAdminBaseUrl { get; set; }

        /// <summary>
        /// Parses the stored VirtualMeetingType string into the enum, passing Others as the
        /// fallback. The full namespace is needed because the VirtualMeetingType property hides the
        /// type name inside this class. The value is kept out of both the table and JSON.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public VirtualMeetingType MeetingType => MyExtensions.ToEnum<VirtualMeetingType>(VirtualMeetingType, EventApp.Core.HelperClasses.VirtualMeetingType.Others);

        /// <summary>
        /// Cascade All lets the SQLiteNetExtensions WithChildren calls insert, read and delete the
        /// details row together with this one, matched through VirtualMeetingDetails.ProgramId.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VirtualMeetingDetails VirtualMeetingDetails { get; set; }

        /// <summary>
        /// Starts as an empty string, so a new instance reads non-null here until something assigns
        /// it.
        /// </summary>
        public string ParticipantGroups { get; set; } = string.Empty;


        public bool isTrack = false;

    }

    public class Program
    {
        /// <summary>
        /// With AutoIncrement, leave Id at 0 on insert and SQLite assigns the next key.
        /// </summary>
        [PrimaryKey , AutoIncrement ]
        public int Id { get; set; }
        public int programItemId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime dateTime { get; set; }
        public DateTime EndDate { get; set; }
        
        public string Modified { get; set; }
        public string MainMediaUrl { get; set; }
        public bool HasLinks { get; set; }
        public bool HasMedia { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }

        public double Longitude { get; set; }
        public string Location { get; set; }
        public string Track { get; set; }


        public string FeaturedImageUrl { get; set; }
        public int MyProgram { get; set; }
        [Ignore]
        public int NoOfItems { get; set; }
        public bool ShowFeatureImageBelowTitle { get; set; }

        public bool isTrack = false;

    }

    public  class ProgramMedia
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int evenId { get; set; }
        public bool IsImage { get; set; }
        public bool IsVideo { get; set; }
        public int ProgramMediaId { get; set; }
        /// <summary>
        /// Ties each media row to its schedule item; IsImage and IsVideo are separate flags.
        /// </summary>
        public int ProgramId { get; set; }
        public string Url { get; set; }
        public string ThumbUrl { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }

    }
}
