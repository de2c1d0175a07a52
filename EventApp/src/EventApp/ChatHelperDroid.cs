/*
 * Starts and tracks a chat session for the current app and event, using a ChatFacade that all
 * instances share through static fields. EnqueueWork (job id 100), OnHandleWork and OnStartCommand
 * all end in InitializeChat. That method checks stored credentials and ids, loads participants,
 * and then, under a lock, builds ChatSettings, starts the facade and saves the tokens it returns.
 * Static IsChatInitializing and IsChatInitialized flags keep a second start from running, and
 * progress is broadcast through MessagingCenter. Feed reads, refreshes and token renewal go
 * through the facade, and a failed feed read resets the flags so the next start rebuilds the
 * session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using BranchSDK;
using EventApp;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Interfaces;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using Java.Lang;
using Java.Util;
using RenleDex.ChatLib;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Ixvovik.Core.Interfaces;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;
using Service = Android.App.Service;
using ChatSettings = RenleDex.ChatLib.ChatSettings;


namespace EventApp
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE", Exported = false)]
    public class ChatHelperDroid : JobIntentService, IChatHelper, IActivityFeed
    {
        /// <summary>
        /// _authToken is read inside the lock and returned by getAuthToken. AuthToken is the copy
        /// used for the early checks and the participant load. Both are static and are overwritten
        /// by each run that reaches them.
        /// </summary>
        static string _authToken;
        /// <summary>
        /// Shared by every instance. It is null until InitializeChat creates it and null again
        /// after OnDestroy. FeedResult, getClientGuid and ReceiveFeeds expect it to be set.
        /// </summary>
        static ChatFacade chatFacade = null;

        public static bool IsChatInitializing { get; set; }

        public static bool IsChatInitialized { get; set; }

        public static bool IsAPNPush { get; set; }

        /// <summary>
        /// Serializes the flag checks and the switch to IsChatInitializing for calls made on this
        /// object.
        /// </summary>
        readonly object myLock = new object();

        public Action ChatInitializing;

        public Action<bool> ChatInitializationFinished;

        public static ObservableCollection<ActivityFeedModel> FeedResult
        {
            get
            {
                return chatFacade.feedResult;
            }
        }

        public static bool isAppStarted = false;
        /// <summary>
        /// When false, InitializeChat stops inside the lock before changing any flag. ReceiveFeeds
        /// sets it back to true after a failed read.
        /// </summary>
        public static bool isInitApproved = true;

        static string AuthToken;
        static int GlobleEventId;
        static string pushAppId;

        static ChatHelperDroid _instance;
        int _appId;

        /// <summary>
        /// Every construction, whether through Instance or by Android for the service, sets
        /// FeedClient.FeedDelegate, so the object constructed last is the one left there.
        /// </summary>
        public ChatHelperDroid()
        {
            FeedClient.FeedDelegate = this;
        }

        /// <summary>
        /// Created on first access without locking. It is a separate object from any instance
        /// Android creates for the service.
        /// </summary>
        internal static ChatHelperDroid Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ChatHelperDroid();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Runs on the thread pool. Each early return leaves both flags unchanged: an app id below
        /// 1 or no database for it, a blank auth token, a GlobalEventId below 1, or a ParticipantId
        /// that does not parse. The participant load happens before the lock, so overlapping calls
        /// can both reach it. Only the checks inside the lock decide which call initializes.
        /// </summary>
        public async Task InitializeChat()
        {
            await Task<Task>.Run(async () =>
            {
                _appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;

                if (_appId < 1 || !DBFactory.IsDBExistsForAppId(_appId))
                {
                    return;
                }

                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"));

                if (string.IsNullOrWhiteSpace(AuthToken))
                {
                    return;
                }

                // A value that fails to parse leaves eventId at 0, so the check below also catches
                // it. Example: a stored "abc" gives 0 and the run returns.
                Int32.TryParse(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")), out int eventId);

                if (eventId < 1)
                {
                    return;
                }

                bool isInteger = Int32.TryParse(await EventApp.Core.HelperClasses.SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "ParticipantId")), out int participantId);

                if (!isInteger)
                {
                    return;
                }

                await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetParticipants(AuthToken, eventId, participantId);

                lock (myLock)
                {
                    // Inside the lock the checks run in this order: network, approval, already
                    // running or done, then a participant record with an OwningUserId.
                    // IsChatInitializing is set only after all of them pass, so a failed check
                    // leaves the flags as they were.
                    if (Microsoft.Maui.Networking.Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        return;
                    }

                    if (!isInitApproved)
                        return;

                    if (IsChatInitialized || IsChatInitializing)
                    {
                        return;
                    }
                    Participant myParticipant = EventHelper.GetMyParticipantInfo();

                    if (myParticipant == null || string.IsNullOrWhiteSpace(myParticipant.OwningUserId))
                    {
                        return;
                    }

                    IsChatInitializing = true;

                    // Broadcasts the initializing state before the facade is built, so listeners
                    // see isInitializing true and isInitilized false.
                    MessagingCenter.Send<ChatInit>(new ChatInit { isInitializing = IsChatInitializing, isInitilized = IsChatInitialized }, "ChatInit");


                    var constantsManager = new ConstantsManager();

                    // The stored refresh token and client guid go into the settings. After
                    // InitChat they may be replaced by values read back from the facade.
                    string refreshToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefreshToken")).Result;
                    string clientGuid = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ClientGuid")).Result;

                    var chatSettings = new ChatSettings
                    {
                        FirebaseApiKey = constantsManager.GetFirebaseApiKey(),
                        AppId = constantsManager.GetAppId(),
                        FirebaseBaseUrl = constantsManager.GetFirebaseBaseUrl(),
                        RenleDexBaseUrl = constantsManager.GetBaseUri(),
                        UserId = myParticipant.OwningUserId,
                        RefreshToken = refreshToken,
                        ClientGuid = clientGuid,
                        FirebaseTokenUrl = EventApp.Core.AppSettings.Current.FirebaseTokenUrl,
                        FireBaseRefereshTokenUrl = EventApp.Core.AppSettings.Current.FirebaseRefreshTokenUrl,
                    };

                    _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;

                    chatFacade = new ChatFacade(chatSettings);
                    chatFacade._refreshToken = refreshToken;
                    try
                    {
                        // InitChat gets the stored LastKey and is waited on synchronously while
                        // the lock is held. A false result becomes an exception, so the catch
                        // below handles it like any other failure.
                        if (!chatFacade.InitChat(_authToken, AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastKey")).Result).Result)
                        {
                            throw new Exception("Firebase error");
                        }

                        // Only non-empty values are written back, so an empty value from the
                        // facade never overwrites a stored token or guid.
                        if (!string.IsNullOrEmpty(chatFacade._refreshToken))
                        {
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefreshToken"), chatFacade._refreshToken);
                        }
                        if (!string.IsNullOrEmpty(chatFacade._clientGuid))
                        {
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ClientGuid"), chatFacade._clientGuid);
                        }

                        IsChatInitialized = true;
                        IsChatInitializing = false;


                        var init = new ChatInit();
                        init.isInitializing = IsChatInitializing;
                        init.isInitilized = IsChatInitialized;
                        // ParticipantsLoaded is sent before the final ChatInit, and both go out
                        // after the flags show initialized.
                        Core.Utils.participantListLoaded = true;

                        MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ParticipantsLoaded");
                        MessagingCenter.Send<ChatInit>(init, "ChatInit");
                    }
                    catch (Exception ex)
                    {
                        // Both flags are cleared so a later start can try again. ChatStartMessage
                        // is sent only while the app is in the foreground.
                        IsChatInitialized = false;
                        IsChatInitializing = false;

                        if (ForegroundChecker.get().isForeground())
                        {
                            MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                        }
                    }

                }
            });
        }


        public string getAuthToken()
        {
            return _authToken;
        }

        public string getLastKey()
        {
            return string.Empty;
        }

        public bool getIsChatInitializing()
        {
            return IsChatInitializing;
        }

        public bool getIsChatInitialized()
        {
            return IsChatInitialized;
        }

        /// <summary>
        /// Clears IsChatInitialized unless an initialization is running, so InitializeChat does not
        /// stop at its already-done check. StartNew here yields a Task&lt;Task&gt;. Wait blocks
        /// only on the outer task, which completes once InitializeChat has returned its task, not
        /// when the initialization finishes.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            if (!IsChatInitializing)
            {
                ChatHelperDroid.IsChatInitialized = false;
            }

            Task.Factory.StartNew(() =>
            {
                return this.InitializeChat();
            }).Wait();

            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Clearing both flags and the facade makes the next start rebuild the session from
        /// scratch. Until then FeedResult and getClientGuid have no facade to read.
        /// </summary>
        public override void OnDestroy()
        {
            ChatHelperDroid.IsChatInitialized = false;
            ChatHelperDroid.IsChatInitializing = false;

            if (chatFacade != null)
            {
                chatFacade = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Above API level 20, the app counts as foreground when any running process with
        /// Foreground importance lists this package. At level 20 and below, it compares the package
        /// of the top activity in the first running task.
        /// </summary>
        static bool IsAppIsInBackground(Context context)
        {
            bool isInBackground = true;
            Android.App.ActivityManager am = (Android.App.ActivityManager)context.GetSystemService(Android.Content.Context.ActivityService);
            if ((int)Build.VERSION.SdkInt > 20)
            {
                {
                    var runningProcesses = am.RunningAppProcesses;
                    foreach (var processInfo in runningProcesses)
                    {
                        if (processInfo.Importance == Android.App.Importance.Foreground)
                        {
                            foreach (var activeProcess in processInfo.PkgList)
                            {
                                if (activeProcess.Equals(context.PackageName))
                                {
                                    isInBackground = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ComponentName componentInfo = am.GetRunningTasks(1)[0].TopActivity;
                if (componentInfo.PackageName.Equals(context.PackageName))
                    isInBackground = false;
            }

            return isInBackground;
        }

        /// <summary>
        /// Resets the flag as OnStartCommand does, but Unwrap makes Wait block until InitializeChat
        /// has fully completed. The job's work therefore ends only after the initialization ends.
        /// </summary>
        protected override void OnHandleWork(Intent p0)
        {
            if (!IsChatInitializing)
            {
                ChatHelperDroid.IsChatInitialized = false;
            }

            Task.Factory.StartNew(() =>
            {
                return InitializeChat();
            }).Unwrap().Wait();
        }

        /// <summary>
        /// Queues the work under job id 100, and Android then delivers it to OnHandleWork.
        /// </summary>
        public static void EnqueueWork(Context context, Intent work)
        {
            EnqueueWork(context, Class.FromType(typeof(ChatHelperDroid)), 100, work);
        }

        /// <summary>
        /// Does nothing while no facade exists. Otherwise it passes the stored LastKey to the
        /// facade's GetNewToken.
        /// </summary>
        public static async Task GetNewFirebaseTokenIfExpired()
        {
            int appId = await EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId();

            if (chatFacade != null)
            {
                string lastKey = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "LastKey"));
                await chatFacade.GetNewToken(lastKey);
            }
        }

        public bool getIsComeFromAPNPush()
        {
            return IsAPNPush;
        }


        public void setIsComeFromAPNPush(bool isComeFromAPNPush)
        {
            IsAPNPush = isComeFromAPNPush;
        }

        public void setIsInitApproved(bool approved)
        {
            isInitApproved = approved;
        }


        /// <summary>
        /// Reads the messages newer than the stored LastKey again; nothing before a facade exists.
        /// </summary>
        public async Task RefreshChat()
        {
            if (chatFacade != null)
            {
                int appId = await EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId();
                await chatFacade.RefreshChat(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "LastKey")));
            }
        }

        public async Task RefreshFirebaseToken()
        {
            await ChatHelperDroid.GetNewFirebaseTokenIfExpired();
        }

        public string getClientGuid()
        {
            return chatFacade._clientGuid;
        }

        /// <summary>
        /// Returns the facade's feed page and sets newestMessageId. A null page or an exception
        /// clears both flags and approves initialization again, so the next start rebuilds the
        /// session. On an exception newestMessageId falls back to startAtKey. Example: startAtKey
        /// "k9" with a throwing read returns null and newestMessageId "k9", so the caller's
        /// position does not move.
        /// </summary>
        public List<ActivityFeedModel> ReceiveFeeds(int take, string startAtKey, int eventId, out string newestMessageId)
        {
            try
            {
                var refreshTask = chatFacade.ReadObject(EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result,take, startAtKey, eventId, out newestMessageId);

                if (refreshTask == null)
                {
                    IsChatInitialized = false;
                    IsChatInitializing = false;
                    isInitApproved = true;
                }

                return refreshTask;
            }
            catch (Exception ex)
            {
                IsChatInitialized = false;
                IsChatInitializing = false;
                isInitApproved = true;
                newestMessageId = startAtKey;
                return null;
            }

        }
    }
}
