using Android.App;
using EventApp.HelperClasses;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The app's Application, also the host of the MAUI views it embeds (the chat's hybrid web view).
    /// The screens ask it to start the chat with the "ChatStartMessage" message.
    /// </summary>
    [Application]
    public class MyApp : Application
    {
        public Activity CurrentActivity => Platform.CurrentActivity;

        public override void OnCreate()
        {
            base.OnCreate();
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ChatStartMessage", message => new DroidServiceHelper().StartChatService());
        }

        /// <summary>
        /// The MAUI context in which a MAUI view is turned into a native view of the activity.
        /// </summary>
        public static IMauiContext GetMauiContext(Activity activity)
        {
            return new MauiContext(activity);
        }
    }
}
