using System;
using System.Collections.Generic;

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

    /// <summary>
    /// Display row for one post of the activity feed, built from a feed post and its author.
    /// </summary>
    public class ActivityFeedNewModel
    {
        public string FirebaseId { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantName { get; set; }
        public string ParticipantTitleAndCompany { get; set; }
        public bool HasParticipantTitleAndCompany { get; set; }
        public string ParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public string PostText { get; set; }
        public bool IsPostApproved { get; set; }
        public string LikesCount { get; set; }
        public string CommentsCount { get; set; }
        public bool IsPostWithImage { get; set; }
        public bool IsMyPost { get; set; }
        public string TimeSinceLastPost { get; set; }
        public string PostImage { get; set; }
        public string LargeImage { get; set; }
        public uint PostImageHeight { get; set; }
        public string ImageRotationOrientation { get; set; }
        public bool IsLiked { get; set; }
        public List<RenleDex.ChatLib.CommentModel> Comments { get; set; }
        public List<LikeCommentNewModel> CommentList { get; set; }
        public List<LikeCommentNewModel> LikeList { get; set; }
    }

    /// <summary>
    /// One liker as the likes row shows it.
    /// </summary>
    public class ActivityFeedLikesModel
    {
        public string ParticipantFirstName { get; set; }
        public string ParticipantLastName { get; set; }
        public string TitleAndCompanyDisplayText { get; set; }
        public string POSTIMEELAPSED { get; set; }
        public string ParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
    }
}
