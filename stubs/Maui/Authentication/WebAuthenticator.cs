// Stand-in for MAUI's WebAuthenticator (Microsoft.Maui.Authentication): the served package's net10.0 build only throws. The
// browser sign-in waits for the device (AndroidStub.Host.SignIn), whose signin command signs in at the page and hands back
// the address the service returns to; a return to the app's callback completes it, closing the browser cancels it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidStub;

namespace Microsoft.Maui.Authentication
{
    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            var done = new TaskCompletionSource<WebAuthenticatorResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            Host.Notice("browser: " + url);
            Host.SignIn = new PendingSignIn(url.ToString(), returned =>
            {
                Host.SignIn = null;
                if (returned != null && returned.StartsWith(callbackUrl.Scheme + ":", StringComparison.OrdinalIgnoreCase))
                {
                    done.TrySetResult(new WebAuthenticatorResult(new Uri(returned)));
                }
                else
                {
                    done.TrySetCanceled();
                }
            });
            return done.Task;
        }
    }

    /// <summary>The values the callback address carries in its query and fragment.</summary>
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult()
        {
        }

        public WebAuthenticatorResult(Uri uri)
        {
            foreach (var part in (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=', 2);
                Properties[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "";
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public string AccessToken => Properties.TryGetValue("access_token", out var token) ? token : null;
    }
}
