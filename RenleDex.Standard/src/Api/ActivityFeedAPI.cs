/*
 * Wraps the backend's activity-feed endpoints: creating, editing and deleting posts, liking and
 * unliking, posting and deleting comments, and reading a feed and the user's feed interactions.
 * Each method builds form fields that include the caller's auth token. It sends them through the
 * inherited BaseAPIClient request helpers against BaseUrl and returns the deserialized reply.
 * Exceptions are caught in each method: the write operations return a ResponseModel with Success
 * set to false, and the two read methods log the error and return whatever they hold at that
 * point. GetInstance has to run first, because the constructor copies the base URL, runtime,
 * database client and app code into the inherited fields.
 */
namespace RenleDex.Standard.Api
{
	using System;
	using System.Threading.Tasks;
	using System.Collections.Generic;
	using RenleDex.Standard.Model;
	using RenleDex.Standard.HelperClasses;
	using RenleDex.Standard.DB;
	using Newtonsoft.Json;

	public class ActivityFeedAPI : BaseAPIClient
	{
		private static ActivityFeedAPI Instance = null;
		private static DBManagerParams dBManagerParams;

		/// <summary>
		/// Each call builds a fresh instance from the given parameters and overwrites the static
		/// Instance, so the most recent parameters win and no earlier instance is reused.
		/// </summary>
		public static ActivityFeedAPI GetInstance(DBManagerParams dBParams)
		{
			dBManagerParams = dBParams;
			Instance = new ActivityFeedAPI(dBParams);
			return Instance;
		}

		/// <summary>
		/// Copies connection settings into the BaseAPIClient fields; BaseUrl must be set here
		/// because every request URL below is BaseUrl followed by an endpoint path.
		/// </summary>
		private ActivityFeedAPI(DBManagerParams dBParams)
		{
			runtime = dBParams.JSRuntime;
			BaseUrl = dBParams.BaseUrl;
			DBClient = new DatabaseFactory(dBParams).RenleDexDbClient;
			AppCode = dBParams.AppCode;
		}

		/// <summary>
		/// Sends the post as multipart form data, with the photo bytes as a part named photo when
		/// there are any. The upload helper reads PostType, Id, Comment and auth from the
		/// dictionary, so ToKeyValue must produce those keys; a missing key throws and the caller
		/// gets a model with Success false.
		/// </summary>
		public async Task<ResponseModel> CreateActivityFeedPost(FeedPost feedPost, string authToken, string imageExtension)
		{
			ResponseModel baseResponseModel = new ResponseModel();

			try
			{
				var feedPostsDictionary = APIHelper.ToKeyValue(feedPost);
				// Dictionary.Add throws if the model already produced an auth key, and that
				// exception also ends in the catch below.
				feedPostsDictionary.Add("auth", authToken);
				baseResponseModel = await MakeRequestMultipartUpload<ResponseModel>(BaseUrl + $"/ActivityFeed/CreateOrUpdateActivityFeedPostV1", "POST",feedPost.Photo,imageExtension, feedPostsDictionary);

			}
			catch (Exception exp)
			{
				Console.WriteLine(exp);
				baseResponseModel.Success = false;
			}

			// If the helper returns null, as it does for a JSON null body, no exception occurs and
			// null is returned instead of a failed model.
			return baseResponseModel;
		}

		/// <summary>
		/// Edits go out as URL-encoded form fields through MakeRequest, so no separate photo part
		/// is uploaded; firebaseId names the post being edited.
		/// </summary>
		public async Task<ResponseModel> EditActivityFeedPost(string feedPostId, FeedPost feedPost, string authToken, string imageExtension)
		{
			ResponseModel baseResponseModel = new ResponseModel();
			try
			{
				var feedPostsDictionary = APIHelper.ToKeyValue(feedPost);
				feedPostsDictionary.Add("firebaseId", feedPostId);
				feedPostsDictionary.Add("auth", authToken);
				
				baseResponseModel = await MakeRequest<ResponseModel>(BaseUrl +$"/ActivityFeed/EditFeedPostText", "POST", feedPostsDictionary);
			}
			catch (Exception exp)
			{
				Console.WriteLine(exp);
				baseResponseModel.Success = false;
			}

			return baseResponseModel;
		}

		/// <summary>
		/// Deletion needs only the post's firebaseId and auth; any failure yields a model with
		/// Success false.
		/// </summary>
		public async Task<ResponseModel> DeleteActivityFeedPost(string feedPostId, string authToken)
		{
			ResponseModel responseModel = new ResponseModel();

			try
			{
				var feedPostsDictionary = new Dictionary<string, string> {{"firebaseId", feedPostId}, { "auth", authToken } };

				responseModel =await MakeRequest<ResponseModel>(BaseUrl + $"/ActivityFeed/DeleteActivityItemPost", "POST", feedPostsDictionary);
			}
			catch (Exception exp)
			{
				Console.WriteLine(exp);
				responseModel.Success = false;
			}

			return responseModel;
		}

