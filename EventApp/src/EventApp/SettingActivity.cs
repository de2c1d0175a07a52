/*
 * Builds the Settings screen reached from the drawer. OnCreate loads the session values on a
 * background task and only then wires the views on the UI thread, so the branding and the app id
 * are known before they are used. The check box reads and writes its setting directly, and the
 * policy link fetches the app's current policy before showing it in a dialog.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using EventApp.Core;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;

namespace EventApp
{
    /// <summary>
    /// The menu's Settings: the settings whose code exists in the app. The privacy policy opens
    /// read-only (GdprActivity without accepting), and program times can be shown in the phone's
    /// own time zone instead of the event's (Utils.ShowProgramsInLocalTimeZone, as the program's
    /// time-zone sheet sets it).
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false, Theme = "@style/Theme.MyMaterialAppTheme")]
    public class SettingActivity : DrawerBaseActivity
    {
        private TextView txtSliderIcon, SettingsHeading, txtSettingsPolicy;
        private CheckBox chkSettingsLocalTimeZone;
        private RelativeLayout RelativeTopNav;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_settings);

            // The caller's standard extras, else the stored values, as on the other menu screens.
            Task.Run(async () =>
            {
                await GetValuesFromIntentOrPrefsAsync();
                // Views are set up only after the values arrive, because InitViews reads
                // _currentEventInfo for the branding.
                RunOnUiThread(() =>
                {
                    InitViews();
                    Menu_Open();
                });
            });
        }

        private void InitViews()
        {
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
            SettingsHeading = FindViewById<TextView>(Resource.Id.SettingsHeading);
            txtSettingsPolicy = FindViewById<TextView>(Resource.Id.txtSettingsPolicy);
            chkSettingsLocalTimeZone = FindViewById<CheckBox>(Resource.Id.chkSettingsLocalTimeZone);

            txtSliderIcon.Text = "\uF0C9";
            txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            SettingsHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            if (_currentEventInfo?.CustomBrandingTheme != null)
            {
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                SettingsHeading.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            }

            txtSliderIcon.Click += (sender, e) => OpenDrawer();
            txtSettingsPolicy.Click += TxtSettingsPolicy_Click;
            // The box is set before its handler is attached, so setting the initial value does not
            // write back to the setting.
            chkSettingsLocalTimeZone.Checked = Utils.ShowProgramsInLocalTimeZone;
            // Every toggle writes the setting at once; there is no separate save step.
            chkSettingsLocalTimeZone.CheckedChange += (sender, e) => Utils.ShowProgramsInLocalTimeZone = e.IsChecked;
        }

        /// <summary>
        /// The application's current policy, shown to read only (its button just closes it).
        /// </summary>
        private void TxtSettingsPolicy_Click(object sender, EventArgs e)
        {
            // Without a connection, no request is made at all.
            if (!Networking.IsNetworkAvailable(this))
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.please_check_internet_alert), ToastLength.Short).Show();
                return;
            }
            // The request runs off the UI thread, and the toast or dialog goes back to it.
            Task.Run(async () =>
            {
                var policy = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(_appId);
                RunOnUiThread(() =>
                {
                    // A null policy shows the same message as having no connection.
                    if (policy == null)
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.please_check_internet_alert), ToastLength.Short).Show();
                        return;
                    }
                    // The false argument selects the dialog's non-accepting form, filled with the
                    // policy's id and text.
                    var policyDialog = new GdprActivity(this, false, policy.Id, policy.PolicyText);
                    policyDialog.Show(SupportFragmentManager.BeginTransaction(), "dialog");
                });
            });
        }

        public override void OnBackPressed()
        {
            // Back never leaves this screen; it opens the drawer, like the menu icon does.
            OpenDrawer();
        }
    }
}
