/*
 * Gives the activity-feed screens one place to create, page, like, comment on, edit and delete
 * feed posts and to read feed interactions. Almost every method first reads the current
 * application instance id from SecureStorageWrapper, then reads the auth token stored under a key
 * formatted from that id. If either is missing, the method returns null, or simply returns when it
 * has no result. Creating a post, reading interactions and reading a single feed are sent directly
 * to ActivityFeed paths under BaseUrl. Likes, comments, edits and deletes are passed, with the
 * token, to the APIClient singleton. Paging is handed to the static FeedDelegate, and the paging
 * position is kept in secure storage under the LastMessageId key, so successive load calls
 * continue from where the last one stopped.
 */
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using Ixvovik.Core.Interfaces;
using EventApp.Core.Model;
using RenleDex.ChatLib;

namespace EventApp.Core.HelperClasses.APICalls
{
    public class FeedClient : EventApp.Core.Interfaces.IFeedClient
    {
        /// <summary>
        /// Set from outside this class; while it is null the load methods receive no posts.
        /// </summary>
        public static IActivityFeed FeedDelegate;
        private static bool isFeedInitialized = false;
        /// <summary>
        /// Re-read on every access, so a change to ManageUrl takes effect on the next request.
        /// </summary>
        public static string BaseUrl => AppSettings.Current.ManageUrl;

        private static FeedClient Instance;
        /// <summary>
        /// Creates the shared object on the first call and returns that same object on every later
        /// call.
        /// </summary>
        public static FeedClient getInstance()
        {
            if (Instance == null)
            {
                Instance = new FeedClient();
            }
            return Instance;
        }

        /// <summary>
        /// Returns null when the app id or token is missing, when the reply body is empty, or when
        /// building or sending the request throws (the exception is logged). Otherwise it returns a
        /// model built from the server's error fields.
        /// </summary>
        public async Task<BaseResponseModel> CreateActivityFeedPost(FeedPost feedPost)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            BaseResponseModel  baseResponse = null;

            try
            {
                var formContent = new MultipartFormDataContent();
                // A photo part is added only when there are bytes. It gets a random GUID file name
                // ending in .jpeg and the form name "photo".
                if (feedPost.Photo != null && feedPost.Photo.Length > 0)
                {
                    var fileContent = new ByteArrayContent(feedPost.Photo);
                    fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        FileName = Guid.NewGuid().ToString() + ".jpeg",
                        Name = "photo"
                    };
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                    formContent.Add(fileContent);
                }
                // postType is always sent. A null PostType makes the StringContent constructor
                // throw, and the catch below turns that into a logged error and a null result.
                var postTypeStr = new StringContent(feedPost.PostType);
                formContent.Add(postTypeStr, "postType");

                var Index = new StringContent(feedPost.Id.ToString());
                formContent.Add(Index, "id");

                // The comment part is left out entirely when the text is null or empty, rather
                // than being sent blank.
                if (!string.IsNullOrEmpty(feedPost.Comment))
                {
                    var comment = new StringContent(feedPost.Comment);
                    formContent.Add(comment, "comment");
                }

                using (var client = new HttpClient())
                {
                    // The token goes in the query string, escaped with Uri.EscapeDataString, while
                    // the post data goes in the multipart body.
                    string endPoint = $"{BaseUrl}/ActivityFeed/CreateOrUpdateActivityFeedPostV1?auth={Uri.EscapeDataString(authToken)}";

                    var response = (await client.PostAsync(endPoint, formContent).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

                    string JSONResponse = await response;

                    // An empty reply leaves baseResponse null, so callers see the same result as
                    // for a missing token.
                    if (!string.IsNullOrEmpty(JSONResponse))
                    {
                        var jsonResponseObj = Newtonsoft.Json.Linq.JObject.Parse(JSONResponse);
                        baseResponse = new BaseResponseModel();
                        // Success takes the opposite of the server's "ErrorOccured" field, and
                        // defaults to false when that field is absent.
                        baseResponse.Success = jsonResponseObj["ErrorOccured"] != null ? !(bool)jsonResponseObj["ErrorOccured"] : false;
                        // The server's "ErrorMessage" text is copied as is; a missing key gives
                        // null.
                        baseResponse.ErrorMessage = jsonResponseObj["ErrorMessage"] != null ? jsonResponseObj["ErrorMessage"].ToString() : null;
                    }
                }
            }

