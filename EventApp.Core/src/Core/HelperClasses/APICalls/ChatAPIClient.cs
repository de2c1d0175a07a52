/*
 * Wraps the server's Messaging endpoints: each method posts the auth token, plus a participant id
 * or chat message where needed, to a path under a base URL, reads the response body as text and
 * turns it into a response model. The base URL is read from AppSettings.Current.ManageUrl when the
 * object is built and can be replaced later through Init. Instance creates one shared object on
 * first access, but the public constructor also allows separate objects, each with its own base
 * URL.
 */
using EventApp.Core.Model;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace EventApp.Core.HelperClasses.APICalls
{
    public class ChatAPIClient : Interfaces.IChatAPIClient
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static ChatAPIClient instance;
        private string _baseUrl;

        public static ChatAPIClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ChatAPIClient();
                }
                return instance;
            }
        }

        public ChatAPIClient()
        {
            // The settings value is read only once, so a later change to ManageUrl reaches this
            // object only through Init.
            _baseUrl = AppSettings.Current.ManageUrl;
        }

        /// <summary>
        /// Every request method joins _baseUrl at call time, so calls made after Init use the new
        /// URL and calls already started keep the old one.
        /// </summary>
        public void Init(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        public async Task<FirebaseTokenResponseModel> GetUserFirebaseToken(string authToken)
        {
            var client = new HttpClient();
            // The token goes into the form body URL-encoded.
            var content = new StringContent($"auth={Uri.EscapeDataString(authToken)}");
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            // The HTTP status is never inspected; the body is read and deserialized whatever the
            // status is.
            var response = (await client.PostAsync(_baseUrl + "/Messaging/GetUserToken", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

            return JsonConvert.DeserializeObject<FirebaseTokenResponseModel>(await response);
        }

        public async Task<BaseResponseModel> PostChatMessage(string authToken, ChatMessageDTO chatMessageDTO)
        {
            string endPoint = $"{_baseUrl}/Messaging/PostChatMessage?auth={Uri.EscapeDataString(authToken)}";
            // Wrapping the DTO in an anonymous object nests it, so the body is {"chatMessageDTO":
            // {...}} rather than the DTO's fields at the top level.
            var content = new StringContent(JsonConvert.SerializeObject(new { chatMessageDTO }));

            var client = new HttpClient();
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = (await client.PostAsync(endPoint, content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            string JSONResponse = await response;
            var jsonResponseObj = Newtonsoft.Json.Linq.JObject.Parse(JSONResponse);

            // A missing "Success" key gives false and a missing "Reason" key gives a null
            // ErrorMessage; for example {"Success":true} yields Success true with no message. A
            // body that is not a JSON object makes JObject.Parse throw to the caller.
            return new BaseResponseModel { Success = jsonResponseObj["Success"] != null ? (bool)jsonResponseObj["Success"] : false, ErrorMessage = jsonResponseObj["Reason"] != null ? jsonResponseObj["Reason"].ToString() : null };
        }
        /// <summary>
        /// Sends a form body such as auth=&lt;escaped token&gt;&amp;participantId=42. Only
        /// "Success" is read from the reply; any reason text is dropped.
        /// </summary>
        public async Task<BaseResponseModel> BlockParticipant(string authToken, int participantId)
        {
            var client = new HttpClient();
            var content = new StringContent($"auth={Uri.EscapeDataString(authToken)}&participantId={participantId}");
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = (await client.PostAsync(_baseUrl + "/Messaging/BlockParticipant", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            string JSONResponse = await response;
            var jsonResponseObj = Newtonsoft.Json.Linq.JObject.Parse(JSONResponse);
            return new BaseResponseModel
            {
                Success = jsonResponseObj["Success"] != null ? (bool)jsonResponseObj["Success"] : false
            };
        }

        /// <summary>
        /// Same request and reply handling as BlockParticipant, sent to the UnblockParticipant
        /// path.
        /// </summary>
        public async Task<BaseResponseModel> UnblockParticipant(string authToken, int participantId)
        {
            var client = new HttpClient();
            var content = new StringContent($"auth={Uri.EscapeDataString(authToken)}&participantId={participantId}");
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = (await client.PostAsync(_baseUrl + "/Messaging/UnblockParticipant", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            string JSONResponse = await response;
            var jsonResponseObj = Newtonsoft.Json.Linq.JObject.Parse(JSONResponse);
            return new BaseResponseModel
            {
                Success = jsonResponseObj["Success"] != null ? (bool)jsonResponseObj["Success"] : false
            };
        }

        /// <summary>
        /// Only the token goes into the form body, and the reply is deserialized directly into the
        /// list response model.
        /// </summary>
        public async Task<ChatBlockedParticipantsResponse> ListBlockedParticipants(string authToken, int participantId)
        {
            var client = new HttpClient();
            var content = new StringContent($"auth={Uri.EscapeDataString(authToken)}");
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = (await client.PostAsync(_baseUrl + "/Messaging/ListBlockedParticipants", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<ChatBlockedParticipantsResponse>(await response);
        }
    }
}
