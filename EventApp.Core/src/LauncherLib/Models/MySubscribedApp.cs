using SQLite;

namespace RenleDex.LauncherLib.Models
{
    /// <summary>
    /// An app the user added to the launcher's My Apps. EncryptedAppId holds the app id as text.
    /// </summary>
    public class MySubscribedApp
    {
        public MySubscribedApp()
        {
        }

        public MySubscribedApp(string encryptedAppId, string name, string iconUrl)
        {
            EncryptedAppId = encryptedAppId;
            Name = name;
            IconUrl = iconUrl;
        }

        [PrimaryKey]
        public string EncryptedAppId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        /// <summary>
        /// The user's session token in this app.
        /// </summary>
        public string AuthToken { get; set; }
        /// <summary>
        /// The app the launcher opens; at most one is active.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
