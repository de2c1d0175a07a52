using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using Microsoft.Maui.Authentication;

namespace EventApp.Core.HelperClasses;

/// <summary>
/// Where MSAL's Microsoft sign-in goes: its calls to the sign-in service's host go to the address in
/// the settings (MicrosoftLoginUrl), and its sign-in page opens in the phone's browser
/// (WebAuthenticator), which returns to the app's msal redirect address.
/// </summary>
internal sealed class MicrosoftSignInHost : IMsalHttpClientFactory, ICustomWebUi
{
    private const string LoginHost = "https://login.microsoftonline.com/";

    private static Uri OnSettings(Uri uri) => uri.AbsoluteUri.StartsWith(LoginHost, StringComparison.OrdinalIgnoreCase)
        ? new Uri(AppSettings.Current.MicrosoftLoginUrl + uri.AbsoluteUri.Substring(LoginHost.Length))
        : uri;

    public HttpClient GetHttpClient() => new HttpClient(new ToSettings());

    public async Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
    {
        var result = await WebAuthenticator.AuthenticateAsync(OnSettings(authorizationUri), redirectUri);
        return new Uri(redirectUri.AbsoluteUri.TrimEnd('/') + "?" + string.Join("&", result.Properties.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));
    }

    private sealed class ToSettings : DelegatingHandler
    {
        public ToSettings() : base(new HttpClientHandler())
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = OnSettings(request.RequestUri);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
