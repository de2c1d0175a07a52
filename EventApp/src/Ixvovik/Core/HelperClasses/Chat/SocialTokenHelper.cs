using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Interface.Chat;
using RenleDex.Standard.Model.Chat;
using RenleDex.Standard.ServiceLayer;

namespace Ixvovik.Core.HelperClasses.Chat
{
    /// <summary>
    /// The chat token of the app, kept in secure storage under "ChatToken" and "ChatTeamId".
    /// </summary>
    public class SocialTokenHelper : ISocialToken
    {
        static readonly SocialTokenHelper store = new SocialTokenHelper();

        /// <summary>
        /// Fetches a new chat token from the server when none is stored or the stored one has
        /// expired.
        /// </summary>
        public static Task FetchSocialTokenFromServer(int appId, string authToken, DBManagerParams dbManagerParams)
        {
            return new SocialTokenService(store).FetchSocialToken(appId, authToken, store, dbManagerParams);
        }

        public static Task<SocialTokenState> FetchSocialTokenState(int appId)
        {
            return new SocialTokenService(store).GetState(appId);
        }

        public Task<string> GetToken(int appId)
        {
            return SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(appId, "ChatToken"));
        }

        public async Task SetChatTokenResponse(ChatToken response, int appId)
        {
            await SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(appId, "ChatToken"), response.Token);
            await SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(appId, "ChatTeamId"), response.Team);
        }
    }
}
