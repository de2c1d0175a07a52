/*
 * Shows one participant question about a program, lets the user type or edit a free-text answer,
 * and posts it to the server. OnCreate reads any answer already stored locally for this program
 * and question. OnCreateView then loads the app id, auth token and event id, binds the views,
 * applies the event's branding colours, sizes the title and wires up the click handlers.
 * Submitting posts the answer on a background thread and reports back on the UI thread. A global
 * layout listener hides the submit bar while the soft keyboard covers more than 15% of the screen.
 */
using System;

using Android.Content;

using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.Text;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;

using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses;

using static EventApp.Core.HelperClasses.SecureStorageWrapper;
using AndroidX.Core.Widget;
using Google.Android.Material.AppBar;
using AndroidX.AppCompat.App;
using RenleDex.Standard.Model;
using ProgramQuestionResponse = RenleDex.Standard.Model.ProgramQuestionResponse;

using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Api;

namespace EventApp
{
    public class ProgramQuestionsTextActionFragment : Fragment, ViewTreeObserver.IOnGlobalLayoutListener
    {
        #region Member Variables

        private AppCompatActivity ctx;

        private LinearLayout linTopNavlayout, linSubmitBtn;

        private TextView BtnSubmitResponse, txtBackIcon, txtAnonymous, txtProgramquestionIcon, txtprogramquestionTitle, txtpageTitle, mTxtTopNavTitle;

        private EditText txtAnswer;

        private RelativeLayout Relrootlayout;

        private AppBarLayout appbar;

        /// <summary>
        /// Question being answered; it is set only by the two-argument constructor and supplies the
        /// question id and title.
        /// </summary>
        private ParticipantQuestions _programQuestion;

        /// <summary>
        /// Answer previously stored locally for this program and question, or null when none was
        /// found or the lookup threw; used only to pre-fill the answer field.
        /// </summary>
        private ProgramQuestionResponse programQuestionResponse;

        private int _eventId;

        private int _appId;

        private int _programId;

        /// <summary>
        /// Filled in OnCreateView from secure storage and reused for the analytics call, the
        /// feedback post and the state sync.
        /// </summary>
        private string _authToken = string.Empty;

        /// <summary>
        /// Declared here but not read by any method in this class.
        /// </summary>
        const int QUESTION_FRAGMENT_REQUEST_CODE = 1;

        #endregion

        #region Constructor

        public ProgramQuestionsTextActionFragment() { }

        /// <summary>
        /// Stores the question and program id that OnCreate and OnCreateView need; the
        /// parameterless constructor leaves both unset.
        /// </summary>
        public ProgramQuestionsTextActionFragment(ParticipantQuestions ProgramQuestion, int programid)
        {
            _programQuestion = ProgramQuestion;
            _programId = programid;

        }

        #endregion

