/*
 * Shows one ranking dialogue item. The user drags its options into order, submits the ranks, and
 * can flip between a question card and a web view of the results. OnCreateView restores the item
 * from saved state. InitViews finds the views, applies theme colours, sets up the WebView and
 * loads the flip animators. BindViews then loads the options from the local database and picks the
 * first screen: an access-code gate, the question card, the response card, or survey mode when the
 * item belongs to a questionnaire. ChangeButtonText is the hub: it clears every state-dependent
 * click handler through RemoveClicks and re-attaches the ones that fit the current card and answer
 * state. DisableItems then turns drag-reordering on or off. The parent must be a
 * DialogDetailBaseFragment, which supplies the auth token, the survey manager and navigation
 * between survey items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.Common;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using RenleDex.Standard;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using EventApp.Models;
using RelativeLayout = Android.Widget.RelativeLayout;
using EventApp.CustomView.RewardsToastMessages;
using WebView = Android.Webkit.WebView;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Implements the pre-draw and scroll-changed listeners so the RecyclerView can report when the
    /// "more" indicator should be shown or hidden.
    /// </summary>
    public class RankingDialogDetailFragment : AndroidX.Fragment.App.Fragment, ViewTreeObserver.IOnPreDrawListener, ViewTreeObserver.IOnScrollChangedListener
    {
        /// <summary>
        /// Bundle key for the JSON form of Dialogueitem, written in OnSaveInstanceState and read
        /// back in OnCreateView.
        /// </summary>
        const string CONTENT_KEY = "DialogueModel";

        /// <summary>
        /// Card that signals more options below the visible rows. OnPreDraw, OnScrollChanged and
        /// its own click handler show or hide it.
        /// </summary>
        private AndroidX.CardView.Widget.CardView MoreIndicatorCardView;
        
        private NestedScrollView nestedScrollView;
        private EditText AccessCodeEditText;
        /// <summary>
        /// Created in BindItemView from the adapter and MasterlistItems. DisableItems attaches
        /// ItemTouchHelper to the RecyclerView only while cards are enabled, which is what turns
        /// drag-reordering on and off.
        /// </summary>
        public ItemMoveCallback Callback;
        public ItemTouchHelper ItemTouchHelper;
        private TextView ResponseTimeTextView, ResponseTittleTextView, HeaderTextView , CrossTextView,CodeIcon,TxtPosition ,TxtCount;
        private View ResponseHeaderLayout, ResponseWebLayout, ResponseBottomLayout, BottomLayout,AccessCodeLayout,MoreIndicatorLayout;
        private AndroidX.ConstraintLayout.Widget.ConstraintLayout ResponseLayout, QuestionLayout, AnonymousLayout,AccessCodeMainLayout, CountLayout , SubmitButtonLayout , ResponseSubmitButtonLayout;
        private ProgressBar SimpleProgressBar;
        private WebView MainWebView;
        private RecyclerView RecyclerView;
        private Button SubmitButton, ViewResponseButton, ResponseSubmitButton, ResponseViewResponseButton , AccessCodeSubmitButton;
        private RankingDialogueAdapter ListAdapter;
        public DialoguesItemType DialogueType;
        /// <summary>
        /// IsCardEnabled decides whether the list can be reordered. ShowResultInApp decides whether
        /// the results card can be reached. IsEditResponseClick is set by the two edit handlers and
        /// consumed once by ChangeButtonText, which then shows Submit/Cancel and clears it.
        /// </summary>
        private bool IsCardEnabled, IsAnswered, ShowResultInApp, IsEditResponseClick;
        /// <summary>
        /// Loaded once in InitViews and retargeted at the question and response layouts on every
        /// flip.
        /// </summary>
        private AnimatorSet LeftFrontAnimation, LeftBackAnimation, RightFrontAnimation, RightbackAnimation;
        private DialogueItemModel Dialogueitem;
        private AndroidX.Fragment.App.Fragment Fragment;
        /// <summary>
        /// The options being ranked, in display order. Cancel_Click refills this same instance
        /// instead of replacing it, so holders of the reference passed in BindItemView see the
        /// restored order.
        /// </summary>
        private List<NotificationOption> MasterlistItems = new List<NotificationOption>();
        /// <summary>
        /// Snapshot taken when editing starts. Each option is copied into a new object, so later
        /// changes to the originals' rank fields do not reach the snapshot, and Cancel_Click can
        /// restore from it.
        /// </summary>
        private List<NotificationOption> ListItems = new List<NotificationOption>();
        /// <summary>
        /// (current position, total count) of this item in its questionnaire, read from the parent
        /// in OnResume. HandleSurvey treats Item1 == Item2 as the last item and Item1 == 1 as the
        /// first.
        /// </summary>
        private Tuple<int, int> SurveyItemCount;
        /// <summary>
        /// A non-empty AccessCode means the item is gated. It is cleared after the correct code is
        /// entered, so setWCAGFocus stops targeting the code header.
        /// </summary>
        private string AuthToken = string.Empty, AccessCode = string.Empty;
        private Activity Ctx;
        private LinearLayoutManager LayoutManager;
        private int _appId;


        /// <summary>
        /// True while the question card is the face shown. flip toggles it and SetVisibility
        /// recomputes it from ShowResultInApp and IsAnswered.
        /// </summary>
        private bool IsQuestionLayout = true;
        /// <summary>
        /// Copied from IsRespondOnlyOnce. When it is true and the item is answered, the edit button
        /// container is hidden on both cards.
        /// </summary>
        bool AnswerOnce = true;

        /// <summary>
        /// Parameterless constructor used when the platform recreates the fragment. Dialogueitem is
        /// then restored from the bundle in OnCreateView.
        /// </summary>
        public RankingDialogDetailFragment() { }

        /// <summary>
        /// Normal entry point; the item must be set before OnCreateView, because BindViews reads it
        /// throughout.
        /// </summary>
        public RankingDialogDetailFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }

        /// <summary>
        /// Serialises the whole item, including local flags such as IsCrossClicked, so a recreated
        /// instance resumes with the same state.
        /// </summary>
        public override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }

        /// <summary>
        /// Keeps the hosting Activity for RunOnUiThread, dialogs, toasts and the layout manager.
        /// Ctx stays null if the context is not an Activity.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is Activity)
            {
                Ctx = (Activity)context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
            Android.OS.Bundle savedInstanceState)
        {
            // The bundle is read after inflating but before InitViews, because InitViews calls
            // BindViews, which needs Dialogueitem.
            var view = inflater.Inflate(Resource.Layout.FragmentChildRankingDialog, container, false);
            if (savedInstanceState != null)
            {
                if (!savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(CONTENT_KEY))
                {
                    // The "as" cast leaves Dialogueitem null if the stored JSON does not
                    // deserialise to a DialogueItemModel.
                    var TaskList = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(DialogueItemModel)) as DialogueItemModel;
                    Dialogueitem = TaskList;
                }
            }
            InitViews(view);
            return view;
        }

        /// <summary>
        /// Order matters here: every view is looked up before SetColors, BindViews and ButtonsClick
        /// use them, and the animators must exist before any flip.
        /// </summary>
        private void InitViews(View view)
        {
            nestedScrollView = view.FindViewById<NestedScrollView>(Resource.Id.nestedScrollView);
            AccessCodeMainLayout = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.AccessCodeMainLayout);
            AnonymousLayout = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.anonymouslayout);
            ResponseLayout = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.responselayout);
            QuestionLayout = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.questionlayout);
            ResponseWebLayout = view.FindViewById<View>(Resource.Id.viewResLayout);
            BottomLayout = view.FindViewById<View>(Resource.Id.button_lay);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.code_Layout);
            MoreIndicatorLayout = view.FindViewById<View>(Resource.Id.more_indicator_view);

            // The response card reuses the button_lay, submitButton and viewResponseButton ids.
            // Looking them up inside ResponseWebLayout gives separate instances from the ones
            // found in BottomLayout.
            ResponseBottomLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.button_lay);
            ResponseHeaderLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.relative_appbar);
            ResponseTittleTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.surveyorqTitle_txt);
            ResponseTimeTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.timetxt);
            MainWebView = (WebView)ResponseWebLayout.FindViewById(Resource.Id.mainWebView);

            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.codeicon);
            HeaderTextView = (TextView)AccessCodeLayout.FindViewById(Resource.Id.surveyorqTitle_txt);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.submitCode);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.code_input);

            // The text is a glyph code, rendered by the FontAwesome typeface set on the next line.
            CodeIcon.Text = "\uf023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(this.Context), TypefaceStyle.Normal);

            RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.rv_dialogue_list);
            MoreIndicatorCardView = (AndroidX.CardView.Widget.CardView) MoreIndicatorLayout.FindViewById(Resource.Id.more_indicator_card_view);
            CrossTextView = view.FindViewById<TextView>(Resource.Id.crossbtn);
            CountLayout = (AndroidX.ConstraintLayout.Widget.ConstraintLayout)BottomLayout.FindViewById(Resource.Id.countlayout);
            TxtPosition = (TextView)BottomLayout.FindViewById(Resource.Id.position);
            TxtCount = (TextView)BottomLayout.FindViewById(Resource.Id.count);
            SubmitButton = (Button)BottomLayout.FindViewById(Resource.Id.submitButton);
            ViewResponseButton = (Button)BottomLayout.FindViewById(Resource.Id.viewResponseButton);
            SubmitButtonLayout = (AndroidX.ConstraintLayout.Widget.ConstraintLayout)BottomLayout.FindViewById(Resource.Id.submitButtonLayout);
            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(Resource.Id.simple_progressBar);
            ResponseSubmitButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.submitButton);
            ResponseViewResponseButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.viewResponseButton);
            ResponseSubmitButtonLayout = (AndroidX.ConstraintLayout.Widget.ConstraintLayout)ResponseBottomLayout.FindViewById(Resource.Id.submitButtonLayout);
            SetColors();
            // The results page is loaded with JavaScript and DOM storage enabled, zoom disabled,
            // and the wide viewport with overview mode so the page fits the view width.
            MainWebView.Settings.JavaScriptEnabled = true;
            MainWebView.Settings.SetSupportZoom(false);
            MainWebView.Settings.DomStorageEnabled = true;
            MainWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            MainWebView.Settings.BuiltInZoomControls = false;
            MainWebView.Settings.LoadWithOverviewMode = true;
            MainWebView.Settings.UseWideViewPort = true;
            // Only when the platform version number is above 21 is mixed http/https content set to
            // the compatibility mode of the WebView.
            if ((int)Android.OS.Build.VERSION.SdkInt > 21)
            {
                MainWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
            }
            MainWebView.SetBackgroundColor(Util.GetColorEx(Context, Resource.Color.lightcontent));
            // The Left pair runs when flipping from the response card back to the question card,
            // and the Right pair when flipping to the response card (see flip).
            LeftFrontAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.card_flip_left_out) as AnimatorSet;
            LeftBackAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.card_flip_left_in) as AnimatorSet;
            RightbackAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.card_flip_right_in) as AnimatorSet;
            RightFrontAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.card_flip_right_out) as AnimatorSet;
            BindViews();
            ButtonsClick();
        }

        /// <summary>
        /// Reads the app id and event id from secure storage and loads the event synchronously
        /// through .Result, then applies its branding colours. Any exception, such as an unparsable
        /// colour string, is caught and logged. The views then keep their layout colours, except
        /// for any set before the failure. _appId, which OnResume later sends to analytics, stays 0
        /// if the first call throws.
        /// </summary>
        private void SetColors()
        {
            try
            {
                _appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                var eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;
                AllEvents eventListItem = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;

                if (eventListItem != null)
                {

                    var primaryBG = eventListItem.CustomBrandingTheme.PrimaryBackgroundColor;
                    var primaryF = eventListItem.CustomBrandingTheme.PrimaryFontColor;
                    SubmitButton.SetTextColor(Color.ParseColor(eventListItem.CustomBrandingTheme.CTAFontColor));
                    SubmitButtonLayout.Background.SetTint((int)Color.ParseColor(eventListItem.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.Background.SetTint((int)Color.ParseColor(eventListItem.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.SetTextColor(Color.ParseColor(eventListItem.CustomBrandingTheme.CTAFontColor));
                    ResponseSubmitButton.SetTextColor(Color.ParseColor(eventListItem.CustomBrandingTheme.CTAFontColor));
                    ResponseSubmitButtonLayout.Background.SetTint((int)Color.ParseColor(eventListItem.CustomBrandingTheme.CTABackgroundColor));
                    ResponseViewResponseButton.SetTextColor(Color.ParseColor(eventListItem.CustomBrandingTheme.CTABackgroundColor));
                    ViewResponseButton.SetTextColor(Color.ParseColor(eventListItem.CustomBrandingTheme.CTABackgroundColor));
                    // Chooses a contrasting pair. If the primary background is not dark, it tints
                    // the spinner and the counter text; otherwise the primary font colour is used
                    // for the spinner and the background colour for the text.
                    if (!Util.IsColorDark(Color.ParseColor(primaryBG)))
                    {
                        SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(primaryBG));
                        TxtPosition.SetTextColor(Color.ParseColor(primaryF));
                        TxtCount.SetTextColor(Color.ParseColor(primaryF));
                    }
                    else
                    {
                        SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(primaryF));
                        TxtPosition.SetTextColor(Color.ParseColor(primaryBG));
                        TxtCount.SetTextColor(Color.ParseColor(primaryBG));
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception stackTrace: " + e.StackTrace);   
            }
        }

   
        /// <summary>
        /// Precondition: the parent fragment must be a DialogDetailBaseFragment. Otherwise the "as"
        /// cast yields null and reading AuthToken on the next line throws.
        /// </summary>
        private void BindViews()
        {
            Fragment = this.ParentFragment as DialogDetailBaseFragment;
            AuthToken = (Fragment as DialogDetailBaseFragment).AuthToken;
            MasterlistItems.Clear();
            MasterlistItems = DialogueSQLClient.GetInstance(Util.DBManagerParams)
                    .GetRecords<NotificationOption>(c => c.NotificationId == Dialogueitem.DialogueItemId).Result;

            // If no option has GivenRank 0, the saved ranking is complete and is used as the
            // order. Otherwise every option's GivenRank is reset to its InitialRank, mutating the
            // objects, and the list is sorted by initial rank. Example: given ranks {2,1,3} are
            // shown as 1,2,3, while given ranks {0,2,1} with initial ranks {1,2,3} become 1,2,3 in
            // initial order.
            if (MasterlistItems.Count(x => x.NotificationItemGivenRank == 0) == 0)
            {
                MasterlistItems = MasterlistItems.OrderBy(x => x.NotificationItemGivenRank).ToList();
            }
            else
            {
                MasterlistItems = MasterlistItems.Select(x => {
                    x.NotificationItemGivenRank = x.NotificationItemInitialRank;
                    return x;
                }).ToList();
                MasterlistItems = MasterlistItems.OrderBy(x => x.NotificationItemInitialRank).ToList();
            }
            
            if (Dialogueitem != null)
            {
                IsAnswered = Dialogueitem.IsAnswered;
                AnswerOnce = Dialogueitem.IsRespondOnlyOnce;
                ShowResultInApp = Dialogueitem.EnableClientShowResults;
                DialogueType = Dialogueitem.DialogueType.ToEnum(DialoguesItemType.Poll);
                AccessCode = Dialogueitem.Code;

                // When results are shown in the app, an answered item opens on the response card.
                // Otherwise IsQuestionLayout keeps its default of true.
                if (ShowResultInApp)
                {
                    IsQuestionLayout = !IsAnswered;
                }
                ResponseTimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(Android.Text.Format.DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
                ResponseTittleTextView.Text = Dialogueitem.Title;
            }

            // The adapter and touch helper are created before the visibility logic, because
            // ChangeButtonText reaches DisableItems, which uses both.
            BindItemView();
            CrossTextView.Text = "\uf00d";
            CrossTextView.SetTypeface(FontFactory.GetFontAwesome(this.Context), TypefaceStyle.Normal);

            SubmitButton.Enabled = true;
            ResponseSubmitButton.Enabled = true;
            CountLayout.Visibility = ViewStates.Gone;
            // ParentQuestionnaireId 0 marks a standalone dialogue. For survey items only the
            // counter and question card are set up here; the buttons are wired later by
            // HandleSurvey in OnResume.
            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                // The gate hides both cards. Marking the item read, wiring the buttons and loading
                // the results URL are deferred to the access-code click handler in ButtonsClick.
                if (AccessCode.IsValidString())
                {
                    ResponseLayout.Visibility = ViewStates.Gone;
                    QuestionLayout.Visibility = ViewStates.Gone;
                    AccessCodeMainLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;
                    // The read flag is set both in memory and in the database, and only the first
                    // time the item is opened.
                    if (!Dialogueitem.IsRead)
                    {
                        Dialogueitem.IsRead = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    }
                    ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;

                    // SetVisibility wires the buttons for the chosen card. GetResponseUrl then
                    // starts loading the results page so it is ready before any flip.
                    SetVisibility();
                    GetResponseUrl();
                }
            }
            else
            {
                CountLayout.Visibility = ViewStates.Visible;
                ResponseLayout.Visibility = ViewStates.Gone;
                QuestionLayout.Visibility = ViewStates.Visible;
            }
            
            // Orientation 1 is vertical. Both listeners registered below read this layout manager,
            // so it must be set before they fire.
            LayoutManager = new LinearLayoutManager(Ctx, 1, false);
            RecyclerView.SetLayoutManager(LayoutManager);
            RecyclerView.ViewTreeObserver.AddOnPreDrawListener(this);
            RecyclerView.ViewTreeObserver.AddOnScrollChangedListener(this);
        }
        
        /// <summary>
        /// Opens the item's image in a detail fragment added over Framelayout1 and placed on the
        /// back stack, so Back removes it.
        /// </summary>
        private void ImageClick(object sender, EventArgs e)
        {
            DialogImageDetailFragment Dialog = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
            this.Activity
                .SupportFragmentManager
                .BeginTransaction()
                .SetCustomAnimations(Resource.Animation.slide_up, Resource.Animation.slide_down, Resource.Animation.slide_in, Resource.Animation.slide_out)
                .Add(Resource.Id.Framelayout1, Dialog)
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Hides the indicator once the last row is on screen, then unregisters, so later scrolling
        /// never shows it again. Example: first visible position 3 plus 4 visible children equals 7
        /// items, so the indicator is hidden.
        /// </summary>
        public void OnScrollChanged()
        {
            int visibleItemCount = LayoutManager.ChildCount;
            int totalItemCount = LayoutManager.ItemCount;
            if ((LayoutManager.FindFirstVisibleItemPosition() + visibleItemCount) == totalItemCount)
            {
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
                RecyclerView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
            }
            else
            {
                MoreIndicatorCardView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// These handlers stay attached for the life of the view. The submit and view-response
        /// buttons are handled separately through RemoveClicks and ChangeButtonText.
        /// </summary>
        private void ButtonsClick()
        {
            MoreIndicatorCardView.Click += (sender, e) =>
            {
                // Scrolls toward the end of the list and permanently hides the indicator, the same
                // as OnScrollChanged reaching the bottom.
                RecyclerView.SmoothScrollToPosition(MasterlistItems.Count);
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
                RecyclerView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
            };
            CrossTextView.Click += (sender, e) =>
            {
                AnonymousLayout.Visibility = ViewStates.Gone;
                // The flag is stored on the item, so ChangeButtonText and HandleSurvey keep the
                // anonymity banner hidden on later rebinds and after recreation.
                Dialogueitem.IsCrossClicked = true;
            };
            AccessCodeSubmitButton.Click += (sender, e) =>
            {
                // An empty field shows a prompt toast. A mismatch shows an error toast. A match,
                // compared exactly as typed, reveals the cards and runs the setup BindViews
                // deferred. The field is cleared whenever it was non-empty.
                if (!string.IsNullOrEmpty(AccessCodeEditText.Text))
                {
                    if (AccessCodeEditText.Text.Equals(AccessCode))
                    {
                        AccessCodeMainLayout.Visibility = ViewStates.Gone;
                        Util.HideKeyBoard(AccessCodeEditText, Ctx);
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                        ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;
                        QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;
                        SetVisibility();
                        GetResponseUrl();
                        // Clearing the code makes setWCAGFocus target the cards instead of the
                        // access-code header from now on.
                        AccessCode = string.Empty;
                        setWCAGFocus();
                    }
                    else
                    {
                        Toast.MakeText(Context, Resources.GetString(Resource.String.codenotfounderror), ToastLength.Long).Show();
                    }
                    AccessCodeEditText.Text = string.Empty;
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.accesscodedialog), ToastLength.Long).Show();
                }
            };
        }

        #region Button Click Events

        /// <summary>
        /// Enters edit mode on the question card by snapshotting the current order into ListItems.
        /// The IsEditResponseClick flag makes ChangeButtonText show Submit and Cancel. Because the
        /// submit label is then neither "view response" nor "edit response", DisableItems
        /// re-enables dragging.
        /// </summary>
        private void Edit_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            IsCardEnabled = true;
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (var notificationOption in MasterlistItems)
            {
                ListItems.Add(new NotificationOption
                {
                    Id = notificationOption.Id,
                    Text = notificationOption.Text,
                    SortOrder = notificationOption.SortOrder,
                    NotificationId = notificationOption.NotificationId,
                    IsSelected = notificationOption.IsSelected,
                    NotificationItemInitialRank = notificationOption.NotificationItemInitialRank,
                    NotificationItemGivenRank = notificationOption.NotificationItemGivenRank,
                    GivenScaleValue = notificationOption.GivenScaleValue
                });
            }
           ChangeButtonText();
        }

        /// <summary>
        /// Marks cards disabled before sending. Dragging stays attached until the next DisableItems
        /// call, which happens after a successful send through SetVisibility or flip.
        /// </summary>
        private void Submit_Click(object sender, EventArgs e)
        {
            IsCardEnabled = false;
            SendResponse();
        }

        /// <summary>
        /// Final survey item: the current ranking is stored in the survey manager first, so the
        /// submitted survey includes this item.
        /// </summary>
        private void Finish_Click(object sender, EventArgs e)
        {
            (Fragment as DialogDetailBaseFragment).SurveyManager.AddOrUpdateResponse(
                   Dialogueitem.DialogueItemId, DialogueType, MasterlistItems);
            SendSurveyResponse();
        }

        /// <summary>
        /// Submits the whole survey through the parent's survey manager off the UI thread, with the
        /// continuation marshalled back by RunOnUiThread. While the request runs, the submit button
        /// is hidden behind the spinner. The catch block handles exceptions thrown while starting
        /// the task. Offline, a retry dialog calls HandleSendSurveyResponse.
        /// </summary>
        private void SendSurveyResponse()
        {
            if (Networking.IsNetworkAvailable(this.Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    Task.Run(async () => {
                        await ((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(AuthToken).ContinueWith((response) =>
                        {
                            Ctx.RunOnUiThread(async () => {
                            SimpleProgressBar.Visibility = ViewStates.Invisible;
                            SubmitButton.Visibility = ViewStates.Visible;
                            // On success the item is marked answered in memory and in the
                            // database. The parent then posts its state, applies gamification for
                            // the survey's correct-response list and marks the survey answered
                            // locally before leaving.
                            if (response.Result == ResponseStatus.Success)
                            {
                                RemoveClicks();
                                Dialogueitem.IsAnswered = true;
                                IsAnswered = true;
                                IsQuestionLayout = true;
                                CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00c", Resources.GetString(Resource.String.successfullysent));
                                DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred((Fragment as DialogDetailBaseFragment).DialogueItemId);
                                (Fragment as DialogDetailBaseFragment).PostStateEntityToServer();
                                (Fragment as DialogDetailBaseFragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, (Fragment as DialogDetailBaseFragment).SurveyManager.PickCorrectResponseList);
                                (Fragment as DialogDetailBaseFragment).UpdateSurveyAnsweredLocally();
                                // The success toast stays over this item for three seconds before
                                // the parent is asked to navigate back.
                                await Task.Delay(3000);
                                ((DialogDetailBaseFragment)Fragment).BackPressed();
                            }
                            else
                            {
                                CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00d", Resources.GetString(Resource.String.somethingwentwrong));
                            }
                        });
                        });
                    });
                }
                catch (Exception e)
                {
                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;
                    Toast.MakeText(Context, e.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.connectivityissue), HandleSendSurveyResponse, false);
            }
        }

        /// <summary>
        /// Saves this item's ranking into the survey manager before moving on, so the order
        /// survives navigation between items.
        /// </summary>
        private void Next_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            (Fragment as DialogDetailBaseFragment).SurveyManager.AddOrUpdateResponse(
                  Dialogueitem.DialogueItemId, DialogueType, MasterlistItems);
            ((DialogDetailBaseFragment)Fragment).NextBtnClick();
        }

        /// <summary>
        /// Unlike Next_Click, going back does not store the current ranking in the survey manager.
        /// </summary>
        private void Previous_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).PreviousBtnClick();
        }

        private void ViewResponse_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Restores the snapshot taken by Edit_Click or ResponseSubmitButton_Click.
        /// IsEditResponseClick was already cleared by ChangeButtonText, so the answered state is
        /// shown again with the edit button. The view-response button, which had been turned into
        /// Cancel, is hidden when results are not shown in the app and more than one response is
        /// allowed.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            if (!ShowResultInApp && !AnswerOnce)
            {
                ViewResponseButton.Visibility = ViewStates.Gone;
            }
            MasterlistItems.Clear();
            MasterlistItems.AddRange(ListItems);
            ChangeButtonText();
        }

        /// <summary>
        /// Edit from the results card: it takes the same snapshot as Edit_Click, then flips back,
        /// and ChangeButtonText shows Submit and Cancel on the question card.
        /// </summary>
        private void ResponseSubmitButton_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            IsCardEnabled = true;
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (var notificationOption in MasterlistItems)
            {
                ListItems.Add(new NotificationOption
                {
                    Id = notificationOption.Id,
                    Text = notificationOption.Text,
                    SortOrder = notificationOption.SortOrder,
                    NotificationId = notificationOption.NotificationId,
                    IsSelected = notificationOption.IsSelected,
                    NotificationItemInitialRank = notificationOption.NotificationItemInitialRank,
                    NotificationItemGivenRank = notificationOption.NotificationItemGivenRank,
                    GivenScaleValue = notificationOption.GivenScaleValue
                });
            }      
            flip();
        }

        private void ResponseViewResponseButton_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Detaches every state-dependent handler. Removing a handler that is not attached does
        /// nothing, so this can run repeatedly. It must run before each re-wire, otherwise a button
        /// could fire two handlers per click.
        /// </summary>
        private void RemoveClicks()
        {
            ResponseViewResponseButton.Click -= ResponseViewResponseButton_Click;

            ResponseSubmitButton.Click -= ResponseSubmitButton_Click;
            ViewResponseButton.Click -= Cancel_Click;
            ViewResponseButton.Click -= ViewResponse_Click;
            ViewResponseButton.Click -= Previous_Click;

            SubmitButton.Click -= Submit_Click;
            SubmitButton.Click -= Edit_Click;
            SubmitButton.Click -= Next_Click;
            SubmitButton.Click -= Finish_Click;
        }

        #endregion

        /// <summary>
        /// Example: an answered item with in-app results selects the response card; every other
        /// combination selects the question card. The buttons are then rewired for that card.
        /// </summary>
        private void SetVisibility()
        {
            IsQuestionLayout = true;
            if (ShowResultInApp && IsAnswered)
            {
                IsQuestionLayout = false;
            }
            ChangeButtonText();
        }

        /// <summary>
        /// Sets the static ShowMoreBind flag before creating the adapter. With a view cache size of
        /// 0, rows that scroll off screen are rebound through the adapter instead of being reused
        /// from the cache.
        /// </summary>
        private void BindItemView()
        {
            Utils.ShowMoreBind = true;
            ListAdapter = new RankingDialogueAdapter(MasterlistItems, Dialogueitem);
            RecyclerView.SetAdapter(ListAdapter);
            RecyclerView.HasFixedSize = true;
            RecyclerView.SetItemViewCacheSize(0);
            Callback = new ItemMoveCallback(ListAdapter, MasterlistItems);
            ItemTouchHelper = new ItemTouchHelper(Callback);
            ListAdapter.ImageClick += ImageClick;
        }

        /// <summary>
        /// Derives IsCardEnabled from the submit button. A "view response" or "edit response" label
        /// disables dragging. Any other visible label enables it, except for a survey item that is
        /// already answered. If the submit container is not visible, the previous IsCardEnabled
        /// value is kept. The helper is always detached, then re-attached only when enabled, and
        /// the adapter gets both flags to redraw its rows.
        /// </summary>
        public void DisableItems()
        {
            if (SubmitButtonLayout.Visibility == ViewStates.Visible)
            {
                if (SubmitButton.Text.Equals(Resources.GetString(Resource.String.viewresponse)) || SubmitButton.Text.Equals(Resources.GetString(Resource.String.editresponse)))
                {
                    IsCardEnabled = false;
                }
                else
                {
                    IsCardEnabled = true;
                    ItemTouchHelper.AttachToRecyclerView(RecyclerView);
                    if (Dialogueitem.ParentQuestionnaireId > 0 && IsAnswered)
                    {
                        IsCardEnabled = false;
                        ItemTouchHelper.AttachToRecyclerView(null);
                    }
                }
            }
            ItemTouchHelper.AttachToRecyclerView(null);
            if (IsCardEnabled)
            {
                ItemTouchHelper.AttachToRecyclerView(RecyclerView);
            }
            ListAdapter.setIsCardEnabled(IsCardEnabled, IsQuestionLayout);
            ListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Both faces are made visible so the animation can show them. Camera distance is 45000
        /// times the screen density, for example 90000 at density 2, which keeps the 3D rotation
        /// from distorting. The state is toggled and the buttons rewired immediately; after a
        /// one-second wait LayoutVisibility hides the face that is now at the back.
        /// </summary>
        public async void flip()
        {
            ResponseLayout.Visibility = ViewStates.Visible;
            QuestionLayout.Visibility = ViewStates.Visible;
            float scale = Context.Resources.DisplayMetrics.Density;
            float scaleRate = 45000 * scale;
            QuestionLayout.SetCameraDistance(scaleRate);
            ResponseLayout.SetCameraDistance(scaleRate);

            // Question to response uses the Right pair, with the question card rotating out.
            // Response to question uses the Left pair, with the response card rotating out.
            if (IsQuestionLayout)
            {
                RightFrontAnimation.SetTarget(QuestionLayout);
                RightbackAnimation.SetTarget(ResponseLayout);
                RightFrontAnimation.Start();
                RightbackAnimation.Start();
            }
            else
            {
                LeftFrontAnimation.SetTarget(ResponseLayout);
                LeftBackAnimation.SetTarget(QuestionLayout);
                LeftBackAnimation.Start();
                LeftFrontAnimation.Start();
            }

            IsQuestionLayout = !IsQuestionLayout;
            ChangeButtonText();
            await Task.Delay(1000);
            LayoutVisibility();
        }

        /// <summary>
        /// Example cases: a survey item delegates to HandleSurvey. A standalone question card shows
        /// Submit/Cancel in edit mode, Submit when unanswered, or "edit response" when answered,
        /// hidden if AnswerOnce. The response card shows a "view comments" button that flips back,
        /// and a right button labelled "edit response" or "view response" that flips back for
        /// editing.
        /// </summary>
        public void ChangeButtonText()
        {
            RemoveClicks();
            if (IsQuestionLayout)
            {
                if (Dialogueitem.ParentQuestionnaireId > 0)
                {
                    HandleSurvey();
                }
                else
                {
                    // The view-result button appears on the question card only when results are
                    // shown in the app. In edit mode the next branch overrides it to a visible
                    // Cancel.
                    ViewResponseButton.Visibility = ShowResultInApp ? ViewStates.Visible : ViewStates.Gone;
                    ViewResponseButton.Text = Resources.GetString(Resource.String.viewresult);
                    if (IsEditResponseClick)
                    {
                        SubmitButtonLayout.Visibility = ViewStates.Visible;
                        ViewResponseButton.Visibility = ViewStates.Visible;
                        SubmitButton.Text = Resources.GetString(Resource.String.submit).ToUpper();
                        ViewResponseButton.Text = Resources.GetString(Resource.String.cancel).ToUpper();
                        ViewResponseButton.Click += Cancel_Click;
                        SubmitButton.Click += Submit_Click;
                        IsEditResponseClick = false;
                    }
                    else
                    {
                        ViewResponseButton.Click += ViewResponse_Click;
                        if (!IsAnswered)
                        {
                            SubmitButtonLayout.Visibility = ViewStates.Visible;
                            SubmitButton.Text = Resources.GetString(Resource.String.submit).ToUpper();
                            SubmitButton.Click += Submit_Click;
                        }
                        else
                        {
                            SubmitButton.Text = Resources.GetString(Resource.String.editresponse);
                            SubmitButton.Click += Edit_Click;
                            SubmitButtonLayout.Visibility = AnswerOnce ? ViewStates.Gone : ViewStates.Visible;
                        }
                    }
                }
                if (Dialogueitem.EnableResponseAnonymously)
                {
                    AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;
                }
                DisableItems();
            }
            else
            {
                // The response title is allowed two lines, with an ellipsis at the end if it is
                // longer.
                ResponseTittleTextView.SetSingleLine(false);
                ResponseTittleTextView.Ellipsize = TextUtils.TruncateAt.End;
                ResponseTittleTextView.SetMaxLines(2);

                ResponseViewResponseButton.Text = Resources.GetString(Resource.String.viewcomments);
                ResponseSubmitButton.Text = IsAnswered ? Resources.GetString(Resource.String.editresponse) : Resources.GetString(Resource.String.viewresponse);
                ResponseViewResponseButton.Visibility = ViewStates.Visible;
                ResponseViewResponseButton.Click += ResponseViewResponseButton_Click;
                ResponseSubmitButton.Click += ResponseSubmitButton_Click;
                if (!IsAnswered)
                {
                    ResponseSubmitButtonLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    ResponseSubmitButtonLayout.Visibility = AnswerOnce ? ViewStates.Gone : ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Precondition: SurveyItemCount must already be set by OnResume. Example for three items:
        /// position 1 hides Back and goes Next, position 2 shows Back and Next, and position 3
        /// shows Submit wired to Finish_Click. The submit container is made invisible if the item
        /// is already answered. With a single item, Item1 == Item2 == 1 takes the last-item branch
        /// and also hides Back.
        /// </summary>
        public void HandleSurvey()
        {
            RemoveClicks();
            SubmitButton.Text = Resources.GetString(Resource.String.next).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.back);
            ViewResponseButton.Click += Previous_Click;
            if (Dialogueitem.EnableResponseAnonymously)
            {
                AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;
            }
            if (SurveyItemCount.Item1 == SurveyItemCount.Item2)
            {
                if (IsAnswered)
                {
                    SubmitButtonLayout.Visibility = ViewStates.Invisible;
                }
                SubmitButton.Text = Resources.GetString(Resource.String.submit).ToUpper();
                SubmitButton.Click += Finish_Click;
                if (SurveyItemCount.Item2 == 1)
                {
                    ViewResponseButton.Visibility = ViewStates.Invisible;
                }
            }
            else if (SurveyItemCount.Item1 == 1)
            {
                ViewResponseButton.Visibility = ViewStates.Invisible;
                SubmitButton.Click += Next_Click;
            }
            else
            {
                SubmitButton.Click += Next_Click;
            }
            DisableItems();
        }

        /// <summary>
        /// Submits the standalone ranking in MasterlistItems through DialogueHelper, following the
        /// same network check, spinner and UI-thread continuation as SendSurveyResponse. Offline,
        /// the retry dialog calls HandleSendResponse.
        /// </summary>
        private void SendResponse()
        {
            if (Networking.IsNetworkAvailable(this.Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    Task.Run(async () => {
                        await DialogueHelper.SubmitOptionsDialogueReponse(AuthToken, DialogueType, MasterlistItems, Util.DBManagerParams).ContinueWith(
                            (response) =>
                            {
                                Ctx.RunOnUiThread(() => {
                                SimpleProgressBar.Visibility = ViewStates.Invisible;
                                SubmitButton.Visibility = ViewStates.Visible;
                                if (response.Result == ResponseStatus.Success)
                                {
                                    RemoveClicks();
                                    Dialogueitem.IsAnswered = true;
                                    (Fragment as DialogDetailBaseFragment).PostStateEntityToServer();
                                    IsAnswered = true;
                                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId);
                                    // Setting IsQuestionLayout to true before flip makes the flip
                                    // run from the question card to the response card. Without
                                    // in-app results, SetVisibility keeps the question card and
                                    // wires the "edit response" button.
                                    IsQuestionLayout = true;
                                    if (ShowResultInApp)
                                    {
                                        flip();
                                    }
                                    else
                                    {
                                        SetVisibility();
                                    }
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00c", Resources.GetString(Resource.String.successfullysent));
                                    (Fragment as DialogDetailBaseFragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                                }
                                else
                                {
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00d", Resources.GetString(Resource.String.somethingwentwrong));
                                }
                            });
                        });
                    });
                }
                catch (Exception e)
                {
                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;
                    Toast.MakeText(Context, e.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.connectivityissue), HandleSendResponse, false);
            }
        }

        /// <summary>
        /// Callback from the retry dialog. isClick true means retry was chosen, so the send runs
        /// again and shows the dialog again if still offline.
        /// </summary>
        public void HandleSendResponse(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SendResponse();
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception stackTrace: " + e.StackTrace);   
            }
        }

        public void HandleSendSurveyResponse(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SendSurveyResponse();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);   
            }
        }

        /// <summary>
        /// Loads the results page only when the network is available; otherwise the WebView is left
        /// empty and this method is not retried. The token travels URL-encoded in the path and,
        /// decoded, as the Authorization header passed to WebViewClientClass.
        /// </summary>
        private void GetResponseUrl()
        {
            if (Networking.IsNetworkAvailable(this.Context))
            {
                var responseurl = Core.AppSettings.Current.DialogueResultsUrl + "/api/GetResultsClient/Dialogue/" + Dialogueitem.DialogueItemId + "/" + HttpUtility.UrlEncode(AuthToken);
                if (responseurl.IsValidString())
                {
                    string authenticationToken = HttpUtility.UrlDecode(AuthToken);
                    Dictionary<string, string> HeaderKeyValues = new Dictionary<string, string>
                    {
                        {"Authorization", authenticationToken}
                    };
                    MainWebView.SetWebViewClient(new WebViewClientClass(HeaderKeyValues, Context));
                    MainWebView.LoadUrl(responseurl);
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.somethingwentwrong), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Called after a flip: it keeps only the face matching IsQuestionLayout visible. Returning
        /// to the question card also refreshes its accessibility focus.
        /// </summary>
        private void LayoutVisibility()
        {
            QuestionLayout.Visibility = ViewStates.Visible;
            ResponseLayout.Visibility = ViewStates.Gone;

            if (!IsQuestionLayout)
            {
                QuestionLayout.Visibility = ViewStates.Gone;
                ResponseLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                setWCAGFocus();
            }
        }

        /// <summary>
        /// For a survey item it reads the position and total from the parent, for example 2 and 5.
        /// It shows "2" and "/5", builds the content description from them around the "of" string,
        /// and rewires the buttons through HandleSurvey. Each time a standalone dialogue resumes, a
        /// view is tracked in analytics.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (Dialogueitem.ParentQuestionnaireId > 0)
            {
                CountLayout.Visibility = ViewStates.Visible;
                ResponseLayout.Visibility = ViewStates.Gone;
                QuestionLayout.Visibility = ViewStates.Visible;
                if (Fragment != null)
                {
                    SurveyItemCount = (Fragment as DialogDetailBaseFragment).GetTextCount();
                    TxtPosition.Text = SurveyItemCount.Item1.ToString();
                    TxtCount.Text = "/" + SurveyItemCount.Item2.ToString();

                    var accessibilitymessage = GetString(Resource.String.of);
                    CountLayout.ContentDescription = TxtPosition.Text + accessibilitymessage + TxtCount.Text;
                }
                HandleSurvey();
            }
            else
            {
                AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId, AuthToken, _appId, "Dialogue");
            }
            setWCAGFocus();
        }

        /// <summary>
        /// While the access-code gate is active, it focuses the code header. On the response card
        /// it focuses the timestamp. On the question card it rebinds the adapter rows instead.
        /// </summary>
        public void setWCAGFocus()
        {
            if (!AccessCode.IsValidString())
            {
                if (!IsQuestionLayout)
                {
                    ResponseTimeTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
                }
                else
                {
                    ListAdapter.NotifyDataSetChanged();
                }
            }
            else
            {
                HeaderTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
            }
        }

        /// <summary>
        /// Shows the indicator while the nested scroll view can still scroll down, and hides it
        /// once at the bottom.
        /// </summary>
        public void OnDraw()
        {
            if (nestedScrollView.CanScrollVertically(1))
            {  
                MoreIndicatorCardView.Visibility = ViewStates.Visible;
                System.Console.WriteLine("201");
            }
            else
            {
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs once: the listener removes itself on the first draw after BindViews registered it.
        /// Example: with 5 options and last visible position 4, the indicator is hidden. Returning
        /// true lets the draw proceed.
        /// </summary>
        public bool OnPreDraw()
        {
            RecyclerView.ViewTreeObserver.RemoveOnPreDrawListener(this);

            int lastVisiblePosition = LayoutManager.FindLastVisibleItemPosition();
            if (MasterlistItems.Count - 1 == lastVisiblePosition)
            {
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
            }
            else
            {
                MoreIndicatorCardView.Visibility = ViewStates.Visible;
            }

            return true;
        }

    }
}
