/*
 * Holds the shared HTTP plumbing that the API clients here inherit. It also holds fields the
 * subclasses fill in their constructors: base URL, JS runtime, database client, app code and
 * platform. Each helper opens its own HttpClient, sends one request, reads the body and
 * deserializes it with Newtonsoft.Json into the requested type. Request bodies take several
 * shapes: URL-encoded form fields, multipart form data with an image part, or JSON, and some
 * helpers add a Basic Authorization header. Failures surface as exceptions, most of whose messages
 * carry the HTTP status code and reason phrase; the subclass methods catch these and turn them
 * into their own failure values.
 */
namespace RenleDex.Standard.Api
{
    using RenleDex.Standard.DB;
    using RenleDex.Standard.HelperClasses;
    using Microsoft.JSInterop;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Text;
    using System.Net.Http.Headers;
    using System.Collections.Generic;
    using RenleDex.Standard.Model;
    using RenleDex.Standard.Platforms;
    using RenleDex.Standard.ViewModels.EventHub;

    public class BaseAPIClient
    {
        /// <summary>
        /// Prefix for endpoint paths: subclasses append paths such as
        /// /ActivityFeed/GetActivityFeed, and MakeRequestMultipartUpload builds its own URL from
        /// it.
        /// </summary>
        public string BaseUrl { get; set; }
        public IRenleDexDBRepo DBClient;
        public IJSRuntime runtime;
        public string AppCode;
        public string EventHubBaseurl { get; set; }
        public string DialogueIngestorBaseUrl { get; set; }
        public string DialogueResponseUrl;
        /// <summary>
        /// ApplicationAPI sets this in its constructor and uses it to choose the database write
        /// path.
        /// </summary>
        public Platform platform;


        /// <summary>
        /// This is used to make a post to a url using user-defined parameters
        /// T is the return object
        /// Dictionary with key, value string pairs is the form data POSTed
        /// </summary>
        public async Task<T> MakeRequest<T>(string apiUrl, string httpMethod, Dictionary<string, string> postParams = null, bool showConfirmMessage = false)
        {
            // A new HttpClient is created and disposed on each call. Fields in postParams become
            // an application/x-www-form-urlencoded body; with null, the request has no body, which
            // the GET and query-string callers rely on.
            using (var client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod), apiUrl ?? "");
                if (postParams != null)
                    request.Content = new FormUrlEncodedContent(postParams);

                // Network errors from SendAsync or from reading the body happen outside the try
                // below and propagate without the status wrapper.
                HttpResponseMessage response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();
                try
                {
                    // An empty body is forced into the catch, so the thrown message names the
                    // status. For example, an empty 500 reply gives the message ending in
                    // InternalServerError Internal Server Error.
                    if (json != "")
                    {
                        // The status code is not checked here: any non-empty body is deserialized,
                        // so a JSON body from an error reply reaches the caller as T if it fits.
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                    else
                        throw new Exception();
                }
                catch (Exception exp)
                {
                    throw new Exception(string.Format("An error ocurred while calling the API. It responded with the following message: {0} {1}", response.StatusCode, response.ReasonPhrase) + exp.Message);
                }
            }
        }


