using System;

namespace EventApp.Core.Model
{
    /// <summary>
    /// A post to create or update; same fields as the shared model's feed post.
    /// </summary>
    public class FeedPost : RenleDex.Standard.Model.FeedPost
    {
    }

    /// <summary>
    /// Display row for one like or comment under a post.
    /// </summary>
    public class LikeCommentNewModel
    {
        public int ParticipantId { get; set; }
        public int CommentId { get; set; }
        public string firebaseId { get; set; }
        public string CommentType { get; set; }
        public string ParticipantName { get; set; }
        public string ParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public bool HasParticipantTitleAndCompany { get; set; }
        public string Subtext { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsMyComment { get; set; }
    }
}
