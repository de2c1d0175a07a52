using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RenleDex.Standard.HelperClasses;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// The LinkedIn calls of the profile import: the sign-in code is exchanged for an access token,
    /// which reads the member's profile (names, id, picture).
    /// </summary>
    public partial class APIClient
    {
        /// <summary>
        /// Exchanges Utils.RedirectionCode for an access token: the token, or "failed" when none was
        /// given.
        /// </summary>
        public async Task<string> GetLinkedinAccessToken()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(AppSettings.Current.LinkedinUrl + "oauth/v2/accessToken", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "grant_type", "authorization_code" },
                        { "code", Utils.RedirectionCode },
                        { "redirect_uri", Utils.RedirectUri },
                        { "client_id", Utils.ClientId },
                    })).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        return "failed";
                    }
                    var token = (string)JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false))["access_token"];
                    return string.IsNullOrEmpty(token) ? "failed" : token;
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient GetLinkedinAccessToken Error : " + e.Message);
                return "failed";
            }
        }

        /// <summary>
        /// The member's profile with its localized names and display images; null when it can't be
        /// read.
        /// </summary>
        public async Task<JObject> GetLinkedinProfile(string accessToken)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    var response = await client.GetAsync(AppSettings.Current.LinkedinUrl + "v2/me?projection=(id,firstName,lastName,profilePicture(displayImage~:playableStreams))").ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient GetLinkedinProfile Error : " + e.Message);
                return null;
            }
        }
    }
}
