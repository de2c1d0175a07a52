/*
 * Fetches the email address of a Google account. GoogleEmailData mirrors the JSON of the userinfo
 * endpoint. GoogleService sends the given token type and access token as the Authorization header,
 * reads that JSON and returns its email field.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses
{
    public class GoogleEmailData
    {
        public string id { get; set; }
        public string email { get; set; }
        public bool verified_email { get; set; }
        public string picture { get; set; }
    }

    public class GoogleService
    {
        public async Task<string> GetEmailAsync(string tokenType, string accessToken)
        {
            try
            {
                HttpClient hc = new HttpClient();
                hc.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tokenType, accessToken);
                string userJson = await hc.GetStringAsync("https://www.googleapis.com/oauth2/v1/userinfo?alt=json");
                var resultt=JsonConvert.DeserializeObject<GoogleEmailData>(userJson);
                return resultt.email;
            }
            catch (Exception)
            {
                // Any failure ends here as null. This covers a network error, a non-success status
                // (GetStringAsync throws on it), unreadable JSON, and JSON that deserializes to
                // null.
                return null;
            }
        }
    }
}
