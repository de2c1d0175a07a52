using SQLite;

namespace RenleDex.LauncherLib.Models
{
    /// <summary>
    /// An app the user added to the launcher's My Apps. EncryptedAppId holds the app id as text.
    /// </summary>
    public class MySubscribedApp
    {
        [PrimaryKey]
        public string EncryptedAppId { get; set; }
    }
}
