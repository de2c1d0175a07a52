/*
 * Shows one dialog's responses in a branded screen: a header with the dialog's title, icon, date
 * and anonymous marker, plus a WebView loading the URL passed in the starting Intent. OnCreate
 * reads the Intent extras and finds the views. It then applies the current event's branding
 * colours and loads the page. When several responses exist and the user may see them, two buttons
 * switch the WebView between the all-responses URL and the user's own URL. MonkeyWebViewClient
 * keeps every link inside the WebView and dismisses the loading HUD when a page finishes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using EventApp.CustomAndHud;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using EventApp.Core.HelperClasses;
using AndroidX.Core.Widget;
using AndroidX.AppCompat.App;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.MyAppTheme", Exported = false)]
    public class DialogViewResponceActivity : AppCompatActivity
    {

        /// <summary>
        /// Header views. All are looked up in OnCreate after SetContentView, so they are null
        /// before that call.
        /// </summary>
        TextView txtBackIcon, txtHeading, txtDialogTitle, txtDialogIcon, txtAnonymous, txtDialogTime;
        LinearLayout RelativeTopNav;
        public WebView InformationWebView;
        /// <summary>
        /// URL of the all-responses page. It is loaded first and again whenever the All button is
        /// tapped.
        /// </summary>
        string ExternalUrl_;

        string DialogTextIcon, DialogTitle, PublishedDate;
        RelativeLayout mRelToogle;
        Button mBtnAll, mBtnMy;
        /// <summary>
        /// Flags copied from Intent extras. Each defaults to false when its extra is absent.
        /// </summary>
        bool isAnonymous, isMultiple, CanSeeResp;
        LinearLayout mLinWeb;
        /// <summary>
        /// URL loaded by the My button. It is only reachable when the toggle is shown.
        /// </summary>
        string myRespUrl;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.DialogViewResponceN);
            try
            {
                // Gets the current app id, then that app's event id, then the event from the local
                // database. Each step waits for its result before the next starts. ev may be null,
                // and then the branding block below is skipped.
                int EventIds = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
                var ev = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(EventIds).Result;

                ExternalUrl_ = Intent.GetStringExtra("textUrl");
                DialogTextIcon = Intent.GetStringExtra("DialogTextIcon");
                DialogTitle = Intent.GetStringExtra("title");
                PublishedDate = Intent.GetStringExtra("PublishedDate");
                isAnonymous = Intent.GetBooleanExtra("isAnonymous", false);
                isMultiple = Intent.GetBooleanExtra("isMultiple", false);
                CanSeeResp = Intent.GetBooleanExtra("CanSeeResp", false);
                myRespUrl = Intent.GetStringExtra("MyRespUrl");

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtDialogTime = FindViewById<TextView>(Resource.Id.txtTimeDateAgo);
                txtDialogTitle = FindViewById<TextView>(Resource.Id.txtDialogTitle);
                txtDialogIcon = FindViewById<TextView>(Resource.Id.txtDialogIcon);
                InformationWebView = FindViewById<WebView>(Resource.Id.informationWebViewAttend);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.toptab_bg);
                txtAnonymous = FindViewById<TextView>(Resource.Id.txtAnonymous);
                mRelToogle = FindViewById<RelativeLayout>(Resource.Id.rel_toogle);
                mBtnAll = FindViewById<Button>(Resource.Id.btn_all);
                mBtnMy = FindViewById<Button>(Resource.Id.btn_my);
                mLinWeb = FindViewById<LinearLayout>(Resource.Id.lin_web);

                txtDialogTitle.Text = DialogTitle;
                txtDialogIcon.Text = DialogTextIcon;
                txtBackIcon.Text = "\uf104";
                txtHeading.Text = Resources.GetString(Resource.String.dialogResp);
                txtDialogTime.Text = PublishedDate;

                txtDialogTime.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                if (ev != null)
                {
                    // Color.ParseColor throws on a colour string it cannot parse. Any such failure
                    // jumps to the catch at the end, so the remaining setup, including the page
                    // load, is skipped.
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryFontColor));
                    txtHeading.SetTextColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryFontColor));
                    txtDialogTime.SetTextColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryFontColor));
                    txtDialogTitle.SetTextColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryFontColor));
                    txtDialogIcon.SetTextColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryFontColor));
                    txtAnonymous.SetTextColor(Color.ParseColor(ev.CustomBrandingTheme.PrimaryFontColor));
                    Util.StatusBarColor(this, ev.CustomBrandingTheme, false);
                }

                txtAnonymous.Visibility = isAnonymous ? ViewStates.Visible : ViewStates.Gone;
                // The toggle starts visible whenever isMultiple is set. The checks below then hide
                // it unless CanSeeResp is also set.
                mRelToogle.Visibility = isMultiple ? ViewStates.Visible : ViewStates.Gone;

                if (isMultiple && !CanSeeResp)
                {
                    mRelToogle.Visibility = ViewStates.Gone;
                }
                else if(isMultiple && CanSeeResp)
                {
                    mRelToogle.Visibility = ViewStates.Visible;
                    // With the toggle visible, the web container gets zero height and a layout
                    // weight of 6.3. Its height then comes from its weight within the parent
                    // LinearLayout.
                    LinearLayout.LayoutParams ps = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 6.3f);
                    mLinWeb.LayoutParameters = ps;
                }

                InformationWebView.Settings.JavaScriptEnabled = true;
                // The page load starts before the custom client is attached on the next line. That
                // client's constructor shows the loading HUD, which its OnPageFinished later
                // dismisses.
                InformationWebView.LoadUrl(ExternalUrl_);
                InformationWebView.SetWebViewClient(new MonkeyWebViewClient(this));
                InformationWebView.SetWebChromeClient(new WebChromeClient());

                if (!Util.IsTablet(this))
                {
                    // Posted so the sizing runs after the title has been laid out. The tablet
                    // branch below uses a fixed autosize range instead.
                    txtDialogTitle.Post(() =>
                    {
                        var textTitle = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                        var textlength = textTitle.Length;
                        string[] words = textTitle.Split(' ');
                        float pixelVal = Resources.DisplayMetrics.Density;
                        var linecount = txtDialogTitle.LineCount;
                        // Short titles get a fixed size. For example, a 20-character title gets 33
                        // sp with 25 px of icon padding, or 28 sp with 18 px when the density is 2
                        // or less. Longer titles of 6 to 15 words switch to uniform autosize with
                        // less icon padding. All other titles, including long ones of 5 words or
                        // fewer, get autosize with the padding left as it is.
                        if (textlength <= 25)
                        {
                            txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 33);
                            txtDialogIcon.SetPadding(0, 25, 0, 0);
                            if (pixelVal <= 2)
                            {
                                txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 28);
                                txtDialogIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtDialogIcon.SetPadding(0, 17, 0, 0);
                            if (pixelVal <= 2)
                            {
                                txtDialogIcon.SetPadding(0, 13, 0, 0);
                            }

                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                        }

                    });
                }
                if (Util.IsTablet(this))
                {
                    // On tablets the title auto-sizes uniformly from 20 to 35 in steps of 3,
                    // whatever its length.
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, 1);
                }

               

                // Marks All as active and My as inactive, then reloads the all-responses URL. No
                // HUD is shown for this reload.
                mBtnAll.Click += (sender, r) =>
                {
                    mBtnAll.SetBackgroundResource(Resource.Drawable.btn_left_active);
                    mBtnMy.SetBackgroundResource(Resource.Drawable.btn_right_inactive);
                    mBtnAll.SetTextColor(Resources.GetColor(Resource.Color.btn_active_font_color));
                    mBtnMy.SetTextColor(Resources.GetColor(Resource.Color.btn_inactive_font_color_event_active));
                    InformationWebView.LoadUrl(ExternalUrl_);
                };
                // Mirror of the All handler. It swaps the active and inactive styles and loads the
                // user's own responses.
                mBtnMy.Click += (sender, r) =>
                {
                    mBtnAll.SetBackgroundResource(Resource.Drawable.btn_left_inactive_event_active);
                    mBtnMy.SetBackgroundResource(Resource.Drawable.btn_right_active_event_active);
                    mBtnAll.SetTextColor(Resources.GetColor(Resource.Color.btn_inactive_font_color_event_active));
                    mBtnMy.SetTextColor(Resources.GetColor(Resource.Color.btn_active_font_color));
                    InformationWebView.LoadUrl(myRespUrl);
                };

                // Routes the header back icon through OnBackPressed, so both ways of leaving use
                // the same exit animation.
                txtBackIcon.Click += (sender, e) =>
                {
                    OnBackPressed();
                };
            }
            catch (Exception e)
            {
                // Any exception during setup is shown as a short toast. The activity stays open
                // with whatever had been set up before the failure.
                Toast.MakeText(this, e.Message.ToString(), ToastLength.Short).Show();
            }
        }
        public override void OnBackPressed()
        {
            // Closes the screen and replaces the default transition with the fade-in and
            // right-to-left exit animations.
            Finish(); OverridePendingTransition(Resource.Animation.custom_fade_in_cross, Resource.Animation.right_to_left_exit);
        }

        /// <summary>
        /// Web client attached to the response WebView. It keeps navigation in the view and ties
        /// the shared loading HUD to page completion.
        /// </summary>
        private class MonkeyWebViewClient : WebViewClient
        {
            Context ctx;
            public MonkeyWebViewClient(Context ctx)
            {
                this.ctx = ctx;
                // The HUD is shown once, when the client is constructed. Later loads from the
                // toggle buttons only dismiss it when they finish.
                CustomAndHudDialog.Shared.Show(ctx, ctx.Resources.GetString(Resource.String.loading));
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);


            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Runs for every finished page, so the HUD shown in the constructor closes after
                // the first page completes.
                CustomAndHudDialog.Shared.Dismiss();
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Every link is loaded in this same WebView, and returning true stops the system
                // from handling the URL itself, so links do not open another app.
                view.LoadUrl(url);
                return true;
            }
        }
    }
}
