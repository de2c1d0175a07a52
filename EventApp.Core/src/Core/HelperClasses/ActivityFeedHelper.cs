/*
 * Static helpers that turn an activity-feed post and its comment entries into display values for
 * the feed screens. Most methods choose between the current user's record (myinfo or myInfo) and
 * another participant by comparing a participant id on the post or entry with the current user's
 * Id, then read the name, initials or icon from the chosen record. GetCommentVM and GetLikeVM walk
 * the post's ActivityFeedCommentsDtos, look up each entry's author through the ChatSQLClient
 * singleton and build one view model per matching entry. GetLikeFont, GetLikesIcon and GetIsLiked
 * scan the same list for a Like by the current user. Nothing is cached, so every call recomputes
 * from its arguments.
 */
using System;
using System.Collections.Generic;
using EventApp.Core.Model;
using RenleDex.ChatLib;
using RenleDex.Standard.Model;
using CommentModel = RenleDex.ChatLib.CommentModel;

namespace EventApp.Core.HelperClasses
{
    public class ActivityFeedHelper
    {

        /// <summary>
        /// Returns the post author's icon URL, taken from myinfo when the post's ParticipantId
        /// equals myinfo.Id and from p otherwise. A null or empty URL, or any exception such as one
        /// from a null feedModel, gives an empty string, so the result is never null.
        /// </summary>
        public static string GetProfileImage(Participant p, ActivityFeedModel feedModel, Participant myinfo)
        {
            try
            {
                if (feedModel.ParticipantId == myinfo.Id)
                {
                    return String.IsNullOrEmpty(myinfo.IconUrl) ? string.Empty : myinfo.IconUrl;
                }
                else
                {
                    return String.IsNullOrEmpty(p.IconUrl) ? string.Empty : p.IconUrl;
                }
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds first name, one space, last name, choosing myinfo or p the same way as
        /// GetProfileImage. A null name part joins as empty, so "Ana" with a null last name gives
        /// "Ana ". Unlike GetProfileImage, this method rethrows exceptions.
        /// </summary>
        public static string GetParticipantName(Participant p, ActivityFeedModel feedModel, Participant myinfo)
        {
            try
            {
                if (feedModel.ParticipantId == myinfo.Id)
                {
                    return myinfo.FirstName + " " + myinfo.LastName;
                }
                else
                {
                    return p.FirstName + " " + p.LastName;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives two upper-case letters; for example "ana" and "lee" give "AL". An empty first or
        /// last name gives no letter for that part, and errors are rethrown.
        /// </summary>
        public static string GetParticipantNameInitials(Participant p, ActivityFeedModel feedModel, Participant myinfo)
        {
            try
            {
                // With no post and no other participant, this returns the current user's own
                // initials; without this branch, a null feedModel would throw on the next check.
                if (p == null && feedModel == null && myinfo != null)
                {
                    return Utils.GetNameInitials(myinfo.FirstName, myinfo.LastName);
                }

                if (feedModel.ParticipantId == myinfo.Id)
                {
                    return Utils.GetNameInitials(myinfo.FirstName, myinfo.LastName);
                }
                else
                {
                    return Utils.GetNameInitials(p.FirstName, p.LastName);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Joins title and company with " - " when both are set, so "Lead" and "Sales" give "Lead -
        /// Sales". With only one set, that one is returned, and a null participant or two empty
        /// values give "". The comment and like builders compare this result with the empty string
        /// to set HasParticipantTitleAndCompany.
        /// </summary>
        public static string GetTitleAndCompany(Participant p)
        {

            if (p == null)
                return "";

            if (String.IsNullOrEmpty(p.Title) && String.IsNullOrEmpty(p.Company))
                return "";

            if (String.IsNullOrEmpty(p.Title))
                return p.Company;

            if (String.IsNullOrEmpty(p.Company))
                return p.Title;

            return p.Title + " - " + p.Company;
        }

        /// <summary>
        /// Post types 1 and 2 count as carrying an image, while 3 falls through to default and
        /// returns false like every other value.
        /// </summary>
        public static bool IsPostWithImage(int postType)
        {

            switch (postType)
            {
                case 1:
                    return true;;
                case 2:
                    return true;
                case 3:
                    //Comment
                default:
                    return false;
              }
            
        }

        /// <summary>
        /// Classifies a new post: text only gives "Comment", an image only gives "Image", both give
        /// "ImageWithComment", and neither gives "Invalid". A non-null empty byte array still
        /// counts as an image.
        /// </summary>
        public static string GetFeedPostType(string comment, byte[] imageBytes, bool IsPlaceHolder)
        {

            // On iOS, text flagged as a placeholder is treated as no text, so a placeholder with
            // no image ends as "Invalid". Other platforms keep the text.
            if (Microsoft.Maui.Controls.Device.RuntimePlatform == "iOS"
              && IsPlaceHolder)
            {
                comment = null;
            }

            if (!string.IsNullOrEmpty(comment) && !string.IsNullOrEmpty(comment) && imageBytes == null)
            {
                return "Comment";
            }
            if (String.IsNullOrEmpty(comment) && imageBytes != null)
            {
                return "Image";
            }
            if (!string.IsNullOrEmpty(comment) && imageBytes != null)
            {
                return "ImageWithComment";
            }

 
            return "Invalid";
        }

        /// <summary>
        /// Builds view models for "Comment" entries only, in list order. Entries whose author is
        /// not found locally are skipped. Name, image, initials and the missing-image flag come
        /// from myInfo for the current user's entries and from the looked-up record for all others.
        /// If anything throws, the models built so far are returned in place of an error.
        /// </summary>
        public static List<LikeCommentNewModel> GetCommentVM(ActivityFeedModel feedModel, Participant myInfo)
        {
            List<LikeCommentNewModel> list_likecommentvm = new List<LikeCommentNewModel>();

            try
            {


                // A post with no entry list gives an empty list.
                if (feedModel.ActivityFeedCommentsDtos != null)
                {

                    foreach (CommentModel cc in feedModel.ActivityFeedCommentsDtos)
                    {

                        Participant p = ChatSQLClient.getInstance().GetParticipant(cc.participantId);

                        if (p == null)
                        {
                            continue;
                        }


                        LikeCommentNewModel vm = null;
                        // Case-sensitive match. A null CommentType is not a comment and is
                        // skipped.
                        if (string.Equals(cc.CommentType, "Comment"))
                        {
                            // Timestamp is CreatedOn converted to local time for display, while
                            // CreatedOn keeps the value as read; Subtext carries the comment text.
                            vm = new LikeCommentNewModel()
                            {

                                ParticipantId = p.Id,
                                CommentId = cc.Id,
                                ParticipantName = cc.participantId == myInfo.Id ?
                                   myInfo.FirstName + " " + myInfo.LastName : p.FirstName + " " + p.LastName,
                                ParticipantImage = cc.participantId == myInfo.Id ?
                                String.IsNullOrEmpty(myInfo.IconUrl) ? string.Empty : myInfo.IconUrl
                                    : String.IsNullOrEmpty(p.IconUrl) ? string.Empty : p.IconUrl,
                                Timestamp = cc.CreatedOn.ToLocalTime(),
                                CreatedOn = cc.CreatedOn,
                                ParticipantInitials = cc.participantId == myInfo.Id ?
                                    Utils.GetNameInitials(myInfo.FirstName, myInfo.LastName)
                                    : Utils.GetNameInitials(p.FirstName, p.LastName),
                                HasParticipantTitleAndCompany = !GetTitleAndCompany(p).Equals(string.Empty),
                                HasNoParticipantImage = cc.participantId == myInfo.Id ?
                                string.IsNullOrEmpty(myInfo.IconUrl) ? true : false :
                                string.IsNullOrEmpty(p.IconUrl) ? true : false,
                                CommentType = cc.CommentType,
                                Subtext = cc.Comment,
                                IsMyComment = cc.participantId == myInfo.Id,
                                firebaseId = cc.FireBaseId

                            };
                        }


                        if (vm != null)
                        {
                            list_likecommentvm.Add(vm);

                        }
                    }
                }

                return list_likecommentvm;
            }
            catch (Exception e)
            {
                return list_likecommentvm;
            }
        }

        /// <summary>
        /// Follows the same walk as GetCommentVM but keeps only "Like" entries. Subtext shows the
        /// liker's title and company in place of text, and IsMyComment and firebaseId stay at their
        /// defaults.
        /// </summary>
        public static List<LikeCommentNewModel> GetLikeVM(ActivityFeedModel feedModel, Participant myInfo)
        {

            List<LikeCommentNewModel> list_likecommentvm = new List<LikeCommentNewModel>();

            try
            {


                if (feedModel.ActivityFeedCommentsDtos != null)
                {

                    foreach (CommentModel cc in feedModel.ActivityFeedCommentsDtos)
                    {

                        Participant p = ChatSQLClient.getInstance().GetParticipant(cc.participantId);
                        if (p == null)
                        {
                            continue;
                        }
                        LikeCommentNewModel vm = null;
                        if (string.Equals(cc.CommentType, "Like"))
                        {
                            vm = new LikeCommentNewModel()
                            {
                                ParticipantId = p.Id,
                                CommentId = cc.Id,
                                ParticipantName = cc.participantId == myInfo.Id ?
                                     myInfo.FirstName + " " + myInfo.LastName : p.FirstName + " " + p.LastName,
                                ParticipantImage = cc.participantId == myInfo.Id ?
                               String.IsNullOrEmpty(myInfo.IconUrl) ? string.Empty : myInfo.IconUrl
                                    : String.IsNullOrEmpty(p.IconUrl) ? string.Empty : p.IconUrl,
                                Timestamp = cc.CreatedOn.ToLocalTime(),
                                CreatedOn = cc.CreatedOn,
                                ParticipantInitials = cc.participantId == myInfo.Id ?
                                    Utils.GetNameInitials(myInfo.FirstName, myInfo.LastName)
                                    : Utils.GetNameInitials(p.FirstName, p.LastName),
                                HasParticipantTitleAndCompany = !GetTitleAndCompany(p).Equals(string.Empty),
                                HasNoParticipantImage = cc.participantId == myInfo.Id ?
                                string.IsNullOrEmpty(myInfo.IconUrl) ? true : false :
                                string.IsNullOrEmpty(p.IconUrl) ? true : false,
                                CommentType = cc.CommentType,
                                Subtext = GetTitleAndCompany(p),
                            };

                        }

                        if (vm != null)
                        {
                            list_likecommentvm.Add(vm);
                        }
                    }
                }

                return list_likecommentvm;
            }
            catch (Exception e)
            {
                return list_likecommentvm;
            }
        }

        /// <summary>
        /// Returns "bold" at the first Like entry by the current user and "normal" otherwise;
        /// GetLikesIcon and GetIsLiked apply the same test and differ only in what they return.
        /// </summary>
        public static string GetLikeFont(ActivityFeedModel feedModel, Participant myInfo)
        {
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (CommentModel cc in feedModel.ActivityFeedCommentsDtos)
                {
                    if (cc.CommentType == "Like" && cc.participantId == myInfo.Id)
                        return "bold";
                }
            }
            return "normal";
        }
        /// <summary>
        /// Returns the first glyph string when the current user has liked the post and the second
        /// otherwise.
        /// </summary>
        public static string GetLikesIcon(ActivityFeedModel feedModel, Participant myInfo)
        {

            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (CommentModel cc in feedModel.ActivityFeedCommentsDtos)
                {
                    if (cc.CommentType == "Like" && cc.participantId == myInfo.Id)
                        return "\uF164";
                }
            }
            return "\uF087";
        }

        /// <summary>
        /// Returns true when the current user's id is on any Like entry; a null entry list counts
        /// as not liked.
        /// </summary>
        public static bool GetIsLiked(ActivityFeedModel feedModel, Participant myInfo)
        {
            if (feedModel.ActivityFeedCommentsDtos != null)
            {
                foreach (CommentModel cc in feedModel.ActivityFeedCommentsDtos)
                {
                    if (cc.CommentType == "Like" && cc.participantId == myInfo.Id)
                        return true;
                }
            }
            return false;
        }



    }
}
