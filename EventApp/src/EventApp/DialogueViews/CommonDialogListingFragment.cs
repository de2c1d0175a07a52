/*
 * Shows one dialogue item (a poll, a pick-correct question or one step of a multi-item survey)
 * with two faces, a question face holding the selectable options and a response face holding a
 * results page in a WebView. The view setup path runs InitViews, then SetColors, then BindViews,
 * then ButtonsClick. BindViews loads the options from the local database, decides which face or
 * access-code gate shows first, and calls ChangeButtonText. ChangeButtonText and HandleSurvey
 * always detach every submit and secondary handler through RemoveClicks before attaching the ones
 * that fit the current state. That state lives in shared flags (IsQuestionLayout, IsAnswered,
 * AnswerOnce, IsEditResponseClick, IsCardEnabled). Submissions run off the UI thread and come back
 * through Ctx.RunOnUiThread, then mark the item answered locally, notify the parent fragment and
 * flip or refresh the faces.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Views.Accessibility;
using Android.Text.Format;
using Bumptech.Glide.Load.Resource.Bitmap;
using Android.Webkit;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Adapter.Common;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using EventApp.Models;
using Java.Lang;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using Application = Android.App.Application;
using static Android.Views.ViewGroup;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Besides being the fragment, the class acts as three view-tree listeners: the pre-draw
    /// callback truncates the description once its line count is known, and the draw and scroll
    /// callbacks show or hide the floating "more" indicator.
    /// </summary>
    public class CommonDialogListingFragment : AndroidX.Fragment.App.Fragment, ViewTreeObserver.IOnPreDrawListener, ViewTreeObserver.IOnDrawListener, ViewTreeObserver.IOnScrollChangedListener
    {
        /// <summary>
        /// Bundle key under which Dialogueitem is stored as JSON, so a recreated fragment can
        /// rebuild itself without constructor arguments.
        /// </summary>
        private const string CONTENT_KEY = "DialogueModel";
        /// <summary>
        /// Keeps the full description text so OnPreDraw can rebuild the shortened version from the
        /// complete source, not from the already-truncated TextView text.
        /// </summary>
        string Description = string.Empty;
        AndroidX.CardView.Widget.CardView MoreIndicatorCardView;
        NestedScrollView nestedScrollView;
        EditText AccessCodeEditText;

        ConstraintLayout ResponseLayout, QuestionLayout, AnonymousLayout,
        AccessCodeMainLayout, CountLayout, SubmitButtonLayout, ResponseSubmitButtonLayout;

        /// <summary>
        /// The live option list: it is bound to the adapter, mutated by taps and sent on submit.
        /// </summary>
        List<NotificationOption> MasterlistItems = new List<NotificationOption>();
        /// <summary>
        /// Snapshot of the options taken when editing starts, so Cancel_Click can put the previous
        /// selection back.
        /// </summary>
        List<NotificationOption> ListItems = new List<NotificationOption>();

        WebView MainWebView;
        ATextView ResponseTimeTextView, ResponseTittleTextView, TimeTextView, HeaderTextView, TittleTextView,
       InfoTextView, CrossTextView, CodeIcon, TxtPosition, TxtCount;

        ImageView MainImageView;
        string AuthToken = string.Empty, AccessCode = string.Empty;
        AView HeaderLayout, ResponseHeaderLayout, ResponseWebLayout, ResponseBottomLayout, BottomLayout,
            AccessCodeLayout, MoreIndicatorLayout
        ;
        RecyclerView RecyclerView;
        Button SubmitButton, ViewResponseButton, ResponseSubmitButton, ResponseViewResponseButton, AccessCodeSubmitButton;
        ProgressBar SimpleProgressBar;
        CommonListingDialogueAdapter MlistAdapter;
        /// <summary>
        /// IsQuestionLayout picks the visible face. AnswerOnce hides edit controls after an answer.
        /// IsNeedToScroll stays true until the user scrolls to an end or taps the indicator, and
        /// OnDraw reads it before showing the indicator.
        /// </summary>
        bool IsQuestionLayout = true, AnswerOnce = true, IsNeedToScroll = true;
        /// <summary>
        /// Whether tapping an option changes the selection; DisableItems recomputes it and passes
        /// it to the adapter.
        /// </summary>
        bool IsCardEnabled;

        /// <summary>
        /// IsMoveToNextScreen is a one-shot flag that DisableItems consumes to lock the options
        /// after a pick-correct submission. IsEditResponseClick makes the next ChangeButtonText
        /// show Update/Cancel, and ChangeButtonText resets it to false.
        /// </summary>
        bool IsMoveToNextScreen = false, IsAnswered = false, ShowResultInApp, IsEditResponseClick = false;


        /// <summary>
        /// The four flip animators are loaded in InitViews; flip starts the Right pair to go from
        /// question to response and the Left pair to go back.
        /// </summary>
        AnimatorSet LeftFrontAnimation;
        AnimatorSet LeftBackAnimation;
        AnimatorSet RightFrontAnimation;
        AnimatorSet RightbackAnimation;
        /// <summary>
        /// Stays null unless the item is PickCorrect; BindItemView hands it to the adapter, and the
        /// submit paths wait while it is visible.
        /// </summary>
        PickCorrectFeedbackUI FeedbackUIInstace = null;
        /// <summary>
        /// Holds the parent fragment, which every navigation and survey call casts to
        /// DialogDetailBaseFragment.
        /// </summary>
        AndroidX.Fragment.App.Fragment Fragment;
        public RenleDex.Standard.HelperClasses.DialoguesItemType DialogueType;
        DialogueItemModel Dialogueitem;
        /// <summary>
        /// Pair of (current position, total count) taken from the parent in OnResume. It is only
        /// assigned for survey items with a parent fragment, and HandleSurvey reads both values.
        /// </summary>
        Tuple<int, int> SurveyItemCount;
        /// <summary>
        /// Hosting activity captured in OnAttach; it is used for RunOnUiThread, toasts and keyboard
        /// hiding.
        /// </summary>
        Activity Ctx = null;

        /// <summary>
        /// Parameterless constructor used when the framework recreates the fragment; Dialogueitem
        /// then comes back from the saved bundle in OnCreateView.
        /// </summary>
        public CommonDialogListingFragment() { }
        /// <summary>
        /// Moves accessibility focus to the header of whatever is on screen. While an access code
        /// is still pending, that is the code gate's header. Otherwise it is the time label of the
        /// question face or the response face, depending on IsQuestionLayout. AccessCode is cleared
        /// after a correct entry, so after that focus goes to the face.
        /// </summary>
        public void setWCAGFocus()
        {

            if (!RenleDex.Standard.HelperClasses.ExtensionHelper.IsValidString(AccessCode))
            {
                if (!IsQuestionLayout)
                    ResponseTimeTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
                else
                    TimeTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
            }
            else
            {

                HeaderTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
            }
        }

        /// <summary>
        /// Current app id, read in SetColors and reused for the analytics call in OnResume.
        /// </summary>
        int _appId;
        /// <summary>
        /// Normal entry point; the item passed here is what OnSaveInstanceState later serializes.
        /// </summary>
        public CommonDialogListingFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Ctx is only set when the context is an Activity; the later RunOnUiThread and toast
            // calls depend on it.
            if (context is Activity)
            {
                Ctx = (Activity)context;
            }
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Serialized with Newtonsoft so the whole model, including flags such as
            // IsCrossClicked, survives recreation.
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// Inflates the main layout and restores Dialogueitem from the bundle before InitViews,
        /// because BindViews reads Dialogueitem straight away.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            var view = inflater.Inflate(EventApp.Resource.Layout.DialogueMainLayout, container, false);
            // Restoration only happens when the bundle actually holds the key; otherwise the
            // constructor-supplied item is kept.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(CONTENT_KEY))
            {
                var value = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(DialogueItemModel)) as DialogueItemModel;

                Dialogueitem = value;
            }
            InitViews(view);
            return view;
        }

        /// <summary>
        /// Looks up all child views, styles them, configures the WebView and animators, then binds
        /// data and click handlers. Several layouts reuse the same ids (tvTime, tvTittle, Submit,
        /// cancel, submitButtonLayout), so each lookup is scoped to its containing layout. For
        /// example, Resource.Id.Submit found under BottomLayout is the question-face button, and
        /// under ResponseBottomLayout it is the response-face button.
        /// </summary>
        void InitViews(View view)
        {
            nestedScrollView = view.FindViewById<NestedScrollView>(EventApp.Resource.Id.main_nestedscrollview);
            AccessCodeMainLayout = view.FindViewById<ConstraintLayout>(EventApp.Resource.Id.AccessCodeMainLayout);
            AnonymousLayout = view.FindViewById<ConstraintLayout>(EventApp.Resource.Id.AnonymousLayout);
            ResponseLayout = view.FindViewById<ConstraintLayout>(EventApp.Resource.Id.ResponseLayout);
            QuestionLayout = view.FindViewById<ConstraintLayout>(EventApp.Resource.Id.QuestionLayout);
            HeaderLayout = view.FindViewById<AView>(EventApp.Resource.Id.HeaderLayout);
            ResponseWebLayout = view.FindViewById<AView>(EventApp.Resource.Id.ResponseWebLayout);
            BottomLayout = view.FindViewById<AView>(EventApp.Resource.Id.BottomLayout);
            AccessCodeLayout = view.FindViewById<AView>(EventApp.Resource.Id.AccessCodeLayout);
            MoreIndicatorLayout = view.FindViewById<AView>(EventApp.Resource.Id.MoreBottomLayout);


            // The response header and bottom bar are nested inside ResponseWebLayout, so they are
            // found through it rather than through the root view.
            ResponseBottomLayout = ResponseWebLayout.FindViewById<AView>(EventApp.Resource.Id.ResponseBottomLayout);
            ResponseHeaderLayout = ResponseWebLayout.FindViewById<AView>(EventApp.Resource.Id.ResponseHeaderLayout);

            HeaderTextView = (ATextView)AccessCodeLayout.FindViewById(EventApp.Resource.Id.tvHeader);

            ResponseTittleTextView = (ATextView)ResponseHeaderLayout.FindViewById(EventApp.Resource.Id.tvTittle);
            ResponseTimeTextView = (ATextView)ResponseHeaderLayout.FindViewById(EventApp.Resource.Id.tvTime);

            MainWebView = (WebView)ResponseWebLayout.FindViewById(EventApp.Resource.Id.main_webview);
            CodeIcon = (ATextView)AccessCodeLayout.FindViewById(EventApp.Resource.Id.codeIcon);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(EventApp.Resource.Id.Button);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.etAccessCode);
            // The code icon and the cross icon are drawn as glyph characters with the FontAwesome
            // typeface from FontFactory.
            CodeIcon.Text = "\uF023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);

            TimeTextView = (ATextView)HeaderLayout.FindViewById(EventApp.Resource.Id.tvTime);
            TittleTextView = (ATextView)HeaderLayout.FindViewById(EventApp.Resource.Id.tvTittle);

            CrossTextView = view.FindViewById<ATextView>(EventApp.Resource.Id.crossTextView);
            InfoTextView = view.FindViewById<ATextView>(EventApp.Resource.Id.infoTextView);
            MainImageView = view.FindViewById<ImageView>(EventApp.Resource.Id.main_imageview);
            RecyclerView = view.FindViewById<RecyclerView>(EventApp.Resource.Id.combineRecycleview);

            MoreIndicatorCardView = (AndroidX.CardView.Widget.CardView)MoreIndicatorLayout.FindViewById(EventApp.Resource.Id.MoreBottomCardView);

            CountLayout = (ConstraintLayout)BottomLayout.FindViewById(EventApp.Resource.Id.CountLayout);
            TxtPosition = (ATextView)BottomLayout.FindViewById(EventApp.Resource.Id.txtPosition);
            TxtCount = (ATextView)BottomLayout.FindViewById(EventApp.Resource.Id.txtCount);

            SubmitButton = (Button)BottomLayout.FindViewById(EventApp.Resource.Id.Submit);
            ViewResponseButton = (Button)BottomLayout.FindViewById(EventApp.Resource.Id.cancel);
            SubmitButtonLayout = (ConstraintLayout)BottomLayout.FindViewById(EventApp.Resource.Id.submitButtonLayout);
            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(EventApp.Resource.Id.progressBar);

            ResponseSubmitButton = (Button)ResponseBottomLayout.FindViewById(EventApp.Resource.Id.Submit);
            ResponseViewResponseButton = (Button)ResponseBottomLayout.FindViewById(EventApp.Resource.Id.cancel);
            ResponseSubmitButtonLayout = (ConstraintLayout)ResponseBottomLayout.FindViewById(EventApp.Resource.Id.submitButtonLayout);

            // Must run after the button and layout lookups above, since it tints those views
            // directly.
            SetColors();
            // The results page loaded in GetResponseUrl needs JavaScript and DOM storage; wide
            // viewport plus overview mode fit the page to the view width, and zoom stays off.
            MainWebView.Settings.JavaScriptEnabled = true;
            MainWebView.Settings.SetSupportZoom(false);
            MainWebView.Settings.DomStorageEnabled = true;
            MainWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            MainWebView.Settings.BuiltInZoomControls = false;
            MainWebView.Settings.LoadWithOverviewMode = true;
            MainWebView.Settings.UseWideViewPort = true;
            // The comparison is strictly greater than Lollipop, so the mixed-content setting is
            // only applied on later versions.
            if (global::Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.Lollipop)
            {
                MainWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
            }
            MainWebView.SetBackgroundColor(Util.GetColorEx(Context, Resource.Color.cardview_background_color));
            // Each animator set has no target yet; flip calls SetTarget on the question and
            // response layouts just before starting them.
            LeftFrontAnimation = AnimatorInflater.LoadAnimator(this.Context,
                Resource.Animator.to_english) as AnimatorSet;
            LeftBackAnimation = AnimatorInflater.LoadAnimator(this.Context,
                Resource.Animator.to_french) as AnimatorSet;

            RightbackAnimation = AnimatorInflater.LoadAnimator(this.Context,
                Resource.Animator.to_french_reverse) as AnimatorSet;
            RightFrontAnimation = AnimatorInflater.LoadAnimator(this.Context,
                Resource.Animator.to_english_reverse) as AnimatorSet;
            // BindViews runs first because it sets up the state-dependent handlers through
            // ChangeButtonText; ButtonsClick then adds the fixed handlers, which stay attached for
            // the fragment's life.
            BindViews();
            ButtonsClick();
        }
        /// <summary>
        /// Applies the event's branding colors to buttons, progress bar and counter text, reading
        /// the current event record synchronously by blocking on each task's Result. Any exception,
        /// such as a color string Color.ParseColor cannot parse or a missing theme, is caught and
        /// logged. In that case the colors set up to that point stay and the rest keep their layout
        /// defaults.
        /// </summary>
        private void SetColors()
        {
            try
            {
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                var EventId = SecureStorageWrapper.GetEventId(_appId).Result;
                var clientEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(EventId).Result;

                if (clientEvent != null)
                {
                    string backColor = clientEvent.CustomBrandingTheme.PrimaryBackgroundColor;
                    string frontColor = clientEvent.CustomBrandingTheme.PrimaryFontColor;

                    // Primary buttons use the call-to-action font color for text and the
                    // call-to-action background color as the tint of their background.
                    SubmitButton.SetTextColor(Color.ParseColor(clientEvent.CustomBrandingTheme.CTAFontColor));
                    SubmitButtonLayout.Background.SetTint((int)Color.ParseColor(clientEvent.CustomBrandingTheme.CTABackgroundColor));

                    // access code

                    AccessCodeSubmitButton.Background.SetTint((int)Color.ParseColor(clientEvent.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.SetTextColor(Color.ParseColor(clientEvent.CustomBrandingTheme.CTAFontColor));

                    // response layout

                    ResponseSubmitButton.SetTextColor(Color.ParseColor(clientEvent.CustomBrandingTheme.CTAFontColor));
                    ResponseSubmitButtonLayout.Background.SetTint((int)Color.ParseColor(clientEvent.CustomBrandingTheme.CTABackgroundColor));

                    // The secondary (view response / cancel) buttons are text-only and take the
                    // call-to-action background color as their text color.
                    ResponseViewResponseButton.SetTextColor(Color.ParseColor(clientEvent.CustomBrandingTheme.CTABackgroundColor));

                    ViewResponseButton.SetTextColor(Color.ParseColor(clientEvent.CustomBrandingTheme.CTABackgroundColor));

                    // If the primary background is light, it tints the spinner and the counter
                    // text uses the primary font color; if it is dark, the two colors swap roles.
                    if (!Util.IsColorDark(Color.ParseColor(backColor)))
                    {
                        SimpleProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(backColor));
                        TxtPosition.SetTextColor(Color.ParseColor(frontColor));
                        TxtCount.SetTextColor(Color.ParseColor(frontColor));
                    }
                    else
                    {
                        SimpleProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(frontColor));
                        TxtPosition.SetTextColor(Color.ParseColor(backColor));
                        TxtCount.SetTextColor(Color.ParseColor(backColor));
                    }


                }
            }
            catch (System.Exception stdEx)
            {
                System.Console.WriteLine("Exception stackTrace: " + stdEx.StackTrace);
            }
        }

        /// <summary>
        /// Fills the views from Dialogueitem and the local options, decides the starting face
        /// (access-code gate, question or response), and registers the scroll indicator listeners.
        /// Options are matched by NotificationId equal to the item's DialogueItemId, and the query
        /// is awaited synchronously through Result.
        /// </summary>
        void BindViews()
        {
            // AuthToken comes from the parent fragment and is used for every submission, the
            // results URL and analytics.
            Fragment = this.ParentFragment as DialogDetailBaseFragment;
            AuthToken = ((DialogDetailBaseFragment)Fragment).AuthToken;

            MasterlistItems.Clear();
            MasterlistItems = DialogueSQLClient.GetInstance(Util.DBManagerParams).
                 GetRecords<NotificationOption>((c) => c.NotificationId == Dialogueitem.DialogueItemId, "").Result;

            if (Dialogueitem != null)
            {
                IsAnswered = Dialogueitem.IsAnswered;
                AnswerOnce = Dialogueitem.IsRespondOnlyOnce;
                ShowResultInApp = Dialogueitem.EnableClientShowResults;

                // The stored dialogue-type string is converted to the enum, with SurveyOptions
                // passed as the fallback value.
                DialogueType = Dialogueitem.DialogueType.ToEnum<RenleDex.Standard.HelperClasses.DialoguesItemType>(RenleDex.Standard.HelperClasses.DialoguesItemType.SurveyOptions);
                AccessCode = Dialogueitem.Code;
                // The same publish time is shown on both faces, formatted for the device's 12- or
                // 24-hour setting.
                TimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
                ResponseTimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
                TittleTextView.Text = Dialogueitem.Title;
                ResponseTittleTextView.Text = Dialogueitem.Title;
                if (Dialogueitem.ImageUrl.IsValidString())
                {
                    MainImageView.Visibility = ViewStates.Visible;
                    // Glide loads the image with 10-pixel rounded corners and shows the
                    // placeholder drawable until the image arrives.
                    Glide.With(this)
                            .Load(Dialogueitem.ImageUrl).
                        Apply(RequestOptions.BitmapTransform(new RoundedCorners(10))).Placeholder(Resource.Drawable.placeholder).
                        Into(this.MainImageView);
                }
                if (Dialogueitem.Description.IsValidString())
                {
                    Description = Dialogueitem.Description;
                    InfoTextView.Visibility = ViewStates.Visible;
                    InfoTextView.Text = Description;
                    SpannableString pain;
                    // Newlines become <br> before HTML parsing so the line breaks survive. Linkify
                    // then adds URL spans, and the start offset and URL of each span are recorded
                    // in the static UrlsLinkSpan dictionary, which is cleared first so entries
                    // from a previous item do not remain.
                    pain = new SpannableString(Android.Text.Html.FromHtml(InfoTextView.Text.Replace("\n", "<br>")));
                    Android.Text.Util.Linkify.AddLinks(pain, Android.Text.Util.MatchOptions.All);

                    UrlsLinkSpan.UrlDictionary.Clear();

                    foreach (var span in pain.GetSpans(0, pain.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                    {
                        int start = pain.GetSpanStart(span);
                        UrlsLinkSpan.UrlDictionary.Add(start, span.URL);
                    }
                    // The fragment registers itself as the TextView's pre-draw listener, so its
                    // own OnPreDraw runs after layout, once InfoTextView.LineCount is valid for
                    // truncation.
                    InfoTextView.OnPreDraw();
                    InfoTextView.ViewTreeObserver.AddOnPreDrawListener(this);
                }

                if (this.DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.PickCorrect)
                {
                    FeedbackUIInstace = DialogHelper.GetPickCorrectFeedback(this.Dialogueitem, true);
                }

                // When results may be shown in the app, an already answered item opens on the
                // response face; otherwise it stays on the question face.
                if (ShowResultInApp)
                {
                    IsQuestionLayout = !IsAnswered;
                }
                // The adapter is bound before the visibility decisions so DisableItems, reached
                // through ChangeButtonText, always has an MlistAdapter to update.
                BindItemView();

                CrossTextView.Text = "\uF00D";
                CrossTextView.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
                ResponseSubmitButton.Enabled = true;

                CountLayout.Visibility = ViewStates.Gone;


                // A zero ParentQuestionnaireId means a standalone dialogue. Any other value means
                // a step of a survey: the counter shows, only the question face is used, and the
                // buttons are wired later by HandleSurvey in OnResume.
                if (Dialogueitem.ParentQuestionnaireId == 0)
                {
                    // With an access code, the question face is made Invisible rather than Gone so
                    // it keeps its layout. Marking the item read, wiring the buttons and loading
                    // the results all wait until the code is accepted.
                    if (AccessCode.IsValidString())
                    {
                        ResponseLayout.Visibility = ViewStates.Gone;
                        QuestionLayout.Visibility = ViewStates.Invisible;
                        AccessCodeMainLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;
                        // Marks the item read once, both in memory and in the local database, the
                        // first time it is opened without a code.
                        if (!Dialogueitem.IsRead)
                        {
                            Dialogueitem.IsRead = true;
                            DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                        }
                        ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;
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

                // Both listeners drive MoreIndicatorCardView; OnScrollChanged removes them once
                // the user has reached an end.
                nestedScrollView.ViewTreeObserver.AddOnDrawListener(this);
                nestedScrollView.ViewTreeObserver.AddOnScrollChangedListener(this);
            }
        }

        /// <summary>
        /// Maps the scroll offset onto 0–90 of the scrollable range: diff2 is content bottom minus
        /// viewport height. For example, content bottom 2000 and height 1000 give diff2 1000.
        /// ScrollY 500 gives 45 and shows the indicator. ScrollY 1000 gives exactly 90, which hides
        /// the indicator, clears IsNeedToScroll and removes both listeners. A ScrollY of 0 is
        /// skipped entirely.
        /// </summary>
        public void OnScrollChanged()
        {

            var diff2 = (nestedScrollView.GetChildAt(0).Bottom - (nestedScrollView.Height));
            var diff = nestedScrollView.ScrollY;
            if (diff != 0)
            {
                double percent = (diff / (double)diff2) * 90;
                if (percent == 0 || percent == 90)
                {
                    MoreIndicatorCardView.Visibility = ViewStates.Gone;
                    Console.WriteLine("100");
                    IsNeedToScroll = false;
                    nestedScrollView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
                    nestedScrollView.ViewTreeObserver.RemoveOnDrawListener(this);
                }
                else
                {
                    MoreIndicatorCardView.Visibility = ViewStates.Visible;
                    Console.WriteLine("20");
                }
                // Any non-zero scroll removes the draw listener, so OnDraw stops re-showing the
                // indicator and only scroll events decide its visibility from then on.
                nestedScrollView.ViewTreeObserver.RemoveOnDrawListener(this);
            }
        }
        /// <summary>
        /// Attaches the handlers that never change with state. They are lambdas, so RemoveClicks
        /// cannot detach them, which is why they are attached only once, from InitViews.
        /// </summary>
        private void ButtonsClick()
        {
            // Tapping the indicator animates the scroll to the bottom of the options list over 650
            // ms with ease-in-out. It also stops both listeners and clears IsNeedToScroll so the
            // indicator does not come back.
            MoreIndicatorCardView.Click += (sender, e) =>
            {
                nestedScrollView.ViewTreeObserver.RemoveOnDrawListener(this);
                IsNeedToScroll = false;
                ObjectAnimator textColorAnim = ObjectAnimator.OfInt(
                this.nestedScrollView, "scrollY", this.RecyclerView.Bottom);

                textColorAnim.SetDuration(650);
                textColorAnim.SetInterpolator(new AccelerateDecelerateInterpolator());
                textColorAnim.Start();
                MoreIndicatorCardView.Visibility = ViewStates.Gone;
                nestedScrollView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
            };
            // Opens the full-size image view over contentFrame with slide animations and puts it
            // on the back stack, so Back returns to this dialogue.
            MainImageView.Click += (sender, e) =>
            {
                DialogImageDetailFragment DialogImageDetailFragment = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
                Activity.SupportFragmentManager.BeginTransaction().
                    SetCustomAnimations(EventApp.Resource.Animation.right_in,
                                  EventApp.Resource.Animation.right_out,
                                  EventApp.Resource.Animation.left_in,
                                  EventApp.Resource.Animation.left_out).
                    Add(EventApp.Resource.Id.contentFrame, DialogImageDetailFragment).AddToBackStack(null)
                .Commit();
            };
            // IsCrossClicked is kept on the item itself (and so in the saved JSON), letting
            // ChangeButtonText and HandleSurvey keep the anonymous banner hidden after rebinding.
            CrossTextView.Click += (sender, e) =>
            {
                AnonymousLayout.Visibility = ViewStates.Gone;
                Dialogueitem.IsCrossClicked = true;
            };

            // The typed code must equal AccessCode exactly, with case and whitespace counting. On
            // a match the gate closes, the keyboard hides, the item is marked read, the face is
            // chosen and wired, and results load. AccessCode is then cleared so setWCAGFocus
            // targets the face header. The input box is emptied after both a match and a mismatch;
            // an empty entry only shows a prompt toast.
            AccessCodeSubmitButton.Click += (sender, e) =>
            {
                if (AccessCodeEditText.Text.IsValidString())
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
                        AccessCode = string.Empty;
                        setWCAGFocus();
                    }
                    else
                    {
                        Toast.MakeText(Context, Resources.GetString(Resource.String.wrong_code), ToastLength.Long).Show();
                    }
                    AccessCodeEditText.Text = string.Empty;
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.please_enter_code), ToastLength.Long).Show();

                }
                setWCAGFocus();
            };


        }
        /// <summary>
        /// Enters edit mode from the question face. It copies each option into a new object, so
        /// later taps that mutate MasterlistItems do not change the snapshot Cancel_Click restores,
        /// then lets ChangeButtonText show Update/Cancel.
        /// </summary>
        void Edit_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (var item in MasterlistItems)
            {
                ListItems.Add(new NotificationOption()
                {
                    Id = item.Id,
                    Text = item.Text,
                    SortOrder = item.SortOrder,
                    NotificationId = item.NotificationId,
                    IsSelected = item.IsSelected,
                    NotificationItemInitialRank = item.NotificationItemInitialRank,
                    NotificationItemGivenRank = item.NotificationItemGivenRank,
                    GivenScaleValue = item.GivenScaleValue
                });
            }

            ChangeButtonText();
        }

        /// <summary>
        /// Locks option taps before submitting so the selection cannot change while the request is
        /// in flight.
        /// </summary>
        protected void Submit_Click(object sender, EventArgs e)
        {
            IsCardEnabled = false;
            SendResponse();

        }
        /// <summary>
        /// Last step of a survey: this item's selection is stored in the parent's survey manager
        /// first, then the whole survey is submitted.
        /// </summary>
        protected void Finish_Click(object sender, EventArgs e)
        {
            ((DialogDetailBaseFragment)this.Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, DialogueType, MasterlistItems);
            SendSurveyResponse();
        }

        /// <summary>
        /// Submits the collected survey responses when the network is available, swapping the
        /// submit button for the spinner. The request runs on the thread pool and its continuation
        /// hops to the UI thread. On success the item is marked answered and, for PickCorrect, the
        /// options are locked with a 2-second pause while feedback is visible. Then the database is
        /// updated, a thanks toast is shown, the parent posts state and gamification, and after 3
        /// seconds the parent navigates back. On failure an error toast is shown.
        /// </summary>
        void SendSurveyResponse()
        {
            if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this.Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    Task.Run(async () =>
                    {
                        await ((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(AuthToken).ContinueWith((response) =>
                        {
                            Ctx.RunOnUiThread(async () =>
                            {
                                SimpleProgressBar.Visibility = ViewStates.Invisible;
                                SubmitButton.Visibility = ViewStates.Visible;
                                if (response.Result == ResponseStatus.Success)
                                {
                                    RemoveClicks();
                                    IsAnswered = true;
                                    Dialogueitem.IsAnswered = true;

                                    if (this.DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.PickCorrect)
                                    {
                                        IsMoveToNextScreen = true;
                                        DisableItems();
                                        if (FeedbackUIInstace.IsVisible)
                                        {
                                            await Task.Delay(2000);
                                        }
                                    }

                                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId, null);
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00C",
                                                        Resources.GetString(EventApp.Resource.String.thanks_for_feedback));
                                    ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                                    ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                                    ((DialogDetailBaseFragment)Fragment).UpdateSurveyAnsweredLocally();
                                    await Task.Delay(3000);
                                    ((DialogDetailBaseFragment)Fragment).BackPressed();
                                }
                                else
                                {
                                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                                    SubmitButton.Visibility = ViewStates.Visible;
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00D",
                                        Resources.GetString(EventApp.Resource.String.oops));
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

                // Offline, a retry dialog is shown instead; choosing retry calls
                // HandleSendSurveyResponse with true, which runs this method again.
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.retry_button), Resources.GetString(Resource.String.cancel)
                                        , Resources.GetString(Resource.String.unable_connect_internet), HandleSendSurveyResponse);

            }
        }

        /// <summary>
        /// Stores the current selection in the survey manager before the parent moves to the next
        /// step, so Finish_Click later submits every step's answers.
        /// </summary>
        protected void Next_Click(object sender, EventArgs e)
        {
            this.RemoveClicks();
            ((DialogDetailBaseFragment)this.Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, DialogueType, MasterlistItems);
            ((DialogDetailBaseFragment)this.Fragment).NextBtnClick();
        }
        protected void Previous_Click(object sender, EventArgs e)
        {
            this.RemoveClicks();
            ((DialogDetailBaseFragment)this.Fragment).PreviousBtnClick();
        }
        /// <summary>
        /// Switches from the question face to the response face.
        /// </summary>
        void ViewResponse_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            flip();
        }
        /// <summary>
        /// Leaves edit mode by putting the snapshot back, rebinding a new adapter on the restored
        /// options and rewiring the buttons. IsEditResponseClick is already false at this point, so
        /// ChangeButtonText takes the normal answered path. When results are hidden but repeat
        /// answers are allowed, the secondary button is hidden.
        /// </summary>
        protected void Cancel_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            if (!ShowResultInApp && !AnswerOnce)
            {
                ViewResponseButton.Visibility = ViewStates.Gone;
            }
            MasterlistItems.Clear();
            MasterlistItems.AddRange(ListItems);
            BindItemView();
            ChangeButtonText();
        }
        /// <summary>
        /// The Edit button on the response face: it takes the same snapshot as Edit_Click, then
        /// flips to the question face. flip calls ChangeButtonText, which sees IsEditResponseClick
        /// and shows Update/Cancel.
        /// </summary>
        protected void ResponseSubmitButton_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (var item in MasterlistItems)
            {
                ListItems.Add(new NotificationOption()
                {
                    Id = item.Id,
                    Text = item.Text,
                    SortOrder = item.SortOrder,
                    NotificationId = item.NotificationId,
                    IsSelected = item.IsSelected,
                    NotificationItemInitialRank = item.NotificationItemInitialRank,
                    NotificationItemGivenRank = item.NotificationItemGivenRank,
                    GivenScaleValue = item.GivenScaleValue
                });
            }
            flip();
        }

        protected void ResponseViewResponseButton_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Detaching a handler that is not attached has no effect, so this can run before every
        /// rewiring and guarantees that each button ends up with only the handlers attached
        /// afterwards, never stacked duplicates.
        /// </summary>
        void RemoveClicks()
        {
            ResponseViewResponseButton.Click -= ResponseViewResponseButton_Click;
            ResponseSubmitButton.Click -= ResponseSubmitButton_Click;
            ViewResponseButton.Click -= Cancel_Click;
            ViewResponseButton.Click -= ViewResponse_Click;
            ViewResponseButton.Click -= Previous_Click;
            SubmitButton.Click -= Edit_Click;
            SubmitButton.Click -= Next_Click;
            SubmitButton.Click -= Submit_Click;
            SubmitButton.Click -= Finish_Click;
        }
        /// <summary>
        /// The enabled state is shown through the background alpha: 255 is fully opaque and 95 is
        /// dimmed to about 37 percent.
        /// </summary>
        public void SubmitButtonEnable(bool isEnabled)
        {
            if (isEnabled)
            {
                SubmitButton.Enabled = true;
                SubmitButtonLayout.Background.SetAlpha(255);
            }
            else
            {
                SubmitButton.Enabled = false;
                SubmitButtonLayout.Background.SetAlpha(95);
            }

        }

        /// <summary>
        /// Recomputes the face from the answer state: it shows the response face only when results
        /// are shown in the app and the item is answered. It then rewires the buttons.
        /// </summary>
        void SetVisibility()
        {
            IsQuestionLayout = true;
            if ((ShowResultInApp) && IsAnswered)
            {
                IsQuestionLayout = false;
            }

            ChangeButtonText();
        }

        /// <summary>
        /// A new adapter is created on every call, bound to the current MasterlistItems list and
        /// the item, with the feedback UI attached for pick-correct items.
        /// </summary>
        void BindItemView()
        {
            this.MlistAdapter = new CommonListingDialogueAdapter(this.MasterlistItems, this.Dialogueitem);
            MlistAdapter.ItemClick += MlistAdapter_ItemClick;
            if (this.FeedbackUIInstace != null)
            {
                MlistAdapter.setFeedback(this.FeedbackUIInstace);
            }
            RecyclerView.SetAdapter(MlistAdapter);
        }
        /// <summary>
        /// Handles a tap on the option at index e, and does nothing while IsCardEnabled is false.
        /// Multiple-choice toggles the tapped option and enables submit while any option is
        /// selected. Single-choice and PickCorrect select the tapped option and clear the rest. For
        /// example, with A selected, tapping C leaves only C selected. The option objects are
        /// changed in place and the list is rebuilt, then the adapter is refreshed.
        /// </summary>
        private void MlistAdapter_ItemClick(object sender, int e)
        {
            NotificationOption optionItem = MasterlistItems[e];
            if (IsCardEnabled)
            {
                if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.SurveyMultipleOptions)
                {
                    MasterlistItems = MasterlistItems.Select(x =>
                    {
                        if (x.Id == optionItem.Id)
                        {
                            x.IsSelected = !x.IsSelected;
                        }
                        return x;
                    }).ToList();
                    SubmitButtonEnable(MasterlistItems.Any(x => x.IsSelected));
                }
                else if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.SurveyOptions || DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.PickCorrect)
                {
                    MasterlistItems = MasterlistItems.Select(x =>
                    {
                        if (x.Id == optionItem.Id)
                        {
                            x.IsSelected = true;
                        }
                        else
                        {
                            x.IsSelected = false;
                        }
                        return x;
                    }).ToList();
                    SubmitButtonEnable(true);
                }
                MlistAdapter.NotifyDataSetChanged();
            }

        }
        /// <summary>
        /// Derives IsCardEnabled from the submit button's current label and visibility, then pushes
        /// it to the adapter. A hidden button, or a Submit or Edit label, locks the options. The
        /// survey NEXT label allows taps only while unanswered. Any other label, such as UPDATE or
        /// done, allows taps. A pending IsMoveToNextScreen overrides this once: it locks the
        /// options and is reset. The submit enabled state is also refreshed from whether any option
        /// is selected.
        /// </summary>
        public void DisableItems()
        {
            var IsSubmitButtonVisible = SubmitButtonLayout.Visibility == ViewStates.Visible;
            SubmitButtonEnable(MasterlistItems.Any(x => x.IsSelected));
            IsCardEnabled = false;
            if (IsSubmitButtonVisible)
            {
                // Labels are compared against the localized strings, in the same form
                // ChangeButtonText and HandleSurvey assign them (NEXT is upper-cased there, so it
                // is upper-cased here too).
                if (SubmitButton.Text.Equals(Resources.GetString(Resource.String.button_submit)) || SubmitButton.Text.Equals(Resources.GetString(Resource.String.button_edit)))
                {
                    IsCardEnabled = false;
                }
                else
                {
                    if (SubmitButton.Text.Equals(Resources.GetString(Resource.String.next).ToUpper()))
                    {
                        IsCardEnabled = !IsAnswered;
                    }
                    else
                    {
                        IsCardEnabled = true;
                    }
                    if (IsMoveToNextScreen)
                    {
                        IsCardEnabled = false;
                        IsMoveToNextScreen = false;
                    }
                }
            }
            MlistAdapter.setIsCardEnabled(IsCardEnabled, IsAnswered);
            MlistAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// Rotates between the faces. Both faces are made visible during the animation, with camera
        /// distance 45000 times the screen density (for example 90000 at density 2) so the 3D
        /// rotation is not clipped or distorted. IsQuestionLayout flips and the buttons are rewired
        /// right away. After one second LayoutVisibility hides the face that turned away and focus
        /// moves to the new header.
        /// </summary>
        public async void flip()
        {

            ResponseLayout.Visibility = ViewStates.Visible;
            QuestionLayout.Visibility = ViewStates.Visible;
            var scale = Context.Resources.DisplayMetrics.Density;
            float distance = 45000f * scale;
            QuestionLayout.SetCameraDistance(distance);
            ResponseLayout.SetCameraDistance(distance);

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
            this.ChangeButtonText();

            await Task.Delay(1000);
            LayoutVisibility();
            setWCAGFocus();
        }
        /// <summary>
        /// Leaves exactly one face visible, matching IsQuestionLayout.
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
        /// Wires the buttons for the current face and state, detaching the old handlers first. On
        /// the question face, survey steps go to HandleSurvey. Standalone items get one of three
        /// setups. In edit mode the buttons are UPDATE and CANCEL. Unanswered items get UPDATE
        /// submitting the answer. Answered items get Edit, hidden when only one answer is allowed.
        /// The response face gets View Question plus Submit or Edit, with Edit hidden again when
        /// only one answer is allowed.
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
                    // When results are not shown in the app, the secondary button stays hidden
                    // except in edit mode, where it becomes Cancel.
                    ViewResponseButton.Visibility = ShowResultInApp ? ViewStates.Visible : ViewStates.Gone;
                    ViewResponseButton.Text = Resources.GetString(Resource.String.view_response);
                    if (IsEditResponseClick)
                    {
                        SubmitButtonLayout.Visibility = ViewStates.Visible;
                        ViewResponseButton.Visibility = ViewStates.Visible;
                        SubmitButton.Text = Resources.GetString(Resource.String.update).ToUpper();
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
                            SubmitButton.Text = Resources.GetString(Resource.String.update).ToUpper();
                            SubmitButton.Click += Submit_Click;
                        }
                        else
                        {
                            SubmitButton.Text = Resources.GetString(Resource.String.button_edit);
                            SubmitButton.Click += Edit_Click;
                            SubmitButtonLayout.Visibility = AnswerOnce ? ViewStates.Gone : ViewStates.Visible;
                        }
                    }
                }
                if (Dialogueitem.EnableResponseAnonymously)
                {
                    AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;
                }
                // Runs after the labels are set because DisableItems decides whether options are
                // tappable from the submit label.
                DisableItems();
            }
            else
            {
                // On the response face, the title is allowed two lines and is ellipsized at the
                // end.
                ResponseTittleTextView.SetSingleLine(false);
                ResponseTittleTextView.Ellipsize = TextUtils.TruncateAt.End;
                ResponseTittleTextView.SetMaxLines(2);
                ResponseViewResponseButton.Text = Resources.GetString(Resource.String.view_Question);
                ResponseSubmitButton.Text = IsAnswered ? Resources.GetString(Resource.String.button_edit) :
                    Resources.GetString(Resource.String.button_submit);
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
        /// Wires the survey navigation from the position/count pair. The last step shows done wired
        /// to Finish_Click, hidden once answered. The first step hides Previous, which is also
        /// hidden for a one-item survey. Middle steps show Previous and Next. For example, step 1
        /// of 3 shows only Next, step 2 of 3 shows Previous and Next, and step 3 of 3 shows
        /// Previous and done.
        /// </summary>
        public void HandleSurvey()
        {
            RemoveClicks();
            SubmitButton.Text = Resources.GetString(Resource.String.next).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.previous);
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
                SubmitButton.Text = Resources.GetString(Resource.String.done);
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
        /// Runs before drawing while the question face is up. It removes itself first so setting
        /// text below does not re-trigger it. At four or more lines, the text is cut at the end of
        /// line three, the last showMore.Length + 1 characters are dropped, and a space plus
        /// "...show more" is appended. A clickable accent-colored span then covers that tail. Fewer
        /// lines keep the full description. In both cases Linkify URL spans are swapped for
        /// UrlsLinkSpan, which carries each span's start offset. Exceptions are swallowed, and
        /// returning true lets the draw go ahead.
        /// </summary>
        public bool OnPreDraw()
        {
            if (IsQuestionLayout)
            {
                int lineCount = 0;
                int maxLines = 4;
                int lineEndIndex = 0;
                try
                {

                    InfoTextView.Text = Description;
                    SpannableStringBuilder pain = new SpannableStringBuilder(Android.Text.Html.FromHtml(Description));
                    string showMore = "..." + Resources.GetString(EventApp.Resource.String.show_more);

                    InfoTextView.ViewTreeObserver.RemoveOnPreDrawListener(this);
                    lineCount = InfoTextView.LineCount;
                    if (lineCount >= maxLines)
                    {
                        lineCount = maxLines - 1;
                        int lineStartIndex = 0;

                        // lineCount was reduced to maxLines - 1 = 3, so GetLineEnd(2) is the
                        // character index just past the third visual line.
                        lineEndIndex = InfoTextView.Layout.GetLineEnd(lineCount - 1);

                        string text = InfoTextView.Text.Substring(lineStartIndex, lineEndIndex);
                        text = text.Substring(0, text.Length - (showMore.Length + +1)) + " " + showMore;
                        string sss = text.Replace("\n", "<br>");
                        InfoTextView.Text = sss;

                        pain = new SpannableStringBuilder(Android.Text.Html.FromHtml(sss));

                        ForegroundColorSpan foregroundSpan = new ForegroundColorSpan(Util.GetColorEx(Ctx, Resource.Color.theme_accent_color));

                        // The span range is the trailing showMore.Length + 1 characters of the
                        // parsed text, that is the added space plus the label, measured after HTML
                        // parsing so <br> tags are not counted.
                        var start = pain.Count() - (showMore.Length + +1);
                        var finish = pain.Count();

                        MyClickableSpan ClickableSpan = new MyClickableSpan(Context, lineCount, lineEndIndex, InfoTextView, Description);
                        pain.SetSpan(ClickableSpan, start, finish, SpanTypes.ExclusiveExclusive);
                        pain.SetSpan(foregroundSpan, start, finish, SpanTypes.ExclusiveExclusive);

                    }
                    else
                    {
                        System.Console.WriteLine("error in");
                    }
                    Android.Text.Util.Linkify.AddLinks(pain, Android.Text.Util.MatchOptions.All);

                    foreach (var span in pain.GetSpans(0, pain.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                    {
                        int start = pain.GetSpanStart(span);
                        int end = pain.GetSpanEnd(span);

                        var urlSpan = new UrlsLinkSpan(Ctx, span.URL, start);
                        pain.SetSpan(urlSpan, start, end, SpanTypes.ExclusiveExclusive);

                        pain.RemoveSpan(span);
                    }
                    InfoTextView.MovementMethod = LinkMovementMethod.Instance;
                    // LinkMovementMethod is needed for both the show-more span and the URL spans
                    // to receive taps.
                    InfoTextView.SetText(pain, TextView.BufferType.Spannable);

                }
                catch (System.Exception ex)
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Submits the selected options for a standalone item, swapping the button for the spinner
        /// while the request runs off the UI thread. On success the item is saved as answered
        /// locally, the parent posts state and gamification, and IsQuestionLayout is forced true.
        /// With in-app results it then flips to the response face, first locking options and
        /// pausing 2 seconds while pick-correct feedback is visible. Without results, SetVisibility
        /// keeps the question face with Edit. On failure an error toast is shown and the button is
        /// restored.
        /// </summary>
        private void SendResponse()
        {
            if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this.Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    Task.Run(async () =>
                    {
                        await RenleDex.Standard.HelperClasses.DialogueHelper.SubmitOptionsDialogueReponse(AuthToken, this.DialogueType, MasterlistItems, Util.DBManagerParams)
                        .ContinueWith((response) =>
                        {
                            Ctx.RunOnUiThread(async () =>
                            {
                                SimpleProgressBar.Visibility = ViewStates.Invisible;
                                SubmitButton.Visibility = ViewStates.Visible;
                                if (response.Result == ResponseStatus.Success)
                                {
                                    RemoveClicks();
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00C",
                                        Resources.GetString(EventApp.Resource.String.thanks_for_feedback));
                                    Dialogueitem.IsAnswered = true;
                                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId, null);
                                    ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                                    ((DialogDetailBaseFragment)Fragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                                    IsAnswered = true;
                                    // Only a pick-correct item with in-app results sets the
                                    // one-shot lock, which DisableItems consumes just before the
                                    // flip.
                                    if (this.DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.PickCorrect && ShowResultInApp)
                                    {
                                        IsMoveToNextScreen = true;
                                    }

                                    IsQuestionLayout = true;
                                    if (ShowResultInApp)
                                    {
                                        if (IsMoveToNextScreen)
                                        {
                                            DisableItems();
                                            if (FeedbackUIInstace.IsVisible)
                                            {
                                                await Task.Delay(2000);
                                            }
                                        }
                                        flip();
                                    }
                                    else
                                    {
                                        SetVisibility();
                                    }
                                }
                                else
                                {
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00D",
                                        Resources.GetString(EventApp.Resource.String.oops));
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
                // Offline, a retry dialog is shown; choosing retry calls HandleSendResponse with
                // true, which runs SendResponse again.
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.retry_button), Resources.GetString(Resource.String.cancel)
                                        , Resources.GetString(Resource.String.unable_connect_internet), HandleSendResponse);
            }
        }

        /// <summary>
        /// Retry callback for the survey submit dialog: true means the retry button was chosen, and
        /// any exception from the new attempt is logged, not thrown.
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
            catch (System.Exception stdEx)
            {
                System.Console.WriteLine("Exception stackTrace: " + stdEx.StackTrace);
            }
        }

        /// <summary>
        /// Retry callback for the single-item submit dialog, with the same true-means-retry
        /// contract as HandleSendSurveyResponse.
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
            catch (System.Exception stdEx)
            {
                System.Console.WriteLine("Exception stackTrace: " + stdEx.StackTrace);
            }

        }
        /// <summary>
        /// Loads the results page into the response face's WebView when online; offline, nothing is
        /// loaded. The URL ends with the item id and the URL-encoded token. The decoded token is
        /// also sent as the Authorization header through WebViewClientClass.
        /// </summary>
        void GetResponseUrl()
        {
            if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this.Context))
            {

                string url = Core.AppSettings.Current.DialogueResultsUrl + "/api/GetResultsClient/Dialogue/" + Dialogueitem.DialogueItemId.ToString()
                       + "/" + System.Web.HttpUtility.UrlEncode(AuthToken);
                if (url.IsValidString())
                {
                    string Authorization = System.Web.HttpUtility.UrlDecode(AuthToken);
                    Dictionary<string, string> headers = new Dictionary<string, string>();

                    headers.Add("Authorization", Authorization);
                    MainWebView.SetWebViewClient(new WebViewClientClass(headers, Context));
                    MainWebView.LoadUrl(url);
                }
                else
                {
                    global::Android.Widget.Toast.MakeText(Context, Resources.GetString(EventApp.Resource.String.oops), global::Android.Widget.ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Survey steps refresh the position/count on every resume because the parent can change
        /// the current step, then rewire the navigation. The counter's accessibility text joins the
        /// position, the content_dash string and "/total". Standalone items report a dialogue view
        /// to analytics instead. Focus is then moved to the visible header.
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
                    SurveyItemCount = ((DialogDetailBaseFragment)Fragment).GetTextCount();
                    TxtPosition.Text = SurveyItemCount.Item1.ToString();
                    TxtCount.Text = "/" + SurveyItemCount.Item2.ToString();
                    string strText = GetString(EventApp.Resource.String.content_dash);
                    CountLayout.ContentDescription = TxtPosition.Text + strText + TxtCount.Text;
                }
                HandleSurvey();
            }
            else
            {
                EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId,AuthToken,_appId,"Dialogue");  
            }
            setWCAGFocus();
        }

        /// <summary>
        /// Draw callback while it stays registered: it shows the "more" indicator whenever the
        /// content can still scroll down and the user has not dismissed it, and hides it once the
        /// bottom is reached.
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

                MoreIndicatorCardView.Visibility = ViewStates.Gone;
            }
        }
    }
}
