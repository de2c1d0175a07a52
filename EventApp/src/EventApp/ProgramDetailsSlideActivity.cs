/*
 * Shows one event's programs as a swipeable pager of ProgramFragment pages, with a top bar for
 * back, favourite and add-to-calendar. OnCreate first awaits GetValuesFromPrefsAsync, which loads
 * ids, the token and records from secure storage and the local database. It then runs InitViews,
 * GetData, ButtonClicks, SetUpViewPager and UpdateActivityUI in that order, and each step relies
 * on the ones before it. The pager callbacks keep _programId, _viewPagerposition and
 * _leftPagePosition in step with the visible page, and the favourite icon follows that page. When
 * opened from a reminder, it checks online whether the event still exists.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using AndroidUri = Android.Net.Uri;
using Application = Android.App.Application;
using Debug = System.Diagnostics.Debug;
using Path = System.IO.Path;
using Stream = System.IO.Stream;
using EventApp.Core.HelperClasses;
using EventApp.Core;
using Android.Widget;
using EventApp.Core.HelperClasses.APICalls;

namespace EventApp
{
    /// <summary>
    /// Portrait-only activity that also acts as its own ViewPager page-change listener, so the
    /// three page callbacks near the end receive the pager events.
    /// </summary>
    [Activity(Label = "ProgramDetails", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class ProgramDetailsSlideActivity : FragmentActivity, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Last page reported by OnPageSelected. It stays -1 until the first selection, and
        /// OnPageScrollStateChanged uses that value to skip its work.
        /// </summary>
        public int _viewPagerposition = -1;
        /// <summary>
        /// Page that was selected before the current one. Its fragment timer is stopped once
        /// scrolling settles.
        /// </summary>
        private int _leftPagePosition = -1;
        /// <summary>
        /// Filtered programs that back the adapter. Index i here is pager page i, which is how
        /// positions are turned into program ids.
        /// </summary>
        private List<ProgramItems> programList = new List<ProgramItems>();
        public ProgramFragmentAdapter _fragmentAdapter;
        /// <summary>
        /// Program record last fetched from the database. The calendar dialog and the
        /// MEETING_REQUEST permission result both add this same item.
        /// </summary>
        private ProgramItems ProgramListItem;
        public ViewPager _viewPager;
        private RelativeLayout RelativeTopNav;
        private TextView txtBackIcon, txt_program_favicon, txt_program_addcalendaricon;
        private string ActivityType, StartDate;
        private bool comefromReminder;
        /// <summary>
        /// Request codes that OnRequestPermissionsResult compares to choose between the calendar
        /// follow-up and the scanner follow-up.
        /// </summary>
        private const int MEETING_REQUEST = 22;
        private const int SCANNER_REQUEST = 7;
        /// <summary>
        /// Page to open first. It comes from the intent, and GetData overrides it when _programId
        /// is found in programList.
        /// </summary>
        public int IndexId;
        /// <summary>
        /// Id of the program on screen. It starts from the intent and is rewritten as pages scroll.
        /// </summary>
        public int _programId;
        /// <summary>
        /// Static copy of this activity's task id, set in OnCreate so it can be read without an
        /// instance.
        /// </summary>
        public static int MyTaskId;
        bool isScrolling;
        internal bool CustomCategoryAPIProgress = false;
        public int _eventId, _appId, participantId;
        public ApplicationInformation _applicationInfo;
        public string _authToken;
        public string _privateEventCode;
        public AllEvents _currentEventInfo;
        public Participant _myParticipantInfo;
        /// <summary>
        /// Participant's group string. Every program query passes it so the lists are limited to
        /// programs visible to those groups.
        /// </summary>
        protected string _participantGroups;
        /// <summary>
        /// Only forwards to base. The new intent's extras are not read, so the shown program does
        /// not change.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        /// <summary>
        /// Each load feeds the next. _eventId needs _appId, the event code needs the event record,
        /// and the groups need the participant's Id. An exception stops the remaining loads and is
        /// only logged, so later fields keep their defaults, such as null or 0.
        /// </summary>
        public async Task GetValuesFromPrefsAsync()
        {
            try
            {
                _appId = await SecureStorageWrapper.GetCurrentAppId();
                _eventId = await SecureStorageWrapper.GetEventId(_appId);
                _authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, SecureStorageEnum.AuthToken.ToString()));
                _currentEventInfo = await RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId);
                _privateEventCode = _currentEventInfo.EventCode;
                _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId);
                participantId = await SecureStorageWrapper.GetParticipantId(_appId);
                // Runs GetMyParticipantInfo through Task.Run, so it executes on a pool thread
                // rather than the calling thread.
                _myParticipantInfo = await Task.Run(() => EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId));
                _participantGroups = await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, _myParticipantInfo.Id);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetValuesFromPrefsAsync: " + ex.Message);
            }
        }

        /// <summary>
        /// Async void lifecycle method. The layout is set synchronously, and everything after the
        /// await runs once the stored values are loaded.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must come before SetContentView, because window features cannot be requested after
            // content is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.SlidingProgramTab);
            Util.StatusBarColor(this, _currentEventInfo?.CustomBrandingTheme, true);
            // Awaited before the try block because GetData, SetUpViewPager and UpdateActivityUI
            // all read the ids, token and groups that it fills.
            await GetValuesFromPrefsAsync();


            try
            {
                MyTaskId = TaskId;
                // Missing extras give 0, so without ProgramId no program matches and IndexId keeps
                // its own extra or 0.
                _programId = Intent.GetIntExtra("ProgramId", 0);
                IndexId = Intent.GetIntExtra("IndexId", 0);
                ActivityType = Intent.GetStringExtra("ActivityType");
                Title = Intent.GetStringExtra("Title");
                StartDate = Intent.GetStringExtra("StartDate");

                // The flag arrives as a string, so a missing or unparsable value leaves
                // comefromReminder false.
                bool.TryParse(Intent.GetStringExtra("CameFromReminder"), out comefromReminder);
                // Views come first because later steps touch them. GetData must fill programList
                // and IndexId before the adapter is built and the pager is positioned.
                InitViews();
                GetData();
                ButtonClicks();
                SetUpViewPager();
                UpdateActivityUI();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error message" + ex.Message);
            }
        }

        /// <summary>
        /// Picks programList by ActivityType, then finds the intent's program in it. For example,
        /// with ids [5, 9, 12] and _programId 9, IndexId becomes 1. If the id is not found, IndexId
        /// keeps its intent value. An unmatched ActivityType leaves programList empty.
        /// </summary>
        private void GetData()
        {
            List<ProgramItems> _changedprogramlist = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListWithParticipantGroups(_eventId, _participantGroups);

            if (ActivityType == ActivityTypes.ProgramMain.ToString())
            {
                // Main list: only programs with no track, whether the track is null or empty.
                programList = _changedprogramlist.Where(x => x.Track == "" || x.Track == null).ToList();
            }
            else if (ActivityType == ActivityTypes.ProgramTrack.ToString())
            {
                // Track list: Title carries the track name. StartDate is parsed with
                // Convert.ToDateTime under the current culture and compared by date only, so any
                // time of day on that date matches.
                programList = _changedprogramlist.Where(x => x.Track == Title && x.StartDate.Date == Convert.ToDateTime(StartDate).Date).ToList();
            }
            else if (ActivityType == ActivityTypes.MyProgram.ToString())
            {
                programList = _changedprogramlist.Where(x => x.MyProgram).ToList();
            }
            else if (ActivityType == ActivityTypes.ProgramFiltered.ToString())
            {
                // Filtered list: the stored selected-tags JSON is read synchronously through
                // Result and passed to a separate query that already applies the groups.
                string tagsJson = global::EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(global::EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(_appId, SecureStorageEnum.SelectedTags.ToString())).Result;
                programList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListByTagsWithParticipantGroups(_eventId, tagsJson, _participantGroups);
            }
            var eventsIndex = programList.FindIndex(x => x.Id == _programId);
            if (eventsIndex > -1)
            {
                IndexId = eventsIndex;
            }

        }

        /// <summary>
        /// Finds the top-bar views, assigns icon-font glyphs and colours, and applies feature
        /// flags. The favourite glyph is based on the intent's _programId, because the pager has
        /// not scrolled yet.
        /// </summary>
        private void InitViews()
        {
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            _viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            txt_program_favicon = FindViewById<TextView>(Resource.Id.txt_program_favicon);
            txt_program_addcalendaricon = FindViewById<TextView>(Resource.Id.txt_program_addcalendaricon);


            // The icon font is needed so the escape-code glyph texts below render as icons.
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txt_program_addcalendaricon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txt_program_favicon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);


            txtBackIcon.Text = "\uf104";
            txt_program_addcalendaricon.Text = "\uF271";
            SetColor();
            txt_program_addcalendaricon.Visibility = ViewStates.Visible;
            // The feature flag decides the final visibility: the calendar icon is hidden unless
            // Utils.EnableAddProgramToCalendar is set.
            txt_program_addcalendaricon.Visibility = Utils.EnableAddProgramToCalendar ? ViewStates.Visible : ViewStates.Gone;
            txt_program_favicon.Visibility = Utils.EnableMyProgram ? ViewStates.Visible : ViewStates.Gone;
            var isMyPrgm = ProgramSQLClient.GetInstance(Util.DBManagerParams).IsMyProgram(_programId, _eventId);
            // Same two glyph codes that the favourite click handler labels as favourite and not
            // favourite.
            txt_program_favicon.Text = isMyPrgm ? "\uf02e" : "\uf097";
        }

        /// <summary>
        /// Applies the event's branding colours to the bar and icons. It does nothing when there is
        /// no event info. A colour string that Color.ParseColor rejects is logged, and the
        /// remaining views keep their layout colours.
        /// </summary>
        private void SetColor()
        {
            try
            {
                if (_currentEventInfo != null)
                {
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    txt_program_favicon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    txt_program_addcalendaricon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void ButtonClicks()
        {
            txt_program_favicon.Click += Txt_program_favicon_Click;

            txtBackIcon.Click += (sender, e) =>
            {
                OnBackPressed();
            };

            // Looks up the current page's program from the database at click time and stores it in
            // ProgramListItem. That makes the OK action and any later MEETING_REQUEST result add
            // the same item.
            txt_program_addcalendaricon.Click += (sender, e) =>
            {
                ProgramListItem = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(programList[_viewPager.CurrentItem].Id, _eventId);

                AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetTitle("");
                alertDialog.SetMessage("Add program to calendar");
                // Cancel is the neutral button and OK is the positive button. Only OK calls
                // AddtoCalendar, and its exceptions are logged.
                alertDialog.SetButton3(GetString(Resource.String.lbl_cancel), (s, args) =>
                {
                    alertDialog.Dismiss();
                });
                alertDialog.SetButton(GetString(Resource.String.lbl_ok), (s, args) =>
                {
                    try
                    {
                        AddtoCalendar.AddEventoCalendar(this, ProgramListItem);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error message" + ex.Message);
                    }
                });
                alertDialog.Show();
            };
        }

        /// <summary>
        /// The adapter gets the same list and context the activity holds. Registering this activity
        /// as listener wires up OnPageScrolled, OnPageScrollStateChanged and OnPageSelected.
        /// </summary>
        private void SetUpViewPager()
        {
            _fragmentAdapter = new ProgramFragmentAdapter(SupportFragmentManager, programList, ActivityType, _appId, _authToken, _currentEventInfo, _eventId, _myParticipantInfo, _participantGroups);
            _viewPager.Adapter = _fragmentAdapter;
            _viewPager.AddOnPageChangeListener(this);
        }
        /// <summary>
        /// Returns whatever unreadCountAsync reports for the current _programId under the channel
        /// type string "public_without_membership".
        /// </summary>
        public async Task<bool> HandleChatAsync()
        {
            var noOfUnread = await EventHelper.unreadCountAsync("public_without_membership", _programId);
            return noOfUnread;
        }
        /// <summary>
        /// Jumps to IndexId with smooth scrolling. Only when the network is available and the
        /// activity came from a reminder does it query the current event in the background.
        /// </summary>
        public void UpdateActivityUI(bool reDraw = false)
        {
            _viewPager.SetCurrentItem(IndexId, true);

            if (global::EventApp.HelperClasses.Networking.IsNetworkAvailable(this) && comefromReminder)
            {
                Task.Run(async () =>
                {
                    AllEvents eventInformationResponse = await EventsAPI.GetInstance(Util.DBManagerParams).GetCurrentEventInformation(_authToken, _privateEventCode);
                    // A null response or an Id of 0 is treated as no answer, and nothing changes.
                    if (eventInformationResponse != null && eventInformationResponse.Id > 0)
                    {
                        if (eventInformationResponse.IsArchived == true || eventInformationResponse.IsDeleted == true)
                        {
                            // For an archived or deleted event, the event's stored reminder value
                            // is set to "0" and comefromReminder is cleared. The dialog's result
                            // then goes to HandleEveClicked.
                            global::EventApp.HelperClasses.AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(_eventId), SecureStorageEnum.MyProgramReminders.ToString()), "0");
                            comefromReminder = false;
                            DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.lbl_ok), Resources.GetString(Resource.String.this_event_no_longer_available), HandleEveClicked);
                        }
                    }
                });

            }

        }

        /// <summary>
        /// Captures the current page's fragment before the background work, then reads the
        /// favourite state and record for _programId. On the UI thread it flips the icon, sends
        /// analytics and calls ChangeMyProgram with the old state, so true means the program was a
        /// favourite and is being removed.
        /// </summary>
        private void Txt_program_favicon_Click(object sender, EventArgs e)
        {
            var fragment = _fragmentAdapter.GetItem(_viewPager.CurrentItem) as ProgramFragment;
            Task.Run(() =>
            {
                bool isMyProgram = ProgramSQLClient.GetInstance(Util.DBManagerParams).IsMyProgram(_programId, _eventId);
                ProgramListItem = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(_programId, _eventId);
                RunOnUiThread(new Action(() =>
                {
                    if (isMyProgram)
                    {
                        txt_program_favicon.Text = "\uF097"; //Not Favourite
                        AnalyticsForTrackRemoveFromMyProgram(_programId);
                        fragment.ChangeMyProgram(true, this, ProgramListItem);
                    }
                    else
                    {
                        txt_program_favicon.Text = "\uF02E"; //Favourite
                        AnalyticsForTrackAddToMyProgram(_programId);
                        fragment.ChangeMyProgram(false, this, ProgramListItem);
                    }
                }));
            });
        }

        /// <summary>
        /// Fire-and-forget analytics call. No caller waits on the task or sees its exceptions.
        /// </summary>
        private void AnalyticsForTrackRemoveFromMyProgram(int programId)
        {
            Task.Run(() =>
            {
                EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackRemoveFromMyProgram(programId, _authToken, _appId);
            });
        }


        private void AnalyticsForTrackAddToMyProgram(int programId)
        {
            Task.Run(() =>
            {
                EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackAddToMyProgram(programId, _authToken, _appId);
            });

        }

        /// <summary>
        /// Only a true click acts: it deletes the local event, resets the stored global event id to
        /// "0" and the code to empty, and opens AddEventActivity. This activity is not finished
        /// here.
        /// </summary>
        public void HandleEveClicked(bool isClick)
        {
            if (isClick)
            {
                EventSQLClient.GetInstance(Util.DBManagerParams).DeleteEvent(_eventId);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, SecureStorageEnum.GlobalEventId.ToString()), "0");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, SecureStorageEnum.GlobalEventCode.ToString()), string.Empty);

                StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
            }
        }

        /// <summary>
        /// Sets Result.Ok for a caller waiting on a result, then finishes with a slide-out
        /// transition.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Ok);
            Finish();
            OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_right);
        }

        /// <summary>
        /// Util.IsShowOkDialogOnScannerClose is a shared static flag. It is cleared right after
        /// showing, so the message appears once per time it is set.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (Util.IsShowOkDialogOnScannerClose)
            {
                ShowOkDialog(Resources.GetString(Resource.String.attendee_already_completed_the_action_the_scanned_code_is_tied_to));
                Util.IsShowOkDialogOnScannerClose = false;
            }
        }

        /// <summary>
        /// The dialog is not cancelable, so only OK closes it. OK also dismisses the shared
        /// CustomAndHudDialog progress overlay.
        /// </summary>
        private void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(this).Create();
            adDialog.SetTitle("");
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(Resources.GetString(Resource.String.lbl_ok), (s, args) =>
            {
                RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHudDialog.Shared.Dismiss();
                });
            });
            //Show the alert dialog
            adDialog.Show();
        }



        /// <summary>
        /// Scanner request: the scanner opens only if no result is Denied. For example, [Granted,
        /// Denied] sends the user to settings, and an empty array counts as granted because the
        /// flag starts true. Meeting request: the first result must be Granted. Any other code goes
        /// to base.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {

            if (requestCode == SCANNER_REQUEST)
            {
                bool flag = true;
                foreach (var item in grantResults)
                {
                    if (item == Android.Content.PM.Permission.Denied)
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    Intent intent = new Intent(this, typeof(QRScannerActivity));
                    intent.PutExtra("EntityId", _programId);
                    intent.PutExtra("EventId", _eventId);
                    intent.PutExtra("OverrideBackButton", true);
                    intent.PutExtra("WebAccess", true);
                    intent.PutExtra("WebAccessModule", "ProgramVirtualMeeting");
                    intent.PutExtra("Title", Resources.GetString(Resource.String.monitor_attendance_participation));
                    // A null event code is sent as an empty string, so the scanner always receives
                    // the extra.
                    if (string.IsNullOrEmpty(_privateEventCode))
                    {
                        intent.PutExtra("EventCode", string.Empty);
                    }
                    else
                    {
                        intent.PutExtra("EventCode", _privateEventCode);
                    }

                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.camera_permission_used_to_scan_a_barcode_from_the_session));
                }

            }
            else if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted && requestCode == MEETING_REQUEST)
            {
                AddtoCalendar.AddEventoCalendar(this, ProgramListItem);
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }


        /// <summary>
        /// Called repeatedly while dragging, with the left-most visible page. Mid-swipe, _programId
        /// can therefore point at the page being left, and OnPageScrollStateChanged corrects it
        /// once scrolling stops.
        /// </summary>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            _programId = programList[position].Id;

            var fragment = _fragmentAdapter.InstantiateItem(_viewPager, position) as ProgramFragment;
        }

        //Changing Favourite Through Swapping
        public void OnPageScrollStateChanged(int state)
        {
            // Acts only when scrolling has settled and at least one page has been selected.
            if (state == ViewPager.ScrollStateIdle && _viewPagerposition >= 0)
            {
                var fragment = _fragmentAdapter.InstantiateItem(_viewPager, _viewPagerposition) as ProgramFragment;
                if (_viewPager.CurrentItem == _viewPagerposition)
                {
                    // Resets to the not-favourite glyph first, then switches to favourite only if
                    // the background check finds the program is one. This way the previous page's
                    // state is never shown.
                    txt_program_favicon.Text = "\uF097";
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        if (fragment.IsProgramFavourite())
                        {
                            RunOnUiThread(new Action(() =>
                            {
                                txt_program_favicon.Text = "\uF02E";
                            }));
                        }
                    });

                }
                // Stops the previous page's timer, disposes it and nulls it, so leaving a page
                // does not keep its timer running or dispose it twice.
                if (_leftPagePosition >= 0)
                {
                    var leftFragment = _fragmentAdapter.InstantiateItem(_viewPager, _leftPagePosition) as ProgramFragment;
                    if (leftFragment._timer != null)
                    {
                        leftFragment._timer.Stop();
                        leftFragment._timer.Dispose();
                        leftFragment._timer = null;
                    }
                }
                // Resyncs _programId to the settled page, then lets that page refresh its chat
                // state.
                _programId = programList[_viewPagerposition].Id;
                fragment.HandleChat();
            }

        }

        /// <summary>
        /// Shifts the positions along. For example, moving from page 0 to page 1 gives
        /// _leftPagePosition 0 and _viewPagerposition 1.
        /// </summary>
        public void OnPageSelected(int position)
        {
            _leftPagePosition = _viewPagerposition;
            _viewPagerposition = position;

        }

        /// <summary>
        /// Wraps the base context through LocaleHelper before the activity uses it, so resource
        /// strings resolve in the locale it applies.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            var context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }
}
