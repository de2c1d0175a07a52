/*
 * Shows one dialogue item inside a parent DialogDetailBaseFragment: its publish time, title,
 * optional image, an HTML description with tappable links, and a list of linked program or info
 * entries. For items that belong to a questionnaire, it also drives the Next, Previous and Submit
 * buttons and sends the survey. The item model comes from the constructor, or is restored from
 * JSON in the saved-instance bundle; OnCreateView then calls InitViews, which applies branding
 * through SetColors and fills content through BindViews. A standalone item may first require an
 * access code; once its content is shown, the read and answered flags are written to the local
 * database and state is posted through the parent. OnResume re-wires the paging handlers from the
 * position the parent reports, or records a view analytic for standalone items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using EventApp.Adapter.Common;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.DialogueHelper;
using EventApp.CustomAndHud;
using Android.Text.Format;
using Bumptech.Glide.Load.Resource.Bitmap;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using EventApp.Models;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Fragment = AndroidX.Fragment.App.Fragment;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;
using Newtonsoft.Json;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Child page of DialogDetailBaseFragment. The Fragment field is cast to that type before each
    /// parent call, so every paging, submit and state-posting path depends on the parent being that
    /// type.
    /// </summary>
    public class DialogInformationFragment : Fragment
    {
        /// <summary>
        /// Bundle key under which the whole item model is stored as JSON across recreation.
        /// </summary>
        private const string CONTENT_KEY = "DialogueModel";
        private ConstraintLayout CountLayout;
        private ConstraintLayout ButtonsLayout, QuestionLayout, SubmitButtonLayout;
        private TextView TimeTextView, TittleTextView, InfoTextView, HeaderTextView, CodeIcon, TxtPosition, TxtCount, LinkedItemHeader;

        private ProgressBar SimpleProgressBar;
        private ImageView MainImageView;
        private View HeaderLayout, AccessCodeLayout, BottomLayout;
        private Button AccessCodeSubmitButton, SubmitButton, ViewResponseButton;

        /// <summary>
        /// Item being shown. Its IsRead and IsAnswered flags are changed in place, alongside the
        /// matching database updates.
        /// </summary>
        DialogueItemModel Dialogueitem;

        /// <summary>
        /// Code the user must type before the content is shown. It is cleared after a correct
        /// entry, and setWCAGFocus uses whether it is empty to pick which view gets focus.
        /// </summary>
        private string AccessCode = string.Empty;
        private EditText AccessCodeEditText;
        /// <summary>
        /// Holds the parent fragment. The `as` cast leaves it null when the parent is not a
        /// DialogDetailBaseFragment.
        /// </summary>
        private Fragment Fragment;
        private DialougeLinkedProgramOrInfoAdapter LinkedAdapter;
        RecyclerView recyclerView;
        Activity Ctx;
        private int _appId, _eventId;
        private string _authToken = string.Empty;
        private AllEvents _eventInfo;
        /// <summary>
        /// Grows with every BindAdapter call. LinkedItem_Click indexes into it by the tapped
        /// adapter position.
        /// </summary>
        private readonly List<DialogueLinkedItemModel> _dialogueLinkedItemsList = new List<DialogueLinkedItemModel>();
        Participant participantInfo;
        string participantGroups;
        /// <summary>
        /// Set to false while a linked-item tap opens another activity, so the OnResume on return
        /// skips one analytics call. It is reset to true right after.
        /// </summary>
        bool _addAnalyticsToDB = true;
        /// <summary>
        /// Parameterless constructor used when the framework recreates the fragment. Dialogueitem
        /// is then filled from the saved bundle in OnCreateView.
        /// </summary>
        public DialogInformationFragment()
        {

        }

        public DialogInformationFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Ctx is set only when the host is an Activity. It is later used for RunOnUiThread,
            // intents, toasts and span creation.
            if (context is Activity activity)
            {
                Ctx = activity;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }


        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Serializes the whole model so that a fragment recreated through the parameterless
            // constructor can rebuild the same page.
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialog_question_layout, container, false);
            // A restored model replaces whatever the constructor supplied. It must be in place
            // before InitViews, because BindViews reads Dialogueitem throughout.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty
                                   && savedInstanceState.ContainsKey(CONTENT_KEY))
            {
                var restoredModel = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(DialogueItemModel)) as DialogueItemModel;
                Dialogueitem = restoredModel;
            }
            InitViews(view);
            return view;
        }

        private void InitViews(View view)
        {
            HeaderLayout = view.FindViewById<View>(Resource.Id.headerLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.access_layout);
            BottomLayout = view.FindViewById<View>(Resource.Id.bottom_layout);
            QuestionLayout = view.FindViewById<ConstraintLayout>(Resource.Id.questionLayout);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewLinkedItems);
            // Paging controls are looked up inside BottomLayout, the time and title inside
            // HeaderLayout, and the code-entry widgets inside AccessCodeLayout.
            ButtonsLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.buttons_layout);
            CountLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.count_layout);
            TxtPosition = (TextView)BottomLayout.FindViewById(Resource.Id.txt_position);
            TxtCount = (TextView)BottomLayout.FindViewById(Resource.Id.txt_count);

            SubmitButton = (Button)BottomLayout.FindViewById(Resource.Id.submit_button);
            ViewResponseButton = (Button)BottomLayout.FindViewById(Resource.Id.previous_button);
            SubmitButtonLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.submitbuttonlayout);
            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(Resource.Id.simpleProgressBar);

            HeaderTextView = (TextView)AccessCodeLayout.FindViewById(Resource.Id.access_header_txt_view);
            TimeTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.txt_time);
            TittleTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.txt_tittle);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.access_submit_button);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.access_edit_text);
            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.lock_symbol_icon);
            // Glyph from the icon font that the next line sets as this view's typeface.
            CodeIcon.Text = "\uf023";

            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            LinkedItemHeader = view.FindViewById<TextView>(Resource.Id.LinkedListText);
            InfoTextView = view.FindViewById<TextView>(Resource.Id.txt_info);
            MainImageView = view.FindViewById<ImageView>(Resource.Id.main_imageview);
            // SetColors also loads _appId, _authToken, _eventId and _eventInfo, so it must run
            // before BindViews. Linked-item loading, analytics and survey submission read those
            // fields.
            SetColors();
            SubmitButton.Text = Resources.GetString(Resource.String.Next).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.view_response);
            // Bottom controls start hidden. BindViews and OnResume show them only for
            // questionnaire items.
            CountLayout.Visibility = ViewStates.Gone;
            ButtonsLayout.Visibility = ViewStates.Gone;
            BottomLayout.Visibility = ViewStates.Gone;
            BindViews();
        }

        /// <summary>
        /// Reads the app id, auth token and event id from secure storage, waiting synchronously on
        /// each, then loads the event from the local database. Any exception in a lookup or in
        /// Color.ParseColor is logged and ends the method, so fields and colors set before the
        /// failure stay and the rest keep their layout defaults.
        /// </summary>
        private void SetColors()
        {
            try
            {
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                _eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                if (_eventInfo != null)
                {
                    var PrimaryBackgroundColor = _eventInfo.CustomBrandingTheme.PrimaryBackgroundColor;
                    var PrimaryFontColor = _eventInfo.CustomBrandingTheme.PrimaryFontColor;
                    SubmitButton.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.CTAFontColor));
                    SubmitButtonLayout.Background.SetTint((int)Color.ParseColor(_eventInfo.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.Background.SetTint((int)Color.ParseColor(_eventInfo.CustomBrandingTheme.CTABackgroundColor));
                    AccessCodeSubmitButton.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.CTAFontColor));
                    ViewResponseButton.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.CTABackgroundColor));

                    // Picks contrasting colors: on a light primary background the spinner takes
                    // the background color and the counter text the font color; on a dark one the
                    // two are swapped.
                    if (!Util.IsColorDark(Color.ParseColor(PrimaryBackgroundColor)))
                    {
                        SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(PrimaryBackgroundColor));
                        TxtPosition.SetTextColor(Color.ParseColor(PrimaryFontColor));
                        TxtCount.SetTextColor(Color.ParseColor(PrimaryFontColor));
                    }
                    else
                    {
                        SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(PrimaryFontColor));
                        TxtPosition.SetTextColor(Color.ParseColor(PrimaryBackgroundColor));
                        TxtCount.SetTextColor(Color.ParseColor(PrimaryBackgroundColor));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception stackTrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Fills the header, image and description, then decides between the access-code gate, the
        /// direct-read path and the questionnaire bottom bar. After that it binds any linked items
        /// and wires the image tap.
        /// </summary>
        private void BindViews()
        {
            // Passes the device's 24-hour setting so the publish time matches the user's clock
            // format.
            TimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
            TittleTextView.Text = Dialogueitem.Title;
            TittleTextView.ContentDescription = Dialogueitem.Title;
            AccessCode = Dialogueitem.Code;
            Fragment = (Fragment)ParentFragment as DialogDetailBaseFragment;

            if (Dialogueitem.ImageUrl.IsValidString())
            {
                MainImageView.Visibility = ViewStates.Visible;
                // Loads the image with 10-pixel rounded corners and shows the grey placeholder
                // until loading finishes.
                Glide.With(this).Load(Dialogueitem.ImageUrl).Apply(Bumptech.Glide.Request.RequestOptions.BitmapTransform(new RoundedCorners(10))).Placeholder(Resource.Drawable.loadingImageGrey).Into(MainImageView);
            }

            if (Dialogueitem.Description.IsValidString())
            {
                InfoTextView.Visibility = ViewStates.Visible;
                // Plain text is set first and then replaced by the formatted, linked version
                // further down.
                InfoTextView.Text = Dialogueitem.Description;
                InfoTextView.ContentDescription = Dialogueitem.Description;
                // Newlines become <br> before HTML parsing, because the parser would otherwise
                // collapse them and lose the line breaks.
                SpannableString s = new SpannableString(Html.FromHtml(Dialogueitem.Description.Replace("\n", "<br>")));
                // Linkify adds URLSpans for link patterns found in the plain text, on top of any
                // anchors already produced from the HTML.
                Linkify.AddLinks(s, MatchOptions.All);
                // The shared static UrlDictionary is cleared before new UrlsLinkSpan objects are
                // made for this description.
                UrlsLinkSpan.UrlDictionary.Clear();
                // Collects every URLSpan across the whole text, whether it came from the HTML or
                // from Linkify.
                var urlSpans = (((SpannableStringInternal)s).GetSpans(0, ((SpannableStringInternal)s).Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>()).ToList();
                foreach (var mSpan in urlSpans)
                {
                    int start = ((SpannableStringInternal)s).GetSpanStart(mSpan);
                    int end = ((SpannableStringInternal)s).GetSpanEnd(mSpan);
                    // Each URLSpan is swapped for a UrlsLinkSpan over the same range, which also
                    // receives its start offset. ExclusiveExclusive keeps text inserted at either
                    // edge outside the span. The original span is removed so only one handler
                    // reacts to a tap.
                    UrlsLinkSpan span = new UrlsLinkSpan(Ctx, mSpan.URL, start);
                    s.SetSpan(span, start, end, SpanTypes.ExclusiveExclusive);
                    s.RemoveSpan(mSpan);
                }
                InfoTextView.TextFormatted = s;
                // LinkMovementMethod is needed for the clickable spans to receive touch events.
                InfoTextView.MovementMethod = LinkMovementMethod.Instance;
            }

            // A ParentQuestionnaireId of 0 marks a standalone item; any other value makes it a
            // questionnaire page with the counter and buttons shown.
            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                // When a code is set, the content is hidden behind the code entry. Read and
                // answered updates wait until the correct code is submitted.
                if (AccessCode.IsValidString())
                {
                    QuestionLayout.Visibility = ViewStates.Gone;
                    AccessCodeLayout.Visibility = ViewStates.Visible;
                    AccessCodeSubmitButton.Click += AccessCodeSubmitButtonClick;
                }
                else
                {
                    // Without a code, opening the item counts as both reading and answering it.
                    // Each flag is written to the database only when it changes, and the answered
                    // change is also posted through the parent.
                    if (!Dialogueitem.IsRead)
                    {
                        Dialogueitem.IsRead = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    }
                    if (!(Dialogueitem.IsAnswered))
                    {
                        Dialogueitem.IsAnswered = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId);
                        ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                    }
                }
            }
            else
            {
                CountLayout.Visibility = ViewStates.Visible;
                BottomLayout.Visibility = ViewStates.Visible;
                ButtonsLayout.Visibility = ViewStates.Visible;
            }
            SubmitButton.Enabled = true;
            // The null-conditional check skips both a null and an empty list.
            if (Dialogueitem.NotificationLinkedItems?.Any() == true)
            {
                BindNotificationLinkedItems(Dialogueitem.NotificationLinkedItems);
            }

            // Tapping the image pushes a full-screen image fragment into bg_layout with slide
            // animations. The back stack entry lets Back return to this page.
            MainImageView.Click += (sender, e) =>
            {
                var dialogImageDetailFragment = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
                Activity.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.right_to_left_animation, Resource.Animation.right_to_left_out_animation, Resource.Animation.left_to_right_animation, Resource.Animation.left_to_right_out_animation).Add(Resource.Id.bg_layout, dialogImageDetailFragment).AddToBackStack(null).Commit();
            };
        }
        /// <summary>
        /// Loads the participant and their groups, then classifies each linked entity with the
        /// group list and the event time zone. If any entity is Pending, a progress HUD is shown
        /// and items are fetched from the API on a pool thread; otherwise they are read from the
        /// local database. An empty result leaves the header and list hidden, and the HUD is
        /// dismissed in both API outcomes.
        /// </summary>
        private void BindNotificationLinkedItems(List<NotificationLinkedItems> entities)
        {
            participantInfo = EventHelper.GetMyParticipantInfo();
            participantGroups = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, participantInfo.Id).Result;
            // Relies on _eventInfo having been loaded earlier by SetColors.
            DialogueLinkedItemHelper dialogueLinkedItemHelper = new DialogueLinkedItemHelper(participantGroups, _eventInfo.IanaTimeZone);
            List<EntityInfo> allLinkedEntitiesStatus = dialogueLinkedItemHelper.GetAllLinkedEntitiesStatus(entities);
            if (allLinkedEntitiesStatus.Any(x => x.EntityStatus == EntityStatus.Pending))
            {
                CustomAndHudDialog.Shared.Show(Context, "Please wait...");
                _ = Task.Run(async () =>
                  {
                      // ConfigureAwait(false) keeps the continuation off the UI thread, which is
                      // why both outcomes hop back through Ctx.RunOnUiThread before touching
                      // views.
                      var linkedItems = await dialogueLinkedItemHelper.GetLinkedItemsFromAPI(_authToken, _eventId, allLinkedEntitiesStatus).ConfigureAwait(false);
                      if (linkedItems?.Any() == true)
                      {
                          Ctx.RunOnUiThread(() =>
                          {
                              BindAdapter(linkedItems);
                              CustomAndHudDialog.Shared.Dismiss();
                          });
                      }
                      else
                      {
                          Ctx.RunOnUiThread(() =>
                          {
                              CustomAndHudDialog.Shared.Dismiss();
                          });
                      }
                  });
            }
            else
            {
                List<DialogueLinkedItemModel> dialogueLinkedItems = dialogueLinkedItemHelper.GetLinkedItemsFromDB(entities);
                if (dialogueLinkedItems?.Any() == true)
                {
                    BindAdapter(dialogueLinkedItems);
                }
            }
        }
        /// <summary>
        /// Appends to the click lookup list, shows the header and the RecyclerView, and installs a
        /// new adapter over only the list passed in.
        /// </summary>
        private void BindAdapter(List<DialogueLinkedItemModel> dialogueLinkedItemsList)
        {
            _dialogueLinkedItemsList.AddRange(dialogueLinkedItemsList);
            LinkedItemHeader.Visibility = ViewStates.Visible;
            recyclerView.Visibility = ViewStates.Visible;
            LinkedAdapter = new DialougeLinkedProgramOrInfoAdapter(dialogueLinkedItemsList);
            LinkedAdapter.ItemClick += LinkedItem_Click;
            recyclerView.SetAdapter(LinkedAdapter);
            LinkedAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// e is the tapped adapter position, resolved through _dialogueLinkedItemsList. A Program
        /// opens its details screen by id. An Info item opens only when it exists in the local
        /// custom-category table, and it receives the session, participant and event context;
        /// ExternalUrl content also gets its title and URL. Any other case leaves the intent null,
        /// and nothing opens.
        /// </summary>
        void LinkedItem_Click(object sender, int e)
        {
            // Cleared before deciding so that the OnResume after returning does not log another
            // dialogue view. It is restored at once if no screen opens.
            _addAnalyticsToDB = false;
            var curItem = _dialogueLinkedItemsList[e];
            EntityType entityType = curItem.EntityType;
            int entityId = curItem.EntityId;

            Intent intent = null;
            if (entityType == EntityType.Program)
            {
                intent = new Intent(Ctx, typeof(ProgramDetailsSingleActivity));
                intent.PutExtra("ProgramId", entityId);
            }
            else if (entityType == EntityType.Info)
            {
                var curInfoItem = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetItemFromCustomCategoryList(entityId);
                if (curInfoItem != null)
                {
                    intent = new Intent(Ctx, typeof(InformationDetailsSingleActivity));
                    intent.PutExtra("subId", entityId);
                    // Complex objects go through Util.PutObject; primitive values use PutExtra
                    // directly.
                    Util.PutObject(intent, "_myParticipantInfo", participantInfo);
                    intent.PutExtra("_appId", _appId);
                    intent.PutExtra("_eventId", _eventId);
                    intent.PutExtra("_authToken", _authToken);
                    intent.PutExtra("participantId", participantInfo.Id);
                    intent.PutExtra("participantGroups", participantGroups);
                    Util.PutObject(intent, "_currentEventInfo", _eventInfo);
                    if (curInfoItem.ContentType.Equals("ExternalUrl"))
                    {
                        intent.PutExtra("InfoTitle", curInfoItem.Name);
                        intent.PutExtra("ExternalUrl", curInfoItem.ContentUrl);
                    }
                }
            }

            if (intent == null)
            {
                _addAnalyticsToDB = true;
                return;
            }
            StartActivity(intent);
            // Uses the same right-to-left slide as the in-app fragment transitions.
            Ctx.OverridePendingTransition(Resource.Animation.right_to_left_animation, Resource.Animation.right_to_left_out_animation);
        }

        /// <summary>
        /// Detaches all three button handlers; removing one that is not attached has no effect.
        /// This runs before navigating so further taps do nothing until OnResume wires the page
        /// again.
        /// </summary>
        private void RemoveClicks()
        {
            ViewResponseButton.Click -= Previous_Click;
            SubmitButton.Click -= Next_Click;
            SubmitButton.Click -= Finish_Click;
        }

        private void Next_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).NextBtnClick();
        }

        private void Previous_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).PreviousBtnClick();
        }
        /// <summary>
        /// When the survey has no response items, Submit simply leaves the dialogue; otherwise it
        /// sends the responses.
        /// </summary>
        private void Finish_Click(object sender, EventArgs e)
        {
            if (!((DialogDetailBaseFragment)Fragment).SurveyManager.HasResponseItems)
            {
                ((DialogDetailBaseFragment)Fragment).BackPressed();
                return;
            }
            SendSurveyResponse();
        }
        /// <summary>
        /// When offline, shows a retry-or-cancel dialog whose callback re-enters here through
        /// HandleSendSurveyResponse. When online, it swaps the Submit button for a spinner and
        /// submits on a pool thread. The ContinueWith callback runs after the submission task
        /// completes, and reads its status on the UI thread.
        /// </summary>
        private void SendSurveyResponse()
        {
            if (Networking.IsNetworkAvailable(Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    _ = Task.Run(async () =>
                    {
                        await (((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(_authToken)).ContinueWith((response) =>
                         {
                             Ctx.RunOnUiThread(async () =>
                             {
                                 SimpleProgressBar.Visibility = ViewStates.Invisible;
                                 SubmitButton.Visibility = ViewStates.Visible;
                                 // On success, the handlers are removed first so Submit cannot
                                 // fire twice. The item is then marked answered locally and in the
                                 // database, the state is posted, gamification runs with the
                                 // correct-response list, and the survey is marked answered before
                                 // the page closes.
                                 if (response.Result == ResponseStatus.Success)
                                 {
                                     RemoveClicks();
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00c", Resources.GetString(Resource.String.response_submitted_with_correct_response_message));
                                     Dialogueitem.IsAnswered = true;
                                     DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId);
                                     ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                                     ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                                     ((DialogDetailBaseFragment)Fragment).UpdateSurveyAnsweredLocally();
                                     // Waits 3000 ms so the success toast stays visible before
                                     // leaving the dialogue.
                                     await Task.Delay(3000);
                                     ((DialogDetailBaseFragment)Fragment).BackPressed();

                                 }
                                 else
                                 {
                                     // On failure the button is already visible again and its
                                     // handlers stay attached, so the user can tap Submit to
                                     // retry.
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00d", Resources.GetString(Resource.String.PleaseTryAgain));
                                     return;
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
                // The message joins the no-internet title and the sending-issue text with a
                // newline.
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.ReconnectText)
                  , Resources.GetString(Resource.String.dialog_cancel), Resources.GetString(Resource.String.Alert_Title_NoInternet) + "\n" + Resources.GetString(Resource.String.Message_Issue_SendingSurveyResponse), HandleSendSurveyResponse);
            }
        }
        /// <summary>
        /// Callback from the retry dialog. true retries the send; false, the cancel choice, does
        /// nothing.
        /// </summary>
        public void HandleSendSurveyResponse(bool isClick)
        {
            try
            {
                if (isClick) SendSurveyResponse();
            }
            catch (Exception e) { Console.WriteLine("Exception stackTrace: " + e.StackTrace); }
        }
        /// <summary>
        /// An empty entry only shows a toast. A non-empty entry is compared with string.Equals,
        /// which is ordinal and case-sensitive, so "AB12" typed as "ab12" is rejected. A match
        /// reveals the content, hides the keyboard and updates the read and answered flags the same
        /// way the direct path does. The field is cleared after every non-empty attempt.
        /// </summary>
        private void AccessCodeSubmitButtonClick(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(AccessCodeEditText.Text))
            {
                if (AccessCodeEditText.Text.Equals(AccessCode))
                {
                    AccessCodeLayout.Visibility = ViewStates.Gone; QuestionLayout.Visibility = ViewStates.Visible;
                    Util.HideKeyBoard(AccessCodeEditText, Ctx);
                    if (!Dialogueitem.IsRead)
                    {
                        Dialogueitem.IsRead = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    }
                    if (!Dialogueitem.IsAnswered)
                    {
                        Dialogueitem.IsAnswered = true;
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId);
                        ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                    }
                    // Clearing the code makes setWCAGFocus target the time text instead of the
                    // access header.
                    AccessCode = string.Empty;
                    setWCAGFocus();
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.dialog_error_access_code), ToastLength.Long).Show();
                }
                AccessCodeEditText.Text = string.Empty;
            }
            else
            {
                Toast.MakeText(Context, Resources.GetString(Resource.String.dialog_empty_access_code), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Runs whenever the page becomes visible again. Each handler is detached before it is
        /// attached (-= then +=), so repeated resumes leave at most one subscription of each.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            // Only questionnaire pages use the counter and paging buttons; standalone items go to
            // analytics instead.
            if (Dialogueitem.ParentQuestionnaireId > 0)
            {
                CountLayout.Visibility = ViewStates.Visible;
                BottomLayout.Visibility = ViewStates.Visible;
                ButtonsLayout.Visibility = ViewStates.Visible;
                Fragment = (Fragment)ParentFragment as DialogDetailBaseFragment;

                if (Fragment != null)
                {
                    // The parent returns the page position and total count. For page 2 of 5, the
                    // counter reads "2" and "/5" and the last else branch wires Next. Page 1 of 5
                    // hides Previous; page 5 of 5 reaches the last-page handling.
                    var count = ((DialogDetailBaseFragment)Fragment).GetTextCount();
                    TxtPosition.Text = count.Item1.ToString();
                    TxtCount.Text = "/" + count.Item2.ToString();
                    var squareBrackets = GetString(Resource.String.squareBrackets);
                    // The spoken description puts the squareBrackets string between the position
                    // and the count.
                    CountLayout.ContentDescription = TxtPosition.Text + squareBrackets + TxtCount.Text;
                    // Last page of the questionnaire.
                    if (count.Item1 == count.Item2)
                    {
                        // A one-page questionnaire shows neither Previous nor Submit.
                        if (count.Item1 == 1 && count.Item2 == 1)
                        {
                            ViewResponseButton.Visibility = ViewStates.Invisible;
                            SubmitButtonLayout.Visibility = ViewStates.Invisible;
                        }
                        else if (Dialogueitem.IsAnswered)
                        {
                            SubmitButtonLayout.Visibility = ViewStates.Invisible;
                        }
                        else
                        {
                            // On an unanswered last page, the button becomes Submit and is wired
                            // to Finish_Click. The layout is hidden when there is nothing to
                            // submit.
                            if (!((DialogDetailBaseFragment)Fragment).SurveyManager.HasResponseItems)
                            {
                                SubmitButtonLayout.Visibility = ViewStates.Invisible;
                            }
                            SubmitButton.Text = Resources.GetString(Resource.String.Submit).ToUpper();
                            SubmitButton.Click -= Finish_Click;
                            SubmitButton.Click += Finish_Click;
                            if (count.Item2 == 1)
                            {
                                ViewResponseButton.Visibility = ViewStates.Invisible;
                                SubmitButtonLayout.Visibility = ViewStates.Invisible;
                            }
                        }
                        // Runs on every resume of the last page, whichever branch ran above. With
                        // no response items, it marks the survey answered, writes it to the
                        // database, posts the state and runs gamification without any submission.
                        if (!((DialogDetailBaseFragment)Fragment).SurveyManager.HasResponseItems)
                        {
                            Dialogueitem.IsAnswered = true;
                            SubmitButtonLayout.Visibility = ViewStates.Invisible;
                            DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId);
                            ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                            ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                        }
                    }
                    else if (count.Item1 == 1)
                    {
                        ViewResponseButton.Visibility = ViewStates.Invisible;
                        SubmitButton.Click -= Next_Click;
                        SubmitButton.Click += Next_Click;
                    }
                    else
                    {
                        SubmitButton.Click -= Next_Click;
                        SubmitButton.Click += Next_Click;
                    }
                }
                // Previous is wired on every questionnaire page, including the first, where it is
                // hidden.
                ViewResponseButton.Click -= Previous_Click;
                ViewResponseButton.Click += Previous_Click;
            }
            else
            {
                // Standalone items log a view on each resume. The one resume that follows a
                // linked-item tap is skipped, and the flag is reset for the next one.
                if (_addAnalyticsToDB)
                    AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId, _authToken, _appId, "Dialogue");
                else
                    _addAnalyticsToDB = true;
            }
            setWCAGFocus();
        }

        /// <summary>
        /// Sends a ViewFocused accessibility event to the time text when no access code is pending,
        /// and to the access-code header otherwise, so screen readers start at the visible section.
        /// </summary>
        private void setWCAGFocus()
        {
            if (string.IsNullOrEmpty(AccessCode))
            {
                TimeTextView.SendAccessibilityEvent(global::Android.Views.Accessibility.EventTypes.ViewFocused);
            }
            else
            {
                HeaderTextView.SendAccessibilityEvent(global::Android.Views.Accessibility.EventTypes.ViewFocused);
            }
        }


    }
}
