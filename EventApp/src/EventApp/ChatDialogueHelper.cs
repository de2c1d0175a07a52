/*
 * Shows a "new messages" alert on the given activity's UI thread, and what its buttons do depends
 * on isInit. For an init prompt, the positive button posts ChatStartMessage through
 * MessagingCenter. Declining or dismissing it without accepting clears
 * ChatHelperDroid.isInitApproved and posts ChatStopMessage. For a later prompt, the positive
 * button either relaunches WelcomeActivity with the push's app id or goes through
 * NavigateOrRefresh, which refreshes an open ChatActivity or starts one. Both kinds post
 * ChatStartMessage instances, so subscribers tell start from stop by the message string alone.
 */
using System;
using System.Text;
using RenleDex.Standard.HelperClasses;
using Microsoft.Maui.Controls;
using Android.App;
using Android.Content;
using Ixvovik.Android.Shared.Extensions;
using EventApp.HelperClasses;
using EventApp.Core;
using EventApp.Core.Model;
using EventApp.Core.HelperClasses;
using ChatStartMessage = RenleDex.Standard.Model.ChatStartMessage;
using EventApp.ChatViews;
using Android.Content.Res;

namespace EventApp
{
    internal static class ChatDialogueHelper
    {
        /// <summary>
        /// Set to true only on the path that relaunches WelcomeActivity for a different app id;
        /// nothing here resets it.
        /// </summary>
        internal static bool ChatPushClicked;

        internal static void ShowDialogue(Activity activity,bool isInit)
        {
            activity.RunOnUiThread(() =>
            {
                var notificationMessage = activity.Resources.GetString(Resource.String.new_messages);
                var possitiveButton = activity.Resources.GetString(Resource.String.view_messages);
                Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(activity);
                prompt.SetMessage(notificationMessage);
                // Shared by the positive handler and the dismiss listener, which is how the
                // listener tells an accepted init prompt from a declined or cancelled one.
                bool started = false;
                prompt.SetPositiveButton(possitiveButton, (sender, args) =>
                {
                    if (isInit)
                    {
                        started = true;
                        MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                    }
                    else
                    {
                        // Only the launcher build checks whether the push belongs to another app
                        // id; other builds go straight to the chat.
                        if (EventApp.Core.Utils.IsLauncherApp())
                        {
                            var appId = EventApp.Core.Utils.appIdForAlertChatPush;
                            if (!string.IsNullOrEmpty(appId))
                            {
                                // Compares the push's app id with the stored current one as
                                // strings, so a push for "12" while 7 is current relaunches with
                                // changeAppId "12", while a push for "7" stays in place.
                                if (!appId.Equals(SecureStorageWrapper.GetCurrentAppId().Result.ToString()))
                                {

                                    ChatPushClicked = true;
                                    var intent = new Android.Content.Intent(activity,
                                        typeof(WelcomeActivity));
                                    // The flag is passed as the string "true", not as a boolean
                                    // extra, so the reader must compare strings.
                                    intent.PutExtra("cameFromChatPush", "true");
                                    intent.PutExtra("changeAppId", appId);
                                    activity.StartActivity(intent);
                                }
                                else
                                {
                                    NavigateOrRefresh(activity);
                                }
                            }
                            else
                            {
                                NavigateOrRefresh(activity);
                            }
                        }
                        else
                        {
                            NavigateOrRefresh(activity);
                        }
                    }
                });
                prompt.SetNegativeButton(activity.Resources.GetString(Resource.String.Later), (sender, args) =>
                {

                    if (isInit)
                    {
                        ChatHelperDroid.isInitApproved = false;
                        MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                    }
                    else
                    {
                        // On a later prompt, "Later" leaves navigation alone. It still refreshes
                        // the participant list if a ChatActivity in front is showing it, so the
                        // new message appears there.
                        var currentActivity = ((MyApp)Android.App.Application.Context)?.CurrentActivity;
                        if (currentActivity is ChatActivity chatActivity)
                        {
                            if (chatActivity.IsFragmentVisible(ChatParticipantListFragment.TagName))
                                (chatActivity.GetFragment(ChatParticipantListFragment.TagName) as ChatParticipantListFragment)?.OnMessageReveivedExternal();
                        }
                    }

                });

                // Runs after the button handlers too, so an init prompt posts ChatStopMessage
                // again after the negative button.
                prompt.SetOnDismissListener(new OnDismissListener(()=>
                {

                    if (isInit && !started)
                    {
                        ChatHelperDroid.isInitApproved = false;
                        MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                    }
                }));
                prompt.Show();
                    
            });
           
        }

        /// <summary>
        /// Avoids stacking a second ChatActivity. If one is current, only its visible participant
        /// list is refreshed; otherwise a new ChatActivity is started from the given activity.
        /// </summary>
        private static void NavigateOrRefresh(Activity activity)
        {
            var currentActivity = ((MyApp)Android.App.Application.Context)?.CurrentActivity;
            if (currentActivity is ChatActivity chatActivity)
            {
                if (chatActivity.IsFragmentVisible(ChatParticipantListFragment.TagName))
                {
                    (chatActivity.GetFragment(ChatParticipantListFragment.TagName) as ChatParticipantListFragment)
                        ?.OnMessageReveivedExternal();
                    // Closes an open sliding menu so the refreshed list is actually on screen.
                    if (chatActivity.SlidingMenu.IsMenuShowing)
                    {
                        chatActivity.SlidingMenu.ShowContent();
                    }
                }
            }
            else
            {
                activity.StartActivity(typeof(ChatActivity));
            }
        }
    }
}
