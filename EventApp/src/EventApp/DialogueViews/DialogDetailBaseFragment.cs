/*
 * Shows a pager of dialogue items inside DialogActivity, in one of two modes: a survey mode built
 * from one parent item whose child questions are loaded from the local database, or a list mode
 * given the whole top-level list and the id of the item to open first. OnCreateView restores the
 * chosen mode from a saved bundle, loads survey children when needed, and then InitViews finds the
 * views, applies event branding, binds the pager and wires the back and access-code buttons.
 * Public methods expose the page counter, next and previous paging, gamification rewards and the
 * survey answered state to code holding the fragment. The _isSurvey flag decides which fields are
 * saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.Gamification;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Models;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.ViewModels.EventHub;
using Newtonsoft.Json;
using EventApp.Core.HelperClasses;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using EventApp.Core.HelperClasses.UserStateAPI;
using AndroidX.CardView.Widget;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Android.Text;
using System.Text.RegularExpressions;
using AndroidX.ViewPager2.Widget;
using EventApp.Adapter;
using AndroidX.Core.Widget;
using static Android.Content.Res.Resources;
using Notification = RenleDex.Standard.Model.Notification;
namespace EventApp.DialogueViews
{
	public class DialogDetailBaseFragment : Fragment
    {
        /// <summary>
        /// Passed to the state manager when posting user state, and saved and restored with the
        /// bundle in both modes.
        /// </summary>
        public string AuthToken = string.Empty;

        View AccessCodeLayout;
        Button AccessCodeSubmitButton;
        EditText AccessCodeEditText;
        TextView TxtBackIcon;
        TextView TxtHeading;
        TextView CodeIcon;
        AndroidX.CardView.Widget.CardView AccesscardView;
        ConstraintLayout MainConstraintLayout;
        ViewPager2 ViewPager;

        /// <summary>
        /// Items shown by the pager: in survey mode getSurvey rebuilds it from the database,
        /// otherwise it comes from the constructor or is restored from JSON.
        /// </summary>
        public List<DialogueItemModel> DialogueTopLevelList;

        /// <summary>
        /// Survey parent item, set only in survey mode; InitViews and BindViewPager test it for
        /// null to choose survey behaviour.
        /// </summary>
        public DialogueItemModel DialogueItem;
        public SurveyManager SurveyManager;
        public int _eventId;
        /// <summary>
        /// In list mode this is the id of the item to open first; in survey mode BindViewPager
        /// overwrites it with the parent's id.
        /// </summary>
        public int DialogueItemId;
        public int _appId;
        public DialogActivity Ctx;
        /// <summary>
        /// Page index last set by BindViewPager or the next and previous methods; GetTextCount
        /// reports it counted from 1.
        /// </summary>
        int Position;
        DialoguesPagerAdapter PagerAdapter;
        /// <summary>
        /// Used when Android recreates the fragment, with state then read from the bundle; the
        /// empty list lets InitViews call Any() even when nothing was restored.
        /// </summary>
        public DialogDetailBaseFragment()
        {
            DialogueTopLevelList = new List<DialogueItemModel>();
        }

        private const string SURVEY_DIALOGUE_ITEM_KEY = "surveyDialogueItemKey";
        private const string DIALOGUE_ITEM_ID_KEY = "dialogueItemIdKey";
        private const string DIALOGUE_LIST_KEY = "dialogueListKey";
        private const string AUTHTOKEN_KEY = "authtokenKey";
        private const string EVENT_ID_KEY = "eventIdKey";
        private const string IS_SURVEY_KEY = "isSurveyKey";

        /// <summary>
        /// Saves only what the current mode needs: the survey parent as JSON, or the item id as a
        /// string plus the list as JSON. The token, event id and mode flag are saved in both modes,
        /// and OnCreateView reads the same keys back.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (_isSurvey)
            {
                outState.PutString(SURVEY_DIALOGUE_ITEM_KEY, JsonConvert.SerializeObject(DialogueItem));
            }
            else
            {
                outState.PutString(DIALOGUE_ITEM_ID_KEY, DialogueItemId.ToString());
                outState.PutString(DIALOGUE_LIST_KEY, JsonConvert.SerializeObject(DialogueTopLevelList));
            }
            outState.PutString(AUTHTOKEN_KEY, AuthToken);
            outState.PutInt(EVENT_ID_KEY, _eventId);
            outState.PutBoolean(IS_SURVEY_KEY, _isSurvey);
        }

        /// <summary>
        /// Ctx is set only when the host is a DialogActivity; InitViews, SetColors and the reward
        /// toasts use it directly, so the fragment expects that host.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is DialogActivity)
            {
                Ctx = (DialogActivity)context;
            }
        }
        /// <summary>
        /// Survey mode: the pager will show the child questions of dialogueItem.
        /// </summary>
        public DialogDetailBaseFragment(DialogueItemModel dialogueItem, int globleEventId, string AuthToken)
        {
            this.DialogueItem = dialogueItem;

            this.AuthToken = AuthToken;
            _eventId = globleEventId;
            _isSurvey = true;
        }

        /// <summary>
        /// List mode: the pager shows dialogueTopLevelList and opens on the item whose id matches
        /// DialogueItemId.
        /// </summary>
        public DialogDetailBaseFragment(int DialogueItemId, List<DialogueItemModel> dialogueTopLevelList, int globleEventId, string AuthToken)
        {
            this.DialogueItemId = DialogueItemId;
            _eventId = globleEventId;
            this.AuthToken = AuthToken;
            DialogueTopLevelList = dialogueTopLevelList;
            _isSurvey = false;
        }

        /// <summary>
        /// Rebuilds the pager list from the local Notification records whose ParentQuestionnaireId
        /// equals the survey parent's id, sorted by SortOrder, mapping each record into a
        /// DialogueItemModel. Every child copies IsAnswered from the parent, so the whole survey
        /// shows as answered or unanswered together. The .Result call blocks until the query
        /// finishes, and a SurveyManager is then created for the parent id.
        /// </summary>
        public void getSurvey()
        {
            DialogueTopLevelList = new List<DialogueItemModel>();
            ((RenleDexSQLClient)DialogueSQLClient.GetInstance(Util.DBManagerParams)).GetRecords<Notification>(c => c.ParentQuestionnaireId == DialogueItem.DialogueItemId, "").Result.ToList().OrderBy(x => x.SortOrder).ToList().ForEach(item =>
            {
                var eventItem = new DialogueItemModel()
                {
                    DialogueItemId = item.Id,
                    Title = item.Title,
                    DialogueType = item.NotificationType,
                    IsAnswered = DialogueItem.IsAnswered,
                    SubItemsCount = 0,
                    ItemFolderName = item.Group,
                    IsRead = item.IsRead,
                    PublishedUTCDate = item.PublishedUTCDate.GetValueOrDefault(),
                    Code = item.Code,
                    ImageUrl = item.ImageUrl,
                    ThumbnailUrl = item.ThumbnailUrl,
                    Description = item.Description,
                    EnableClientShowResults = item.EnableClientShowResults,
                    EnableResponseAnonymously = item.EnableResponseAnonymously,
                    IsAllowNoResponse = item.IsAllowNoResponse,
                    IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                    ParentQuestionnaireId = item.ParentQuestionnaireId,
                    ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                    NotificationCorrectOption = item.NotificationCorrectOption,
                    UserEnteredText = item.TextAnswer
                };
                // Relative time and spoken text are computed only when a publish date exists;
                // otherwise they keep their defaults, while PublishedUTCDate becomes DateTime's
                // default.
                if (item.PublishedUTCDate.HasValue)
                {
                    (eventItem.PublishedTime, eventItem.SpeakableText) = DialogHelper.DiffDateTime(Ctx, (DateTime)item.PublishedUTCDate);

                }
                DialogueTopLevelList.Add(eventItem);
            });
            SurveyManager = new SurveyManager(DialogueItem.DialogueItemId, Util.DBManagerParams);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Order matters here: state is restored first, then survey children are loaded, then the
        /// views are built. InitViews binds the pager only when the list already has items, so
        /// getSurvey must run before it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.DialogDetailBaseFragment, container, false);

            // Blocks on the stored app id, which SetColors needs to find the current event.
            _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            // A non-empty bundle means the fragment is being recreated, so the saved values
            // replace whatever the constructors set.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty)
            {
                AuthToken = savedInstanceState.GetString(AUTHTOKEN_KEY, string.Empty);
                _eventId = savedInstanceState.GetInt(EVENT_ID_KEY, 0);
                _isSurvey = savedInstanceState.GetBoolean(IS_SURVEY_KEY, false);
                if (_isSurvey)
                {
                    string surveyDialogueItem = savedInstanceState.GetString(SURVEY_DIALOGUE_ITEM_KEY, null);
                    if (!string.IsNullOrWhiteSpace(surveyDialogueItem))
                    {
                        DialogueItem = JsonConvert.DeserializeObject(surveyDialogueItem, typeof(DialogueItemModel)) as DialogueItemModel;
                    }
                }
                else
                {
                    string dialogueItemIdString = savedInstanceState.GetString(DIALOGUE_ITEM_ID_KEY, string.Empty);
                    // The id was saved as a string; a missing or invalid string gives 0.
                    DialogueItemId = dialogueItemIdString.IsValidString() ? Convert.ToInt32(dialogueItemIdString) : 0;
                    string dialogueList = savedInstanceState.GetString(DIALOGUE_LIST_KEY, null);
                    if (!string.IsNullOrWhiteSpace(dialogueList))
                    {
                        DialogueTopLevelList = JsonConvert.DeserializeObject(dialogueList, typeof(List<DialogueItemModel>)) as List<DialogueItemModel>;
                    }
                }
            }

            // Survey children are not saved in the bundle but reloaded from the database every
            // time the view is created.
            if (_isSurvey)
            {
                getSurvey();
            }
            InitViews(view);
            return view;
        }

        /// <summary>
        /// SetColors styles the button and headings found above, so it must run after the lookups.
        /// The pager is bound only when items exist, so an empty list leaves it without an adapter.
        /// </summary>
        private void InitViews(View view)
        {
            MainConstraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.mainConstraintLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.accesslayout);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.block_two_button);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.notification_code_edit_text);
            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.code_icon_text_view);
            CodeIcon.Text = "\uF023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(this.Context), Android.Graphics.TypefaceStyle.Normal);
            AccesscardView = view.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.accesscardView);
            TxtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.nav_back);

            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this.Context), Android.Graphics.TypefaceStyle.Normal);
            TxtBackIcon.Text = "\uF104";

            ViewPager = view.FindViewById<ViewPager2>(Resource.Id.viewPagerId);
            SetColors();
            // Clears the host activity's left-menu flag each time this view is built.
            Ctx.fromLeftMenu = false;
            if (DialogueTopLevelList.Any())
            {
                BindViewPager();
            }
            ButtonClick();
            // Only survey mode has a parent item. Its title becomes the heading, and the
            // access-code card is shown only when the parent has a non-empty Code, so a survey
            // without a code opens at once.
            if (DialogueItem != null)
            {
                TxtHeading.Text = DialogueItem.Title;
                TxtHeading.Visibility = ViewStates.Visible;
                AccesscardView.Visibility = string.IsNullOrEmpty(DialogueItem.Code) ? ViewStates.Gone : ViewStates.Visible;
            }
            else
            {
                TxtHeading.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Themes the screen from the current event's branding colours. When the primary background
        /// colour is not dark, the two colours swap roles: the font colour fills the status bar and
        /// background, and the background colour is used for the text. Any failure, such as a
        /// missing theme or an unparseable colour string, is written to the console and the default
        /// colours stay.
        /// </summary>
        private void SetColors()
        {
            try
            {
                int eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                AllEvents appEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;

                if (appEvent != null)
                {
                    string appEventBackgroundColor = appEvent.CustomBrandingTheme.PrimaryBackgroundColor;
                    string appEventFontColor = appEvent.CustomBrandingTheme.PrimaryFontColor;
                    AccessCodeSubmitButton.Background.SetTint(Color.ParseColor(appEvent.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.SetTextColor(Color.ParseColor(appEvent.CustomBrandingTheme.CTAFontColor));
                    if (!Util.IsColorDark(Color.ParseColor(appEventBackgroundColor)))
                    {
                        Ctx.Window.SetStatusBarColor(Color.ParseColor(appEventFontColor));
                        MainConstraintLayout.SetBackgroundColor(Color.ParseColor(appEventFontColor));
                        TxtBackIcon.SetTextColor(Color.ParseColor(appEventBackgroundColor));
                        TxtHeading.SetTextColor(Color.ParseColor(appEventBackgroundColor));
                    }
                    else
                    {
                        Ctx.Window.SetStatusBarColor(Color.ParseColor(appEventBackgroundColor));
                        MainConstraintLayout.SetBackgroundColor(Color.ParseColor(appEventBackgroundColor));
                        TxtBackIcon.SetTextColor(Color.ParseColor(appEventFontColor));
                        TxtHeading.SetTextColor(Color.ParseColor(appEventFontColor));
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Exception stackTrace: " + exception.StackTrace);
            }
        }

        /// <summary>
        /// The handlers are attached to the views freshly inflated in OnCreateView.
        /// </summary>
        private void ButtonClick()
        {

            TxtBackIcon.Click += (sender, e) =>
            {
                BackPressed();
            };
            AccessCodeSubmitButton.Click += AccessCodeSubmitButtonClick;
        }


        /// <summary>
        /// Pops the host activity's top back-stack entry, returning to the previous screen.
        /// </summary>
        public void BackPressed()
        {
            Activity.SupportFragmentManager.PopBackStack();
        }

        /// <summary>
        /// Compares the entered text with the survey parent's Code using an exact, case-sensitive
        /// match. A match hides the access card and the keyboard, and a mismatch shows a toast. The
        /// field is cleared after any non-empty attempt, while an empty field only prompts for a
        /// code.
        /// </summary>
        private void AccessCodeSubmitButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(AccessCodeEditText.Text.ToString()))
            {
                if (AccessCodeEditText.Text.ToString().Equals(DialogueItem.Code))
                {
                    AccesscardView.Visibility = ViewStates.Gone;
                    Util.HideKeyBoard(AccessCodeEditText, Ctx);
                }
                else
                {
                    Toast.MakeText(base.Context, this.Resources.GetString(Resource.String.toast_wrong_secret_code), ToastLength.Long).Show();

                }
                AccessCodeEditText.Text = string.Empty;
            }
            else
            {

                Toast.MakeText(base.Context, this.Resources.GetString(Resource.String.toast_enter_secret_code), ToastLength.Long).Show();

            }
        }

        /// <summary>
        /// In survey mode the pager starts on the first child with swiping disabled, so paging goes
        /// through NextBtnClick and PreviousBtnClick, and the parent is marked read both in the
        /// database and in memory. In list mode it jumps without animation to the list index of
        /// DialogueItemId, using the -1 that FindIndex returns when the id is absent.
        /// </summary>
        private void BindViewPager()
        {
            PagerAdapter = new DialoguesPagerAdapter(this, DialogueTopLevelList);
            ViewPager.Adapter = PagerAdapter;
            if (DialogueItem != null)
            {
                Position = 0;
                DialogueItemId = DialogueItem.DialogueItemId;
                ViewPager.UserInputEnabled = false;
                DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(DialogueItemId);
                DialogueItem.IsRead = true;
                ViewPager.SetCurrentItem(Position, true);
            }
            else
            {
                Position = DialogueTopLevelList.FindIndex(x => x.DialogueItemId == DialogueItemId);
                ViewPager.SetCurrentItem(Position, false);
            }
        }

        /// <summary>
        /// Returns the current page counted from 1 and the total page count; for example, Position
        /// 2 in a list of 5 gives (3, 5).
        /// </summary>
        public Tuple<int, int> GetTextCount()
        {
            return new Tuple<int,int>(Position + 1,DialogueTopLevelList.Count);
        }

        /// <summary>
        /// Advances one page with animation and keeps Position in step with the pager's index.
        /// </summary>
        public void NextBtnClick()
        {
            if (ViewPager.CurrentItem < DialogueTopLevelList.Count)
            {
                Position = ViewPager.CurrentItem + 1;
                ViewPager.SetCurrentItem(ViewPager.CurrentItem + 1, true);
            }
        }

        /// <summary>
        /// Moves back one page with animation; on the first page (index 0) nothing happens.
        /// </summary>
        public void PreviousBtnClick()
        {
            if (ViewPager.CurrentItem > 0)
            {
                Position = ViewPager.CurrentItem - 1;
                ViewPager.SetCurrentItem(ViewPager.CurrentItem - 1, true);
            }
        }

        /// <summary>
        /// Builds a state manager over the local user-state database and the configured
        /// state-management URL, then posts the stored user state for this event with AuthToken.
        /// </summary>
        public void PostStateEntityToServer()
        {
            var stateManagerParams = new StateManagerParams(new UserStateLocalDB(), Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_AUTH_CODE");
            IUserStateManagement userStateManagement = new StateManager(stateManagerParams);
            userStateManagement.PostStateEntityToServer(AuthToken, _eventId);
        }
        /// <summary>
        /// When gamification is on for the event, records one dialogue point keyed by the
        /// notification id. If a reward threshold is then reached, it waits three seconds before
        /// showing the rewards toast, and because the method is async void, callers do not wait for
        /// that delay.
        /// </summary>
        public async void GamificationUpdates(int NotificationId)
        {

            if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
            {
                GamificationClass.Instance.SavePointsToDB((int)GamificationRewardsCategories.Dialogues, _eventId, Convert.ToString(NotificationId), true, 1);
                if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                {
                    await Task.Delay(3000);
                    CustomToastMessageRewards.DisplayRewardsToast(Ctx);
                }
            }
        }
        /// <summary>
        /// Survey variant: points come from UpdateSurveyPoints using the sub-item responses, and
        /// the rewards toast appears at once with no delay.
        /// </summary>
        public void GamificationUpdatesInSurvey(int NotificationId, List<Item> subItemsResponseList)
        {

            if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
            {
                GamificationClass.Instance.UpdateSurveyPoints(_eventId, NotificationId, subItemsResponseList);
                if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                {
                   CustomToastMessageRewards.DisplayRewardsToast(Ctx);
                }
            }
        }

        /// <summary>
        /// Uses Java reflection to reach the RecyclerView inside ViewPager2 and multiply its touch
        /// slop by four, so a drag must travel four times the usual distance before it counts as a
        /// swipe; for example, a slop of 8 pixels becomes 32.
        /// </summary>
        private void reduceDragSensitivity()
        {

            var RecyclerViewField = (Java.Lang.Class.FromType(typeof(ViewPager2))).GetDeclaredField("mRecyclerView");

            RecyclerViewField.Accessible = true;

            var recyclerView = RecyclerViewField.Get(ViewPager) as RecyclerView;



            var touchSlopField = (Java.Lang.Class.FromType(typeof(RecyclerView))).GetDeclaredField("mTouchSlop");

            touchSlopField.Accessible = true;

            var touchSlop = (int)touchSlopField.Get(recyclerView);

            touchSlopField.Set(recyclerView, touchSlop * 4);
        }

        /// <summary>
        /// Selects survey mode (true) or list mode (false); set by the constructors or restored
        /// from the bundle, and read when saving state.
        /// </summary>
        bool _isSurvey = false;
        /// <summary>
        /// Marks the in-memory survey parent as answered, so OnSaveInstanceState saves it that way;
        /// in list mode the call does nothing.
        /// </summary>
        public void UpdateSurveyAnsweredLocally()
        {
            if (_isSurvey)
            {
                DialogueItem.IsAnswered = true;
            }
        }
    }
}
