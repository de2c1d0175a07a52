namespace EventApp.Core
{
    public static partial class Utils
    {
        /// <summary>
        /// Set once the chat has started (ChatHelperDroid.InitializeChat) and the participants are
        /// loaded.
        /// </summary>
        public static bool participantListLoaded { get; set; }

        /// <summary>
        /// The app id of the chat push an alert is shown for (in the launcher, another app's push
        /// switches to that app first).
        /// </summary>
        public static string appIdForAlertChatPush { get; set; }
    }
}
