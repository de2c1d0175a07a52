/*
 * Runs the verification step of sign-up: the user either types a code across four text boxes or
 * signs in with Microsoft or Google, and both paths verify the account, log on and save the
 * returned password and session token in secure storage. OnCreate loads the current app id, the
 * stored user name and the application record, then InitViews, BindViews and SetSpannableString
 * wire and theme the screen from that record. The typed-code path runs in RegisterTheUser on a
 * background task and the identity-provider path runs in VerifyEmailAndLogin. Both then share one
 * sequence: launcher bookkeeping, optional policy acceptance, device registration, event and
 * participant fetches, and a segment check that picks AddEventActivity or SegmentActivity as the
 * next screen. The _authToken field carries the session token through that sequence, so it has to
 * be set before any of the fetches start.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.ConstraintLayout.Widget;
using Bumptech.Glide;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.LauncherLib;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvovik.Android.HelperClasses;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, Exported = false, Theme = "@style/TransparentStatusBar")]
    public class RegistrationCodeActivity : Activity, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Filled once in OnCreate from secure storage and used only to build the bold email part
        /// of the "not received" text; it stays empty if that read fails.
        /// </summary>
        private string UserEmail = string.Empty;
        /// <summary>
        /// Session identifier from a successful logon; the background lambdas and RegisterDevice
        /// read this field rather than a local copy, so it must be assigned before they start.
        /// </summary>
        private string _authToken = string.Empty;
        private ConstraintLayout GoogleContainer, MicrosoftContainer, ParentConstraintView;
        private TextView Header, BackButton, CurrentEmail, TryAgain, HelpSupportTextView, AnotherWay;
        private ImageView BackgroundImage;
        private Button NextButton;
        private View LeftView, RightView;
        /// <summary>
        /// Id of the current app; every secure-storage key and API call here is scoped by it, so it
        /// is read before anything else in OnCreate.
        /// </summary>
        private int _appId;
        private NestedScrollView nestedScrollView;
        /// <summary>
        /// The four code-entry boxes, in order; RegisterTheUser joins their text in this order to
        /// form the code.
        /// </summary>
        private EditText et1, et2, et3, et4;
        /// <summary>
        /// Starts as an empty instance but is replaced in OnCreate by the database record, which
        /// can be null; BindViews checks for that.
        /// </summary>
        private ApplicationInformation applicationInfo = new ApplicationInformation();

        /// <summary>
        /// This method is called when the activity is created.
        /// It initializes UI components and sets up event handlers.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The transparent status bar is set before the layout is inflated, so the layout draws
            // under it from the first frame.
            base.OnCreate(savedInstanceState);
            Util.SetStatusBarColorTransparent(this);
            SetContentView(Resource.Layout.registraion_code_activity);

            try
            {
                // Each .Result blocks the UI thread until the stored value is read; the app id
                // comes first because the next two lookups are keyed by it.
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                UserEmail = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUserName")).Result;
                // The application record has to be loaded before InitViews, since InitViews ends
                // by calling BindViews, which reads colours, image URI and name from it.
                applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
                InitViews();
                SetButtonClicks();
            }
            catch (Exception ex)
            {
                // A failure anywhere in the try is only logged; if it happens before
                // SetButtonClicks, the screen shows but none of its buttons respond.
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to initialization the UI components from layout
        /// </summary>
        private void InitViews()
        {
            nestedScrollView = FindViewById<NestedScrollView>(Resource.Id.nestedScrollview);
            ParentConstraintView = FindViewById<ConstraintLayout>(Resource.Id.rootRegisterLay);
            GoogleContainer = FindViewById<ConstraintLayout>(Resource.Id.googleside_layout);
            MicrosoftContainer = FindViewById<ConstraintLayout>(Resource.Id.microsoftside_layout);
            Header = FindViewById<TextView>(Resource.Id.toptext_textview);
            CurrentEmail = FindViewById<TextView>(Resource.Id.currentemail_textview);
            TryAgain = FindViewById<TextView>(Resource.Id.tryagain_textview);
            HelpSupportTextView = FindViewById<TextView>(Resource.Id.helpsupport_textview);
            BackButton = FindViewById<TextView>(Resource.Id.backicon_textview);
            AnotherWay = FindViewById<TextView>(Resource.Id.anotherway_textview);
            BackgroundImage = FindViewById<ImageView>(Resource.Id.background_imageview);
            NextButton = FindViewById<Button>(Resource.Id.next_button);
            RightView = FindViewById<View>(Resource.Id.rt_view);
            LeftView = FindViewById<View>(Resource.Id.lt_view);

            // The back button is a TextView that shows a glyph from the FontAwesome typeface
            // instead of an image, so its colour is set like text colour.
            BackButton.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            BackButton.Text = "\uF104";
            BackButton.SetTextColor(Util.GetColorEx(this, EventApp.Resource.Color.colorPrimary));

            et1 = FindViewById<EditText>(Resource.Id.editText1);
            et2 = FindViewById<EditText>(Resource.Id.editText2);
            et3 = FindViewById<EditText>(Resource.Id.editText3);
            et4 = FindViewById<EditText>(Resource.Id.editText4);
            // Each watcher gets the box it watches and the box after it; the last box gets null
            // because nothing follows it.
            et1.AddTextChangedListener(new GenericTextWatcher(this, et1, et2));
            et2.AddTextChangedListener(new GenericTextWatcher(this, et2, et3));
            et3.AddTextChangedListener(new GenericTextWatcher(this, et3, et4));
            et4.AddTextChangedListener(new GenericTextWatcher(this, et4, null));
            // Key listeners pair each box from the second on with the box before it; the first box
            // has none because nothing precedes it.
            et2.SetOnKeyListener(new GenericKeyEvent(et2, et1));
            et3.SetOnKeyListener(new GenericKeyEvent(et3, et2));
            et4.SetOnKeyListener(new GenericKeyEvent(et4, et3));

            // Views must all be found before BindViews, which colours them and disables the Next
            // button.
            BindViews();
        }

        /// <summary>
        /// This method is used to check the OTP is filled fully or not.
        /// </summary>
        public void CheckOtp()
        {
            // Next is enabled only when all four boxes pass ExtensionHelper.IsValidString; one box
            // failing that check is enough to disable it again.
            if (ExtensionHelper.IsValidString(et1.Text.ToString()) && ExtensionHelper.IsValidString(et2.Text.ToString())
                && ExtensionHelper.IsValidString(et3.Text.ToString()) && ExtensionHelper.IsValidString(et4.Text.ToString()))
            {
                SubmitButtonEnable(true);
            }
            else
            {
                SubmitButtonEnable(false);
            }
        }

        /// <summary>
        /// This method is used to set the Data and color to all UI widgets and views.
        /// </summary>
        private void BindViews()
        {
            // A null record skips all theming and the link texts, leaving the layout's own colours
            // and plain strings, but the Next button is still disabled below.
            if (applicationInfo != null)
            {
                NextButton.SetTextColor(Color.ParseColor(applicationInfo.colorProfile.CTAFontColor));
                NextButton.Background.SetTint(Color.ParseColor(applicationInfo.colorProfile.CTABackgroundColor));
                // A background image takes priority over background and foreground colours: all
                // text, divider and back-button colours switch to white so they stay readable over
                // the image loaded by Glide.
                if (!string.IsNullOrEmpty(applicationInfo.startBackgroundImageUri))
                {
                    BackgroundImage.Visibility = ViewStates.Visible;
                    Header.SetTextColor(Util.GetColorEx(this, Resource.Color.colorWhite));
                    HelpSupportTextView.SetTextColor(Util.GetColorEx(this, Resource.Color.colorWhite));
                    AnotherWay.SetTextColor(Util.GetColorEx(this, Resource.Color.colorWhite));
                    LeftView.SetBackgroundColor(Util.GetColorEx(this, Resource.Color.colorWhite));
                    RightView.SetBackgroundColor(Util.GetColorEx(this, Resource.Color.colorWhite));
                    BackButton.SetTextColor(Util.GetColorEx(this, Resource.Color.colorWhite));


                    Glide.With(this).Load(applicationInfo.startBackgroundImageUri).Into(BackgroundImage);
                }
                else
                {
                    // Colours are applied only when both strings are present, and Color.ParseColor
                    // will throw on a malformed value, which lands in OnCreate's catch.
                    if (ExtensionHelper.IsValidString(applicationInfo.startBackgroundColor) &&
                        ExtensionHelper.IsValidString(applicationInfo.startForegroundColor))
                    {
                        // The branch is skipped only when both colours are exactly "#000000"; for
                        // example, background "#000000" with foreground "#FFFFFF" is still
                        // applied, but two black values keep the layout defaults.
                        if (!applicationInfo.startBackgroundColor.Equals("#000000") || !applicationInfo.startForegroundColor.Equals("#000000"))
                        {
                            ParentConstraintView.SetBackgroundColor(Color.ParseColor(applicationInfo.startBackgroundColor));
                            BackButton.SetTextColor(Color.ParseColor(applicationInfo.startForegroundColor));
                            Header.SetTextColor(Color.ParseColor(applicationInfo.startForegroundColor));
                            HelpSupportTextView.SetTextColor(Color.ParseColor(applicationInfo.startForegroundColor));
                            AnotherWay.SetTextColor(Color.ParseColor(applicationInfo.startForegroundColor));
                            LeftView.SetBackgroundColor(Color.ParseColor(applicationInfo.startForegroundColor));
                            RightView.SetBackgroundColor(Color.ParseColor(applicationInfo.startForegroundColor));
                        }
                    }
                    // The light or dark status-bar mode is adjusted only in the no-image branch,
                    // after the background colour may have changed.
                    Util.StatusBarColorLightDarkMode(this);
                }
                SetSpannableString();
            }
            // Runs whether or not a record was loaded, so the screen always opens with Next
            // disabled until CheckOtp finds all four boxes filled.
            SubmitButtonEnable(false);
        }

        /// <summary>
        /// This method is used to set spannable string.
        /// </summary>
        private void SetSpannableString()
        {
            // The text is the message, one space and the email. The normal span covers the message
            // and the bold span starts right after it; the +1 stretches the bold span over the
            // space as well as the email. For a 7-character message and a 5-character email, the
            // text is 13 long, normal covers 0–7 and bold covers 7–13.
            SpannableString spannableString = new SpannableString(Resources.GetString(Resource.String.registration_notreceive_multiple) + " " + UserEmail);
            int greyColorLength = Resources.GetString(Resource.String.registration_notreceive_multiple).Length;
            int bgColorLength = greyColorLength + UserEmail.Length;
            spannableString.SetSpan(new Android.Text.Style.StyleSpan(TypefaceStyle.Normal), 0, greyColorLength, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new Android.Text.Style.StyleSpan(TypefaceStyle.Bold), greyColorLength, bgColorLength + 1, SpanTypes.ExclusiveExclusive);
            CurrentEmail.SetText(spannableString, TextView.BufferType.Spannable);

            // Same pattern as below: plain text, a space, then a clickable tail. The span starts
            // at length + 1 to skip the joining space, so for a 10-character first part and a
            // 9-character second part the link covers 11–20.
            int length = Resources.GetString(Resource.String.registration_tryagain_notreceive_1).Length;
            string normalText = Resources.GetString(Resource.String.registration_tryagain_notreceive_1);
            string italicText = Resources.GetString(Resource.String.registration_tryagain_notreceive_2);
            string finalString = normalText + " " + italicText;
            SpannableStringBuilder ss = Android.Text.SpannableStringBuilder.ValueOf(finalString);
            MyClickableSpan myClickableSpan0 = new MyClickableSpan();
            // Tapping the link behaves exactly like the back button, returning to MainActivity
            // through OnBackPressed.
            myClickableSpan0.Click += (v) =>
            {
                OnBackPressed();
            };
            ss.SetSpan(myClickableSpan0, length + 1, finalString.Length, SpanTypes.ExclusiveExclusive);
            TryAgain.TextFormatted = ss;
            // LinkMovementMethod is what routes taps to the ClickableSpan; without it the span
            // text would render underlined but do nothing.
            TryAgain.MovementMethod = LinkMovementMethod.Instance;
            TryAgain.Clickable = false;
            // A transparent highlight stops the link area from flashing a selection colour when it
            // is tapped.
            TryAgain.SetHighlightColor(Color.Transparent);

            int length1 = Resources.GetString(Resource.String.registration_verrification_notreceive_1).Length;
            string normalText1 = Resources.GetString(Resource.String.registration_verrification_notreceive_1);
            string italicText1 = Resources.GetString(Resource.String.registration_verrification_notreceive_2);
            string finalString1 = normalText1 + " " + italicText1;
            SpannableStringBuilder ss1 = Android.Text.SpannableStringBuilder.ValueOf(finalString1);
            MyClickableSpan myClickableSpan1 = new MyClickableSpan();
            myClickableSpan1.Click += (v) =>
            {
                try
                {
                    // Opens the user's mail app with a pre-filled recipient, subject and a body
                    // naming the application; NewTask lets it start as its own task.
                    Android.Content.Intent intent0 = new Android.Content.Intent(Intent.ActionSendto);
                    intent0.SetType("message/rfc822");
                    intent0.SetData(Android.Net.Uri.Parse("mailto:support@helpdesk.example?subject=Verification code request&body=Please provide me with my verification code for " + applicationInfo.Name));
                    intent0.AddFlags(ActivityFlags.NewTask);
                    intent0.AddFlags(ActivityFlags.FromBackground);
                    StartActivity(intent0);
                    OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                }
            };
            ss1.SetSpan(myClickableSpan1, length1 + 1, finalString1.Length, SpanTypes.ExclusiveExclusive);
            HelpSupportTextView.TextFormatted = ss1;
            HelpSupportTextView.MovementMethod = LinkMovementMethod.Instance;
            HelpSupportTextView.Clickable = false;
            HelpSupportTextView.SetHighlightColor(Color.Transparent);
            
        }

        /// <summary>
        /// This method is used to enable/disable nextbutton
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SubmitButtonEnable(bool isEnabled)
        {
            // Disabling also dims the button background: alpha 95 of 255 is about 37% opacity,
            // against 255 for fully opaque when enabled.
            NextButton.Enabled = isEnabled;
            NextButton.Background.SetAlpha(isEnabled ? 255 : 95);
        }
        
        /// <summary>
        /// This method is used to set the clicks for the buttons from the layout
        /// viz: back icon button, next button, microsoft connect button, google connect button
        /// </summary>
        private void SetButtonClicks()
        {
            // Both the back icon and the link built in SetSpannableString lead to OnBackPressed,
            // so they share its MainActivity navigation and PolicyId reset.
            BackButton.Click += (object sender, EventArgs e) =>
            {
                OnBackPressed();
            };
            NextButton.Click += (object sender, EventArgs e) =>
            {
                RegisterTheUser();
            };

            // An async lambda on a click event; an exception after an await is caught inside it,
            // since nothing outside awaits the handler.
            MicrosoftContainer.Click += async(object sender, EventArgs e) =>
            {
                try
                {
                    if (Networking.IsNetworkAvailable(this))
                    {
                        // The Microsoft helper returns a result whose access token is handed to
                        // VerifyEmailAndLogin with service name "microsoft"; a null result, such
                        // as no token, ends the handler silently.
                        var result = await MicrosoftIdentityHelper.Instance.AcquireToken(this);
                        if (result != null)
                        {
                            await VerifyEmailAndLogin("microsoft", result.AccessToken);
                        }
                    }
                    else
                    {
                        // Offline taps only show a short toast; there is no retry dialog here,
                        // unlike the code path.
                        Toast.MakeText(this, Resource.String.lblNoInternetConnection, ToastLength.Short).Show();
                    }
                    
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                }
            };

            GoogleContainer.Click += async (object sender, EventArgs e) =>
            {
                try
                {
                    if (Networking.IsNetworkAvailable(this))
                    {
                        // The sign-in page is the core services URL plus "mobileauth/Google", and
                        // the flow returns to the app through its own custom callback scheme.
                        var redirectUri = new Uri(Core.AppSettings.Current.CoreServicesUrl + "mobileauth/" + "Google");
                        var callbackUri = new Uri("renledexevents://");
                        // WebAuthenticator opens the browser flow and completes when the callback
                        // URI is hit; a user cancelling it ends in the catch below and is only
                        // logged.
                        var result = await Microsoft.Maui.Authentication.WebAuthenticator.AuthenticateAsync(redirectUri, callbackUri);

                        // Login continues only when an access token came back; a result without
                        // one ends the handler with no message.
                        if (result != null && result.AccessToken != null)
                        {
                            await VerifyEmailAndLogin("google", result.AccessToken);
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resource.String.lblNoInternetConnection, ToastLength.Short).Show();
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                }
            };
        }

        /// <summary>
        /// This method is used to Register the user
        /// </summary>
        private void RegisterTheUser() 
        {
            // The code is the four boxes joined in order, for example "1", "2", "3", "4" become
            // "1234"; it is read before the background task so the task does not touch the views.
            string value = et1.Text + et2.Text + et3.Text + et4.Text;
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    // The loading HUD is shown on the UI thread before work moves off it; every
                    // exit from the background task has to dismiss it.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.Loading), -1, CustomAndHudDialog.MaskType.Black, default, null, true, null, null, null);
                    // The whole verify-and-logon sequence runs on a thread-pool thread, so every
                    // UI change inside it goes through RunOnUiThread.
                    Task.Run(async () =>
                    {
                        try
                        {
                            string myUsername = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUserName")).Result;
                            string myUniqueId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId")).Result;

                            // Sends app id, stored user name, unique id and the typed code; the
                            // two trailing empty strings are passed as they stand.
                            var response = await RenleDex.Standard.Api.RegistrationAPI.GetInstance(Util.DBManagerParams).VerifyAccountConfirmedEmail(_appId.ToString(), myUsername, myUniqueId, value, "", "");

                            // Only an AccountRecognized answer carries a password to continue
                            // with; any other answer just closes the HUD, with no message on this
                            // path.
                            if (response.Success && response.AccountResponse == AccountResponseEnum.AccountRecognized)
                            {
                                var password = response.Password;

                                // The password is stored before logon so it is kept even if the
                                // logon call that follows fails.
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyPassword"), password);

                                var logOnResponse = await RenleDex.Standard.Api.RegistrationAPI.GetInstance(Util.DBManagerParams).LogOnConfirmedEmail(_appId.ToString(), myUsername, myUniqueId, password);

                                // This path needs both a valid logon and a non-blank session
                                // identifier before it treats the user as signed in.
                                if (logOnResponse.Valid && !string.IsNullOrWhiteSpace(logOnResponse.SessionIdentifier))
                                {
                                    // In launcher builds the current app is added to the user's
                                    // app list and marked active before the token exists; the
                                    // token is written to that record separately once it is set.
                                    if (EventApp.Core.Utils.IsLauncherApp())
                                    {
                                        LauncherApp.AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp, MobileOS.Android);
                                        LauncherApp.UpdateMyAppStatusInDB(_appId.ToString(), true, MobileOS.Android);
                                    }

                                    // Must be assigned before RegisterDevice and the task lambdas
                                    // below, which all read _authToken when they run.
                                    _authToken = logOnResponse.SessionIdentifier;

                                    if (EventApp.Core.Utils.IsLauncherApp())
                                    {
                                        LauncherApp.UpdateMyAppAuthTokenInDB(_appId.ToString(), _authToken, MobileOS.Android);
                                    }

                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);

                                    var tasks = new List<Task>();

                                    int policyId;
                                    // TryParse leaves policyId at 0 when the stored value is
                                    // missing or not a number, so policy acceptance is only posted
                                    // for a positive stored id; OnBackPressed resets it to "0".
                                    int.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId")).Result, out policyId);
                                    if (policyId > 0)
                                    {
                                        var postAcceptPolicyTask = Task.Run(async () => { return await RenleDex.Standard.Api.ApplicationAPI.GetInstance(Util.DBManagerParams).PostAcceptPolicy(_authToken, policyId); });
                                        tasks.Add(postAcceptPolicyTask);
                                    }

                                    // Device registration is called directly and is not added to
                                    // the task list, so WhenAll does not wait on it and its errors
                                    // are logged inside RegisterDevice.
                                    RegisterDevice();

                                    var getAllEvents = Task.Run(async () => { return await RenleDex.Standard.Api.EventsAPI.GetInstance(Util.DBManagerParams).GetAllEvents(_authToken); });
                                    tasks.Add(getAllEvents);

                                    // Fetches the signed-in participant; only a non-null response
                                    // with a positive Id is tracked as a new user and its Id saved
                                    // in secure storage under "ParticipantId".
                                    var getMyParticipantInfo = Task.Run(async () =>
                                    {
                                        var participantResponse = await RenleDex.Standard.Api.ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken, 0);
                                        if (participantResponse != null && participantResponse.Id > 0)
                                        {
                                            Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackUserCreation(_authToken, _appId);
                                            Core.HelperClasses.SecureStorageWrapper.Set(Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "ParticipantId"), participantResponse.Id);
                                        }
                                    });
                                    tasks.Add(getMyParticipantInfo);

                                    // The segment check waits for policy acceptance, the event
                                    // fetch and the participant fetch; if any of them throws,
                                    // WhenAll rethrows and the catch below shows the generic
                                    // error.
                                    await Task.WhenAll(tasks);

                                    var checkSegmentsCompletedStatusResponse = await RenleDex.Standard.Api.SegmentsAPI.GetInstance(Util.DBManagerParams).CheckSegmentsCompletedStatus(_authToken);

                                    RunOnUiThread(() =>
                                    {
                                        // A true answer means segments are already complete and
                                        // the user goes straight to adding an event; otherwise
                                        // SegmentActivity opens with a flag telling it to continue
                                        // to AddEventActivity.
                                        if (checkSegmentsCompletedStatusResponse)
                                        {
                                            this.StartActivity(typeof(AddEventActivity));
                                        }
                                        else
                                        {
                                            Android.Content.Intent i = new Android.Content.Intent(this, typeof(SegmentActivity));
                                            i.PutExtra("goToAddEventActivity", true);
                                            i.SetFlags(ActivityFlags.ClearTop);
                                            this.StartActivity(i);
                                        }

                                        OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                                        EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                                        // The HUD is dismissed and this activity finished after
                                        // the next one starts, so returning does not land back on
                                        // the code screen.
                                        Finish();
                                    });
                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                                    });
                                }
                            }
                            else
                            {
                                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            // On an exception the loading dialog is dismissed and a generic
                            // error is shown.
                            System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                            RunOnUiThread(() =>
                            {
                                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                                Toast.MakeText(this, Resource.String.lblGenericError, ToastLength.Short).Show();
                            });
                        }
                    });
                }
                else
                {
                    // When offline, a Retry/Cancel dialog is shown and its answer goes to
                    // HandleRegistration, which calls this method again on Retry.
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryStr), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.lblNoInternetTitle) + "\n" + Resources.GetString(Resource.String.lblNoInternetConnection), HandleRegistration, false);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to handle the retry or not case by user
        /// </summary>
        /// <param name="isClick"></param>
        public void HandleRegistration(bool isClick)
        {
            try
            {
                // Only a true answer, the Retry choice, runs registration again; false leaves the
                // screen as it is.
                if (isClick)
                {
                    RegisterTheUser();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
            
        }

        /// <summary>
        /// This method is overrider for OnBackPressed
        /// </summary>
        public override void OnBackPressed()
        {
            // Besides the default back handling, MainActivity is started with a flag saying it was
            // opened from this page.
            base.OnBackPressed();
            Android.Content.Intent IntentObj = new Android.Content.Intent(this, typeof(MainActivity));
            IntentObj.PutExtra("fromRegistrationCodePage", true);
            this.StartActivity(IntentObj);
            OverridePendingTransition(Resource.Animation.enter_back, Resource.Animation.exit_back);
            // Resetting PolicyId to "0" means a later logon will not post policy acceptance unless
            // a policy id is stored again.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId"), "0");
            Finish();
        }

        /// <summary>
        /// Identity-provider counterpart of RegisterTheUser: it verifies the account with the
        /// provider token, then runs the same logon and post-logon sequence; the token type
        /// defaults to "Bearer".
        /// </summary>
        async Task VerifyEmailAndLogin(string authenticationservice, string authtoken, string authtokentype = "Bearer")
        {
            try
            {
                // Both identity values are read with await here, unlike the blocking .Result reads
                // on the code path.
                string myUsername = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUserName"));
                string myUniqueId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyUniqueId"));

                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.Loading), -1, CustomAndHudDialog.MaskType.Black, default, null, true, null, null, null);
                var response = await RenleDex.Standard.Api.RegistrationAPI.GetInstance(Util.DBManagerParams).VerifyAccountConfirmedEmailByAuthService(_appId.ToString(), myUsername, myUniqueId, authenticationservice, authtoken, authtokentype);

                // Any answer other than AccountRecognized falls to the else branch, which picks a
                // toast by AccountResponse: disabled, not recognized, or generic.
                if (response.Success && response.AccountResponse == AccountResponseEnum.AccountRecognized)
                {
                    var password = response.Password;

                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "MyPassword"), password);

                    var logOnResponse = await RenleDex.Standard.Api.RegistrationAPI.GetInstance(Util.DBManagerParams).LogOnConfirmedEmail(_appId.ToString(), myUsername, myUniqueId, password);

                    // Unlike the code path, only Valid is checked here, so a blank
                    // SessionIdentifier is still stored as the auth token.
                    if (logOnResponse.Valid)
                    {
                        if (EventApp.Core.Utils.IsLauncherApp())
                        {
                            LauncherApp.AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp, MobileOS.Android);
                            LauncherApp.UpdateMyAppStatusInDB(_appId.ToString(), true, MobileOS.Android);
                        }

                        // Set before RegisterDevice and the task lambdas, which read the field
                        // when they run.
                        _authToken = logOnResponse.SessionIdentifier;

                        if (EventApp.Core.Utils.IsLauncherApp())
                        {
                            LauncherApp.UpdateMyAppAuthTokenInDB(_appId.ToString(), _authToken, MobileOS.Android);
                        }

                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);

                        var tasks = new List<Task>();

                        int policyId;
                        // A missing or non-numeric stored PolicyId parses to 0, so no policy
                        // acceptance is posted.
                        int.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PolicyId")).Result, out policyId);
                        if (policyId > 0)
                        {
                            var postAcceptPolicyTask = Task.Run(async () => { return await RenleDex.Standard.Api.ApplicationAPI.GetInstance(Util.DBManagerParams).PostAcceptPolicy(_authToken, policyId); });
                            tasks.Add(postAcceptPolicyTask);
                        }

                        RegisterDevice();

                        var getAllEvents = Task.Run(async () => { return await RenleDex.Standard.Api.EventsAPI.GetInstance(Util.DBManagerParams).GetAllEvents(_authToken); });
                        tasks.Add(getAllEvents);

                        var getMyParticipantInfo = Task.Run(async () => 
                        { 
                            var participantResponse = await RenleDex.Standard.Api.ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken, 0);
                            if (participantResponse != null && participantResponse.Id > 0)
                            {
                                Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackUserCreation(_authToken, _appId);
                                Core.HelperClasses.SecureStorageWrapper.Set(Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "ParticipantId"), participantResponse.Id);
                            }
                        });
                        tasks.Add(getMyParticipantInfo);

                        // Waits for the optional policy post, the event fetch and the participant
                        // fetch; an exception from any of them goes to the catch, which dismisses
                        // the HUD and shows the generic error.
                        await System.Threading.Tasks.Task.WhenAll(tasks);

                        var checkSegmentsCompletedStatusResponse = await RenleDex.Standard.Api.SegmentsAPI.GetInstance(Util.DBManagerParams).CheckSegmentsCompletedStatus(_authToken);

                        RunOnUiThread(() =>
                        {
                            // Here the HUD is dismissed before navigating, whereas the code path
                            // dismisses it after starting the next activity.
                            EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                            if (checkSegmentsCompletedStatusResponse)
                            {
                                this.StartActivity(typeof(AddEventActivity));
                            }
                            else
                            {
                                // SegmentActivity gets the same flag as on the code path so it can
                                // move on to adding an event after segments are done.
                                Android.Content.Intent i = new Android.Content.Intent(this, typeof(SegmentActivity));
                                i.PutExtra("goToAddEventActivity", true);
                                this.StartActivity(i);
                            }


                            OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                            Finish();
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                        });
                    }
                }
                else
                {
                    RunOnUiThread(() =>
                   {
                       EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                       if (response.AccountResponse == AccountResponseEnum.AccountDisabled)
                           Toast.MakeText(this, Resource.String.lblAccountDisabled, ToastLength.Long).Show();
                       else if (response.AccountResponse == AccountResponseEnum.AccountNotRecognized)
                           Toast.MakeText(this, Resource.String.lblAccountNotRecognized, ToastLength.Short).Show();
                       else
                           Toast.MakeText(this, Resource.String.lblGenericError, ToastLength.Short).Show();
                   });

                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                RunOnUiThread(() =>
                {
                    EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                    Toast.MakeText(this, Resource.String.lblGenericError, ToastLength.Short).Show();
                });
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Dismisses the shared HUD when the activity goes away, so a pending loading dialog
            // does not outlive the screen it was shown on.
            EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes activity results to the Microsoft identity library so the interactive sign-in
            // started by the Microsoft button can complete; without it AcquireToken would not get
            // its answer.
            Microsoft.Identity.Client.AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        }

        /// <summary>
        /// This method is used to registers the device by calling Register Android FCM API
        /// </summary>
        public void RegisterDevice()
        {
            try
            {
                // Reads the stored FCM token by blocking on .Result and registers it with the
                // current _authToken, which must already hold the new session.
                string fcmtoken = AndroidSecureStorage.GetInstance().GetFCMToken().Result;
                RenleDex.Standard.Api.RegistrationAPI.GetInstance(Util.DBManagerParams).RegisterAndroidFCM(_authToken, fcmtoken);
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, so a missing FCM token or failed call does not
                // stop the logon flow.
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// On a global layout pass, if the input method is active, the scroll view moves so the
        /// header's top edge is at the top of the visible area.
        /// </summary>
        public void OnGlobalLayout()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            if (imm.IsActive)
            {
                nestedScrollView.ScrollTo(0, Header.Top);
            }
        }

        protected override void AttachBaseContext(Context @base)
        {
            // The base context is replaced by the one LocaleHelper.onAttach returns before the
            // activity attaches it, so resources for this screen are resolved through that
            // context.
            Context newBase = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(newBase);
        }

        /// <summary>
        /// A clickable text span that forwards taps to an assignable Click delegate, so each link
        /// can set its own action as a lambda.
        /// </summary>
        private class MyClickableSpan : ClickableSpan
        {
            public System.Action<View> Click;
            public override void OnClick(View widget)
            {
                // A span with no handler assigned ignores taps instead of throwing.
                if (Click != null)
                    Click(widget);
            }

            /// <summary>
            /// Does not call the base method, so the link keeps the surrounding text colour instead
            /// of the link colour; it is only underlined and set to the default typeface.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                ds.UnderlineText = true;
                ds.SetTypeface(Typeface.Default);
            }
        }
    }

}