		public async Task<ResponseModel> LikeUnlikePost(string auth, string feedId, bool isLike)
		{
			ResponseModel responseModel = new ResponseModel();

			try
			{
				// isLike is sent as the text True or False, as produced by Convert.ToString on a
				// bool.
				var feedPostsDictionary = new Dictionary<string, string>
				{
					{"auth", auth},
					{"firebaseId", feedId},
					{"isLike",Convert.ToString(isLike)}, 
				};

				responseModel = await MakeRequest<ResponseModel>(BaseUrl + $"/ActivityFeed/PostLikeOrUnlike", "POST", feedPostsDictionary);
			}
			catch (Exception exp)
			{
				responseModel.Success = false;
				Console.WriteLine(exp);
			}

			return responseModel;
		}

		/// <summary>
		/// One endpoint serves both new and updated comments; the comment model's fields plus auth
		/// form the body.
		/// </summary>
		public async Task<ResponseModel> PostorUpdateComments(string auth, CommentModel comment)
		{
			ResponseModel responseModel = new ResponseModel();
			try
			{
				var feedPostsDictionary = APIHelper.ToKeyValue(comment);
				feedPostsDictionary.Add("auth", auth);
				responseModel = await MakeRequest<ResponseModel>(BaseUrl + $"/ActivityFeed/PostComment", "POST", feedPostsDictionary);
			}
			catch (Exception exp)
			{
				responseModel.Success = false;
				Console.WriteLine(exp);
			}

			return responseModel;
		}

		/// <summary>
		/// Sends the whole comment model's fields to the delete endpoint, not just an id, together
		/// with auth.
		/// </summary>
		public async Task<ResponseModel> DeletePostComments(string auth, CommentModel comment)
		{
			ResponseModel responseModel = new ResponseModel();
			try
			{
				var feedPostsDictionary = APIHelper.ToKeyValue(comment);
				feedPostsDictionary.Add("auth", auth);
				responseModel = await MakeRequest<ResponseModel>(BaseUrl + $"/ActivityFeed/DeletePostComment", "POST", feedPostsDictionary);
			}
			catch (Exception exp)
			{
				responseModel.Success = false;
				Console.WriteLine(exp);
			}

			return responseModel;
		}

		/// <summary>
		/// Reads the feed with a GET whose query carries auth (escaped) and feedKeyId as given,
		/// with no body. If the request fails, the empty ActivityFeed created first is returned. If
		/// the reply deserializes to null, the log line throws on the null object and null is
		/// returned.
		/// </summary>
		public async Task<ActivityFeed> GetActivityFeed(string auth, string feedKeyId)
		{

			ActivityFeed activityfeed = new ActivityFeed();

			try
			{
				var feedPostsDictionary = new Dictionary<string, string>
				{

					{"auth", auth},
					{"feedKeyId", feedKeyId},
				};

				activityfeed = await MakeRequest<ActivityFeed>(BaseUrl + $"/ActivityFeed/GetActivityFeed?auth="+ Uri.EscapeDataString(auth) + "&feedKeyId="+ feedKeyId, "GET", (Dictionary<string, string>)null);

				Console.WriteLine("Activity feed recentItem:" + activityfeed.Comment + "feed key" + activityfeed.Id.ToString());
			}
			catch (Exception exp)
			{
				Console.WriteLine(exp);
			}

			return activityfeed;
		}

		/// <summary>
		/// Posts with no body and with auth in the query string. A null reply is replaced by an
		/// empty root object, so the method returns that object's log list instead of throwing.
		/// </summary>
		public async Task<List<ActivityFeedInteractionLog>> GetActivityFeedInteractions(string auth)
		{
			ActivityFeedInteractionRootObject activityFeedInteractionRootObject = new ActivityFeedInteractionRootObject();
			try
			{
				activityFeedInteractionRootObject = await MakeRequest<ActivityFeedInteractionRootObject>(BaseUrl + $"/ActivityFeed/GetFeedInteractions?auth="+Uri.EscapeDataString(auth), "POST", (Dictionary<string, string>)null) ?? new ActivityFeedInteractionRootObject();
			}
			catch (Exception exp)
			{
				Console.WriteLine(exp);
			}

			return activityFeedInteractionRootObject.activityFeedInteractionLogs;
		}
	}
}
