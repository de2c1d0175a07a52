/*
 * Runs the event app's registration screen. It loads the current app's stored settings, styles the
 * form for one of two sign-up modes, and sends the entries to the registration services. OnCreate
 * reads the app id. InitViews finds the views and asks for notification permission, then BindViews
 * loads the app record asynchronously and wires the text, checkbox and button handlers. OnResume
 * fills the policy id and text either from intent extras or from a background fetch, and those
 * values are later used when the policy is shown or accepted. Network calls in the submit path run
 * on background tasks and return to the UI thread for toasts, dialog dismissal and navigation.
 */
using AndroidX.ConstraintLayout.Widget;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using EventApp.HelperClasses;
using System;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using Microsoft.Maui.Graphics;
using EventApp.CustomAndHud;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Content.PM;
using static Android.Views.ViewTreeObserver;
using Android.Views.InputMethods;
using Android.Text.Style;
using Android.OS;
using Bumptech.Glide;
using Activity = Android.App.Activity;
using static System.Net.Mime.MediaTypeNames;
using Android.Provider;
using System.Globalization;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using RenleDex.Standard.Model;
using Java.Lang;
using RenleDex.Standard.DB;
using System.Net.Mail;
using RenleDex.Standard.Api;
using RenleDex.LauncherLib;
using EventApp.Core;
using RenleDex.Standard;
using Android.App;
using RenleDex.Standard.HelperClasses;
using ApplicationInformation = RenleDex.Standard.Model.ApplicationInformation;
using Permission = Android.Content.PM.Permission;
using EventApp.CustomAndHud;
using AndroidX.ExifInterface.Media;    
using EventApp.HelperClasses;

