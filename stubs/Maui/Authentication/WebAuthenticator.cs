// Stand-in for MAUI's WebAuthenticator (Microsoft.Maui.Authentication): the served package's net10.0 build only throws, and
// no browser or sign-in service is reachable here, so a sign-in ends as when the user closes the browser (cancelled).
using System;
using System.Threading.Tasks;

namespace Microsoft.Maui.Authentication
{
    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl) =>
            Task.FromException<WebAuthenticatorResult>(new TaskCanceledException("No browser sign-in on this device."));
    }

    public class WebAuthenticatorResult
    {
        public string AccessToken { get; set; }
    }
}
