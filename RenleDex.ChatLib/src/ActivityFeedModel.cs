/*
 * Plain data holder for one activity-feed post: its text, image links, creation times, approval
 * and deletion flags, like, comment and interaction counts, and nested CommentModel entries. It
 * has no behavior, so callers set and read every value.
 */
using System;
using System.Collections.Generic;

namespace RenleDex.ChatLib
{
    public class ActivityFeedModel
    {
        public string Key { get; set; }
        public int Id { get; set; }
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
        /// <summary>
        /// Starts null, so callers must assign a list before adding comments.
        /// </summary>
        public List<CommentModel> ActivityFeedCommentsDtos { get; set; }
        public DateTime ReCreatedOn { get; set; }
        public string ImageRotationOrientation { get; set; }
        /// <summary>
        /// Unsigned, so dimensions cannot be negative.
        /// </summary>
        public uint Height { get; set; }
        public uint Width { get; set; }
        public DateTime BubbleTimeStamp { get; set; }
    }
}
