/*
 * Finishes the activity that receives this broadcast, so a sender inside the app can close that
 * screen. Because the receiver is not exported, broadcasts from other apps do not reach it.
 */
using System;
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.OS;

namespace EventApp.HelperClasses
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class PIPKillReciever : BroadcastReceiver
    {

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                if (context != null)
                {
                    // A context that is not an AppCompatActivity throws here, and the catch below
                    // only logs the message, so nothing is finished.
                    var pipActivity = (AppCompatActivity)context;
                    pipActivity.Finish();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Pip kill receiver Exception: " + e.Message);
            }
        }
    }
}
