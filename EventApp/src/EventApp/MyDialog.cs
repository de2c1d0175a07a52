/*
 * A translucent, title-less activity hosts the same chat prompt as ChatDialogueHelper, reading the
 * message text, positive label and isInit flag from its launching intent. Declining or dismissing
 * an init prompt clears ChatHelperDroid.isInitApproved and posts ChatStopMessage, like the helper.
 * On a later prompt, the positive button always starts ChatActivity rather than refreshing one in
 * place, unless it relaunches WelcomeActivity for another app id. The dismiss listener finishes
 * the activity, so the invisible host goes away with its dialog. The file also declares
 * OnDismissListener, which adapts a C# Action to Android's dismiss callback and is used by both
 * prompts.
 */
using System;
using System.Text;
using System.Net.Mail;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Media;
using Java.Net;
using Ixvovik.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.Core.HelperClasses;
using EventApp.ChatViews;
using Android.Text;
using Android.Text.Method;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;
using Microsoft.Maui.Controls;
using Ixvovik.Android.Shared.Extensions;
using EventApp.HelperClasses;
using EventApp.Core;
using View = Android.Views.View;


namespace EventApp
{
    /// <summary>
    /// Exported is false, so only this app can start it. The translucent theme keeps the screen
    /// beneath visible behind the dialog.
    /// </summary>
    [Activity(Label = "", Theme = "@android:style/Theme.Translucent.NoTitleBar", Exported = false)]
    sealed class MyDialog : Activity
    {
        /// <summary>
        /// Separate from ChatDialogueHelper.ChatPushClicked; set only when this dialog relaunches
        /// WelcomeActivity for another app id.
        /// </summary>
        public static bool ChatPushClicked;

        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // Missing extras give null strings, and isInit defaults to false, so an intent
                // without it behaves as a later prompt.
                var notificationMessage = Intent.GetStringExtra("notificationMessage");
                var possitiveButton = Intent.GetStringExtra("possitiveButton");
                var isInit = Intent.GetBooleanExtra("isInit", false);
              
                RunOnUiThread(() =>
                {
                    // Set only by the positive button on init prompts; the dismiss listener reads
                    // it to decide whether to post ChatStopMessage.
                    var accepted = false;
                    Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(this);
                    prompt.SetMessage(notificationMessage);
                    prompt.SetPositiveButton(possitiveButton, (sender, args) =>
                    {
                        if (isInit)
                        {
                            accepted = true;
                            MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                        }
                        else
                        {
                            if (EventApp.Core.Utils.IsLauncherApp())
                            {
                                var appId = EventApp.Core.Utils.appIdForAlertChatPush;
                                if (!string.IsNullOrEmpty(appId))
                                {
                                    // Same app id test as in ChatDialogueHelper: a differing id
                                    // relaunches WelcomeActivity with changeAppId, and an equal
                                    // one opens the chat.
                                    if (!appId.Equals(SecureStorageWrapper.GetCurrentAppId().Result.ToString()))
                                    {

                                        ChatPushClicked = true;
                                        var intent = new Android.Content.Intent(this,
                                            typeof(WelcomeActivity));
                                        intent.PutExtra("cameFromChatPush", "true");
                                        intent.PutExtra("changeAppId", appId);
                                        StartActivity(intent);
                                    }
                                    else
                                    {
                                        StartActivity(typeof(ChatActivity));
                                    }
                                }
                                else
                                {
                                    StartActivity(typeof(ChatActivity));
                                }
                            }
                            else
                            {
                                StartActivity(typeof(ChatActivity));
                            }
                        }
                    });
                    // The "Later" label comes from this activity's resources, which
                    // AttachBaseContext has localised, not from the intent.
                    prompt.SetNegativeButton(Resources.GetString(Resource.String.Later), (sender, args) =>
                    {
                        if (isInit)
                        {
                            // Finish only asks for the activity to close, so the rest of the
                            // handler still runs afterwards.
                            Finish();
                            ChatHelperDroid.isInitApproved = false;
                            MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                        }
                        else
                        {
                            Finish();
                            var currentActivity = ((MyApp)Application.Context)?.CurrentActivity;
                            if (currentActivity is ChatActivity chatActivity)
                            {
                                if (chatActivity.IsFragmentVisible(ChatParticipantListFragment.TagName))
                                    (chatActivity.GetFragment(ChatParticipantListFragment.TagName) as ChatParticipantListFragment)?.OnMessageReveivedExternal();
                            }
                        }
                    });

                    // Fires on every way the dialog closes, including back press or touching
                    // outside. Finishing here is what removes the translucent host in each case.
                    prompt.SetOnDismissListener(new OnDismissListener(()=>
                    {
                        if (isInit && !accepted)
                        {
                            ChatHelperDroid.isInitApproved = false;
                            MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                        }
                        Finish();
                    }));
                    prompt.Show();
                });
            }
            catch (Exception ex)
            {
                // Failures while reading extras or building the dialog are reported through the
                // Print extension and not rethrown.
                ex.Print();
            }
        }
        
        /// <summary>
        /// Wraps the base context in the locale from LocaleHelper before the activity is created,
        /// so every Resources.GetString call uses the app's chosen language.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            Context localeContext = LocaleHelper.onAttach(@base);

            base.AttachBaseContext(localeContext);
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so Android can hold and call it as a real dismiss listener.
    /// </summary>
    internal sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        private readonly Action Action;

        public OnDismissListener(Action action)
        {
            Action = action;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            // A null action is allowed and simply does nothing.
            Action?.Invoke();
        }
    }
}
