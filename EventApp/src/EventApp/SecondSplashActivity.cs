/*
 * A start-up splash screen that decides where to send the user when the app opens. OnCreate reads
 * the app id and stored auth token, requests the application info, and shows either a remote
 * splash image or a loading dialog. It then completes _initLoaded, which OnResume awaits before
 * running ColdStart. ColdStart compares the locally stored authentication mode with the server's
 * and either opens MainActivity for login, or calls RedirectionMethod and then starts APICalls in
 * the background for segment and privacy-policy checks. AcceptPolicyId is the GDPR screen's
 * callback: it stores the accepted policy id, may log on again with stored credentials, and then
 * reuses RedirectionMethod.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;
using Ixvovik.Android.Activity;
using Application = Android.App.Application;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;
using AllEvents = RenleDex.Standard.Model.AllEvents;

namespace EventApp
{
    /// <summary>
    /// With NoHistory set, Android drops this activity from the back stack once another activity
    /// replaces it, so paths that start an activity without calling Finish still never return here
    /// on Back.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.NoOverlay", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false, NoHistory = true)]
    public class SecondSplashActivity: Activity, GdprActivity.IUpdateGDPRStatus
    {
        private ImageView imgSplash;
        private TextView PleaseWaitTextView;
        private Context ctx;
        private PrivatePolicyInformation privacyPolicy;
        /// <summary>
        /// Starts true and is cleared only on the authentication-mode-change branch of ColdStart;
        /// the background APICalls run only while it is still true.
        /// </summary>
        private bool UpdatePolicyOnModeChange = true;
        /// <summary>
        /// Filled by APICalls from the segments API; false sends the user to SegmentActivity, ahead
        /// of any policy check.
        /// </summary>
        private bool isSegmentCompleted;
        /// <summary>
        /// Read from secure storage in OnCreate and sent to the participant, policy and segment
        /// APIs; AcceptPolicyId fills it after a logon only when it is still empty.
        /// </summary>
        private string _authToken = string.Empty;
        /// <summary>
        /// The field initializer gives a non-null empty instance, so if the request in OnCreate
        /// throws, ColdStart's null check still passes and routing uses that empty object.
        /// </summary>
        public ApplicationInformation applicationInfo = new ApplicationInformation();
        /// <summary>
        /// Prefix for every secure-storage key through GetFormattedAppString, so it must be loaded
        /// before the token or policy id is read.
        /// </summary>
        private int _appId;
        /// <summary>
        /// Completed in OnCreate's finally block, so OnResume's await ends even when initialisation
        /// throws; TrySetResult does not throw if the task is already completed.
        /// </summary>
        private readonly TaskCompletionSource<bool> _initLoaded = new TaskCompletionSource<bool>();

        /// <summary>
        /// Android does not wait for this async void method, so only the work before the first
        /// await is finished when it returns.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must come before SetContentView, because Android rejects window features requested
            // after content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.activity_secondsplash);
            try
            {
                // Reset on every launch; APICalls sets it back to true when it routes to
                // SegmentActivity.
                Util.isSegmentUpdated = false;
                ctx = this;

                imgSplash = FindViewById<ImageView>(Resource.Id.IVSignIn);
                PleaseWaitTextView = FindViewById<TextView>(Resource.Id.emailText);
                DisplayMetrics metrics = this.Resources.DisplayMetrics;
                // The app id is awaited first because the auth-token key below is built from it.
                _appId = await SecureStorageWrapper.GetCurrentAppId();
                _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
                // Hidden by default and shown again only in the branch without a splash URL.
                PleaseWaitTextView.Visibility = ViewStates.Gone;
                applicationInfo = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetApplicationInfo(_appId);

                // The splash URL is kept URL-encoded in the launcher preferences and is decoded
                // before Glide loads it.
                var url = System.Net.WebUtility.UrlDecode(LauncherPreferences.getInstance().getCurrentSplash());
                if (url.IsValidString())
                {
                    imgSplash.Visibility = ViewStates.Visible;

                    // Glide loads the image asynchronously and shows the placeholder drawable
                    // until the bitmap arrives.
                    Glide.With(this)
                        .AsBitmap()
                        .Load(url)
                        .Placeholder(Resource.Drawable.profile_placeholder)
                        .Into(imgSplash);

                }
                else
                {
                    PleaseWaitTextView.Visibility = ViewStates.Visible;
                    // Shown only when there is no splash image; the navigation paths in ColdStart,
                    // RedirectionMethod and APICalls dismiss it.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.StrLoading), -1, CustomAndHudDialog.MaskType.Black, null, null, true);
                }

            }
            catch (Exception ex)
            {
                // Failures are only logged; the finally block still releases OnResume.
                Console.WriteLine($"Exception stackTrace1: {ex.StackTrace}");
            }
            finally
            {
                _initLoaded.TrySetResult(true);
            }
        }

        /// <summary>
        /// Called from OnResume only when the local database is missing.
        /// </summary>
        private void UpdatePrefrencesAndDB()
        {
            DBFactory.Database();
        }

        public delegate void GDPRAndSegmentApiCallback();

        /// <summary>
        /// Chooses a route from two authentication modes. Example: stored mode "X" and server mode
        /// "Confirmedemail" take the first branch (token and policy cleared, login). Both modes
        /// "Confirmedemail" with an empty token take the second branch. Any other combination,
        /// including no stored record, takes the redirection branch.
        /// </summary>
        private async Task ColdStart()
        {
            try
            {
                Utils.FirstTimeMenuLoad = true;
                if (Networking.IsNetworkAvailable(this))
                {
                    // Reads the mode from the ApplicationInformation record already in the local
                    // database; with no record it is null, which rules out both login branches.
                    string currentAuthenticationMode = RenleDexSQLClient
                        .GetInstance(Util.DBManagerParams)
                        .GetRecord<ApplicationInformation>(null, "")?.authenticationMode;
                    if (applicationInfo != null)
                    {
                        string newAuthenticationMode = applicationInfo.authenticationMode;
                        Intent loginActivity = new Intent(this, typeof(MainActivity));
                        var dataPassEmailLogin = new Bundle();
                        if (currentAuthenticationMode != null && currentAuthenticationMode != newAuthenticationMode && newAuthenticationMode == "Confirmedemail")
                        {
                            // Clearing the token and resetting the stored policy id to "0" forces
                            // the user through a fresh confirmed-email login.
                            UpdatePolicyOnModeChange = false;
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), string.Empty);
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"), "0");

                            // The current policy is attached to the login intent as "_policyId"
                            // and "_textConent" only when its Id is positive; otherwise
                            // MainActivity starts without extras.
                            var currentPolicy = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(_appId);
                            if (currentPolicy != null && currentPolicy.Id > 0)
                            {
                                dataPassEmailLogin.PutInt("_policyId", currentPolicy.Id);
                                dataPassEmailLogin.PutString("_textConent", currentPolicy.PolicyText);
                                loginActivity.PutExtras(dataPassEmailLogin);
                            }

                            StartActivity(loginActivity);
                            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                            Finish();
                            CustomAndHudDialog.Shared.Dismiss(this);

                        }
                        else if (currentAuthenticationMode != null && currentAuthenticationMode == newAuthenticationMode && newAuthenticationMode == "Confirmedemail" && string.IsNullOrEmpty(_authToken))
                        {
                            var currentPolicy = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(_appId);
                            if (currentPolicy != null && currentPolicy.Id > 0)
                            {
                                dataPassEmailLogin.PutInt("_policyId", currentPolicy.Id);
                                dataPassEmailLogin.PutString("_textConent", currentPolicy.PolicyText);
                                loginActivity.PutExtras(dataPassEmailLogin);
                            }
                            StartActivity(loginActivity);
                            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                            CustomAndHudDialog.Shared.Dismiss(this);
                        }
                        else
                        {
                            // Awaited first, so the start-page navigation begins before the
                            // background checks, which may then open SegmentActivity or
                            // GDPRHelperActivity on top of it.
                            await RedirectionMethod();
                            if (UpdatePolicyOnModeChange)
                            {
                                // Not awaited: ColdStart returns while APICalls runs on a pool
                                // thread.
                                Task.Run(async () =>
                                {
                                    await APICalls();
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Offline path: no server calls, and routing depends only on the stored event
                    // id.
                    Toast.MakeText(this, Resources.GetString(Resource.String.InvalidHostorNetwork), ToastLength.Short).Show();
                    Utils.showSlider = true;
                    string authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"));
                    int eventid = SecureStorageWrapper.GetEventId(_appId).Result;
                    // A positive event id means an event was already chosen; otherwise the user
                    // picks one in AddEventActivity.
                    if (eventid > 0)
                    {
                        StartActivity(Util.NavigateStartPage(this));
                    }
                    else
                    {
                        StartActivity(new Intent(this, typeof(AddEventActivity)));
                    }
                    OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                    CustomAndHudDialog.Shared.Dismiss(this);
                }
            }
            catch (Exception ex)
            {
                // Dismissed here too, so a failure does not leave the loading dialog on screen.
                CustomAndHudDialog.Shared.Dismiss(this);  
                Console.WriteLine($"Exception stackTrace2: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Fetches the combined privacy-policy information and segment status with the current
        /// token, then acts on them on the UI thread. An incomplete segment wins over a new policy;
        /// if segments are complete and there is no new policy, nothing is started and the dialog
        /// is not touched here.
        /// </summary>
        private async Task APICalls()
        {
            try
            {
                privacyPolicy = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetPrivacyPolicyInformationCombined(_authToken);
                isSegmentCompleted = await SegmentsAPI.GetInstance(Util.DBManagerParams).CheckSegmentsCompletedStatus(_authToken);

                // Needed because APICalls runs inside Task.Run; starting activities and dismissing
                // the dialog must happen on the UI thread.
                RunOnUiThread(() => {
                    try
                    {
                        if (!isSegmentCompleted)
                        {
                            Util.isSegmentUpdated = true;
                            StartActivity(typeof(SegmentActivity));
                            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                            CustomAndHudDialog.Shared.Dismiss(this);
                        }
                        else if (privacyPolicy != null && privacyPolicy.NewPolicy == true)
                        {
                            Intent gdprHelperActivity = new Intent(this, typeof(GDPRHelperActivity));
                            // GDPRHelperActivity receives the policy under the keys
                            // "privacypolicyid" and "privacypolicy".
                            gdprHelperActivity.PutExtra("privacypolicyid", privacyPolicy.PolicyId);
                            gdprHelperActivity.PutExtra("privacypolicy", privacyPolicy.Policy);
                            StartActivity(gdprHelperActivity);
                            CustomAndHudDialog.Shared.Dismiss(this);
                        }

                    }
                    catch (Exception ex)
                    {
                        CustomAndHudDialog.Shared.Dismiss(this);
                        Console.WriteLine($"Exception stackTrace3: {ex.StackTrace}");
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches API failures; in that case no navigation starts from this method.
                Console.WriteLine($"Exception stackTrace4: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Steps in order: check whether the participant was deleted, post any pending policy
        /// acceptance, fix event branding, then route to group selection, the start page or
        /// AddEventActivity. Any exception falls back to the same event-id rule as the offline
        /// path.
        /// </summary>
        private async Task RedirectionMethod()
        {
            try
            {
                Utils.showSlider = true;
                // A value above zero means an event is stored; the checks below and in the catch
                // rely on that.
                int eventid = SecureStorageWrapper.GetEventId(_appId).Result;
                string _policyId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"));
                var response = await ParticipantsAPI.GetInstance(Util.DBManagerParams).CheckIfParticipantExists(_authToken);
                // Cleanup runs only for a failed response whose message matches the Deleted enum
                // name, ignoring case. A null response, another message, or a false result from
                // DeleteUserData falls through to normal routing.
                if (response != null && !response.Success)
                {
                    if (response.Message.ToLower().Equals(ParticipantStatusTypeEnum.Deleted.ToString().ToLower()))
                    {
                        var userDeletionUtility = new HelperClasses.UserDeletionUtility();
                        bool isSuccess = await userDeletionUtility.DeleteUserData();

                        if (isSuccess)
                        {
                            // remove all reminders
                            RemindersHelperClass.CancelAllReminder(this);

                            //remove local chat
                            Utils.FromFireBaseDeepLink = false;
                            var message = new ChatStartMessage();
                            // Subscribers listening on "ChatStopMessage" receive a
                            // ChatStartMessage payload and stop chat.
                            MessagingCenter.Send<ChatStartMessage>(message, "ChatStopMessage");
                            ChatHelperDroid.isInitApproved = false;
                            ChatHelperDroid.IsChatInitialized = false;
                            ChatHelperDroid.IsChatInitializing = false;
                            // The shared API and database clients are disposed so that a later
                            // login opens fresh instances.
                            RenleDexSQLClient.Dispose();
                            APIClient.DisposeInstance();
                            //Close the current SQLLite connection and then dispose it
                            SQLClient.DisposeSQLClient(true);
                            ChatSQLClient.DisposeSQLClient(true);

                            //Redirect to the login screen again
                            Intent welcomeActivity = new Intent(this, typeof(WelcomeActivity));
                            // NewTask with ClearTask empties the whole task's back stack, so Back
                            // cannot return to screens of the deleted account.
                            welcomeActivity.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                            StartActivity(welcomeActivity);
                            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                            Finish();
                            CustomAndHudDialog.Shared.Dismiss(this);
                            // Skips policy posting and event routing after the account has been
                            // wiped.
                            return;
                        }
                    }
                }

                // A pending id saved by AcceptPolicyId is posted in the background, then reset to
                // "0". Example: "12" posts policy 12 and stores "0". A non-numeric value makes
                // Convert.ToInt32 throw, and the catch block routes instead.
                if (_policyId != null && !String.IsNullOrEmpty(_policyId))
                {
                    int policyId = Convert.ToInt32(_policyId);
                    Task.Run(async () =>
                    {
                        await ApplicationAPI.GetInstance(Util.DBManagerParams).PostAcceptPolicy(_authToken, policyId);
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"), "0");
                    });
                }

                // The event is looked up by the stored id; if there is no record, the user goes to
                // AddEventActivity.
                var eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(eventid).Result;
                if (eventInfo != null)
                {
                    // Events without their own branding get the application's colour profile
                    // applied and saved, so later reads already have a theme.
                    if (eventInfo.CustomBrandingTheme == null)
                    {
                        eventInfo = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(eventInfo, applicationInfo.colorProfile);
                        EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren<AllEvents>(eventInfo);
                    }

                    await EventHelper.unreadCountAsync();
                    // A null list from the client counts as having no unanswered questions.
                    bool hasUnAnsweredGroupSelection = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetUnAnswredGroupSelectionQuestions(eventid)?.Any() ?? false;
                    if (hasUnAnsweredGroupSelection)
                    {
                        // Group selection opens, flagged with "ColdStart", only when this call
                        // returns a non-empty list; otherwise the start page opens.
                        var groups = await EventHelper.ManageColdStartGroupSelectionQuestions(_authToken, eventid);
                        bool hasUpdatedGroupSelection = groups?.Any() ?? false;
                        if (hasUpdatedGroupSelection)
                        {
                            Intent groupSelectionIntent = new Intent(this, typeof(GroupSelectionActivity));
                            groupSelectionIntent.PutExtra("ColdStart", true);
                            StartActivity(groupSelectionIntent);
                            Finish();
                        }
                        else
                        {
                            StartActivity(Util.NavigateStartPage(this));
                        }
                    }
                    else
                    {
                        StartActivity(Util.NavigateStartPage(this));
                    }
                }
                else
                {
                    StartActivity(new Intent(this, typeof(AddEventActivity)));
                }
                // Applies to whichever activity the branches above started.
                OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                CustomAndHudDialog.Shared.Dismiss(this);
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss(this);
                Console.WriteLine($"Exception stackTrace5: {ex.StackTrace}");
                // Fallback after an error: a positive stored event id opens the start page,
                // otherwise AddEventActivity.
                StartActivity(SecureStorageWrapper.GetEventId(_appId).Result > 0 ? Util.NavigateStartPage(this) : new Intent(this, typeof(AddEventActivity)));
                OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
            }
        }

        protected async override void OnResume()
        {
            base.OnResume();
            try
            {
                // The database is created before ColdStart, whose first step reads a record from
                // it.
                if (!DBFactory.IsDBExists())
                {
                    UpdatePrefrencesAndDB();
                }

                // Keeps the splash visible for at least 400 ms before any routing starts.
                await Task.Delay(400);
                // OnCreate is async void, so application info and the auth token may still be
                // loading when this runs; ColdStart waits until that loading has finished.
                await _initLoaded.Task;
                await ColdStart();

            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss(this);                           
                Console.WriteLine($"Exception stackTrace6: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// This implemented from the IUpdateGDPRStatus interface from the GDPR activity
        /// always clone the policy id stored in the local with the current consent
        /// </summary>
        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            try
            {
                // Stored so that RedirectionMethod posts the acceptance on its next run.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"), Convert.ToString(policyId));
                // Only in confirmed-email mode does a logon run with the stored username, password
                // and unique id.
                if (AppThemeHelper.authenticationMode == "Confirmedemail")
                {
                    string myUsername = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUserName"));
                    string myPassword = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyPassword"));
                    string myUniqueId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId"));
                    // A unique id is generated once and saved, so later logons send the same
                    // value.
                    if (string.IsNullOrWhiteSpace(myUniqueId))
                    {
                        myUniqueId = Guid.NewGuid().ToString();
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId"), myUniqueId);
                    }
                    // The result is read only when the task did not fault; an invalid or faulted
                    // logon sends the user back to MainActivity.
                    await RegistrationAPI.GetInstance(Util.DBManagerParams).LogOnConfirmedEmail(_appId.ToString(), myUsername, myUniqueId, myPassword).ContinueWith(t =>
                     {
                         if (!t.IsFaulted)
                         {
                             if (t.Result.Valid)
                             {
                                 // An existing token is kept; only an empty one is replaced by the
                                 // session identifier, both in Utils and in secure storage.
                                 if (string.IsNullOrWhiteSpace(_authToken))
                                 {
                                     Utils.AuthToken = t.Result.SessionIdentifier;
                                     _authToken = t.Result.SessionIdentifier;
                                     AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                 }
                                 // This continuation runs on the UI thread, and
                                 // RedirectionMethod is not awaited here.
                                 RedirectionMethod();
                             }
                             else
                             {
                                 Finish();
                                 StartActivity(typeof(MainActivity));
                                 OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                             }
                         }
                         else
                         {
                             Finish();
                             StartActivity(typeof(MainActivity));
                             OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                         }
                     }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // Other modes skip the logon and redirect with the token already loaded.
                    RedirectionMethod();
                }
            }
            catch (Exception ex)
            {
                // Only exceptions thrown before the logon continuation is scheduled are caught and
                // logged here.
                Console.WriteLine($"Exception stackTrace7: {ex.StackTrace}");
            }
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // The base context is wrapped by LocaleHelper before attaching, so resources such as
            // the loading string resolve in the app's chosen locale.
            var updatedContext = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(updatedContext);
        }

    }
}
