using Android.App;
using Android.Content;
using Android.Widget;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// A My Program reminder, five minutes before a session starts (RemindersHelperClass sets it).
    /// The platform stand-in has no notification area, so the reminder's text is shown as a toast.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string title = intent.GetStringExtra("title");
            string message = intent.GetStringExtra("message");
            Toast.MakeText(context, string.IsNullOrEmpty(title) ? message : title + ": " + message, ToastLength.Long).Show();
        }
    }
}
