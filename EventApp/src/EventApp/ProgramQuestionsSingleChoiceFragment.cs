/*
 * Presents one single-choice program question as a list and posts the chosen option. OnCreate
 * loads any stored response for this program and question. OnCreateView reads the app id, auth
 * token and event id from secure storage, then builds the views, applies the event's branding
 * colors, sizes the title, fills the list (preselecting the stored option) and wires the clicks,
 * with an analytics call sent in the background. A tap clears every row's flag, marks the tapped
 * row and keeps its id as the only entry in selectedRows. Send checks for a selection and a
 * network, then posts on a worker thread behind a progress dialog and reports the outcome on the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AndroidX.Fragment.App;

using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EventApp.CustomAndHud;
using RenleDex.Standard.Model;
using AndroidX.AppCompat.App;
using EventApp.Core.HelperClasses.APICalls;

namespace EventApp
{
    public class ProgramQuestionsSingleChoiceFragment : Fragment
    {
        AppCompatActivity ctx;
        View rootView;

        LinearLayout ButtonLayout, HeaderLayout;
        TextView mTxtTopNavBackIcon, mTxtTopNavTitle;
        TextView mTxtQuestionIcon, mTxtQuestionTitle, mTxtAnonymous, mTxtSendResponse;
        NestedListView mlstOptions;
        BaseAdapter<DialogOptionBaseClass> adapter;
        /// <summary>
        /// Row view models for the list, added one per option in option order, so list position i
        /// is option i; Selected holds the strings "true" or "false".
        /// </summary>
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        /// <summary>
        /// Ids of chosen options; on this screen it holds at most one id, replaced on every tap.
        /// </summary>
        List<int> selectedRows = new List<int>();

        private ParticipantQuestions _programQuestion;
        private int _eventId;
        private int _programId;
        private string _authToken = string.Empty;
        private int _appId;
        /// <summary>
        /// Previously saved answer read in OnCreate; it stays null when none exists or the lookup
        /// throws.
        /// </summary>
        private ProgramQuestionResponse programQuestionResponse;

        public ProgramQuestionsSingleChoiceFragment()
        {
        }

        /// <summary>
        /// The question and program id arrive only through this constructor. With the parameterless
        /// one, _programQuestion is null, so OnCreate's lookup throws into its catch and
        /// SetRadioListView adds no rows.
        /// </summary>
        public ProgramQuestionsSingleChoiceFragment(ParticipantQuestions programQuestion, int programid)
        {
            _programQuestion = programQuestion;
            _programId = programid;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            // The host is cast without a check, so attaching to anything other than an
            // AppCompatActivity throws InvalidCastException.
            ctx = (AppCompatActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Looked up before the views exist so SetRadioListView can preselect the saved
                // option.
                programQuestionResponse = RenleDex.Standard.DB.ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestionResponse(_programId, _programQuestion.id);

            }
            catch (Exception e)
            {
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.layout_program_question_single_choice, container, false);

            try
            {
                // These blocking reads run on the UI thread. The token and event id must be loaded
                // before SetUIColors, the send handler and the analytics call use them.
                _appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                _authToken = EventApp.Core.HelperClasses.SecureStorageWrapper.Get(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                _eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;
                InitializeViews(rootView);
                SetUIColors();
                AdjustTitleSizing();
                SetRadioListView();
                AdjustClicks();
                // Analytics runs fire-and-forget on a pool thread; its outcome and any exception
                // are not observed here.
                Task.Run(() =>
                {
                    EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackProgramQuestionClick(_programId, _authToken, _appId);
                });
            }
            catch (Exception e)
            {
            }

            return rootView;
        }

        private void InitializeViews(View rootView)
        {
            try
            {
                HeaderLayout = rootView.FindViewById<LinearLayout>(Resource.Id.layout_top_nav);
                ButtonLayout = rootView.FindViewById<LinearLayout>(Resource.Id.layout_button);

                mTxtTopNavBackIcon = rootView.FindViewById<TextView>(Resource.Id.txtBackIcon);
                mTxtTopNavTitle = rootView.FindViewById<TextView>(Resource.Id.txtNavTitle);
                mTxtQuestionIcon = rootView.FindViewById<TextView>(Resource.Id.txt_icon);
                mTxtQuestionTitle = rootView.FindViewById<TextView>(Resource.Id.txt_title);
                mlstOptions = rootView.FindViewById<NestedListView>(Resource.Id.listOptions);
                mTxtSendResponse = rootView.FindViewById<TextView>(Resource.Id.buttonSend);
                mTxtAnonymous = rootView.FindViewById<TextView>(Resource.Id.txt_anonymous);

                // The icon fields use the icon typeface so the character codes assigned below draw
                // as glyphs.
                mTxtTopNavTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                mTxtTopNavBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mTxtQuestionIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mTxtQuestionTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);

                mTxtTopNavBackIcon.Text = "\uF104";
                mTxtQuestionIcon.Text = "\uF080";
                mTxtTopNavTitle.Text = Resources.GetString(Resource.String.my_request_title);
                // The title also serves as the icon's accessibility description, so screen readers
                // announce the question.
                mTxtQuestionTitle.Text = _programQuestion.questionTitle;
                mTxtQuestionIcon.ContentDescription = _programQuestion.questionTitle;





            }
            catch (Exception e)
            {
            }
        }

        private void SetUIColors()
        {
            try
            {
                // If the event has no row, the layout's default colors remain. A color string that
                // ParseColor rejects throws, and the catch skips the remaining color calls.
                var eventdetail = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                if (eventdetail != null)
                {
                    Util.StatusBarColor(ctx, eventdetail.CustomBrandingTheme, true);
                    HeaderLayout.SetBackgroundColor(Color.ParseColor(eventdetail.CustomBrandingTheme.PrimaryBackgroundColor));
                    // The button's existing background drawable is tinted rather than replaced.
                    ButtonLayout.Background.SetTint((int)Color.ParseColor(eventdetail.CustomBrandingTheme.CTABackgroundColor));
                    mTxtQuestionTitle.SetTextColor(Color.ParseColor(eventdetail.CustomBrandingTheme.PrimaryFontColor));
                    mTxtQuestionIcon.SetTextColor(Color.ParseColor(eventdetail.CustomBrandingTheme.PrimaryFontColor));
                    mTxtAnonymous.SetTextColor(Color.ParseColor(eventdetail.CustomBrandingTheme.PrimaryFontColor));
                    mTxtTopNavBackIcon.SetTextColor(Color.ParseColor(eventdetail.CustomBrandingTheme.PrimaryFontColor));
                    mTxtTopNavTitle.SetTextColor(Color.ParseColor(eventdetail.CustomBrandingTheme.PrimaryFontColor));
                    mTxtSendResponse.SetTextColor(Color.ParseColor(eventdetail.CustomBrandingTheme.CTAFontColor));
                }
            }
            catch (Exception e)
            {
            }
        }

        private void AdjustTitleSizing()
        {
            try
            {
                // Tablets get uniform auto-size from 20 to 35 in steps of 3, where unit 1 is
                // TypedValue's dip unit.
                if (Util.IsTablet(ctx))
                {
                    AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(mTxtQuestionTitle, 20, 35, 3, 1);
                }
                else
                {

                    // Post defers the sizing until the view has been laid out with its title text.
                    mTxtQuestionTitle.Post(() =>
                    {
                        var title = mTxtQuestionTitle.Text.ToString().Trim().Replace("\n", "");
                        var characterCount = title.Length;
                        var words = title.Split(' ');
                        float currentdensity = Resources.DisplayMetrics.Density;
                        var Lines = mTxtQuestionTitle.LineCount;
                        // Titles of 25 characters or fewer, counted after trimming and removing
                        // newlines, get a fixed 33 sp with 25 px top padding on the icon. On
                        // screens of density 2.0 or less this drops to 28 sp and 18 px; for
                        // example, a 20-character title on a density-3 device stays at 33 sp.
                        if (characterCount <= 25)
                        {
                            mTxtQuestionTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 33);
                            mTxtQuestionIcon.SetPadding(0, 25, 0, 0);
                            if (currentdensity <= 2.0)
                            {
                                mTxtQuestionTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 28);
                                mTxtQuestionIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(mTxtQuestionTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                            mTxtQuestionIcon.SetPadding(0, 17, 0, 0);
                            if (currentdensity <= 2.0)
                            {
                                mTxtQuestionIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(mTxtQuestionTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);

                        }
                    });
                }
            }
            catch (Exception e)
            {
            }
        }

        private void SetRadioListView()
        {
            try
            {
                if (_programQuestion != null)
                {
                    mTxtAnonymous.Visibility = _programQuestion.isAnonymous ? ViewStates.Visible : ViewStates.Gone;
                    // The null-conditional with == true treats a null option list like an empty
                    // one, leaving no rows and no adapter.
                    if (_programQuestion.programQuestionOptions?.Any() == true)
                    {
                        foreach (var option in _programQuestion.programQuestionOptions)
                        {
                            tableItems.Add(new DialogOptionBaseClass() { Id = option.Id, OptionTitle = option.OptionName, DialogueType = "Single", Selected = "false" });
                        }
                        if (programQuestionResponse != null)
                        {
                            // The stored OptionId is matched against the row ids and only the
                            // first match is marked. selectedRows is seeded with it, so pressing
                            // Send without tapping resubmits the saved choice.
                            var selectedOptionsViewModel = tableItems.Where(item => item.Id == programQuestionResponse.OptionId);
                            if (selectedOptionsViewModel != null && selectedOptionsViewModel.Any())
                            {
                                selectedOptionsViewModel.FirstOrDefault().Selected = "true";
                                selectedRows.Clear();
                                selectedRows.Add(programQuestionResponse.OptionId);
                            }

                        }

                        adapter = new DialogOptionListAdapter(ctx, tableItems, true);
                        mlstOptions.Adapter = adapter;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        private void AdjustClicks()
        {
            try
            {
                mTxtTopNavBackIcon.Click += (sender, e) =>
                {
                    ctx.OnBackPressed();
                };
                mlstOptions.ItemClick += (sender, e) =>
                {
                    try
                    {
                        var viewModel = tableItems[e.Position];
                        // Every flag is reset before the tapped row is marked. The bound is the
                        // option count, which equals tableItems.Count because one row was added
                        // per option.
                        for (int i = 0; i < _programQuestion.programQuestionOptions.Count; i++)
                        {
                            tableItems[i].Selected = "false";
                        }
                        adapter.NotifyDataSetChanged();
                        viewModel.Selected = "true";
                        adapter.NotifyDataSetChanged();

                        selectedRows.Clear();
                        // Replacing rather than appending keeps selectedRows to a single id.
                        selectedRows.Add(viewModel.Id);
                        // Announces the chosen option for accessibility users.
                        Util.AnnounceTheEvent(ctx, Resources.GetString(Resource.String.selected_response_title) + " " + viewModel.OptionTitle);
                    }
                    catch (Exception ex)
                    {
                    }
                };
                mTxtSendResponse.Click += (sender, e) =>
                {
                    // Posting needs both a selection and a network connection; each missing
                    // condition shows its own toast and nothing is sent.
                    if (selectedRows.Count > 0)
                    {
                        if (HelperClasses.Networking.IsNetworkAvailable(ctx))
                        {
                            SendChoiceQuestionResponse();
                        }
                        else
                        {
                            Toast.MakeText(ctx, Resources.GetString(Resource.String.no_internet_connection_error), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.select_one_option), ToastLength.Short).Show();
                    }
                };
            }
            catch (Exception e)
            {
            }
        }

        private void SendChoiceQuestionResponse()
        {
            try
            {
                // The progress dialog appears before the worker starts; the worker dismisses it
                // once the post finishes or fails.
                CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.submitting_title));
                Task.Run(async () =>
                {
                    try
                    {
                    ProgramQuestionResponse programQuestionResponse = new ProgramQuestionResponse();
                    programQuestionResponse.ProgramId = _programId;

                    if (selectedRows.Count >= 0)
                    {
                        // The single selected id becomes OptionId, and the same list is also sent
                        // as OptionIds.
                        int questionViewModel = selectedRows[0];

                        programQuestionResponse.ProgramQuestionId = _programQuestion.id;
                        programQuestionResponse.OptionId = questionViewModel;
                        programQuestionResponse.OptionIds = selectedRows;
                        programQuestionResponse.Text = string.Empty;
                        // Participant info is read at send time; its Id is passed with the post.
                        Participant participantInfo = EventApp.Core.HelperClasses.EventHelper.GetMyParticipantInfo();
                        var response = await RenleDex.Standard.Api.DialogueIngestorAPI.GetInstance(Util.DBManagerParams).PostProgramFeedback(_authToken, programQuestionResponse, participantInfo.Id);
                       
                        ((Android.App.Activity )ctx).RunOnUiThread(() =>
                        {
                            // On success the saved message is shown and the local user state is
                            // pushed to the server for this event. On failure the same dialog
                            // shows the failure text.
                            if (response.Success)
                            {
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.success), Resources.GetString(Resource.String.saved_successful), HandleClicked,true);
                                ((UserStateManagement.Standard.Interfaces.IUserStateManagement)new UserStateManagement.Standard.Helpers.StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new EventApp.Core.HelperClasses.UserStateAPI.UserStateLocalDB(), Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_KEY"))).PostStateEntityToServer(_authToken, this._eventId);

                            }
                            else
                            {
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.success), Resources.GetString(Resource.String.failed_testfeedback), HandleClicked, false);
                            }
                        });
                    }
                    }
                    catch (Exception ex)
                    {
                        ((Android.App.Activity)ctx).RunOnUiThread(() =>
                        {
                            // Any exception while building or posting the response ends in the
                            // failure dialog instead of leaving the worker.
                            DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.success), Resources.GetString(Resource.String.failed_testfeedback), HandleClicked, false);
                        });
                    }
                    // Reached after both the success and the failure path.
                    CustomAndHudDialog.Shared.Dismiss();
                });
            }
            catch (Exception e)
            {
                // Reached only if showing the dialog or starting the worker throws synchronously.
                CustomAndHudDialog.Shared.Dismiss();
            }
        }

        /// <summary>
        /// Callback from the result dialog. When isClick is true it pops this screen and sets an Ok
        /// result whose questionId extra carries this question's id for the caller.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.OnBackPressed();
                var selectedQuesId = _programQuestion.id;
                var data = new Android.Content.Intent();
                data.PutExtra("questionId", _programQuestion.id);
                ctx.SetResult(Android.App.Result.Ok, data);
            }
        }
    }
}