        #region Lifecycle methods

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // The cast throws if the host is not an AppCompatActivity. Every later handler uses
            // ctx for fonts, dialogs, the UI thread and back navigation.
            ctx = (AppCompatActivity)context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // Any exception from the lookup is swallowed, so programQuestionResponse stays
                // null and the answer field simply starts empty.
                programQuestionResponse = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestionResponse(_programId, _programQuestion.id);
            }
            catch (Exception)
            {
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(Resource.Layout.programquestionstextfragment, container, false);

            try
            {
                appbar = rootView.FindViewById<AppBarLayout>(Resource.Id.appBar);

                // The app bar takes a fixed fraction of the screen height; for example, 2100 px /
                // 3.5 = 600 px.
                var height = (Resources.DisplayMetrics.HeightPixels / 3.5);

                appbar.LayoutParameters.Height = (int)height;

                // The app id is read first because the token key and the event id lookup are both
                // keyed by it.
                _appId = GetCurrentAppId().Result;
                _authToken = EventApp.Core.HelperClasses.SecureStorageWrapper.Get(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                _eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;

                // Fire-and-forget analytics on the thread pool; its result and any failure are not
                // observed here.
                Task.Run(() => EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance!.TrackProgramQuestionClick(_programId, _authToken, _appId));

                // InitAllViews must run before the colour, sizing, click and layout-listener
                // steps, because they all use the view fields it assigns. An exception anywhere in
                // this try skips the remaining steps, but the inflated view is still returned.
                InitAllViews(rootView);

                SetTextColorforViews();

                AdjustTitleSizing();

                HandleClicks();

                //to detect when the edittext is focused and keypad is open

                Relrootlayout.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            }
            catch (Exception)
            {
            }

            return rootView;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Colours come from the cached event's CustomBrandingTheme. If the event is not found, the
        /// layout's own colours stay. ParseColor throws on a malformed string, and the catch then
        /// leaves every later view uncoloured while earlier ones keep their new colour.
        /// </summary>
        private void SetTextColorforViews()
        {
            try
            {
                AllEvents eventDetails = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;

                if (eventDetails != null)
                {
                    appbar.SetBackgroundColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));
                    txtprogramquestionTitle.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));
                    txtProgramquestionIcon.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));
                    txtpageTitle.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));
                    txtAnonymous.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));
                    BtnSubmitResponse.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.CTAFontColor));
                    linTopNavlayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryBackgroundColor));
                    // The submit bar keeps its background drawable and is only tinted, so the
                    // drawable's shape is preserved.
                    linSubmitBtn.Background.SetTint((int)Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.CTABackgroundColor));
                }

            }
            catch (Exception)
            {
            }
        }

        private void InitAllViews(View rootview)
        {
            try
            {
                Relrootlayout = rootview.FindViewById<RelativeLayout>(Resource.Id.RelRootQuestionlayout);

                linSubmitBtn = rootview.FindViewById<LinearLayout>(Resource.Id.linSubmitBtn);

                txtprogramquestionTitle = rootview.FindViewById<TextView>(Resource.Id.txtprogramquestionTitle);
                txtBackIcon = rootview.FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtProgramquestionIcon = rootview.FindViewById<TextView>(Resource.Id.txtprogramquestionIcon);
                txtpageTitle = rootview.FindViewById<TextView>(Resource.Id.txtpageTitle);
                txtAnonymous = rootview.FindViewById<TextView>(Resource.Id.txtAnonymous);
                linTopNavlayout = rootview.FindViewById<LinearLayout>(Resource.Id.linTopNavlayout);
                BtnSubmitResponse = rootview.FindViewById<TextView>(Resource.Id.BtnSubmitResponse);

                txtAnswer = rootview.FindViewById<EditText>(Resource.Id.txtAnswer);
                // Same view id as txtpageTitle, so both fields refer to one TextView.
                mTxtTopNavTitle = rootview.FindViewById<TextView>(Resource.Id.txtpageTitle);

                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtprogramquestionTitle.SetTypeface(FontFactory.GetFontRegular(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtProgramquestionIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtpageTitle.SetTypeface(FontFactory.GetFontBold(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), Android.Graphics.TypefaceStyle.Bold);

                txtBackIcon.Text = FontAwesomeIcons.AngleLeft;
                txtProgramquestionIcon.Text = "\uF086";

                BtnSubmitResponse.Text = Resources.GetString(Resource.String.tv_lbl_submit_answer);
                mTxtTopNavTitle.Text = Resources.GetString(Resource.String.tv_setting_txt_question);

                // Pre-fills the field only when a stored answer exists and its text passes
                // IsValidString.
                if (programQuestionResponse != null && programQuestionResponse.Text.IsValidString())
                {
                    txtAnswer.Text = programQuestionResponse.Text;
                }

                txtprogramquestionTitle.Text = _programQuestion.questionTitle;
                txtProgramquestionIcon.ContentDescription = _programQuestion.questionTitle;
                // The anonymity label is shown only for questions marked anonymous.
                txtAnonymous.Visibility = _programQuestion.isAnonymous ? ViewStates.Visible : ViewStates.Gone;

            }
            catch (Exception e)
            {
                e.Print();
            }
        }

        private void HandleClicks()
        {
            try
            {
                BtnSubmitResponse.Click += BtnSubmitResponse_Click;

                txtBackIcon.Click += (object sender, EventArgs e) =>
                {
                    ctx.OnBackPressed();
                };

                // Tapping the app bar area dismisses the keyboard so the user can leave the answer
                // field.
                appbar.Click += (object sender, EventArgs e) =>
                 {
                     Util.HideKeyBoard(txtAnswer, ctx);
                 };
            }
            catch (Exception e)
            {
                e.Print();
            }
        }

        void BtnSubmitResponse_Click(object sender, EventArgs e)
        {
            // The network is checked before the loader is shown, so an offline tap only shows a
            // toast.
            if (Networking.IsNetworkAvailable(ctx))
            {
                CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.lbl_hud_loading));

                Task.Run(async () =>
                {
                    try
                    {
                        // The answer text is checked inside the background task, and an invalid
                        // answer produces the "enter answer" toast instead of a request.
                        if (txtAnswer.Text.IsValidString())
                        {
                            ProgramQuestionResponse programquestionResponse = new ProgramQuestionResponse()
                            {
                                ProgramId = _programId,
                                ProgramQuestionId = _programQuestion.id,
                                Text = txtAnswer.Text
                            };

                            // The feedback post needs the current participant's id along with the
                            // token and the answer.
                            var participant = EventHelper.GetMyParticipantInfo();

                            // participant is not null-checked. If it is null, the exception lands
                            // in the catch below, which dismisses the loader and shows the error.
                            var response = await DialogueIngestorAPI.GetInstance(Util.DBManagerParams).PostProgramFeedback(_authToken, programquestionResponse, participant.Id);

                            ctx.RunOnUiThread(() =>
                            {
                                if (response.Success)
                                {
                                    DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.tv_lbl_alert), Resources.GetString(Resource.String.tv_survey_submission), HandleClicked, true); // show success message

                                    // After a successful post, the local user state is pushed to
                                    // the state-management server for this event.
                                    new StateManager(new StateManagerParams(new UserStateLocalDB(), Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_KEY")).PostStateEntityToServer(_authToken, _eventId);
                                }
                                else
                                {
                                    DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.tv_lbl_alert), Resources.GetString(Resource.String.tv_alert_not_answered), HandleClicked, false); // error
                                }
                            });

                        }
                        else
                        {
                            ctx.RunOnUiThread(() =>
                            {
                                Toast.MakeText(ctx, Resources.GetString(Resource.String.lbl_enter_answer), ToastLength.Short).Show();
                            });
                        }

                        // This dismissal runs for both valid and empty answers; when an
                        // exception jumps to the catch, the catch dismisses the loader.
                        ctx.RunOnUiThread(() =>
                        {
                            CustomAndHudDialog.Shared.Dismiss();// hide loader

                        });
                    }
                    catch (Exception e)
                    {
                        e.Print();
                        ctx.RunOnUiThread(() =>
                        {
                            CustomAndHudDialog.Shared.Dismiss();// hide loader
                            DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.tv_lbl_alert), Resources.GetString(Resource.String.tv_alert_not_answered), HandleClicked, false); // error
                        });
                    }
                });
            }
            else
            {
                Toast.MakeText(ctx, Resources.GetString(Resource.String.lbl_nointernet), ToastLength.Short).Show();

            }
        }

        /// <summary>
        /// Callback given to the result dialogs. When invoked with true, it navigates back and sets
        /// an Ok result whose "questionId" extra tells the calling activity which question was
        /// answered. A false argument does nothing.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.OnBackPressed();
                var intent = new Intent();

                intent.PutExtra("questionId", _programQuestion.id);


                ctx.SetResult(Android.App.Result.Ok, intent);// done to avoid the flickering of previous value
            }
        }

        /// <summary>
        /// Tablets use uniform auto-sizing between 20 and 35 sp in steps of 3 sp. Phones size the
        /// title from its character and word counts, and Post defers that until the view has been
        /// laid out with its text.
        /// </summary>
        private void AdjustTitleSizing()
        {
            try
            {
                if (Util.IsTablet(ctx))
                {
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtprogramquestionTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Sp);
                }
                else
                {
                    txtprogramquestionTitle.Post(() =>
                    {
                        // Newlines are removed before counting, so the length reflects only the
                        // visible characters.
                        string strTitle = txtprogramquestionTitle.Text.ToString().Trim().Replace("\n", "");
                        int numChar = strTitle.Length;
                        // Splitting on single spaces means consecutive spaces add empty entries to
                        // the word count.
                        var words = strTitle.Split(' ');
                        float densityDpi = Resources.DisplayMetrics.Density; // SW600DP only has 1.5 desnitiy.

                        // Example: "Rate this session" is 17 characters, so it gets 33 sp with 25
                        // px icon padding, or 28 sp and 18 px on screens whose density is 2 or
                        // less.
                        if (numChar <= 25) //maximum  space in small phone
                        {
                            txtprogramquestionTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 33);
                            txtProgramquestionIcon.SetPadding(0, 25, 0, 0);

                            if (densityDpi <= 2)
                            {
                                txtprogramquestionTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 28);
                                txtProgramquestionIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtprogramquestionTitle, (int)AutoSizeTextType.Uniform);
                            txtProgramquestionIcon.SetPadding(0, 17, 0, 0);
                            if (densityDpi <= 2)
                            {
                                txtProgramquestionIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            // Longer titles with 5 or fewer words, or with more than 15 words,
                            // only auto-size and keep the icon's existing padding.
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtprogramquestionTitle, (int)AutoSizeTextType.Uniform);
                        }
                    });
                }


            }
            catch (Exception)
            {
            }
        }
        #endregion


        //this is to check the layout and to hide/show the button on checking the layout 
        public void OnGlobalLayout()
        {
            try
            {
                Android.Graphics.Rect r = new Android.Graphics.Rect();
                //r will be populated with the coordinates of your view that area still visible.
                Relrootlayout.GetWindowVisibleDisplayFrame(r);

                bool keyBoardOpen = false;
                // Example: root height 2000 and visible bottom 1200 gives a difference of 800,
                // which is more than 300 (15%), so the submit bar is hidden. A visible bottom of
                // 1900 gives 100, so the bar is shown.
                var heightDiff = Relrootlayout.RootView.Height - r.Bottom;
                var rootHeight = Relrootlayout.RootView.Height;

                if (heightDiff > rootHeight * 0.15) // if more than 15% (relative number which works in any screen independent of density), the keypad is open.
                {
                    if (!keyBoardOpen)
                    {
                        linSubmitBtn.Visibility = ViewStates.Gone;
                        keyBoardOpen = true;
                    }
                }
                else
                {
                    linSubmitBtn.Visibility = ViewStates.Visible;
                    keyBoardOpen = false;
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
