/*
 * Hosts the activity feed screen and provides the text and dialog helpers its feed code calls.
 * OnCreate shows a wait dialog, then, on a background task, fills the inherited app, event,
 * participant and auth fields, either from intent extras or from saved preferences. Back on the UI
 * thread it may switch the database clients to a per-app file, records an analytics event, adds
 * the feed listing fragment and opens the menu. OpenParticipant forwards those same fields to the
 * participant details screen. The dialog helpers return tasks that finish when the user taps a
 * button.
 */
using System;
using System.Text;
namespace EventApp {
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using EventApp;
    using EventApp.CustomAndHud;
    using EventApp.Core.HelperClasses;
    using EventApp.DialogueViews;
    using RenleDex.Standard.Model;
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Exported = false, Theme = "@style/Theme.MyMaterialAppTheme")]
    public class ActivityFeedActivity : DrawerBaseActivity {
        /// <summary>
        /// Container view that holds the feed listing fragment; it is looked up on the UI thread
        /// after the intent values are loaded.
        /// </summary>
        private FragmentContainerView frameLayout;
        /// <summary>
        /// Seven distinct integer codes from 1 to 7. They are public and not const, so other code
        /// can read or change them.
        /// </summary>
        public int GET_POSTS = 4;
        public int COMMENT_UPDATE = 1;
        public int POST_DETAILS = 7;
        public int POST_UPDATE = 2;
        public int POST_ADDED = 5;
        public int POST_CANCEL = 6;
        public int POST_START = 3;
        /// <summary>
        /// Chooses how the back key is handled in OnKeyUp: when true it goes to OnBackPressed
        /// instead of popping the fragment back stack.
        /// </summary>
        public bool fromLeftMenu;
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_feed_layout);
            CustomAndHudDialog.Shared.Show(this, "Please wait...");
            Util.StatusBarColor(this, customBranding);
            // Intent and preference reads run off the UI thread, and the HUD shown above stays
            // visible meanwhile. Views and fragments are touched only inside RunOnUiThread below.
            Task.Run(async () => {
                _appId = Intent.GetIntExtra("_appId", 0);
                // A positive app id means the caller passed the full context in extras. Zero,
                // which is also the value when the extra is missing, falls back to the values
                // stored in preferences.
                if (_appId > 0) {
                    _eventId = Intent.GetIntExtra("_eventId", 0);
                    participantId = Intent.GetIntExtra("participantId", 0);
                    _participantGroups = Intent.GetStringExtra("participantGroups");
                    _authToken = Intent.GetStringExtra("_authToken");
                    _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
                    _currentEventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");
                    _myParticipantInfo = Util.GetObject<Participant>(Intent, "_myParticipantInfo");
                } else {
                    await GetValuesFromPrefsAsync();
                }
                // Event code and branding are copied only when event info was found, so both keep
                // their previous values otherwise.
                if (_currentEventInfo != null) {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }
                RunOnUiThread(() => {
                    try {
                        // The database file name is set before the clients are disposed and
                        // fetched again. Any instance made afterward is therefore created after
                        // the name changed. APIClient is then given the fresh SQLClient instance.
                        if (Core.Utils.IsLauncherApp()) {
                            Core.HelperClasses.DBFactory.db_file = string.Format("EventApp_{0}_{1}.sqlite", 56, _appId);
                            RenleDex.Standard.DB.RenleDexSQLClient.Dispose();
                            APIClient.DisposeInstance();
                            Core.HelperClasses.ChatSQLClient.DisposeSQLClient();
                            SQLClient.DisposeSQLClient();
                            APIClient.getInstance()._sqlClient = SQLClient.getInstance();
                            Core.HelperClasses.ChatSQLClient.getInstance();
                        }
                        frameLayout = FindViewById<FragmentContainerView>(Resource.Id.nav_host_fragment_container);
                        // If the auth token is null, ToString throws here. The catch below then
                        // shows the message as a toast, and the fragment is not added.
                        Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackActivityFeedLoading(_authToken.ToString(), _eventId, _appId);

                        // A saved state is present only when Android recreates the activity, and
                        // the fragment manager then restores the fragment itself. Adding it again
                        // would stack a second copy.
                        if (savedInstanceState == null) {
                            AndroidX.Fragment.App.Fragment fragment = new ActivityFeedListingFragment();
                            this.SupportFragmentManager
                                .BeginTransaction()
                                .Add(Resource.Id.nav_host_fragment_container, fragment)
                                .SetMaxLifecycle(fragment, AndroidX.Lifecycle.Lifecycle.State.Resumed)
                                .Commit();
                        }
                        Menu_Open();
                    } catch(Exception ex) {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                });
            });
        }
        /// <summary>
        /// Only defers to the base class. No feed state is saved, so recreation relies on the
        /// fragment manager restoring the fragment.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
        }
        /// <summary>
        /// Keys other than Back go straight to the base class. A Back press either goes to
        /// OnBackPressed, pops one fragment, or, when the back stack is empty, falls through to the
        /// base handling.
        /// </summary>
        public override bool OnKeyUp(Keycode keyCode, KeyEvent e) {
            if(keyCode != Keycode.Back) {
                return base.OnKeyUp(keyCode, e);
            }
            if(fromLeftMenu) {
                OnBackPressed();
            } else {
                if(keyCode == Keycode.Back && SupportFragmentManager.BackStackEntryCount > 0) {
                    SupportFragmentManager.PopBackStack();
                } else {
                    return base.OnKeyUp(keyCode, e);
                }
            }
            // The back key was handled above; returning false does not pass it to base handling.
            return false;
        }
        /// <summary>
        /// Opens the participant details screen for one participant. It passes the current app,
        /// event and auth context plus fixed IndexId, SlideType and comeFrom extras, and uses a
        /// right-to-left slide animation.
        /// </summary>
        public void OpenParticipant(int ParticipantId) {
            Intent ActivityFeedToParticipantSlide_Intent = new Intent(this, typeof(ParticipantDetailsSlideActivity));
            Util.PutObject(ActivityFeedToParticipantSlide_Intent, "applicationInfo", _applicationInfo);
            Util.PutObject(ActivityFeedToParticipantSlide_Intent, "_currentEventInfo", _currentEventInfo);
            ActivityFeedToParticipantSlide_Intent.PutExtra("IndexId", 0);
            ActivityFeedToParticipantSlide_Intent.PutExtra("_appId", _appId);
            ActivityFeedToParticipantSlide_Intent.PutExtra("_eventId", _eventId);
            ActivityFeedToParticipantSlide_Intent.PutExtra("_authToken", _authToken);
            ActivityFeedToParticipantSlide_Intent.PutExtra("ParticipantId", ParticipantId);
            ActivityFeedToParticipantSlide_Intent.PutExtra("SlideType", "WithOutSearch");
            ActivityFeedToParticipantSlide_Intent.PutExtra("comeFrom", "Feedclick");
            this.StartActivity(ActivityFeedToParticipantSlide_Intent);
            this.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

        }
        /// <summary>
        /// Uses the singular word when the count ends in 1, except exactly 11. For example, 1, 21
        /// and 111 get "like", while 0, 2 and 11 get "likes".
        /// </summary>
        public string GetLikesCountFormatted(int likesCount) {
            if(likesCount % 10 == 1 && likesCount != 11) {
                return likesCount.ToString() + " " + Resources.GetString(Resource.String.like);
            } else {
                return likesCount.ToString() + " " + Resources.GetString(Resource.String.likes);
            }
        }
        /// <summary>
        /// Same ending-in-1 rule as the likes text: 31 gets "comment", 11 gets "comments".
        /// </summary>
        public string GetCommentsCountFormatted(int commentsCount) {
            if(commentsCount % 10 == 1 && commentsCount != 11) {
                return commentsCount.ToString() + " " + Resources.GetString(Resource.String.comment);
            } else {
                return commentsCount.ToString() + " " + Resources.GetString(Resource.String.comments);
            }
        }
        /// <summary>
        /// Type 1 is treated as likes and type 2 as comments; any other type returns just the name.
        /// The count is reduced by one because the named person is one of them. For example, "Sam"
        /// with 3 likes gives "Sam and 2 others".
        /// </summary>
        public string GetFeedInteractionString(string latestParticipantName, int peopleCount, int commentTypeId) {
            string noOfPeople;
            if(commentTypeId == 1) {
                if(peopleCount == 1) {
                    noOfPeople = latestParticipantName + " " + Resources.GetString(Resource.String.hasLiked);
                } else {
                    peopleCount--;
                    noOfPeople = latestParticipantName + " " + Resources.GetString(Resource.String.and) + " " + peopleCount.ToString() + " " + Resources.GetString(Resource.String.others);
                }
            } else if(commentTypeId == 2) {
                if(peopleCount == 1) {
                    noOfPeople = latestParticipantName + " " + Resources.GetString(Resource.String.hasCommented);
                } else {
                    peopleCount--;
                    // No space is inserted before the othersCommented text, so any spacing has to
                    // come from that string resource.
                    noOfPeople = latestParticipantName + " " + Resources.GetString(Resource.String.and) + " " + peopleCount.ToString() + Resources.GetString(Resource.String.othersCommented);
                }
            } else {
                noOfPeople = latestParticipantName;
            }
            return noOfPeople;
        }
        /// <summary>
        /// Picks one unit by elapsed time from DateTime.Now. More than 365 days gives whole years
        /// (800 days gives 2), and 8 to 365 days gives whole weeks. Seven days or less gives
        /// minutes, hours or days. A future time yields a negative span and returns "just now".
        /// </summary>
        public string GetTimeSinceLastPost(DateTime lastPost) {
            TimeSpan timeSpan = DateTime.Now - lastPost;
            if(timeSpan.Days > 365) {
                int y = timeSpan.Days / 365;
                if(y % 10 == 1 && y != 11) {
                    return Resources.GetString(Resource.String.AgoTime) + y.ToString() + " " + Resources.GetString(Resource.String.year);
                } else {
                    return Resources.GetString(Resource.String.AgoTime) + y.ToString() + " " + Resources.GetString(Resource.String.years);
                }
            } else if(timeSpan.Days > 7) {
                int w = timeSpan.Days / 7;
                // Week counts of 8 to 13 days divide to 1 and take the singular word, while 14
                // days gives 2 weeks.
                if(w > 1) {
                    return Resources.GetString(Resource.String.AgoTime) + w.ToString() + " " + Resources.GetString(Resource.String.weeks);
                } else {
                    return Resources.GetString(Resource.String.AgoTime) + w.ToString() + " " + Resources.GetString(Resource.String.week);
                }
            } else {
                if(timeSpan < TimeSpan.FromMinutes(1)) {
                    return Resources.GetString(Resource.String.justNow);
                }
                // Minutes and Hours are the components of the span, not totals. For example, 90
                // minutes falls to the hour branch and shows 1.
                if(DateTime.Now - lastPost < TimeSpan.FromHours(1)) {
                    return Resources.GetString(Resource.String.AgoTime) + timeSpan.Minutes.ToString() + " " + Resources.GetString(Resource.String.minute);
                } else if(DateTime.Now - lastPost < TimeSpan.FromDays(1)) {
                    return Resources.GetString(Resource.String.AgoTime) + timeSpan.Hours.ToString() + " " + Resources.GetString(Resource.String.hour);
                } else {
                    // Reached for 1 to 7 days, and always uses the singular day string, even for
                    // several days.
                    return Resources.GetString(Resource.String.AgoTime) + timeSpan.Days.ToString() + " " + Resources.GetString(Resource.String.day);
                }
            }
        }

        /// <summary>
        /// Shows a list dialog and returns a task that finishes with the tapped item's text, or
        /// with the cancel text. The caller can await it until the user picks.
        /// </summary>
        public Task<string> DisplayCustomActionSheet(string title, string cancel, string destruction, params string[] buttons) {
            var tcs = new TaskCompletionSource<string>();
            var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialog);
            builder.SetTitle(title);
            builder.SetNegativeButton(cancel, (sender, args) => {
                tcs.SetResult(cancel);
            });
            var allButtons = new string[buttons.Length];
            for(int i = 0; i < buttons.Length; i++) {
                allButtons[i] = buttons[i];
            }
            // args.Which is the position of the tapped item in the list, so it indexes buttons
            // directly.
            builder.SetItems(buttons, (sender, args) => {
                tcs.SetResult((buttons[args.Which]));
            });
            var dialog = (Dialog)builder.Create();
            // The window is sized to wrap content before Show, so the dialog is only as big as its
            // title and items.
            dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            dialog.Show();
            return tcs.Task;
        }

        /// <summary>
        /// Single-button alert. The returned task finishes when that button is tapped, and the
        /// button text is stored only as the task's hidden result.
        /// </summary>
        public Task DisplayCustomAlert(string title, string message, string cancel) {
            var tcs = new TaskCompletionSource<string>();
            var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialog);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton(cancel, (sender, args) => {
                tcs.SetResult(cancel);
            });
            var dialog = (Dialog)builder.Create();
            dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            dialog.Show();
            return tcs.Task;
        }

        /// <summary>
        /// Two-button confirm. The task finishes with true for accept and false for cancel, so
        /// callers can await the user's choice.
        /// </summary>
        public Task<bool> DisplayCustomAlert(string title, string message, string accept, string cancel) {
            var tcs = new TaskCompletionSource<bool>();
            var builder = new AlertDialog.Builder(this, Resource.Style.AlertDialog);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton(accept, (sender, args) => {
                tcs.SetResult(true);
            });
            builder.SetNegativeButton(cancel, (sender, args) => {
                tcs.SetResult(false);
            });
            var dialog = (Dialog)builder.Create();
            dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            dialog.Show();
            return tcs.Task;
        }

    }
}
