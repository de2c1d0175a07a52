using Android.App;
using Android.Content;

namespace EventApp.RateTheApp
{
    /// <summary>
    /// The rate-the-app prompt on Google Play. Run asks only where the store's in-app review is
    /// available, so a device without the store is never prompted.
    /// </summary>
    public class AndroidPlaystoreAudit : IAuditPrompt
    {
        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();

        public void Run(Activity activity)
        {
            if (activity.PackageManager.GetLaunchIntentForPackage("com.android.vending") != null)
            {
                ShowPrompt(activity);
            }
        }

        /// <summary>
        /// Opens the app's page in the store, where the rating is given.
        /// </summary>
        public void ShowPrompt(Activity activity)
        {
            activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + activity.PackageName)));
        }
    }
}
