/*
 * Full-screen dialog fragment that shows a privacy policy in one of two modes: accept mode, with
 * the app icon and an Accept button that reports back to the hosting activity, or read-only mode,
 * with an Okay button that closes it. The host activity passed to the constructor must implement
 * IUpdateGDPRStatus when accept mode is used. Views are bound when the view is created and
 * coloured from the current event's branding or else the app's colour profile, and the back key is
 * routed through OnKey. Each start also checks a database-version flag and, if it is set,
 * refreshes app, event and participant data from the server.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.LauncherLib;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;

namespace EventApp
{
    public class GdprActivity : DialogFragment, View.IOnClickListener, IDialogInterfaceOnKeyListener
    {
        ConstraintLayout ParentView;
        TextView TitleTextView, PolicyContentTextView;
        Button ButtonAccept;
        ImageView AppIconImage, BackgroundImage;
        Activity ctx;
        int policyId;
        int _appId;
        readonly string textContent;
        readonly bool isupdated;
        /// <summary>
        /// Set on the first pause, so a later OnStart does not show the guest-mode notice again.
        /// </summary>
        bool isPopupShownBefore;
        bool isAccept;
        bool isFreshInstall;
        ApplicationInformation applicationInfo;
        public interface IUpdateGDPRStatus
        {
            void AcceptPolicyId(int policyId, bool isFreshInstall);
        }

        /// <summary>
        /// isAccept picks the mode; isupdated, together with isAccept, decides how the back key and
        /// the guest-mode notice behave.
        /// </summary>
        public GdprActivity(Activity _ctx, bool _isAccept, int _policyId, string _textConent, bool _isFreshInstall = false, bool isupdated = false)
        {
            ctx = _ctx;
            isAccept = _isAccept;
            policyId = _policyId;
            textContent = _textConent;
            isFreshInstall = _isFreshInstall;
            this.isupdated = isupdated;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(StyleNoTitle, Android.Resource.Style.ThemeNoTitleBarFullscreen);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View WindowView = inflater.Inflate(Resource.Layout.policydetails_popup_item, container, attachToRoot: false);
            InitViews(WindowView);
            return WindowView;
        }

        void InitViews(View rootView)
        {
            ParentView = rootView.FindViewById<ConstraintLayout>(Resource.Id.linearlaybkg);
            AppIconImage = rootView.FindViewById<ImageView>(Resource.Id.imglogo);
            BackgroundImage = rootView.FindViewById<ImageView>(Resource.Id.imagevieworgBackground);
            TitleTextView = rootView.FindViewById<TextView>(Resource.Id.popupmessageheading);
            PolicyContentTextView = rootView.FindViewById<TextView>(Resource.Id.txtpolicydetail);
            ButtonAccept = rootView.FindViewById<Button>(Resource.Id.BtnOkay);
            ButtonAccept.SetOnClickListener(this);

            // Without a stored app id, SetStrings and BindView are skipped and the layout's
            // default texts and colours stay.
            int? appId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (appId != null)
            {
                _appId = appId.Value;
                SetStrings();
                BindView();
            }
        }

        void SetStrings()
        {
            if (isAccept)
            {
                AppIconImage.Visibility = ViewStates.Visible;
                ButtonAccept.Text = Resources.GetString(Resource.String.text_accept_uppercase);
                TitleTextView.Text = Resources.GetString(Resource.String.msg_We_need_your_approval);
            }
            else
            {
                AppIconImage.Visibility = ViewStates.Gone;
                ButtonAccept.Text = Resources.GetString(Resource.String.text_okay);
                TitleTextView.Text = Resources.GetString(Resource.String.text_privacy_policy);

            }

            // Phone numbers and email addresses are marked up before the HTML is rendered, and
            // LinkMovementMethod below makes the resulting links tappable.
            Util.SetTextViewHTML(PolicyContentTextView, ctx, Core.Utils.MarkPhoneAndEmails(textContent));
            PolicyContentTextView.MovementMethod = LinkMovementMethod.Instance;
        }

        private void BindView()
        {
            applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, string.Empty).Result;
            var eventId = SecureStorageWrapper.GetEventId(_appId).Result;
            // An event id of -1 means no event is selected, so the app's colour profile is used;
            // otherwise the event's CTA colours are used, with the event record read once per
            // colour.
            if (eventId != -1)
            {
                ButtonAccept.Background.SetTint(Color.ParseColor(EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(eventId, string.Empty).Result.CustomBrandingTheme.CTABackgroundColor));
                ButtonAccept.SetTextColor(Color.ParseColor(EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(eventId, string.Empty).Result.CustomBrandingTheme.CTAFontColor));
            }
            else
            {
                ButtonAccept.Background.SetTint(Color.ParseColor(applicationInfo.colorProfile.CTABackgroundColor));
                ButtonAccept.SetTextColor(Color.ParseColor(applicationInfo.colorProfile.CTAFontColor));
            }

            if (applicationInfo != null)
            {
                if (!string.IsNullOrEmpty(applicationInfo.IconUrl))
                    Glide.With(this).Load(applicationInfo.IconUrl).Placeholder(Resource.Drawable.hippo_icon_placeholder).Into(AppIconImage);
                else
                    AppIconImage.SetImageResource(Resource.Drawable.hippo_icon_placeholder);

                // A background image wins over the start colours and returns early, so the status
                // bar call at the end is skipped in that case.
                if (!string.IsNullOrEmpty(applicationInfo.startBackgroundImageUri))
                {
                    BackgroundImage.Visibility = ViewStates.Visible;
                    Glide.With(this).Load(applicationInfo.startBackgroundImageUri).Placeholder(Resource.Drawable.hippo_icon_placeholder).Into(BackgroundImage);
                    return;
                }
                else
                {
                    if (ExtensionHelper.IsValidString(applicationInfo.startBackgroundColor) && ExtensionHelper.IsValidString(applicationInfo.startForegroundColor))
                    {
                        // Start colours are applied only when both are valid strings and not both
                        // #000000.
                        if (!(applicationInfo.startBackgroundColor.Equals("#000000") && applicationInfo.startForegroundColor.Equals("#000000")))
                            ParentView.SetBackgroundColor(Color.ParseColor(applicationInfo.startBackgroundColor));
                    }
                }

                Util.StatusBarColorLightDarkMode(ctx);
            }
        }

        public void OnClick(View v)
        {
            // In read-only mode the dialog just closes; in accept mode the host must implement
            // IUpdateGDPRStatus or the cast throws InvalidCastException.
            if (v.Id == Resource.Id.BtnOkay)
            {
                if (!isAccept)
                    Dismiss();
                else
                    ((IUpdateGDPRStatus)ctx).AcceptPolicyId(policyId, isFreshInstall);
                // Runs in both modes: with a positive event id, the app language is switched to
                // that event's language code.
                int? eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                if (eventId != null)
                {
                    if (eventId.Value > 0)
                    {
                        var currenLanguage = EventSQLClient.GetInstance(Util.DBManagerParams).GetLanguageCodeForEvent(eventId.Value);
                        LocaleHelper.changeLanguage(currenLanguage);
                    }
                }
            }
        }

        private void HandleApplicationUpgrade()
        {
            // The flag is reset before the refresh starts, so a database upgrade triggers the
            // refresh once; Task.WaitAll blocks the caller until CallApis returns.
            if (DBFactory.IsDBVersionChanged)
            {
                DBFactory.IsDBVersionChanged = false;
                var callApisTask = Task.Run(() =>
                {
                    CallApis();
                });
                Task.WaitAll(callApisTask);
            }
        }



        private void CallApis()
        {
            // A launcher build takes the token from the stored subscribed app record, which may be
            // null; otherwise it is read from secure storage.
            string authToken = string.Empty;
            var subscribedApp = LauncherApp.GetMyAppInfoFromDB(_appId.ToString(), MobileOS.Android);
            if (Core.Utils.IsLauncherApp())
                authToken = subscribedApp?.AuthToken;
            else
                authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;



            var currentAppId = Core.Utils.GetCurrentAppId;
            if (currentAppId > 0)
                ApplicationAPI.GetInstance(Util.DBManagerParams).GetApplicationInfo(currentAppId.Value);


            // Runs only when a global event code is stored: the current event is fetched with it
            // and the result is passed to UpdateParticipantGroups. This call and the two other API
            // calls here are not awaited, so CallApis returns before they complete.
            if (!string.IsNullOrWhiteSpace(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result))
            {
                _ = EventsAPI.GetInstance(Util.DBManagerParams).GetCurrentEventInformation(authToken, AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result).ContinueWith(async eventInfoTask =>
                {
                    EventHelper.UpdateParticipantGroups(await eventInfoTask);
                });
            }

            if (SecureStorageWrapper.GetEventId(_appId).Result != null)
            {
                if (SecureStorageWrapper.GetEventId(_appId).Result > 0)
                    _ = ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(authToken, SecureStorageWrapper.GetEventId(_appId).Result);

            }
        }

        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back in accept mode with isupdated is consumed and does nothing; accept mode without
            // it closes the host activity; read-only mode dismisses the dialog and returns false.
            if (keyCode == Keycode.Back)
            {

                if (isAccept && isupdated)
                    return true;
                else if (isAccept && !isupdated)
                {
                    ctx.Finish();
                    return true;
                }
                else
                {
                    Dismiss();
                    return false;
                }
            }

            return false;
        }

        public override void OnPause()
        {
            base.OnPause();
            isPopupShownBefore = true;
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog dialog = Dialog;
            if (dialog != null)
            {
                // Stretching the window to match the parent in both directions makes the dialog
                // cover the screen.
                var width = ViewGroup.LayoutParams.MatchParent;
                var height = ViewGroup.LayoutParams.MatchParent;
                dialog.Window.SetLayout(width, height);
            }


            // In accept mode with isupdated, the first start shows the guest-mode notice; any
            // later start returns here and skips the upgrade check below.
            if (isAccept && isupdated)
            {
                if (isPopupShownBefore)
                    return;
                else
                    CommonHelper.Instance.ShowOkDialog(ctx, Resources.GetString(Resource.String.guestmodetext));
            }


            // HandleApplicationUpgrade runs on a thread-pool task, and WaitAll holds OnStart until
            // that task, including any CallApis run, has returned.
            var callApisTask = Task.Run(() =>
            {
                HandleApplicationUpgrade();
            });
            Task.WaitAll(callApisTask);

        }

        public override void OnResume()
        {
            base.OnResume();
            // The key listener is attached on each resume, after the dialog exists, so OnKey
            // receives the back key.
            Dialog.SetOnKeyListener(this);
        }
    }
}
