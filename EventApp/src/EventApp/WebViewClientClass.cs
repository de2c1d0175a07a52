using System.Collections.Generic;
using Android.Content;
using Android.Webkit;

namespace EventApp
{
    /// <summary>
    /// Keeps the pages a dialogue's web view opens inside it, each loaded with the headers given
    /// (the session's Authorization).
    /// </summary>
    public class WebViewClientClass : WebViewClient
    {
        private readonly Dictionary<string, string> headers;
        private readonly Context context;

        public WebViewClientClass(Dictionary<string, string> headers, Context context)
        {
            this.headers = headers;
            this.context = context;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            view.LoadUrl(url, headers);
            return true;
        }
    }
}
