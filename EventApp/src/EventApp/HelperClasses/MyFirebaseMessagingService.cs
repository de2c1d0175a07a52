/*
 * Receives Firebase push messages and turns each one into a system notification whose tap target
 * depends on the message type and on which event and app are current. HandleIntent repacks raw
 * intent extras into a RemoteMessage and hands it to OnMessageReceived. OnMessageReceived
 * lowercases the payload keys into MsgDictionary, copies the needed values into instance fields,
 * stores the instance id and last message, and picks a title. createNotification then reads those
 * same fields to choose the activity to open. OnNewToken stores a changed FCM token and registers
 * it with the server when an auth token exists.
 */
using Android.OS;
using Android.Runtime;
using Firebase.Messaging;
using Android.App;
using Android.Content;
using EventApp.Core.HelperClasses;
using EventApp.Core;
using RenleDex.LauncherLib.DB;
using Newtonsoft.Json;
using Android.Util;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using RenleDex.Standard.Model;
using RenleDex.Standard.Api;
using Notification = Android.App.Notification;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Not exported, so other apps cannot start it; the intent filter makes it the handler for
    /// Firebase message events.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Per-message state: OnMessageReceived overwrites these and createNotification reads them,
        // so for each message the two must run in that order.
        int eventId, instanceid,AppId;
        string message, collapse_key,from_, instancename,itemId,applicationId,type,chatMessageKey;
        // Stays -1 when the payload has no sender participant id.
        int senderParticipantId = -1;
        // Lowercased copy of the current message's data payload, reused and cleared for each
        // message.
        Dictionary<string, string> MsgDictionary = new Dictionary<string, string>();
        // Only a first token, or one that differs from the stored token, is saved and sent on; an
        // unchanged token causes no work.
        public override async void OnNewToken(string refreshedToken)
        {
            AppId = SecureStorageWrapper.GetCurrentAppId().Result;
            var fcmtoken = await AndroidSecureStorage.GetInstance().GetFCMToken();
            if (string.IsNullOrEmpty(fcmtoken) || fcmtoken != refreshedToken)
            {
                AndroidSecureStorage.GetInstance().SetFCMToken(refreshedToken);
                SendRegistrationToServer(refreshedToken);
            }
        }

        async void SendRegistrationToServer(string token)
        {
            // The token is registered with the server only when the current app has an auth token
            // stored; otherwise it is only kept locally.
            AppId = SecureStorageWrapper.GetCurrentAppId().Result;
            string accessToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

            if (!string.IsNullOrEmpty(accessToken))
            {
            await RegistrationAPI.GetInstance(Util.DBManagerParams).RegisterAndroidFCM(accessToken, token);

            }
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            base.OnMessageReceived(remoteMessage);
            Util.IsComeFromPush = true;
            var Oremote_msg = remoteMessage.GetNotification();

            AppId = SecureStorageWrapper.GetCurrentAppId().Result;
            // The dictionary is a field, so the previous message's entries are removed first.
            MsgDictionary.Clear();
            if (remoteMessage != null && remoteMessage.Data != null && remoteMessage.Data.Count > 0)
            {
                foreach (string key in remoteMessage.Data.Keys)
                {
                    // Keys are lowercased, so all lookups below use lowercase names such as
                    // "senderparticipantid".
                    MsgDictionary.Add(key.ToLower(), remoteMessage.Data[key].ToString());
                }
            }

            // A payload without a "message" key throws here, so "message" is required.
            message = MsgDictionary["message"];
            // A missing instance id becomes 0, meaning no specific instance; missing string fields
            // below stay null.
            instanceid = MsgDictionary.ContainsKey("instanceid") ? Convert.ToInt32(MsgDictionary["instanceid"]) : 0;
            senderParticipantId = MsgDictionary.ContainsKey("senderparticipantid") ? Convert.ToInt32(MsgDictionary["senderparticipantid"]) : -1;
            MsgDictionary.TryGetValue("instancename", out instancename);
            MsgDictionary.TryGetValue("type", out type);
            MsgDictionary.TryGetValue("chatmessagekey", out chatMessageKey);
            MsgDictionary.TryGetValue("item_id", out itemId);
            MsgDictionary.TryGetValue("applicationid", out applicationId);
            // In a launcher app the instance id is saved under the app id from the payload, rather
            // than under the current app; e.g. applicationid "7" writes app 7's PushInstanceId.
            if (Utils.IsLauncherApp())
            {
                int appId = Convert.ToInt32(applicationId);
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "PushInstanceId"), instanceid.ToString());
            }
            else
            {
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "PushInstanceId"), instanceid.ToString());
            }
            Console.WriteLine("instanceid" + instanceid.ToString());
            // The last message is saved under the current app in both cases.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "LastMessage"), MsgDictionary["message"]);
            eventId = SecureStorageWrapper.GetEventId(AppId).Result;
            if (Utils.IsLauncherApp())
            {
                // Instance id 0 in a launcher app marks an app-level push, so the title is the
                // name of the subscribed app whose EncryptedAppId matches applicationid, or empty
                // when none matches.
                if (instanceid == 0)
                {
                    string appTitle = string.Empty;
                    string appId = applicationId;
                    var allSubscribedApps = LauncherSQLClient.GetInstance(RenleDex.LauncherLib.MobileOS.Android).GetMyAllApps();
                    if (allSubscribedApps != null && allSubscribedApps.Count > 0)
                    {
                        appTitle = allSubscribedApps.Where(x => x.EncryptedAppId.Equals(appId)).FirstOrDefault()?.Name ?? string.Empty;
                    }
                    // From API 24 the system shows the app name itself, so only the plain title is
                    // passed; older versions get "Ixvovik" plus ": title".
                    if ((int)global::Android.OS.Build.VERSION.SdkInt >= 24)
                    {
                        createNotification(appTitle, message);
                    }
                    else
                    {
                        var titleSuffix = !string.IsNullOrEmpty(appTitle) ? string.Format(": " + appTitle) : string.Empty;
                        createNotification("Ixvovik" + titleSuffix, message);
                    }

                }
                else
                {
                    // An instance-level push uses the instance name as its title.
                    if ((int)global::Android.OS.Build.VERSION.SdkInt >= 24)
                    {
                        createNotification(instancename, message);
                    }
                    else
                    {
                        var titleSuffix = !string.IsNullOrEmpty(instancename) ? string.Format(": " + instancename) : string.Empty;
                        createNotification("Ixvovik" + titleSuffix, message);
                    }
                }
            }
            else
            {
                // Outside a launcher app the instance name is the title whatever the instance id;
                // e.g. "Summit" becomes "Ixvovik: Summit" before API 24.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    createNotification(instancename, message);
                }
                else
                {
                    var titleSuffix = !string.IsNullOrEmpty(instancename) ? string.Format(": " + instancename) : string.Empty;
                    createNotification("Ixvovik" + titleSuffix, message);
                }
            }
        }

        // An intent with extras is rebuilt as a RemoteMessage and handled by OnMessageReceived, so
        // this class builds the notification rather than the base class; an intent without extras
        // goes to the base handler.
        public override void HandleIntent(Intent intent)
        {
            try
            {
                if (intent.Extras != null)
                {
                    RemoteMessage.Builder builder = new RemoteMessage.Builder("MyFirebaseMessagingService");

                    foreach (string key in intent.Extras.KeySet())
                    {
                        // Each extra becomes a string data entry; a null extra value makes
                        // ToString throw and lands in the catch.
                        builder.AddData(key, intent.Extras.Get(key).ToString());
                    }

                    OnMessageReceived(builder.Build());
                }
                else
                {
                    base.HandleIntent(intent);
                }
            }
            catch (System.Exception e)
            {
                // Any exception, from repacking or from inside OnMessageReceived, is logged and
                // the intent falls back to the base handler.
                Console.WriteLine("createNotification" + e.Message);
                base.HandleIntent(intent);
            }
        }
        // Builds the notification and its tap intent from the per-message fields. A chat push is
        // dropped when its chat is the active one and the app is in the foreground. Any exception,
        // such as a non-numeric item id, is logged and nothing is shown.
        private void createNotification(string title, string desc)
        {
            try
            {
                string NOTIFICATION_CHANNEL_ID = "renledex_channel_01";
                string NOTIFICATION_CHANNEL_NAME = "Ixvovik";

                DBFactory.Database();
                var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                // Channels exist from API 26; creating the channel on each call keeps an existing
                // channel with the same id.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    NotificationChannel notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, NOTIFICATION_CHANNEL_NAME, NotificationImportance.High);
                    notificationManager.CreateNotificationChannel(notificationChannel);
                }
                    Notification.Builder notificationBuilder = new Notification.Builder(this)
                       .SetContentTitle(title)
                       .SetContentText(desc)
                       .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate | NotificationDefaults.Lights)
                       .SetAutoCancel(true)
                       .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis()) // this is needed so the notifications are sorted by the user's receiving time, not by the notifications processing time
                        .SetShowWhen(true); // show the received time in the notification;

                    // API 21 and later get the notification icon and the app color; older versions
                    // use the launcher icon.
                    if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                    {
                        notificationBuilder.SetSmallIcon(Resource.Mipmap.notification_icon);
                        if ((int)global::Android.OS.Build.VERSION.SdkInt >= 26)
                     {
                            notificationBuilder.SetChannelId(NOTIFICATION_CHANNEL_ID);
                    }
                        notificationBuilder.SetColor(Resources.GetColor(Resource.Color.app_color));
                     }
                     else
                     {
                      notificationBuilder.SetSmallIcon(Resource.Mipmap.icon);
                     }
                    // Both branches below rebuild this with a content intent; the chat early
                    // return leaves it unposted.
                    Notification notification = notificationBuilder.Build();
                    string details_Msg = desc;
                    eventId = SecureStorageWrapper.GetEventId(AppId).Result;

                    // Chat pushes must carry "messageid" and "cid"; a missing key throws and no
                    // notification is shown.
                    if (string.Equals(type,"chat",System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        string messageId = MsgDictionary["messageid"];
                        String _channelId = MsgDictionary["cid"];
                        
                        var currentChatParticipantId = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(AppId, "CurrentlyActiveChatParticipantId")).Result;
                        details_Msg = Resources.GetString(Resource.String.ChatMessagePushAppTitle);
                        Intent intentDtails = new Intent(this, typeof(Ixvovik.Android.Modules.Chat.Views.ChatWebActivity));
                        // Nothing is posted when the app is in the foreground and the stored
                        // active chat participant id, neither empty nor "-1", equals this push's
                        // channel id.
                        if (!IsAppIsInBackground(this) && !string.IsNullOrEmpty(currentChatParticipantId)&&currentChatParticipantId!="-1" && currentChatParticipantId.Equals(_channelId))
                        {
                            return;
                        }
                        else if (applicationId == Utils.SetAppId())
                        {
                            intentDtails.PutExtra("ApplicationId", applicationId); //this will let us know whether we are navigating from the discover screen
                            if (eventId != 0)
                            {
                                // A push for an instance other than the current event goes through
                                // AddEventActivity with the instance, channel and message ids; one
                                // for the current event opens ChatWebActivity directly in a fresh
                                // task.
                                if (instanceid!=eventId)
                                {
                                    intentDtails = new Intent(this, typeof(AddEventActivity));
                                    intentDtails.PutExtra("ComeFrom", "Push");
                                    intentDtails.PutExtra("instanceId", instanceid.ToString());
                                    intentDtails.PutExtra("channelId", _channelId);
                                    intentDtails.PutExtra("messageId",messageId);
                                }
                                else
                                {
                                    intentDtails.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                                     intentDtails.PutExtra("COME_FROM", (sbyte)1);
                                    intentDtails.PutExtra("ChannelId", _channelId);
                                    intentDtails.PutExtra("messageId", messageId);
                                }
                            }
                            else if (eventId == 0 || instanceid == 0)
                            {
                                intentDtails = Util.NavigateStartPage(this, "Push", "",_channelId,messageId);
                                intentDtails.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                                //This is to know which type of feature page the push notification come from.
                            }
                        }
                        else
                        {
                            intentDtails = new Intent(this, typeof(WelcomeActivity));
                            intentDtails.PutExtra("cameFromChatPush", "true");
                            intentDtails.PutExtra("changeAppId", applicationId);
                            intentDtails.PutExtra("channelId", _channelId);
                            intentDtails.PutExtra("messageId", messageId);
                        }
                        intentDtails.PutExtra("IsFirebasePush", true);
                        // The request code is the item id, so each chat notification keeps its own
                        // pending intent and extras.
                        var pendingIntentMWP = PendingIntent.GetActivity(this, Convert.ToInt32(itemId), intentDtails, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
                        // The visible text is replaced by the localized chat title instead of the
                        // message body.
                        notification = notificationBuilder.SetContentText(details_Msg).SetContentIntent(pendingIntentMWP).Build();
                        // The item id is also the notification id, so a newer push for the same
                        // item replaces the earlier notification.
                        notificationManager.Notify(Convert.ToInt32(itemId), notification);
                    }
                    else
                    {
                        Intent intentDtails;
                        // Order matters: both ids 0 goes to the start page before the equality
                        // test, which 0 == 0 would otherwise match. E.g. eventId 12 with
                        // instanceid 12 opens DialogActivity, with instanceid 0 the start page,
                        // and with instanceid 15 AddEventActivity for instance 15.
                        if (eventId == 0 && instanceid == 0)
                        {
                            intentDtails = Util.NavigateStartPage(this, "Push", itemId, "", "");
                            intentDtails.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            //This is to know which type of feature page the push notification come from.
                        }
                        else if (eventId == instanceid)
                        {
                            intentDtails = new Intent(this, typeof(DialogActivity));
                            intentDtails.SetFlags(ActivityFlags.ClearTop);
                            intentDtails.PutExtra("ComeFrom", "Push");
                            intentDtails.PutExtra("NotificationId", itemId);
                            // Sets the shared menu selection to Dashboard when the notification is
                            // built, not when it is tapped.
                            Utils.menuItemClick = MenuItemClickType.Dashboard;
                        }
                        else if (instanceid == 0)
                        {
                            intentDtails = Util.NavigateStartPage(this, "Push", itemId, "", "");
                            intentDtails.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            //This is to know which type of feature page the push notification come from.
                        }
                        else
                        {
                            System.Console.WriteLine("Change Event from Push");

                            intentDtails = new Intent(this, typeof(AddEventActivity));
                            intentDtails.PutExtra("ComeFrom", "Push");
                            intentDtails.PutExtra("instanceId", instanceid.ToString());
                            intentDtails.PutExtra("NotificationId", itemId);

                        }
                        // Launcher apps also tell the opened activity which app the push belongs
                        // to.
                        if (Utils.IsLauncherApp())
                        {
                            intentDtails.PutExtra("ApplicationId", applicationId);
                        }
                        // int.Parse throws for a null or non-numeric item id, and the catch below
                        // then shows no notification.
                        notification = notificationBuilder.SetContentText(details_Msg).SetContentIntent(PendingIntent.GetActivity(this, int.Parse(itemId), intentDtails, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable)).Build();// Here u can also use PandingIntent.GetService or PandingIntent.GetBroadCast based on the intent(component) u want to fire after selecting the notification.
                        notificationManager.Notify(Convert.ToInt32(itemId), notification);
                    }

            }
            catch (Exception e)

            {
                Console.WriteLine("createNotification" + e.Message);
            }
        }

        // Defaults to background. Above API 20 the app counts as foreground when any process at
        // Foreground importance lists this package; on older versions it counts when the top
        // task's top activity belongs to this package.
        private bool IsAppIsInBackground(Context context)
        {
            bool isInBackground = true;
            ActivityManager am = (ActivityManager)context.GetSystemService(Context.ActivityService);
            if ((int)global::Android.OS.Build.VERSION.SdkInt > 20)
            {
                var runningProcesses = am.RunningAppProcesses;
                foreach (Android.App.ActivityManager.RunningAppProcessInfo processInfo in runningProcesses)
                {
                    if (processInfo.Importance == Android.App.Importance.Foreground)
                    {
                        foreach (String activeProcess in processInfo.PkgList)
                        {
                            if (activeProcess.Equals(context.PackageName))
                            {
                                isInBackground = false;
                            }
                        }
                    }
                }
            }
            else
            {
                IList<Android.App.ActivityManager.RunningTaskInfo> taskInfo = am.GetRunningTasks(1);
                if (taskInfo[0].TopActivity.PackageName.Equals(context.PackageName))
                {
                    isInBackground = false;
                }
            }

            return isInBackground;
        }

    }
}
