/*
 * A link span that, when tapped, opens its URL inside the app's WebviewActivity (passed as the
 * "textUrl" extra) with a slide animation, instead of the default URLSpan handling.
 */
using Android.Content;
using Android.Text.Style;
using Android.Views;

using System;
using EventApp.HelperClasses;
using Android.Widget;
using EventApp.Core.HelperClasses;

namespace EventApp.HelperClasses
{
    public class LinkSpan : URLSpan
    {
        Context _context;
        public LinkSpan(Context context, string url) : base(url)
        {
            _context = context;
        }
        public override void OnClick(View view)
        {
            try
            {
                Intent intentWebView = new Intent(_context, typeof(WebviewActivity));
                intentWebView.PutExtra("textUrl", URL);
                _context.StartActivity(intentWebView);
                ((Android.App.Activity)_context).OverridePendingTransition(Resource.Animation.SlideDown, Resource.Animation.SlideUp);
            }
            catch (Exception e)
            {
                // Any failure, including a context that is not an Activity, is shown to the user
                // as a short toast with the exception message.
                Toast.MakeText(_context, e.Message, ToastLength.Short).Show();
            }
        }
    }
}
