using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using EventApp.Core.Model;
using Newtonsoft.Json;
using RenleDex.Standard.HelperClasses;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Activity feed calls for likes, comments and post edits. Paths and form fields are those of
    /// the shared ActivityFeedAPI. A failed call returns a ResponseModel with ErrorOccured set.
    /// </summary>
    public partial class APIClient
    {
        private static APIClient Instance;

        public static APIClient getInstance()
        {
            if (Instance == null)
            {
                Instance = new APIClient();
            }
            return Instance;
        }

        public static void DisposeInstance()
        {
            Instance = null;
        }

        /// <summary>
        /// The local store the fetched items are saved to; set again when the app's database
        /// changes.
        /// </summary>
        public SQLClient _sqlClient;

        /// <summary>
        /// Fetches the start page items of the session's event and saves them for the current
        /// event: "success", "failed" when the server refused, "retry" when it could not be reached.
        /// </summary>
        public async Task<string> GetBrandList(string auth)
        {
            List<EventApp.Models.Brand> brands;
            List<BrandChoices> choices;
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(BaseUrl() + "/Brand/GetBrandList", new FormUrlEncodedContent(new Dictionary<string, string> { { "auth", auth } })).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        return "failed";
                    }
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    brands = JsonConvert.DeserializeObject<List<EventApp.Models.Brand>>(json);
                    choices = JsonConvert.DeserializeObject<List<BrandChoices>>(json);
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient GetBrandList Error : " + e.Message);
                return "retry";
            }
            if (brands == null)
            {
                return "failed";
            }
            int eventId = await SecureStorageWrapper.GetEventId(await SecureStorageWrapper.GetCurrentAppId());
            var options = new List<EventApp.Models.BrandOptions>();
            foreach (var brand in brands)
            {
                brand.Id = 0;
                brand.eventId = eventId;
            }
            foreach (var choice in choices)
            {
                foreach (var option in choice.Options ?? new List<EventApp.Models.BrandOptions>())
                {
                    option.Id = 0;
                    option.brandId = choice.brandId;
                    options.Add(option);
                }
            }
            var store = _sqlClient ?? SQLClient.getInstance();
            store.SaveBrandList(eventId, brands, options);
            store.UpdateBrandDatetime(DateTime.UtcNow);
            return "success";
        }

        /// <summary>
        /// Sends the user's text answer to a start page item: "success", "failed" when the server
        /// refused it, "retry" when it could not be reached.
        /// </summary>
        public Task<string> BrandPostTextFeedback(string auth, int brandId, string text)
        {
            return PostFeedback("/Brand/PostTextFeedback", new Dictionary<string, string> { { "auth", auth }, { "brandId", Convert.ToString(brandId) }, { "text", text } });
        }

        /// <summary>
        /// Sends the choices the user picked (their sub-brand ids) for a start page item; answers as
        /// BrandPostTextFeedback.
        /// </summary>
        public Task<string> BrandPostOptionFeedback(string auth, int brandId, List<string> subBrandIds)
        {
            return PostFeedback("/Brand/PostOptionFeedback", new Dictionary<string, string> { { "auth", auth }, { "brandId", Convert.ToString(brandId) }, { "subBrandIds", string.Join(",", subBrandIds) } });
        }

        /// <summary>
        /// The address of the page with every participant's answers to the item; the query given
        /// is added to it. Built here, as DialogueAPI builds its result pages; no request is made.
        /// </summary>
        public Task<string> BrandViewResponses(string auth, int brandId, string query)
        {
            return Task.FromResult(BaseUrl() + "/Brand/Results?brandId=" + brandId + "&auth=" + Uri.EscapeDataString(auth ?? "") + query);
        }

        /// <summary>
        /// The address of the page with the user's own answers to the item, built as
        /// BrandViewResponses.
        /// </summary>
        public Task<string> ViewBrandsMyResponses(string auth, int brandId, string query)
        {
            return Task.FromResult(BaseUrl() + "/Brand/MyResults?brandId=" + brandId + "&auth=" + Uri.EscapeDataString(auth ?? "") + query);
        }

        private static async Task<string> PostFeedback(string path, Dictionary<string, string> form)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(BaseUrl() + path, new FormUrlEncodedContent(form)).ConfigureAwait(false);
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var result = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ResponseModel>(json);
                    return response.IsSuccessStatusCode && result != null && !result.ErrorOccured ? "success" : "failed";
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient " + path + " Error : " + e.Message);
                return "retry";
            }
        }

        /// <summary>
        /// The server's clock (UTC), so that a wrong device clock opens nothing early; the device's
        /// when the server cannot be reached.
        /// </summary>
        public async Task<DateTime> GetCurrentUtc()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var json = await client.GetStringAsync(BaseUrl() + "/Client/GetCurrentUTC").ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<DateTime>(json).ToUniversalTime();
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient GetCurrentUtc Error : " + e.Message);
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// The choices of a start page item as the server sends them.
        /// </summary>
        private class BrandChoices
        {
            public int brandId { get; set; }
            public List<EventApp.Models.BrandOptions> Options { get; set; }
        }

        private static string BaseUrl()
        {
            return (DBFactory.DBManagerParams?.BaseUrl ?? APICalls.FeedClient.BaseUrl).TrimEnd('/');
        }

        public Task<ResponseModel> LikeUnlikePost(string auth, string feedId, bool isLike)
        {
            return Post("/ActivityFeed/PostLikeOrUnlike", new Dictionary<string, string>
            {
                { "auth", auth },
                { "firebaseId", feedId },
                { "isLike", Convert.ToString(isLike) }
            });
        }

        public Task<ResponseModel> PostComments(string auth, string feedId, string commentType, string text)
        {
            var comment = new RenleDex.Standard.Model.CommentModel { FeedFireBaseId = feedId, CommentType = commentType, Comment = text, CreatedOn = DateTime.UtcNow };
            return Post("/ActivityFeed/PostComment", WithAuth(comment.ToKeyValue(), auth));
        }

        /// <summary>
        /// Same endpoint as a new comment; the existing comment id makes it an update.
        /// </summary>
        public Task<ResponseModel> UpdateComments(string auth, string commentId, string commentType, string text)
        {
            var comment = new RenleDex.Standard.Model.CommentModel { Id = ParseId(commentId), CommentType = commentType, Comment = text, CreatedOn = DateTime.UtcNow };
            return Post("/ActivityFeed/PostComment", WithAuth(comment.ToKeyValue(), auth));
        }

        public Task<ResponseModel> DeleteComments(string auth, string commentId)
        {
            var comment = new RenleDex.Standard.Model.CommentModel { Id = ParseId(commentId) };
            return Post("/ActivityFeed/DeletePostComment", WithAuth(comment.ToKeyValue(), auth));
        }

        public Task<ResponseModel> DeleteFeedPost(string auth, string feedId)
        {
            return Post("/ActivityFeed/DeleteActivityItemPost", new Dictionary<string, string> { { "firebaseId", feedId }, { "auth", auth } });
        }

        /// <summary>
        /// Changes the text of the post with this firebase id; no photo is sent.
        /// </summary>
        public Task<ResponseModel> EditFeedPost(string auth, string firebaseId, string commentType, string comment)
        {
            var feedPost = new RenleDex.Standard.Model.FeedPost { PostType = commentType, Comment = comment };
            var form = WithAuth(feedPost.ToKeyValue(), auth);
            form.Add("firebaseId", firebaseId);
            return Post("/ActivityFeed/EditFeedPostText", form);
        }

        /// <summary>
        /// Takes the user's state in the event (answered dialogues, saved sessions, ...) from the
        /// state service into the local data.
        /// </summary>
        public Task<bool> SetStateFromServer(string auth, int eventId)
        {
            return new UserStateManagement.Standard.Helpers.StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new UserStateAPI.UserStateLocalDB(), AppSettings.Current.StateManagementUrl, string.Empty)).GetStateEntityFromServer(auth, eventId);
        }

        /// <summary>
        /// Reports a tap on the event's advertisement with this id.
        /// </summary>
        public Task<RenleDex.Standard.Model.ResponseModel> ReportAdvertisementClick(string auth, int advertisementId)
        {
            return RenleDex.Standard.Api.AnalyticalAdvertisementClient.GetInstance(DBFactory.DBManagerParams).ReportAdvertisementClick(auth, Convert.ToString(advertisementId));
        }

        private static Dictionary<string, string> WithAuth(Dictionary<string, string> form, string auth)
        {
            form.Add("auth", auth);
            return form;
        }

        private static int ParseId(string id)
        {
            return int.TryParse(id, out var value) ? value : 0;
        }

        /// <summary>
        /// Posts the form to the event's base address. The HTTP status is not checked, as in the
        /// other clients: the body decides.
        /// </summary>
        private static async Task<ResponseModel> Post(string path, Dictionary<string, string> form)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(BaseUrl() + path, new FormUrlEncodedContent(form)).ConfigureAwait(false);
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var result = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ResponseModel>(json);
                    return result ?? new ResponseModel { ErrorOccured = true, ErrorMessage = response.ReasonPhrase };
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient " + path + " Error : " + e.Message);
                return new ResponseModel { ErrorOccured = true, ErrorMessage = e.Message };
            }
        }
    }
}
