/*
 * Shows one dialogue item inside a parent DialogDetailBaseFragment and lets the user type and
 * submit an answer. The item can be a stand-alone text dialogue, a poll, or one text step of a
 * survey questionnaire. OnCreateView restores the item, and InitViews looks up the views, applies
 * theme colours and hands off to BindViews. BindViews picks one of three panels: the access-code
 * gate, the question panel, or the response panel that shows server results in a WebView. Button
 * handlers are rebuilt by ChangeButtonText and HandleSurvey, and each calls RemoveClicks first.
 * Submissions run on a background task and return to the UI thread to update the local database
 * and the parent, while flip animates between the question and response panels and toggles
 * IsQuestionLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Text.Format;
using Android.Webkit;
using Android.Widget;

using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;

using Bumptech.Glide;
using Bumptech.Glide.Load;
using Bumptech.Glide.Request;

using EventApp.Adapter.Common;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.DialogueViews;
using EventApp.HelperClasses;
using EventApp.Models;

using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

using Newtonsoft.Json;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Acts as its own pre-draw listener so the description can be cut to a "view more" form once
    /// its line count is known. It also handles touches on the view whose id is UserResponse.
    /// </summary>
    public class CommonDialogTextResponsesFragment : AndroidX.Fragment.App.Fragment,
        Android.Views.ViewTreeObserver.IOnPreDrawListener,
        View.IOnTouchListener
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the item as JSON and OnCreateView
        /// reads it back.
        /// </summary>
        private readonly string CONTENT_KEY = "DialogueModel";

        #region Objects

        #region EditText

        private EditText AccessCodeEditText;

        #endregion
        #region WebView

        private WebView MainWebView;

        #endregion
        #region ConstraintLayout

        private ConstraintLayout ResponseLayout;
        private ConstraintLayout QuestionLayout;
        private ConstraintLayout AnonymousLayout;
        private ConstraintLayout AccessCodeMainLayout;
        private ConstraintLayout CountLayout;
        private ConstraintLayout SubmitButtonLayout;
        private ConstraintLayout ResponseSubmitButtonLayout;

        #endregion
        #region TextView

        private TextView TimeTextView;
        private TextView TittleTextView;
        private TextView InfoTextView;
        private TextView HeaderTextView;
        private TextView CrossTextView;
        private TextView CodeIcon;
        private TextView TxtPosition;
        private TextView TxtCount;
        private TextView ResponseTimeTextView;
        private TextView ResponseTittleTextView;
        private TextView ResponsesTextView;


        #endregion
        #region EditText

        private EditText UserResponse;


        #endregion
        #region ImageView

        private ImageView MainImageView;
        private NestedScrollView nestedScrollView;
        #endregion

        #region ProgressBar

        private ProgressBar SimpleProgressBar;

        #endregion
        #region View

        private View HeaderLayout;
        private View ResponseHeaderLayout;
        private View ResponseWebLayout;
        private View ResponseBottomLayout;
        private View BottomLayout;
        private View AccessCodeLayout;

        #endregion
        #region Button

        private Button ViewResponseButton;
        private Button SubmitButton;
        private Button ResponseSubmitButton;
        private Button ResponseViewResponseButton;
        private Button AccessCodeSubmitButton;

        #endregion
        #region Fragment

        private AndroidX.Fragment.App.Fragment Fragment;


        #endregion

        #region AnimatorSet

        private Android.Animation.AnimatorSet LeftFrontAnimation;
        private Android.Animation.AnimatorSet LeftBackAnimation;
        private Android.Animation.AnimatorSet RightFrontAnimation;
        private Android.Animation.AnimatorSet RightbackAnimation;

        #endregion

        #region Bool

        /// <summary>
        /// True while the question panel is the face in front. flip toggles it, and
        /// ChangeButtonText, LayoutVisibility, OnPreDraw and setWCAGFocus all branch on it.
        /// </summary>
        private bool IsQuestionLayout = true;
        /// <summary>
        /// Local copy of Dialogueitem.IsAnswered, set to true after a successful submit so the
        /// button and panel logic see the answered state at once.
        /// </summary>
        private bool IsAnswered = false;
        /// <summary>
        /// Taken from EnableClientShowResults. When true, an answered text dialogue is moved to the
        /// response panel and the View response button is shown on the question panel.
        /// </summary>
        private bool ShowResultInApp = false;
        /// <summary>
        /// One-shot flag set by Edit_Click and ResponseSubmitButton_Click. The next
        /// ChangeButtonText run reads it to build the Save/Cancel edit mode and then resets it to
        /// false.
        /// </summary>
        private bool IsEditResponseClick = false;
        /// <summary>
        /// Taken from IsRespondOnlyOnce. When true and the item is answered, the submit or edit
        /// button layout is hidden so the answer cannot be changed.
        /// </summary>
        private bool AnswerOnce = true;

        #endregion

        #region Tuple

        /// <summary>
        /// Pair of (current position, total steps) from the parent's GetTextCount, assigned only in
        /// OnResume for survey items. HandleSurvey reads it, so it must be set before HandleSurvey
        /// runs; for example (3, 3) marks the last step and shows Finish.
        /// </summary>
        private Tuple<int, int> SurveyItemCount;

        #endregion

        #region IntField

        /// <summary>
        /// App id read in SetColors and later passed to the analytics call in OnResume.
        /// </summary>
        private int _appId;

        #endregion

        #region StringField

        /// <summary>
        /// Plain description text kept so OnPreDraw can rebuild the truncated text from the
        /// original each time it runs.
        /// </summary>
        private string Description = string.Empty;
        /// <summary>
        /// Token copied from the parent fragment in BindViews. It is URL-decoded for the request
        /// header and URL-encoded when placed in the results URL path.
        /// </summary>
        private string AuthToken = string.Empty;
        /// <summary>
        /// Code the user must enter before the item opens. It is cleared after a correct entry,
        /// which makes setWCAGFocus move focus from the access-code header to the time text.
        /// </summary>
        private string AccessCode = string.Empty;

        #endregion

        #region ModelClasses

        /// <summary>
        /// Item being shown. It comes from the constructor, or from the saved bundle when the
        /// system re-creates the fragment through the parameterless constructor.
        /// </summary>
        private DialogueItemModel Dialogueitem;

        #endregion

        #endregion

        /// <summary>
        /// Parsed from the item's type string in BindViews, with TextDialogue given as the default.
        /// </summary>
        public RenleDex.Standard.HelperClasses.DialoguesItemType DialogueType;

        /// <summary>
        /// Hosting activity, set in OnAttach only when the context is an Activity. It is used for
        /// RunOnUiThread, the keyboard helpers and the toasts.
        /// </summary>
        Android.App.Activity Ctx;


        /// <summary>
        /// The system calls this constructor when it re-creates the fragment. The item is then
        /// restored from the bundle in OnCreateView.
        /// </summary>
        public CommonDialogTextResponsesFragment()
        {
            // Required empty public constructor
        }

        /// <summary>
        /// Direct creation with the item to show; the item is saved to the bundle later so it
        /// survives re-creation.
        /// </summary>
        public CommonDialogTextResponsesFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            if (context is Activity ac)
            {
                Ctx = ac;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // JSON is used because the bundle stores only simple values. After re-creation the
            // parameterless constructor leaves the item null until OnCreateView reads this string
            // back.
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.common_dialogue_text_response, container, false);
            // The restore happens only when the bundle actually holds the key, so on first
            // creation the item passed to the constructor is kept.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(CONTENT_KEY))
            {
                var config = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(DialogueItemModel)) as DialogueItemModel;
                Dialogueitem = config;
            }
            // InitViews must run after the restore because BindViews reads Dialogueitem right
            // away.
            InitViews(view);
            return view;
        }

        /// <summary>
        /// Initializes the views.
        /// </summary>
        /// <param name="view">View.</param>
        private void InitViews(View view)
        {

            // Views with a unique id are found from the root. Ids that repeat inside the header,
            // bottom and response sections are looked up from their own section view below, so
            // each field gets the right copy.
            nestedScrollView = view.FindViewById<NestedScrollView>(Resource.Id.NestedScrollView);
            AnonymousLayout = view.FindViewById<ConstraintLayout>(Resource.Id.AnonymousLayout);
            AccessCodeMainLayout = view.FindViewById<ConstraintLayout>(Resource.Id.AccessCodeMainLayout);
            ResponseLayout = view.FindViewById<ConstraintLayout>(Resource.Id.ResponseLayout);
            QuestionLayout = view.FindViewById<ConstraintLayout>(Resource.Id.QuestionLayout);
            HeaderLayout = view.FindViewById<View>(Resource.Id.HeaderLayout);
            ResponseWebLayout = view.FindViewById<View>(Resource.Id.ResponseWebLayout);
            BottomLayout = view.FindViewById<View>(Resource.Id.BottomLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.AccessCodeLayout);

            // The response panel reuses the same header and bottom layouts as the question panel.
            // Searching inside ResponseWebLayout keeps its TittleTextView, TimeTextView,
            // SubmitButton and ViewResponseButton apart from the question panel's copies.
            ResponseBottomLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.ResponseBottomLayout);
            ResponseHeaderLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.ResponseHeaderLayout);
            ResponseTittleTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.TittleTextView);
            ResponseTimeTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.TimeTextView);
            MainWebView = (WebView)ResponseWebLayout.FindViewById(Resource.Id.MainWebView);
            ResponsesTextView = (TextView)ResponseWebLayout.FindViewById(Resource.Id.ResponsesTextView);

            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.CodeIcon);
            HeaderTextView = (TextView)AccessCodeLayout.FindViewById(Resource.Id.HeaderTextView);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeSubmitButton);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeEditText);
            // Glyph code that renders as an icon only once the FontAwesome typeface from the next
            // line is set.
            CodeIcon.Text = "\xf023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(this.Context), TypefaceStyle.Normal);

            TimeTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.TimeTextView);
            TittleTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.TittleTextView);
            InfoTextView = view.FindViewById<TextView>(Resource.Id.InfoTextView);
            MainImageView = view.FindViewById<ImageView>(Resource.Id.MainImageView);
            UserResponse = view.FindViewById<EditText>(Resource.Id.UserResponse);
            CrossTextView = view.FindViewById<TextView>(Resource.Id.CrossTextView);




            // ------------------------------
            // Bottom layout
            // ------------------------------

            CountLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.CountLayout);
            TxtPosition = (TextView)BottomLayout.FindViewById(Resource.Id.TxtPosition);
            TxtCount = (TextView)BottomLayout.FindViewById(Resource.Id.TxtCount);

            SubmitButton = (Button)BottomLayout.FindViewById(Resource.Id.SubmitButton);
            ViewResponseButton = (Button)BottomLayout.FindViewById(Resource.Id.ViewResponseButton);

            SubmitButtonLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.SubmitButtonLayout);

            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(Resource.Id.SimpleProgressBar);


            // Same ids as SubmitButton and ViewResponseButton above, but found inside the response
            // panel's bottom layout.
            ResponseSubmitButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.SubmitButton);
            ResponseViewResponseButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.ViewResponseButton);

            ResponseSubmitButtonLayout = (ConstraintLayout)ResponseBottomLayout.FindViewById(Resource.Id.SubmitButtonLayout);

            // SetColors tints the buttons and layouts found above, so it must run after every
            // lookup.
            SetColors();
            //WebView Setting
            MainWebView.Settings.JavaScriptEnabled = true;
            MainWebView.Settings.SetSupportZoom(true);
            MainWebView.Settings.DomStorageEnabled = true;
            MainWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            MainWebView.Settings.BuiltInZoomControls = false;
            MainWebView.Settings.LoadWithOverviewMode = true;
            MainWebView.Settings.UseWideViewPort = true;
            // The mixed-content setting is applied only when the SDK level is above 21, so API 21
            // itself keeps the WebView default.
            if ((int)Build.VERSION.SdkInt > 21)
            {
                MainWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
            }

            MainWebView.SetBackgroundColor(Util.GetColorEx(this.Context, Resource.Color.ReactionListView_Shadow));

            // animation for flipping between two layouts
            LeftFrontAnimation = AnimatorInflater.LoadAnimator(this.Context, Resource.Animation.left_front) as AnimatorSet;
            // The four animator sets are loaded once and given a new target on each flip,
            // depending on which panel is in front.
            LeftBackAnimation = AnimatorInflater.LoadAnimator(this.Context, Resource.Animation.left_back) as AnimatorSet;

            RightbackAnimation = AnimatorInflater.LoadAnimator(this.Context, Resource.Animation.right_back) as AnimatorSet;
            RightFrontAnimation = AnimatorInflater.LoadAnimator(this.Context, Resource.Animation.right_front) as AnimatorSet;

            // BindViews already attaches the button handlers through SetVisibility and
            // ChangeButtonText. ButtonsClick then adds the text-change, image, close and
            // access-code listeners, which RemoveClicks never detaches.
            BindViews();
            ButtonsClick();
        }



        /// <summary>
        /// Sets the event theme colors.
        /// </summary>
        private void SetColors()
        {
            // Any failure here is only logged and the layout colours stay as they are. That covers
            // a missing theme, a null theme property, or a colour string that ParseColor rejects.
            try
            {
                // The .Result calls block this thread until the storage and database lookups
                // finish, so the theme is ready before BindViews runs.
                _appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;

                int eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;
                var allEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
                if (allEvent != null)
                {
                    string PrimaryBgColor = allEvent.CustomBrandingTheme.PrimaryBackgroundColor;
                    string PrimaryFontColor = allEvent.CustomBrandingTheme.PrimaryFontColor;

                    SubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTAFontColor));
                    SubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTABackgroundColor));

                    AccessCodeSubmitButton.Background.SetTint(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTAFontColor));

                    ResponseSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTAFontColor));
                    ResponseSubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTABackgroundColor));

                    ResponseViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTABackgroundColor));
                    ViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(allEvent.CustomBrandingTheme.CTABackgroundColor));

                    // Contrast choice: on a light primary background the spinner uses the
                    // background colour and the counters use the font colour. On a dark background
                    // the two colours swap.
                    if (!Util.IsColorDark(Color.ParseColor(PrimaryBgColor)))
                    {
                        SimpleProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(PrimaryBgColor));
                        TxtPosition.SetTextColor(Android.Graphics.Color.ParseColor(PrimaryFontColor));
                        TxtCount.SetTextColor(Android.Graphics.Color.ParseColor(PrimaryFontColor));
                    }
                    else
                    {
                        SimpleProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(PrimaryFontColor));
                        TxtPosition.SetTextColor(Android.Graphics.Color.ParseColor(PrimaryBgColor));
                        TxtCount.SetTextColor(Android.Graphics.Color.ParseColor(PrimaryBgColor));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Binds the views.
        /// </summary>
        private void BindViews()
        {
            // The fragment must be a child of DialogDetailBaseFragment. Otherwise `as` yields null
            // and reading AuthToken on the next line throws.
            Fragment = ParentFragment as DialogDetailBaseFragment;
            AuthToken = ((DialogDetailBaseFragment)Fragment).AuthToken;

            DialogueType = Dialogueitem.DialogueType.ToEnum(DialoguesItemType.TextDialogue);
            TimeTextView.Text = RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(this.Context), Dialogueitem.PublishedUTCDate);
            ResponseTimeTextView.Text = RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(this.Context), Dialogueitem.PublishedUTCDate);
            TittleTextView.Text = Dialogueitem.Title;
            ResponseTittleTextView.Text = Dialogueitem.Title;

            // The image is shown only when the URL is valid. Glide loads it with 10-pixel rounded
            // corners and shows the EventImage drawable until it arrives.
            if (Dialogueitem.ImageUrl.IsValidString())
            {
                MainImageView.Visibility = ViewStates.Visible;
                Glide.With(this).Load(Dialogueitem.ImageUrl).Apply(RequestOptions.BitmapTransform(new Bumptech.Glide.Load.Resource.Bitmap.RoundedCorners(10))).Placeholder(Resource.Drawable.EventImage).Into(MainImageView);
            }
            if (Dialogueitem.Description.IsValidString())
            {
                Description = Dialogueitem.Description;
                InfoTextView.Visibility = ViewStates.Visible;
                InfoTextView.Text = Dialogueitem.Description;

                // Newlines become <br> so that Html.FromHtml keeps the line breaks, and Linkify
                // then turns plain URLs into URLSpans.
                SpannableString message = new SpannableString(Html.FromHtml(InfoTextView.Text.Replace("\n", "<br>")));
                Linkify.AddLinks(message, MatchOptions.All);
                // The shared static dictionary is cleared first so it holds only this
                // description's links, keyed by each link's start offset.
                UrlsLinkSpan.UrlDictionary.Clear();
                foreach (URLSpan span in message.GetSpans(0, message.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan))).Cast<URLSpan>())
                {
                    var start = message.GetSpanStart(span);
                    UrlsLinkSpan.UrlDictionary.Add(start, span.URL);
                }

                // This fragment is registered as the pre-draw listener. Its OnPreDraw runs before
                // the next frame, when InfoTextView has a layout and a LineCount to measure.
                InfoTextView.OnPreDraw();
                InfoTextView.ViewTreeObserver.AddOnPreDrawListener(this);
            }

            IsAnswered = Dialogueitem.IsAnswered;
            UserResponse.Text = Dialogueitem.UserEnteredText;

            AnswerOnce = Dialogueitem.IsRespondOnlyOnce;
            ShowResultInApp = Dialogueitem.EnableClientShowResults;
            AccessCode = Dialogueitem.Code;

            // First panel choice: a text dialogue without in-app results always opens on the
            // question panel, and any other item opens on the response panel once answered.
            // SetVisibility below resets IsQuestionLayout to true and recomputes it, so its rules
            // decide the final state.
            if (!ShowResultInApp && DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.TextDialogue)
            {
                IsQuestionLayout = true;
            }
            else
            {
                IsQuestionLayout = !IsAnswered;
            }


            // Zero means the item is not part of a questionnaire; the survey paths elsewhere test
            // for a value above zero.
            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                // The access-code gate hides both panels. Marking the item read and loading the
                // results page both wait until the right code is entered.
                if (AccessCode.IsValidString())
                {
                    ResponseLayout.Visibility = ViewStates.Gone;
                    QuestionLayout.Visibility = ViewStates.Invisible;
                    AccessCodeMainLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;
                    // The item is marked read only once, both on the in-memory model and in the
                    // local database.
                    if (!Dialogueitem.IsRead)
                    {
                        Dialogueitem.IsRead = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);

                    }
                    ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;

                    // The results page is loaded into the WebView now so it is ready when the user
                    // flips to the response panel.
                    GetResponseUrl();
                }
            }
            else
            {
                // Survey step: only the question panel is shown. CountLayout is hidden again a few
                // lines below and shown once more in OnResume, where the position counter is
                // filled in.
                CountLayout.Visibility = ViewStates.Visible;
                ResponseLayout.Visibility = ViewStates.Gone;
                QuestionLayout.Visibility = ViewStates.Visible;
            }

            ResponseSubmitButton.Enabled = true;
            CountLayout.Visibility = ViewStates.Gone;
            // SetVisibility sets the text area state and the final panel flag. For stand-alone
            // items it also builds the buttons.
            SetVisibility();

            // Glyph code for the close control on the anonymous-response banner, drawn with
            // FontAwesome.
            CrossTextView.Text = "\xf00d";
            CrossTextView.SetTypeface(FontFactory.GetFontAwesome(this.Context), TypefaceStyle.Normal);
        }

        /// <summary>
        /// Submits the button enable.
        /// </summary>
        /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
        public void SubmitButtonEnable(bool isEnabled)
        {
            // The disabled look lowers the background alpha to 95 of 255, about 37%; enabled
            // restores it to fully opaque 255.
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

        #region Click Listener Method

        /// <summary>
        /// Buttonses the click.
        /// </summary>
        private void ButtonsClick()
        {
            // Runs on every text change, including the programmatic ones from EnableTextArea, so
            // the submit state always follows the current text.
            UserResponse.TextChanged += (sender, e) =>
            {
                SubmitButtonEnable(true);

                // Enabled first and then disabled when the text is empty, unless this survey item
                // allows an empty answer.
                if (!UserResponse.Text.IsValidString() && !(Dialogueitem.ParentQuestionnaireId > 0 && Dialogueitem.IsAllowNoResponse))
                {
                    SubmitButtonEnable(false);
                }
            };

            MainImageView.Click += (sender, e) =>
            {
                // The full-size image opens as a fragment in the activity's fragment_container
                // with slide animations. Adding it to the back stack lets Back return here.
                DialogImageDetailFragment dialogFragment = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
                Activity.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right).Add(Resource.Id.fragment_container, dialogFragment).AddToBackStack(null).Commit();
            };

            // Closing the banner is stored on the item, so later ChangeButtonText and HandleSurvey
            // runs keep the banner hidden for this item.
            CrossTextView.Click += (sender, e) =>
            {
                AnonymousLayout.Visibility = ViewStates.Gone;
                Dialogueitem.IsCrossClicked = true;
            };

            // Access-code flow: an empty entry shows the empty-code toast. An entry matching
            // AccessCode exactly and case-sensitively unlocks the item, and any other entry shows
            // the wrong-code toast; for example, with a code of "AB12", typing "ab12" is rejected.
            AccessCodeSubmitButton.Click += (sender, e) =>
            {
                if (AccessCodeEditText.Text.IsValidString())
                {
                    if (AccessCodeEditText.Text.Equals(AccessCode))
                    {
                        AccessCodeMainLayout.Visibility = ViewStates.Gone;
                        Util.HideKeyBoard(AccessCodeEditText, Ctx);

                        // On unlock the item is marked read in the database. The panel choice uses
                        // the IsQuestionLayout already settled by SetVisibility.
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);

                        ResponseLayout.Visibility = IsQuestionLayout ? ViewStates.Gone : ViewStates.Visible;
                        QuestionLayout.Visibility = IsQuestionLayout ? ViewStates.Visible : ViewStates.Gone;

                        GetResponseUrl();
                        // Clearing the code after the panels are shown makes setWCAGFocus send
                        // focus to the time text instead of the access-code header.
                        AccessCode = string.Empty;
                        setWCAGFocus();
                    }
                    else
                    {
                        Toast.MakeText(this.Context, Resources.GetString(Resource.String.DialogueAccessCodewrongmsg), ToastLength.Long).Show();
                    }

                    // The field is emptied after every non-empty attempt, right or wrong.
                    AccessCodeEditText.Text = string.Empty;
                }
                else
                {
                    Toast.MakeText(this.Context, Resources.GetString(Resource.String.DialogueAccesscodeEmptyMsg), ToastLength.Long).Show();
                }
            };
        }

        /// <summary>
        /// Eds the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Edit_Click(object sender, EventArgs e)
        {
            // Waits 500 ms and then scrolls the NestedScrollView to its bottom, after the panel
            // has had time to change, so the response box comes into view.
            MyRunnable callback = new MyRunnable(async () =>
            {
                await System.Threading.Tasks.Task.Delay(500);
                nestedScrollView.FullScroll((int)FocusSearchDirection.Down);
            });
            callback.Run();



            // The edit flag makes the following ChangeButtonText call take its edit branch, which
            // shows Save and Cancel and opens the keyboard.
            RemoveClicks();
            IsEditResponseClick = true;
            ChangeButtonText();
        }

        /// <summary>
        /// Submits the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Submit_Click(object sender, EventArgs e)
        {
            // An empty response is ignored without any message. The Save button is normally
            // disabled in that case anyway.
            if (UserResponse.Text.IsValidString())
            {
                Util.HideKeyBoard(UserResponse, Ctx);
                SendTextDialogResponse();
            }
        }

        /// <summary>
        /// Finishs the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Finish_Click(object sender, EventArgs e)
        {
            ((DialogDetailBaseFragment)Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, UserResponse.Text);
            // The answer was recorded in the parent's SurveyManager just above. SendSurveyResponse
            // then submits the manager's collected responses in one call.
            Util.HideKeyBoard(UserResponse, Ctx);
            SendSurveyResponse();
        }

        /// <summary>
        /// Nexts the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Next_Click(object sender, EventArgs e)
        {
            // Handlers are detached before navigation so no further tap on this fragment reaches
            // its buttons. The step's text is saved to the SurveyManager and the parent moves to
            // the next step.
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, UserResponse.Text);
            Util.HideKeyBoard(UserResponse, Ctx);
            ((DialogDetailBaseFragment)Fragment).NextBtnClick();
        }

        /// <summary>
        /// Previouses the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Previous_Click(object sender, EventArgs e)
        {
            // Going back does not save this step's current text to the SurveyManager.
            RemoveClicks();
            Util.HideKeyBoard(UserResponse, Ctx);
            ((DialogDetailBaseFragment)Fragment).PreviousBtnClick();
        }

        /// <summary>
        /// Views the response click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ViewResponse_Click(object sender, EventArgs e)
        {
            // Detaches the current handlers before flip, because flip calls ChangeButtonText to
            // attach the ones for the other panel.
            RemoveClicks();
            Util.HideKeyBoard(UserResponse, Ctx);
            flip();
        }

        /// <summary>
        /// Cancels the click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void Cancel_Click(object sender, EventArgs e)
        {
            // Cancel leaves edit mode: a poll's text is cleared, while for a text dialogue
            // EnableTextArea(false) puts back the saved answer. ChangeButtonText then rebuilds the
            // normal buttons because the edit flag was already reset.
            if (DialogueType == DialoguesItemType.PollDialogue)
            {
                UserResponse.Text = "";
            }

            RemoveClicks();
            EnableTextArea(false);
            ChangeButtonText();
        }

        /// <summary>
        /// Respons the submit button click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ResponseSubmitButton_Click(object sender, EventArgs e)
        {
            // Sets the edit flag before flip. flip switches to the question panel and calls
            // ChangeButtonText, which sees the flag and opens edit mode.
            RemoveClicks();
            IsEditResponseClick = true;
            flip();

            MyRunnable callback = new MyRunnable(async () =>
            {
                await System.Threading.Tasks.Task.Delay(500);
                nestedScrollView.FullScroll((int)FocusSearchDirection.Down);
            });
            callback.Run();

        }

        /// <summary>
        /// Respons the view response button click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ResponseViewResponseButton_Click(object sender, EventArgs e)
        {
            // Flips back from the response panel without setting the edit flag, so the question
            // panel shows its normal buttons.
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Removes all click listener.
        /// </summary>
        private void RemoveClicks()
        {
            // Removing a handler that is not attached does nothing, so this can run any number of
            // times. ChangeButtonText and HandleSurvey call it before attaching, which leaves each
            // button with at most one of these handlers.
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
        /// Changes the button text.
        /// </summary>
        public void ChangeButtonText()
        {
            // Builds the labels, visibility and click handlers for whichever panel
            // IsQuestionLayout marks as in front.
            RemoveClicks();

            if (IsQuestionLayout)
            {
                // Survey steps use their own Previous/Next/Finish layout in HandleSurvey.
                if (Dialogueitem.ParentQuestionnaireId > 0)
                {
                    HandleSurvey();
                }
                else
                {
                    ViewResponseButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_View_response_text);
                    // View response is offered only when results can be shown in the app; the edit
                    // branch below shows it anyway, labelled Cancel.
                    ViewResponseButton.Visibility = ShowResultInApp ? ViewStates.Visible : ViewStates.Gone;

                    SubmitButtonLayout.Visibility = ViewStates.Visible;

                    // Edit mode: the Save button follows the text, the box is enabled and focused
                    // with the cursor at the end, and the keyboard is shown. The flag is then
                    // cleared so the next rebuild returns to normal mode.
                    if (IsEditResponseClick)
                    {
                        ViewResponseButton.Visibility = ViewStates.Visible;
                        if (!(UserResponse.Text.IsValidString()))
                            SubmitButtonEnable(false);
                        else
                            SubmitButtonEnable(true);

                        EnableTextArea(true);
                        UserResponse.Focusable = true;
                        UserResponse.RequestFocus();
                        UserResponse.SetSelection(UserResponse.Text.Length);
                        Util.ShowKeyBoard(UserResponse, Ctx);
                        SubmitButton.Text = Resources.GetString(Resource.String.common_save).ToUpper();
                        ViewResponseButton.Text = Resources.GetString(Resource.String.common_cancel).ToUpper();
                        ViewResponseButton.Click += Cancel_Click;
                        SubmitButton.Click += Submit_Click;

                        IsEditResponseClick = false;
                    }
                    else
                    {
                        ViewResponseButton.Click += ViewResponse_Click;
                        // In normal mode an answered text dialogue gets an enabled Edit button. An
                        // unanswered one gets a disabled Save button until typing enables it
                        // through the TextChanged handler.
                        SubmitButtonEnable(IsAnswered);
                        EnableTextArea(!IsAnswered);
                        if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.TextDialogue)
                        {
                            if (IsAnswered)
                            {
                                SubmitButton.Text = Resources.GetString(Resource.String.common_edit);
                                SubmitButton.Click += Edit_Click;
                            }
                            else
                            {
                                SubmitButton.Text = Resources.GetString(Resource.String.common_save).ToUpper();
                                SubmitButton.Click += Submit_Click;
                            }
                            // For an answer-once text dialogue, the button area disappears as soon
                            // as the item is answered.
                            if (AnswerOnce)
                            {

                                SubmitButtonLayout.Visibility = IsAnswered ? ViewStates.Gone : ViewStates.Visible;
                            }
                        }
                        else
                        {
                            // Poll branch: Save is always offered and the box is enabled. Once
                            // answered, View response is shown even when in-app results are off.
                            SubmitButton.Text = Resources.GetString(Resource.String.common_save).ToUpper();
                            SubmitButton.Click += Submit_Click;
                            EnableTextArea(true);
                            if (!ShowResultInApp && IsAnswered)
                            {
                                ViewResponseButton.Visibility = ViewStates.Visible;
                                ViewResponseButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_View_response_text);
                            }
                        }

                    }
                }

                // The anonymous banner appears only for items that allow anonymous answers, and
                // only until the user closes it.
                if (Dialogueitem.EnableResponseAnonymously)
                {
                    AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;
                }
            }
            else
            {
                // On the response panel the title may wrap to two lines and is cut with an
                // ellipsis after that.
                ResponseTittleTextView.SetSingleLine(false);
                ResponseTittleTextView.Ellipsize = TextUtils.TruncateAt.End;
                ResponseTittleTextView.SetMaxLines(2);
                ResponseViewResponseButton.Visibility = ViewStates.Visible;
                ResponseViewResponseButton.Text = Resources.GetString(Resource.String.UserMessageAdapter_Edit_button_Text);
                ResponseViewResponseButton.Click += ResponseViewResponseButton_Click;
                ResponseSubmitButton.Click += ResponseSubmitButton_Click;
                // Unanswered items always show the Answer button. Answered ones show Edit for text
                // dialogues and Answer for polls, and hide the button entirely when answering is
                // allowed only once.
                if (!IsAnswered)
                {
                    ResponseSubmitButtonLayout.Visibility = ViewStates.Visible;
                    ResponseSubmitButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_Answer_text);
                }
                else
                {
                    ResponseSubmitButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_Answer_text);

                    if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.TextDialogue)
                    {
                        ResponseSubmitButton.Text = Resources.GetString(Resource.String.common_edit);
                    }

                    ResponseSubmitButtonLayout.Visibility = AnswerOnce ? ViewStates.Gone : ViewStates.Visible;

                    // Without in-app results, the response panel shows a fixed response text
                    // string.
                    if (!ShowResultInApp)
                    {
                        ResponsesTextView.Text = Resources.GetString(Resource.String.ResponseWebLayoutResponseText);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the survey.
        /// </summary>
        public void HandleSurvey()
        {
            // Survey step buttons: the left button is Previous and the right one is Next or
            // Finish, depending on the position in SurveyItemCount.
            RemoveClicks();
            SubmitButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_Next_text).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_Previous_text);
            ViewResponseButton.Click += Previous_Click;

            if (Dialogueitem.EnableResponseAnonymously)
            {
                AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? ViewStates.Gone : ViewStates.Visible;
            }

            // Item1 is the position and Item2 the total, as shown in TxtPosition and TxtCount. (4,
            // 4) shows Finish and hides it if already answered; (1, 1) also hides Previous; (1, 4)
            // hides Previous and shows Next; (2, 4) shows both.
            if (SurveyItemCount.Item1 == SurveyItemCount.Item2)
            {

                if (IsAnswered)
                {
                    SubmitButtonLayout.Visibility = ViewStates.Invisible;
                }
                SubmitButton.Text = Resources.GetString(Resource.String.DialogueDetailFragment_Finish_text).ToUpper();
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

            // Already answered survey steps become read-only.
            EnableTextArea(!IsAnswered);

            // Steps that allow no response can always move on. Other steps need text first, and
            // the TextChanged handler keeps this in step as the user types.
            if (Dialogueitem.IsAllowNoResponse)
            {
                SubmitButtonEnable(true);
            }
            else
            {
                if (UserResponse.Text.IsValidString())
                {
                    SubmitButtonEnable(true);
                }
                else
                {
                    SubmitButtonEnable(false);
                }
            }
        }

        /// <summary>
        /// Sets the visibility.
        /// </summary>
        private void SetVisibility()
        {
            // The text area is first enabled and the panel flag set to true. An answered text
            // dialogue with in-app results, or any answered poll, is then switched to the
            // read-only response panel.
            EnableTextArea(true);
            IsQuestionLayout = true;
            if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.TextDialogue)
            {
                if (ShowResultInApp && IsAnswered)
                {
                    EnableTextArea(false);
                    if (IsQuestionLayout)
                        IsQuestionLayout = false;
                }
            }
            else if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.PollDialogue)
            {
                if (IsAnswered)
                {
                    EnableTextArea(false);
                    if (IsQuestionLayout)
                        IsQuestionLayout = false;
                }
            }

            // Survey steps get their buttons from HandleSurvey in OnResume instead.
            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                ChangeButtonText();
            }
        }

        /// <summary>
        /// Enables the text area.
        /// </summary>
        /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
        public void EnableTextArea(bool isEnabled)
        {
            // The text is reset on each call, so unsaved typing is lost. A text dialogue gets its
            // saved answer back, while a poll is left empty.
            UserResponse.Text = "";
            if (DialogueType == RenleDex.Standard.HelperClasses.DialoguesItemType.TextDialogue)
            { UserResponse.Text = Dialogueitem.UserEnteredText; }

            // Turning focusability and the cursor off makes the box read-only without disabling
            // the view.
            UserResponse.FocusableInTouchMode = isEnabled;
            UserResponse.Focusable = isEnabled;
            UserResponse.SetCursorVisible(isEnabled);

            if (isEnabled)
            {
                UserResponse.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.color_030E1F));
            }
            else
            {
                UserResponse.ClearFocus();
                Util.HideKeyBoard(UserResponse, Ctx);
                UserResponse.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.color_9C9C9C));
            }
        }

        #region API call

        /// <summary>
        /// Sends the text dialogue response.
        /// </summary>
        private void SendTextDialogResponse()
        {
            // When offline, a retry/cancel dialog is shown instead, and its result goes to
            // HandleSendTextDialogResponse.
            if (Networking.IsNetworkAvailable(Context))
            {
                // The button is swapped for the spinner while the request runs, which also blocks
                // a second tap on Submit.
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;


                try
                {
                    Core.Model.DialogueRequest req = new Core.Model.DialogueRequest
                    {
                        Auth = System.Web.HttpUtility.UrlDecode(AuthToken),
                        Route = Core.HelperClasses.ResponseType.Response.ToString(),
                        Items = new List<Core.Model.Item>
                        {
                            new Core.Model.Item
                            {
                                ItemId = Dialogueitem.DialogueItemId,
                                Type = Core.HelperClasses.ItemType.Text.ToString(),
                                Text = UserResponse.Text
                            }
                        },
                    };
                    // The submit runs on a pool thread. Its continuation switches back to the UI
                    // thread with RunOnUiThread, because the views may only be touched there.
                    Task.Run(async () =>
                    {
                        await RenleDex.Standard.HelperClasses.DialogueHelper.SubmitTextDialogueReponse(AuthToken, Dialogueitem.DialogueItemId, UserResponse.Text, Util.DBManagerParams)
                         .ContinueWith(response =>
                         {
                             Ctx.RunOnUiThread(() =>
                             {
                                 // The fragment may have been detached before the reply arrives.
                                 // Returning early avoids touching Resources or views that no
                                 // longer belong to an attached fragment.
                                 if (!IsAdded)
                                     return;

                                 SimpleProgressBar.Visibility = ViewStates.Invisible;
                                 SubmitButton.Visibility = ViewStates.Visible;

                                 if (response.Result == RenleDex.Standard.HelperClasses.ResponseStatus.Success)
                                 {
                                     RemoveClicks();
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\xf00c", Resources.GetString(Resource.String.DialogueDetailFragment_submitted_Text));
                                     Dialogueitem.IsAnswered = true;
                                     Dialogueitem.UserEnteredText = UserResponse.Text;
                                     // On success the in-memory item, the local database and the
                                     // parent's state are all updated with the submitted text.
                                     DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId, UserResponse.Text);

                                     ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();

                                     IsAnswered = true;
                                     // The flag is set to true before the branch below, so a flip
                                     // here always turns from the question panel to the response
                                     // panel.
                                     IsQuestionLayout = true;

                                     if (DialogueType == DialoguesItemType.PollDialogue)
                                     {
                                         UserResponse.Text = "";
                                     }

                                     // Items with in-app results, and polls, move to the response
                                     // panel. A text dialogue without results stays put, and
                                     // SetVisibility rebuilds its buttons into the Edit form.
                                     if (ShowResultInApp)
                                     {
                                         flip();
                                     }
                                     else if (!ShowResultInApp && DialogueType == DialoguesItemType.PollDialogue)
                                     {
                                         flip();
                                     }
                                     else
                                     {
                                         SetVisibility();
                                     }

                                     ((DialogDetailBaseFragment)Fragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                                 }
                                 else
                                 {
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\xf00d", Resources.GetString(Resource.String.error_msg));
                                 }

                             });
                         });
                    });
                }
                catch (Exception ex)
                {
                    // This catch sees exceptions thrown while building the request and starting
                    // the task. Exceptions inside the Task.Run body stay on that task instead.
                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;

                    Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.common_retry), Resources.GetString(Resource.String.common_cancel), Resources.GetString(Resource.String.common_error_check_internet), HandleSendTextDialogResponse);
            }
        }


        /// <summary>
        /// Handles the send text dialog response.
        /// </summary>
        /// <param name="isClick">If set to <c>true</c> is click.</param>
        public void HandleSendTextDialogResponse(bool isClick)
        {
            // Callback from the retry dialog: true tries the send again, including the network
            // check, and false does nothing.
            try
            {
                if (isClick)
                {
                    SendTextDialogResponse();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles the send survey response.
        /// </summary>
        /// <param name="isClick">If set to <c>true</c> is click.</param>
        public void HandleSendSurveyResponse(bool isClick)
        {
            // Same retry handling as the text send, but for the whole survey submission.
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
        /// Sends the survey response.
        /// </summary>
        private void SendSurveyResponse()
        {
            if (Networking.IsNetworkAvailable(Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;

                try
                {
                    Task.Run(async () =>
                    {
                        // The parent's SurveyManager sends the responses it has collected. The
                        // continuation follows the same UI-thread and attachment checks as the
                        // text send.
                        await ((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(AuthToken)
                         .ContinueWith(response =>
                         {
                             // The lambda is async so it can wait below before leaving the survey.
                             Ctx.RunOnUiThread(async () =>
                             {
                                 if (!IsAdded)
                                     return;

                                 SimpleProgressBar.Visibility = ViewStates.Invisible;
                                 SubmitButton.Visibility = ViewStates.Visible;

                                 if (response.Result == RenleDex.Standard.HelperClasses.ResponseStatus.Success)
                                 {
                                     RemoveClicks();
                                     Dialogueitem.IsAnswered = true;
                                     Dialogueitem.UserEnteredText = UserResponse.Text;
                                     IsAnswered = true;
                                     IsQuestionLayout = true;
                                     DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId, UserResponse.Text);
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\xf00c", Resources.GetString(Resource.String.DialogueDetailFragment_submitted_Text));
                                     ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();


                                     ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                                     ((DialogDetailBaseFragment)Fragment).UpdateSurveyAnsweredLocally();

                                     // Keeps the screen for three seconds after the confirmation
                                     // toast and then asks the parent to go back, closing the
                                     // survey.
                                     await Task.Delay(3000);
                                     ((DialogDetailBaseFragment)Fragment).BackPressed();
                                 }
                                 else
                                 {
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\xf00d", Resources.GetString(Resource.String.error_msg));
                                 }
                             });
                         });
                    });
                }
                catch (Exception ex)
                {
                    SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;
                    Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.common_retry), Resources.GetString(Resource.String.common_cancel), Resources.GetString(Resource.String.common_error_check_internet), HandleSendSurveyResponse);
            }
        }
        #endregion
        #region Flip Methods

        /// <summary>
        /// Flip animation
        /// </summary>
        public async void flip()
        {
            // Both panels must be visible while they rotate; LayoutVisibility hides the one now at
            // the back after the animation.
            ResponseLayout.Visibility = ViewStates.Visible;
            QuestionLayout.Visibility = ViewStates.Visible;

            // The camera distance is 45000 times the screen density, so a density of 2.0 gives
            // 90000. Android's large camera distance keeps the 3D rotation from looking stretched.
            var scale = Context.Resources.DisplayMetrics.Density;
            float distance = 45000 * scale;

            QuestionLayout.SetCameraDistance(distance);
            ResponseLayout.SetCameraDistance(distance);

            // From the question panel the right-hand pair turns the question away and brings the
            // response in. From the response panel the left-hand pair reverses this.
            if (IsQuestionLayout)
            {
                RightFrontAnimation.SetTarget(QuestionLayout); RightbackAnimation.SetTarget(ResponseLayout); RightFrontAnimation.Start(); RightbackAnimation.Start();
            }
            else
            {
                LeftFrontAnimation.SetTarget(ResponseLayout); LeftBackAnimation.SetTarget(QuestionLayout); LeftBackAnimation.Start(); LeftFrontAnimation.Start();
            }

            // The flag is toggled at once so ChangeButtonText builds the buttons of the panel
            // being turned to while the animation runs.
            IsQuestionLayout = !IsQuestionLayout;
            ChangeButtonText();
            // After one second, about the length of the animation, the panel now at the back is
            // set to Gone.
            await Task.Delay(1000);
            LayoutVisibility();

            setWCAGFocus();

        }

        /// <summary>
        /// Layouts the visibility.
        /// </summary>
        private void LayoutVisibility()
        {
            // Shows exactly one panel, chosen by IsQuestionLayout: the question panel when true,
            // otherwise the response panel.
            QuestionLayout.Visibility = ViewStates.Visible;
            ResponseLayout.Visibility = ViewStates.Gone;
            if (!IsQuestionLayout)
            {
                QuestionLayout.Visibility = ViewStates.Gone;
                ResponseLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Gets the response URL.
        /// </summary>
        private void GetResponseUrl()
        {
            // When offline the results page is not loaded and no message is shown.
            if (Networking.IsNetworkAvailable(Context))
            {
                // The URL is the results base address, the client results path, the item id, and
                // the URL-encoded token. For item 42 it ends in
                // "/api/GetResultsClient/Dialogue/42/" followed by the encoded token.
                string url = Core.AppSettings.Current.DialogueResultsUrl + "/api/GetResultsClient/Dialogue/" + Dialogueitem.DialogueItemId.ToString() + "/" + System.Web.HttpUtility.UrlEncode(AuthToken);
                if (url.IsValidString())
                {
                    var decodedAuthCode = System.Web.HttpUtility.UrlDecode(AuthToken);
                    Dictionary<string, string> Header = new Dictionary<string, string>();

                    // The decoded token is also sent as the Authorization header, through the
                    // WebViewClientClass that is given to the WebView.
                    Header.Add("Authorization", decodedAuthCode);

                    MainWebView.SetWebViewClient(new WebViewClientClass(Header, this.Context));
                    MainWebView.LoadUrl(url);
                }
                else
                {
                    Toast.MakeText(this.Context, Resources.GetString(Resource.String.error_msg), ToastLength.Short).Show();
                }
            }
        }
        #endregion

        private void LoadUrl(string ResponseUrl)
        {
        }

        /// <summary>
        /// Method for user to click on more button to 
        /// remaining part of Text
        /// </summary>
        /// <returns><c>true</c>, if draw was pred, <c>false</c> otherwise.</returns>
        public bool OnPreDraw()
        {
            // Truncation is done only while the question panel, which holds InfoTextView, is in
            // front.
            if (IsQuestionLayout)
            {
                var linecount = 0;
                // A description that fills four or more lines is cut at the end of its third line.
                var maxallowedlines = 4;
                var mlastlineend = 0;
                try
                {
                    InfoTextView.Text = Description;
                    var textVar = new SpannableStringBuilder(Html.FromHtml(Description));

                    string viewMore = @"..." + Resources.GetString(Resource.String.txtviewmore);

                    //sometimes this is executed twice so 
                    //call this to avoid stackoverflow exception
                    InfoTextView.ViewTreeObserver.RemoveOnPreDrawListener(this);

                    // The line count is measured on the plain description text set just above.
                    linecount = InfoTextView.LineCount;


                    //if its greater than max then only 
                    //will add view more functionality on it
                    if (linecount >= maxallowedlines)
                    {
                        linecount = maxallowedlines - 1; //as its indexed based
                        var startoffset = 0;
                        // With linecount set to 3, GetLineEnd(2) gives the end offset of the third
                        // line, since lines are counted from zero.
                        mlastlineend = InfoTextView.Layout.GetLineEnd(linecount - 1);//will get the line end

                        var StringToDisplay = Description.Substring(startoffset, mlastlineend);
                        // The last viewMore.Length + 1 characters are replaced by a space and the
                        // view-more label. For example, if the third line ends at 120 and the
                        // label is 12 characters, 107 characters are kept and the result is again
                        // 120 characters long.
                        StringToDisplay = StringToDisplay.Substring(0, StringToDisplay.Length - (viewMore.Length + 1)) + " " + viewMore;

                        StringToDisplay = StringToDisplay.Replace("\n", "<br>");
                        InfoTextView.Text = StringToDisplay;
                        textVar = new SpannableStringBuilder(Html.FromHtml(StringToDisplay));
                        var ss = new Android.Text.Style.ForegroundColorSpan(Util.GetColorEx(Ctx, Resource.Color.AppTheme_Color));

                        // The clickable span and the colour span cover the space and the label at
                        // the end of the rendered text. The clickable span is given the full
                        // description and the cut position.
                        var totalviewmorewithview = textVar.Length() - (viewMore.Length + 1);
                        var count = textVar.Length();
                        MyClickableSpan clss = new MyClickableSpan(Context, linecount, mlastlineend, InfoTextView, Description);
                        textVar.SetSpan(clss, totalviewmorewithview, count, SpanTypes.ExclusiveExclusive);
                        textVar.SetSpan(ss, totalviewmorewithview, count, SpanTypes.ExclusiveExclusive);

                    }
                    else
                    {
                        Console.WriteLine("error in");
                    }

                    // Links are detected again on the final text. Each URLSpan is swapped for a
                    // UrlsLinkSpan that carries the URL and its start offset.
                    Linkify.AddLinks(textVar, MatchOptions.All);


                    foreach (Android.Text.Style.URLSpan span in textVar.GetSpans(0, textVar.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan))).Cast<Android.Text.Style.URLSpan>())
                    {
                        var start = textVar.GetSpanStart(span);
                        var end = textVar.GetSpanEnd(span);
                        UrlsLinkSpan url = new UrlsLinkSpan(Ctx, span.URL, start);
                        textVar.SetSpan(url, start, end, SpanTypes.ExclusiveExclusive);
                        textVar.RemoveSpan(span);
                    }
                    // LinkMovementMethod is what lets the clickable spans receive taps.
                    InfoTextView.MovementMethod = LinkMovementMethod.Instance;
                    InfoTextView.SetText(textVar, TextView.BufferType.Spannable);


                }
                catch (Exception)
                {


                }
            }


            // Returning true lets the pending draw go ahead.
            return true;


        }

        public bool OnTouch(View v, MotionEvent motionEvent)
        {
            if (v.Id == Resource.Id.UserResponse)
            {

                // When the response box is empty, the view waits 500 ms and then scrolls to the
                // bottom so the box is in view.
                if (string.IsNullOrEmpty(UserResponse.Text))
                {
                    MyRunnable callback = new MyRunnable(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(500);
                        nestedScrollView.FullScroll((int)FocusSearchDirection.Down);
                    });
                    callback.Run();

                }

                // While a finger is down, the parent may not intercept the touch, so the text box
                // can scroll its own content; the Up event hands control back. Returning false
                // lets the box handle the event as usual.
                v.Parent.RequestDisallowInterceptTouchEvent(true);
                switch (motionEvent.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Up:
                        v.Parent.RequestDisallowInterceptTouchEvent(false);
                        break;
                }
            }

            return false;
        }
        public override void OnResume()
        {
            base.OnResume();
            // Survey steps refresh their counter each time they resume. For example, a position of
            // 3 and a total of 5 show "3" and "/5", and the content description joins them with
            // the "out of" string.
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
                    var outOfKey = GetString(Resource.String.DialogueDetailFragment_CountLayout_out_of_text);
                    CountLayout.ContentDescription = TxtPosition.Text + outOfKey + TxtCount.Text;
                }
                // HandleSurvey reads SurveyItemCount, so it runs only after the count above has
                // been fetched.
                HandleSurvey();
            }
            else
            {
                // Stand-alone items send an analytics view event on every resume.
                EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId, AuthToken, _appId, "Dialogue");
            }

            setWCAGFocus();

        }

        void setWCAGFocus()
        {

            // While an access code is still needed, focus goes to the access-code header.
            // Otherwise it goes to the time text of the panel in front.
            if (!AccessCode.IsValidString())
            {
                if (!IsQuestionLayout)
                {
                    ResponseTimeTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
                }
                else
                {
                    TimeTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
                }

            }
            else
            {
                HeaderTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
            }

        }
    }
}