            catch (Exception e)
            {
                Logger.PrintErrorMessage("Error creating in post : " + e.Message);
            }

            return baseResponse;
        }

        /// <summary>
        /// Fetches the event's participants through ParticipantsAPI and discards the awaited result
        /// here. It returns silently, with no error, when the app id, token or event id is missing
        /// or the stored participant id is not an integer. Being async void, callers cannot await
        /// its completion.
        /// </summary>
        public async void LoadParticipants()
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return;
            }

            var eventId = SecureStorageWrapper.GetEventId(applicationInstanceId).Result;
            if (eventId == null)
            {
                return;
            }
            var participantId = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.ParticipantId)).Result;

            // The participant id is stored as text, so a null or non-numeric value makes TryParse
            // fail and the method stop.
            if (!int.TryParse(participantId, out var result))
                return;

            // The cast follows the null check above, so eventId holds a value at this point.
            await RenleDex.Standard.Api.ParticipantsAPI.GetInstance(DBFactory.DBManagerParams).GetParticipants(authToken, (int)eventId, result);

        }
        /// <summary>
        /// Asks FeedDelegate for the next page of up to 10 posts for the current event. A reload
        /// clears the stored position so the page starts from the beginning; otherwise the page
        /// starts after the stored id. Returns null when the app id or event id is missing.
        /// </summary>
        public ObservableCollection<ActivityFeedModel> LoadPosts(bool reload)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }

            string lastMessageId = string.Empty;
            if (reload)
            {
                // Writes the empty string to storage so the position reset persists even if the
                // delegate call below does not run.
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.LastMessageId), lastMessageId);
                lastMessageId = string.Empty;
            }
            else {
                lastMessageId = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.LastMessageId)).Result;
            }
            var eventId = SecureStorageWrapper.GetEventId(applicationInstanceId).Result;
            if (eventId == null)
            {
                return null;
            }

            string tempMessageId = string.Empty;
            // When FeedDelegate is null the null-conditional call is skipped and tempMessageId
            // keeps its empty initial value. Example: with reload=true, lastMessageId is "" and
            // the delegate returns up to 10 posts and sets tempMessageId to, say, X; the next call
            // with reload=false reads X and continues from there.
            var posts = FeedDelegate?.ReceiveFeeds(10, lastMessageId, Convert.ToInt32(eventId), out tempMessageId);

            // Stored even when no posts came back, so a null delegate leaves the position reset to
            // empty.
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.LastMessageId), tempMessageId);

            // An empty collection, rather than null, is returned when the delegate gives nothing,
            // so bound views always get a collection.
            if (posts != null)
                return new ObservableCollection<ActivityFeedModel>(posts);

            return new ObservableCollection<ActivityFeedModel>();
        }
        /// <summary>
        /// Same paging as LoadPosts, but it returns a List and gives null when the delegate returns
        /// nothing. Both methods read and write the same LastMessageId key, so calling one moves
        /// the position for the other.
        /// </summary>
        public List<ActivityFeedModel> LoadActivityPosts(bool reload)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }

            string lastMessageId = string.Empty;
            if (reload)
            {
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.LastMessageId), lastMessageId);
                lastMessageId = string.Empty;
            }
            else
            {
                lastMessageId = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.LastMessageId)).Result;
            }
            var eventId = SecureStorageWrapper.GetEventId(applicationInstanceId).Result;
            if (eventId == null)
            {
                return null;
            }

            string tempMessageId = string.Empty;

            var posts = FeedDelegate?.ReceiveFeeds(10, lastMessageId, Convert.ToInt32(eventId), out tempMessageId);
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.LastMessageId), tempMessageId);
            if (posts != null)
                return posts;
            return null;
        }
        /// <summary>
        /// Resolves the token, then passes the request to APIClient and returns its result
        /// unchanged. It returns null when the app id or token is missing.
        /// </summary>
        public async Task<ResponseModel> LikeUnlikePost(string activityFeedId, bool isLike)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            return await APIClient.getInstance().LikeUnlikePost(authToken, activityFeedId, isLike);

        }
        /// <summary>
        /// Same token lookup and null returns as LikeUnlikePost; the comment type and text go to
        /// APIClient as given.
        /// </summary>
        public async Task<ResponseModel> PostComments(string activityFeedId, string commentType, string commentText)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            return await APIClient.getInstance().PostComments(authToken, activityFeedId, commentType, commentText);

        }
        /// <summary>
        /// Edits an existing comment by its id, with the same token lookup and null returns as the
        /// other forwarding methods.
        /// </summary>
        public async Task<ResponseModel> UpdateComments(string commentId, string commentType, string commentText)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            return await APIClient.getInstance().UpdateComments(authToken, commentId, commentType, commentText);
        }

        /// <summary>
        /// Deletes a comment by id through APIClient; it returns null when there is no app id or
        /// token.
        /// </summary>
        public async Task<ResponseModel> DeleteComments(string commentId)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            return await APIClient.getInstance().DeleteComments(authToken, commentId);
        }

        /// <summary>
        /// Deletes a feed post by id through APIClient, with the same early null returns.
        /// </summary>
        public async Task<ResponseModel> DeleteFeedPost(string feedId)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            return await APIClient.getInstance().DeleteFeedPost(authToken, feedId);
        }

        /// <summary>
        /// Issues a GET with the token in the query string. It returns the list only when it is
        /// present and non-empty; an empty list, a missing key, unreadable JSON or any exception
        /// all give null.
        /// </summary>
        public async Task<List<RecentActivityModel>> GetFeedInteractions()
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            try
            {
                var client = new HttpClient();
                string endPoint = $"{BaseUrl}/ActivityFeed/GetFeedInteractions?auth={Uri.EscapeDataString(authToken)}";
                var response = (await client.GetAsync(endPoint).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

                string JSONResponse = await response;

                var APIRespObj = Newtonsoft.Json.JsonConvert.DeserializeObject<InteractionRootObject>(JSONResponse);
                // Writes the whole reply body to the console log.
                Logger.PrintConsoleMessage("Get Feed Interactions" + JSONResponse);

                if (APIRespObj != null && APIRespObj.recentInteractions != null && APIRespObj.recentInteractions.Count > 0)
                {
                    return APIRespObj.recentInteractions;
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("GetListApplication Error : " + e.Message);
            }
            return null;
        }
        /// <summary>
        /// Builds the model by hand from the reply's JSON keys. A missing key makes ToString be
        /// called on null, and a malformed number or date makes Parse throw. The catch then logs
        /// the error and returns the partly filled model, not null; only an empty reply gives null.
        /// </summary>
        public async Task<ActivityFeedModel> GetActivityFeed(string activityFeedId)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            ActivityFeedModel activityFeed = new ActivityFeedModel();
            try
            {
                var client = new HttpClient();
                string endPoint = $"{BaseUrl}/ActivityFeed/GetActivityFeed?auth={Uri.EscapeDataString(authToken)}&feedKeyId={activityFeedId}";
                var response = (await client.GetAsync(endPoint).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

                string JSONResponse = await response;
                Logger.PrintConsoleMessage("Get Feed Interactions" + JSONResponse);
                if (!string.IsNullOrEmpty(JSONResponse))
                {
                    Logger.PrintConsoleMessage("Response LikeUnlikePost :" + JSONResponse);
                    var jsonData = Newtonsoft.Json.Linq.JObject.Parse(JSONResponse);
                    activityFeed.ParticipantId=int.Parse( jsonData["ParticipantId"].ToString());
                    activityFeed.Comment= jsonData["Comment"].ToString();
                    activityFeed.ImageUrl= jsonData["ImageUrl"].ToString();
                    activityFeed.FirebaseId= jsonData["FirebaseId"].ToString(); 
                    // DateTime.Parse applies the current culture's date rules to the server text.
                    activityFeed.CreatedOn= DateTime.Parse(jsonData["CreatedOn"].ToString());
                    activityFeed.ActivityFeedCommentsCount = int.Parse(jsonData["ActivityFeedCommentsCount"].ToString());
                    activityFeed.ActivityFeedLikeCounts = int.Parse(jsonData["ActivityFeedLikeCounts"].ToString());
                    // The comments array is parsed again from its text. Keys are matched by exact
                    // case, so each comment reads "FireBaseId" while the feed itself reads
                    // "FirebaseId".
                    Newtonsoft.Json.Linq.JArray activityFeedCommentsDtos = Newtonsoft.Json.Linq.JArray.Parse(jsonData["ActivityFeedCommentsDtos"].ToString());
                    activityFeed.ActivityFeedCommentsDtos = new List<RenleDex.ChatLib.CommentModel>();
                    foreach (var commentsDto in activityFeedCommentsDtos)
                    {
                        RenleDex.ChatLib.CommentModel commentModel = new RenleDex.ChatLib.CommentModel();
                        commentModel.Comment = commentsDto["Comment"].ToString();
                        commentModel.Id= int.Parse(commentsDto["Id"].ToString());
                        commentModel.FireBaseId = commentsDto["FireBaseId"].ToString();
                        commentModel.participantId=int.Parse(commentsDto["ParticipantId"].ToString());
                        commentModel.CommentType = commentsDto["CommentType"].ToString();
                        commentModel.CreatedOn = DateTime.Parse(commentsDto["CreatedOn"].ToString());
                        activityFeed.ActivityFeedCommentsDtos.Add(commentModel);
                    }

                    // These fields are read after the comment loop, so a bad comment entry leaves
                    // them at their defaults in the returned model.
                    activityFeed.ActivityFeedInteractionsCount = int.Parse(jsonData["ActivityFeedInteractionsCount"].ToString());
                    activityFeed.ApplicationInstanceId=int.Parse(jsonData["ApplicationInstanceId"].ToString());
                    activityFeed.ActivityFeedPostTypeId = int.Parse(jsonData["ActivityFeedPostTypeId"].ToString());
                    activityFeed.ImageRotationOrientation = jsonData["ImageRotationOrientation"].ToString();
                }
                else { 
                // An empty reply is the only path that returns null once a token has been found.
                activityFeed = null;
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("GetListApplication Error : " + e.Message);
               
            }
            return activityFeed;
        }
        /// <summary>
        /// Changes a post's text through APIClient using its Firebase id. Like the other forwarding
        /// methods, it returns null when there is no app id or token.
        /// </summary>
        public async Task<EventApp.Core.Model.ResponseModel> EditFeedPost(string firebaseId, string commentType, string comment)
        {
            var applicationInstanceId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (applicationInstanceId == null)
            {
                return null;
            }
            var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(applicationInstanceId, SecureStorageWrapper.AuthTokenKey)).Result;
            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }
            return await APIClient.getInstance().EditFeedPost(authToken, firebaseId, commentType, comment);
        }
    }

    /// <summary>
    /// Deserialization target for the GetFeedInteractions reply.
    /// </summary>
    internal class InteractionRootObject
    {
        /// <summary>
        /// Maps the server key "activityFeedInteractionLogs" onto recentInteractions; without it,
        /// Newtonsoft would look for a key named after the property.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activityFeedInteractionLogs")]
        public List<EventApp.Core.Model.RecentActivityModel> recentInteractions { get; set; }
    }
}
