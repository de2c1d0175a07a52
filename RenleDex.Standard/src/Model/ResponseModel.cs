/*
 * General result of a service call, combining error, success and message fields with ids and
 * counts that only some operations fill.
 */
namespace RenleDex.Standard.Model
{
	public class ResponseModel
	{
		/// <summary>
		/// ErrorOccured and Success are separate flags, and nothing here keeps them consistent.
		/// </summary>
		public bool ErrorOccured { get; set; }
		public string ErrorMessage { get; set; }
		public string FeedPostCommentId { get; set; }
		public string FeedPostId { get; set; }
		public string FireBaseId { get; set; }
		public string TotalActivityFeeds { get; set; }
		public bool Success { get; set; }
		public bool IsCorrectOption { get; set; }
		public int CorrectQuestionCount { get; set; }
		public string Message { get; set; }


	}
}
