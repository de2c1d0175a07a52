/*
 * Receives Firebase message broadcasts and only keeps the CPU awake for a while with a partial
 * wake lock; it does not read the message itself.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.OS;
using Android.App;
using Android.OS;
using Android.Content.Res;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.LauncherLib;

namespace EventApp.HelperClasses
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyNewPushBroadcastReciever : BroadcastReceiver
    {
        const string TAG = "PushHandlerBroadcastReceiver";
        // Static and created lazily under LOCK, so all receiver instances share one wake lock.
        static PowerManager.WakeLock sWakeLock;
        static readonly object LOCK = new object();
        const string WAKELOCK_KEY = "MyNewPushBroadcastReciever";
        public override void OnReceive(Context context, Intent intent)
        {
            lock (LOCK)
            {
                if (sWakeLock == null)
                {
                    // This is called from BroadcastReceiver, there is no init.
                    var pm = PowerManager.FromContext(context);
                    sWakeLock = pm.NewWakeLock(WakeLockFlags.Partial, WAKELOCK_KEY);
                }
            }
            // Each broadcast acquires the lock again, with no explicit release here; each
            // acquisition ends by itself after its 60-second timeout.
            Log.Verbose(TAG, "Acquiring wakelock");
            // Acquires a partial wake lock that is released by itself after 60 seconds.
            sWakeLock.Acquire(60000);
        }


    }
}
