/*
 * Shows one brand text prompt, lets the participant type a free-text answer, and either posts that
 * answer or opens a screen listing responses. OnCreate reads the app id, auth token and event id
 * from secure storage, loads the event for its branding colours, and loads the brand row whose id
 * arrives in the intent. It then binds the views, applies fonts, colours and title sizing, and
 * wires the click handlers. The typed answer is saved locally as a draft through IsTextAnswerBrand
 * on leaving via the back icon, before viewing and before sending, and the draft is cleared after
 * a successful post. Network work runs inside Task.Run, results come back through RunOnUiThread,
 * and a shared loading HUD is shown at the start of each request and dismissed on every outcome.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using EventApp.Models;
using Newtonsoft.Json;

namespace EventApp
{
    /// <summary>
    /// Portrait only. AdjustResize shrinks the layout when the soft keyboard opens, so the answer
    /// box stays in view. Exported = false means only this app can start the activity.
    /// </summary>
    [Android.App.Activity(Label = "",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, Theme = "@style/Theme.MyAppTheme", Exported = false)]
    public class BrandTextActionActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// These view references are assigned in OnCreate, and only when an app id is found, so
        /// they stay null if setup stops early.
        /// </summary>
        TextView txtTitle, txtIcon, ViewResponce, SendResponce, txtBackIcon, txtHeading;
        TextView txtDescription;
        EditText txtAnswer;
        LinearLayout MainLayout, RelativeTopNav;

        /// <summary>
        /// Brand row loaded from the local SQL store by BrandId. OnCreate guards every read with a
        /// null check or ?., and the title, flags and anonymity setting forwarded to the responses
        /// screen all come from it.
        /// </summary>
        private Brand BrandlistItems;
        /// <summary>
        /// TextIcon comes from the "DialogTextIcon" extra and is forwarded to the responses screen.
        /// AuthToken is read from secure storage under a key scoped to the current app id and is
        /// passed to every API call.
        /// </summary>
        string TextIcon, AuthToken;

        /// <summary>
        /// Parsed from the "NotificationId" extra. It is the key for the local draft answer and for
        /// posting feedback.
        /// </summary>
        int BrandId;
        /// <summary>
        /// Copy of the brand's EnableResultToShowInApp flag. It decides whether the View button is
        /// shown with its layout text.
        /// </summary>
        private bool EnableClientShowResults;
        TextView mTxtAnonymous;
        LinearLayout mLinBottom;
        ScrollView mScrollAction;
        InputMethodManager imm;
        /// <summary>
        /// Nothing here is awaited: the storage and database lookups are read synchronously through
        /// .Result, so all setup finishes on the UI thread before the handlers are attached.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The title feature must be requested before SetContentView, because Android rejects
            // window feature requests once content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.BrandTextDialog);
            // Any exception during setup, including a colour string that fails to parse, ends here
            // as a toast with its message. Views bound before the failure keep their state.
            try
            {
                var App_ID = SecureStorageWrapper.GetCurrentAppId().Result;
                // Without a current app id nothing is bound and no handlers are attached, so the
                // layout appears with no behaviour.
                if (App_ID != null)
                {
                    // The key is built from the app id and "AuthToken", so each app id keeps its
                    // own token.
                    AuthToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(App_ID, "AuthToken")).Result;
                    var Event_ID = SecureStorageWrapper.GetEventId(App_ID).Result;

                    // The event is needed only for its CustomBrandingTheme. When it is null, every
                    // colour step below is skipped and layout defaults remain.
                    var eventdata = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(Event_ID).Result;

                    // Convert.ToInt32 turns a missing (null) extra into 0 and throws
                    // FormatException for non-numeric text, which the outer catch shows as a
                    // toast.
                    BrandId = System.Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                    TextIcon = Intent.GetStringExtra("DialogTextIcon");
                    // A null result means there is no brand data: the title, answer and
                    // description keep their layout defaults, and the anonymous label is hidden.
                    BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);


                    txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                    txtHeading = FindViewById<TextView>(Resource.Id.headerTitle);
                    txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                    txtAnswer = FindViewById<EditText>(Resource.Id.txtAnswer);
                    txtIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                    ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                    SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                    txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                    RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                    MainLayout = FindViewById<LinearLayout>(Resource.Id.MainLayout);
                    mLinBottom = FindViewById<LinearLayout>(Resource.Id.LinBottom);
                    mScrollAction = FindViewById<ScrollView>(Resource.Id.scrollAlert);
                    mTxtAnonymous = FindViewById<TextView>(Resource.Id.txt_anony);
                    if (eventdata != null)
                        Util.StatusBarColor(this, eventdata.CustomBrandingTheme, true);

                    // Tapping the background hides the soft keyboard. The root view's window token
                    // identifies the window that owns the input.
                    MainLayout.Click += delegate
                    {
                        InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                        inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
                    };

                    imm = (InputMethodManager)GetSystemService(InputMethodService);

                    // The back arrow is drawn as a glyph, so it only renders correctly with the
                    // icon font applied to txtBackIcon further down.
                    txtBackIcon.Text = "\uF104";


                    // Load the  icon
                    txtIcon.Text = TextIcon;
                    // Color.ParseColor throws on a malformed theme colour, which aborts the rest
                    // of setup through the outer catch.
                    if (eventdata != null)
                        txtIcon.SetTextColor(Color.ParseColor(eventdata.CustomBrandingTheme.PrimaryFontColor));


                    if (BrandlistItems != null)
                    {
                        EnableClientShowResults = BrandlistItems.EnableResultToShowInApp;
                        txtTitle.Text = BrandlistItems.Title ?? string.Empty;
                        txtIcon.ContentDescription = BrandlistItems.Title;
                        // Restores a previously saved draft so the participant continues where
                        // they left off.
                        if (!string.IsNullOrEmpty(BrandlistItems.TextAnswer))
                            txtAnswer.Text = BrandlistItems.TextAnswer;

                        // An empty description is hidden with Gone rather than Invisible, so it
                        // takes no space and the answer box can grow into it.
                        if (string.IsNullOrEmpty(BrandlistItems.Description))
                        {
                            txtDescription.Visibility = ViewStates.Gone; txtDescription.Text = string.Empty;
                        }
                        else
                        {
                            txtDescription.Visibility = ViewStates.Visible;
                            string description = BrandlistItems.Description ?? string.Empty;
                            description.Replace("\r\n", "<br>");
                            txtDescription.Text = description;
                        }

                    }

                    txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                    txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                    // set header  background color
                    if (eventdata != null)
                    {
                        mTxtAnonymous.SetTextColor(Color.ParseColor(eventdata.CustomBrandingTheme.PrimaryFontColor));
                        RelativeTopNav.SetBackgroundColor(Color.ParseColor(eventdata.CustomBrandingTheme.PrimaryBackgroundColor));
                        txtBackIcon.SetTextColor(Color.ParseColor(eventdata.CustomBrandingTheme.PrimaryFontColor));
                        txtHeading.SetTextColor(Color.ParseColor(eventdata.CustomBrandingTheme.PrimaryFontColor));
                        txtTitle.SetTextColor(Color.ParseColor(eventdata.CustomBrandingTheme.PrimaryFontColor));
                    }

                    // The anonymous label shows only when the brand row exists and its flag is
                    // true. A null brand hides it.
                    mTxtAnonymous.Visibility = BrandlistItems?.EnableResponseAnonymously == true ? ViewStates.Visible : ViewStates.Gone;

                    // Create layout parameters with equal weight
                    LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    // Weight 1 with MatchParent lets SendResponce take the whole button row when
                    // ViewResponce is removed.
                    layoutParams.Weight = 1;

                    // Button matrix. If results may be shown, View is visible with its layout
                    // text. Otherwise a multi-option brand keeps View visible, relabelled with
                    // LBL_VIEW_SET. Otherwise View is Gone and Send is stretched. For example, a
                    // single-answer brand with results hidden shows only a full-width Send.
                    if (EnableClientShowResults)
                        ViewResponce.Visibility = ViewStates.Visible;
                    else
                    {
                        if (BrandlistItems?.EnableToSelectMultipleOptions == true)
                        {
                            ViewResponce.Text = Resources.GetString(Resource.String.LBL_VIEW_SET);
                            ViewResponce.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            ViewResponce.Visibility = ViewStates.Gone;
                            SendResponce.LayoutParameters = layoutParams;
                        }
                    }

                    float fontScale = Resources.Configuration.FontScale;
                    var metrics = Resources.DisplayMetrics;
                    // Phones get the per-title sizing rules below, and tablets get a fixed
                    // auto-size range instead.
                    var isTablet = Util.IsTablet(this, metrics);

                    if (!isTablet)
                    {
                        // Post defers the measurement until txtTitle has been laid out with its
                        // final text. The lambda later runs on the UI thread.
                        txtTitle.Post(() =>
                        {
                            // The title is trimmed and its newlines are removed. Characters are
                            // then counted and words counted by splitting on single spaces. For
                            // example, "Rate our keynote today" gives 22 characters and 4 words,
                            // so it takes the first branch.
                            string testContent = txtTitle.Text.ToString().Trim().Replace("\n", "");
                            int totalCharacterLengthCount = testContent.Length;
                            string[] titleCount = testContent.Split(' ');

                            float density = Resources.DisplayMetrics.Density;

                            // Short titles of 25 characters or fewer get a fixed 33dp size and 25
                            // pixels of top padding on the icon. Screens with density 2 or less
                            // get 28dp and 18 pixels instead. SetPadding works in raw pixels, not
                            // dp.
                            if (totalCharacterLengthCount <= 25)
                            {
                                // Set the text size to 33dp directly
                                txtTitle.SetTextSize(ComplexUnitType.Dip, 33);
                                txtIcon.SetPadding(0, 25, 0, 0);
                                if (density <= 2)
                                {
                                    txtTitle.SetTextSize(ComplexUnitType.Dip, 28);
                                    txtIcon.SetPadding(0, 18, 0, 0);
                                }
                            }
                            else if (titleCount.Length <= 15 && titleCount.Length > 5)
                            {
                                // Use auto-size for text from 6 to 15 words
                                TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                                // Titles over 25 characters with 6 to 15 words use uniform
                                // auto-size, and the icon padding shrinks to 17 pixels (13 at
                                // density 2 or less). A 40-character, 8-word title lands here.
                                // Longer titles with 5 or fewer words, or with more than 15, fall
                                // to the else branch: they also auto-size but keep the layout's
                                // icon padding.
                                txtIcon.SetPadding(0, 17, 0, 0);
                                if (density <= 2)
                                {
                                    txtIcon.SetPadding(0, 13, 0, 0);
                                }
                            }
                            else
                            {
                                // Use default auto-size for all other titles
                                TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            }
                        });
                    }
                    // On tablets the title auto-sizes uniformly between 20 and 35 dip in steps of
                    // 3, in place of the phone rules above.
                    if (Util.IsTablet(this, metrics))
                        TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(
                               txtTitle, 20, 35, 3, (int)ComplexUnitType.Dip);

                    // Without a description, the answer box is given MatchParent in both
                    // directions so it fills the space the hidden description leaves.
                    if (string.IsNullOrEmpty(BrandlistItems?.Description))
                    {
                        LinearLayout.LayoutParams layoutParams1 = new LinearLayout.LayoutParams(
           ViewGroup.LayoutParams.MatchParent,
           ViewGroup.LayoutParams.MatchParent);
                        txtAnswer.LayoutParameters = layoutParams1;
                    }

                    // Connectivity is checked through ActiveNetworkInfo before any request. When
                    // offline, only a network-alert toast is shown and no draft is saved.
                    ViewResponce.Click += delegate
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                        NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            ViewTextBrandResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                        }
                    };

                    // Blank or whitespace-only answers are rejected with the empty-field toast
                    // before the network is checked, so they are never posted.
                    SendResponce.Click += delegate
                    {
                        if (!string.IsNullOrWhiteSpace(txtAnswer.Text))
                        {
                            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                            if (activeConnection != null && activeConnection.IsConnected)
                            {
                                SendTextBrandResponce();
                            }
                            else
                            {
                                Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.lbl_empty_field), ToastLength.Short).Show();
                        }

                    };

                    // The draft is saved before leaving. The condition holds for any non-empty
                    // text, so a whitespace-only answer is also stored.
                    txtBackIcon.Click += delegate
                    {
                        if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                            SQLClient.getInstance().IsTextAnswerBrand(BrandId, txtAnswer.Text);

                        OnBackPressed();
                    };
                    // The answer field's accessibility description reuses the analytics hint with
                    // its "..." removed.
                    txtAnswer.ContentDescription = Resources.GetString(Resource.String.hintAnalyticsText).Replace("...", "");
                }
            }
            catch (Exception ex)
            {
                // Setup failures surface only as a short toast with the exception message.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Saves the current draft, then picks one of four request paths from the brand's
        /// multiple-options and show-results flags. Each path ends by opening
        /// DialogViewResponceActivity with one or two URLs, or by showing a network-alert toast. It
        /// needs BrandlistItems to be loaded.
        /// </summary>
        public void ViewTextBrandResponce()
        {
            // These locals are captured by the UI-thread callbacks of the first path. The final
            // check reads them only after both requests have posted their results.
            string allresp = "";
            string myresp = "";
            // The HUD is shown before any work starts. Every path and the catch block below
            // dismiss it, apart from the first path when its final check fails.
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_setting_load), -1, CustomAndHudDialog.MaskType.Black, null,
               null, true);

            try
            {
                // The id comes from the loaded brand row, not from the BrandId field parsed from
                // the intent.
                int NotificationId = BrandlistItems.brandId;

                bool isMultipleResponse = BrandlistItems.EnableToSelectMultipleOptions;

                // Saves any non-empty text, including whitespace, as the draft before leaving for
                // the responses screen.
                if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    SQLClient.getInstance().IsTextAnswerBrand(NotificationId, txtAnswer.Text);

                // Multi-option with results shown: both the all-responses and my-responses URLs
                // are fetched in sequence. Each RunOnUiThread call is queued before its await
                // completes, so the final callback queued below runs after both assignments. If
                // either result was empty, its callback already showed the toast and the launch is
                // skipped.
                if (isMultipleResponse && BrandlistItems.EnableResultToShowInApp)
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().BrandViewResponses(this.AuthToken, NotificationId, "").ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (String.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                                }
                                else
                                {
                                    allresp = t1.Result;
                                }
                            });
                        });

                        await APIClient.getInstance().ViewBrandsMyResponses(this.AuthToken, NotificationId, "").ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (String.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                                }
                                else
                                {
                                    myresp = t1.Result;
                                }
                            });
                        });

                        RunOnUiThread(() =>
                        {
                            if (!string.IsNullOrEmpty(allresp) && !string.IsNullOrEmpty(myresp))
                            {
                                string myParticipantId = Core.Utils.GetMyParticipantId();

                                // Both URLs get the participant id appended as an extra query
                                // parameter, so the responses page can pick out this participant's
                                // entries.
                                var MeResponses = allresp + "&participantId=" + myParticipantId;
                                var TextResponses = myresp + "&participantId=" + myParticipantId;
                                // "textUrl" carries the all-responses URL and "MyRespUrl" the
                                // participant's own. The flags let the next screen match this
                                // brand's settings.
                                Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                intent.PutExtra("textUrl", MeResponses);
                                intent.PutExtra("MyRespUrl", TextResponses);
                                intent.PutExtra("DialogTextIcon", TextIcon);
                                intent.PutExtra("title", BrandlistItems.Title);
                                intent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                intent.PutExtra("isMultiple", isMultipleResponse);
                                intent.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                StartActivity(intent);
                                // The next screen slides in from the bottom, and the HUD is
                                // dismissed only after the launch.
                                OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_in_top);
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        });
                    });

                else if (isMultipleResponse && !BrandlistItems.EnableResultToShowInApp)
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewBrandsMyResponses(this.AuthToken, NotificationId, "").ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (String.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    string myParticipantId = Core.Utils.GetMyParticipantId();
                                    var TextResponses = t1.Result + "&participantId=" + myParticipantId;
                                    Intent intent2 = new Intent(this, typeof(DialogViewResponceActivity));
                                    intent2.PutExtra("textUrl", TextResponses);
                                    intent2.PutExtra("DialogTextIcon", TextIcon);
                                    intent2.PutExtra("title", BrandlistItems.Title);
                                    intent2.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                    intent2.PutExtra("isMultiple", isMultipleResponse);
                                    intent2.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                    StartActivity(intent2);
                                    OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_in_top);

                                }
                            });
                        });

                    });
                else if (!isMultipleResponse && BrandlistItems.EnableResultToShowInApp)
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().BrandViewResponses(this.AuthToken, NotificationId, Resources.GetString(Resource.String.TXT_APISTRING)).ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (String.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    string myParticipantId = Core.Utils.GetMyParticipantId();
                                    var TextResponses = t1.Result;
                                    Intent intent2 = new Intent(this, typeof(DialogViewResponceActivity));
                                    intent2.PutExtra("textUrl", TextResponses);
                                    intent2.PutExtra("DialogTextIcon", TextIcon);
                                    intent2.PutExtra("title", BrandlistItems.Title);
                                    intent2.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                    intent2.PutExtra("isMultiple", isMultipleResponse);
                                    intent2.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                    StartActivity(intent2);
                                    OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_in_top);
                                }
                            });
                        });
                    });
                else
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewBrandsMyResponses(this.AuthToken, NotificationId, Resources.GetString(Resource.String.TXT_API)).ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (String.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_network_alert), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    string myParticipantId = Core.Utils.GetMyParticipantId();
                                    var TextResponses = t1.Result;
                                    Intent intent2 = new Intent(this, typeof(DialogViewResponceActivity));
                                    intent2.PutExtra("textUrl", TextResponses);
                                    intent2.PutExtra("DialogTextIcon", TextIcon);
                                    intent2.PutExtra("title", BrandlistItems.Title);
                                    intent2.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                    intent2.PutExtra("isMultiple", isMultipleResponse);
                                    intent2.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                    StartActivity(intent2);
                                    OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_in_top);
                                }
                            });
                        });


                    });
            }
            catch (Exception ex)
            {
                // Only exceptions thrown before the background task starts reach this handler.
                // Failures inside Task.Run are not caught here.
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Posts the typed answer for BrandId. The click handler has already ensured the text is
        /// not blank and that a network is active.
        /// </summary>
        public void SendTextBrandResponce()
        {

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_setting_load), -1, CustomAndHudDialog.MaskType.Black, null,
                null, true);

            try
            {

                // The draft is saved first, so the answer survives a failed post.
                SQLClient.getInstance()
               .IsTextAnswerBrand(BrandId, txtAnswer.Text);
                Task.Run(async () =>
                {
                    // The API reply is compared as a plain string. Only "success" counts as
                    // posted.
                    await APIClient.getInstance().BrandPostTextFeedback(this.AuthToken, BrandId, txtAnswer.Text)
                              .ContinueWith(t1 =>
                              {
                                  RunOnUiThread(() =>
                                  {
                                      // On success the field and the stored draft are both
                                      // cleared, so reopening the brand starts empty. A
                                      // confirmation dialog follows.
                                      if (t1.Result == "success")
                                      {

                                          txtAnswer.Text = string.Empty;
                                          SQLClient.getInstance()
                                         .IsTextAnswerBrand(BrandId, string.Empty);
                                          CustomAndHudDialog.Shared.Dismiss();

                                          DialogHelper.ShowSuccessMsg(this, "OK",
                                           "Response successfully posted.", HandleClicked, false);
                                      }
                                      else if (t1.Result == "failed" || t1.Result == "retry")
                                      {
                                          // "failed", "retry" and any other reply all dismiss the
                                          // HUD and show the network alert in the same dialog, and
                                          // the draft stays saved.
                                          CustomAndHudDialog.Shared.Dismiss();
                                          DialogHelper.ShowSuccessMsg(this, "OK",
                                            Resources.GetString(Resource.String.lbl_network_alert)
                                            , HandleClicked, false);
                                      }
                                      else
                                      {
                                          CustomAndHudDialog.Shared.Dismiss();
                                          DialogHelper.ShowSuccessMsg(this, "OK",
                                           Resources.GetString(Resource.String.lbl_network_alert), HandleClicked, false);
                                      }

                                  });
                              }).ConfigureAwait(false);

                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// The dialog callback does nothing, so closing any result dialog leaves the participant on
        /// this screen.
        /// </summary>
        public void HandleClicked(bool isClick)
        {


        }

        /// <summary>
        /// Finishes with a fade-in and push-right transition. A system back press calls this
        /// directly and skips the draft save that the back icon performs first.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.anim_push_right);
        }

        /// <summary>
        /// Wraps the base context through LocaleHelper before the activity uses it, so resources
        /// resolve in the app's chosen language. Android runs this before OnCreate.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            Context updatedContext = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(updatedContext);
        }

    }
}
