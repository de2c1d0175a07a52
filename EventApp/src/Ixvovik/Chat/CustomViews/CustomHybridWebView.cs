using Android.Content;

namespace Ixvovik.Chat.CustomViews
{
    /// <summary>
    /// The hybrid web view that hosts the chat's web front end in the activity that creates it.
    /// </summary>
    public class CustomHybridWebView : HybridWebView.HybridWebView
    {
        public Context Context { get; }

        public CustomHybridWebView(Context context)
        {
            Context = context;
        }
    }
}
