namespace EventApp.HelperClasses
{
    /// <summary>
    /// Whether the app is in the foreground: one of its screens is shown.
    /// </summary>
    public class ForegroundChecker
    {
        static readonly ForegroundChecker instance = new ForegroundChecker();

        public static ForegroundChecker get()
        {
            return instance;
        }

        public bool isForeground()
        {
            return Microsoft.Maui.ApplicationModel.Platform.CurrentActivity != null;
        }
    }
}