namespace EventApp
{
    /// <summary>
    /// AdjustResize makes the window shrink when the keyboard opens, and OnGlobalLayout then
    /// scrolls the form so the submit button stays reachable. The activity is not exported, so only
    /// intents from inside the app can start it.
    /// </summary>
    [Android.App.Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, Exported = false, Theme = "@style/TransparentStatusBar")]
    public class MainActivity : AppCompatActivity, IOnGlobalLayoutListener
    {
        /// <summary>
        /// Root layout; BindViews may repaint its background from the app's start colours when no
        /// background image is configured.
        /// </summary>
        ConstraintLayout ParentConstraintView;
        TextView RegistrationHeader;
        TextView RegistrationTitle;
        /// <summary>
        /// Holds the acknowledgement sentence built in HandelPrivacyPolicy, with one span that
        /// toggles the checkbox and one that opens the policy dialog.
        /// </summary>
        TextView PolicyTextBox;
        ImageView RegistrationBackgroundImage,AppIcon;
        EditText EmailEditText,FirstNameEditText,LastNameEditText;
        CheckBox PolicyCheckbox;
        Button NextButton;
        NestedScrollView nestedScrollView;

        /// <summary>
        /// Policy text, filled in OnResume from intent extras or from the current-policy fetch, and
        /// passed to the policy dialog when the link is tapped.
        /// </summary>
        string _policyText = string.Empty;
        /// <summary>
        /// Mirrors PolicyCheckbox.Checked. The submit button is enabled only while this is true and
        /// the visible fields are filled in.
        /// </summary>
        bool _isCheck;
        /// <summary>
        /// Session identifier returned by Login. It must be set before RegisterDevice,
        /// PostAcceptPolicy and the later calls that take it.
        /// </summary>
        string _authToken = string.Empty;
        /// <summary>
        /// True when the intent extras say the user came back from the registration code screen.
        /// OnResume then pre-checks the policy box and skips the automatic jump forward.
        /// </summary>
        bool fromRegistrationCodePage;


        /// <summary>
        /// Username stored after a Confirmedemail account is created. BindViews reads it only in
        /// that mode, and a non-empty value makes OnResume forward to the registration code screen.
        /// </summary>
        string myUsername = string.Empty;
        /// <summary>
        /// Per-install identifier for Confirmedemail sign-up. It is generated once and persisted,
        /// so later launches reuse the same value.
        /// </summary>
        string myUniqueId = string.Empty;

       /// <summary>
       /// Starts as an empty instance but is replaced by the database lookup in BindViews, which
       /// can leave it null.
       /// </summary>
       ApplicationInformation applicationInfo = new ApplicationInformation();
        /// <summary>
        /// Zero until OnResume supplies a policy. It is sent as-is to PostAcceptPolicy and saved
        /// for the registration code screen.
        /// </summary>
        int _policyId = 0;
        int _appId = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            EventApp.Util.SetStatusBarColorTransparent(this);
            SetContentView(Resource.Layout.activity_main);
            // Blocks on the stored app id. Without one, the method returns right after setting the
            // layout, so no view is bound and no handler is attached.
            int? appId = SecureStorageWrapper.GetCurrentAppId().Result;
            if (appId == null)
            {
                return;
            }
            _appId = appId.Value;
            var dtfi = new CultureInfo("en-US").DateTimeFormat;
            // Saves the current time under an app-scoped key, formatted with the "f" pattern (full
            // date, short time) and fixed US-English formatting so it reads the same whatever the
            // device locale.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", dtfi));
            InitViews();
        }
       
        private void InitViews()
        {
            ParentConstraintView = FindViewById<ConstraintLayout>(Resource.Id.parentId);
            nestedScrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            RegistrationHeader = FindViewById<TextView>(Resource.Id.registration_header);
            RegistrationTitle = FindViewById<TextView>(Resource.Id.registration_title);
            RegistrationBackgroundImage= FindViewById<ImageView>(Resource.Id.registration_background_image);
            AppIcon = FindViewById<ImageView>(Resource.Id.image_app_icon);
            EmailEditText = FindViewById<EditText>(Resource.Id.text_input_edit_email);
            FirstNameEditText = FindViewById<EditText>(Resource.Id.text_input_edit_first_name);
            LastNameEditText = FindViewById<EditText>(Resource.Id.text_input_edit_last_name);
            PolicyCheckbox = FindViewById<CheckBox>(Resource.Id.cb_submit);
            PolicyTextBox = FindViewById<TextView>(Resource.Id.privecy_policy);
            NextButton = FindViewById<Button>(Resource.Id.btn_submit);

            // Every input field registers this activity as a layout listener, so any layout change
            // while typing triggers OnGlobalLayout.
            EmailEditText.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            FirstNameEditText.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            LastNameEditText.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            // API level 33 is where posting notifications became a runtime permission. Older
            // versions skip the request entirely.
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.PostNotifications) == Permission.Denied)
                {
                    // The channel is created before the permission request. Request code 10 is the
                    // value OnRequestPermissionsResult checks.
                    NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                    NotificationChannel notificationChannel = new NotificationChannel("renledex_channel_01", "Ixvovik", NotificationImportance.High);
                    notificationManager.CreateNotificationChannel(notificationChannel);
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 10);
                }
            }
            // BindViews is async void, so InitViews returns at its first await. Handlers are wired
            // only after the database read completes.
            BindViews();
        }
        /// <summary>
        /// Loads the app record by _appId and applies its branding. It shows the email field for
        /// Confirmedemail mode, or the two name fields when participant details are requested, then
        /// disables submit and wires the handlers. A null record skips all styling but still wires
        /// the handlers. An exception in the styling steps, such as an unparseable colour or a
        /// missing colour profile, jumps to the catch and leaves the buttons and policy text
        /// unwired.
        /// </summary>
        private async void BindViews()
        {
            try
            {
                applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "");
                if (applicationInfo != null)
                {
                    if (applicationInfo.colorProfile.CTAFontColor != null)
                    {
                        NextButton.SetTextColor(Android.Graphics.Color.ParseColor(applicationInfo.colorProfile.CTAFontColor));
                    }

                    if (applicationInfo.colorProfile.CTABackgroundColor != null)
                    {
                        // Tints the existing background drawable instead of replacing it, so the
                        // button keeps its shape.
                        NextButton.Background.SetTint(Android.Graphics.Color.ParseColor(applicationInfo.colorProfile.CTABackgroundColor));
                    }

                    // A background image takes priority over the start colours. The header turns
                    // white so it stays readable over the picture.
                    if (ExtensionHelper.IsValidString(applicationInfo.startBackgroundImageUri))
                    {
                        RegistrationBackgroundImage.Visibility = ViewStates.Visible;
                        RegistrationHeader.SetTextColor(Util.GetColorEx(this,Resource.Color.white));
                        Glide.With(this).Load(applicationInfo.startBackgroundImageUri).Into(RegistrationBackgroundImage);
                    }
                    else
                    {
                        
                        if (ExtensionHelper.IsValidString(applicationInfo.startBackgroundColor) && ExtensionHelper.IsValidString(applicationInfo.startForegroundColor))
                        {
                            // Applies the colours unless both equal "#000000". For example,
                            // background "#000000" with foreground "#FFFFFF" is still applied,
                            // while a pair of "#000000" values leaves the layout defaults in
                            // place.
                            if (!applicationInfo.startBackgroundColor.Equals("#000000") || !applicationInfo.startForegroundColor.Equals("#000000"))
                            {
                                ParentConstraintView.SetBackgroundColor(Android.Graphics.Color.ParseColor(applicationInfo.startBackgroundColor));
                                RegistrationHeader.SetTextColor(Android.Graphics.Color.ParseColor(applicationInfo.startForegroundColor));
                            }
                        }
                        // Status bar styling is set only on the colour path, not when a background
                        // image is shown.
                        Util.StatusBarColorLightDarkMode(this);
                    }
                    if (!string.IsNullOrEmpty(applicationInfo.IconUrl))
                    {
                        AppIcon.Visibility = ViewStates.Visible;
                        Glide.With(this).Load(applicationInfo.IconUrl).Into(AppIcon);
                    }

                    // Confirmedemail mode shows only the email field. In every other mode the name
                    // fields appear only if AskForParticipantDetailsUponRegistration is set;
                    // otherwise the layout's default visibility stays.
                    if (applicationInfo.authenticationMode.Equals("Confirmedemail"))
                    {
                        RegistrationTitle.Text = this.Resources.GetString(Resource.String.find_registration_code);
                        RegistrationHeader.Text = this.Resources.GetString(Resource.String.registration_header);
                        EmailEditText.Visibility = ViewStates.Visible;
                        FirstNameEditText.Visibility = ViewStates.Gone;
                        LastNameEditText.Visibility = ViewStates.Gone;
                        myUsername = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUserName")).Result;
                        myUniqueId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId")).Result;
                        // The unique id is created once and stored, so NextButton_Click can read
                        // the same value back from storage.
                        if (string.IsNullOrEmpty(myUniqueId))
                        {
                            myUniqueId = Guid.NewGuid().ToString();
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId"), myUniqueId);
                        }
                    }
                    else if (applicationInfo.AskForParticipantDetailsUponRegistration)
                    {
                        RegistrationHeader.Text = this.Resources.GetString(Resource.String.registration_header_ask_login);
                        RegistrationTitle.Text = this.Resources.GetString(Resource.String.setup_account);
                        FirstNameEditText.Visibility = ViewStates.Visible;
                        LastNameEditText.Visibility = ViewStates.Visible;
                        EmailEditText.Visibility = ViewStates.Gone;
                    }
                }

                // Submit starts disabled; the text and checkbox handlers below decide when it
                // turns on.
                SubmitButtonEnable(false);
                SetButtonClicks();
                HandelPrivacyPolicy();
            }
            catch (System.Exception ex)
            {
              System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Disabled buttons are drawn at alpha 95 of 255, about 37% opacity, and enabled ones fully
        /// opaque.
        /// </summary>
        private void SubmitButtonEnable(bool isEnabled)
        {
            NextButton.Enabled = isEnabled;
            NextButton.Background.SetAlpha(isEnabled ? 255 : 95);
        }
        
        private void SetButtonClicks()
        {
            // Each keystroke re-evaluates the button. For example, typing "  " into the email
            // field trims to an empty string and keeps submit off even when the box is ticked.
            EmailEditText.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                SubmitButtonEnable(EmailEditText.Text.Trim().IsValidString() && _isCheck);
            };
            // Both name handlers check both names, so editing either field gives the same result.
            FirstNameEditText.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                SubmitButtonEnable(FirstNameEditText.Text.Trim().IsValidString() && LastNameEditText.Text.Trim().IsValidString() && _isCheck);
            };
            LastNameEditText.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                SubmitButtonEnable(FirstNameEditText.Text.Trim().IsValidString() && LastNameEditText.Text.Trim().IsValidString() && _isCheck);
            };

            PolicyCheckbox.Click += PolicyCheckbox_Click;
            NextButton.Click += NextButton_Click;
        }

        /// <summary>
        /// Copies the new checked state before recomputing the button, because setCheckboxUI reads
        /// _isCheck rather than the control.
        /// </summary>
        private void PolicyCheckbox_Click(object sender, EventArgs e)
        {
            _isCheck = PolicyCheckbox.Checked;
            setCheckboxUI();
        }

        /// <summary>
        /// Disables submit first, then re-enables it only when the box is ticked and the fields for
        /// the current mode have text. The mode comes from AppThemeHelper, not from
        /// applicationInfo. It also recolours the checkbox tint: app_black when checked and the
        /// border colour when not.
        /// </summary>
        public void setCheckboxUI()
        {
            SubmitButtonEnable(false);
            if (_isCheck)
            {
                if (AppThemeHelper.authenticationMode.Equals("Confirmedemail"))
                {
                    if (EmailEditText.Text.IsValidString())
                    {
                        SubmitButtonEnable(true);
                    }
                }
                else
                {
                    if (FirstNameEditText.Text.IsValidString() && LastNameEditText.Text.IsValidString())
                    {
                        SubmitButtonEnable(true);
                    }
                }
            }
            PolicyCheckbox.ButtonTintList = PolicyCheckbox.Checked ? AndroidX.Core.Content.ContextCompat.GetColorStateList(this, Resource.Color.app_black) : AndroidX.Core.Content.ContextCompat.GetColorStateList(this, Resource.Color.pickImageBorderColor);
        }
        private void NextButton_Click(object sender, EventArgs e)
        {
            NextButton_Click();
        }
        /// <summary>
        /// Hides the keyboard, then checks the network, the email format (Confirmedemail only) and
        /// the policy tick, in that order. It then branches on the authentication mode; a mode
        /// other than the two handled ones does nothing. With no network, it shows a retry dialog
        /// whose callback runs this method again.
        /// </summary>
        private void NextButton_Click()
        {
            try
            {
                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this))
                {
                    if (Validation())
                    {
                        if (_isCheck)
                        {
                            if (AppThemeHelper.authenticationMode.Equals("AutoCreateUsernameAndPassword"))
                            {
                                // The loading dialog is shown on the UI thread before the
                                // background task starts, and the finally block below removes it
                                // whichever way the task ends.
                                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.activity_loading));
                                Task.Run(async () =>
                                {
                                    try
                                    {
                                        // Creates an account from the trimmed first and last
                                        // names. The service's response supplies the username and
                                        // password that the Login call then uses.
                                        var response = await RegistrationAPI.GetInstance(Util.DBManagerParams).RegisteringWithoutUandP(Convert.ToString(_appId), FirstNameEditText.Text.Trim(), LastNameEditText.Text.Trim());
                                        if (response?.Success == true)
                                        {
                                            var loginModel = await RegistrationAPI.GetInstance(Util.DBManagerParams).Login(Convert.ToString(_appId), response.Username, response.Password);
                                            // An invalid login stores no token and goes no further.
                                            if (!loginModel.Valid)
                                            {
                                                RunOnUiThread(() => Toast.MakeText(this, Resources.GetString(Resource.String.profile_info_unable_to_register_account), ToastLength.Short).Show());
                                                return;
                                            }
                                            // The token is stored before anything else uses it, so
                                            // later screens can read it from app-scoped storage.
                                            _authToken = loginModel.SessionIdentifier;
                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                            // In the launcher build, the app is added to the
                                            // user's list and its status and token are recorded in
                                            // the local database.
                                            if (Utils.IsLauncherApp())
                                            {
                                                LauncherApp.AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp);
                                                LauncherApp.UpdateMyAppStatusInDB(Convert.ToString(_appId), true);
                                                LauncherApp.UpdateMyAppAuthTokenInDB(Convert.ToString(_appId), _authToken);
                                            }
                                            // Not awaited; it is an async void method that reads
                                            // _authToken, so the token must be assigned first.
                                            RegisterDevice();

                                            // Uses the _policyId set by OnResume. If no policy was
                                            // loaded, zero is sent.
                                            await ApplicationAPI.GetInstance(Util.DBManagerParams).PostAcceptPolicy(_authToken, _policyId);
                                            await EventsAPI.GetInstance(Util.DBManagerParams).GetAllEvents(_authToken);
                                            if (applicationInfo.AskForParticipantDetailsUponRegistration)
                                            {
                                                // The participant id is saved, and user creation is
                                                // tracked, only when the service returns a record
                                                // with a positive id.
                                                var Partinfo = await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken);
                                                if (Partinfo != null && Partinfo.Id > 0)
                                                {
                                                    AnalyticsClient.Instance.TrackUserCreation(_authToken, _appId);
                                                    SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(_appId, "ParticipantId"), Partinfo.Id);
                                                }
                                            }
                                            // The segment check's boolean result picks the next
                                            // screen. True goes straight to adding events; false
                                            // opens the segments screen with a flag telling it to
                                            // continue to adding events. This activity is not
                                            // finished on this path.
                                            await SegmentsAPI.GetInstance(Util.DBManagerParams).CheckSegmentsCompletedStatus(_authToken).ContinueWith((t) =>
                                            {
                                                RunOnUiThread(() =>
                                                {
                                                    if (t.Result)
                                                    {
                                                        StartActivity(typeof(AddEventActivity));
                                                        OverridePendingTransition(Resource.Animation.activity_open_translate, Resource.Animation.activity_close_scale);
                                                    }
                                                    else
                                                    {
                                                        var intent = new Intent(this, typeof(SegmentActivity));
                                                        intent.PutExtra("goToAddEventActivity", true);
                                                        StartActivity(intent);
                                                        OverridePendingTransition(Resource.Animation.activity_open_translate, Resource.Animation.activity_close_scale);
                                                    }
                                                });
                                            });
                                        }
                                        else
                                        {
                                            RunOnUiThread(() =>
                                            {
                                                Toast.MakeText(this, Resources.GetString(Resource.String.profile_info_unable_to_register_account), ToastLength.Short).Show();
                                            });
                                        }
                                    }
                                    catch (System.Exception exp)
                                    {
                                        System.Console.WriteLine("Exception Message: " + exp.Message);
                                        System.Console.WriteLine("Exception StackTrace: " + exp.StackTrace);
                                        System.Console.WriteLine("Exception stackTrace: " + exp.StackTrace);
                                    }
                                    finally
                                    {
                                        // Runs even after the early return for an invalid login,
                                        // so the loading dialog never stays open.
                                        this.RunOnUiThread(() =>
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                        });
                                    }
                                });
                            }
                            else if (AppThemeHelper.authenticationMode.Equals("Confirmedemail"))
                            {
                                // Re-reads the unique id saved by BindViews from storage; this
                                // local shadows the field of the same name.
                                string myUniqueId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId")).Result;
                                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.activity_loading));
                                Task.Run(() =>
                                {
                                    // Sends the untrimmed email text, unlike the trimmed value
                                    // Validation checked. The continuation runs whether the call
                                    // succeeded or faulted, and checks IsFaulted before reading
                                    // Result.
                                    RegistrationAPI.GetInstance(Util.DBManagerParams).CreateAccountConfirmedEmail(Convert.ToString(_appId), EmailEditText.Text, myUniqueId, "", "").
                                        ContinueWith((t1) =>
                                        {
                                            RunOnUiThread(() =>
                                            {
                                                try
                                                {
                                                    // Dismisses before branching so the dialog closes on
                                                    // success, on failure and on a faulted task alike.
                                                    CustomAndHudDialog.Shared.Dismiss();
                                                    if (!t1.IsFaulted)
                                                    {
                                                        if (t1.Result.Success)
                                                        {
                                                            // The username and policy id are saved for the
                                                            // registration code screen. Finish removes this
                                                            // screen, so back navigation does not return to the
                                                            // form.
                                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUserName"), t1.Result.Username);
                                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"), Convert.ToString(_policyId));
                                                            StartActivity(typeof(RegistrationCodeActivity));
                                                            OverridePendingTransition(Resource.Animation.activity_open_translate, Resource.Animation.activity_close_scale);
                                                            Finish();
                                                        }
                                                        else
                                                        {
                                                           Toast.MakeText(this, "Unknown error...", ToastLength.Short).Show();
                                                       }
                                                    }
                                                    else
                                                    {
                                                        Toast.MakeText(this, "Unknown error...", ToastLength.Short).Show();
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    ex.PrintWithDetails();
                                                }
                                            });
                                        });
                                });
                            }
                        }
                        else
                        {
                            // Reached only after validation passes; the button is normally
                            // disabled while the box is unticked.
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.please_agree_policy), ToastLength.Short).Show();
                        }
                    }
                }
                else
                {
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryStr), Resources.GetString(Resource.String.exit_app), Resources.GetString(Resource.String.there_is_no_internet_connection) + "\n" + Resources.GetString(Resource.String.restart_wifi_or_mobile_data), HandleNextButton_Click, false);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Callback for the no-network dialog. A true argument (retry) re-runs the whole submit
        /// check, including the network test.
        /// </summary>
        public void HandleNextButton_Click(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    NextButton_Click();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Splits the acknowledgement string into two tappable regions. Everything before the link
        /// text toggles the checkbox and runs the same handler as a direct tap, and the link text
        /// opens the policy dialog. The link text must appear inside the full string.
        /// </summary>
        private void HandelPrivacyPolicy()
        {
            var fullText = this.Resources.GetString(Resource.String.acknowledge_privacy_policy);
            var partTextYouAccept = this.Resources.GetString(Resource.String.privacy_policy_webViewLoadText);
            var ss = SpannableStringBuilder.ValueOf(fullText);
            Android.Graphics.Color valueClickableSpan = Util.GetColorEx(this, Resource.Color.app_black);
            MyClickableSpan clickableSpanYouAccept = new MyClickableSpan(Typeface.Default, false);
            clickableSpanYouAccept.Click += view =>
            {
                PolicyCheckbox.Checked = !PolicyCheckbox.Checked;
                PolicyCheckbox_Click(null, EventArgs.Empty);
            };

            MyClickableSpan clickableSpanTermsOfUse = new MyClickableSpan(Typeface.DefaultBold, true);
            clickableSpanTermsOfUse.Click += view =>
            {
                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                // The dialog reads _policyId and _policyText when the link is tapped, so it shows
                // whatever OnResume has loaded by then.
                GdprActivity dialog_Update = new GdprActivity(this, false, _policyId, _policyText);
                dialog_Update.Show(ft, "dialog");
            };

            // For a 40-character sentence whose 14-character link starts at index 26, the link
            // covers indices 26 to 39 and the toggle span covers 0 to 24. Because the end of the
            // first span is exclusive and set to start - 1, the character just before the link
            // (index 25) belongs to neither span.
            int startIndexOfLink = fullText.IndexOf(partTextYouAccept);
            int lengthIndexOfLink = startIndexOfLink + partTextYouAccept.Length;
            ss.SetSpan(clickableSpanYouAccept, 0, startIndexOfLink - 1, SpanTypes.ExclusiveExclusive);
            ss.SetSpan(clickableSpanTermsOfUse, startIndexOfLink, lengthIndexOfLink, SpanTypes.ExclusiveExclusive);
            ss.SetSpan(new ForegroundColorSpan(valueClickableSpan), startIndexOfLink, lengthIndexOfLink, SpanTypes.ExclusiveExclusive);
            PolicyTextBox.TextFormatted = ss;
            // ClickableSpan taps only reach OnClick when the TextView uses a link movement method.
            PolicyTextBox.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            // Transparent highlights stop the default tap colour from flashing over the sentence
            // and the checkbox.
            PolicyCheckbox.SetHighlightColor(Android.Graphics.Color.Transparent);
            PolicyTextBox.SetHighlightColor(Android.Graphics.Color.Transparent);

        }

        /// <summary>
        /// Only Confirmedemail mode is checked here: the previous error is cleared, then the
        /// trimmed email is tested. Other modes always pass, because empty name fields already keep
        /// the button disabled.
        /// </summary>
        public bool Validation()
        {
            if (AppThemeHelper.authenticationMode.Equals("Confirmedemail"))
            {
                EmailEditText.Error = null;
                if (!Utils.IsEmail(EmailEditText.Text.Trim()))
                {
                    EmailEditText.Error = this.Resources.GetString(Resource.String.registration_email_alert);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Closes the activity with the scale and translate animations reversed relative to the
        /// forward transitions.
        /// </summary>
        public override void OnBackPressed()
        {
            base.Finish();
            OverridePendingTransition(Resource.Animation.activity_open_scale, Resource.Animation.activity_close_translate);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Closes the shared loading dialog in case a background registration is still showing
            // it when the activity goes away.
            CustomAndHudDialog.Shared.Dismiss();
        }

        /// <summary>
        /// With intent extras, the policy and the return flag come from the caller. Without extras,
        /// the current policy is fetched in the background and assigned on the UI thread if its id
        /// is positive. Afterwards, a stored username sends the user straight to the registration
        /// code screen unless they just came from it.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                this.RunOnUiThread(() =>
                {
                    var intent = this.Intent.Extras;
                    if (intent != null)
                    {
                        fromRegistrationCodePage = intent.GetBoolean("fromRegistrationCodePage", false);
                        // GetInt returns 0 when the key is absent, so the policy id falls back to
                        // zero.
                        _policyId = intent.GetInt("_policyId");
                        _policyText = intent.GetString("_textConent");
                        if (fromRegistrationCodePage)
                        {
                            PolicyCheckbox.Checked = true;
                            _isCheck = true;
                            setCheckboxUI();
                            // Refills the email field with the stored username when returning from
                            // the code screen.
                            EmailEditText.Text = myUsername;
                        }
                    }
                    else
                    {
                        if (Networking.IsNetworkAvailable(this))
                        {
                            Task.Run(async () =>
                            {
                                try
                                {
                                    var data = await ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(_appId);
                                    var CurrentPolicy = data;
                                    RunOnUiThread(() =>
                                    {
                                        if (CurrentPolicy != null && CurrentPolicy.Id > 0)
                                        {
                                            _policyId = CurrentPolicy.Id;
                                            _policyText = CurrentPolicy.PolicyText;
                                        }
                                    });
                                }
                                catch (System.Exception ex)
                                {
                                    ExtensionHelper.PrintWithDetails(ex);
                                }
                            });
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.no_internet_connection), ToastLength.Short).Show();
                        }
                       
                    }
                    // myUsername is set only by BindViews in Confirmedemail mode. When it holds a
                    // value, this screen finishes and hands over to the code entry screen.
                    if (!string.IsNullOrEmpty(myUsername) && !fromRegistrationCodePage)
                    {
                        StartActivity(typeof(RegistrationCodeActivity));
                        OverridePendingTransition(Resource.Animation.activity_open_translate, Resource.Animation.activity_close_scale);
                        this.Finish();
                    }
                });
            }
            catch (System.Exception ex)
            {
                ExtensionHelper.PrintWithDetails(ex);
            }
        }
       
        /// <summary>
        /// Sends the device's push token along with the current session token. It must be called
        /// after _authToken is set, and any error is only logged.
        /// </summary>
        public async void RegisterDevice()
        {
            try
            {
                string token = await AndroidSecureStorage.GetInstance().GetFCMToken();
                var result = RegistrationAPI.GetInstance(Util.DBManagerParams).RegisterAndroidFCM(_authToken, token);
            }
            catch (System.Exception ex)
            {
                ExtensionHelper.PrintWithDetails(ex);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Only request code 10, the notification request from InitViews, is handled. The
            // result is logged and changes no behaviour.
            if (requestCode == 10)
            {
                if (permissions.Length > 0 && grantResults.Length > 0 && permissions[0].Equals(Android.Manifest.Permission.PostNotifications) && grantResults[0] == Permission.Granted)
                {
                    System.Console.WriteLine(this.LocalClassName + "Push Notification Permission Granted.");
                }
                else
                {
                    System.Console.WriteLine(this.LocalClassName + "Push Notification Permission Denied.");
                }
            }
        }
        /// <summary>
        /// Fires on every layout pass of the three fields. While the input method is active, it
        /// scrolls the form down to the submit button's top edge.
        /// </summary>
        public void OnGlobalLayout()
        {
            InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
            if (inputMethodManager.IsActive)
            {
                nestedScrollView.ScrollTo(0, NextButton.Top);
            }
        }

        /// <summary> 
        /// Attachs the base context.
        /// </summary>
        /// <param name="base">Base.</param>
        protected override void AttachBaseContext(Context @base)
        {
            // Swaps in the context returned by LocaleHelper before the activity is set up, so
            // later resource lookups go through it.
            Context context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }

        /// <summary>
        /// Clickable text span with its own look. The click action is supplied by the caller, and
        /// the drawing ignores the default link styling.
        /// </summary>
        private class MyClickableSpan : ClickableSpan
        {
            public Action<View> Click;
            private readonly Android.Graphics.Typeface _typeface;
            private readonly bool _underLineText;

            public MyClickableSpan(Android.Graphics.Typeface typeface, bool underLineText)
            {
                _typeface = typeface;
                _underLineText = underLineText;
            }

            public override void OnClick(View widget)
            {
                Click?.Invoke(widget);
            } 

            /// <summary>
            /// Does not call the base method, so the default link colour is not applied. Text
            /// colour comes from the surrounding text or a separate ForegroundColorSpan, and
            /// underline and typeface follow the constructor arguments.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                ds.UnderlineText = _underLineText;
                ds.SetTypeface(_typeface);
                ds.BgColor = Android.Graphics.Color.Transparent;
            }
        }
    }
}
