/*
 * Hosts the policy dialog: OnCreate shows a GdprActivity fragment with the policy text and id from
 * the intent, and the fragment calls AcceptPolicyId back once the user accepts. That callback
 * stores the policy id for the current app, posts the acceptance to the server when the id is
 * positive, and finishes the activity; the back button is ignored meanwhile.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;

namespace EventApp
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "", Theme = "@style/TransparentStatusBar", Exported = false)]
    public class GDPRHelperActivity : AppCompatActivity, GdprActivity.IUpdateGDPRStatus
    {
        int _appId;
        int _policyId;

        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            // If no current app id is stored, nothing happens and the activity stays open.
            int? appId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (appId != null)
            {
                _appId = appId.Value;
                _policyId = policyId;
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"), policyId.ToString());
                RedirectionMethod();
            }

        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var policyContentText = Intent.GetStringExtra("privacypolicy");
            // A missing extra gives -1, which RedirectionMethod treats as nothing to post, so the
            // activity just finishes.
            var policyId = Intent.GetIntExtra("privacypolicyid", -1);

            var transactionFe = SupportFragmentManager.BeginTransaction();
            // Shown in accept mode with isupdated true, so the dialog's own back handling also
            // swallows the back key.
            GdprActivity editNameDialogFragment = new GdprActivity(this, true, policyId, policyContentText, false, true);
            editNameDialogFragment.Show(transactionFe, "dialog");
        }

        private async void RedirectionMethod()
        {
            if (_policyId > 0)
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.hud_please_wait));
                var authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                await ApplicationAPI.GetInstance(Util.DBManagerParams).PostAcceptPolicy(authToken, _policyId);
                CustomAndHudDialog.Shared.Dismiss();
            }

            Finish();
        }

        public override void OnBackPressed()
        {
        }

        protected override void AttachBaseContext(Context @base)
        {
            var context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }
}
