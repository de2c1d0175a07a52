using Newtonsoft.Json;

namespace EventApp.Core
{
    /// <summary>
    /// The settings file shipped with the app (Assets/settings.json beside it, or the file named by
    /// the EVENTAPP_SETTINGS environment variable): the app id and the addresses of its services.
    /// Read once, on first use.
    /// </summary>
    public class AppSettings
    {
        public const string FileVariable = "EVENTAPP_SETTINGS";

        private static AppSettings current;

        public int AppId { get; set; }
        /// <summary>
        /// The back end (manage) base address.
        /// </summary>
        public string ManageUrl { get; set; }
        /// <summary>
        /// The client API (event hub) base address.
        /// </summary>
        public string ClientApiUrl { get; set; }
        /// <summary>
        /// The poll (dialogue ingestor) base address.
        /// </summary>
        public string PollUrl { get; set; }
        public string FirebaseBaseUrl { get; set; }
        public string FirebaseApiKey { get; set; }
        /// <summary>
        /// Token exchange addresses; the API key is appended to them.
        /// </summary>
        public string FirebaseTokenUrl { get; set; }
        public string FirebaseRefreshTokenUrl { get; set; }
        public string BranchKey { get; set; }
        /// <summary>
        /// The LinkedIn sign-in service (authorization page, token exchange and profile API) and the
        /// app's client id there.
        /// </summary>
        public string LinkedinUrl { get; set; }
        public string LinkedinClientId { get; set; }
        /// <summary>
        /// The maker's core services (mobile sign-in with Google).
        /// </summary>
        public string CoreServicesUrl { get; set; }
        /// <summary>
        /// The Microsoft sign-in service (MSAL's authority host).
        /// </summary>
        public string MicrosoftLoginUrl { get; set; }
        /// <summary>
        /// The user state service's base address (UserStateManagement's StateManager).
        /// </summary>
        public string StateManagementUrl { get; set; }
        /// <summary>
        /// The base address of the dialogue results pages.
        /// </summary>
        public string DialogueResultsUrl { get; set; }
        /// <summary>
        /// True for the launcher app, which hosts several apps chosen from My Apps; false (the
        /// default) for a single-app build.
        /// </summary>
        public bool LauncherMode { get; set; }

        public static AppSettings Current
        {
            get
            {
                if (current == null)
                {
                    var path = Environment.GetEnvironmentVariable(FileVariable);
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(AppContext.BaseDirectory, "Assets", "settings.json");
                    }
                    // Without the file there are no service addresses (a library used on its own).
                    current = File.Exists(path) ? JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(path)) : new AppSettings();
                }
                return current;
            }
        }
    }
}
