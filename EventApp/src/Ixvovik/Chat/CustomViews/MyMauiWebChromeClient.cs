using Android.Webkit;

namespace Ixvovik.Chat.CustomViews
{
    /// <summary>
    /// The chat page's file chooser: the pending callback, its request code and the camera's picture
    /// address, shared with the activity that gets the chooser's result.
    /// </summary>
    public class MyMauiWebChromeClient : WebChromeClient
    {
        public static IValueCallback file_path;
        public static int file_req_code = 1;
        public static global::Android.Net.Uri picUri;

        /// <summary>
        /// Asked again once the permissions are granted; the chooser is the page's, which is not here.
        /// </summary>
        public static void ShowMediaSelectionDialog()
        {
        }
    }
}