        /// <summary>
        /// Makes a request with a Basic authorization header
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="apiUrl"></param>
        /// <param name="httpMethod"></param>
        /// <param name="auth"></param>
        /// <returns></returns> 
        public static async Task<T> MakeRequestWithAuthKey<T>(string apiUrl, string httpMethod, string auth)
        {
            // Static, so it uses no instance fields. auth is placed verbatim after Basic and no
            // body is sent; otherwise it reads and deserializes like MakeRequest.
            using (var client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod), apiUrl ?? "");
                request.Headers.Add("Authorization", $"Basic {auth}");
                HttpResponseMessage response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();
                try
                {
                    if (json != "")
                    {
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                    else
                        throw new Exception();
                }
                catch (Exception exp)
                {
                    throw new Exception(string.Format("An error ocurred while calling the API. It responded with the following message: {0} {1}", response.StatusCode, response.ReasonPhrase) + exp.Message);
                }
            }
        }

        /// <summary>
        /// Make multipart upload
        /// </summary>
        /// <typeparam name="T">Response model</typeparam>
        /// <param name="apiUrl">URL</param>
        /// <param name="httpMethod">HTTP method</param>
        /// <param name="imageBytes">byte array</param>
        /// <param name="imageExtension">image extension</param>
        /// <param name="postParams">Post params</param>

        /// <returns></returns>
        public async Task<T> MakeRequestMultipartUpload<T>(string apiUrl, string httpMethod, byte[] imageBytes, string imageExtension, Dictionary<string, string> postParams = null)
        {
            // Posts to the CreateOrUpdateActivityFeedPostV1 path under BaseUrl, with the escaped
            // auth value in the query string. postParams must hold PostType, Id, Comment and auth:
            // null postParams or a missing key throws, and every exception is rethrown as a new
            // Exception with the same message.
            try
            {

                MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();
                // The image part is added only for non-empty bytes. It is always named photo,
                // typed image/jpeg and given a random GUID file name ending in .jpeg.
                if (imageBytes != null && imageBytes.Length > 0)
                {

                    var byteArrayContent = new ByteArrayContent(imageBytes);
                    byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        FileName = Guid.NewGuid().ToString() + $".jpeg",
                        Name = "photo"

                    };

                    byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");

                    multipartFormDataContent.Add(byteArrayContent);

                }
                foreach (var keyValuePair in postParams)
                {
                    // Logs each field, printing *** in place of the auth value.
                    Console.WriteLine(keyValuePair.Key +" " + (keyValuePair.Key == "auth" ? "***" : keyValuePair.Value));
                }
                multipartFormDataContent.Add(new StringContent(postParams["PostType"]), "postType");
                multipartFormDataContent.Add(new StringContent(postParams["Id"]), "id");
                // comment is added only when it is non-empty, while postType and id are always
                // sent.
                if (!string.IsNullOrEmpty(postParams["Comment"]))
                    multipartFormDataContent.Add(new StringContent(postParams["Comment"]), "comment");

                using (var client = new HttpClient())
                {
                    var url = string.Format("{0}/ActivityFeed/CreateOrUpdateActivityFeedPostV1?auth={1}", BaseUrl, Uri.EscapeDataString(postParams["auth"]));
                    // ConfigureAwait(false) lets the continuation run off the captured context. An
                    // empty reply throws, and a non-empty one is deserialized whatever its status.
                    var httpResponse = await client.PostAsync(url, multipartFormDataContent).ConfigureAwait(false);
                    var response = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!String.IsNullOrEmpty(response))
                    {
                         return JsonConvert.DeserializeObject<T>(response);
                    }
                    else
                        throw new Exception();
                }



            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }

        /// <summary>
        /// This returns a HTTPStatusCode for a put/post method
        /// </summary>
        /// <param name="apiUrl"></param>
        /// <param name="httpMethod"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public async Task<bool> MakeRequestWithStatusCode(string apiUrl, string httpMethod, object obj)
        {

            // Serializes obj into a UTF-8 JSON body and reports only whether the status was in the
            // 200 to 299 range; the reply body is never read. Transport errors from SendAsync
            // propagate.
            using (var client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod), apiUrl ?? "");
                string json = JsonConvert.SerializeObject(obj);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.SendAsync(request);
                try
                {
                    return response.IsSuccessStatusCode;
                }
                catch (Exception exp)
                {
                    throw new Exception(string.Format("An error ocurred while calling the API. It responded with the following message: {0} {1}", response.StatusCode, response.ReasonPhrase)+exp.Message);
                }
            }
        }

        public async Task<T> MakeRequestWithMultipartFormData<T>(string apiUrl, string httpMethod, byte[] imageBytes, string imageExtension, Dictionary<string, string> postParams = null)
        {
            try
            {
                // Builds a multipart body with one image part named photo. Its file name is a GUID
                // plus imageExtension, so png gives a name ending in .png, and its content type is
                // image/jpg whatever the extension.
                MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent();

                // imageBytes must not be null, because ByteArrayContent rejects null; the
                // resulting exception is rethrown carrying only its message.
                var byteArrayContent = new ByteArrayContent(imageBytes);
                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue(@"form-data")
                {
                    FileName = Guid.NewGuid().ToString() + $".{imageExtension}",
                    Name = "photo"
                };
                byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpg");
                multipartFormDataContent.Add(byteArrayContent);


                if (postParams != null)
                {
                    foreach (var keyValuePair in postParams)
                    {
                        // Each field becomes a form part named by its key; a null value makes
                        // StringContent throw.
                        multipartFormDataContent.Add(new StringContent(keyValuePair.Value), keyValuePair.Key);
                    }
                }

                // Sending and deserializing go through the HttpContent overload of MakeRequest, so
                // its empty-body and error-message rules apply here too.
                return await MakeRequest<T>(apiUrl, httpMethod, multipartFormDataContent);

            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }

        public async Task<T> MakeRequest<T>(string apiUrl, string httpMethod, HttpContent content)
        {
            // Same flow as the dictionary overload, but the caller supplies the finished body;
            // null sends no body.
            using (var client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod), apiUrl ?? "");
                if (content != null)
                    request.Content = content;

                HttpResponseMessage response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();
                try
                {
                    if (json != "")
                    {
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                    else
                        throw new Exception();
                }
                catch (Exception exp)
                {
                    throw new Exception(string.Format("An error ocurred while calling the API. It responded with the following message: {0} {1}", response.StatusCode, response.ReasonPhrase)+exp.Message);
                }
            }
        }

        /// <summary>
		/// Posts a list of usage data as JSON with a Basic authorization header
		/// </summary>
		/// <returns>T</returns>
		/// <param name="apiUrl">URL</param>
		/// <param name="httpMethod">HTTP method</param>
		/// <param name="auth">user authentication token</param>
		/// <param name="postParams">Usage data posted</param>
		public async Task<T> MakeRequestWithAuthToken<T>(string apiUrl, string httpMethod, string auth, List<UsageData> postParams, bool showConfirmMessage=false)
        {
            // Sends the usage list as a JSON array with a Basic Authorization header. Unlike
            // MakeRequest, this helper checks the status: a reply outside 200 to 299 throws with
            // the status and reason, even if it has a body.
            using (var client = new HttpClient())
            {
                HttpContent content = new StringContent(JsonConvert.SerializeObject(postParams), Encoding.UTF8, "application/json");
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod), apiUrl ?? "");
                request.Headers.Add("Authorization", $"Basic {auth}");
                request.Content = content;
                HttpResponseMessage response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                    else
                        throw new Exception();
                }
                catch (Exception exp)
                {
                    throw new Exception(string.Format("An error ocurred while calling the API. It responded with the following message: {0} {1}", response.StatusCode, response.ReasonPhrase) + exp.Message);
                }
            }
        }

        /// <summary>
        /// Methods used to MakeRequestWithMultipleObject
        /// </summary>
        /// <returns>any object</returns>
        /// <param name="obj">Dialogue event data model</param>
        /// <param name="auth">Auth key of the user</param>
        public static async Task<object> MakeRequestWithMultipleObject<T>(string apiUrl, string httpMethod, JsonDialogueEvent obj, string auth)
        {
            // Returns object because the result depends on the outcome: a T deserialized from a
            // success reply, or a ProblemDetails read from the error body. Callers must test which
            // type they received.
            try
            {
                using (var client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod), apiUrl ?? "");
                    request.Headers.Add("Authorization", $"Basic {auth}");
                    string json = JsonConvert.SerializeObject(obj);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var dataObject = await response.Content.ReadAsStringAsync();
                        // An empty success body throws, and so does an error body that
                        // deserializes to null.
                        if (dataObject != "")
                        {
                            return JsonConvert.DeserializeObject<T>(dataObject);
                        }
                        else
                            throw new Exception();
                    }
                    else
                    {
                        var result = JsonConvert.DeserializeObject<ProblemDetails>(await response.Content.ReadAsStringAsync());

                        if (result is null)
                            throw new Exception("An error occurred ProblemDetails");
                        else
                            return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the ones thrown above, is wrapped once more with the
                // prefix An error occurred: and keeps the original as the inner exception.
                throw new Exception("An error occurred: " + ex.Message, ex);
            }
        }

    }
}
