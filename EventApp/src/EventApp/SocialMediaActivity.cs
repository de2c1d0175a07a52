/*
 * Shows an event's news feeds in a list, backed by a local database and refreshed from a remote
 * API. OnCreate binds the views and loads the auth token and event id from secure storage.
 * OnResume then decides, from a stored timestamp, whether to show the cached rows or fetch again.
 * SetValues routes either to SetValuesFromDatabase, which rebuilds the list from stored rows, or
 * to AddValuesToDatabase, which shows the cached rows, fetches in the background and redraws on
 * the UI thread. Pull-to-refresh and the retry dialog re-enter the same path, and tapping a row
 * opens the detail screen and stores a first-open timestamp for that feed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using Orientation = Android.Content.Res.Orientation;
using AdapterView = Android.Widget.AdapterView;
using ImageView = Android.Widget.ImageView;
using ListView = Android.Widget.ListView;

namespace EventApp
{
    /// <summary>
    /// Portrait-only and not exported, so other apps cannot start this activity.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait,  Exported = false)]
    public class SocialMediaActivity : BaseActivity
    {
        #region Protected Methods



        /// <summary>
        /// Binds the views, colours the top bar from the app's colour profile, and wires the list,
        /// refresh and menu handlers. Any exception is shown as a short toast, and the steps after
        /// it are skipped. The list itself is filled from OnResume, not here.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SocialMediaLayout);

            try
            {
                // The app id picks the app-specific secure storage key that holds the auth token.
                int appId = SecureStorageWrapper.GetCurrentAppId().Result;
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                GlobleEventId = SecureStorageWrapper.GetEventId(_appId).Result;
                

                // The en-US formats are kept in a field so that the "f" strings written and read
                // by RefreshIfGreaterThan15 round-trip in the same culture.
                fmt = new CultureInfo("en-US").DateTimeFormat;
                txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                listView = FindViewById<ListView>(Resource.Id.listView);
                emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.TopActionBar);
                imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
                linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayout2);
                // This glyph code is drawn with the FontAwesome typeface set on the next line.
                txtSliderIcon.Text = "\uf0c9";
                txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                // Colours arrive as strings from the application info. Color.ParseColor throws on
                // a malformed value, which lands in the catch below.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                txtSliderIcon.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
            
                //Perform set of adjusting bottom view 
                ImageView imgAndroidTwoButtonLine = FindViewById<ImageView>(Resource.Id.imgAndroidTwoButtonLine);
                // The spacer image gets the navigation bar's height from point.Y, reserving that
                // space at the bottom of the layout.
                Point point = Util.GetNavigationBarSize(Application.Context);
                imgAndroidTwoButtonLine.LayoutParameters.Height = point.Y;

                //To Check Tablet module
                DisplayMetrics metrics = Resources.DisplayMetrics;
                // On tablets the advert image is fitted and centred instead of using the layout's
                // scale type.
                if (Util.IsTablet(this, metrics))
                {
                    imgAdvertise.SetScaleType(ImageView.ScaleType.FitCenter);
                }

                // The advert request needs the event id and token read above, so it must come
                // after those reads.
                Util.GenerateAdvertisement(this, null, GlobleEventId, imgAdvertise, linearLayoutbottom, AuthToken);
                listView.ItemClick += OnListItemClick;
                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresher);
                refresher.SetColorSchemeColors(Resource.Color.black, Resource.Color.holo_green_dark, Resource.Color.holo_orange_dark, Resource.Color.holo_blue_dark);
                refresher.Refresh += HandleRefresh;
                // The menu glyph and the back button, through OnBackPressed, both call Toggle.
                txtSliderIcon.Click += delegate { Toggle(); };
                txtHeading.Text = Resources.GetString((Resource.String.feeds));
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

            }
        }
        /// <summary>
        /// Re-checks the age of the last refresh whenever the screen comes to the foreground. This
        /// fills the list on first show and again after returning from the detail screen.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await RefreshIfGreaterThan15();


        }


        /// <summary>
        /// Chooses between cached and remote data by age. The last refresh time is stored per app
        /// and event as an en-US "f" string; if none is stored, it counts as five years ago, which
        /// forces a fetch. Example: a stored time 20 minutes before now gives 20 &gt; 15, so
        /// SetValues(2) fetches and the current time is saved. At exactly 15 minutes the test is
        /// not greater, so SetValues(1) uses the cache.
        /// </summary>
        private async Task RefreshIfGreaterThan15()
        {
            DateTime LastRefreshTime;
            // Formatting with "f" and parsing back drops the seconds, so the current time is
            // compared at minute precision, like the stored value.
            DateTime CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);

            int appId = SecureStorageWrapper.GetCurrentAppId().Result;

            string s = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId),"LastSocialMediaTime_"));

            if (string.IsNullOrEmpty(s))
            {
                LastRefreshTime = DateTime.Now.AddYears(-5);
            }
            else
            {
                LastRefreshTime = Convert.ToDateTime(s, fmt);
            }



            if ((CurrentTime - LastRefreshTime).TotalMinutes > 15)
            {

                await SetValues(2);
                Console.WriteLine("greate than 15");
                // The timestamp is saved once SetValues returns, which for a fetch is after the
                // background request has been started.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), "LastSocialMediaTime_"), DateTime.Now.ToString("f", fmt));

            }
            else
            {

                await SetValues(1);
                Console.WriteLine("Less than 15");
            }
        }

        #endregion

        #region Methods Implementation
        /// <summary>
        /// Shows the cached rows at once and turns on the refresh spinner. If a network is
        /// connected, it starts GetNewsFeed on a background task and returns without waiting for
        /// it. The continuation reloads the rows on "success"; for "failed", "retry" or any other
        /// result it offers a retry dialog whose answer goes to HandleService. Every completion
        /// path clears refreshInProgress and the spinner.
        /// </summary>
        public async Task AddValuesToDatabase()
        {
            SetValuesFromDatabase();

            try
            {

                // The flag only governs the spinner state: it is set here and cleared by each
                // completion path below.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    refresher.Refreshing = true;
                }


                // ActiveNetworkInfo is null when no network is active, and the next check treats
                // that as offline.
                NetworkInfo netInfo = ((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo;

                if (netInfo != null && netInfo.IsConnected)
                {
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().GetNewsFeed(AuthToken, Convert.ToInt32(GlobleEventId)).ContinueWith(t =>
                        {
                            // The list and dialogs must be touched on the UI thread, so result
                            // handling is marshalled back with RunOnUiThread.
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    // t.Result rethrows if the fetch task faulted. The catch below
                                    // then resets the spinner and shows the cached rows.
                                    if (t.Result == "success")
                                    {
                                        SetValuesFromDatabase();

                                        CustomAndHudDialog.Shared.Dismiss();
                                    }
                                    else if (t.Result == "failed" || t.Result == "retry")
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        // The dialog reports the user's choice through
                                        // HandleService, where true fetches again and false shows
                                        // the cached rows.
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService);

                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService);

                                    }

                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                }
                                catch (Exception ex)
                                {
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    SetValuesFromDatabase();
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Console.WriteLine(ex.Message);

                                }
                            });
                        });
                    });

                }
                else
                {
                    // When offline, the cached rows are shown and the refresh state is reset
                    // immediately.
                    Toast.MakeText(this, Resources.GetString(Resource.String.network_not_available), ToastLength.Short).Show();
                    SetValuesFromDatabase();
                    refreshInProgress = false;
                    refresher.Refreshing = false;
                    CustomAndHudDialog.Shared.Dismiss();



                }
            }
            catch (Exception ex)
            {
                refreshInProgress = false;
                refresher.Refreshing = false;
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();


            }


        }

        /// <summary>
        /// Reloads the event's feeds from the local database and rebuilds tableItems in the same
        /// order. OnListItemClick indexes that list by position, so the order matters. A new
        /// adapter is set on every call, and with zero rows the list shows the emptyList view
        /// instead.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            NewsFeeds = SQLClient.getInstance().GetNewFeeds(Convert.ToInt32(GlobleEventId));
            tableItems.Clear();
            for (int i = 0; i < NewsFeeds.Count; i++)
            {
                tableItems.Add(new SocialMediaBaseClass() { SocialMediaTitle = NewsFeeds[i].Name, SocialMediaFeedType = NewsFeeds[i].FeedType, SocialMediaSource = NewsFeeds[i].Source, FeedId = NewsFeeds[i].feedId });

            }

            adapter = new SocialMediaListAdapter(this, tableItems);
            listView.Adapter = adapter;
            listView.EmptyView = emptyList;
            listView.InvalidateViews();
            adapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// State 1 prefers the cache and fetches only when the database has no rows for this event.
        /// State 2 always fetches, whether or not cached rows exist. Any other state only reloads
        /// NewsFeeds and leaves the list untouched.
        /// </summary>
        public async Task SetValues(int state)
        {
            try
            {
                NewsFeeds = SQLClient.getInstance().GetNewFeeds(Convert.ToInt32(GlobleEventId));
                if (state == 1) //Simply Update Local Value
                {
                    if (NewsFeeds.Count > 0)
                    {
                        SetValuesFromDatabase();
                    }
                    else
                    {
                        await AddValuesToDatabase();
                    }
                }
                else if (state == 2) //Fetch Remote value
                {
                    if (NewsFeeds.Count > 0)
                    {
                        await AddValuesToDatabase();
                    }
                    else
                    {
                        await AddValuesToDatabase();
                    }
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();


            }
        }

        /// <summary>
        /// Opens the detail screen with the row's title, feed id, source and type as string extras.
        /// It then records when the feed was first opened, under a key built from the app, event
        /// and feed id; later taps leave that stored time unchanged.
        /// </summary>
        protected async void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // e.Position indexes tableItems, which SetValuesFromDatabase filled in the
                // adapter's order.
                SocialMediaBaseClass tlist = tableItems[e.Position];
                Intent intent = new Intent(this, typeof(SocialMediaDetailActivity));
                intent.PutExtra("Title", tlist.SocialMediaTitle);
                intent.PutExtra("SocialMediaFeedId", tlist.FeedId.ToString());
                intent.PutExtra("SocialMediaSource", tlist.SocialMediaSource);
                intent.PutExtra("SocialMediaFeedType", tlist.SocialMediaFeedType);
                StartActivity(intent);
                OverridePendingTransition(Resource.Drawable.go_right_in, Resource.Drawable.go_left_out);



                int appId = SecureStorageWrapper.GetCurrentAppId().Result;
                string s = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), tlist.FeedId.ToString()));

                if (string.IsNullOrEmpty(s))
                {
                    DateTimeFormatInfo fmt = new CultureInfo("en-US").DateTimeFormat;

                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), tlist.FeedId.ToString()), DateTime.Now.ToString("f", fmt));

                    Console.Error.WriteLine("Add FeedId into Timestamp " + tlist.FeedId.ToString() + "_" + GlobleEventId.ToString());
                }
                else
                {
                    Console.Error.WriteLine("Already FeedId Added into timestamp.....");
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }



        #endregion

        #region Event Handling 
        /// <summary>
        /// Pull-to-refresh always forces a remote fetch through SetValues(2). It does not update
        /// the stored last-refresh time.
        /// </summary>
        private async void HandleRefresh(object sender, EventArgs e)
        {
           
            await SetValues(2);
        }
        public async void HandleService(bool isClick)
        {
            if (isClick)
            {

                await AddValuesToDatabase();
            }
            else
            {
                SetValuesFromDatabase();
            }
        }



        /// <summary>
        /// Back opens or closes the slider menu through Toggle instead of finishing the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Toggle();
        }
        #endregion

        #region XAML Variables
        private TextView txtHeading;
        private TextView txtSliderIcon;
        private TextView emptyList;
        private ListView listView;
        private RelativeLayout RelativeTopNav;
        private SwipeRefreshLayout refresher;
        private LinearLayout linearLayoutbottom;
        private ImageView imgAdvertise;
        private DateTimeFormatInfo fmt;

        #endregion
        #region Private Variables

        SocialMediaListAdapter adapter;
        /// <summary>
        /// True while a fetch started by AddValuesToDatabase is pending; each completion path
        /// resets it.
        /// </summary>
        private bool refreshInProgress;
        private string AuthToken;
        /// <summary>
        /// Event id read from secure storage. It scopes the database queries, storage keys, advert
        /// and API request.
        /// </summary>
        private int GlobleEventId;
        /// <summary>
        /// Rows bound to the adapter, kept in the same order as NewsFeeds.
        /// </summary>
        List<SocialMediaBaseClass> tableItems = new List<SocialMediaBaseClass>();
        List<NewsFeeds> NewsFeeds = new List<NewsFeeds>();
        #endregion
    }
}
