namespace EventApp.Core
{
    public static class Utils
    {
        /// <summary>
        /// Points per congratulation milestone: a message comes at every multiple of it.
        /// </summary>
        public static int PointsMessageThreshold = 100;

        /// <summary>
        /// Set while the user's state still has to be pushed to the state service; the upgrade that
        /// pushes it clears the flag.
        /// </summary>
        public static bool SyncStateWithStateManagement { get; set; }

        /// <summary>
        /// True in the launcher build (compiled with the LAUNCHER symbol), which hosts several apps
        /// chosen from My Apps; false in a single-app build.
        /// </summary>
        public static bool IsLauncherApp()
        {
#if LAUNCHER
            return true;
#else
            return false;
#endif
        }
    }
}
