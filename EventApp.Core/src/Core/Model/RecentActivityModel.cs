/*
 * A feed interaction stored locally and mapped from JSON, plus a comparer that sorts interactions
 * newest first.
 */
using System;
using System.Collections.Generic;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using Newtonsoft.Json;
using SQLite;

namespace EventApp.Core.Model
{
    public class RecentActivityModel
    {
        [PrimaryKey,AutoIncrement]
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("ParticipantId")]
        public int ParticipantId { get; set; }

        [JsonProperty("TimeStamp")]
        public DateTime TimeStamp { get; set; }

        [JsonProperty("ActivityFeedId")]
        public string ActivityFeedId { get; set; }

        [JsonProperty("CommentTypeId")]
        public int  CommentTypeId { get; set; }

        /// <summary>
        /// Sets only Id, ParticipantId and TimeStamp; ActivityFeedId stays null and CommentTypeId
        /// stays 0 until assigned.
        /// </summary>
        public RecentActivityModel(  int id, int participantId, DateTime createdOn)
        {
            Id = id;
            ParticipantId = participantId;
            TimeStamp = createdOn;
        }
    }
}

namespace EventApp.Core.HelperClasses
{
    public class FeedInteractionComparer : IComparer<RecentActivityModel>
    {
        /// <summary>
        /// Compares y with x, which reverses the natural order: an item at 11:00 sorts before one
        /// at 10:00. Equal timestamps compare as 0.
        /// </summary>
        public  int Compare(RecentActivityModel x, RecentActivityModel y)
        {
            return y.TimeStamp.CompareTo(x.TimeStamp);
        }
    }
}
