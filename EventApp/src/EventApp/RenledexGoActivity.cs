/*
 * Entry screen where the user types an app code to open a container app. OnCreate inflates the
 * layout, may request the notification permission on Android 13 and newer, then wires the views
 * and the search click. The click checks the input and the network, then resolves the code to an
 * encrypted id and app info on a background task and records the app. LaunchTheApp then moves to
 * AppSplachActivity on the UI thread. The loading HUD is dismissed when the task ends and again in
 * OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.App;
using EventApp;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.API;
using RenleDex.LauncherLib.Models;
using RenleDex.Standard.HelperClasses;
using System;
using System.Threading.Tasks;

namespace EventApp
{
    /// <summary>
    /// AdjustPan pans the window so that the focused code field stays visible above the soft
    /// keyboard.
    /// </summary>
    [Activity(Label = "",
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/Theme.NoOverlay",
        Exported = false,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    class RenledexGoActivity : Activity
    {
        private TextView mTxtSearch;
        private EditText mTxtAppCode;
        private TextView mtxtWelcometext;

        #region Private Methods Section..

        /// <summary>
        /// Called from the background lookup task, so all view and navigation work is posted to the
        /// UI thread.
        /// </summary>
        private void LaunchTheApp(string encryptedAppId)
        {
            RunOnUiThread(() =>
            {
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(InputMethodService);
                // Hides the keyboard before leaving, so it does not stay open over the next
                // screen.
                inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
                Intent intent = new Intent(this, typeof(AppSplachActivity));
                // ClearTop removes any activities above an existing AppSplachActivity on the back
                // stack before it receives this intent.
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.PutExtra("encryptid", encryptedAppId);
                this.StartActivity(intent);
                // Finishing removes the code entry screen, so Back does not return to it.
                Finish();
            });
        }

        #endregion

        #region Override Methods Section ..
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.RenledexGoActivityScreen);

            // Only on Android 13 and newer, and only when the permission is currently denied with
            // no rationale flagged, does this create a high-importance channel and request
            // notification permission.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.PostNotifications) == false)
                {
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.PostNotifications) == Permission.Denied)
                    {
                        var notificationManager = GetSystemService(NotificationService) as NotificationManager;
                        NotificationChannel channel = new NotificationChannel("renledex_channel_01", "Ixvovik", NotificationImportance.High);
                        notificationManager.CreateNotificationChannel(channel);

                        // Request code 10 is matched in OnRequestPermissionsResult, which only
                        // logs the outcome.
                        ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 10);
                    }
                }
            }


            InitViews();
            ButtonsClick();
        }

        #endregion

        #region Controls Initialization Methods ..
        /// <summary>
        /// Initialize the Controls...
        /// </summary>
        public void InitViews()
        {
            mTxtSearch = FindViewById<TextView>(Resource.Id.txtSearch);
            mTxtAppCode = FindViewById<EditText>(Resource.Id.editTextSearch);
            mtxtWelcometext = FindViewById<TextView>(Resource.Id.textViewWelcome);
            // Views missing from the layout are skipped here instead of being styled.
            if (mTxtSearch != null)
            {
                mTxtSearch.Text = FontFactory.SearchIcon;
                mTxtSearch.SetTextColor(Util.GetColorEx(this, Resource.Color.PrimaryFontColor));
                mTxtSearch.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            }

            if (mtxtWelcometext != null)
            {
                mtxtWelcometext.SetTypeface(FontFactory.GetFontLight(this), TypefaceStyle.Normal);
            }
        }
        /// <summary>
        /// Setup Buttons Click Actions...
        /// </summary>
        public void ButtonsClick()
        {
            // The search icon TextView acts as the submit control for the typed code.
            mTxtSearch.Click += async (object sender, EventArgs e) =>
            {
                if (string.IsNullOrEmpty(mTxtAppCode.Text.ToString()))
                {
                    CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.EnterAppCodeText));
                }
                else
                {
                    if (!Networking.IsNetworkAvailable(this))
                    {
                        CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.Common_Check_Internet_Text));
                    }
                    else
                    {
                        // The HUD is shown on the UI thread before the work starts; the finally
                        // block below dismisses it.
                        CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.Common_Loading));
                        // Task.Run moves the blocking .Result calls off the UI thread, and the
                        // handler resumes once the lookup has finished.
                        await Task.Run(() =>
                        {
                            try
                            {
                                // The returned string chooses the branch. Empty shows the
                                // not-published message, the literal "false" shows
                                // try-again-later, and any other value is used as the encrypted
                                // app id.
                                string encryptedAppId = LauncherAPIClient.GetContainerAppByCode(mTxtAppCode.Text.ToString()).Result;
                                if (string.IsNullOrEmpty(encryptedAppId))
                                {
                                    CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.ThisAppNotPublishedText));
                                }
                                else
                                {
                                    if (encryptedAppId.Equals("false"))
                                    {
                                        CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.TryAgainLaterText));
                                    }
                                    else
                                    {
                                        // A second call fetches the app details; null shows the
                                        // check-code message and launches nothing.
                                        var appInfo = LauncherAPIClient.GetContainerAppInfo(encryptedAppId).Result;
                                        if (appInfo == null)
                                        {
                                            CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.PleaseCheckAppCodeText));
                                        }
                                        else
                                        {
                                            MySubscribedApp app = new MySubscribedApp()
                                            {
                                                EncryptedAppId = appInfo.appid.ToString(),
                                                IconUrl = appInfo.IconUrl,
                                                Name = appInfo.Name,
                                            };
                                            // The app becomes the current app only when
                                            // AddAppToMyApps returns true, but it is launched
                                            // either way, with the id from the code lookup.
                                            if (LauncherApp.AddAppToMyApps(app, MobileOS.Android))
                                            {
                                                LauncherPreferences.getInstance().CurrentApp = app;
                                            }
                                            LaunchTheApp(encryptedAppId);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors are only logged, with no dialog; the finally block still
                                // dismisses the HUD.
                                ex.PrintWithDetails();
                            }
                            finally
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        });
                    }
                }
            };
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == 10)
            {
                // Only the first entry is checked, since this screen requests that single
                // permission.
                if (permissions.Length > 0 && grantResults.Length > 0 && permissions[0].Equals(Android.Manifest.Permission.PostNotifications)
                    && grantResults[0] == Permission.Granted)
                {
                    Console.WriteLine(this.LocalClassName + "Push Notification Permission Granted.");
                }
                else
                {
                    Console.WriteLine(this.LocalClassName + "Push Notification Permission Denied.");
                }
            }

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Dismisses the HUD in case the screen is destroyed while a lookup is still running.
            CustomAndHudDialog.Shared.Dismiss();
        }
        #endregion

        /// <summary>
        /// Wraps the base context with LocaleHelper.onAttach before OnCreate runs, so resources
        /// load through the returned context.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context contextWrap = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(contextWrap);
        }
    }
}
