using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using RenleDex.Standard.Model.Chat;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// Client for the social chat endpoints: the chat token and the chat user check.
    /// </summary>
    public class SocialAPI : BaseAPIClient
    {
        public SocialAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            AppCode = mParams.AppCode;
            platform = mParams.Platform;
        }

        /// <summary>
        /// Returns null when the call fails or the server gives no token.
        /// </summary>
        public async Task<ChatToken?> GetSocialToken(string authToken)
        {
            try
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("auth", authToken);
                var response = await MakeRequest<ChatToken?>(BaseUrl + "/Social/GetSocialToken", "POST", keyValues, false);
                if (response.HasValue && !string.IsNullOrEmpty(response.Value.Token))
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in class SocialAPI, GetSocialToken " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// True when the chat user of the channel exists; false on a failure as well.
        /// </summary>
        public async Task<bool> CheckIfUserExistsInStreamChat(string authToken, string channelId)
        {
            try
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("auth", authToken);
                keyValues.Add("channelId", channelId);
                var response = await MakeRequest<ResponseModel>(BaseUrl + "/Social/CheckIfUserExistsInStreamChat", "POST", keyValues, false);
                return response?.Success ?? false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in class SocialAPI, CheckIfUserExistsInStreamChat " + ex.Message);
                return false;
            }
        }
    }
}
