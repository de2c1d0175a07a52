/*
 * Service connection that keeps the bound ChatHelperBinder and a connected flag, both updated by
 * Android as the service binds and disconnects.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace EventApp.HelperClasses
{
    class ChatHelperConnection : Java.Lang.Object, IServiceConnection
    {
        public ChatHelperBinder Binder { get; private set; }
        public bool IsConnected { get; private set; }

        public ChatHelperConnection()
        {
            Binder = null;
        }

        public void OnServiceConnected(ComponentName name, IBinder binder)
        {
            // A binder of any other type casts to null, so IsConnected stays false.
            Binder = binder as ChatHelperBinder;
            IsConnected = Binder != null;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            IsConnected = false;
            Binder = null;
        }
    }
}
