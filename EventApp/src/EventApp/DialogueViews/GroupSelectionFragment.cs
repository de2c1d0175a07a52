/*
 * Shows one group-selection question inside GroupSelectionActivity, lets the user pick a single
 * option and sends that choice to the server before moving on. OnCreateView restores the question
 * from saved state if present, then runs InitViews, BindViews (which creates the adapter),
 * BindData, GetQuestionOptionsFromDB (which fills that adapter) and SubscribeButtonClicks, in that
 * order. The click handlers and the background post share three things: the question object, the
 * option list given to the adapter and the selected option. The host activity drives navigation
 * through its Next, Previous, Done and Cancel calls. When the host's _fromProfile flag is set, the
 * fragment acts as a single submit/back form that returns the question id as the activity result;
 * otherwise it is one step in a sequence with a progress bar, Skip and Done.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Ixvovik.Android.Activity;
using Ixvovik.Android.Adapter;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.DialogueViews
{
    public class GroupSelectionFragment : Fragment
    {
        /// <summary>
        /// Bundle key under which the whole question is stored as JSON so it survives re-creation
        /// of the fragment.
        /// </summary>
        const string CONTENT_KEY = "GroupSelections";
        ConstraintLayout NextButtonLayout, ErrorConstraintLayout;
        TextView NextButton, SkipButton, PreviousButton;
        TextView QuestionTextView, ErrorTextView;
        RecyclerView OptionsRecyclerView;
        GroupSelectionListAdapter GroupSelectionListAdapter;
        GroupSelections groupSelections;
        ProgressBar QuestionProgressBar, SubmitProgressBar;
        List<GroupSelectionOptions> _groupSelectionOptionList;
        GroupSelectionActivity _ctx;
        /// <summary>
        /// Static, so one value is shared by every instance. BindData shows it on the progress bar
        /// and compares it with 100, the value used for the last question.
        /// </summary>
        public static int Progress { get; internal set; }
        bool _isLastItem;
        /// <summary>
        /// Static and shared by all instances. BindData resets it to false for each bound question;
        /// expiry and DisableQuestion set it to true.
        /// </summary>
        public static bool isOptionDisable;
        /// <summary>
        /// The option that was selected when Next or Skip was tapped. The background post reads its
        /// Id after the click handler has returned.
        /// </summary>
        GroupSelectionOptions _selectedOption;
        /// <summary>
        /// Used when Android re-creates the fragment. groupSelections then stays null until
        /// OnCreateView reads it back from the saved bundle.
        /// </summary>
        public GroupSelectionFragment() { }
        public GroupSelectionFragment(GroupSelections groupSelections)
        {
            this.groupSelections = groupSelections;
        }

        /// <summary>
        /// Needs a non-null question. The three flags are written separately as well as inside the
        /// JSON, and OnCreateView writes them back over the deserialized copy.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(groupSelections));
            outState.PutInt("AnswredOptionId", groupSelections.AnswredOptionId);
            outState.PutBoolean("AllOptionsIsDisable", groupSelections.AllOptionsIsDisable);
            outState.PutBoolean("IsSkippedQuestion", groupSelections.IsSkippedQuestion);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is Activity)
            {
                // The cast throws if the host activity is not a GroupSelectionActivity. BindData
                // and every click handler rely on _ctx being set here.
                _ctx = (GroupSelectionActivity)context;
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null parent, so the root's layout parameters from the XML are not
            // applied against the container.
            View view = inflater.Inflate(Resource.Layout.fragment_group_selection, null);

            if (savedInstanceState is not null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(CONTENT_KEY))
            {
                // Replaces whatever the constructor supplied with the saved copy; every later step
                // reads this.groupSelections.
                var groupSelections = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(GroupSelections)) as GroupSelections;
                var AnswredOptionId = savedInstanceState.GetInt("AnswredOptionId", 0);
                var AllOptionsIsDisable = savedInstanceState.GetBoolean("AllOptionsIsDisable", false);
                var IsSkippedQuestion = savedInstanceState.GetBoolean("IsSkippedQuestion", false);

                this.groupSelections = groupSelections;
                this.groupSelections.AnswredOptionId = AnswredOptionId;
                this.groupSelections.AllOptionsIsDisable = AllOptionsIsDisable;
                this.groupSelections.IsSkippedQuestion = IsSkippedQuestion;
            }

            // The order matters: BindViews creates the adapter that GetQuestionOptionsFromDB
            // fills, and BindData reads _ctx and groupSelections before any handler is attached.
            InitViews(view);
            BindViews();
            BindData();
            GetQuestionOptionsFromDB();
            SubscribeButtonClicks();
            return view;
        }

        /// <summary>
        /// e is the clicked position in _groupSelectionOptionList. Disabled options are ignored;
        /// otherwise exactly the clicked option becomes selected and Next is enabled. For example,
        /// with options whose Ids are 5, 7 and 9, a tap at position 1 selects Id 7 and clears 5 and
        /// 9. Select changes the existing option objects, so the list built by ToList holds the
        /// same objects, and NotifyDataSetChanged asks the adapter to redraw.
        /// </summary>
        private void GroupSelectionListAdapter_ItemClick(object sender, int e)
        {
            var item = _groupSelectionOptionList[e];

            if (!item.IsDisable)
            {
                _groupSelectionOptionList = _groupSelectionOptionList.Select(x =>
                {
                    if (x.Id == item.Id)
                    {
                        x.IsSelected = true;
                        SetNextButtonState(true);
                    }
                    else
                    {
                        x.IsSelected = false;
                    }
                    return x;
                }).ToList();

                GroupSelectionListAdapter.NotifyDataSetChanged();
            }
        }

        private void InitViews(View view)
        {
            NextButtonLayout = view.FindViewById<ConstraintLayout>(Resource.Id.NextButtonLayout);
            ErrorConstraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.ErrorConstraintLayout);
            OptionsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.OptionsRecyclerView);
            NextButton = view.FindViewById<TextView>(Resource.Id.NextButton);
            SkipButton = view.FindViewById<TextView>(Resource.Id.SkipButton);
            PreviousButton = view.FindViewById<TextView>(Resource.Id.PreviousButton);
            QuestionTextView = view.FindViewById<TextView>(Resource.Id.QuestionTextView);
            ErrorTextView = view.FindViewById<TextView>(Resource.Id.ErrorTextView);
            QuestionProgressBar = view.FindViewById<ProgressBar>(Resource.Id.GroupSelectionProgressBar);
            SubmitProgressBar = view.FindViewById<ProgressBar>(Resource.Id.groupselection_se_prog);
        }
        private void BindViews()
        {
            try
            {
                // Blocks on the async storage and database calls. Any failure, including a
                // branding colour that Color.ParseColor cannot read, lands in the catch below.
                // The adapter is created before the theming, so later calls to it work even if
                // the theming below fails.
                GroupSelectionListAdapter = new GroupSelectionListAdapter();
                OptionsRecyclerView.SetAdapter(GroupSelectionListAdapter);

                GroupSelectionListAdapter.ItemClick += GroupSelectionListAdapter_ItemClick;

                int eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
                EventSQLClient eventSQLClient = EventSQLClient.GetInstance(Util.DBManagerParams);
                var eventItem = eventSQLClient.GetEventFromEventList(eventId).Result;

                // When no matching event is found, the buttons and progress bars keep their layout
                // colours.
                if (eventItem is not null)
                {
                    //Next button text color and background color based on scheme
                    NextButton.SetTextColor(Color.ParseColor(eventItem.CustomBrandingTheme.CTAFontColor));
                    NextButtonLayout.Background.SetTint(Color.ParseColor(eventItem.CustomBrandingTheme.CTABackgroundColor));

                    SkipButton.SetTextColor(Color.ParseColor(eventItem.CustomBrandingTheme.CTABackgroundColor));
                    PreviousButton.SetTextColor(Color.ParseColor(eventItem.CustomBrandingTheme.CTABackgroundColor));
                    // With a light primary background, the spinner takes the background colour and
                    // the progress fill takes the font colour; with a dark background the two are
                    // swapped.
                    if (!Util.IsColorDark(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        SubmitProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor));
                        QuestionProgressBar.ProgressTintList = ColorStateList.ValueOf(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryFontColor));
                    }
                    else
                    {
                        SubmitProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryFontColor));
                        QuestionProgressBar.ProgressTintList = ColorStateList.ValueOf(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor));
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Alpha 255 is fully opaque; 95 dims the button background to about 37 percent while it is
        /// disabled.
        /// </summary>
        private void SetNextButtonState(bool isEnabled)
        {
            NextButtonLayout.Background.SetAlpha(isEnabled ? 255 : 95);
            NextButtonLayout.Enabled = isEnabled;
        }

        /// <summary>
        /// Does nothing if the question is null. Next starts disabled and is enabled only by a
        /// selection, either restored from the database or tapped by the user.
        /// </summary>
        private void BindData()
        {
            if (groupSelections is not null)
            {
                QuestionTextView.Text = groupSelections.Title;

                PreviousButton.Visibility = ViewStates.Visible;
                SetNextButtonState(false);

                isOptionDisable = false;

                if (_ctx._fromProfile) // From profile is true means its coming from the event's user profile 
                {
                    SkipButton.Visibility = ViewStates.Gone;
                    QuestionProgressBar.Visibility = ViewStates.Gone;
                    NextButton.Text = GetString(Resource.String.str_submit).ToUpper();
                    PreviousButton.Text = GetString(Resource.String.str_back).ToUpper();
                    PreviousButton.SetCompoundDrawables(null, null, null, null);
                    // An expired question, whose AvailableTillUTC is earlier than the current UTC
                    // time, locks the options, keeps Submit disabled and shows the expiry message.
                    // A null deadline never expires.
                    if (groupSelections.AvailableTillUTC is not null && groupSelections.AvailableTillUTC < DateTime.UtcNow)
                    {
                        isOptionDisable = true;
                        SetNextButtonState(false); // disable the next button
                        ErrorConstraintLayout.Visibility = ViewStates.Visible;
                        ErrorTextView.Text = GetString(Resource.String.str_grp_option_expairy_msg);
                    }
                }
                else
                {
                    QuestionProgressBar.SetProgress(Progress, false);
                    // In flow mode, Skip is shown only for optional questions.
                    SkipButton.Visibility = groupSelections.IsRequired ? ViewStates.Gone : ViewStates.Visible;
                    NextButton.Text = GetString(Resource.String.str_Next).ToUpper();

                    // Item1 is compared as a 1-based position against the last position in Item2.
                    // For example, (3, 3) marks the last question, relabels Next as Done and fills
                    // the bar to 100, while (1, 3) hides Previous.
                    var position = _ctx.GetPosition();
                    if (position.Item1 == position.Item2)
                    {
                        _isLastItem = true;
                        NextButton.Text = GetString(Resource.String.str_Done).ToUpper();
                        if (Progress != 100)
                        {
                            QuestionProgressBar.SetProgress(100, false);
                        }
                    }

                    if (position.Item1 == 1)
                    {
                        PreviousButton.Visibility = ViewStates.Gone;
                    }
                }
            }
        }
        /// <summary>
        /// Marks the option that matches the stored answer as selected; if no option matches,
        /// nothing is selected. In flow mode an existing answer enables Next right away, while in
        /// profile mode Submit stays disabled until the user taps an option. In both modes the loop
        /// stops at the first match.
        /// </summary>
        private void GetQuestionOptionsFromDB()
        {
            _groupSelectionOptionList = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionOptions(groupSelections.Id);

            foreach (var item in _groupSelectionOptionList)
            {
                if (item.Id == groupSelections.AnswredOptionId)
                {

                    item.IsSelected = true;
                    if (!_ctx._fromProfile)
                    {
                        SetNextButtonState(true);
                        break;
                    }
                    break;

                }
            }

            // Needs the adapter created in BindViews. The list passed here is the one the click
            // handlers later search for the selected option.
            GroupSelectionListAdapter.updateList(_groupSelectionOptionList);
        }

        private void SubscribeButtonClicks()
        {
            // Only the first selected option counts. With nothing selected and the options not all
            // disabled, the tap does nothing.
            NextButtonLayout.Click += (sender, e) =>
            {
                _selectedOption = _groupSelectionOptionList.FirstOrDefault(option => option.IsSelected);

                // When every option is full or the question has been disabled, Next only navigates
                // and never posts.
                if (groupSelections.AllOptionsIsDisable) // if max users has reached then just skip it through next button and move the user to next question
                {
                    // ctx._fromProfile is true means its coming from the event's user profile 
                    if (_ctx._fromProfile)
                    {
                        SendIntentToProfile();
                        _ctx.CancelButtonClick();
                    }
                    else if (_isLastItem)
                    {
                        _ctx.DoneButtonClick();
                    }
                    else
                    {
                        _ctx.NextButtonClick();
                    }

                    return;
                }

                if (_selectedOption is not null)
                {
                    // Re-submitting the answer that is already saved skips the network call; in
                    // flow mode it moves on through NextButtonClick.
                    if (_selectedOption.Id == groupSelections.AnswredOptionId)
                    {
                        if (_ctx._fromProfile)
                        {
                            SendIntentToProfile();
                            _ctx.CancelButtonClick();
                        }
                        else
                        {
                            _ctx.NextButtonClick();
                        }
                    }
                    else
                        PostQuestionResponse();
                }
            };

            SkipButton.Click += (sender, e) =>
            {
                // The skip is recorded in the local database before anything else, even when an
                // answer already exists.
                GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).UpdateIsSkippedQuestion(groupSelections.Id);
                _selectedOption = _groupSelectionOptionList.FirstOrDefault(option => option.IsSelected);
                // An unsaved choice is rolled back to the saved answer before leaving. For
                // example, with a saved answer of Id 7 and a tapped Id 9, Skip clears 9 and
                // selects 7 again. If no saved answer matches, only the new choice is cleared.
                if (_selectedOption is not null)
                {
                    if (_selectedOption.Id != groupSelections.AnswredOptionId)
                    {
                        var currentSelected = _groupSelectionOptionList.FirstOrDefault(x => x.Id == _selectedOption.Id);
                        var previouslySelected = _groupSelectionOptionList.FirstOrDefault(x => x.Id == groupSelections.AnswredOptionId);

                        if (currentSelected is not null) currentSelected.IsSelected = false;

                        if (previouslySelected is not null) previouslySelected.IsSelected = true;

                        GroupSelectionListAdapter.NotifyDataSetChanged();
                    }
                }

                // Skip never posts; it only advances, and on the last question it finishes through
                // DoneButtonClick.
                if (_isLastItem)
                {
                    _ctx.DoneButtonClick();
                }
                else
                {
                    _ctx.NextButtonClick();
                }
            };

            PreviousButton.Click += (sender, e) =>
            {
                // In profile mode, Previous is labelled Back and returns Ok with the question id
                // before cancelling.
                if (_ctx._fromProfile)
                {
                    SendIntentToProfile();
                    _ctx.CancelButtonClick();
                }
                else
                {
                    _ctx.PreviousButtonClick();
                }
            };
        }
        /// <summary>
        /// Each caller follows this with CancelButtonClick. The result carries only the question id
        /// under "groupSelectionsId", not the chosen option.
        /// </summary>
        public void SendIntentToProfile()
        {
            Intent intent = new Intent();
            intent.PutExtra("groupSelectionsId", groupSelections.Id);
            _ctx.SetResult(Result.Ok, intent);
        }

        /// <summary>
        /// Hides Next and shows the spinner, then posts on a background task. Views are only
        /// touched through RunOnUiThread. Exceptions thrown inside the task are caught inside it,
        /// because the task is never awaited and the catch below does not see them.
        /// </summary>
        private void PostQuestionResponse()
        {
            // Without a network nothing is posted. The retry dialog calls HandleSendResponse,
            // which posts again on retry.
            if (Networking.IsNetworkAvailable(Context))
            {
                NextButton.Visibility = ViewStates.Invisible;
                SubmitProgressBar.Visibility = ViewStates.Visible;
                // Disabling the layout blocks further Next taps while the post is pending;
                // HandelViewsVisibility or the success path enables it again.
                NextButtonLayout.Enabled = false;

                try
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                        GroupSelectionRequest request = new GroupSelectionRequest()
                        {

                            ParticipantId = _ctx.participantInfo.Id,
                            QuestionId = groupSelections.Id,
                            SelectedOptionId = _selectedOption.Id
                        };

                        // The response is a GroupSelections on success, a ProblemDetails when the
                        // server rejects the choice, or null.
                        var response = await GroupSelectionAPI.GetInstance(Util.DBManagerParams).ValidateandPostGroupSelectionResponse(_ctx._authToken, request);

                        if (response is not null)
                        {
                            // check the response weather its postsucessfull
                            if (response is GroupSelections)
                            {
                                // Recording the new answer means a later Next with the same option
                                // takes the no-post path. The options are read again from the
                                // database, and the selection is set on that fresh copy before it
                                // replaces the shared list.
                                groupSelections.AnswredOptionId = _selectedOption.Id;
                                var groupSelctionOptions = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionOptions(groupSelections.Id);
                                var currentSelectedOption = groupSelctionOptions.FirstOrDefault(options => options.Id == _selectedOption.Id);
                                if (currentSelectedOption is not null) currentSelectedOption.IsSelected = true;
                                _groupSelectionOptionList = groupSelctionOptions;

                                _ctx.RunOnUiThread(() =>
                                {
                                    EventApp.CustomView.RewardsToastMessages.CustomToastMessageRewards.DisplayDialogueToast(_ctx, "\uf00c", Resources.GetString(Resource.String.str_succesfully_subscribed));

                                    if (_ctx._fromProfile) // From profile is true means its coming from the event's user profile 
                                    {
                                        SendIntentToProfile();
                                        _ctx.CancelButtonClick();
                                    }
                                    else
                                    {
                                        GroupSelectionListAdapter.updateList(_groupSelectionOptionList);
                                        if (_isLastItem)
                                        {
                                            _ctx.DoneButtonClick();
                                        }
                                        else
                                        {
                                            _ctx.NextButtonClick();
                                        }
                                    }

                                    // Restored even after navigating, so the button is usable if
                                    // this fragment is shown again.
                                    NextButtonLayout.Enabled = true;
                                    SubmitProgressBar.Visibility = ViewStates.Invisible;
                                    NextButton.Visibility = ViewStates.Visible;
                                });
                            }
                            else
                            {
                                var problemDetailResponse = response as ProblemDetails;
                                if (problemDetailResponse is not null)
                                {
                                    // Refreshes the question from the server. The UI-thread block
                                    // then reads it from the local database and replaces
                                    // groupSelections before updating the views.
                                    await GroupSelectionAPI.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestionById(_ctx._authToken, groupSelections.Id, _ctx._eventId);

                                    _ctx.RunOnUiThread(() =>
                                    {
                                        groupSelections = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestion(_ctx._eventId, groupSelections.Id);

                                        HandelViewsVisibility();
                                        // The server's Detail text is matched against the enum
                                        // member names.
                                        if (problemDetailResponse.Detail == GroupSelectionErrorType.seatpercategoryfull.ToString()) // max users is reached
                                        {
                                            // The options count as all disabled only when the list
                                            // is non-empty and every option is seat-limited with
                                            // zero seats left. For example, three limited options
                                            // with 0, 0 and 2 seats left keep the question open,
                                            // while 0, 0 and 0 close it.
                                            if ((groupSelections.GroupSelectionOptions is not null && groupSelections.GroupSelectionOptions.Any()) && groupSelections.GroupSelectionOptions.Where(x => x.IsLimitSeat && x.SeatsLeft == 0).ToList().Count == groupSelections.GroupSelectionOptions.Count)
                                            {
                                                groupSelections.AllOptionsIsDisable = true;
                                            }

                                            var list = groupSelections.GroupSelectionOptions;
                                            // Deleted options are hidden, unless every option is
                                            // deleted, in which case the full list is shown.
                                            var nonDeletedOptions = list.Where(x => !x.IsDeleted).ToList();

                                            if (nonDeletedOptions is not null && nonDeletedOptions.Any())
                                            {
                                                _groupSelectionOptionList = nonDeletedOptions;
                                            }
                                            else
                                            {
                                                _groupSelectionOptionList = list;
                                            }

                                            GroupSelectionListAdapter.updateList(_groupSelectionOptionList);

                                            // The no-slots message appears only when all options
                                            // are full; otherwise only the refreshed list changes.
                                            if (groupSelections.AllOptionsIsDisable)
                                            {
                                                ErrorConstraintLayout.Visibility = ViewStates.Visible;
                                                ErrorTextView.Text = GetString(Resource.String.str_no_more_slots_available);
                                            }
                                        }
                                        else if (problemDetailResponse.Detail == GroupSelectionErrorType.validationfailed.ToString()) // validation failed
                                        {
                                            ErrorTextView.Text = GetString(Resource.String.str_grp_option_expairy_msg);
                                            DisableQuestion();
                                        }
                                        else if (problemDetailResponse.Detail == GroupSelectionErrorType.optionnotfound.ToString())// option is deleted
                                        {
                                            ErrorTextView.Text = GetString(Resource.String.str_grp_operation_not_found);
                                            DisableQuestion();
                                        }
                                    });
                                }

                            }
                        }
                        else
                        {
                            // A null response shows the option-not-found text and a generic toast,
                            // and restores Next.
                            _ctx.RunOnUiThread(() =>
                            {
                            ErrorConstraintLayout.Visibility = ViewStates.Visible;
                            HandelViewsVisibility();
                            ErrorTextView.Text = GetString(Resource.String.str_grp_operation_not_found);

                            EventApp.CustomView.RewardsToastMessages.CustomToastMessageRewards.DisplayDialogueToast(_ctx, "\uf00d", Resources.GetString(Resource.String.str_something_went_wrong));
                            });
                        }
                        }
                        catch (Exception ex)
                        {
                            // Any failure inside the task ends here, and Next is restored on the
                            // UI thread.
                            Console.WriteLine("An Exception occured in PostQuestionResponse " + ex?.Message);
                            _ctx.RunOnUiThread(() =>
                            {
                                ErrorConstraintLayout.Visibility = ViewStates.Visible;
                                HandelViewsVisibility();
                                ErrorTextView.Text = GetString(Resource.String.str_grp_operation_not_found);
                            });
                        }
                    });
                }
                catch (Exception ex)
                {
                    ErrorConstraintLayout.Visibility = ViewStates.Visible;
                    HandelViewsVisibility();
                    ErrorTextView.Text = GetString(Resource.String.str_grp_operation_not_found);

                    Console.WriteLine("An Exception occured in PostQuestionResponse " + ex?.Message);
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(_ctx, Resources.GetString(Resource.String.str_btn_retry), Resources.GetString(Resource.String.str_back), Resources.GetString(Resource.String.str_text_no_network), HandleSendResponse);
            }
        }

        /// <summary>
        /// Clears the current selection and sets AllOptionsIsDisable, so the next tap on Next goes
        /// straight to the navigation branch instead of posting. For example, after the server
        /// rejects an expired question, Next simply moves on.
        /// </summary>
        private void DisableQuestion()
        {
            isOptionDisable = true;
            groupSelections.AllOptionsIsDisable = true; // is needed when user comes through profile to activity flow this will be using when selecting a radio button

            _selectedOption = _groupSelectionOptionList.FirstOrDefault(option => option.IsSelected);

            if (_selectedOption is not null)
                _selectedOption.IsSelected = false;

            GroupSelectionListAdapter.NotifyDataSetChanged();
            ErrorConstraintLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Undoes the loading state set at the start of PostQuestionResponse: Next becomes visible
        /// and enabled, and the spinner is hidden.
        /// </summary>
        private void HandelViewsVisibility()
        {
            NextButtonLayout.Enabled = true;
            SubmitProgressBar.Visibility = ViewStates.Invisible;
            NextButton.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Callback for the no-network dialog. Only true posts again; false leaves the question as
        /// it is.
        /// </summary>
        public void HandleSendResponse(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    PostQuestionResponse();
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
    }
}
