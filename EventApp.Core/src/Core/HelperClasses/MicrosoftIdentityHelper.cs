/*
 * Signs a user in with a Microsoft account through MSAL. One lazily created instance holds a
 * public client application. Its HTTP traffic and its sign-in web UI both go through the same
 * MicrosoftSignInHost. AcquireToken runs the interactive flow for the User.Read scope and stores
 * the window it is given.
 */
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using System;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses;

public class MicrosoftIdentityHelper
{
    public IPublicClientApplication PCA;
    private static MicrosoftIdentityHelper instance;
    public static object ParentWindow { get; set; }
    public string[] Scopes = new string[] { "User.Read" };
    /// <summary>
    /// Shared by the client's HTTP factory and the custom web UI, so both steps of a sign-in use
    /// one host object.
    /// </summary>
    private static readonly MicrosoftSignInHost SignInHost = new MicrosoftSignInHost();
    private MicrosoftIdentityHelper()
    {
        PCA = PublicClientApplicationBuilder.Create("00000000-0000-0000-0000-000000000000")
            .WithRedirectUri("msal00000000-0000-0000-0000-000000000000://auth")
            .WithHttpClientFactory(SignInHost)
            .Build();
    }


    public static MicrosoftIdentityHelper Instance
    {
        get
        {
            // Created on first access and reused afterwards, so every caller shares one PCA and
            // its token cache.
            if (instance == null)
            {
                instance = new MicrosoftIdentityHelper();
            }
            return instance;
        }
    }

    /// <summary>
    /// to call acquire token silent and Acquire token
    /// </summary>
    public async Task<AuthenticationResult> AcquireToken(object parentWindow)
    {
        AuthenticationResult authResult = null;

        ParentWindow = parentWindow;
        try
        {
            // Any exception, including the user cancelling the sign-in, is written to the console
            // and null is returned instead.
            authResult = await PCA.AcquireTokenInteractive(Scopes).WithParentActivityOrWindow(ParentWindow).WithCustomWebUi(SignInHost).ExecuteAsync();

        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
        }

        return authResult;
    }

}
