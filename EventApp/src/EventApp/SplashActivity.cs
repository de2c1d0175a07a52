/*
 * Decides which screen opens when the app starts, whether from the launcher or from a
 * custom-scheme, Branch or Firebase deep link. OnCreate starts the Branch session and, when the
 * launch carries no deep link, runs ProceedWithLauncherLogic. That method sends launcher-container
 * builds to their app list and single-app builds either to theme setup or to ColdStart, depending
 * on whether an auth token is stored. ColdStart checks connectivity, participant status and
 * authentication-mode changes, then hands off to RedirectionMethod, which picks the event,
 * group-selection or add-event screen. Alongside it, APICalls fetches privacy-policy and segment
 * status and opens those screens on the main thread. Deep links from Branch or Firebase go through
 * LoginWithDeepLink, which stores the link's fields in Utils and resolves the target app.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Net;
using EventApp;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using Firebase.DynamicLinks;
using Android.Gms.Tasks;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.API;
using RenleDex.LauncherLib.DB;
using RenleDex.LauncherLib.Models;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ixvovik.Android;
using Ixvovik.Android.Activity;
using static Android.Manifest;
using Log = Android.Util.Log;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;
using AllEvents = RenleDex.Standard.Model.AllEvents;

namespace EventApp
{
    /// <summary>
    /// This is the launcher entry point and also the target of VIEW intents whose scheme and host
    /// match the filter below. NoHistory keeps it out of the back stack, so pressing back on the
    /// next screen never returns to the splash.
    /// </summary>
    [Activity(
    Theme = "@style/Theme.Splash",
    ScreenOrientation = ScreenOrientation.Portrait,
    MainLauncher = true,
    NoHistory = true,
    Exported = true)]

    [IntentFilter(
    new[] { Intent.ActionView },   // required → android.intent.action.VIEW
    Categories = new[]
    {
    Intent.CategoryDefault,    // required → android.intent.category.DEFAULT
    Intent.CategoryBrowsable   // required → android.intent.category.BROWSABLE
    },
    DataScheme = "ixvovik",         // required
    DataHost   = "open"            // required
)]
    public class SplashActivity : Activity, GdprActivity.IUpdateGDPRStatus,
            IOnSuccessListener, IOnFailureListener
    {

        // Set by APICalls on a worker thread and read later on the main thread by
        // UpdateGDPRPolicy, so it is only valid after APICalls has finished.
        private PrivatePolicyInformation privacyPolicy;
        // Result of the segment check in APICalls. False means UpdateParticipantSegments opens
        // SegmentActivity.
        private bool isSegmentCompleted;
        // Current app id, loaded in ProceedWithLauncherLogic. It keys every secure-storage read
        // and write in RedirectionMethod and AcceptPolicyId.
        private int _appId;

        // Static, so it outlives the activity. Both launcher-build paths reset it to empty before
        // routing.
        public static string ShowAppDialog = string.Empty;
        // Cleared only in the ColdStart branch that handles an authentication-mode change. That
        // branch returns early, so the background APICalls call is skipped on that path.
        private bool UpdatePolicyOnModeChange = true;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // The Branch session is started on every launch, so a Branch link is handled through
            // BranchSessionHandler even when the intent below is a plain launch.
            base.OnCreate(savedInstanceState);

            // Custom init-callback
            BranchSessionHandler sessionHandler = new BranchSessionHandler(this);

            // Collect referral data as soon as your app launches
            BranchSDK.BranchAndroid.Init(this, Utils.BranchTestKey, sessionHandler);

            // If not a deep link launch, normal logic below
            if (Intent?.Action == Intent.ActionView && Intent.Data != null)
            {
                // Only intents with the VIEW action and a data URI are handled as deep links. Any
                // other launch falls through to the else branch.
                Android.Net.Uri deepLinkUri = Intent.Data;
                // A link with no host, or whose scheme lacks the expected text, closes the splash
                // without routing anywhere.
                if (string.IsNullOrEmpty(deepLinkUri.Host) || !deepLinkUri.Scheme.Contains("ixvovik"))
                {
                    this.Finish();
                    return;
                }
                // The flag marks this launch as a deep link, so the normal launcher logic below is
                // skipped. For that launch, routing depends on a deep-link callback such as
                // BranchSessionHandler or OnSuccess.
                Utils.FromFireBaseDeepLink = true;
            }
            else
            {
                Utils.FromFireBaseDeepLink = false;
            }

            // The MAUI application model is initialised with this activity before preferences are
            // upgraded and any routing runs.
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
            await PreferencesUpgradation.UpdateLatestPreferences();
            // Reset on each launch. UpdateParticipantSegments sets it to true when it opens the
            // segment screen.
            Util.isSegmentUpdated = false;

            if (!Utils.FromFireBaseDeepLink)
            {
                ProceedWithLauncherLogic();
            }
        }

        // Routing for a launch without a deep link. It is also the fallback when the Branch
        // handler throws.
        protected async void ProceedWithLauncherLogic()
        {
            try
            {
                // Launcher-container builds never reach the token check or ColdStart below; they
                // only choose between the app list, the welcome screen and the second splash.
                if (Utils.IsLauncherApp())
                {
                    SplashActivity.ShowAppDialog = String.Empty;

                    LauncherDBFactory.CreateDatabase(MobileOS.Android);

                    string appId = LauncherApp.GetActiveAppIdFromDB(MobileOS.Android);
                    // The id read from the database is stored as an integer. A null string
                    // converts to 0 through Convert.ToInt32, so the null check further down still
                    // sees the original string.
                    SecureStorageWrapper.Set("AppId", Convert.ToInt32(appId));
                    
                    // A null list counts as empty: null > 0 is false, so the negation is true, and
                    // a fresh install with no subscribed apps opens RenledexGoActivity.
                    if (!(LauncherSQLClient.GetInstance(MobileOS.Android).GetMyAllApps()?.Count > 0))
                    {
                        Intent intentWelComeActivity = new Intent(this, typeof(RenledexGoActivity));
                        intentWelComeActivity.PutExtra("ApplicationId_", "1");
                        this.StartActivity(intentWelComeActivity);
                        return;
                    }

                    // Apps exist but none is active, so the welcome screen is shown instead of
                    // launching one.
                    if (appId == null)
                    {
                        Intent intentWelComeActivity = new Intent(this, typeof(WelcomeActivity));
                        intentWelComeActivity.PutExtra("ApplicationId_", "1");
                        this.StartActivity(intentWelComeActivity);
                        return;
                    }

                    Intent intentApp = new Intent(this, typeof(SecondSplashActivity));
                    intentApp.SetFlags(ActivityFlags.ClearTop);
                    this.StartActivity(intentApp);
                    return;
                }

                // From here on, this is the single-app build path. The id read here is kept in
                // _appId for the later redirection steps.
                _appId = await SecureStorageWrapper.GetCurrentAppId();

                var localAuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.AuthToken)));
                // No stored auth token means the user has not signed in for this app, so the app
                // id is branded and the theme setup screen starts instead of ColdStart.
                if (string.IsNullOrEmpty(localAuthToken))
                {
                    Utils.BrandAppId();

                    Intent intentStart = new Intent(this, typeof(SetAppThemeActivity));
                    this.StartActivity(intentStart);

                    return;
                }

                // The local database is created only when it does not exist yet, because ColdStart
                // reads the application record from it straight away.
                if (!DBFactory.IsDBExists())
                {
                    UpdatePrefrencesAndDB();
                }

                await ColdStart(_appId);
            }
            catch (Exception ex)
            {
                // Any exception during routing is logged, and no further activity is started from
                // this method.
                Log.Error("BRANCH", "InitSession exception: " + ex.Message);
            }
        }


        // Permission results delivered to this activity are not acted on.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        // Records the chosen app as current in launcher preferences, then starts its splash on the
        // UI thread with the encrypted id as an extra and closes this activity.
        private void LaunchTheApp(string EncryptedAppId, string AppId, string Name, string IconUrl)
        {
            LauncherPreferences.getInstance().CurrentApp = new MySubscribedApp(AppId, Name, IconUrl);

            this.RunOnUiThread(() =>
                {
                    Intent intentApp = new Intent(this, typeof(AppSplachActivity));
                    intentApp.SetFlags(ActivityFlags.ClearTop);
                    intentApp.PutExtra("encryptid", EncryptedAppId);
                    this.StartActivity(intentApp);
                    this.Finish();
                });
        }

        // Called only when DBFactory reports no database, before ColdStart reads records from it.
        private void UpdatePrefrencesAndDB()
        {
            DBFactory.Database();
        }

        // Online, it validates the participant and the authentication mode, then redirects.
        // Offline, it chooses between the brand and add-event screens from the stored event id.
        // Any exception falls back to that same offline choice.
        private async Task ColdStart(int appId)
        {
            var authToken = string.Empty;

            try
            {
                // Set before any branching, so the menu treats the next load as a first load on
                // every path through this method.
                Utils.FirstTimeMenuLoad = true;
                // client has internet connectivity
                if (HelperClasses.Networking.IsNetworkAvailable(this))
                {
                    // The locally stored application record is read before the fresh API fetch, so
                    // PrevMode holds the authentication mode from the last run. It is compared
                    // below with the mode held by AppThemeHelper.
                    var resCon = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(appId,"");
                    string PrevMode = resCon?.authenticationMode;
                    ApplicationInformation appInfo = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetApplicationInfo(appId);
                    string CurrentMode = AppThemeHelper.authenticationMode;

                    var secureAuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, nameof(Constants.AuthToken)));
                    authToken = secureAuthToken;
                    var CheckParicitpantExists = await ParticipantsAPI.GetInstance(Util.DBManagerParams).CheckIfParticipantExists(authToken);
                    // Only a failed check is inspected. A null result or a successful check goes
                    // straight on to the mode comparison.
                    if (CheckParicitpantExists != null && !CheckParicitpantExists.Success)
                    {
                        var message = CheckParicitpantExists.Message.ToLower();
                        // The message is compared case-insensitively with the Deleted status name;
                        // for example, "Deleted" and "DELETED" both become "deleted" and match.
                        if (message.Equals(ParticipantStatusTypeEnum.Deleted.ToString().ToLower()))
                        {
                            var userDeletionUtility = new HelperClasses.UserDeletionUtility();
                            // Cleanup and restart happen only when the local data was removed. If
                            // deletion reports false, the flow continues to the mode checks below.
                            var isUserDeleted = await userDeletionUtility.DeleteUserData();
                            if (isUserDeleted)
                            {
                                RemindersHelperClass.CancelAllReminder(this);
                                Utils.FromFireBaseDeepLink = false;
                                Microsoft.Maui.Controls.MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStopMessage");
                                ChatHelperDroid.isInitApproved = false;
                                ChatHelperDroid.IsChatInitialized = false;
                                ChatHelperDroid.IsChatInitializing = false;
                                // Cached API and database clients are disposed so the restarted
                                // splash builds fresh ones with no trace of the deleted user.
                                APIClient.DisposeInstance();
                                RenleDexSQLClient.Dispose();
                                SQLClient.DisposeSQLClient(true);
                                ChatSQLClient.DisposeSQLClient(true);
                                Intent restartIntent = new Intent(this, typeof(SplashActivity));
                                // ClearTop together with NewTask starts the splash again as the
                                // root of a fresh flow, so the routing logic runs from scratch.
                                restartIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                                this.StartActivity(restartIntent);
                                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                                this.Finish();
                                return;
                            }
                        }
                    }
                    Intent intent = new Intent(this, typeof(MainActivity));
                    Bundle bundle = new Bundle();
                    // The mode changed since the last run and the new mode is Confirmedemail. The
                    // stored token is cleared and the policy id is set to "0", so the user must
                    // sign in again in MainActivity. On the next launch the empty token sends
                    // ProceedWithLauncherLogic to theme setup.
                    if (PrevMode != null && PrevMode != CurrentMode && CurrentMode == ConfirmationMode.Confirmedemail.ToString())
                    {
                        UpdatePolicyOnModeChange = false;
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, nameof(Constants.AuthToken)), "");
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, nameof(Constants.PolicyId)), "0");
                        var currentPolicyData = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(appId);
                        // Policy extras are attached only when the server returns a policy with a
                        // positive id. Otherwise MainActivity starts without them.
                        if (currentPolicyData != null && currentPolicyData.Id > 0)
                        {
                            bundle.PutInt("_policyId", currentPolicyData.Id);
                            bundle.PutString("_textConent", currentPolicyData.PolicyText);
                            intent.PutExtras(bundle);
                        }
                        this.Finish();
                        this.StartActivity(intent);
                        OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                        return;
                    }
                    else if (PrevMode != null && PrevMode == CurrentMode && CurrentMode == ConfirmationMode.Confirmedemail.ToString() && string.IsNullOrEmpty(authToken))
                    {
                        var currentPolicyData = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(appId);
                        if (currentPolicyData != null && currentPolicyData.Id > 0)
                        {
                            bundle.PutInt("_policyId", currentPolicyData.Id);
                            bundle.PutString("_textConent", currentPolicyData.PolicyText);
                            intent.PutExtras(bundle);
                            this.StartActivity(intent);
                            OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                        }
                        return;
                    }

                    // In case of reaching here user is Logged In
                    if (UpdatePolicyOnModeChange)
                    {
                        // This call is not awaited. APICalls runs on a worker thread while
                        // RedirectionMethod routes right away, and its own screens are pushed
                        // later on the main thread.
                        var p = Task.Run(async () =>
                        {
                            await APICalls(authToken);
                        });
                    }
                    RedirectionMethod();
                }
                else
                {
                    // Without a network, the stored event id decides the screen. For example, "42"
                    // opens BrandActivity, while "", "0" or any unparsable text opens
                    // AddEventActivity.
                    var eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, nameof(Constants.GlobalEventId)));
                    var isValid = int.TryParse(eventId, out var result) && result > 0;
                    if (isValid)
                    {

                        StartActivity(typeof(BrandActivity));
                    }
                    else
                    {
                        StartActivity(new Intent(this, typeof(AddEventActivity)));
                    }
                    OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                    // The no-connectivity toast is shown after the screen has been chosen, on both
                    // offline paths.
                    Android.Widget.Toast.MakeText(this, Resources.GetString(Resource.String.NoConnectivityDetected), Android.Widget.ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace2: " + ex.StackTrace);
                var eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, nameof(Constants.GlobalEventId)));
                // The same event-id rule as the offline path is used, so a failure anywhere above
                // still leads the user to a screen.
                StartActivity(int.TryParse(eventId, out var result) && result > 0 ? typeof(BrandActivity) : typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
        }

        // Shared end step after sign-in. It is reached from ColdStart and from AcceptPolicyId, and
        // any exception is only logged.
        private async void RedirectionMethod()
        {
            try
            {
                // A missing or unparsable policy id parses to 0, and no acceptance is posted.
                int.TryParse(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.PolicyId))), out int policyId);
                var AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.AuthToken)));
                if (policyId > 0)
                {
                    // The acceptance is posted in the background. Afterwards the stored id is
                    // reset to "0", so the same policy is not posted again on a later launch.
                    Task.Run(async () =>
                    {
                        await ApplicationAPI.GetInstance(Util.DBManagerParams).PostAcceptPolicy(AuthToken, policyId);
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.PolicyId)), "0");
                    });
                }

                var _eventId = await SecureStorageWrapper.GetEventId(_appId);

                // With no stored event (id 0 or lower), the user is sent to add an event.
                if (_eventId > 0)
                {
                    ApplicationInformation _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "");
                    var _event = await EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId, "");

                    // Handling Custom Branding based on current DB color profiles between Event and App
                    if (_event?.CustomBrandingTheme == null)
                    {
                        _event = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(_event, _applicationInfo.colorProfile);
                        EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren<AllEvents>(_event, "");
                    }

                    await EventHelper.unreadCountAsync("", 0);
                    // Unanswered questions are first looked for locally. Only when some exist is
                    // the server asked, through ManageColdStartGroupSelectionQuestions, which ones
                    // are still open.
                    var anyUnAnsweredGroupSelection = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetUnAnswredGroupSelectionQuestions(_eventId)?.Any() ?? false;
                    if (anyUnAnsweredGroupSelection)
                    {
                        var isAnyUnAnsweredGroupSelection = await EventHelper.ManageColdStartGroupSelectionQuestions(AuthToken, _eventId);
                        // A null or empty server answer counts as nothing left to answer, and the
                        // start page opens with the slider.
                        if (isAnyUnAnsweredGroupSelection?.Any() ?? false)
                        {
                            var intent = new Intent(this, typeof(GroupSelectionActivity));
                            intent.PutExtra("ColdStart", true);
                            this.StartActivity(intent);
                            this.Finish();
                        }
                        else
                        {
                            Utils.showSlider = true;
                            StartActivity(Util.NavigateStartPage(this, "", "", "", ""));
                        }
                    }
                    else
                    {
                        // On a deep-link launch with no pending questions, no start page is opened
                        // here, so the deep-link routing decides the screen.
                        if (!Utils.FromFireBaseDeepLink)
                        {
                            Utils.showSlider = true;
                            StartActivity(Util.NavigateStartPage(this, "", "", "", ""));
                        }
                    }
                }
                else
                {
                    StartActivity(new Intent(this, typeof(AddEventActivity)));
                }
                // The slide transition is applied on every path through the if above, including
                // the deep-link path where no activity was started.
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace3: " + ex.StackTrace);
            }

        }

        // Runs on a worker thread. Both results are stored in fields before the main thread is
        // asked to act on them, so the callback reads finished values.
        private async Task APICalls(string authToken)
        {
            privacyPolicy = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetPrivacyPolicyInformationCombined(authToken);
            isSegmentCompleted = await SegmentsAPI.GetInstance(Util.DBManagerParams).CheckSegmentsCompletedStatus(authToken);
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => {
                // OnGDPRAndSegmentApiCallback only checks that this delegate is non-null and never
                // invokes it.
                GDPRAndSegmentApiCallback gDPRAndSegmentApiCallback = new GDPRAndSegmentApiCallback(test);
                OnGDPRAndSegmentApiCallback(gDPRAndSegmentApiCallback);
            });
        }

        public delegate void GDPRAndSegmentApiCallback();
        // The segment screen is started before the GDPR screen. UpdateGDPRPolicy waits one second,
        // so its screen opens after the segment screen.
        public async void OnGDPRAndSegmentApiCallback(GDPRAndSegmentApiCallback gDPRAndSegmentApiCallback)
        {
            if (gDPRAndSegmentApiCallback != null)
            {
                await this.UpdateParticipantSegments();
                await this.UpdateGDPRPolicy();
            }
        }

        private void test()
        {

        }

        private async Task UpdateParticipantSegments()
        {
            // Only an incomplete segment status opens SegmentActivity. On tablets a one-second
            // delay comes first.
            if (!isSegmentCompleted)
            {
                if (Util.IsTablet(this))
                    await Task.Delay(1000);
                // Set to true just before the segment screen opens. OnCreate resets it to false on
                // each launch.
                Util.isSegmentUpdated = true;
                StartActivity(typeof(SegmentActivity));
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
        }

        private async Task UpdateGDPRPolicy()
        {
            // A screen opens only when the combined policy call returned data and marked the
            // policy as new. The screen gets the policy id and text as extras.
            if (privacyPolicy != null && privacyPolicy.NewPolicy)
            {
                await Task.Delay(1000);
                Intent intent = new Intent(this, typeof(GDPRHelperActivity));
                intent.PutExtra("privacypolicyid", privacyPolicy.PolicyId);
                intent.PutExtra("privacypolicy", privacyPolicy.Policy);
                StartActivity(intent);
            }
        }



        // Called with a policy the user accepted. The id is stored so that RedirectionMethod posts
        // the acceptance. In Confirmedemail mode the user is signed in again with the stored
        // credentials before redirecting.
        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            string AuthToken;
            try
            {
                // Adding this latest policy id to the preferences
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.PolicyId)), Convert.ToString(policyId));

                if (AppThemeHelper.authenticationMode == ConfirmationMode.Confirmedemail.ToString())
                {
                    // These stored values are read by blocking on .Result inside the async method.
                    AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.AuthToken))).Result;
                    var UserName = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.MyUserName))).Result;
                    var Password = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.MyPassword))).Result;
                    var uniqueId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.MyUniqueId))).Result;
                    // if code comes to this point, uniqueId must be there, just to handle any unforseen scenario, below code is written
                    if (string.IsNullOrWhiteSpace(uniqueId))
                    {
                        // A missing unique id is replaced with a new GUID and saved, so the log-on
                        // call below always gets one and later launches reuse it.
                        uniqueId = Guid.NewGuid().ToString();
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.MyUniqueId)), uniqueId);
                    }
                    // The continuation runs on the caller's synchronization context, so the
                    // activity calls inside it happen on the thread that started the log-on.
                    await RegistrationAPI.GetInstance(Util.DBManagerParams).LogOnConfirmedEmail(Utils.SetAppId(), UserName, uniqueId, Password).ContinueWith((t) =>
                     {
                         if (!t.IsFaulted)
                         {
                             if (t.Result.Valid)
                             {
                                 // An existing token is kept. The server's session identifier is
                                 // stored only when no token was saved, and it goes into both
                                 // Utils and secure storage.
                                 if (string.IsNullOrWhiteSpace(AuthToken))
                                 {
                                     AuthToken = t.Result.SessionIdentifier;
                                     Utils.AuthToken = AuthToken;
                                     AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Constants.AuthToken)), AuthToken);
                                 }
                                 RedirectionMethod();
                             }
                             else
                             {
                                 Finish();
                                 this.StartActivity(typeof(MainActivity));
                                 OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                             }
                         }
                         else
                         {
                             Finish();
                             this.StartActivity(typeof(MainActivity));
                             OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                         }
                     }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    RedirectionMethod();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace4: " + ex.StackTrace);
            }
        }

        // Firebase dynamic-link callback. The result is cast to PendingDynamicLinkData, and a null
        // result falls back to the link saved for the current app.
        public void OnSuccess(Java.Lang.Object result)
        {
            try
            {
                var data = (PendingDynamicLinkData)result;
                if (data != null)
                {
                    this.LoginWithDeepLink(data.Link);
                }
                else
                {
                    // Blocking reads via .Result. The saved link is the one LoginWithDeepLink
                    // writes under the app id, so an earlier link can be replayed.
                    var appId = SecureStorageWrapper.GetCurrentAppId().Result;
                    var link = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, nameof(Constants.FirebaseDeepLink))).Result;
                    if (!string.IsNullOrWhiteSpace(link))
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse(link);
                        this.LoginWithDeepLink(uri);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace5: " + ex.StackTrace);
            }
        }

        public void OnFailure(Java.Lang.Exception e)
        {
            HelperClasses.CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.no_valid_user_data_found));
        }
        // Shared handler for Branch and Firebase links. It records the link's data in Utils, then
        // either resolves the target app (launcher builds) or starts theme setup for the built-in
        // app.
        private async void LoginWithDeepLink(Android.Net.Uri uri)
        {
            Utils.FromFireBaseDeepLink = true;
            var uriData = Util.ParseDeepLink(uri);
            var lastPathSegment = uri.LastPathSegment;
            // The last path segment is taken as the encoded app name and is later used to look up
            // the container app.
            Utils.FireBaseDeepLinkAppEncodedName = lastPathSegment;
            if (uriData != null)
            {
                // Each field is copied only when non-empty, so a value set by an earlier link
                // stays in Utils when the new link lacks it.
                if (!string.IsNullOrEmpty(uriData.EventId))
                {
                    Utils.FireBaseDeepLinkEventID = uriData.EventId;
                }
                if (!string.IsNullOrEmpty(uriData.AppAccessCode))
                {
                    Utils.FireBaseDeepLinkEventAccessCode = uriData.AppAccessCode;
                }
                if (!string.IsNullOrEmpty(uriData.UserId))
                {
                    Utils.FireBaseDeepLinkUserHash = uriData.UserId;
                }
            }

            if (Utils.IsLauncherApp())
            {
                SplashActivity.ShowAppDialog = String.Empty;
                LauncherDBFactory.CreateDatabase(MobileOS.Android);

                // Launcher builds need the network to turn the encoded name into an app. Each
                // failed step shows its own dialog and starts no activity.
                if (HelperClasses.Networking.IsNetworkAvailable(this))
                {
                    if (!string.IsNullOrEmpty(lastPathSegment))
                    {
                        // Two lookups: the encoded name resolves to an application id, and that id
                        // then resolves to full app information.
                        ContainerAppResponseModel containerAppResponse = await LauncherAPIClient.GetAppByEncodedName(lastPathSegment);
                        if (containerAppResponse != null && containerAppResponse.Success)
                        {
                            if (!string.IsNullOrEmpty(containerAppResponse.ApplicationId))
                            {
                                ApplicationInformation appInfo = await LauncherAPIClient.GetContainerAppInfo(containerAppResponse.ApplicationId);
                                if (appInfo != null)
                                {
                                    // The app is made current and added to the subscribed list
                                    // before launch. The link is then saved under its id so that
                                    // OnSuccess can replay it.
                                    Core.HelperClasses.SecureStorageWrapper.Set("AppId", appInfo.appid);
                                    LauncherApp.AddAppToMyApps(new MySubscribedApp() { EncryptedAppId = appInfo.appid.ToString(), IconUrl = appInfo.IconUrl, Name = appInfo.Name }, MobileOS.Android);
                                    LaunchTheApp(containerAppResponse.ApplicationId, appInfo.appid.ToString(), appInfo.Name, appInfo.IconUrl);
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appInfo.appid, nameof(Constants.FirebaseDeepLink)), uri.ToString());
                                }
                                else
                                {
                                    HelperClasses.CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.app_not_found));
                                }
                            }
                            else
                            {
                                HelperClasses.CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.no_valid_user_data_found));
                            }
                        }
                        else
                        {
                            HelperClasses.CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.no_valid_user_data_found));
                        }
                    }
                    else
                    {
                        HelperClasses.CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.no_valid_user_data_found));
                    }
                }
                else
                {
                    HelperClasses.CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.no_internet_app_founnd));
                }
            }
            else
            {
                // The built-in app id is stored as current, and the link is saved under the same
                // id for OnSuccess to read back.
                SecureStorageWrapper.Set("AppId", Convert.ToInt32(Utils.SetAppId()));

                // Handling of preferences on application cold start
                Utils.BrandAppId();

                Intent intentStart = new Intent(this, typeof(SetAppThemeActivity));
                this.StartActivity(intentStart);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(Utils.SetAppId()), nameof(Constants.FirebaseDeepLink)), uri.ToString());
            }
        }

        // Branch callback object. It holds the activity so it can route on session completion or
        // fall back when handling fails.
        public class BranchSessionHandler
            : Java.Lang.Object, BranchSDK.IBranchSessionInterface
        {
            private readonly SplashActivity ctx;

            public BranchSessionHandler(SplashActivity ctx)
            {
                this.ctx = ctx;
            }

            /// <summary>
            /// The link is treated as a deep link only when "+clicked_branch_link" parses as true
            /// and "access_url" holds a string. Otherwise nothing is routed here.
            /// </summary>
            public void InitSessionComplete(System.Collections.Generic.Dictionary<string, object> data)
            {
                try
                {
                    // If we got data, treat it as a deep link
                    if (data != null
                        && data.TryGetValue("+clicked_branch_link", out var clicked)
                        && bool.TryParse(clicked?.ToString(), out bool wasClicked)
                        && wasClicked
                        && data.TryGetValue("access_url", out var url))
                    {
                        var deepLink = url as string;
                        if (deepLink != null)
                        {
                            var uri = Android.Net.Uri.Parse(deepLink);
                            ctx.LoginWithDeepLink(uri);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("BRANCH", "Deep link error: " + ex.Message);
                    // If handling the link throws, normal launcher routing runs, so the user still
                    // gets a screen.
                    ctx.ProceedWithLauncherLogic();
                }
            }

            public void SessionRequestError(BranchSDK.BranchError error)
            {
                // Session errors are only logged, and no routing happens from this callback.
                Log.Error("BRANCH", "Session error: " + error?.ErrorMessage);
            }
        }
    }
}
