namespace EventApp.Core
{
    public static partial class Utils
    {
        /// <summary>
        /// The device's status flags that the shared code reads through IDeviceInfo: a feed post
        /// being sent, the chat page open.
        /// </summary>
        public static bool isActivityFeedPosting;
        public static bool isChatPageOpen;
    }
}
