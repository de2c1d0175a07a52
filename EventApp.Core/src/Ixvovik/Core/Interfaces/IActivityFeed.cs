/*
 * Contract for reading a page of feed models for an event from a count and a start key. It returns
 * the newest message id through an out parameter.
 */
using RenleDex.ChatLib;

namespace Ixvovik.Core.Interfaces;

public interface IActivityFeed
{
    List<ActivityFeedModel> ReceiveFeeds(int take, string startAtKey, int eventId, out string newestMessageId);
}
