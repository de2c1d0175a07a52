// Stand-in for MAUI's Connectivity (Microsoft.Maui.Networking): the served package's net10.0 build
// throws NotImplementedInReferenceAssemblyException. It reports the network state of this machine.
using System.Linq;
using System.Net.NetworkInformation;

namespace Microsoft.Maui.Networking
{
    /// <summary>
    /// Same numbers as MAUI's enum.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>
        /// Internet when any interface is up, the loopback one included, because the stand-in
        /// server the device talks to runs on this machine; None otherwise.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(x => x.OperationalStatus == OperationalStatus.Up || x.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet
                : NetworkAccess.None;
    }
}
