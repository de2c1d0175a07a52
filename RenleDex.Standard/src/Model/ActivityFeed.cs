/*
 * Plain data shapes for the activity feed: a feed post with its counts, image details and embedded
 * comments, plus interaction log entries and a wrapper that holds a list of them. None of the
 * types carries logic; every value is set by whoever builds or deserializes the object.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.ViewModels;
using System;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One post in the feed. Id, Key and FirebaseId are separate identifiers kept side by side, and
    /// the three count fields are stored values that nothing here recomputes from
    /// ActivityFeedCommentsDtos.
    /// </summary>
    public class ActivityFeed
    {
        public ActivityFeed()
        {
        }
        public int Id { get; set; }
        public string Key { get; set; }
        public int ParticipantId { get; set; }
        public string Comment { get; set; }
        public string SmallImageUrl { get; set; }
        public string ImageUrl { get; set; }
        public DateTime CreatedOn { get; set; }
        public int ActivityFeedPostTypeId { get; set; }
        public bool IsApproved { get; set; }
        public bool IsDeleted { get; set; }
        public int ActivityFeedLikeCounts { get; set; }
        public int ActivityFeedCommentsCount { get; set; }
        public int ActivityFeedInteractionsCount { get; set; }
        public int ApplicationInstanceId { get; set; }
        public string FirebaseId { get; set; }
        public List<CommentModel> ActivityFeedCommentsDtos { get; set; }
        public DateTime ReCreatedOn { get; set; }
        public string ImageRotationOrientation { get; set; }
        /// <summary>
        /// Image dimensions are unsigned, so they cannot hold negative values.
        /// </summary>
        public uint Height { get; set; }
        public uint Width { get; set; }
        public DateTime BubbleTimeStamp { get; set; }
    }

    public class ActivityFeedInteractionLog
    {
        public int Id { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantName { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime TimeStamp { get; set; }
        public int ActivityFeedCommentId { get; set; }
        public string ActivityFeedId { get; set; }
        public int CommentTypeId { get; set; }
    }

    /// <summary>
    /// Wrapper around a list of interaction log entries, with no other fields.
    /// </summary>
    public class ActivityFeedInteractionRootObject
    {
        public List<ActivityFeedInteractionLog> activityFeedInteractionLogs { get; set; }
    }


    public class CommentModel
    {
        public int Id { get; set; }
        public string FeedFireBaseId { get; set; }
        public string FireBaseId { get; set; }
        public int participantId { get; set; }
        public string Comment { get; set; }
        public string CommentType { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
