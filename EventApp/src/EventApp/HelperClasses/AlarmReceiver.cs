using Android.App;
using Android.Content;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// A My Program reminder, five minutes before a session starts (RemindersHelperClass sets it):
    /// posts the notification the intent's title and message give, on the app's channel. A tap on
    /// it opens AddEventActivity as a push does (ComeFrom "Push"), which goes on to the session in
    /// My Program.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AlarmReceiver : BroadcastReceiver
    {
        const string NOTIFICATION_CHANNEL_ID = "renledex_channel_01";
        const string NOTIFICATION_CHANNEL_NAME = "Ixvovik";

        public override void OnReceive(Context context, Intent intent)
        {
            int programId = intent.GetIntExtra("ProgramId", 0);
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.CreateNotificationChannel(new NotificationChannel(NOTIFICATION_CHANNEL_ID, NOTIFICATION_CHANNEL_NAME, NotificationImportance.High));

            // The extras AddEventActivity reads for a reminder; it reads IndexId as a string.
            Intent tapIntent = new Intent(context, typeof(AddEventActivity));
            tapIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            tapIntent.PutExtra("ComeFrom", "Push");
            tapIntent.PutExtra("ProgramId", programId);
            tapIntent.PutExtra("IndexId", intent.GetIntExtra("IndexId", 0).ToString());
            tapIntent.PutExtra("StartDate", intent.GetStringExtra("StartDate"));
            tapIntent.PutExtra("Title", intent.GetStringExtra("Title"));
            tapIntent.PutExtra("ApplicationId", intent.GetStringExtra("appId"));
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, programId, tapIntent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            var notification = new Notification.Builder(context, NOTIFICATION_CHANNEL_ID)
                .SetContentTitle(intent.GetStringExtra("title"))
                .SetContentText(intent.GetStringExtra("message"))
                .SetSmallIcon(Resource.Drawable.session_icon)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .Build();
            // One notification per session: a reminder posted again replaces the earlier one.
            notificationManager.Notify(programId, notification);
        }
    }
}
