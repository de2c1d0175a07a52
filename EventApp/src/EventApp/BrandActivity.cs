/*
 * Shows the brand items for the current event. OnCreate fills the header with the event's branding
 * and wires up navigation, chat, deep-link cleanup and the notification permission prompt. Brand
 * rows come from the local SQL store into tableItems and a BrandListAdapter. setValues decides
 * whether to show that cache as it is or to fetch from the API first; the fetch path draws the
 * cached list first and redraws it when the request completes. Tapping a row opens a detail
 * activity chosen by the row's content URL or type name. Static flags shared with other activities
 * are cleared once acted on, so each of their prompts appears only once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using EventApp.Core.HelperClasses;
using EventApp.Models;
using EventApp.RateTheApp;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Ixvovik.Android.Modules.Chat.Views;
using Console = System.Console;
using Convert = System.Convert;
using Task = System.Threading.Tasks.Task;
using Thread = System.Threading.Thread;

namespace EventApp
{
    /// <summary>
    /// Exported = false keeps other apps from launching this activity, and the screen stays locked
    /// to portrait.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false, Theme = "@style/Theme.MyMaterialAppTheme")]
    public class BrandActivity : DrawerBaseActivity
    {
        #region properties

        /// <summary>
        /// The list bound to a new BrandListAdapter each time SetValuesFromDatabase runs; its
        /// ItemClick positions index straight into tableItems.
        /// </summary>
        ListView listView;
        /// <summary>
        /// Set on the first window focus after arriving from AddEvent; OnWindowFocusChanged uses it
        /// to skip clearing the slider flag that one time.
        /// </summary>
        public bool loaded;
        RelativeLayout RelativeTopNav, rltEventNameStatus, rltSelectEvent, LytHeader;
        TextView emptyList;
        TextView txtSliderIcon, txtEventName, txtEventStatus, lblheader, txtSelectEvent, txtRightArrow, txtSelectEventIcon;
        RelativeLayout linearBackground;
        ImageView imgBgImage, imgLogo;
        BrandListAdapter adapter;
        AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresher;
        /// <summary>
        /// Guards the swipe spinner so a fetch started while one is running does not set Refreshing
        /// again; every completion or failure path sets it back to false.
        /// </summary>
        bool refreshInProgress;
        List<ProgramItems> ProgramsList;
        List<Models.Brand> Brand;
        /// <summary>
        /// Set to true whenever a row opens a detail screen.
        /// </summary>
        public bool isBackFromDetails;
        /// <summary>
        /// Backing store of the adapter; it is cleared and refilled in place rather than replaced,
        /// so the adapter and the click handler both read the same instance.
        /// </summary>
        readonly List<BrandBaseClass> tableItems = new List<BrandBaseClass>();
        /// <summary>
        /// Brand id from a push intent, kept as a string and parsed with int.Parse only when it is
        /// non-blank and not "0".
        /// </summary>
        string BrandId = "";
        /// <summary>
        /// Static, so the count of automatic retries after "failed" or "retry" responses is shared
        /// by every instance of this activity.
        /// </summary>
        static int retryCount = 0;
        /// <summary>
        /// Row index of the brand named in a push intent; -1 means no push or no matching row.
        /// </summary>
        int pushPosition = -1;
        bool backstackloss = false;
        #endregion

        /// <summary>
        /// Returns false without calling the base implementation.
        /// </summary>
        public override bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e)
        {
            return false;
        }
        /// <summary>
        /// async void, so callers cannot await it. The loading HUD is shown before preferences are
        /// read, and it is dismissed at the end of the UI block or in the catch.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Brand);
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.ID_Loading), -1, CustomAndHudDialog.MaskType.Black);
            Util.StatusBarColor(this, customBranding, true);
            try
            {
                // Preferences must be loaded first, because the event id, event info, application
                // info and auth token used below come from them.
                await GetValuesFromPrefsAsync();
                RunOnUiThread(() =>
                {
                    LytHeader = FindViewById<RelativeLayout>(Resource.Id.LytHeader);
                    txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                    txtEventName = FindViewById<TextView>(Resource.Id.txtEventName);
                    txtEventStatus = FindViewById<TextView>(Resource.Id.txtEventStatus);
                    lblheader = FindViewById<TextView>(Resource.Id.lblheader);
                    imgBgImage = FindViewById<ImageView>(Resource.Id.imgBgImage);
                    imgLogo = FindViewById<ImageView>(Resource.Id.imgLogo);
                    listView = FindViewById<ListView>(Resource.Id.BrandTable);
                    emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                    linearBackground = FindViewById<RelativeLayout>(Resource.Id.linearBackground2);
                    RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                    txtSelectEvent = FindViewById<TextView>(Resource.Id.txtSelectEvent);
                    txtRightArrow = FindViewById<TextView>(Resource.Id.txtRightArrow);
                    txtSelectEventIcon = FindViewById<TextView>(Resource.Id.txtSelectEventIcon);
                    rltEventNameStatus = FindViewById<RelativeLayout>(Resource.Id.rltEventNameStatus);
                    rltSelectEvent = FindViewById<RelativeLayout>(Resource.Id.rltSelectEvent);
                    txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtRightArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtSelectEventIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtSelectEvent.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtEventName.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    txtEventStatus.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    lblheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    lblheader.Text = _applicationInfo?.introductionText;
                    // FontAwesome glyph codes; they render as icons only because these views were
                    // given the FontAwesome typeface above.
                    txtRightArrow.Text = "\uf105";
                    txtSliderIcon.Text = "\uf0c9";
                    txtSliderIcon.ContentDescription = "Menu";
                    txtSelectEventIcon.Text = "\uf0ec";

                    // The drawer opens from the menu icon; this handler and the identical one
                    // attached further down both call OpenDrawer.
                    txtSliderIcon.Click += delegate
                    {
                        OpenDrawer();
                    };

                    ImageView imgs = FindViewById<ImageView>(Resource.Id.imgTabTriangle);
                    Point size = Util.GetNavigationBarSize(Android.App.Application.Context);
                    // The triangle image is sized to the navigation bar height reported by Util.
                    imgs.LayoutParameters.Height = size.Y;

                    ViewGroup.LayoutParams AppBackLayoutParams = LytHeader.LayoutParameters;
                    int displayWidth = Resources.DisplayMetrics.WidthPixels;
                    // Header height follows the screen width times a fixed aspect ratio; with a
                    // 1080-pixel width and a ratio of 0.5 it would be 540 pixels.
                    AppBackLayoutParams.Height = Convert.ToInt32((displayWidth * Core.Utils.BrandScreenImageAspectRatio));
                    if (Util.IsTablet(this))
                    {
                        // Tablets ignore the ratio and always get a 540-pixel header.
                        AppBackLayoutParams.Height = 540;
                    }

                    LytHeader.LayoutParameters = AppBackLayoutParams;

                    // An event name and branding are shown only when an event id is positive and
                    // its info is loaded. Otherwise the select-event prompt replaces the name and
                    // status row.
                    if (_eventId > 0)
                    {
                        /***************************************************AddedforStreamChat*************************************************/
                        if (_currentEventInfo != null)
                        {

                            // Runs before any branding, but only makes a server call on the first
                            // launch of a new app version.
                            HandleStreamChatUserUpgrdation(_currentEventInfo);

                            txtEventName.Text = _currentEventInfo.Name;
                            rltEventNameStatus.Visibility = ViewStates.Visible;
                            rltSelectEvent.Visibility = ViewStates.Gone;
                            txtSelectEventIcon.Visibility = ViewStates.Visible;

                            if (_currentEventInfo.CustomBrandingTheme != null)
                            {
                                // Color.ParseColor throws on a malformed color string, so the
                                // theme colors must be in a format Android accepts.
                                lblheader.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                                txtSliderIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                txtSelectEvent.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                txtRightArrow.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                txtSelectEventIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                txtEventName.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                txtEventStatus.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));

                                // With no brand page image, the intro text and logo are drawn over
                                // the bundled background tinted with the theme color. With an
                                // image, Glide loads it, the bundled image stands in as a
                                // placeholder, and the text and logo are hidden.
                                if (string.IsNullOrEmpty(_applicationInfo.brandPageImageUri))
                                {
                                    lblheader.Visibility = ViewStates.Visible;
                                    imgLogo.Visibility = ViewStates.Visible;
                                    imgBgImage.Background = ContextCompat.GetDrawable(this, Resource.Mipmap.BrandBackGround);
                                    linearBackground.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                                }
                                else
                                {
                                    Glide.With(this).Load(_applicationInfo.brandPageImageUri).Placeholder(Resource.Mipmap.BrandBackGround).Into(imgBgImage);
                                    lblheader.Visibility = ViewStates.Gone;
                                    imgLogo.Visibility = ViewStates.Gone;
                                }
                                // The logo falls back to the bundled background drawable when the
                                // theme has no light-mode logo URL.
                                if (string.IsNullOrEmpty(_currentEventInfo.CustomBrandingTheme.LightModeLogoUrl))
                                {
                                    imgLogo.Background = ContextCompat.GetDrawable(this, Resource.Mipmap.BrandBackGround);
                                }
                                else
                                {
                                    Glide.With(this).Load(_currentEventInfo.CustomBrandingTheme.LightModeLogoUrl).Placeholder(Resource.Mipmap.BrandBackGround).Into(imgLogo);
                                }

                            }
                        }
                        else
                        {
                            txtEventName.Text = string.Empty;
                            rltSelectEvent.Visibility = ViewStates.Visible;
                            txtSelectEventIcon.Visibility = ViewStates.Gone;
                            rltEventNameStatus.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        txtEventName.Text = string.Empty;
                        rltSelectEvent.Visibility = ViewStates.Visible;
                        txtSelectEventIcon.Visibility = ViewStates.Gone;
                        rltEventNameStatus.Visibility = ViewStates.Gone;
                    }

                    refresher = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
                    // These arguments are resource ids, passed where SetColorSchemeColors expects
                    // color values.
                    refresher.SetColorSchemeColors(Resource.Color.app_background, Resource.Color.app_corporate, Resource.Color.app_corporate, Resource.Color.app_corporate);

                    // A pull-to-refresh always forces a network fetch through setValues(2).
                    refresher.Refresh += HandleRefresh;
                    listView.ItemClick += OnListItemClick;

                    txtSliderIcon.Click += delegate
                    {
                        OpenDrawer();
                    };
                    // The icon and the select-event row both stop the runoncet1 timer if it exists
                    // and open AddEventActivity with the slide-in-from-top animation.
                    txtSelectEventIcon.Click += delegate
                    {
                        runoncet1?.Stop();
                        StartActivity(typeof(AddEventActivity));
                        OverridePendingTransition(Resource.Animation.slideintop, Resource.Animation.slideouttop);
                    };
                    rltSelectEvent.Click += delegate
                    {
                        runoncet1?.Stop();
                        StartActivity(typeof(AddEventActivity));
                        OverridePendingTransition(Resource.Animation.slideintop, Resource.Animation.slideouttop);
                    };

                    // Marks chat as approved and started, then broadcasts ChatStartMessage through
                    // MessagingCenter so subscribers can begin chat setup.
                    ChatHelperDroid.isInitApproved = true;
                    ChatHelperDroid.isAppStarted = true;
                    Microsoft.Maui.Controls.MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");

                    // Picks the cached or network load path, then shows any pending gamification
                    // toast or join announcement.
                    RefreshIfGreaterThan15();
                    GamificationCheck();

                    // In the launcher build, a non-empty SplashActivity.ShowAppDialog value is
                    // placed between two localized strings and shown in an OK dialog.
                    if (Core.Utils.IsLauncherApp() && !string.IsNullOrEmpty(SplashActivity.ShowAppDialog))
                    {
                        CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.ID_EventsRemovedMessage1) + SplashActivity.ShowAppDialog + Resources.GetString(Resource.String.ID_AppRemovedMessage));
                    }

                    // For App Rating Audit- START-
                    if (SQLClient.getInstance().GetApplicationInformation() != null && SQLClient.getInstance().GetApplicationInformation().EnableAppRatingFeature)
                    {
                        // Runs only when stored application information exists and enables app
                        // rating.
                        AndroidPlaystoreAudit.Instance.Run(this);
                    }


                    //chat
                    // Get the data from the Intent
                    string senderParticipantId = Intent.GetStringExtra("channelId");
                    // A non-empty channelId extra means the launch came from a chat notification.
                    // The user is sent straight on to ChatWebActivity with the channel and message
                    // ids.
                    string messageId = Intent.GetStringExtra("messageId");
                    if (!string.IsNullOrEmpty(senderParticipantId))
                    {
                        Intent activityIntent = new Intent(this, typeof(ChatWebActivity));
                        // Start the background thread
                        Task.Run(() =>
                        {
                            // The intent is filled on a background thread, but StartActivity and
                            // the transition run back on the UI thread. NewTask together with
                            // ClearTask clears the task the chat activity joins before it starts.
                            AddValueInIntent(activityIntent);
                            activityIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            activityIntent.PutExtra("COME_FROM", (sbyte)1);
                            activityIntent.PutExtra("ChannelId", senderParticipantId);
                            activityIntent.PutExtra("messageId", messageId);
                            RunOnUiThread(() =>
                            {
                                StartActivity(activityIntent);
                                OverridePendingTransition(Resource.Animation.slideintop, Resource.Animation.slideouttop);
                            });

                        });
                    }

                    // To remove fire base deep link tokens from storage AR-174           
                    if (Core.Utils.FromFireBaseDeepLink)
                    {
                        // Every deep-link value held in memory and the stored FirebaseDeepLink
                        // entry for this app are blanked, so a later launch does not act on the
                        // same link again.
                        Core.Utils.FromFireBaseDeepLink = false;
                        Core.Utils.FireBaseDeepLinkAppEncodedName = string.Empty;
                        Core.Utils.FireBaseDeepLinkEventID = string.Empty;
                        
                        Core.Utils.FireBaseDeepLinkEventAccessCode = string.Empty;

                        Core.Utils.FireBaseDeepLinkUserHash = string.Empty;

                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "FirebaseDeepLink"), string.Empty);
                    }

                    //Permission for notification push

                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                    {
                        // Check if the user has permission to receive push notifications
                        if (!ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.PostNotifications) &&
                            CheckCallingOrSelfPermission(Android.Manifest.Permission.PostNotifications) == Permission.Denied)
                        {
                            // Create a notification channel for the push notification
                            NotificationManager mNotificationManager = GetSystemService(NotificationService) as NotificationManager;
                            // The high-importance channel is created before the request so pushes
                            // have a channel once permission is granted.
                            NotificationChannel mChannel = new NotificationChannel("renledex_channel_01", "Ixvovik", Android.App.NotificationImportance.High);
                            mNotificationManager.CreateNotificationChannel(mChannel);

                            // Ask for permission to send push notifications
                            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 10);

                        }
                    }

                    CustomAndHudDialog.Shared.Dismiss();


                    Menu_Open();
                });



            }
            catch (System.Exception ex)
            {
                // Any failure while loading preferences or building the screen dismisses the HUD
                // and is only logged.
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Error in OnCreate: " + ex.Message);
            }
        }

        /// <summary>
        /// The parameter shadows the inherited _currentEventInfo field.
        /// </summary>
        public void HandleStreamChatUserUpgrdation(RenleDex.Standard.Model.AllEvents _currentEventInfo)
        {
            // VersionTracking makes the ChangeEvent call happen at most on the first launch after
            // an install or update, using the event id converted to a string, the event code and
            // the Android device type.
            if (VersionTracking.Default.IsFirstLaunchForCurrentVersion)
            {
                EventsAPI.GetInstance(Util.DBManagerParams).ChangeEvent(_authToken, Convert.ToString(_currentEventInfo.Id), _currentEventInfo.EventCode, DeviceType.Android.ToString());
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                // Rechecked on every resume so flags set by other screens, such as a just-joined
                // event, are acted on when the user returns here. Any exception is swallowed.
                GamificationCheck();
            }
            catch (System.Exception) { }
        }
        #region Own Functions
        /// <summary>
        /// Both the welcome-points toast and the join announcement clear their static flag right
        /// after showing, so each appears once. Nothing happens while no event info is loaded.
        /// </summary>
        void GamificationCheck()
        {
            if (_currentEventInfo != null)
            {
                if (Core.Gamification.GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                {
                    // The welcome toast requires gamification to be enabled for the current event
                    // as well as the pending flag.
                    if (Core.Gamification.GamificationClass.ShowWelcomePoints)
                    {
                        CustomToastMessageRewards.DisplayRewardsToast(this, "\uf091", Resources.GetString(Resource.String.Id_toastRewardsAppWelcomeText));
                        Core.Gamification.GamificationClass.ShowWelcomePoints = false;
                    }
                }

                if (EventDetailActivity.speakJoinEvent)
                {
                    // Reads a localized sentence aloud through Util.AnnounceTheEvent, with the
                    // event name placed between two resource strings.
                    Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.Id_JoinedEventMessageText) + (_currentEventInfo != null ? _currentEventInfo.Name : string.Empty) + Resources.GetString(Resource.String.Id_SuccessfulJoinEventStatus));
                    EventDetailActivity.speakJoinEvent = false;
                }
            }
        }
        /// <summary>
        /// Chooses between cached and fresh brand data. The last brand sync time is the first
        /// stored Utility row's BrandDatetime, or five years ago when there is no row.
        /// </summary>
        void RefreshIfGreaterThan15()
        {
            try
            {
                DateTime? sqlLastTime;
                string ComeFrom = Intent.GetStringExtra("ComeFrom");
                Console.WriteLine("come from :- " + ComeFrom);
                List<Models.Utility> uList = SQLClient.getInstance().GetUtility();

                if (uList.Count > 0)
                    sqlLastTime = Convert.ToDateTime(uList[0].BrandDatetime);
                else
                    sqlLastTime = DateTime.Now.AddYears(-5);
                Console.Error.WriteLine("DateTime.Now : " + DateTime.Now.ToUniversalTime());
                Console.Error.WriteLine("SqlLastTime : " + sqlLastTime.ToString());
                // The threshold is 5 minutes. A sync 10 minutes old gives 10 > 5 and state 2
                // (fetch); one 3 minutes old gives state 1 (cache). A "Push" ComeFrom extra always
                // forces state 2. With no Utility row, the five-year-old default always exceeds
                // the limit.
                if ((DateTime.Now.ToUniversalTime() - sqlLastTime)?.TotalMinutes > 5 || ComeFrom == "Push")
                    setValues(2);
                else
                    setValues(1);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// On the first focus after arriving from AddEvent, this only sets loaded. Every later
        /// focus change clears Core.Utils.showSlider if it is set.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            try
            {
                base.OnWindowFocusChanged(hasFocus);
                if (Intent.GetStringExtra("CameFrom") == "AddEvent" && !loaded)
                    loaded = true;
                else
                {
                    if (Core.Utils.showSlider)
                    {
                        Core.Utils.showSlider = false;
                    }
                }
            }
            catch (System.Exception e)
            {
                Toast.MakeText(this, "OnWindowFocusChanged" + e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// State 1 shows the cached list, or fetches when the cache is empty. State 2 always
        /// fetches. Any other value, or a null brand list, does nothing.
        /// </summary>
        public void setValues(int state)
        {
            try
            {
                Brand = SQLClient.getInstance().GetBrandList();
                if (Brand != null)
                {
                    if (state == 1)//for old data, only data is stored
                    {
                        if (Brand.Count > 0)
                        {
                            SetValuesFromDatabase();
                        }
                        else
                        {
                            AddValuesToDatabase();
                        }
                    }
                    else if (state == 2)//New
                    {
                        AddValuesToDatabase();
                    }
                }
            }
            catch (System.Exception e)
            {
                Toast.MakeText(this, "setValues" + e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// async void. The table is read again on a worker thread, and the mapping and adapter
        /// binding run after the await. It is called both directly and from network callbacks, so
        /// each call rebuilds tableItems and the adapter from whatever the database currently
        /// holds.
        /// </summary>
        public async void SetValuesFromDatabase()
        {
            try
            {
                await Task.Run(() =>
                   {
                       Brand = SQLClient.getInstance().GetBrandList();
                   });


                List<BrandBaseClass> BaseClassList = new List<BrandBaseClass>();
                for (int i = 0; i < Brand.Count; i++)
                {
                    BaseClassList.Add(new BrandBaseClass()
                    {
                        BrandId = Brand[i].brandId,
                        BrandTitle = Brand[i].Title,
                        BrandTypeName = Brand[i].BrandTypeName,
                        ContentUrl = Brand[i].ContentUrl
                    });
                }
                tableItems.Clear();
                tableItems.AddRange(BaseClassList);
                string ComeFrom = Intent.GetStringExtra("ComeFrom");
                BrandId = Intent.GetStringExtra("BrandId");
                // Push handling: int.Parse throws on a non-numeric BrandId, and the catch below
                // turns that into a toast.
                if (ComeFrom == "Push" && !string.IsNullOrWhiteSpace(BrandId) && BrandId != "0")
                {
                    pushPosition = tableItems.FindIndex(x => x.BrandId == int.Parse(BrandId));
                }
                adapter = new BrandListAdapter(this, tableItems);

                listView.Adapter = adapter;
                // pushPosition stays -1 unless the pushed brand is in the list. The click is
                // simulated only when a real index is known, and once: the push mark is cleared.
                if (ComeFrom == "Push" && pushPosition > -1)
                {
                    Intent.PutExtra("ComeFrom", string.Empty);
                    // Clearing the ComeFrom extra first stops a later reload from opening the same
                    // pushed brand again. The click goes through the normal OnListItemClick path
                    // using the row's position.
                    listView.PerformItemClick(listView.Adapter.GetView(pushPosition, null, null), pushPosition, pushPosition);
                }

                // The empty-state label replaces the list whenever the adapter has no rows.
                if (adapter.IsEmpty)
                {
                    listView.Visibility = ViewStates.Gone;
                    emptyList.Visibility = ViewStates.Visible;
                }
                else
                {
                    listView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception e)
            {
                Toast.MakeText(this, "set value from database" + e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// The cached list is drawn right away, and the spinner shows while the API call runs.
        /// Results come back on the UI thread, where success redraws from the database.
        /// </summary>
        public void AddValuesToDatabase()
        {
            SetValuesFromDatabase();
            if (!refreshInProgress)
            {
                refreshInProgress = true;
                refresher.Refreshing = true;
            }
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    // Fire-and-forget: the discard means exceptions from the fetch are observed
                    // only through t2 in the continuation.
                    _ = Task.Run(async () =>
                             {
                                 await APIClient.getInstance().GetBrandList(_authToken).ContinueWith((t2) =>
                                 {
                                     RunOnUiThread(() =>
                                     {
                                         try
                                         {
                                             // Reading t2.Result on a faulted task throws, so a
                                             // failed request reaches the inner catch. That catch
                                             // stops the spinner and redraws from cache.
                                             if (t2.Result == "success")
                                             {
                                                 SetValuesFromDatabase();
                                             }
                                             else if (t2.Result == "failed" || t2.Result == "retry")
                                             {
                                                 // Automatic retries run while retryCount is 0, 1 or
                                                 // 2. On the fourth failure (retryCount 3) a
                                                 // Retry/Cancel dialog is shown instead, with
                                                 // HandleService as its callback.
                                                 if (retryCount > 2)
                                                 {
                                                     DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
                                                 }
                                                 else
                                                 {
                                                     // HandleService(true) starts a new fetch and returns
                                                     // at once, so the counter is raised before that
                                                     // fetch reports back.
                                                     HandleService(true);
                                                     retryCount++;
                                                 }
                                             }
                                             else
                                             {
                                                 // Any response other than success, failed or retry
                                                 // shows the Retry/Cancel dialog without an automatic
                                                 // retry.
                                                 DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService, false);
                                             }
                                             refreshInProgress = false;
                                             refresher.Refreshing = false;
                                         }
                                         catch (System.Exception ex)
                                         {
                                             refreshInProgress = false;
                                             refresher.Refreshing = false;
                                             SetValuesFromDatabase();
                                             System.Console.WriteLine(ex.Message);
                                         }
                                     });
                                 });
                             });

                }
                else
                {
                    // Offline: a toast explains the network error, the spinner stops and the
                    // cached list is shown.
                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_networkerror), ToastLength.Short).Show();
                    refreshInProgress = false;
                    refresher.Refreshing = false;
                    SetValuesFromDatabase();
                }

            }
            catch (System.Exception ex)
            {
                refreshInProgress = false;
                refresher.Refreshing = false;
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Bound to the swipe refresher; a pull always takes the network path.
        /// </summary>
        void HandleRefresh(object sender, System.EventArgs e)
        {
            setValues(2);
        }
        /// <summary>
        /// The tapped position indexes tableItems, which is the same list the adapter was built
        /// from. A non-empty ContentUrl wins over the type name and opens the web view. Otherwise
        /// the type name picks the detail activity, which receives the brand id as NotificationId
        /// along with an icon glyph. An unmatched type opens nothing, but the transition override
        /// still runs.
        /// </summary>
        protected void OnListItemClick(object sender, ListView.ItemClickEventArgs e)
        {
            try
            {

                var t = tableItems[e.Position];

                if (!string.IsNullOrEmpty(t.ContentUrl))
                {
                    var intent = new Intent(this, typeof(WebviewActivity));
                    intent.PutExtra("BrandId", t.BrandId.ToString());
                    intent.PutExtra("textUrl", t.ContentUrl);
                    intent.PutExtra("textTitle", t.BrandTitle.ToString());
                    isBackFromDetails = true;
                    StartActivity(intent);
                }

                else if (t.BrandTypeName == "TextAction")
                {
                    var intent = new Intent(this, typeof(BrandTextActionActivity));
                    intent.PutExtra("NotificationId", t.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uf086");
                    isBackFromDetails = true;
                    StartActivity(intent);
                }

                else if (t.BrandTypeName == "TextMultipleAnswersOption")
                {
                    var intent = new Intent(this, typeof(BrandTextActionActivity));
                    intent.PutExtra("NotificationId", t.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uf086");
                    isBackFromDetails = true;
                    StartActivity(intent);
                }

                else if (t.BrandTypeName == "ChoiceAction")
                {
                    var intent = new Intent(this, typeof(BrandChoiceActionActivity));
                    intent.PutExtra("NotificationId", t.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uf080");
                    isBackFromDetails = true;
                    StartActivity(intent);
                }
                else if (t.BrandTypeName == "MultipleChoiceAction")
                {
                    var intent = new Intent(this, typeof(BrandMultipleChoiceActionActivity));
                    intent.PutExtra("NotificationId", t.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uf080");
                    isBackFromDetails = true;
                    StartActivity(intent);
                }

                else if (t.BrandTypeName == "NoAction")
                {
                    var intent = new Intent(this, typeof(BrandNoActionActivity));
                    intent.PutExtra("NotificationId", t.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uf05a");
                    isBackFromDetails = true;
                    StartActivity(intent);
                }
                this.OverridePendingTransition(Resource.Animation.slideintop, Resource.Animation.slideouttop);
            }
            catch (System.Exception ex)
            {
                Toast.MakeText(this, "brand list click : " + ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Callback for the Retry/Cancel dialog and the automatic retry: true starts a network
        /// fetch, false only redraws the cached list.
        /// </summary>
        public void HandleService(bool isClick)
        {
            if (isClick)
            {
                AddValuesToDatabase();
            }
            else
                SetValuesFromDatabase();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Only request code 10, the notification permission request made in OnCreate, is
            // handled. The result is just logged.
            if (requestCode == 10)
            {
                // Check if the permission was granted for this request
                if (permissions.Length > 0 && grantResults.Length > 0 &&
                    permissions[0].Equals(Android.Manifest.Permission.PostNotifications) && grantResults[0] == Permission.Granted)
                {
                    Console.WriteLine(this.LocalClassName + "Push Notification Permission Granted.");
                }
                else
                {
                    Console.WriteLine(this.LocalClassName + "Push Notification Permission Denied.");
                }
            }
        }
        #endregion
    }
}
