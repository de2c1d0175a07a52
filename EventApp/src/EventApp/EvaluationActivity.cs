/*
 * Shows an evaluation questionnaire for one program item and posts the answers. OnCreate reads the
 * question ids and program item id from the intent. It then loads the app id, event id, auth token
 * and themed event record, and on the UI thread builds a label, a multi-line text box and a star
 * bar for each question. Saved answers are copied into the question list, and every edit writes
 * back into that same list, which is the only state the submit path reads. Submitting checks that
 * Grade questions are answered, posts the non-blank answers, awards gamification points, shows a
 * thank-you dialog and pushes user state; on failure it re-enables the controls and shows a
 * network error toast.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using EventApp;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using AlertDialog = Android.App.AlertDialog;
using Application = Android.App.Application;
using EventApp.Core.HelperClasses.APICalls;

namespace EventApp
{
    /// <summary>
    /// Portrait only, with the soft keyboard hidden when the screen opens; Exported = false keeps
    /// other apps from starting this activity.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden, Exported = false)]
    public class EvaluationActivity : Activity
    {
        #region variable declaration

        /// <summary>
        /// Each element's Answer is written by the prefill step and the input listeners, and the
        /// submit path reads answers from nowhere else.
        /// </summary>
        private List<EvaluationQuestions> _evaluationQuestionList = new List<EvaluationQuestions>();
        private TextView txtBackIcon, txtHeading, SubmitResponse;
        private RelativeLayout RelativeTopNav;
        private LinearLayout linearLayout1, MainLinearLyt;
        /// <summary>
        /// Taken from the "EQIDs" intent extra and passed unchanged to GetEvaluationQuestions.
        /// </summary>
        private string EQIDs;
        private string _authToken;
        private Button SubmitButton;
        /// <summary>
        /// Saved answers for programItemId; when null, no control is prefilled.
        /// </summary>
        private RenleDex.Standard.Model.ProgramEvaluationAnswers _evaluationAnswer;
        /// <summary>
        /// Comes from the "programItemId" intent extra and defaults to 0 when the extra is absent.
        /// </summary>
        private int programItemId;
        private int _eventId = 0;
        private int _appId = 0;
        /// <summary>
        /// Supplies CustomBrandingTheme colours; it stays null if loading fails, and the theming
        /// code then either skips it or catches the parse exception.
        /// </summary>
        private RenleDex.Standard.Model.AllEvents _eventInfoForTheming;
        /// <summary>
        /// Scratch value that is overwritten on each question in the BindViews loop.
        /// </summary>
        private string Prev_Answer = string.Empty;
        #endregion


        /// <summary>
        /// The calls run in sequence because the event id is looked up by app id and the token key
        /// is built from app id. An exception is logged and swallowed, so fields not yet loaded
        /// keep their defaults (0 or null) and later steps still run.
        /// </summary>
        public async Task GetValuesFromPrefsAsync()
        {
            try
            {
                _appId = await SecureStorageWrapper.GetCurrentAppId();
                _eventId = await SecureStorageWrapper.GetEventId(_appId);
                _authToken = await AndroidSecureStorage.GetInstance()
                    .GetString(
                        AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"));
                _eventInfoForTheming = await EventSQLClient.GetInstance(Util.DBManagerParams)
                    .GetRecordById<RenleDex.Standard.Model.AllEvents>(_eventId);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error in GetValuesFromPrefsAsync: " + ex.Message);
            }
        }

        /// <summary>
        /// async void: the await hands control back to Android, so the layout appears empty until
        /// the stored values are loaded and the views are built.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Android requires window features to be requested before SetContentView adds content.
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.activity_evaluation_layout);
            Util.StatusBarColor(this, _eventInfoForTheming?.CustomBrandingTheme, true);
            // The extras are read before the await so BindViews has them when it runs.
            EQIDs = Intent.GetStringExtra("EQIDs");
            programItemId = Intent.GetIntExtra("programItemId", 0);
            await GetValuesFromPrefsAsync();

            // InitAllViews must find the views before SetThemeColors and BindViews touch them, and
            // all three run after the stored values have loaded.
            RunOnUiThread(() =>
            {
                InitAllViews();
                SetThemeColors();
                BindViews();
            });
        }


        private void BindViews()
        {
            
            // Both are synchronous database reads made on the UI thread.
            _evaluationAnswer = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetEvaluationAnswersForProgram(programItemId);
            _evaluationQuestionList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetEvaluationQuestions(EQIDs);
            // With no questions, no rows, submit button or click handlers (including the back
            // icon's) are created; only the analytics call at the end still runs.
            if (_evaluationQuestionList?.Any() == true)
            {
                if (_evaluationAnswer != null && _evaluationAnswer.AnswersDto?.Any() == true)
                {
                    // Saved answers are matched on evaluationquestionid == Id. A question with no
                    // match gets a null Answer.
                    _evaluationQuestionList.ForEach(x => x.Answer = _evaluationAnswer.AnswersDto?.FirstOrDefault(y => y.evaluationquestionid == x.Id)?.Answer);
                }
                // Parallel arrays: index i in each one holds the controls for question i.
                TextView[] textViews = new TextView[_evaluationQuestionList.Count];
                EditText[] Typing = new EditText[_evaluationQuestionList.Count];
                RatingBar[] mRatingBar = new RatingBar[_evaluationQuestionList.Count];
                // SetSubmitButton builds the button, and it must run before the loop because the
                // button is appended after the questions.
                SetSubmitButton();
                // These two layout param objects are shared by every row created in the loop.
                LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                lp.SetMargins(0, Util.ConvertDpToPixel(5), 0, Util.ConvertDpToPixel(5));
                LinearLayout.LayoutParams ratingMargin = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                ratingMargin.SetMargins(Util.ConvertDpToPixel(80), Util.ConvertDpToPixel(5), 0, Util.ConvertDpToPixel(5));
                ArrayAdapter spinner = ArrayAdapter.CreateFromResource(this, Resource.Array.Rating_value, Resource.Layout.support_simple_spinner_dropdown_item);
                spinner.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                for (int i = 0; i < _evaluationQuestionList.Count; i++)
                {
                    textViews[i] = new TextView(this);
                    Typing[i] = new EditText(this);
                    mRatingBar[i] = new RatingBar(this);


                    textViews[i].LayoutParameters = lp;
                    Typing[i].LayoutParameters = lp;
                    mRatingBar[i].LayoutParameters = ratingMargin;
                    
                    textViews[i].Text = _evaluationQuestionList[i].Question;
                    textViews[i].SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    textViews[i].SetTextColor(Color.Black);
                    textViews[i].TextSize = 16;
                    Typing[i].SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    Typing[i].SetTextColor(Color.Black);
                    Typing[i].Gravity = GravityFlags.Top;
                    Typing[i].InputType = Android.Text.InputTypes.TextFlagMultiLine;
                    Typing[i].InputType = Android.Text.InputTypes.TextFlagCapSentences;
                    Typing[i].ShowSoftInputOnFocus = true;
                    Typing[i].SetSingleLine(false);
                    Typing[i].Background = ContextCompat.GetDrawable(this, Resource.Drawable.multi_line_border_bg);
                    Typing[i].TextSize = 16;
                    Typing[i].Text = string.Empty;
                    // Fixed 300dp height for every text answer box.
                    Typing[i].SetHeight(Util.ConvertDpToPixel(300));
                    Typing[i].SetCursorVisible(true);
                    Typing[i].SetHint(Resource.String.Feedback);
                    mRatingBar[i].NumStars = 5;
                    mRatingBar[i].StepSize = 1f;
                    mRatingBar[i].ScaleX = 1.3f;
                    mRatingBar[i].ScaleY = 1.3f;


                    // A RatingBar's progress drawable is a LayerDrawable with background (0),
                    // secondary progress (1) and progress (2) layers. Filled stars get one colour,
                    // and the other two layers share a second colour.
                    LayerDrawable star = (LayerDrawable)mRatingBar[i].ProgressDrawable;
                    star.GetDrawable(2).SetColorFilter(Color.ParseColor("#FFD800"), PorterDuff.Mode.SrcAtop);
                    star.GetDrawable(1).SetColorFilter(Color.ParseColor("#B5B5B5"), PorterDuff.Mode.SrcAtop);
                    star.GetDrawable(0).SetColorFilter(Color.ParseColor("#B5B5B5"), PorterDuff.Mode.SrcAtop);
                    // The tag stores the question index, so the shared listener code can find its
                    // question from the sender.
                    Typing[i].Tag = i;
                    mRatingBar[i].Tag = i;


                    // "Grade" shows only the star bar and "Text" shows only the text box. Any
                    // other type leaves both visible, because new views start out Visible.
                    if (_evaluationQuestionList[i].Type == "Grade")
                    {
                        mRatingBar[i].Visibility = ViewStates.Visible;
                        Typing[i].Visibility = ViewStates.Gone;
                    }
                    else if (_evaluationQuestionList[i].Type == "Text")
                    {
                        mRatingBar[i].Visibility = ViewStates.Gone;
                        Typing[i].Visibility = ViewStates.Visible;
                    }

                    // All three views are added for every question; hidden ones are Gone, so they
                    // take no space.
                    linearLayout1.AddView(textViews[i]);
                    linearLayout1.AddView(Typing[i]);
                    linearLayout1.AddView(mRatingBar[i]);                 

                    // Prefill runs before the listeners below are attached, so setting Rating or
                    // Text here does not fire them.
                    if(_evaluationAnswer != null)
                    {
                        Prev_Answer = (_evaluationQuestionList !=null)? _evaluationQuestionList[i].Answer : string.Empty;
                        if(Prev_Answer.IsValidString())
                          {
                            if (_evaluationQuestionList[i].Type == "Grade")
                            {
                                // A stored "4", for example, sets four stars.
                                mRatingBar[i].Rating = Convert.ToInt32(Prev_Answer);
                            }
                            else if (_evaluationQuestionList[i].Type == "Text")
                            {
                                Typing[i].Text = Prev_Answer;
                            }
                        }
                    }

                    Typing[i].AfterTextChanged += (sender, e) =>
                    {
                        var et = sender as EditText;
                        // When IsValidString rejects the text, string.Empty is stored instead, so
                        // the Answer is never left holding the rejected value.
                        _evaluationQuestionList[(int)et.Tag].Answer = et.Text.IsValidString() ? et.Text : string.Empty;
                    };
                    mRatingBar[i].RatingBarChange += (sender, e) =>
                    {
                        RatingBar ratingBar = sender as RatingBar;
                        // The float rating becomes a string, so 3 stars store "3". The same string
                        // is passed to Util.AnnounceTheEvent.
                        _evaluationQuestionList[(int)ratingBar.Tag].Answer = mRatingBar[(int)ratingBar.Tag].Rating.ToString().IsValidString() ? mRatingBar[(int)ratingBar.Tag].Rating.ToString() : string.Empty;
                        Util.AnnounceTheEvent(this, mRatingBar[(int)ratingBar.Tag].Rating.ToString());
                    };

                }
                // The in-list submit button is appended after the last question row.
                linearLayout1.AddView(SubmitButton);
                // Measure(0, 0) is an unspecified measure spec, which yields the natural content
                // height. That height is compared with the screen height: for example, 1500px of
                // content on a 2000px display shows the fixed SubmitResponse control and hides the
                // in-list button.
                MainLinearLyt.Measure(0, 0);
                SubmitResponse.Measure(0, 0);
                linearLayout1.Measure(0, 0);
                var secondLinearLayoutHeight = linearLayout1.MeasuredHeight;
                var mainLinearLayoutHeight = MainLinearLyt.MeasuredHeight;
                var totalHeight = MainLinearLyt.MeasuredHeight;
                var scrollViewHeight = this.Resources.DisplayMetrics.HeightPixels;
                //stick bottom button logic
                if (totalHeight < scrollViewHeight)
                {
                    SubmitButton.Visibility = ViewStates.Gone;
                    SubmitResponse.Visibility = ViewStates.Visible;

                }
                else
                {
                    SubmitButton.Visibility = ViewStates.Visible;
                    SubmitResponse.Visibility = ViewStates.Gone;
                }
                // Both controls are disabled straight away to block repeat taps, and validation
                // continues on a thread-pool task.
                SubmitResponse.Click += (sender, e) =>
                {
                    try
                    {
                        SubmitResponse.Enabled = false;
                        SubmitButton.Enabled = false;
                        Task.Run(() =>
                        {
                            var inputManager =
                     (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                            inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken,
                                HideSoftInputFlags.None);
                            // Any Grade question with a null or empty answer blocks submission and
                            // shows the fill-in message; both controls are re-enabled so the user
                            // can continue.
                            if (_evaluationQuestionList.Any(x => x.Type == "Grade" && string.IsNullOrEmpty(x.Answer)))
                            {
                                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message));
                                RunOnUiThread(() =>
                                {

                                    SubmitResponse.Enabled = true;
                                    SubmitButton.Enabled = true;
                                    CustomAndHudDialog.Shared.Dismiss();
                                    DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.InvalidFillQuestion), EvaluationFillBlank);

                                });

                            }
                            else if (_evaluationQuestionList.Any(x => x.Type != "Grade"))

                            {
                                // Reached when every Grade question is answered and at least one
                                // non-Grade question exists. A question whose Answer is still null
                                // also passes this test, since null is not equal to string.Empty.
                                if (_evaluationQuestionList.Any(x => x.Answer != string.Empty))
                                {
                                    SubmitBtnCode();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message));
                                    RunOnUiThread(() =>
                                    {

                                        SubmitResponse.Enabled = true;
                                        SubmitButton.Enabled = true;
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.InvalidFillQuestion), EvaluationFillBlank);

                                    });
                                }
                            }
                            else
                            {
                                // Only Grade questions exist here and all of them are answered, so
                                // submission goes ahead directly.
                                SubmitBtnCode();
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        SubmitResponse.Enabled = true;
                        SubmitButton.Enabled = true;
                        CustomAndHudDialog.Shared.Dismiss();
                        System.Console.WriteLine("error: " + ex.Message);
                    }
                };
                // The in-list button forwards to SubmitResponse, so both controls share one
                // validation path.
                SubmitButton.Click += (sender, e) =>
                {
                    SubmitResponse.PerformClick();
                };
                txtBackIcon.Click += (sender, e) => { OnBackPressed(); };
            }
            // Fire-and-forget analytics call; it runs whether or not any questions were found.
            EvaluationInformationView();
        }

        /// <summary>
        /// The button colours come from the event's branding theme; without loaded event data the
        /// button keeps its default colours.
        /// </summary>
        private void SetSubmitButton()
        {
            {
                // Each call creates a new button and replaces the field.
                SubmitButton = new Button(this);
                SubmitButton.Text = Resources.GetString(Resource.String.submit);
                SubmitButton.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                SubmitButton.TextSize = 18;
                SubmitButton.Gravity = GravityFlags.Center;
                SubmitButton.Background = ContextCompat.GetDrawable(this, Resource.Drawable.pink);
              
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                // These margins are raw pixels, unlike the dp-converted margins used for the
                // question rows.
                layoutParams.SetMargins(12, 15, 12, 10);
                SubmitButton.LayoutParameters = layoutParams;
                if (_eventInfoForTheming != null)
                {
                    try
                    {
                        SubmitButton.SetTextColor(Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.CTAFontColor));
                        SubmitButton.Background.SetTint((int)Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.CTABackgroundColor));
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                    }
                }
               

            }
        }
        private void InitAllViews()
        {
            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackBtn);
            txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.relativeTopNav);
            MainLinearLyt = FindViewById<LinearLayout>(Resource.Id.MainLinearLyt);
            linearLayout1 = FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            SubmitResponse = FindViewById<TextView>(Resource.Id.Submit);
            txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // The back icon is a glyph in the FontAwesome typeface set just above, so it only
            // renders correctly with that font.
            txtBackIcon.Text = "\uF104";

        }

        private void EvaluationInformationView()
        {
            // Runs on the thread pool and is not awaited, so its result and any exception go
            // unobserved.
            Task.Run(async () =>
            {

                AnalyticsClient.Instance.TrackEvaluationQuestionClick(programItemId, _authToken, _appId);

            });
        }


        private void SetThemeColors()
        {
            try
            {
                // All five colours share one try block. The first colour that fails to parse stops
                // the rest, and those views keep their layout colours.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.PrimaryBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.PrimaryFontColor));
                txtHeading.SetTextColor(Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.PrimaryFontColor));
                SubmitResponse.SetTextColor(Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.CTAFontColor));
                SubmitResponse.Background.SetTint((int)Color.ParseColor(_eventInfoForTheming?.CustomBrandingTheme?.CTABackgroundColor));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }

        }
        //submit evaluation response
        public void SubmitBtnCode()
        {
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                        // Only non-whitespace answers are sent; with answers "4", "" and null, one
                        // question is posted.
                        List<EvaluationQuestions> questionWithAnswers = _evaluationQuestionList.Where(x => !string.IsNullOrWhiteSpace(x.Answer)).ToList();
                        var responseTable = await ProgramsAPI.GetInstance(Util.DBManagerParams).
                            PostEvaluationQuestionResponse(_authToken, questionWithAnswers, programItemId);

                        if(responseTable.Success)
                        {
                            if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                            {
                                // Points are recorded under the EvaluationQuestion action, keyed
                                // by the program item id as a string.
                                GamificationClass.Instance.SavePointsToDB((int)ActionSequence.EvaluationQuestion, _eventId, Convert.ToString(programItemId), true, 1);
                            }

                            // The threshold check runs whether or not gamification is enabled for
                            // the event.
                            if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                            {

                                CustomToastMessageRewards.DisplayRewardsToast(this);
                            }
                            CustomAndHudDialog.Shared.Dismiss();
                            // The thank-you dialog's callback is EvaluationStatus, which closes
                            // the screen when it gets true.
                            CallFinalMessage("Success");

                            // User state is pushed for this event only after a successful post,
                            // using the local state database and the configured state management
                            // URL.
                            IUserStateManagement stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(), Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_API_KEY"));
                            stateManager.PostStateEntityToServer(_authToken, _eventId);
                        }                        
                        else
                        {
                            // A response without Success is handled the same way as having no
                            // network.
                            ShowSubmitFailure();
                        }
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("error:" + ex.Message);
                            ShowSubmitFailure();
                        }
                    });
                }
                else
                {
                    ShowSubmitFailure();
                }


            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    SubmitButton.Enabled = true;
                    SubmitResponse.Enabled = true;
                    CustomAndHudDialog.Shared.Dismiss();
                    System.Console.WriteLine("error:" + ex.Message);
                });
            }
        }

        /// <summary>
        /// Callers run on background threads, so the UI updates are marshalled to the UI thread;
        /// re-enabling both controls lets the user retry.
        /// </summary>
        private void ShowSubmitFailure()
        {
            RunOnUiThread(() =>
            {
                SubmitButton.Enabled = true;
                SubmitResponse.Enabled = true;
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, Resource.String.network_error, ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// This class only ever passes "Success". Any other value shows the already-completed
        /// message instead, and both branches use EvaluationStatus as the callback.
        /// </summary>
        public void CallFinalMessage(string serviceStatus)
        {
            if (serviceStatus == "Success")
            {
                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thanks_for_response), Resources.GetString(Resource.String.your_response_msg), EvaluationStatus);
            }
            else
            {
                //Something Wrong Message
                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thanks_for_response), Resources.GetString(Resource.String.you_already_pleted_evaluation_msg), EvaluationStatus);


            }
        }

        /// <summary>
        /// When the callback gets true, the activity closes through OnBackPressed with the fade
        /// transition.
        /// </summary>
        public void EvaluationStatus(bool isClick)
        {

            if (isClick)
                OnBackPressed();
        }
        /// <summary>
        /// Does nothing in either case, so the user stays on the form with their entries kept.
        /// </summary>
        public void EvaluationFillBlank(bool isClick)
        {
            if (isClick)
            {
                // stay here user wiil fill the blanks
            } 
        }

        public override void OnBackPressed()
        {
            Finish();
            // The transition is applied straight after Finish, so closing the activity uses the
            // fade animations instead of the default.
            OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);

        }
        protected override void AttachBaseContext(Context @base)
        {
            // The base context is wrapped by LocaleHelper before the activity attaches it, so
            // resources are read through the context it returns.
            Context context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }


    }
}
