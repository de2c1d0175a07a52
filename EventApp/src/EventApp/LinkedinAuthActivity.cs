/*
 * Shows the LinkedIn OAuth authorization page in a WebView, with the top bar and status bar
 * coloured from the current event's branding theme when one exists. A nested WebViewClient watches
 * each navigation. If it sees the login-cancel page, or a URL carrying a non-empty code query
 * parameter, it finishes the activity. A found code is first stored in Core.Utils.RedirectionCode.
 * The shared loading dialog shown in OnCreate is dismissed when a page finishes loading or when
 * the activity is destroyed.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using System;

namespace EventApp
{
    [Activity(Label = "LinkedinAuthActivity", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataScheme = "https",
        DataHost = "www.linkedin.com",
        DataPathPrefix = "/oauth/v2/authorization")]
    public class LinkedinAuthActivity : Activity
    {
        TextView txtBackIcon;
        RelativeLayout RelativeTopNav;
        public WebView LinkedinWebView;
        public string ExternalUrl_;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.act_linkedinweb);

            #region Theme
            // Each .Result waits synchronously for the async lookup, and the chain is ordered: the
            // app id selects the event id, which selects the event.
            var AppId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            var eventId = Core.HelperClasses.SecureStorageWrapper.GetEventId(AppId).Result;
            var SelectedEvent = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            // The dialog stays up until OnPageFinished or OnDestroy dismisses it.
            CustomAndHud.CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.please_wait), -1, CustomAndHud.CustomAndHudDialog.MaskType.Black);
            // SelectedEvent may be null, so the theme passed here can be null; the colour calls
            // below run only when a theme exists.
            Util.StatusBarColor(this, SelectedEvent?.CustomBrandingTheme, true);
            #endregion

            ExternalUrl_ = Core.AppSettings.Current.LinkedinUrl + "oauth/v2/authorization?response_type=code&client_id=" + Core.Utils.ClientId + "&scope=" + Core.Utils.Scope + "&redirect_uri=" + Core.Utils.RedirectUri;
            LinkedinWebView = FindViewById<WebView>(Resource.Id.linkedinweb_webview);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            if (SelectedEvent?.CustomBrandingTheme != null)
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(SelectedEvent.CustomBrandingTheme.PrimaryBackgroundColor));

            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            // This character shows as an icon only because the FontAwesome typeface is applied on
            // the next line.
            txtBackIcon.Text = "\uf104";
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            if (SelectedEvent?.CustomBrandingTheme != null)
                txtBackIcon.SetTextColor(Color.ParseColor(SelectedEvent.CustomBrandingTheme.PrimaryFontColor));
            txtBackIcon.Click += (sender, e) =>
            {
                this.OnBackPressed();
            };
            LinkedinWebView.Settings.JavaScriptEnabled = true;
            LinkedinWebView.Settings.SupportZoom();
            LinkedinWebView.Settings.DomStorageEnabled = true;
            LinkedinWebView.ZoomOut();
            LinkedinWebView.ZoomIn();
            LinkedinWebView.Settings.BuiltInZoomControls = true;
            LinkedinWebView.Settings.LoadWithOverviewMode = true;
            LinkedinWebView.Settings.UseWideViewPort = true;
            // The mixed-content setting is applied only when SdkInt is 22 or higher.
            if ((int)global::Android.OS.Build.VERSION.SdkInt > 21)
            {
                LinkedinWebView.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            }
            LinkedinWebView.Settings.SetPluginState(WebSettings.PluginState.On);
            LinkedinWebView.Settings.GetPluginState();
            // The client keeps a reference to this activity so it can finish it from navigation
            // callbacks.
            LinkedinWebView.SetWebViewClient(new LinkedinAuthWebViewClientClass(this));
            LinkedinWebView.LoadUrl(ExternalUrl_);
        }

        protected override void OnDestroy()
        {
            EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
            base.OnDestroy();
        }
        protected override void AttachBaseContext(Context @base)
        {
            Context localeSetContext = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(localeSetContext);
        }

        // Decides from each navigated URL whether authorization was cancelled or produced a code.
        private class LinkedinAuthWebViewClientClass : WebViewClient
        {
            LinkedinAuthActivity linkedinAuthActivity;

            public LinkedinAuthWebViewClientClass(LinkedinAuthActivity linkedinAuthActivity)
            {
                this.linkedinAuthActivity = linkedinAuthActivity;
            }
            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // This runs after every page load, so the first page finishing removes the dialog.
                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
            }
            /// <summary>
            /// The requested URL is loaded explicitly, and the checks then read view.Url rather
            /// than request.Url. Returning true tells the WebView not to load the request itself.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                base.ShouldOverrideUrlLoading(view, request);
                view.LoadUrl(request.Url.ToString());

                string url = view.Url;

                // Any URL containing this substring counts as cancellation and closes the activity
                // without setting a code.
                if (url.Contains("v2/login-cancel"))
                {
                    linkedinAuthActivity.Finish();
                    return false;
                }

                global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(url);
                string code = uri.GetQueryParameter("code");
                // For a redirect such as "...?code=ABC&state=x", GetQueryParameter returns "ABC".
                // With no code parameter it gives null or empty, and navigation continues.
                if (!string.IsNullOrEmpty(code))
                {
                    // The code is passed on through this member instead of an activity result.
                    Core.Utils.RedirectionCode = code;
                    linkedinAuthActivity.Finish();
                    return false;
                }
                return true;
            }
        }
    }
}
