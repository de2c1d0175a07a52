/*
 * Exposes the app's service URLs, read from AppSettings.Current on every access, and checks
 * whether the device's active network uses Wi-Fi, cellular or Ethernet.
 */
using Android.Content;
using Android.Net;

namespace EventApp.HelperClasses
{
    internal static class Networking
    {
        public static string ManageUrl => global::EventApp.Core.AppSettings.Current.ManageUrl;
        public static string Url => global::EventApp.Core.AppSettings.Current.ClientApiUrl;
        public static string PollURL => global::EventApp.Core.AppSettings.Current.PollUrl;

        public static bool IsNetworkAvailable(Context ctx)
        {
            var cm = ctx.GetSystemService(Context.ConnectivityService) as ConnectivityManager;

            if (cm != null)
            {
                var activeNetwork = cm.ActiveNetwork;

                // No connectivity service or no active network counts as offline.
                if (activeNetwork == null)
                {
                    return false;
                }

                var networkCapability = cm.GetNetworkCapabilities(activeNetwork);

                // An active network with only some other transport, such as Bluetooth, counts as
                // unavailable.
                return networkCapability.HasTransport(TransportType.Wifi) || networkCapability.HasTransport(TransportType.Cellular) || networkCapability.HasTransport(TransportType.Ethernet);
            }

            return false;
        }
    }
}
