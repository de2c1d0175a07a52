using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.HelperClasses;

namespace EventApp
{
    /// <summary>
    /// First start of the branded app, before anyone signs in: fetches the app's information
    /// (branding, authentication mode), which ApplicationAPI stores in the app's new database, and
    /// the current policy, then
    /// opens the sign-up screen with that policy. Without a connection or an answer it offers to
    /// retry or to leave.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.NoOverlay", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false, NoHistory = true)]
    public class SetAppThemeActivity : Activity
    {
        private int _appId;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_setapptheme);
            _appId = await SecureStorageWrapper.GetCurrentAppId();
            // The app's database gets its tables before the first call stores anything in it.
            DBFactory.Database();
            await LoadAppTheme();
        }

        private async Task LoadAppTheme()
        {
            if (!Networking.IsNetworkAvailable(this))
            {
                OfferRetry(Resources.GetString(Resource.String.there_is_no_internet_connection));
                return;
            }
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.StrLoading));
            try
            {
                var applicationInfo = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetApplicationInfo(_appId);
                if (applicationInfo == null || applicationInfo.appid != _appId)
                {
                    OfferRetry(Resources.GetString(Resource.String.InvalidHostorNetwork));
                    return;
                }
                // A link opened by a logged-in user goes on to the event choice, which follows it.
                var authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, nameof(Core.Constants.AuthToken)));
                if (!string.IsNullOrEmpty(authToken))
                {
                    StartActivity(new Intent(this, typeof(AddEventActivity)));
                    Finish();
                    return;
                }
                var currentPolicy = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(_appId);
                Intent intent = new Intent(this, typeof(MainActivity));
                if (currentPolicy != null && currentPolicy.Id > 0)
                {
                    intent.PutExtra("_policyId", currentPolicy.Id);
                    intent.PutExtra("_textConent", currentPolicy.PolicyText);
                }
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                Finish();
            }
            catch (Exception ex)
            {
                ex.PrintWithDetails();
                OfferRetry(Resources.GetString(Resource.String.InvalidHostorNetwork));
            }
            finally
            {
                CustomAndHudDialog.Shared.Dismiss(this);
            }
        }

        private void OfferRetry(string message)
        {
            DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryStr), Resources.GetString(Resource.String.exit_app), message, async retry =>
            {
                if (retry)
                {
                    await LoadAppTheme();
                }
                else
                {
                    FinishAffinity();
                }
            }, false);
        }
    }
}
