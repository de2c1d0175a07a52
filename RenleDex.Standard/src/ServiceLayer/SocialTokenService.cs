/*
 * Decides whether the stored chat token for an app is missing, expired or usable, and fetches a
 * new one from the social API when it is not usable. GetState reads the token through ISocialToken
 * and checks the JWT exp claim. FetchSocialToken uses that state to decide whether to call the API
 * and store the response.
 */
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Interface.Chat;
using RenleDex.Standard.Model.Chat;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.ServiceLayer
{
    public class SocialTokenService
    {
        private readonly ISocialToken _socialToken;

        public SocialTokenService(ISocialToken socialToken)
        {
            _socialToken = socialToken;
        }

        public async Task<SocialTokenState> GetState(int appId)
        {
            var token = await _socialToken.GetToken(appId);
            if (CollectionUtilities.IsNullOrEmpty(token))
            {
                return SocialTokenState.NotAvailable;
            }

            if (IsTokenExpired(token))
            {
                return SocialTokenState.Expired;
            }
            return SocialTokenState.Available;
        }

        /// <summary>
        /// Decodes the JWT with ReadJwtToken and reads exp as Unix seconds; the token counts as
        /// expired from that instant onward. A token without an exp claim makes First throw an
        /// InvalidOperationException.
        /// </summary>
        private bool IsTokenExpired(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(token);
            DateTime expiredOn = DateTimeOffset.FromUnixTimeSeconds(long.Parse(jwtSecurityToken.Claims.First(claim => claim.Type == "exp").Value)).UtcDateTime;
            return DateTime.UtcNow >= expiredOn;
        }

        /// <summary>
        /// The state is read through the socialToken argument, while a new response is stored
        /// through this instance's _socialToken. An Available token, or an API response with no
        /// value, leaves storage unchanged.
        /// </summary>
        public async Task FetchSocialToken(int appId, string authToken, ISocialToken socialToken, DBManagerParams dBManagerParams)
        {
            var socialTokenService = new SocialTokenService(socialToken);
            var socialTokenState = await socialTokenService.GetState(appId);
            if (socialTokenState == SocialTokenState.NotAvailable || socialTokenState == SocialTokenState.Expired)
            {
                var baseApi = new SocialAPI(dBManagerParams);
                var response = await baseApi.GetSocialToken(authToken);
                if (response != null && response.HasValue)
                {
                    var chatAuthTokenResponse = response.Value;
                    await _socialToken.SetChatTokenResponse(chatAuthTokenResponse, appId);
                }
            }
        }
    }
}
