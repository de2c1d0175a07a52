/*
 * Analytics calls for loading the activity feed and opening a post, keyed by auth token, event and
 * app.
 */
namespace EventApp.Core.Interfaces;

public interface IAnalyticsClient
{
    void TrackActivityFeedLoading(string auth, int eventId, int appId);
    void TrackOpeningPost(string auth, int eventId, string postId, int appId);
}
