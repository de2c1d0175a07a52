/*
 * Result of a feed request: an error flag and message, plus ids and the feed total, all held as
 * strings.
 */
namespace EventApp.Core.Model
{
    public class ResponseModel
    {
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }

        public string FeedPostCommentId { get; set; }
        public string FeedPostId { get; set; }
        public string FireBaseId { get; set; }
        public string TotalActivityFeeds { get; set; }

    }
}
