using Android.App;
using EventApp.HelperClasses;
using Microsoft.Maui.Controls;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The app's process: screens that need the chat (the activity feed, the home screen ...) post
    /// ChatStartMessage, and the chat service (ChatHelperDroid) is started for it here.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public override void OnCreate()
        {
            base.OnCreate();
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ChatStartMessage", (message) =>
            {
                new DroidServiceHelper().StartChatService();
            });
        }
    }
}
