/*
 * Contract for the activity feed client: loading participants and posts, liking, creating, editing
 * and deleting posts, and posting, updating and deleting comments. Every method except
 * LoadParticipants and LoadPosts is asynchronous. LoadPosts returns an ObservableCollection that a
 * bound view can follow.
 */
using System.Collections.ObjectModel;
using EventApp.Core.Model;
using RenleDex.ChatLib;

namespace EventApp.Core.Interfaces;

public interface IFeedClient
{
    void LoadParticipants();
    ObservableCollection<ActivityFeedModel> LoadPosts(bool reload);
    Task<ResponseModel> LikeUnlikePost(string activityFeedId, bool isLike);
    Task<BaseResponseModel> CreateActivityFeedPost(FeedPost feedPost);
    
    Task<ResponseModel> PostComments(string activityFeedId, string commentType, string commentText);
    Task<ResponseModel> UpdateComments(string commentId, string commentType, string commentText);
    Task<ResponseModel> DeleteComments(string commentId);
    Task<ResponseModel> DeleteFeedPost(string feedId);
    Task<List<RecentActivityModel>> GetFeedInteractions();
    /// <summary>
    /// Takes a firebaseId where DeleteFeedPost takes a feedId; both are plain strings, so passing
    /// the wrong one is not caught at compile time.
    /// </summary>
    Task<ResponseModel> EditFeedPost(string firebaseId, string commentType, string comment);
    Task<ActivityFeedModel> GetActivityFeed(string activityFeedId);

}
