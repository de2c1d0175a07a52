using EventApp.Core;
using EventApp.Core.Interfaces;

namespace EventApp
{
    /// <summary>
    /// The app id and service addresses of this build, from the settings file shipped with the app.
    /// </summary>
    public class ConstantsManager : IConstantsManager
    {
        public int GetAppId()
        {
            return AppSettings.Current.AppId;
        }

        public string GetBaseUri()
        {
            return AppSettings.Current.ManageUrl;
        }

        public string GetFirebaseApiKey()
        {
            return AppSettings.Current.FirebaseApiKey;
        }

        public string GetFirebaseBaseUrl()
        {
            return AppSettings.Current.FirebaseBaseUrl;
        }

        /// <summary>
        /// The app starts on its own, not from a participant's link.
        /// </summary>
        public bool FromParticipant()
        {
            return false;
        }
    }
}
