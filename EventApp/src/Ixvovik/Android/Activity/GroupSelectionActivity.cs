/*
 * Runs a step-by-step group selection questionnaire for the current app and event. On creation it
 * reads the app id, event id and auth token from secure storage and launch flags from the Intent,
 * styles the screen from the stored application record, then picks which questions to show and
 * loads them into a ViewPager2 that cannot be swiped. The internal button handlers move between
 * pages and keep the static GroupSelectionFragment.Progress in step, while GetPosition reports the
 * current page. Done refreshes the participant from the API, then either returns to the start page
 * or goes on to interests, depending on how the screen was opened.
 */
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Bumptech.Glide;
using Android.Content;

using EventApp;
using EventApp.Adapter;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.DialogueViews;
using EventApp.HelperClasses;

using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

using Exception = System.Exception;
using Task = System.Threading.Tasks.Task;
using Android.Views;

namespace Ixvovik.Android.Activity
{
    [global::Android.App.Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/TransparentStatusBar", Exported = false)]
    public class GroupSelectionActivity : FragmentActivity
    {
        /// <summary>
        /// Sent with both API calls in DoneButtonClick; stays empty if the storage read fails.
        /// </summary>
        internal string _authToken = string.Empty;

        private ConstraintLayout ParentView;
        private TextView Header;
        private ImageView BackgroundImage;
        private ViewPager2 ViewPager;

        /// <summary>
        /// One pager page per entry; when it stays empty no adapter is bound at all.
        /// </summary>
        private List<GroupSelections> _groupSelectionQuestions = [];

        private GroupSelectionPagerAdapter PagerAdapter;

        internal int _appId;
        internal int _eventId;
        /// <summary>
        /// Zero-based index of the page last moved to; GetPosition reports it one-based.
        /// </summary>
        internal int _position;
        /// <summary>
        /// Fixed step added or removed per page move, equal to 100 divided by the question count.
        /// </summary>
        internal int _progressBarProgress;
        internal int _questionId;
        /// <summary>
        /// Set when opened to edit one question; it limits the data to that question and makes Back
        /// do nothing.
        /// </summary>
        internal bool _fromProfile;
        /// <summary>
        /// Cold start and menu refresh both send Done straight back to the start page after
        /// clearing unanswered dialogues.
        /// </summary>
        internal bool _coldStart;
        internal bool _fromMenuRefresh;

        internal Participant participantInfo;
        internal ApplicationInformation _applicationInformation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_group_selection);

            // Storage values are read first because BindViews and GetDataFromDataBase depend on
            // _appId and _eventId; any exception skips the remaining steps and is only logged,
            // leaving an unpopulated screen.
            try
            {
                // Each .Result blocks the UI thread until the storage read finishes.
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                // Defaults to 0 when absent; it is only used when ComeFromProfile is true.
                _questionId = Intent.GetIntExtra("QuestionId", 0);
                _fromProfile = Intent.GetBooleanExtra("ComeFromProfile", false);
                _coldStart = Intent.GetBooleanExtra("ColdStart", false);
                _fromMenuRefresh = Intent.GetBooleanExtra("MenuRefresh", false);
                participantInfo = EventHelper.GetMyParticipantInfo();

                InitViews();
                BindViews();
                GetDataFromDataBase();

                // Binding only with at least one question also keeps the Count divisor in
                // BindViewPager above zero.
                if (_groupSelectionQuestions?.Any() == true)
                {
                    BindViewPager();
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception stackTrace: " + e.StackTrace);
            }
        }

        private void InitViews()
        {
            ParentView = FindViewById<ConstraintLayout>(Resource.Id.parentView);
            Header = FindViewById<TextView>(Resource.Id.header);
            BackgroundImage = FindViewById<ImageView>(Resource.Id.backgroundImage);
            ViewPager = FindViewById<ViewPager2>(Resource.Id.viewpager);
        }

        private void BindViews()
        {
            try
            {
                // When no record is found for _appId, the layout's own colours stay in place.
                _applicationInformation = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
                int eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                if (_applicationInformation != null)
                {
                    // A background image takes priority: the image is shown, the header turns
                    // white and the stored colours are ignored.
                    if (!string.IsNullOrEmpty(_applicationInformation.startBackgroundImageUri))
                    {
                        BackgroundImage.Visibility = ViewStates.Visible;
                        Header.SetTextColor(Util.GetColorEx(this, Resource.Color.startpage_header_white));
                        Glide.With(this).Load(_applicationInformation.startBackgroundImageUri).Into(BackgroundImage);
                    }
                    else
                    {
                        // The default colour is set first so that it remains when the stored
                        // colours are missing or both black.
                        ParentView.SetBackgroundColor(Util.GetColorEx(this, Resource.Color.startpage_backgroundColor));
                        if (_applicationInformation.startBackgroundColor.IsValidString() && _applicationInformation.startForegroundColor.IsValidString())
                        {
                            // Custom colours apply unless both are exactly "#000000"; one
                            // non-black value is enough. ParseColor throws on a malformed string,
                            // which lands in the catch below.
                            if (!_applicationInformation.startBackgroundColor.Equals("#000000")
                                || !_applicationInformation.startForegroundColor.Equals("#000000"))
                            {
                                ParentView.SetBackgroundColor(global::Android.Graphics.Color.ParseColor(_applicationInformation.startBackgroundColor));
                                Header.SetTextColor(global::Android.Graphics.Color.ParseColor(_applicationInformation.startForegroundColor));
                            }
                        }
                        Util.StatusBarColorLightDarkMode(this);
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception stackTrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Chooses the questions by launch mode. From the profile, the single requested question is
        /// appended. On a cold start, the helper filters with no date. Otherwise, it filters
        /// against the stored last-modified date.
        /// </summary>
        private void GetDataFromDataBase()
        {
            List<GroupSelections> allGroupSelectionQuestions = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestions(_eventId);
            if (_fromProfile) //when we came from profile
            {
                GroupSelections groupSelectionTopQuestion = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestion(_eventId, _questionId);
                _groupSelectionQuestions.Add(groupSelectionTopQuestion);
            }
            else if (_coldStart) //When user came for the first time after onboarding questions and interests and no group selection question is given
            {
                _groupSelectionQuestions = GroupSelectionHelper.GetAvailableGroupSelectionQuestions(allGroupSelectionQuestions, null);
            }
            else //When user came from where's hot to group selection screen
            {
                string lastDownloadDate = SecureStorageWrapper.Get(
                    SecureStorageWrapper.GetFormattedKey(_appId, _eventId, "GroupSelectionLastModifiedDate")).Result;
                DateTime? lastDownloadDateForGroupSelection = null;
                if (lastDownloadDate.IsValidString())
                {
                    // Parsed with the current culture; an unparseable value throws here and
                    // reaches OnCreate's catch.
                    lastDownloadDateForGroupSelection = DateTime.Parse(lastDownloadDate);
                }
                _groupSelectionQuestions = GroupSelectionHelper.GetAvailableGroupSelectionQuestions(allGroupSelectionQuestions, lastDownloadDateForGroupSelection);
            }
        }

        private void BindViewPager()
        {
            PagerAdapter = new GroupSelectionPagerAdapter(this, _groupSelectionQuestions);
            ViewPager.Adapter = PagerAdapter;
            // Pages can only change through the button handlers below.
            ViewPager.UserInputEnabled = false; //to disable swipe on viewpager2
            _position = 0;
            ViewPager.SetCurrentItem(_position, true);
            // Integer division: with 3 questions the step is 33, so Progress reads 33 on the first
            // page and 66 and 99 after two Next clicks.
            _progressBarProgress = 100 / _groupSelectionQuestions.Count;
            GroupSelectionFragment.Progress = _progressBarProgress;
        }

        internal void NextButtonClick()
        {
            // Moves forward one page without animation and adds one step to the shared progress.
            if (ViewPager.CurrentItem < _groupSelectionQuestions.Count)
            {
                _position = ViewPager.CurrentItem + 1;
                ViewPager.SetCurrentItem(_position, false);
                GroupSelectionFragment.Progress = GroupSelectionFragment.Progress + _progressBarProgress;
            }
        }

        internal void PreviousButtonClick()
        {
            // Does nothing on the first page, so Previous never subtracts more steps than Next has
            // added.
            if (ViewPager.CurrentItem > 0)
            {
                _position = ViewPager.CurrentItem - 1;
                ViewPager.SetCurrentItem(_position, false);
                GroupSelectionFragment.Progress = GroupSelectionFragment.Progress - _progressBarProgress;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // The activity runs on the context returned by LocaleHelper rather than the one
            // supplied.
            Context context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }

        internal Tuple<int, int> GetPosition()
        {
            // For example, on the first page of 4 questions this returns (1, 4).
            return new Tuple<int, int>( _position +1, _groupSelectionQuestions.Count );
        }

        internal void DoneButtonClick()
        {
            // Without a network the method only shows a toast.
            bool isConnected = Networking.IsNetworkAvailable(this);
            if (isConnected)
            {
                _ = Task.Run(async () =>
                {
                    // ContinueWith runs whether or not the call succeeded, and its result is not
                    // read here. UI work is moved back to the main thread with RunOnUiThread.
                    await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken, _eventId).ContinueWith(response =>
                    {
                        RunOnUiThread(() =>
                        {
                            if (_coldStart || _fromMenuRefresh)
                            {
                                // Removes the event's unanswered dialogues and resets its dialogue
                                // timestamp to a fixed early value before the start page opens
                                // with the slider shown.
                                DialogueSQLClient.GetInstance(Util.DBManagerParams).DeleteUnAnsweredDialgouesForEvent(_eventId);
                                DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateDialogueDatetime(_eventId, new DateTime(2000, 1, 1));
                                EventApp.Core.Utils.showSlider = true;
                                StartActivity(Util.NavigateStartPage(this, string.Empty, string.Empty, string.Empty, string.Empty));
                            }
                            else
                            {
                                _ = Task.Run(async () =>
                                {
                                    // In any other mode the event's interests are fetched;
                                    // task1.Result rethrows if that call faulted.
                                    await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetInterests(_authToken, _eventId).ContinueWith(task1 =>
                                    {
                                        List<Interest> interestsList = task1.Result;

                                        RunOnUiThread(() =>
                                        {
                                            // Finishing first keeps this screen out of the back
                                            // stack. If there are interests, InterestActivity
                                            // opens; otherwise the start page opens with
                                            // "AddEvent".
                                            Finish();
                                            if (interestsList?.Any() == true)
                                            {
                                                StartActivity(typeof(InterestActivity));
                                            }
                                            else
                                            {
                                                EventApp.Core.Utils.showSlider = true;
                                                StartActivity(Util.NavigateStartPage(this, "AddEvent", string.Empty, string.Empty, string.Empty));
                                            }
                                            OverridePendingTransition(Resource.Animation.activity_fade_in, Resource.Animation.activity_fade_out);
                                        });
                                    });
                                });
                            }
                        });
                    });
                });
            }
            else
            {
                Toast.MakeText(this, GetString(Resource.String.no_internet_connection_trylater), ToastLength.Short).Show();
            }
        }

        internal void CancelButtonClick()
        {
            Finish();
            // Closes without sending anything, using the popup-close animation pair.
            OverridePendingTransition(Resource.Animation.close_popup_fragment_enter_animation, Resource.Animation.close_popup_fragment_exit_animation);
        }

        public override void OnBackPressed()
        {
            // When opened from the profile, Back is swallowed. Otherwise the default back runs and
            // FinishAffinity also closes the activities below this one in the task.
            if (!_fromProfile)
            {
                base.OnBackPressed();
                this.FinishAffinity();
            }
        }
    }
}
