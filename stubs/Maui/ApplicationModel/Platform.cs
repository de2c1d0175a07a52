// Stand-in for MAUI's Platform and MainThread (Microsoft.Maui.ApplicationModel) on Android: the served
// package's net10.0 build throws NotImplementedInReferenceAssemblyException. The activity and the UI
// thread are those of the Android stand-in (stubs/Android) that the device runs.
using System;
using Android.App;
using Android.OS;
using AndroidStub;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        /// <summary>
        /// The activity on top of the device's back stack.
        /// </summary>
        public static Activity CurrentActivity => Host.Top;

        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Host.Device?.IsUiThread ?? true;

        /// <summary>
        /// Runs the action at once on the UI thread, else posts it there.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => Host.RunOnUi(action);
    }
}
