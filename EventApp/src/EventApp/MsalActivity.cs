/*
 * Receives the browser redirect that ends an MSAL interactive sign-in. The filter matches
 * browsable VIEW links on host auth, and the inherited BrowserTabActivity handles them.
 */
using Android.App;
using Android.Content.PM;
using Microsoft.Identity.Client;

namespace EventApp
{
    [Activity(Exported = true)]
    [IntentFilter(new string[] { Android.Content.Intent.ActionView },
        Categories = new string[] {
            Android.Content.Intent.CategoryBrowsable,
            Android.Content.Intent.CategoryDefault },
        DataHost = "auth",
        DataScheme = $"msal00000000-0000-0000-0000-000000000000",
        AutoVerify = true)]

    class MsalActivity : BrowserTabActivity
    {

    }
}
