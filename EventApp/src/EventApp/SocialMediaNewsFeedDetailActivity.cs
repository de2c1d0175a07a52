/*
 * Shows one news item passed in through Intent extras: its title, publication date, an
 * HTML-rendered description and an optional button that opens the item's link. OnCreate does all
 * the work in one pass. It looks up the views, fills them from the extras, picks how the
 * description is shown from the FeedType extra, applies fonts, then wires the read-more and
 * back-arrow clicks. The date is shown raw first and is replaced by a reformatted value only when
 * parsing succeeds. Any other exception during setup ends the pass early and is shown as a short
 * toast. AttachBaseContext runs before OnCreate, so the strings read there come from the context
 * that LocaleHelper.onAttach returns.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.OS;
using Android.Views;
using EventApp;
using static EventApp.WebviewActivity;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using Android.Graphics;
using Android.Text.Method;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class SocialMediaNewsFeedDetailActivity : Activity
    {
        /// <summary>
        /// Holds the FeedType extra. Only the values "RSS" and "Facebook" change how the
        /// description is shown.
        /// </summary>
        private String FeedType = string.Empty;
        TextView txtBackArrow, txtHeading, txtDate, txtTitle, btnReadMore, txtDesc;
        Android.Webkit.WebView WebDescription;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Description keeps the raw description extra, and textchange keeps the same text with
        /// newlines turned into HTML breaks.
        /// </summary>
        private string Description = string.Empty;
        private string textchange = string.Empty;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.socialMediaNewsFeedPage);
            try
            {
                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtDate = FindViewById<TextView>(Resource.Id.txtPubDate);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                btnReadMore = FindViewById<TextView>(Resource.Id.btnReadMore);
                txtDesc = FindViewById<TextView>(Resource.Id.txtDesc);
                WebDescription = FindViewById<Android.Webkit.WebView>(Resource.Id.webView11);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                FeedType = Intent.GetStringExtra("FeedType");

                // The raw date string is shown first, so it stays visible if the reformatting
                // below fails.
                txtTitle.Text = Intent.GetStringExtra("itemTitle");
                txtDate.Text = Intent.GetStringExtra("itemPubDate");
                string link = Intent.GetStringExtra("link");
                // The date string goes through DateHelper.CorrectEstonianDateInJava before
                // Convert.ToDateTime parses it. A null or unparsable value throws and is caught
                // here, so the raw value stays and the remaining setup still runs.
                try
                {
                    var pubdate = System.Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(Intent.GetStringExtra("itemPubDate")));
                    // The format gives the current culture's abbreviated month name, a two-digit
                    // day and a four-digit year.
                    txtDate.Text = pubdate.ToString("MMM dd, yyyy");
                }
                catch (Exception)
                {
                }
                // Both branches hide the WebView and render the description as HTML in txtDesc.
                // Any other FeedType, including a missing one, leaves both views as the layout
                // defines them and sets no description.
                if (FeedType == "RSS")
                {
                    WebDescription.Visibility = Android.Views.ViewStates.Gone;
                    txtDesc.Visibility = Android.Views.ViewStates.Visible;
                    Description = Intent.GetStringExtra("itemDescription");
                    // HTML rendering ignores plain newlines, so "first\nsecond" becomes
                    // "first<br>second" to keep the break. A missing itemDescription makes Replace
                    // throw, and the outer catch then shows a toast and skips the rest of the
                    // setup.
                    textchange = Description.Replace("\n", "<br>");
                    Util.SetTextViewHTML(txtDesc, this, Utils.MarkPhoneAndEmails(textchange));
                    // Makes links in the rendered HTML respond to taps.
                    txtDesc.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                }
                else if (FeedType == "Facebook")
                {
                    WebDescription.Visibility = Android.Views.ViewStates.Gone;
                    txtDesc.Visibility = Android.Views.ViewStates.Visible;
                    Description = Intent.GetStringExtra("itemDescription");
                    textchange = Description.Replace("\n", "<br>");
                    Util.SetTextViewHTML(txtDesc, this, Utils.MarkPhoneAndEmails(textchange));
                }
                // This glyph code is drawn by the icon font that is applied to txtBackArrow below.
                txtBackArrow.Text = "\uf104";
                txtHeading.Text = Resources.GetString(Resource.String.NewsMedia_GlobalConstants_PageTitle_Lbl);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtDesc.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                btnReadMore.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                try
                {
                    // With no link the button is hidden. Otherwise the click lambda captures link
                    // and opens it in WebviewActivity under the "textUrl" extra.
                    if (string.IsNullOrEmpty(link))
                    {
                        btnReadMore.Visibility = Android.Views.ViewStates.Gone;
                    }
                    else
                    {
                        btnReadMore.Text = Resources.GetString(Resource.String.NewsMedia_GlobalConstants_ReadOnLink_lbl);
                        btnReadMore.Click += (a, b) =>
                        {
                            var urlDetailIntent = new Android.Content.Intent(this, typeof(WebviewActivity));
                            urlDetailIntent.PutExtra("textUrl", link);
                            StartActivity(urlDetailIntent);
                        };
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }
                // This handler is wired last, so an exception earlier in the try leaves the arrow
                // without a handler.
                txtBackArrow.Click += (sender, e) =>
                {
                    OnBackPressed();
                };

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        public override void OnBackPressed()
        {
            // The transition is set right after Finish so that it applies to this activity
            // closing.
            Finish();
            OverridePendingTransition(Resource.Animation.open_main, Resource.Animation.close_next);
        }

        #region Class Events
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
        /// <summary>
        /// Keeps LoadingFinished false from the start of a page load until the page finishes, then
        /// raises OnLoadComplete if it has subscribers.
        /// </summary>
        private class MonkeyWebViewClient : WebViewClient
        {
            public delegate void LoadCompleteHandler(object sender, EventArgs e);

            private Activity context = null;

            public bool LoadingFinished
            {
                get; private set;
            }


            public MonkeyWebViewClient(Activity context)
            {
                this.context = context;
            }

            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                // Loads every navigation in the same WebView. Returning true tells the WebView
                // that this method handled the URL.
                view.LoadUrl(url);
                return true;
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                LoadingFinished = false;
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                LoadingFinished = true;

                if (OnLoadComplete != null)
                    OnLoadComplete(this, EventArgs.Empty);

                base.OnPageFinished(view, url);
            }

            public event LoadCompleteHandler OnLoadComplete;
        }

        private class MonkeyWebChromeClient : WebChromeClient
        {
            public MonkeyWebChromeClient() : base()
            {
            }
        }
        #endregion
        #region Methods
        void WebLoadComplete(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
