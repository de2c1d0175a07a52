/*
 * Shows the user's saved apps from the local launcher database, lets them add an app by code, and
 * opens a chosen app. OnCreate sets up views and handlers and loads the list. When started from a
 * chat push, it resets chat state and simulates a tap on the matching app. A tap disposes the
 * shared database and API clients, stores the new app id, recreates the clients and fetches the
 * app's info. It then finishes and starts AppSplachActivity with the app id and the push's channel
 * and message ids. On Android 13 and later it may also create a notification channel and request
 * the notification permission, whose result is only logged.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EventApp.Adapter;
using System;
using System.Linq;
using Android.Views.InputMethods;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using Android.Content;
using EventApp.Core.HelperClasses;
using System.Collections.Generic;
using RenleDex.LauncherLib.Models;
using RenleDex.LauncherLib;
using RenleDex.Standard.HelperClasses;
using AndroidX.Core.App;
using Permission = Android.Content.PM.Permission;
using System.Threading.Tasks;

namespace EventApp
{
    /// <summary>
    /// Exported = false keeps other apps from starting this activity; AdjustPan pans the window
    /// instead of resizing it when the keyboard opens.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.NoOverlay", WindowSoftInputMode = SoftInput.AdjustPan, Exported = false)]
    public class WelcomeActivity : Activity
    {
        TextView lblAddEvent_Subheader, emptyList;
        TextView imageSearchIcon;
        Button BtnContinue;
        ListView listView;
        LinearLayout LinearHeaderLayout;
        LinearLayout RelativeMainLayout;
        WelcomeListAdapter adapter;
        private EditText mTxtAppCode;

        /// <summary>
        /// Row positions in the list view index straight into this list, so it must stay the same
        /// list the current adapter was built from.
        /// </summary>
        List<MySubscribedApp> tableItems = new List<MySubscribedApp>();
        /// <summary>
        /// Both ids are overwritten in OnCreate from the launching intent, and become null when
        /// that intent lacks the extras.
        /// </summary>
        string channelId = string.Empty;
        string messageId = string.Empty;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_welcome);

            // InitViews must run before ButtonsClick, which attaches handlers to its views, and
            // ReloadApps must run before the push handling below, which searches tableItems and
            // uses the adapter.
            InitViews();
            ButtonsClick();
            ReloadApps();

            //Push notification
            var intent = Intent;
            string cameFromChatPush = intent.GetStringExtra("cameFromChatPush");
            string changeAppId = intent.GetStringExtra("changeAppId");
            channelId = intent.GetStringExtra("channelId");
            messageId = intent.GetStringExtra("messageId");

            // The flag must be exactly the string "true" and an app id must be present before any
            // switch happens.
            if (!string.IsNullOrEmpty(cameFromChatPush) && !string.IsNullOrEmpty(changeAppId) && cameFromChatPush == "true")
            {
                // Both chat flags are cleared before the simulated tap starts switching apps.
                ChatHelperDroid.IsChatInitialized = false;
                ChatHelperDroid.IsChatInitializing = false;

                // An app that is not in the saved list, or no saved list, gives -1, and nothing is
                // tapped.
                var index = tableItems?.FindIndex(c => c.EncryptedAppId == changeAppId) ?? -1;
                // PerformItemClick fires the ItemClick handler from ButtonsClick; GetView with
                // null arguments only builds a throwaway row, since the handler reads just
                // e.Position.
                if (index >= 0)
                    listView.PerformItemClick(listView.Adapter.GetView(index, null, null), index, listView.Adapter.GetItemId(index));
            }

            // Requests run only on API 33+ and when the system says no rationale is due; otherwise
            // nothing is requested here.
            if (((int)Build.VERSION.SdkInt) >= 33 && !ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.PostNotifications))
            {
                if ((CheckCallingOrSelfPermission(Manifest.Permission.PostNotifications) == Permission.Denied))
                {
                    NotificationManager notificationManager = GetSystemService(NotificationService) as NotificationManager;
                    // The channel is created with High importance just before the permission
                    // prompt.
                    NotificationChannel channel = new NotificationChannel("renledex_channel_01", "Ixvovik", Android.App.NotificationImportance.High);
                    notificationManager.CreateNotificationChannel(channel);
                    // Request code 10 is the one OnRequestPermissionsResult checks.
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.PostNotifications }, 10);
                }
            }
        }

        public void InitViews()
        {
            lblAddEvent_Subheader = FindViewById<TextView>(Resource.Id.lblAddEvent_Subheader);
            imageSearchIcon = FindViewById<TextView>(Resource.Id.imageSearchIcon);
            mTxtAppCode = FindViewById<EditText>(Resource.Id.mTxtAppCode);
            listView = FindViewById<ListView>(Resource.Id.listview);
            emptyList = FindViewById<TextView>(Resource.Id.emptyList);
            emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Italic);
            LinearHeaderLayout = FindViewById<LinearLayout>(Resource.Id.LinearHeaderLayout);
            RelativeMainLayout = FindViewById<LinearLayout>(Resource.Id.RelativeMainLayout);
            // This character shows as an icon only because the FontAwesome typeface is applied two
            // lines below.
            imageSearchIcon.Text = "\uf002";
            imageSearchIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.holo_blue_light));
            imageSearchIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            lblAddEvent_Subheader.SetTextColor(Util.GetColorEx(this, Resource.Color.colorThemePurple));
            lblAddEvent_Subheader.SetTypeface(FontFactory.GetFontLight(this), TypefaceStyle.Normal);

            // Check FontScale
            var fontScale = Resources.Configuration.FontScale;
            // Above the scale threshold the label gets 15-pixel side margins; the cast assumes the
            // label sits inside a RelativeLayout.
            if (fontScale > Util.FontScaleFactor)
            {
                var layoutParam = (RelativeLayout.LayoutParams)lblAddEvent_Subheader.LayoutParameters;
                layoutParam.RightMargin = 15;
                layoutParam.LeftMargin = 15;
            }
        }

        public void ButtonsClick()
        {
            // Tapping the header only hides the soft keyboard.
            LinearHeaderLayout.Click += (sender, e) =>
            {
                ((InputMethodManager)GetSystemService(Activity.InputMethodService)).HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, 0);
            };

            listView.ItemClick += (sender, e) =>
            {
                try
                {

                    // The shared database and API clients are disposed before switching apps, and
                    // recreated inside the task after the new app id is stored.
                    RenleDex.Standard.DB.RenleDexSQLClient.Dispose();
                    SQLClient.DisposeSQLClient(true);
                    ChatSQLClient.DisposeSQLClient(true);
                    APIClient.DisposeInstance();

                    ((InputMethodManager)GetSystemService(Activity.InputMethodService)).HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, 0);

                    var appId = tableItems.ElementAt(e.Position).EncryptedAppId;
                    // An id that is not an integer ends the tap silently, with no dialog and no
                    // navigation.
                    if (!int.TryParse(appId, out var intAppId))
                    {
                        return;
                    }
                    // The chosen app is recorded as current before the background work starts.
                    LauncherPreferences.getInstance().CurrentApp = new MySubscribedApp(appId, tableItems.ElementAt(e.Position).Name, tableItems.ElementAt(e.Position).IconUrl);


                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait), -1, CustomAndHudDialog.MaskType.Black);
                    Task.Run(async () =>
                    {
                        try
                        {
                            // The id is stored first, then the database factory and each client's
                            // getInstance are called again, in this order.
                            await SecureStorageWrapper.SetAppId(intAppId);

                            DBFactory.Database();
                            SQLClient.getInstance();
                            APIClient.getInstance();
                            ChatSQLClient.getInstance();
                            EventApp.Core.Utils.ShowProgramsInLocalTimeZone = false;

                            // The application info must load before navigating; if it throws, the
                            // catch below logs it and the user stays on this screen.
                            await RenleDex.Standard.Api.ApplicationAPI.GetInstance(Util.DBManagerParams).GetApplicationInfo(intAppId);
                            CustomAndHudDialog.Shared.Dismiss();
                            this.RunOnUiThread(new Action(() =>
                            {
                                Intent activityAppSplash = new Intent(this, typeof(AppSplachActivity));
                                // ClearTop and the Finish call below keep this screen out of the
                                // back stack once the splash starts.
                                activityAppSplash.SetFlags(ActivityFlags.ClearTop);
                                // The splash receives the app id plus the push channel and message
                                // ids, which are null or empty when not launched from a push.
                                activityAppSplash.PutExtra("activeAppId", tableItems.ElementAt(e.Position).EncryptedAppId);
                                activityAppSplash.PutExtra("channelId", channelId);
                                activityAppSplash.PutExtra("messageId", messageId);
                                Finish();
                                StartActivity(activityAppSplash);
                            }));
                        }
                        catch (Exception ex)
                        {
                            ex.PrintWithDetails();
                        }
                        finally
                        {
                            // The dialog is dismissed on every path, including failures.
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                    });
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
            };

            // The lookup runs on a worker thread and blocks on each API call's Result, so calls
            // happen one after another off the UI thread.
            imageSearchIcon.Click += async (sender, e) =>
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait), -1, CustomAndHudDialog.MaskType.Black);
                await Task.Run(() =>
                    {
                        if (Networking.IsNetworkAvailable(this))
                        {
                            // An empty code skips the network calls and only shows a prompt.
                            if (!string.IsNullOrEmpty(mTxtAppCode.Text.ToString()))
                            {
                                var appId = RenleDex.LauncherLib.API.LauncherAPIClient.GetContainerAppByCode(mTxtAppCode.Text.ToString()).Result;

                                if (!string.IsNullOrEmpty(appId))
                                {
                                    var appInfo = RenleDex.LauncherLib.API.LauncherAPIClient.GetContainerAppInfo(appId).Result;
                                    if (appInfo != null)
                                    {
                                        var app = new MySubscribedApp()
                                        {
                                            EncryptedAppId = appInfo.appid.ToString(),
                                            IconUrl = appInfo.IconUrl,
                                            Name = appInfo.Name
                                        };
                                        // Saving succeeds only when AddAppToMyApps returns true;
                                        // the list is then reloaded on the UI thread so the new
                                        // app appears.
                                        var res = LauncherApp.AddAppToMyApps(app, MobileOS.Android);
                                        if (res)
                                        {
                                            RunOnUiThread(() =>
                                            {
                                                ReloadApps();
                                                CommonHelper.Instance.ShowOkDialog(this, app.Name + " " + Resources.GetString(Resource.String.added_to_my_apps));
                                            });
                                        }
                                        else
                                        {
                                            CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.couldnt_add_app));
                                        }
                                    }
                                    else
                                    {
                                        CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.this_app_doesnt_exist));
                                    }
                                }
                                else
                                {
                                    if (appId == "false")
                                    {
                                        CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.your_organisation_isnt_using_this_tool));
                                    }
                                    if (string.IsNullOrEmpty(appId))
                                    {
                                        CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.no_such_app_exists));
                                    }
                                }
                            }
                            else
                            {
                                CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.please_enter_containing_app_code));
                            }
                        }
                        else
                        {
                            CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.message_no_internet));
                        }

                        // Every branch reaches this line, so the wait dialog closes whatever the
                        // outcome.
                        RunOnUiThread(() => CustomAndHudDialog.Shared.Dismiss());
                    });
                // Runs only after the awaited task finishes, so the code has already been read
                // before the field is cleared.
                mTxtAppCode.Text = string.Empty;
            };
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Together with the call in OnCreate, the list loads twice on first launch and again
            // whenever the screen returns to the front.
            ReloadApps();
        }

        public void ReloadApps()
        {
            tableItems?.Clear();
            // Replaces the list with a fresh read from the launcher database.
            tableItems = RenleDex.LauncherLib.DB.LauncherSQLClient.GetInstance(MobileOS.Android).GetMyAllApps();
            // A null or empty result shows the empty label and leaves the current adapter in
            // place.
            if (tableItems?.Any() == true)
            {
                emptyList.Visibility = ViewStates.Gone;
                // A new adapter is built on every non-empty reload, so row positions always match
                // the new tableItems.
                adapter = new WelcomeListAdapter(this, Resource.Layout.row_list_my_programs, tableItems);
                listView.Adapter = adapter;
            }
            else
            {
                emptyList.Visibility = ViewStates.Visible;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only request code 10 is handled, and only the first permission and its result are
            // checked.
            if (requestCode == 10)
            {
                if (permissions.Length > 0 && grantResults.Length > 0
                    && permissions[0].Equals(Manifest.Permission.PostNotifications) && grantResults[0] == Permission.Granted)
                {
                    System.Console.WriteLine(this.LocalClassName + "Push Notification Permission G.");
                }
                else
                {
                    System.Console.WriteLine(this.LocalClassName + "Push Notification Permission Denied.");
                }
            }
        }

        protected override void AttachBaseContext(Context @base)
        {
            // The base context goes through LocaleHelper.onAttach before being attached, so
            // resources in this activity are resolved from the returned context.
            var t = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(t);
        }
    }
}
