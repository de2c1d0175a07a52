/*
 * Shows a single scale-rated dialogue item in two views: a question side where the user sets
 * values for each option, and a response side whose results page loads in a WebView. The item
 * arrives through the constructor or is rebuilt from saved state in OnCreateView. InitViews then
 * finds views, applies theme colors, binds data and wires static clicks. Button labels and
 * handlers are rewired by ChangeButtonText or HandleSurvey each time the state changes, driven by
 * the flags IsQuestionLayout, IsAnswered, AnswerOnce, ShowResultInApp and IsEditResponseClick.
 * Answers go to the server on their own, or through the parent's SurveyManager when the item
 * belongs to a questionnaire. The fragment also listens to view-tree pre-draw, draw and scroll
 * events to shorten the description and to show a "more below" indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.CustomView.RewardsToastMessages;
using Bumptech.Glide;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Resource.Bitmap;
using Android.Graphics;
using Bumptech.Glide.Request;
using EventApp.Adapter.Common;
using Android.Animation;
using Android.Webkit;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using EventApp.HelperClasses;
using Newtonsoft.Json;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.ViewModels;
using EventApp.Models;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using Android.Content;
using Android.Content.Res;
using System.Web;
using static RenleDex.Standard.HelperClasses.ExtensionHelper;
using AndroidX.ConstraintLayout.Widget;
using static Android.Graphics.Paint;
using Java.Util;
using AndroidX.CardView.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Text.Style;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// The three view-tree interfaces are how this fragment takes its OnPreDraw, OnDraw and
    /// OnScrollChanged callbacks. BindViews registers it on InfoTextView and nestedScrollView, and
    /// the callbacks detach it again once their work is done.
    /// </summary>
    public class ScalingDialogDetailFragment : AndroidX.Fragment.App.Fragment, ViewTreeObserver.IOnPreDrawListener, ViewTreeObserver.IOnDrawListener, ViewTreeObserver.IOnScrollChangedListener
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores Dialogueitem as JSON and OnCreateView
        /// reads it back.
        /// </summary>
        const string CONTENT_KEY = "DialogueModel";
        CardView MoreIndicatorCardView;
        EditText AccessCodeEditText;
        View HeaderLayout, ResponseHeaderLayout, ResponseWebLayout, ResponseBottomLayout, BottomLayout, AccessCodeLayout, MoreIndicatorLayout;
        Button SubmitButton,ViewResponseButton,ResponseSubmitButton,ResponseViewResponseButton, AccessCodeSubmitButton;
        ConstraintLayout ResponseLayout, QuestionLayout, AnonymousLayout, AccessCodeMainLayout, CountLayout, SubmitButtonLayout, ResponseSubmitButtonLayout;
        private ProgressBar SimpleProgressBar;
        NestedScrollView nestedScrollView;
        TextView ResponseTimeTextView, ResponseTittleTextView, TimeTextView, HeaderTextView, TittleTextView, InfoTextView, CrossTextView, CodeIcon, TxtPosition, TxtCount;
        private ImageView MainImageView;
        WebView MainWebView;
        private RecyclerView RecyclerView;
        ScalingDialogueAdapter ListAdapter;
        /// <summary>
        /// Options for this item, read from the local database in BindViews. The adapter edits this
        /// same list, and it is the list sent on submit.
        /// </summary>
        private List<NotificationOption> MasterlistItems = new List<NotificationOption>();
        /// <summary>
        /// Scale dimensions for the item. Their values set the default given value for unanswered
        /// options, and they are passed to the adapter.
        /// </summary>
        List<NotificationDimension> ScaleStatementDimensionsList = new List<NotificationDimension>();
        /// <summary>
        /// Snapshot of MasterlistItems taken when editing begins. Cancel_Click copies it back to
        /// undo unsent changes.
        /// </summary>
        private List<NotificationOption> ListItems = new List<NotificationOption>();
        String Description = string.Empty;
        String AuthToken = string.Empty;
        String AccessCode = string.Empty;
        /// <summary>
        /// True while the question side is the current face; flip toggles it. ChangeButtonText,
        /// OnPreDraw and setWCAGFocus branch on it.
        /// </summary>
        bool IsQuestionLayout = true;
        bool IsCardEnabled = false;
        private bool IsAnswered = false;
        private bool AnswerOnce = true;
        bool ShowResultInApp = false;
        /// <summary>
        /// One-shot flag set by the edit handlers. ChangeButtonText reads it to show Submit/Cancel
        /// instead of View/Edit, then clears it.
        /// </summary>
        bool IsEditResponseClick = false;
        /// <summary>
        /// Becomes false once the user reaches the bottom or taps the indicator, so OnDraw no
        /// longer shows the indicator.
        /// </summary>
        bool IsNeedToScroll = true;
        public DialoguesItemType DialogueType;
        /// <summary>
        /// Flip animators, loaded once in InitViews and given a target in flip each time it runs.
        /// </summary>
        Android.Animation.AnimatorSet LeftFrontAnimation, LeftBackAnimation, RightFrontAnimation, RightbackAnimation;
        Fragment Fragment;
        DialogueItemModel Dialogueitem;
        /// <summary>
        /// Position and total of this item within its questionnaire (Item1 of Item2), set in
        /// OnResume. HandleSurvey reads it, so OnResume must set it first.
        /// </summary>
        Tuple<int, int> SurveyItemCount;
        /// <summary>
        /// Hosting activity from OnAttach. It is used for UI-thread posts, toasts, the keyboard and
        /// dialogs.
        /// </summary>
        Android.App.Activity Ctx;
        int _appId;
        /// <summary>
        /// Used when the system recreates the fragment. Dialogueitem then comes only from the saved
        /// bundle in OnCreateView.
        /// </summary>
        public ScalingDialogDetailFragment()
        {
        }

        /// <summary>
        /// Normal entry point: the caller supplies the dialogue item to display.
        /// </summary>
        public ScalingDialogDetailFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }

        /// <summary>
        /// Serializes the whole item so that a recreated fragment, built with the parameterless
        /// constructor, can restore it.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }
        
        /// <summary>
        /// Keeps the context only when it is an Activity; otherwise Ctx stays null.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is Android.App.Activity)
                Ctx = (Android.App.Activity)context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout, restores the item if a saved copy exists, then runs the full setup
        /// chain. The restore must come before InitViews because binding reads Dialogueitem.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ScalingDialogueBox, container, false);

            // Restores only when the bundle actually holds the key. On a first creation the item
            // passed to the constructor is kept.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(CONTENT_KEY))
            {
                var restoredItem = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY),typeof(DialogueItemModel)) as DialogueItemModel;
                Dialogueitem = restoredItem;
            }
            InitViews(view);

            return view;
        }

        /// <summary>
        /// Looks up every view, then runs SetColors, WebView setup, animator loading, BindViews and
        /// ButtonsClick in that order. SetColors styles buttons found above, and BindViews needs
        /// all views and the WebView settings in place before it loads the results URL.
        /// </summary>
        private void InitViews(View view)
        {
            nestedScrollView = view.FindViewById<NestedScrollView>(Resource.Id.innerScrollView);
            AccessCodeMainLayout = view.FindViewById<ConstraintLayout>(Resource.Id.AccessCodeMainLayout);
            ResponseLayout = view.FindViewById<ConstraintLayout>(Resource.Id.ResponseLayout);
            QuestionLayout = view.FindViewById<ConstraintLayout>(Resource.Id.QuestionLayout);
            AnonymousLayout = view.FindViewById<ConstraintLayout>(Resource.Id.AnonymousLayout);
            HeaderLayout = view.FindViewById<View>(Resource.Id.headerLayout);
            ResponseWebLayout = view.FindViewById<View>(Resource.Id.ResponseWebLayout);
            ResponseBottomLayout = view.FindViewById<View>(Resource.Id.ResponseBottomLayout);
            BottomLayout = view.FindViewById<View>(Resource.Id.bottomLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.AccessCodeLayout);
            MoreIndicatorLayout = view.FindViewById<View>(Resource.Id.moreIndicatorLayout);
            // The header title inside the access-code panel. setWCAGFocus focuses it while a code
            // is still required.
            HeaderTextView = (TextView)AccessCodeLayout.FindViewById(Resource.Id.titleTextView);

            ResponseHeaderLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.ScaleResponseHeaderLayout);
            ResponseTittleTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.titleTextView);
            ResponseTimeTextView= (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.timeTextView);
            MainWebView = (WebView)ResponseWebLayout.FindViewById(Resource.Id.ResponseWebView);

            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.fa_code_icon);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeSubmitButton);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeEditText);
            // Icon-font glyph; it only renders once the typeface on the next line is applied.
            CodeIcon.Text = "\uF023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(this.Context), Android.Graphics.TypefaceStyle.Normal);

            TimeTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.timeTextView);
            TittleTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.titleTextView);

            InfoTextView = view.FindViewById<TextView>(Resource.Id.infoTextView);
            MainImageView = view.FindViewById<ImageView>(Resource.Id.mainImageView);
            RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.itemListRecyclerView);
            CrossTextView = view.FindViewById<TextView>(Resource.Id.crossTextView);

            CountLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.CountLayout);
            TxtPosition = (TextView)BottomLayout.FindViewById(Resource.Id.txtPosition);
            TxtCount = (TextView)BottomLayout.FindViewById(Resource.Id.txtCount);

            SubmitButton = (Button)BottomLayout.FindViewById(Resource.Id.submitButton);
            ViewResponseButton = (Button)BottomLayout.FindViewById(Resource.Id.viewResponseButton);
            SubmitButtonLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.SubmitButtonLayout);
            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(Resource.Id.progressBar);

            MoreIndicatorCardView = (CardView)MoreIndicatorLayout.FindViewById(Resource.Id.moreIndicatorCardView);

            ResponseSubmitButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.submitButton);
            ResponseViewResponseButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.viewResponseButton);
            ResponseSubmitButtonLayout= (ConstraintLayout)ResponseBottomLayout.FindViewById(Resource.Id.SubmitButtonLayout);

            SetColors();

            // The results page needs JavaScript and DOM storage. Wide viewport with overview mode
            // fits the page to the view width, and zoom is turned off.
            MainWebView.Settings.JavaScriptEnabled = true;
            MainWebView.Settings.SetSupportZoom(false);
            MainWebView.Settings.DomStorageEnabled = true;
            MainWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            MainWebView.Settings.BuiltInZoomControls = false;
            MainWebView.Settings.LoadWithOverviewMode = true;
            MainWebView.Settings.UseWideViewPort = true;

            // Only on API levels above Lollipop, i.e. 22 and up, is mixed HTTP/HTTPS content
            // allowed in compatibility mode.
            if (Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.Lollipop)
            {
                MainWebView.Settings.MixedContentMode = (MixedContentHandling.CompatibilityMode);
            }
            MainWebView.SetBackgroundColor(Util.GetColorEx(Context, Resource.Color.white));
            // Left animators flip from the response side back to the question side, and right
            // animators flip from question to response (see flip).
            LeftFrontAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.to_middle_left_fragment_front) as AnimatorSet;
            LeftBackAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.to_middle_left_fragment_back) as AnimatorSet;
            RightbackAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.to_middle_right_fragment_back) as AnimatorSet;
            RightFrontAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animation.to_middle_right_fragment_front) as AnimatorSet;
            BindViews();
            ButtonsClick();
        }

        /// <summary>
        /// Reads the current app id, then its event id, then the event from the local database, and
        /// applies its branding colors to buttons, the progress bar and the counter. The calls
        /// block on .Result. Any failure, such as a color string ParseColor rejects, is logged, and
        /// the colors after that point are left as they are.
        /// </summary>
        private void SetColors()
        {
            try
            {
                // Saved to a field because OnResume passes it to analytics.
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                var _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                var Response = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                if (Response != null)
                {
                    var Color = Response.CustomBrandingTheme.PrimaryBackgroundColor;
                    var PrimaryFontColor = Response.CustomBrandingTheme.PrimaryFontColor;

                    SubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTAFontColor));
                    SubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTABackgroundColor));

                    AccessCodeSubmitButton.Background.SetTint(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTAFontColor));

                    ResponseSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTAFontColor));
                    ResponseSubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTABackgroundColor));

                    ResponseViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTABackgroundColor));
                    ViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(Response.CustomBrandingTheme.CTABackgroundColor));

                    // The progress bar and the position/count text take opposite colors depending
                    // on background brightness. On a light background the bar uses the background
                    // color and the text uses the font color; on a dark one they swap.
                    if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(Color)))
                    {
                        SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(Color));
                        TxtPosition.SetTextColor(Android.Graphics.Color.ParseColor(PrimaryFontColor));
                        TxtCount.SetTextColor(Android.Graphics.Color.ParseColor(PrimaryFontColor));
                    }
                    else
                    {
                        SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(PrimaryFontColor));
                        TxtPosition.SetTextColor(Android.Graphics.Color.ParseColor(Color));
                        TxtCount.SetTextColor(Android.Graphics.Color.ParseColor(Color));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged; the view keeps its layout defaults.
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads the item's options and dimensions, copies flags from the item, fills texts, image
        /// and description, then picks the first panel to show. That is the access-code panel when
        /// a code is set, the question or response side for a standalone item, or always the
        /// question side inside a questionnaire.
        /// </summary>
        void BindViews()
        {
            // The parent must be a DialogDetailBaseFragment. The casts below use Fragment
            // directly, and the auth token and event id come from it.
            Fragment = ParentFragment as DialogDetailBaseFragment;
            AuthToken = ((DialogDetailBaseFragment)Fragment).AuthToken;
            MasterlistItems.Clear();
            ScaleStatementDimensionsList.Clear();
            // Options are matched to this item by NotificationId equal to DialogueItemId. The
            // query result replaces the list that was just cleared.
            MasterlistItems = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<NotificationOption>(MyNotification => MyNotification.NotificationId == Dialogueitem.DialogueItemId).Result;
            ScaleStatementDimensionsList = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetNotificationDimensions(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment)._eventId).Result;
            IsAnswered = Dialogueitem.IsAnswered;
            AnswerOnce = Dialogueitem.IsRespondOnlyOnce;
            ShowResultInApp = Dialogueitem.EnableClientShowResults;
            DialogueType = Dialogueitem.DialogueType.ToEnum<DialoguesItemType>(DialoguesItemType.Scale);
            AccessCode = Dialogueitem.Code;

            // When results may be shown in the app, an answered item opens on the response side.
            // Otherwise IsQuestionLayout stays true.
            if (ShowResultInApp)
                IsQuestionLayout = !IsAnswered;

            TimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(Android.Text.Format.DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
            ResponseTimeTextView.Text = TimeTextView.Text;
            TittleTextView.Text = Dialogueitem.Title;
            ResponseTittleTextView.Text = Dialogueitem.Title;
            // Unanswered items start every option at the mean dimension value. For dimension
            // values 1, 2, 3, 4, 5 the sum is 15 and the count 5, so each GivenScaleValue becomes
            // 3.
            if (!IsAnswered)
            {
                var noOfRecords = ScaleStatementDimensionsList.Count();
                var sum = ScaleStatementDimensionsList.Sum(x => x.NotificationDimensionValue);
                var average = sum / noOfRecords;
                MasterlistItems.ForEach(x => x.GivenScaleValue = average);
            }
            // The image view is shown only when a URL is present. Glide loads it with 10px rounded
            // corners and shows the default image while it loads.
            if (ExtensionHelper.IsValidString(Dialogueitem.ImageUrl))
            {
                MainImageView.Visibility = ViewStates.Visible;
                Glide.With(this)
                .Load(Dialogueitem.ImageUrl)
                .Apply(RequestOptions.BitmapTransform(new RoundedCorners(10)))
                .Placeholder(Resource.Drawable.DefaultDialogueImage)
                .Into(MainImageView);
            }
            // The description is rendered as HTML with newlines as <br>, and links are detected.
            // The URL of each link is recorded by its start offset in the shared
            // UrlsLinkSpan.UrlDictionary.
            if (ExtensionHelper.IsValidString(Dialogueitem.Description))
            {
                Description = Dialogueitem.Description;
                InfoTextView.Visibility = ViewStates.Visible;
                InfoTextView.Text = Description;
                var dialogueMessage = new SpannableString(Android.Text.Html.FromHtml(InfoTextView.Text.Replace("\n", "<br>")));
                Android.Text.Util.Linkify.AddLinks(dialogueMessage, Android.Text.Util.MatchOptions.All);
                // The dictionary is shared and keyed by offset, so it is cleared before entries
                // for this description are added; entries from an earlier item would otherwise
                // collide.
                UrlsLinkSpan.UrlDictionary.Clear();
                var urlSpans = dialogueMessage.GetSpans(0, dialogueMessage.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>();
                foreach (var urlSpan in urlSpans)
                {
                    var start = dialogueMessage.GetSpanStart(urlSpan);
                    UrlsLinkSpan.UrlDictionary.Add(start, urlSpan.URL);
                }

                // Registers this fragment for pre-draw on the description. OnPreDraw then runs
                // once the text has a layout and line count, shortens it, and unregisters itself.
                InfoTextView.OnPreDraw();
                InfoTextView.ViewTreeObserver.AddOnPreDrawListener(this);
            }

            BindItemView();
            CrossTextView.Text = "\uF00D";
            CrossTextView.SetTypeface(FontFactory.GetFontAwesome(this.Context), Android.Graphics.TypefaceStyle.Normal);

            // Both submit buttons start enabled, and the question counter starts hidden; the
            // questionnaire branch shows it again.
            SubmitButton.Enabled = true;
            ResponseSubmitButton.Enabled = true;
            CountLayout.Visibility= ViewStates.Gone;
            // A ParentQuestionnaireId of 0 means a standalone dialogue. Any other value means the
            // item is one step of a questionnaire, whose buttons are set in OnResume through
            // HandleSurvey.
            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                // With an access code set, the question side is made Invisible rather than Gone
                // and both sides stay hidden until AccessCodeSubmitButton accepts the code. That
                // handler then does the read marking and panel choice that the else branch does
                // here.
                if (AccessCode.IsValidString())
                {
                    ResponseLayout.Visibility = ViewStates.Gone;
                    QuestionLayout.Visibility = ViewStates.Invisible;
                    AccessCodeMainLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Marks the item read both in memory and in the database, and only the first
                    // time it is opened.
                    if (!Dialogueitem.IsRead)
                    {
                        Dialogueitem.IsRead = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    }
                    QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;
                    ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;
                    SetVisibility();
                    GetResponseUrl();
                }
            }
            else
            {
                // Questionnaire items always start on the question side with the position counter
                // visible.
                CountLayout.Visibility = ViewStates.Visible;
                ResponseLayout.Visibility = ViewStates.Gone;
                QuestionLayout.Visibility = ViewStates.Visible;
            }
            // Both listeners drive the "more" indicator: OnDraw keeps it in sync with whether more
            // content lies below, and OnScrollChanged hides it at the bottom.
            nestedScrollView.ViewTreeObserver.AddOnDrawListener(this);
            nestedScrollView.ViewTreeObserver.AddOnScrollChangedListener(this);
        }

        /// <summary>
        /// Turns the scroll position into a value from 0 to 85 across the scrollable range. The
        /// indicator hides and the scroll listener detaches when the value reaches exactly 85, and
        /// shows anywhere in between.
        /// </summary>
        public void OnScrollChanged()
        {
            // Maximum scroll offset: content bottom minus viewport height. For content of 2000px
            // in an 800px viewport it is 1200.
            double scrollViewHeight = nestedScrollView.GetChildAt(0).Bottom - nestedScrollView.Height;
            double scrollDistance = nestedScrollView.ScrollY;

            if (scrollDistance != 0)
            {
                // With a maximum of 1200, scrollY 600 gives 42.5 (indicator shown) and scrollY
                // 1200 gives 85 (indicator hidden for good).
                var pos = (scrollDistance / scrollViewHeight) * 85;
                // Exact equality means only a scroll that ends on the very bottom pixel counts as
                // finished.
                if(pos == 0 || pos == 85)        
                {
                    MoreIndicatorCardView.Visibility = ViewStates.Gone;
                    IsNeedToScroll = false;
                    nestedScrollView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
                }
                else
                {
                    MoreIndicatorCardView.Visibility = ViewStates.Visible;
                }
                // Any nonzero scroll detaches the draw listener, so after the first scroll only
                // this handler controls the indicator.
                nestedScrollView.ViewTreeObserver.RemoveOnDrawListener(this);
            }
        }

        /// <summary>
        /// Wires the clicks whose handlers never change: the more indicator, the image, the
        /// anonymous notice close, and the access-code submit. State-dependent buttons are wired in
        /// ChangeButtonText and HandleSurvey.
        /// </summary>
        void ButtonsClick()
        {            
            MoreIndicatorCardView.Click += (sender, e) =>
            {
                nestedScrollView.ViewTreeObserver.RemoveOnDrawListener(this);
                // Animates scrollY to the bottom edge of the options list over 650 ms. The
                // indicator is then hidden permanently by detaching both listeners and clearing
                // IsNeedToScroll.
                var animation = ObjectAnimator.OfInt(nestedScrollView, "scrollY", RecyclerView.Bottom);
                animation.SetDuration(650);
                animation.SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator());
                animation.Start();
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
                nestedScrollView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
                IsNeedToScroll = false;
            };
            MainImageView.Click += (sender, e) =>
            {
                // Opens the image full screen in a fragment added over answerLayout with slide
                // animations. It is put on the back stack so Back returns here.
                DialogImageDetailFragment newFragment = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
                Activity.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.slide_up, Resource.Animation.slide_up_remove, Resource.Animation.slide_down, Resource.Animation.slide_down_remove).Add(Resource.Id.answerLayout, newFragment).AddToBackStack(null).Commit();
            };
            CrossTextView.Click += (sender, e) =>
            {
                AnonymousLayout.Visibility = ViewStates.Gone;
                Dialogueitem.IsCrossClicked = true;
            };
            // An empty entry shows the required-code toast. A non-empty entry is compared to
            // AccessCode with case-sensitive string equality, and the field is cleared whether or
            // not it matched.
            AccessCodeSubmitButton.Click += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(AccessCodeEditText.Text))
                {
                    // On a match the code panel is hidden and the item marked read. The question
                    // or response side is then shown by IsQuestionLayout, and the buttons and
                    // results page are set up as in BindViews' standalone branch.
                    if (AccessCodeEditText.Text.Equals(AccessCode))
                    {
                        AccessCodeMainLayout.Visibility = ViewStates.Gone;
                        Util.HideKeyBoard(AccessCodeEditText, Ctx);
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                        ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;
                        QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;
                        SetVisibility();
                        GetResponseUrl();
                        // Clearing the code before setWCAGFocus makes focus go to the content
                        // header instead of the code panel's title.
                        AccessCode = string.Empty;
                        setWCAGFocus();
                    }
                    else
                    {
                        Toast.MakeText(Context, Resource.String.wrong_code, ToastLength.Long).Show();
                    }

                    // Cleared on both outcomes so a wrong code has to be typed again in full.
                    AccessCodeEditText.Text = string.Empty;
                }
                else
                {
                    Toast.MakeText(Context, Resource.String.required_code, ToastLength.Long).Show();
                }                
                
            };

        }
        /// <summary>
        /// Enters edit mode on an answered item. It snapshots the current options as new objects
        /// into ListItems so Cancel_Click can restore them, then lets ChangeButtonText show
        /// Submit/Cancel because IsEditResponseClick is set.
        /// </summary>
        private void Edit_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            IsCardEnabled = true;
            IsEditResponseClick = true;
            ListItems.Clear();
            // New NotificationOption objects are built so later edits to MasterlistItems do not
            // change the snapshot. Only the listed properties are carried over.
            foreach (var item in MasterlistItems)
            {
                ListItems.Add(new NotificationOption() { Id = item.Id, Text = item.Text, SortOrder = item.SortOrder, NotificationId = item.NotificationId, IsSelected = item.IsSelected, NotificationItemInitialRank = item.NotificationItemInitialRank, NotificationItemGivenRank = item.NotificationItemGivenRank, GivenScaleValue=item.GivenScaleValue});
            }
            ChangeButtonText();
        }

        /// <summary>
        /// Submits a standalone item. The card-enabled flag is cleared first, and SendResponse
        /// decides the next state once the server answers.
        /// </summary>
        private void Submit_Click(object sender, System.EventArgs e)
        {
            IsCardEnabled = false;
            SendResponse();
        }
        /// <summary>
        /// Last step of a questionnaire. The current item's values are stored in the parent's
        /// SurveyManager before the whole survey is sent, so this item is part of the payload.
        /// </summary>
        private void Finish_Click(object sender, System.EventArgs e)
        {
            ((DialogDetailBaseFragment)Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, this.DialogueType, MasterlistItems);
            SendSurveyResponse();
        }
        /// <summary>
        /// Sends the whole questionnaire through the parent's SurveyManager when the network is up.
        /// Otherwise it shows a retry/cancel dialog whose retry comes back through
        /// HandleSendSurveyResponse.
        /// </summary>
        void SendSurveyResponse()
        {
            if (EventApp.HelperClasses.Networking.IsNetworkAvailable(Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    // The request runs off the UI thread. Its continuation posts back with
                    // RunOnUiThread because it touches views and the progress bar.
                    Task.Run(async () =>
                    {
                      await ((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(AuthToken)
                                    .ContinueWith(response => {
                                        Ctx.RunOnUiThread(async () =>
                                        {
                                            SimpleProgressBar.Visibility = ViewStates.Invisible;
                                            SubmitButton.Visibility = ViewStates.Visible;
                                            // On success the item is marked answered in memory and
                                            // in the database. The parent then posts state,
                                            // applies gamification, and updates the survey
                                            // locally. After a 3-second pause, which leaves the
                                            // toast visible, the parent's back navigation runs.
                                            if (response.Result == RenleDex.Standard.HelperClasses.ResponseStatus.Success)
                                            {
                                                RemoveClicks();
                                                Dialogueitem.IsAnswered = true;
                                                IsAnswered = true;
                                                IsQuestionLayout = true;
                                                DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId, null);
                                                CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00C", Resources.GetString(Resource.String.survey_submitted));
                                                ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();                                              
                                                ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(this.Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                                                ((DialogDetailBaseFragment)Fragment).UpdateSurveyAnsweredLocally();
                                                // The delay runs inside the UI-thread lambda but is
                                                // awaited, so the UI thread is not held for the 3
                                                // seconds.
                                                await Task.Delay(3000);
                                                ((DialogDetailBaseFragment)Fragment).BackPressed();
                                            }
                                            else
                                            {
                                                CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00D", Resources.GetString(Resource.String.error_SubmitResponse));
                                            }
                                        });
                                    });
                    });
                }
                catch (System.Exception ex)
                {
                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;
                    Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                // The final argument passes false to the dialog helper. Retry calls
                // HandleSendSurveyResponse with isClick true.
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.dialog_retry), Resources.GetString(Resource.String.dialog_cancel), Resources.GetString(Resource.String.dialog_error_occured_dialog), HandleSendSurveyResponse, false);
            }
        }
        /// <summary>
        /// Saves this item's values to SurveyManager and then asks the parent to move to the next
        /// item. The order matters because the parent may replace this fragment.
        /// </summary>
        private void Next_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, this.DialogueType, MasterlistItems);
            ((DialogDetailBaseFragment)Fragment).NextBtnClick();
        }
        /// <summary>
        /// Goes back without saving this item's current values to SurveyManager.
        /// </summary>
        private void Previous_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).PreviousBtnClick();
        }
        /// <summary>
        /// Shows the response side. flip rewires the buttons for the new face once it has toggled
        /// IsQuestionLayout.
        /// </summary>
        private void ViewResponse_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            flip();
        }
        /// <summary>
        /// Leaves edit mode by restoring the snapshot taken by an edit handler and rebuilding the
        /// adapter. The buttons are then rebuilt for the non-edit state.
        /// </summary>
        private void Cancel_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            // With results hidden and multiple responses allowed, the View Response button, shown
            // as Cancel during edit, is hidden again.
            if (!ShowResultInApp && !AnswerOnce)
                ViewResponseButton.Visibility = ViewStates.Gone;

            // Refills the existing list rather than replacing it, so MasterlistItems now holds the
            // snapshot objects.
            MasterlistItems.Clear();
            MasterlistItems.AddRange(ListItems);
            BindItemView();
            ChangeButtonText();
        }
        /// <summary>
        /// Edit Response pressed on the response side. It takes the same snapshot as Edit_Click and
        /// flips to the question side, where ChangeButtonText shows Submit/Cancel.
        /// </summary>
        private void ResponseSubmitButton_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            IsCardEnabled = true;
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (var item in MasterlistItems)
            {
                ListItems.Add(new NotificationOption() { Id = item.Id, Text = item.Text, SortOrder = item.SortOrder, NotificationId = item.NotificationId, IsSelected = item.IsSelected, NotificationItemInitialRank = item.NotificationItemInitialRank, NotificationItemGivenRank = item.NotificationItemGivenRank, GivenScaleValue = item.GivenScaleValue });
            }
            flip();
        }
        private void ResponseViewResponseButton_Click(object sender, System.EventArgs e)
        {
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Detaches every state-dependent handler from both button pairs. ChangeButtonText and
        /// HandleSurvey call it before attaching handlers, so a button never fires two handlers at
        /// once after repeated state changes.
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
        /// <summary>
        /// Resets to the question side unless results are shown in the app and the item is
        /// answered, then rebuilds the buttons for that side.
        /// </summary>
        void SetVisibility()
        {
            IsQuestionLayout = true;
            if (ShowResultInApp && IsAnswered)
                IsQuestionLayout = false;
            ChangeButtonText();
        }
        /// <summary>
        /// A new adapter is built over the current lists each time. Cancel_Click relies on this to
        /// show the restored values.
        /// </summary>
        private void BindItemView()
        {
            ListAdapter = new ScalingDialogueAdapter(MasterlistItems, ScaleStatementDimensionsList);
            RecyclerView.SetAdapter(ListAdapter);
        }
        /// <summary>
        /// Lets the user change options only when the submit layout is visible and its label is not
        /// the respond-to-survey or Edit Response text. An answered questionnaire item stays locked
        /// as well. For example, an answered standalone item shows Edit Response and is locked
        /// until Edit_Click switches the label to Submit.
        /// </summary>
        public void DisableItems()
        {
            var SubmitLayoutVisible = SubmitButtonLayout.Visibility == ViewStates.Visible;
            IsCardEnabled = false;
            if (SubmitLayoutVisible)
            {
                // The check compares the visible label with resource strings, so it depends on
                // ChangeButtonText or HandleSurvey having set the text first.
                if (SubmitButton.Text.Equals(Resources.GetString(Resource.String.issurvey)) || SubmitButton.Text.Equals(Resources.GetString(Resource.String.EditResponse)))
                    IsCardEnabled = false;
                else
                {
                    IsCardEnabled = true;
                    // Inside a questionnaire an answered item is read-only even with a Submit or
                    // finish label.
                    if (Dialogueitem.ParentQuestionnaireId > 0 && IsAnswered)
                        IsCardEnabled = false;
                }
            }
            ListAdapter.setIsCardEnabled(IsCardEnabled);
            ListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Animates the card turn between the two sides and toggles IsQuestionLayout. The buttons
        /// are updated right away, and 1 s later the side that is now at the back is hidden.
        /// </summary>
        public async void flip()
        {
            ResponseLayout.Visibility = ViewStates.Visible;
            QuestionLayout.Visibility = ViewStates.Visible;
            // Camera distance scales with screen density to keep the 3D rotation from distorting;
            // at density 2 it is 90000.
            var scale = Context.Resources.DisplayMetrics.Density;
            var cameraDistance = 45000 * scale;
            QuestionLayout.SetCameraDistance(cameraDistance);
            ResponseLayout.SetCameraDistance(cameraDistance);
            // Both sides are made visible first so the front and back animators can run together
            // on them.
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
            // Toggled before ChangeButtonText so the buttons match the side now facing the user.
            IsQuestionLayout = !IsQuestionLayout;
            ChangeButtonText();
            // Waits 1000 ms for the animators before hiding the back side. flip is async void, so
            // callers continue without waiting.
            await Task.Delay(1000);
            LayoutVisibility();
            setWCAGFocus();
        }
        /// <summary>
        /// Shows only the current side: question when IsQuestionLayout is true, response otherwise.
        /// </summary>
        void LayoutVisibility()
        {
            QuestionLayout.Visibility = ViewStates.Visible;
            ResponseLayout.Visibility = ViewStates.Gone;
            if (!IsQuestionLayout)
            {
                QuestionLayout.Visibility = ViewStates.Gone;
                ResponseLayout.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Sets labels, visibility and click handlers for the current face and state. Questionnaire
        /// items go to HandleSurvey. Standalone items on the question side follow edit mode first,
        /// then answered or not. The response side offers Respond and Edit/Respond, depending on
        /// IsAnswered and AnswerOnce.
        /// </summary>
        public void ChangeButtonText()
        {
            RemoveClicks();
            if (IsQuestionLayout)
            {
                // Questionnaire items use Previous/Next/Submit navigation instead of the
                // standalone buttons.
                if (Dialogueitem.ParentQuestionnaireId > 0)
                {
                    HandleSurvey();
                }
                else
                {
                    ViewResponseButton.Visibility = ShowResultInApp ? ViewStates.Visible : ViewStates.Gone;
                    ViewResponseButton.Text = Resources.GetString(Resource.String.AddHighlightsViewResponse);

                    // Edit mode shows Submit and Cancel. The flag is cleared right after, so the
                    // next rebuild goes back to normal mode.
                    if (IsEditResponseClick)
                    {
                        SubmitButtonLayout.Visibility = ViewStates.Visible;
                        ViewResponseButton.Visibility = ViewStates.Visible;
                        SubmitButton.Text = Resources.GetString(Resource.String.Submit).ToUpper();
                        ViewResponseButton.Text = Resources.GetString(Resource.String.dialog_cancel).ToUpper();
                        ViewResponseButton.Click += Cancel_Click;
                        SubmitButton.Click += Submit_Click;
                        IsEditResponseClick = false;
                    }
                    else
                    {
                        ViewResponseButton.Click += ViewResponse_Click;
                        // An unanswered item gets Submit. An answered item gets Edit Response,
                        // which is hidden entirely when only one response is allowed.
                        if (!IsAnswered)
                        {
                            SubmitButtonLayout.Visibility = ViewStates.Visible;
                            SubmitButton.Text = Resources.GetString(Resource.String.Submit).ToUpper();
                            SubmitButton.Click += Submit_Click;
                        }                            
                        else
                        {
                            SubmitButton.Text = Resources.GetString(Resource.String.EditResponse);
                            SubmitButton.Click += Edit_Click;
                            SubmitButtonLayout.Visibility = AnswerOnce ? ViewStates.Gone : ViewStates.Visible;
                        }
                    }
                }
                // The anonymous-response notice appears only when the item allows anonymous
                // replies and the user has not closed it with the cross.
                if (Dialogueitem.EnableResponseAnonymously)
                    AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;

                // Recomputes whether option cards accept input now that labels and visibility are
                // set.
                DisableItems();
            }
            else
            {
                // The response-side title may wrap to two lines and is ellipsized after that.
                this.ResponseTittleTextView.SetSingleLine(false);
                this.ResponseTittleTextView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                this.ResponseTittleTextView.SetMaxLines(2);
                ResponseViewResponseButton.Text = Resources.GetString(Resource.String.AddHighlightsRespondQuestion);
                // The second button reads Edit Response for an answered item, otherwise the
                // respond label. ResponseSubmitButton_Click flips back to the question side either
                // way.
                ResponseSubmitButton.Text = IsAnswered ? Resources.GetString(Resource.String.EditResponse) : Resources.GetString(Resource.String.issurvey);
                ResponseViewResponseButton.Visibility = ViewStates.Visible;
                ResponseViewResponseButton.Click += ResponseViewResponseButton_Click;
                ResponseSubmitButton.Click += ResponseSubmitButton_Click;
                if (!IsAnswered)
                {
                    ResponseSubmitButtonLayout.Visibility = ViewStates.Visible;
                }
                else
                    ResponseSubmitButtonLayout.Visibility = AnswerOnce ? ViewStates.Gone : ViewStates.Visible;
            }
        }
        /// <summary>
        /// Sets the questionnaire button row from SurveyItemCount. The last item gets Submit wired
        /// to Finish_Click, hidden (Invisible) when already answered. The first item hides Previous
        /// and gets Next. Middle items get Previous and Next. A one-item survey takes the last-item
        /// branch and hides Previous too.
        /// </summary>
        public void HandleSurvey()
        {
            RemoveClicks();
            SubmitButton.Text = Resources.GetString(Resource.String.finish).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.btn_previous);
            ViewResponseButton.Click += Previous_Click;
            if (Dialogueitem.EnableResponseAnonymously)
                AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;
            // For example, with a count of 3 of 3 this is the last item; 1 of 3 takes the
            // first-item branch; 2 of 3 takes the final else.
            if (SurveyItemCount.Item1 == SurveyItemCount.Item2)
            {
                if (IsAnswered)
                    SubmitButtonLayout.Visibility = ViewStates.Invisible;
                SubmitButton.Text = Resources.GetString(Resource.String.Submit).ToUpper();
                SubmitButton.Click += Finish_Click;
                if (SurveyItemCount.Item2 == 1)
                    ViewResponseButton.Visibility= ViewStates.Invisible;
            }
            else if (SurveyItemCount.Item1 == 1)
            {
                // No previous item exists at position 1. Invisible keeps the button's space in the
                // layout.
                ViewResponseButton.Visibility= ViewStates.Invisible;
                SubmitButton.Click += Next_Click;
            }
            else
            {
                SubmitButton.Click += Next_Click;
            }
            DisableItems();
        }


        /// <summary>
        /// Sends a standalone item's options to the server when the network is up. Otherwise it
        /// shows a retry/cancel dialog that calls HandleSendResponse. The submit button is swapped
        /// for the progress bar during the request.
        /// </summary>
        void SendResponse()
        {
            if (EventApp.HelperClasses.Networking.IsNetworkAvailable(Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    Task.Run(async () =>
                    {
                        // The helper receives the item type, the current options and the database
                        // parameters. Its status comes back to the continuation, which posts UI
                        // changes to the activity thread.
                        await RenleDex.Standard.HelperClasses.DialogueHelper.SubmitOptionsDialogueReponse(AuthToken, this.DialogueType, MasterlistItems, Util.DBManagerParams)
                                    .ContinueWith(response =>
                                        Ctx.RunOnUiThread(() =>
                                        {
                                            SimpleProgressBar.Visibility = ViewStates.Invisible;
                                            SubmitButton.Visibility = ViewStates.Visible;
                                            if (response.Result == RenleDex.Standard.HelperClasses.ResponseStatus.Success)
                                            {
                                                // On success the item is marked answered in memory,
                                                // on the parent and in the database. With in-app
                                                // results it flips to the response side; otherwise
                                                // the question side is rebuilt to show Edit Response
                                                // or nothing.
                                                RemoveClicks();
                                                Dialogueitem.IsAnswered = true;
                                                ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                                                IsAnswered = true;
                                                IsQuestionLayout = true;
                                                DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId, null);
                                                if (ShowResultInApp)
                                                    flip();
                                                else
                                                    SetVisibility();
                                                CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00C", Resources.GetString(Resource.String.survey_submitted));
                                                ((DialogDetailBaseFragment)Fragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                                                setWCAGFocus();
                                            }
                                            else
                                            {
                                                // Failure leaves the current state and buttons as
                                                // they were so the user can submit again.
                                                CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00D", Resources.GetString(Resource.String.error_SubmitResponse));
                                                Toast.MakeText(Context, Resources.GetString(Resource.String.error_SubmitResponse), ToastLength.Short).Show();
                                            }
                                        })
                                        
                                     );
                    });
                }
                catch (System.Exception ex)
                {
                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;
                    Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                // The retry/cancel dialog calls HandleSendResponse with the user's choice.
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.dialog_retry), Resources.GetString(Resource.String.dialog_cancel), Resources.GetString(Resource.String.dialog_error_occured_dialog), HandleSendResponse, false);
            }
        }

        /// <summary>
        /// Retry callback from the no-network dialog: true resends, false does nothing. Exceptions
        /// from the retry are only logged.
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
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Same as HandleSendResponse, but for the questionnaire submit path.
        /// </summary>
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
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads the server results page for this item into the WebView, with the decoded auth
        /// token as the Authorization header. Nothing is loaded when the network is down.
        /// </summary>
        private void GetResponseUrl()
        {
            if (EventApp.HelperClasses.Networking.IsNetworkAvailable(Context))
            {
                // The token is URL-encoded into the path. For item 42 the URL ends in
                // /api/GetResultsClient/Dialogue/42/ followed by the encoded token.
                var Url = Core.AppSettings.Current.DialogueResultsUrl + "/api/GetResultsClient/" + "Dialogue/" + Dialogueitem.DialogueItemId.ToString() + "/" +
                           System.Web.HttpUtility.UrlEncode(AuthToken);
                if (Url.IsValidString())
                {
                    // The header carries the decoded token, while the path above carries the
                    // encoded one.
                    var authToken = HttpUtility.UrlDecode(AuthToken);
                    var headers = new Dictionary<string, string>();
                    headers.Add("Authorization", authToken);

                    // The client gets the headers so the pages it handles can carry the
                    // Authorization value.
                    MainWebView.SetWebViewClient(new WebViewClientClass(headers, Context));

                    MainWebView.LoadUrl(Url);
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.error_SubmitResponse), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Runs once after the description is laid out. If the text needs 4 or more lines, it is
        /// cut to 3 lines ending in a clickable, colored "...view more" link. Links in the result
        /// are then turned into UrlsLinkSpan spans. It always returns true, so drawing goes on.
        /// </summary>
        public bool OnPreDraw()
        {
            if (IsQuestionLayout)
            {
                int endPosition = 0;
                // Descriptions of up to 3 lines stay whole. From 4 lines on, only the first 3 are
                // kept.
                int maxLines = 4;
                int endLineCount = 0;
                try
                {
                    InfoTextView.Text = Description;
                    var inMessage = new SpannableStringBuilder(Android.Text.Html.FromHtml(Description));
                    var viewMoreText = "..." + Resources.GetString(Resource.String.view_more);

                    // Unregistered before the text is changed, so the resulting relayout does not
                    // call this method again.
                    InfoTextView.ViewTreeObserver.RemoveOnPreDrawListener(this);
                    var lineCount = InfoTextView.LineCount;
                    // The line count comes from the full description set just above. The cut falls
                    // at the end of the third line (index 2).
                    if (lineCount >= maxLines)
                    {
                        lineCount = maxLines - 1;
                        var startPosition = 0;
                        // GetLineEnd gives the character offset after the third line, and that
                        // offset is applied to the raw Description text.
                        endPosition = InfoTextView.Layout.GetLineEnd(lineCount - 1);
                        endLineCount = endPosition;

                        // Takes the first endPosition characters, then replaces the last
                        // (viewMoreText.Length + 1) of them with a space and the view-more text.
                        // The length stays equal to endPosition.
                        var abc = Description.Substring(startPosition, endPosition);
                        // For example, if viewMoreText is 12 characters and endPosition 150,
                        // characters 0 to 136 are kept, then " " and the 12-character label
                        // follow, 150 in total.
                        var def = abc.Substring(0, abc.Length - (viewMoreText.Length + 1)) + " " + viewMoreText;
                        var text = def.Replace("\n", "<br>");
                        InfoTextView.Text = text;

                        inMessage = new SpannableStringBuilder(Android.Text.Html.FromHtml(text));
                        var foregroundSpan = new ForegroundColorSpan(Util.GetColorEx(Ctx, Resource.Color.mid_dark_blue));

                        // Both spans cover the space plus the view-more label at the end of the
                        // rendered text, which is what makes only that part colored and clickable.
                        var foregroundSpanStart = inMessage.Count() - (viewMoreText.Length + 1);
                        var foregroundSpanEnd = inMessage.Count();

                        // The clickable span gets the original description and the cut position,
                        // so tapping it can restore or expand the full text.
                        MyClickableSpan myClickableSpan = new MyClickableSpan(Context, lineCount, endPosition, InfoTextView, Description);
                        inMessage.SetSpan(myClickableSpan, foregroundSpanStart, foregroundSpanEnd, SpanTypes.InclusiveExclusive);

                        inMessage.SetSpan(foregroundSpan, foregroundSpanStart, foregroundSpanEnd, SpanTypes.InclusiveExclusive);
                    }
                    else
                    {
                        Console.WriteLine("error in");
                    }

                    // Link detection runs on both the shortened and the untouched text.
                    Android.Text.Util.Linkify.AddLinks(inMessage, Android.Text.Util.MatchOptions.All);

                    var urlSpans = inMessage.GetSpans(0, inMessage.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>();
                    foreach (var urlSpan in urlSpans)
                    {
                        var start = inMessage.GetSpanStart(urlSpan);
                        var end = inMessage.GetSpanEnd(urlSpan);
                        // Each detected URLSpan is replaced by a UrlsLinkSpan over the same range.
                        // The span is given the start offset, the same key used for
                        // UrlsLinkSpan.UrlDictionary in BindViews.
                        var uspan = new UrlsLinkSpan(Ctx, urlSpan.URL, start);
                        inMessage.SetSpan(uspan, start, end, SpanTypes.InclusiveExclusive);
                        //Remove span
                        inMessage.RemoveSpan(urlSpan);
                    }
                    InfoTextView.MovementMethod = LinkMovementMethod.Instance;
                    InfoTextView.SetText(inMessage, TextView.BufferType.Spannable);
                }
                catch (Exception ex)
                {

                }

            }
            // Returning true lets the current draw pass go on.
            return true;
        }

        /// <summary>
        /// On each resume a questionnaire item refreshes its counter and buttons from the parent's
        /// current position. A standalone item logs a view to analytics each time.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Repeats the questionnaire layout from BindViews because the parent's position may
            // have changed while the fragment was paused.
            if (Dialogueitem.ParentQuestionnaireId > 0)
            {
                CountLayout.Visibility = ViewStates.Visible;
                ResponseLayout.Visibility = ViewStates.Gone;
                QuestionLayout.Visibility = ViewStates.Visible;
                if (Fragment != null)
                {
                    // SurveyItemCount has to be set here before HandleSurvey runs below, since
                    // HandleSurvey reads both of its values.
                    SurveyItemCount = ((DialogDetailBaseFragment)Fragment).GetTextCount();
                    TxtPosition.Text = SurveyItemCount.Item1.ToString();
                    TxtCount.Text = "/" + SurveyItemCount.Item2.ToString();
                    var contentDescriptionout = GetString(Resource.String.image_net_string);
                    CountLayout.ContentDescription = TxtPosition.Text + contentDescriptionout + TxtCount.Text;
                }
                HandleSurvey();
            }
            else
            {
                // Logged on every resume, not just the first display.
                AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId, AuthToken , _appId, "Dialogue");
            }
            setWCAGFocus();
        }
        /// <summary>
        /// Shows the indicator while the scroll view can still move down and IsNeedToScroll is
        /// true, and hides it when it cannot. The callback stops once OnScrollChanged or the
        /// indicator click detaches it.
        /// </summary>
        public void OnDraw()
        {
            if (nestedScrollView.CanScrollVertically(1))
            {
                if (IsNeedToScroll)
                {
                    MoreIndicatorCardView.Visibility = ViewStates.Visible;
                    Console.WriteLine("201");
                }                   
            }
            else
            {
                // Content that fits, or a view already at the bottom, never shows the indicator.
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Sends an accessibility focus event to the header users should hear first: the code
        /// panel's title while a code is required, otherwise the time text of the side that is
        /// showing.
        /// </summary>
        private void setWCAGFocus()
        {
            // AccessCode is emptied after a correct code, so from then on focus goes to the
            // content headers.
            if (!ExtensionHelper.IsValidString(AccessCode))
            {
                if (IsQuestionLayout)
                {
                    TimeTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
                }
                else
                {
                    ResponseTimeTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
                }
            }
            else
            {                
                HeaderTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
            }
        }
    }
}
