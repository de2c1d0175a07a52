/*
 * Shows the details of a single program item inside a pager or a single-item host activity.
 * OnCreateView picks a layout from the activity type and, on the new layout, finds the views and
 * calls SetUiData, whose BindViews reads the program from the local database on a background task.
 * A UI-thread continuation then runs the section setters, several of which start their own
 * background queries and post their results back through RunOnUiThread. ProgramListItem,
 * ProgramItemMeetingDetail and the question and category lists are shared by these setters, the
 * click handlers and OnActivityResult. OnResume reloads the program and starts a one-minute
 * unread-chat poll, which OnDestroyView stops along with the player event subscriptions.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Adapter;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Model.Programs;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Timers;
using Ixvovik.Android.Modules.Chat.Views;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ExtensionHelper = RenleDex.Standard.HelperClasses.ExtensionHelper;
using Utils = EventApp.Core.Utils;
using static AndroidX.CardView.Widget.CardView;
using AndroidX.Fragment.App;
using VirtualMeetingItemStatus = EventApp.Core.HelperClasses.VirtualMeetingItemStatus;
using VirtualMeetingStatusHelper = EventApp.Core.HelperClasses.VirtualMeetingStatusHelper;
using TimeZoneHelper = EventApp.Core.HelperClasses.TimeZoneHelper;
using VirtualMeetingType = RenleDex.Standard.HelperClasses.VirtualMeetingType;

namespace EventApp;

public class ProgramFragment : AndroidX.Fragment.App.Fragment
{

    /// <summary>
    /// Bundle keys written in OnSaveInstanceState and read back in OnCreateView; the two places
    /// must use the same keys or a recreated fragment comes back with no program id.
    /// </summary>
    private const string KEY_CONTENT = "ProgramFragment:Content";
    private const string KEY_ACTIVITY_TYPE = "ProgramFragment:ActivityType";
    /// <summary>
    /// Program id kept as text so it can go into the saved-state bundle. If neither the constructor
    /// nor saved state replaces "???", TryParse fails, mContentProgramId stays 0, and BindViews
    /// loads nothing.
    /// </summary>
    string mContent = "???";
    public static event Action<string> RefreshProgramCount;

    /// <summary>
    /// The loaded program. BindViews sets it on a background task and OnResume sets it again on the
    /// UI thread. The section setters and click handlers read its fields directly, so they rely on
    /// it having been loaded first.
    /// </summary>
    ProgramItems? ProgramListItem;
    /// <summary>
    /// Copied from ProgramListItem.VirtualMeetingDetails only in BindViews, not in OnResume. While
    /// it is null, poster loads fall back to the placeholder drawable, and the Vonage, Mux and
    /// MuxRTMPCast play clicks stop after fetching the server time.
    /// </summary>
    VirtualMeetingDetails? ProgramItemMeetingDetail;
    /// <summary>
    /// Categories shown in the linked-information list, in row order. OnListItemClick indexes this
    /// list by the clicked row position, so whenever it is replaced, the list adapter is rebuilt
    /// from the same list.
    /// </summary>
    List<CustomCategoryItem> intesectedCustomCategories = new List<CustomCategoryItem>();
    /// <summary>
    /// Host context captured in OnAttach. It is used for typefaces, Glide, dialogs and broadcasts,
    /// and its runtime type tells HandleChat and SetProgramCustomCategories which host activity
    /// they are in.
    /// </summary>
    public Android.Content.Context ctx;

    public override void OnAttach(Android.Content.Context context)
    {
        base.OnAttach(context);
        // Set before OnCreateView runs, which matters because InitViews needs it for FontFactory.
        ctx = context;
    }

    #region Global Variables
    LinkedProgramStringAdapter adapter;
    NewProgramQuestionListAdapter programQuestionListAdapter;
    AllEvents _currentEventInfo;
    Participant participantInfo;
    string privateEventCode = string.Empty;
    /// <summary>
    /// Participant group string. It is intersected with the program's groups in
    /// SetProgramGroupInfo, filters categories in SetProgramCustomCategories, and is passed to the
    /// chat and information activities.
    /// </summary>
    string _participantGroups;
    string _authToken = string.Empty;
    /// <summary>
    /// Empty selects the ProgramScreen layout, which gets no binding at all. Any other value
    /// selects NewProgramScreen and the full binding path.
    /// </summary>
    string GlobleActivityType = string.Empty;
    /// <summary>
    /// Answers for this program's questions. InitialiseProgramQuestions loads them, and
    /// OnActivityResult swaps in the updated answer after the question screen returns.
    /// </summary>
    List<ProgramQuestionResponse> programQuestionResponse = new List<ProgramQuestionResponse>();
    /// <summary>
    /// Questions shown in the question list, in the order of the program's id string.
    /// MlistAdapter_ItemClick maps an adapter position straight to an index in this list.
    /// </summary>
    List<ParticipantQuestions> listprogramquestions = new List<ParticipantQuestions>();
    //Views
    FrameLayout virtualMeetingfragment;
    /// <summary>
    /// Flow helper that lays out the tag views added in SetTags. It refers to its children by view
    /// id.
    /// </summary>
    AndroidX.ConstraintLayout.Helper.Widget.Flow _tagList;
    CardView _programGroupLayout;
    public ConstraintLayout _programParentView;
    public ConstraintLayout _programIconView;
    public ConstraintLayout _programVideoView;
    public ConstraintLayout _programTagView;
    public ConstraintLayout _programTimeView;
    public ConstraintLayout _programChatView;
    public ConstraintLayout _programCalanderView;
    public ConstraintLayout _chatUnreadLayout;
    public ConstraintLayout _programAddressView;
    public ConstraintLayout _programVirtualMeetingView;
    public ConstraintLayout _programQuestionView;
    public ConstraintLayout _programLinkedInfoView;
    public ConstraintLayout _programMediaView;
    public ConstraintLayout _programEvaluatationView;
    public ConstraintLayout _programEvaluatationButton;
    TextView _programTitle;
    TextView _programGroupInformation;
    TextView _programTime;
    TextView _programAddressTitle;
    TextView _programDescription;
    TextView _programVirtualMeetingText;
    TextView _programVirtualMeetingTitle;
    TextView _programQuestionTitle;
    TextView _ProgramInformationTitle;
    TextView _playIconText;
    TextView _nowPlayingText;
    TextView _evaluateSmile;
    TextView _evaluateIcon;
    TextView _evaluateBtnText;


    ImageView _programGroupIconImageView;
    ImageView _programTimeCalanderImageView;
    ImageView _chatIconImageView;
    ImageView _virtualMeetingIconImageView;
    ImageView _programCalanderIconImageView;
    ImageView _programLogoImageView;
    ImageView _programCalanderImage;
    ImageView _programVideoPlaceHolderImage;
    HelperClasses.NonScrollableListView _linkedInfoListView;
    AndroidX.RecyclerView.Widget.RecyclerView _programQuestionListView;
    GridViewNoScroll _mediaGridView;
    View _virtualMeetingSeparator;
    View _addressSeparator;
    View _descriptionSeparator;
    View _mediaSeparator;
    View _questionSeparator;
    View _linkedInformationSeparator;
    ImageButton _mapIconButton;
    bool swapMyProgram = false;
    //Times
    DateTime startDateTime;
    DateTime endDateTime;
    int _appId;
    int _eventId;
    /// <summary>
    /// Numeric form of mContent and the key for every program query in this class. A value of 0
    /// means no program, and BindViews and SetMenuVisibility both skip their work for it.
    /// </summary>
    int mContentProgramId;
    /// <summary>
    /// Unread-chat poll. HandleChat creates it the first time chat is enabled and fires it every
    /// 60000 ms (one minute). SessionChatClick and OnDestroyView stop and dispose it and set it
    /// back to null, so a later HandleChat call starts a fresh one.
    /// </summary>
    public System.Timers.Timer _timer;
    /// <summary>
    /// Request code passed to StartActivityForResult in MlistAdapter_ItemClick and checked in
    /// OnActivityResult.
    /// </summary>
    const int QUESTION_FRAGMENT_REQUEST_CODE = 1;

    #endregion

    #region Programs Fragment


    /// <summary>
    /// Parameterless constructor used when the framework recreates the fragment. In that case only
    /// the id and activity type come back from the bundle; OnCreateView reloads the app, event,
    /// token, participant and event data from storage because _appId is then 0.
    /// </summary>
    public ProgramFragment()
    {

    }
    /// <summary>
    /// content is the program id. None of these values are saved to the bundle except the id and
    /// the activity type, so after recreation the others are rebuilt in OnCreateView.
    /// </summary>
    public ProgramFragment(int content, string _globleActivityType, int _appId, string _authToken, AllEvents _currentEventInfo, int _eventId, Participant participantInfo, string _participantGroups)
    {
        mContent = content.ToString();
        // Parsing the text of an int always succeeds, so here mContentProgramId equals content;
        // the TryParse only matters for values restored from saved state.
        int.TryParse(mContent, out mContentProgramId);
        GlobleActivityType = _globleActivityType;
        this._appId = _appId;
        this._authToken = _authToken;
        this._currentEventInfo = _currentEventInfo;
        this._eventId = _eventId;
        this.participantInfo = participantInfo;
        this._participantGroups = _participantGroups;
    }


    /// <summary>
    /// The program id and the activity type are saved. The rest is rebuilt from storage in
    /// OnCreateView when _appId is not set.
    /// </summary>
    public override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);
        outState.PutString(KEY_CONTENT, mContent);
        outState.PutString(KEY_ACTIVITY_TYPE, GlobleActivityType);
    }

    public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // Stays null if inflation itself throws, and the catch below then returns null to the
        // framework.
        Android.Views.View rootView = null;
        try
        {
            // After recreation, the program id and activity type are taken from the saved state,
            // because the parameterised constructor is not run again.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(KEY_CONTENT))
            {
                mContent = savedInstanceState.GetString(KEY_CONTENT, string.Empty);
                int.TryParse(mContent, out mContentProgramId);
                GlobleActivityType = savedInstanceState.GetString(KEY_ACTIVITY_TYPE, string.Empty);
            }
            // The ProgramScreen path only inflates the layout. InitViews and SetUiData never run,
            // so none of the view fields are assigned in this case.
            if (string.IsNullOrEmpty(GlobleActivityType))
            {
                rootView = inflater.Inflate(Resource.Layout.ProgramScreen, container, false);
            }
            else
            {
                rootView = inflater.Inflate(Resource.Layout.NewProgramScreen, container, false);
                // _appId is 0 only when the parameterised constructor did not run, that is after
                // recreation. Each .Result blocks the UI thread until the read finishes. The order
                // matters: the event id, token and participant id are keyed by the app id, and the
                // group lookup needs participantInfo.Id.
                if(_appId<=0)
                {
                    _appId= EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                    _eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;
                    _authToken = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
                    int tempparid = EventApp.Core.HelperClasses.SecureStorageWrapper.GetParticipantId(_appId).Result;
                    participantInfo = EventApp.Core.HelperClasses.EventHelper.GetMyParticipantInfo(_appId, _authToken, tempparid);
                    // If GetMyParticipantInfo returns null, this line throws. The catch then
                    // returns the already inflated layout without InitViews or SetUiData having
                    // run.
                    _participantGroups = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, participantInfo.Id).Result;
                    _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId, "").Result;

                }
                // InitViews has to run before SetUiData because every step of SetUiData writes to
                // the view fields it assigns.
                InitViews(rootView);
                SetUiData();
            }

        }
        catch (Exception e)
        {
            // Failures are only logged. The returned view may be null or an inflated layout whose
            // content was never bound.
            Console.WriteLine("Exception stackTrace: " + e.StackTrace);
        }
        return rootView;
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
    }

    /// <summary>
    /// SetColors paints the fixed parts, and BindViews starts the asynchronous program load.
    /// BindDataStrings then sets the screen title, and ButtonsClick attaches the handlers. The
    /// handlers read ProgramListItem when tapped, not when attached.
    /// </summary>
    public void SetUiData()
    {
        SetColors();
        BindViews();
        BindDataStrings();

        // Handlers are attached with +=, once per view creation, so a second call on the same
        // views would make each tap run twice.
        ButtonsClick();
    }

    /// <summary>
    /// Looks up every view in the inflated NewProgramScreen layout and sets the fixed fonts and
    /// icon text. It needs ctx set, which OnAttach guarantees before OnCreateView.
    /// </summary>
    private void InitViews(View v)
    {
        _programParentView = v.FindViewById<ConstraintLayout>(Resource.Id.cl_programInformationTitle);
        _programIconView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearProgramIcon);
        _programVideoView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearProgramVideo);
        _programTagView = v.FindViewById<ConstraintLayout>(Resource.Id.relative_tags);
        _programTimeView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearProgramTime);
        _programChatView = v.FindViewById<ConstraintLayout>(Resource.Id.cl_chatButton);
        _programAddressView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearAddress);
        _programVirtualMeetingView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearVirtualMeeting);
        _programQuestionView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearProgramQuestions);
        _programLinkedInfoView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearProgramLinkedInfo);
        _programMediaView = v.FindViewById<ConstraintLayout>(Resource.Id.LinearProgramMedia);
        _programEvaluatationView = v.FindViewById<ConstraintLayout>(Resource.Id.cl_ProgramEvaluatation);
        _programEvaluatationButton = v.FindViewById<ConstraintLayout>(Resource.Id.cl_evaluationButton);
        _programCalanderView = v.FindViewById<ConstraintLayout>(Resource.Id.cl_calanderView);
        _chatUnreadLayout = v.FindViewById<ConstraintLayout>(Resource.Id.chatUnreadLayout);
        _programTitle = v.FindViewById<TextView>(Resource.Id.txt_programInformationTitle);
        _programGroupInformation = v.FindViewById<TextView>(Resource.Id.txt_programGorupInformation);
        _programTime = v.FindViewById<TextView>(Resource.Id.txt_programTime);
        _programAddressTitle = v.FindViewById<TextView>(Resource.Id.txt_programAddress);
        _programDescription = v.FindViewById<TextView>(Resource.Id.txt_programDescription);
        _programVirtualMeetingText = v.FindViewById<TextView>(Resource.Id.txt_programVirtualMeetingTxt);
        _programVirtualMeetingTitle = v.FindViewById<TextView>(Resource.Id.txt_programVirtualMeetingTitle);
        _programQuestionTitle = v.FindViewById<TextView>(Resource.Id.txt_programQuestionTitle);
        _ProgramInformationTitle = v.FindViewById<TextView>(Resource.Id.txt_programViewTitle);
        _playIconText = v.FindViewById<TextView>(Resource.Id.txt_playIcon);
        _nowPlayingText = v.FindViewById<TextView>(Resource.Id.txt_nowPlayingText);
        _evaluateSmile = v.FindViewById<TextView>(Resource.Id.txt_evaluateSmile);
        _evaluateIcon = v.FindViewById<TextView>(Resource.Id.txt_evaluateIcon);
        _evaluateBtnText = v.FindViewById<TextView>(Resource.Id.txt_evaluateBtnText);
        _programGroupIconImageView = v.FindViewById<ImageView>(Resource.Id.iv_programGroupIcon);
        _programTimeCalanderImageView = v.FindViewById<ImageView>(Resource.Id.iv_programTimeCalander);
        _chatIconImageView = v.FindViewById<ImageView>(Resource.Id.chatIconImg);
        _virtualMeetingIconImageView = v.FindViewById<ImageView>(Resource.Id.virtualMeetingIconImg);
        _programCalanderIconImageView = v.FindViewById<ImageView>(Resource.Id.CalanderIconImg);
        _programLogoImageView = v.FindViewById<ImageView>(Resource.Id.iv_programTitleLogo);
        _programVideoPlaceHolderImage = v.FindViewById<ImageView>(Resource.Id.iv_programVideoPlaceHolder);
        _programCalanderImage = v.FindViewById<ImageView>(Resource.Id.img_calander);
        _mapIconButton = v.FindViewById<ImageButton>(Resource.Id.imageButton_programAddress);
        _tagList = v.FindViewById<AndroidX.ConstraintLayout.Helper.Widget.Flow>(Resource.Id.tagList);
        _programGroupLayout = v.FindViewById<CardView>(Resource.Id.cv_programGroup);
        _mediaGridView = v.FindViewById<GridViewNoScroll>(Resource.Id.gridViewProgramMedia);
        _linkedInfoListView = v.FindViewById<HelperClasses.NonScrollableListView>(Resource.Id.listView_linkedInfo);
        _programQuestionListView = v.FindViewById <AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.lv_programquestionlist);
        _addressSeparator = v.FindViewById<View>(Resource.Id.address_separator);
        _descriptionSeparator = v.FindViewById<View>(Resource.Id.description_separator);
        _virtualMeetingSeparator = v.FindViewById<View>(Resource.Id.virtualMeeting_separator);
        _questionSeparator = v.FindViewById<View>(Resource.Id.question_separator);
        _linkedInformationSeparator = v.FindViewById<View>(Resource.Id.linkedInformation_separator);
        _mediaSeparator = v.FindViewById<View>(Resource.Id.media_separator);

        _programVirtualMeetingText.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
        // The three icon views use the FontAwesome typeface, so the escaped code points assigned
        // below render as glyphs from that font rather than as text.
        _playIconText.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
        _nowPlayingText.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
        _evaluateIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
        _evaluateSmile.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
        _programVirtualMeetingTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
        // Private-use code points; what they look like depends only on the icon font set above.
        _playIconText.Text = "\uF144";
        _evaluateIcon.Text = "\uF058";
        _evaluateSmile.Text = "\uF118";

    }

    /// <summary>
    /// Sets the header text and copies it into ContentDescription so that accessibility services
    /// read the same words that are shown.
    /// </summary>
    private void BindDataStrings()
    {

        // When GetBaseMenuName returns null or empty for ProgramStaticText, the
        // program_detail_title resource is used; otherwise the Programs resource is used. Either
        // one is upper-cased.
        _ProgramInformationTitle.Text = string.IsNullOrEmpty(EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ProgramStaticText)) ?
                                                   Resources.GetString(Resource.String.program_detail_title).ToUpper() : Resources.GetString(Resource.String.Programs).ToUpper();
        _ProgramInformationTitle.ContentDescription = _ProgramInformationTitle.Text;

    }

    /// <summary>
    /// Hides every optional section first. Each one is shown again only by the setter that finds
    /// data for it, so a program without data for a section leaves it hidden.
    /// </summary>
    private void BindViews()
    {
        // One chained assignment sets all seven views to Gone.
        _programTitle.Visibility
        = _programEvaluatationView.Visibility
        = _programAddressView.Visibility
        = _mapIconButton.Visibility
        = _evaluateIcon.Visibility
        = _programChatView.Visibility
        = _chatUnreadLayout.Visibility
        = Android.Views.ViewStates.Gone;
        try
        {
            // An id of 0, from a failed parse or a missing id, skips the load, and the hidden
            // sections stay hidden.
            if (mContentProgramId > 0)
            {
                // The database read runs on the thread pool. The continuation is scheduled with
                // the synchronisation context captured here on the UI thread, so all view changes
                // below happen on the UI thread.
                System.Threading.Tasks.Task.Run(async () => {
                    // The async lambda contains no await, so the read runs synchronously inside
                    // the task. If it throws, the continuation still runs and finds
                    // ProgramListItem unchanged.
                    ProgramListItem = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(mContentProgramId, this._eventId);
                }).ContinueWith((t) =>
                {
                    // When no record is found, the continuation does nothing else, and the
                    // sections hidden above stay hidden.
                    if (ProgramListItem != null)
                    {
                        ProgramItemMeetingDetail = ProgramListItem.VirtualMeetingDetails;
                        _programParentView.Visibility = Android.Views.ViewStates.Visible;
                        // swapMyProgram is updated only when the My Program feature is enabled;
                        // otherwise it keeps its previous value, false by default.
                        if (Utils.EnableMyProgram)
                        {
                            if (ProgramListItem.MyProgram)
                            {
                                swapMyProgram = true;
                            }
                            else
                            {
                                swapMyProgram = false;
                            }
                        }
                        // Both header badges are hidden first, and then at most one is shown: the
                        // round program logo when IconUrl is valid, otherwise the calendar badge
                        // when event info is present.
                        _programLogoImageView.Visibility
                        = _programCalanderView.Visibility
                        = Android.Views.ViewStates.Gone;
                        if (ExtensionHelper.IsValidString(ProgramListItem.IconUrl))
                        {

                            _programLogoImageView.Visibility = Android.Views.ViewStates.Visible;
                            // Glide crops the icon to a circle and shows bg_no_image_available
                            // while the image loads.
                            Glide.With(this.ctx).Load(ProgramListItem.IconUrl).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.bg_no_image_available).Into(_programLogoImageView);

                        }
                        else
                        {
                            try
                            {
                                if (_currentEventInfo != null)
                                {
                              
                                        // The badge is made visible before the colours are parsed.
                                        // A malformed theme colour throws into the inner catch and
                                        // leaves the badge visible with its layout tint.
                                        _programCalanderView.Visibility = Android.Views.ViewStates.Visible;
                                        Color bgcolor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor);
                                        Color txtcolor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor);

                                        // On a light primary background, the badge is tinted with
                                        // the primary font colour; on a dark one, with the primary
                                        // background colour itself. The calendar image is drawn
                                        // white in both cases.
                                        if (!Util.IsColorDark(bgcolor))
                                        {
                                            _programCalanderView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(txtcolor);
                                            _programCalanderImage.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn));
                                        }
                                        else
                                        {
                                            _programCalanderView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(bgcolor);
                                            _programCalanderImage.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn));
                                        }
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                            }
                       
                        }
                        // An invalid title leaves the title view at the Gone state set at the
                        // start of BindViews.
                        if (ExtensionHelper.IsValidString(ProgramListItem.Title))
                        {
                            _programTitle.Text = ProgramListItem.Title;
                            _programTitle.Visibility = Android.Views.ViewStates.Visible;
                        }

                        // The evaluation card appears only when the program has evaluation ids.
                        // Its button passes those same ids to EvaluationActivity.
                        if (ExtensionHelper.IsValidString(ProgramListItem.EvaluationCommaSeaparatedIds))
                        {
                            _programEvaluatationView.Visibility = Android.Views.ViewStates.Visible;
                        }
                        #region Program GroupInfo
                        // SetProgramGroupInfo, SetAddressVisibility and SetMapVisibility finish
                        // right away. InitialiseProgramQuestions, SetTags, SetProgramMedia and
                        // SetProgramCustomCategories post their sections back later, so those
                        // sections can appear in any order.
                        SetProgramGroupInfo();
                        #endregion //participant group info
                        SetAddressVisibility();
                        SetMapVisibility();
                        InitialiseProgramQuestions();
                        SetTags();
                        SetProgramMedia();
                        SetProgramCustomCategories(); //custom categories
                        HandelTimeZone();
                        // Subscribes to the static player events. Each run of this continuation
                        // adds one more subscription per event, and OnDestroyView removes one of
                        // each.
                        HandelVideoPlayingStatus();
                        SetVisibilityForVirtualMeeting();
                        // Chat Logic 
                        if (_currentEventInfo.EnableMessaging && ProgramListItem.IsSessionChatEnabled)
                        {
                            _programChatView.Visibility = Android.Views.ViewStates.Visible;
                            SetChatColors();
                        }
                    }

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
        }
    }
    /// <summary>
    /// Hides the unread badge and, when chat is enabled for both the event and the program, asks
    /// for unread state. A single-item host queries by channel kind and program id directly; a
    /// slide host is asked only when its current program is this fragment's program. Called from
    /// OnResume and, through the timer, once a minute.
    /// </summary>
    public async System.Threading.Tasks.Task HandleChat()
    {
        _chatUnreadLayout.Visibility = Android.Views.ViewStates.Gone;
        if (_currentEventInfo.EnableMessaging && ProgramListItem.IsSessionChatEnabled)
        {
            bool hasUnread = false;
            // The host type decides where the unread state comes from; any other host falls into
            // the slide branch, where the cast yields null.
            if (this.ctx is ProgramDetailsSingleActivity)
            {
                hasUnread = await EventApp.Core.HelperClasses.EventHelper.unreadCountAsync("public_without_membership", mContentProgramId);
            }
            else
            {
                var activity = ctx as ProgramDetailsSlideActivity;
                // In a slide host, fragments for other pages skip the query, so their badge stays
                // hidden.
                if (activity != null && mContentProgramId == activity._programId)
                {
                    hasUnread = await activity.HandleChatAsync();
                }
            }
            if (hasUnread)
            {
                _chatUnreadLayout.Visibility = Android.Views.ViewStates.Visible;
            }
            // The null check keeps one timer per fragment. Calls from Timer_Elapsed find the timer
            // already set and only refresh the badge.
            if (_timer == null)
            {
                _timer = new System.Timers.Timer();
                _timer.Interval = 60000;
                _timer.Elapsed += Timer_Elapsed;
                _timer.Start();
            }

        }

    }
    /// <summary>
    /// System.Timers raises Elapsed on a thread-pool thread, so the call is moved to the UI thread
    /// before HandleChat touches views. When the fragment is detached, Activity is null and the
    /// tick is dropped.
    /// </summary>
    void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        (Activity as Activity)?.RunOnUiThread(() =>
        {
            HandleChat();
        });
    }
    /// <summary>
    /// Opens session chat for this program. A network connection is required, and then a
    /// participant whose first and last names are both non-empty; otherwise the profile setup
    /// dialog is shown. The poll timer is stopped because the user is leaving for the chat screen,
    /// and the stored unread flag for this event and program is set to false before the chat opens.
    /// </summary>
    void SessionChatClick(object sender, EventArgs e)
    {
        if (Networking.IsNetworkAvailable(Context))
        {
            if (participantInfo != null && participantInfo.FirstName != null && participantInfo.LastName != null && ExtensionHelper.IsValidString(participantInfo.FirstName) && ExtensionHelper.IsValidString(participantInfo.LastName))
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Dispose();
                    _timer = null;
                }
                // Blocking read on the UI thread; the record is serialised into the intent below.
                var applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
                EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_eventId, mContentProgramId, "UnreadProgramMessage"), "false");
                Intent intent = new Intent(Activity, typeof(ChatWebActivity));
                // The objects are serialised into the intent on a background task. The activity is
                // started back on the UI thread, and only if the fragment still has an activity.
                Task.Run(() =>
                {
                    Util.PutObject(intent, "applicationInfo", applicationInfo);
                    Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                    Util.PutObject(intent, "_myParticipantInfo", participantInfo);
                    intent.PutExtra("_appId", _appId);
                    intent.PutExtra("_eventId", _eventId);
                    intent.PutExtra("_authToken", _authToken);
                    intent.PutExtra("participantId", participantInfo.Id);
                    intent.PutExtra("participantGroups", _participantGroups);
                    intent.PutExtra("COME_FROM", (sbyte)EventApp.Core.ActionItems.Program);
                    // The chat channel is the program id in text form.
                    intent.PutExtra("ChannelId", ProgramListItem.Id.ToString());
                    this.Activity?.RunOnUiThread(() =>
                    {
                        StartActivity(intent);
                        Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    });

                });
            }
            else
            {
                // HandleSetupProfileClick receives a flag from the dialog and opens the profile
                // screen only when that flag is true.
                DialogHelper.RetryOrCancel(Activity, Resources.GetString(Resource.String.SetupProfile), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.joinAppToStartMessage), HandleSetupProfileClick, false);

            }
        }
        else
        {
            Toast.MakeText(Context, Resources.GetString(Resource.String.Error_notification_no_internet_connection), ToastLength.Short).Show();
        }
    }

    /// <summary>
    /// Draws the chat button as a pill: a rectangle with a 100-unit corner radius and a coloured
    /// border. The border and icon colour follow the same light/dark rule as the calendar badge.
    /// Parse failures are logged and leave the button unstyled.
    /// </summary>
    private void SetChatColors()
    {
        try
        {
            int borderWidth = 3;
            DeviceIdiom deviceIdiom = DeviceInfo.Idiom;
            // Only an idiom that prints as "Tablet" keeps the 3-pixel border; phones and every
            // other idiom get 6 pixels.
            if (deviceIdiom.ToString() != "Tablet")
            {
                borderWidth = 6;
            }
            Color bgcolor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor);
            Color txtcolor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor);
            var drawable = new Android.Graphics.Drawables.GradientDrawable();
            drawable.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
            drawable.SetCornerRadius(100f);

            if (!Util.IsColorDark(bgcolor))
            {
                drawable.SetStroke(borderWidth, txtcolor);
                _chatIconImageView.SetColorFilter(new PorterDuffColorFilter(txtcolor, PorterDuff.Mode.SrcIn));
            }
            else
            {
                drawable.SetStroke(borderWidth, bgcolor);
                _chatIconImageView.SetColorFilter(new PorterDuffColorFilter(bgcolor, PorterDuff.Mode.SrcIn));
            }
            _programChatView.Background = drawable;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Shows the groups shared by the program and the participant. Nothing is shown when the
    /// program disables group display or the intersection reports no success. For shared groups A
    /// and B the label gains the text " 'A', 'B'".
    /// </summary>
    private void SetProgramGroupInfo()
    {

        if (!ProgramListItem.DisplayGroupInfoInApp)
        {
            _programGroupLayout.Visibility = Android.Views.ViewStates.Gone;
            return;
        }
        string pISgroups = ProgramListItem.ParticipantstringGroups;
        string myCGs = _participantGroups;

        // The intersection is computed by FilterGroupHelper from the program's group string and
        // the participant's group string; its Success flag alone decides whether the card is
        // shown.
        RenleDex.Standard.HelperClasses.IntersectedGroupResult intersectedGroups = RenleDex.Standard.HelperClasses.FilterGroupHelper.GetIntersectedGroups(pISgroups, myCGs);
        if (!intersectedGroups.Success)
        {
            _programGroupLayout.Visibility = Android.Views.ViewStates.Gone;
            return;
        }

        string[] g = intersectedGroups.Groups;
        for (int i = 0; i < g.Length; i++)
        {
            // Each group name is wrapped in single quotes in place, inside the array returned by
            // the helper.
            g[i] = "'" + g[i] + "'";
        }
        string resultUserGroup = String.Join(", ", g);

        // Appends to whatever the label already holds, so the layout's own text acts as the
        // prefix, and each call appends again.
        _programGroupInformation.Text += " " + resultUserGroup;
        _programGroupLayout.ContentDescription = _programGroupInformation.Text;
        _programGroupLayout.Visibility = ViewStates.Visible;
    }



    /// <summary>
    /// Paints the evaluation button as a rounded drawable (radius 72) in the call-to-action colours
    /// and sets the parent background from the theme. A dark primary background is used as is; a
    /// light one is replaced by the primary font colour. Any parse failure, or missing event info,
    /// is logged and skips the remaining steps.
    /// </summary>
    private void SetColors()
    {
        try
        {

            _playIconText.SetTextColor(Color.White);
            Android.Util.DisplayMetrics displayMetrics = ctx.Resources.DisplayMetrics;

            var drawable = new Android.Graphics.Drawables.GradientDrawable();
            drawable.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
            drawable.SetCornerRadius(72f);

            _evaluateSmile.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor));
            _evaluateBtnText.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor));
            drawable.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTABackgroundColor));
            // Both branches centre the button text; only the parent background colour differs
            // between them.
            if (Util.IsColorDark(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
            {
                _programParentView.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                _evaluateBtnText.Gravity = GravityFlags.Center;
            }
            else
            {
                _programParentView.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                _evaluateBtnText.Gravity = GravityFlags.Center;
            }
            _programEvaluatationButton.SetBackgroundDrawable(drawable);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
        }

    }

    /// <summary>
    /// Wires the four click targets. The evaluation and map lambdas read ProgramListItem when
    /// tapped, so they send the values loaded at that moment.
    /// </summary>
    private void ButtonsClick()
    {
        _programVirtualMeetingView.Click += LinearvirtualmeetingLink_Click;
        _playIconText.Click += TxtPlayIcon_Click;
        _programChatView.Click += SessionChatClick;

        _programEvaluatationButton.Click += (sender, e) => {

            Intent eva_Intent = new Intent(Activity, typeof(EvaluationActivity));
            Bundle bundle = new Bundle();
            bundle.PutString("EQIDs", ProgramListItem.EvaluationCommaSeaparatedIds);
            bundle.PutInt("programItemId", ProgramListItem.Id);
            eva_Intent.PutExtras(bundle);
            StartActivity(eva_Intent);
            Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);

        };

        // The map screen receives the program's coordinates, address and title through a bundle.
        _mapIconButton.Click += (sender, e) => {

            Intent eva_Intent = new Intent(Activity, typeof(MapActivity));
            Bundle bundle = new Bundle();
            bundle.PutDouble("Longitude", ProgramListItem.Longitude);
            bundle.PutDouble("Latitude", ProgramListItem.Latitude);
            bundle.PutString("Address", ProgramListItem.Address);
            bundle.PutString("Title", ProgramListItem.Title);
            eva_Intent.PutExtras(bundle);
            StartActivity(eva_Intent);
            Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
        };
    }

    /// <summary>
    /// Callback for the profile setup dialog: true opens ProfileListActivity with needbackpress
    /// set; false does nothing.
    /// </summary>
    public void HandleSetupProfileClick(bool isClick)
    {
        try
        {
            if (isClick)
            {

                Intent intent = new Intent(Activity, typeof(ProfileListActivity));
                intent.PutExtra("needbackpress", true);
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
        }

    }

    /// <summary>
    /// Fills the time label and the description. Times are converted from the event's IANA zone to
    /// device-local time when ShowProgramsInLocalTimeZone is set and formatted as a start line and
    /// an end line. The description separator and text start hidden and are shown only for a valid
    /// description. Nothing past the first line runs when event info is null.
    /// </summary>
    private void HandelTimeZone()
    {
        _descriptionSeparator.Visibility = _programDescription.Visibility = ViewStates.Gone;
        try
        {
            if (_currentEventInfo != null)
            {


                startDateTime = ProgramListItem.StartDate;
                endDateTime = ProgramListItem.EndDate;

                if (Utils.ShowProgramsInLocalTimeZone)
                {
                    startDateTime = TimeZoneHelper.GetLocalDateTime(startDateTime, _currentEventInfo.IanaTimeZone);
                    endDateTime = TimeZoneHelper.GetLocalDateTime(endDateTime, _currentEventInfo.IanaTimeZone);
                }


                var programListItemStartTime = DateTimeStandardFormatsHelper.Instance.GetProgramDetailStartDateTime(startDateTime);
                // The end-time formatter also gets the start and the HideEndTimeDuration flag, so
                // it can build the end line relative to the start.
                var programListItemEndTime = DateTimeStandardFormatsHelper.Instance.GetProgramDetailEndDateTime(startDateTime, endDateTime, ProgramListItem.HideEndTimeDuration);
                _programTime.Text = programListItemStartTime + " \n" + programListItemEndTime;

                String description = string.Empty;
                if (ExtensionHelper.IsValidString(ProgramListItem.Description))
                {
                    // CRLF becomes <br> first, and only then are the remaining bare LFs dropped.
                    // Example: "A\r\nB\nC" becomes "A<br>BC". In the reverse order, the CR of each
                    // CRLF would stay behind and produce no break.
                    description = ProgramListItem.Description.Replace("\r\n", "<br>");
                    description = description.Replace("\n", "");
                    Util.SetTextViewHTML(_programDescription, this.Activity, Utils.MarkPhoneAndEmails(description));
                    // LinkMovementMethod makes the links created by MarkPhoneAndEmails and the
                    // HTML tappable.
                    _programDescription.MovementMethod = LinkMovementMethod.Instance;
                    _descriptionSeparator.Visibility = _programDescription.Visibility = ViewStates.Visible;
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Builds one address line from whichever of Location, Address and City are valid, joined by ",
    /// ". For example, "Hall 2" and "Main St 5" with no city give "Hall 2, Main St 5". The
    /// separator, text and container all share one visibility.
    /// </summary>
    private void SetAddressVisibility()
    {
        string address = string.Empty;
        List<String> values = new List<String>();
        if (ExtensionHelper.IsValidString(ProgramListItem.Location))
            values.Add(ProgramListItem.Location);

        if (ExtensionHelper.IsValidString(ProgramListItem.Address))
            values.Add(ProgramListItem.Address);

        if (ExtensionHelper.IsValidString(ProgramListItem.City))
            values.Add(ProgramListItem.City);

        address = string.Join(", ", values);
        if (!String.IsNullOrEmpty(address))
        {
            _programAddressTitle.Text = address;
        }
        _addressSeparator.Visibility = _programAddressTitle.Visibility = _programAddressView.Visibility  = ExtensionHelper.IsValidString(address) ? ViewStates.Visible : ViewStates.Gone;

    }

    /// <summary>
    /// Shows the map button only when both coordinates print as something other than "0" and the
    /// city or the address is valid. A coordinate of exactly 0 prints as "0" and keeps the button
    /// hidden. It never hides the button; BindViews has already done that.
    /// </summary>
    private void SetMapVisibility()
    {
        if (ProgramListItem.Latitude.ToString() != "0")
        {
            if (ProgramListItem.Longitude.ToString() != "0")
            {

                if (ExtensionHelper.IsValidString(ProgramListItem.City) || ExtensionHelper.IsValidString(ProgramListItem.Address))
                {
                    _mapIconButton.Visibility = ViewStates.Visible;

                }

            }

        }

    }



    /// <summary>
    /// Finds the local categories linked to this program that the participant's groups may see,
    /// matched by id and sorted by name. On the UI thread, if any links exist, it fills the list at
    /// once. When matches are missing and no category fetch is running in a slide host, it fetches
    /// the categories from the server and rebuilds the list from the refreshed database.
    /// </summary>
    private void SetProgramCustomCategories()
    {
        _linkedInformationSeparator.Visibility =_programLinkedInfoView.Visibility= ViewStates.Gone;
        System.Threading.Tasks.Task.Run(() =>
            {
                // .Result blocks only this background task, not the UI thread.
                var LinkedProgramsItems = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramCustomCategories(this.mContentProgramId).Result.OrderBy(x => x.Title).ToList();
                List<CustomCategoryItem> Informations = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);
                List<int> InformationIds = LinkedProgramsItems.Select(x => x.CustomCategoryId).ToList();
                intesectedCustomCategories = Informations.Where(x => InformationIds.Contains(x.Id)).OrderBy(x => x.Name).ToList();      

                this.Activity?.RunOnUiThread(() =>
                {
                    if (LinkedProgramsItems.Count > 0)
                    {
                        List<LinkedProgramBaseClass> installList = new List<LinkedProgramBaseClass>();
                        for (int i = 0; i < LinkedProgramsItems.Count; i++)
                        {
                            installList.Add(new LinkedProgramBaseClass() { Id = LinkedProgramsItems[i].CustomCategoryId, LinkedProgramTitle = LinkedProgramsItems[i].Title });
                        }
                        bool hasCategoryAPIResponded;
                        // Outside a slide host there is no shared progress flag, so a fetch is
                        // always allowed.
                        var activity = ctx as ProgramDetailsSlideActivity;
                        if (activity != null)
                        {
                            hasCategoryAPIResponded = !activity.CustomCategoryAPIProgress;
                        }
                        else
                        {
                            hasCategoryAPIResponded = true;
                        }
                        
                        if (hasCategoryAPIResponded)
                        {
                            // A fetch is needed when nothing matched or fewer categories matched
                            // than were linked. For example, with 3 linked ids and 2 visible
                            // matches, the counts differ and the categories are fetched again.
                            if (intesectedCustomCategories == null || intesectedCustomCategories.Count == 0 || intesectedCustomCategories.Count != InformationIds.Count)
                            {
                                if (Networking.IsNetworkAvailable(this.Context))
                                {
                                    Task.Run(async () =>
                                    {
                                        var activity = ctx as ProgramDetailsSlideActivity;
                                        if (activity != null)
                                        {
                                            // Marks the shared flag before fetching; other
                                            // fragments in the same slide host then read it and
                                            // skip starting their own fetch.
                                            activity.CustomCategoryAPIProgress = true;
                                        }
                                        await CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, _eventId.ToString());
                                    }).ContinueWith(t =>
                                    {
                                        this.Activity?.RunOnUiThread(() =>
                                        {
                                            // A fetch that threw leaves the list as first built
                                            // and shows the try-later toast.
                                            if (t.IsCompletedSuccessfully)
                                            {
                                                Informations = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);
                                                intesectedCustomCategories = Informations.Where(x => InformationIds.Contains(x.Id)).OrderBy(x => x.Name).ToList();
                                                _linkedInfoListView.Adapter = new MediaListAdapter(this.Context, intesectedCustomCategories.Select(x => x.Name).ToList(), intesectedCustomCategories.Select(x => x.IconUrl).ToList(), intesectedCustomCategories.Select(x => x.IsFullImage).ToList(), _eventId, _currentEventInfo, false);
                                                _linkedInformationSeparator.Visibility = _programLinkedInfoView.Visibility = intesectedCustomCategories?.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                                            }
                                            else
                                            {
                                                Toast.MakeText(this.Context, Resources.GetString(Resource.String.tryLater_message), ToastLength.Short).Show();
                                            }
                                        });
                                    });
                                }
                                else
                                {
                                    Toast.MakeText(this.Context, Resources.GetString(Resource.String.Error_notification_no_internet_connection), ToastLength.Short).Show();
                                }
                            }
                        }
                        // Fills the list right away from the pre-fetch data. A fetch that
                        // completes later replaces this adapter.
                        _linkedInfoListView.Adapter = new MediaListAdapter(this.Context, intesectedCustomCategories.Select(x => x.Name).ToList(), intesectedCustomCategories.Select(x => x.IconUrl).ToList(), intesectedCustomCategories.Select(x => x.IsFullImage).ToList(), _eventId, _currentEventInfo, false);
                        // Attached on every run of this block, so repeated runs on the same view
                        // add one more handler each time.
                        _linkedInfoListView.ItemClick += OnListItemClick;
                        _linkedInformationSeparator.Visibility = _programLinkedInfoView.Visibility = intesectedCustomCategories?.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    }
                });
            });
        

    }


    /// <summary>
    /// Opens the information screen for the tapped category. A category linked but not yet stored
    /// locally is fetched first; if it is still missing, or there is no network, a toast ends the
    /// click. Any exception is swallowed, so a failed tap simply does nothing.
    /// </summary>
    protected async void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
        try
        {
            var baseClassObj = intesectedCustomCategories[e.Position];
            CustomCategoryItem getCategoryFromDB = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetItemFromCustomCategoryList(baseClassObj.Id);
            // A category may be linked but not yet stored locally. In that case the categories are
            // fetched from the server and read again; a category still missing ends the click with
            // a toast, and so does a missing network connection.
            if (getCategoryFromDB == null)
            {
                if (Networking.IsNetworkAvailable(this.Context))
                {
                    await CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, _eventId.ToString());
                    getCategoryFromDB = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetItemFromCustomCategoryList(baseClassObj.Id);
                    if (getCategoryFromDB == null)
                    {
                        Toast.MakeText(this.Context, Resources.GetString(Resource.String.tryLater_message), ToastLength.Short).Show();
                        return;
                    }
                }
                else
                {
                    Toast.MakeText(this.Context, Resources.GetString(Resource.String.Error_notification_no_internet_connection), ToastLength.Short).Show();
                    return;
                }

            }

            Intent intentDetail = new Intent(this.Activity, typeof(InformationDetailsSingleActivity));
            Util.PutObject(intentDetail, "_myParticipantInfo", participantInfo);
            intentDetail.PutExtra("_appId", _appId);
            intentDetail.PutExtra("_eventId", _eventId);
            intentDetail.PutExtra("_authToken", _authToken);
            intentDetail.PutExtra("participantId", participantInfo.Id);
            intentDetail.PutExtra("participantGroups", _participantGroups);
            Util.PutObject(intentDetail, "_currentEventInfo", _currentEventInfo);
            // External-URL categories pass their name, URL and database id; every other type
            // passes only the id of the tapped list item.
            if (getCategoryFromDB.ContentType == "ExternalUrl")
            {
                intentDetail.PutExtra("InfoTitle", getCategoryFromDB.Name);
                intentDetail.PutExtra("ExternalUrl", getCategoryFromDB.ContentUrl);
                intentDetail.PutExtra("subId", getCategoryFromDB.Id);
            }
            else
            {
                intentDetail.PutExtra("subId", baseClassObj.Id);
            }
            StartActivity(intentDetail);
            Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
        }
        catch (Exception)
        {

        }

    }

    private void SetProgramMedia()
    {
        _mediaSeparator.Visibility = _programMediaView.Visibility = ViewStates.Gone;
        System.Threading.Tasks.Task.Run(async () =>
        {
            List<ProgramMedia> listItemsImages = await ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramMedia(mContentProgramId);
            this.Activity?.RunOnUiThread(() =>
            {
                // With no media, the section stays at the Gone state set above.
                if (listItemsImages.Any())
                {
                    List<string> thumbBaseUrlPaths = new List<string>(listItemsImages.Count);
                    string[] originalUrl = new string[listItemsImages.Count];
                    bool[] IsImage = new bool[listItemsImages.Count];
                    bool[] IsVideo = new bool[listItemsImages.Count];
                    List<string> titles = new List<string>();
                    for (int i = 0; i < listItemsImages.Count; ++i)
                    {
                        thumbBaseUrlPaths.Add(listItemsImages[i].ThumbUrl);
                        originalUrl[i] = listItemsImages[i].Url;
                        IsImage[i] = listItemsImages[i].IsImage;
                        IsVideo[i] = listItemsImages[i].IsVideo;
                        titles.Add(listItemsImages[i].Title);
                    }
                    _mediaGridView.Adapter = new MediaFilesGridAdapter(this.Context, titles, thumbBaseUrlPaths);
                    // The handler is attached each time this block runs, and it keeps references
                    // to the lists and arrays built in that run.
                    _mediaGridView.ItemClick += (sender, args) =>
                    {
                        if (IsImage[args.Position])
                        {
                            Intent intent = new Intent(ctx, typeof(MediaFullViewActivity));
                            intent.PutExtra("imageurl", listItemsImages[args.Position].Url);
                            intent.PutExtra("imageTitle", listItemsImages[args.Position].Title);
                            StartActivity(intent);
                        }
                        else if (IsVideo[args.Position])
                        {
                            // A video is refused while the picture-in-picture flag is set, and the
                            // return also skips the transition below.
                            if(Utils.isinpicturemode)
                            {
                                Android.Widget.Toast.MakeText(ctx, "Close video in picture in picture mode in order to play this media", Android.Widget.ToastLength.Long).Show();
                                return;
                            }
                            Intent intent = new Intent(Intent.ActionView);
                            Android.Net.Uri data = Android.Net.Uri.Parse(originalUrl[args.Position]);
                            intent.SetDataAndType(data, "video/*");
                            StartActivity(intent);
                        }
                        // The fade transition runs after either launch, and also when an item is
                        // neither an image nor a video and nothing was started.
                        Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    };
                    _mediaSeparator.Visibility = _programMediaView.Visibility = ViewStates.Visible;
                }
            });
        });
    }

    /// <summary>
    /// Collects the names of the event tags whose ids are linked to this program and adds one
    /// white, bordered 12-size text view per name. Errors while reading give an empty array, which
    /// leaves the tag section hidden.
    /// </summary>
    private void SetTags()
    {
        _programTagView.Visibility = ViewStates.Gone;
        System.Threading.Tasks.Task.Run(async () =>
        {
            try
            {
                List<int> programAssociatedTagIdList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramTagIds(mContentProgramId, _eventId);
                var eventAssociatedTag = (await ProgramSQLClient.GetInstance(Util.DBManagerParams).GetTagsForEvent(_eventId)).Where(x => programAssociatedTagIdList.Contains(x.Id)).Select(x => x.TagName).ToArray();
                return eventAssociatedTag;
            }
            catch (Exception e)
            {
                return new string[0];
            }
        }).ContinueWith(task =>
        {
            this.Activity?.RunOnUiThread(() =>
            {
                if (task.Exception != null)
                    return;
                var s = task.Result;
                if (s.Length > 0)
                {
                    // One wrap-content LayoutParams instance is shared by every tag view.
                    var param = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                    Android.Graphics.Color tagColor = Util.GetColorEx(ctx, Resource.Color.White);
                    for (int i = 0; i < s.Length; ++i)
                    {
                        var txtView = new TextView(this.Context)
                        {
                            Text = s[i],
                            TextSize = 12
                        };
                        txtView.SetBackgroundResource(Resource.Drawable.white_tag_rounded_border);
                        txtView.LayoutParameters = param;
                        txtView.SetTextColor(tagColor);
                        // Flow refers to its children by id, so each tag needs a generated id
                        // before it is added to the parent and referenced by the Flow.
                        txtView.Id = View.GenerateViewId();
                        _programTagView.AddView(txtView);
                        _tagList.AddView(txtView);
                    }
                    _programTagView.Visibility = ViewStates.Visible;
                }
            });
        }, TaskScheduler.FromCurrentSynchronizationContext());

    }
    // new virtual meeting implementation
    private void SetVisibilityForVirtualMeeting()
    {
        // The presence check uses the VirtualMeetingType string, but the branches compare the
        // MeetingType value.
        if (ExtensionHelper.IsValidString(ProgramListItem.VirtualMeetingType))
        {
            if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vhall) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.YouTube)
                || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vimeo) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vonage)
                || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Mux) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.MuxRTMPCast))
            {
                // Pushes the title down by 50 dp converted to pixels; at density 3.0 that is 150
                // px, leaving room for the video header.
                int pad = (int)(50f * this.Resources.DisplayMetrics.Density);
                _programTitle.SetPadding(_programTitle.PaddingLeft, pad, _programTitle.PaddingRight, _programTitle.PaddingBottom);
                // The VOD poster is used when one exists; otherwise the vmplaceholder drawable is
                // used.
                if (ProgramItemMeetingDetail != null && ProgramItemMeetingDetail.VODDetails != null && ExtensionHelper.IsValidString(ProgramItemMeetingDetail.VODDetails.VideoPosterUrl))
                {
                    Glide.With(ctx)
                    .Load(ProgramItemMeetingDetail.VODDetails.VideoPosterUrl)
                    .Placeholder(Resource.Drawable.bg_no_image_available)
                    .Into(_programVideoPlaceHolderImage);
                }
                else
                {
                    Glide.With(ctx)
                        .Load(Resource.Drawable.vmplaceholder)
                        .Placeholder(Resource.Drawable.bg_no_image_available)
                        .Into(_programVideoPlaceHolderImage);
                }
                _programIconView.Visibility = ViewStates.Gone;
                _programVideoView.Visibility = ViewStates.Visible;
                _programVirtualMeetingView.Visibility = ViewStates.Gone;
                _virtualMeetingSeparator.Visibility  =_programVirtualMeetingTitle.Visibility = ViewStates.Gone;
            }
            else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Disable) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.GoToWebinar)
            || ProgramListItem.MeetingType.Equals(VirtualMeetingType.MicrosoftTeam) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Webex)
            || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Zoom))
            {
                _programIconView.Visibility = ViewStates.Visible;
                _programVideoView.Visibility = ViewStates.Gone;
                _programVirtualMeetingView.Visibility = ViewStates.Visible;
                _virtualMeetingSeparator.Visibility = _programVirtualMeetingTitle.Visibility = ViewStates.Visible;
                SetTextForVirtualMeetings();
            }
        }
        else
        {
            _programIconView.Visibility = ViewStates.Visible;
            _programVirtualMeetingView.Visibility = ViewStates.Gone;
            _programVideoView.Visibility = ViewStates.Gone;
            _virtualMeetingSeparator.Visibility = _programVirtualMeetingTitle.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Both player activities raise static events carrying a program id. The subscriptions are
    /// removed with the view in OnDestroyView, and run for every program id that is reported.
    /// </summary>
    private void HandelVideoPlayingStatus()
    {
        // The static events keep this fragment reachable until OnDestroyView removes these
        // handlers.
        VideoPlayerFloatingActivity.VideoPlayingStatus += HandleVisibilityForNowPlaying;
        PictureinPictureActivity.VideoPlayingStatus += HandleVisibilityForNowPlaying;
    }
    /// <summary>
    /// Sends the program-view event on a background task without waiting for it. SetMenuVisibility
    /// calls this when the page becomes visible.
    /// </summary>
    private void TrackAnalytics()
    {
        Task.Run(() =>
        {
            AnalyticsClient.Instance.TrackProgramView(mContentProgramId, _authToken, _appId);
        });
    }
    /// <summary>
    /// Restores the play state when a player reports this program's id, compared as text with
    /// ProgramListItem.Id. The now-playing label is hidden and the play icon shown, and for the six
    /// streamed types the poster or placeholder is reloaded. Reports for other ids are ignored.
    /// </summary>
    private void HandleVisibilityForNowPlaying(string programid)
    {
        if (ExtensionHelper.IsValidString(programid))
        {
            if (ProgramListItem.Id.ToString().Equals(programid))
            {
                _nowPlayingText.Visibility = ViewStates.Gone;
                _playIconText.Visibility = ViewStates.Visible;
                if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vhall) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.YouTube)
                || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vimeo) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vonage)
                || ProgramListItem.MeetingType.Equals(VirtualMeetingType.Mux) || ProgramListItem.MeetingType.Equals(VirtualMeetingType.MuxRTMPCast))
                {
                    // Glide will not start loads for a destroyed activity, so the poster reload is
                    // skipped once the host is gone.
                    if (Activity != null && !Activity.IsDestroyed)
                    {
                        if (ProgramItemMeetingDetail != null && ProgramItemMeetingDetail.VODDetails!=null && !string.IsNullOrEmpty(ProgramItemMeetingDetail.VODDetails.VideoPosterUrl))
                        {
                                Glide.With(ctx)
                                .Load(ProgramItemMeetingDetail.VODDetails.VideoPosterUrl)
                                .Placeholder(Resource.Drawable.bg_no_image_available)
                                .Into(_programVideoPlaceHolderImage);
                        }
                        else
                        {
                            Glide.With(ctx)
                            .Load(Resource.Drawable.vmplaceholder)
                            .Placeholder(Resource.Drawable.bg_no_image_available)
                            .Into(_programVideoPlaceHolderImage);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Starts playback for the six streamed types. Vhall, YouTube and Vimeo only need a network
    /// connection. Vonage also needs a participant with first and last names. Vonage, Mux and
    /// MuxRTMPCast check the server time against the meeting window and show a dialog instead of
    /// playing when the meeting is in the future or has ended. Any open picture-in-picture window
    /// is closed before a player starts.
    /// </summary>
    private async void TxtPlayIcon_Click(object sender, EventArgs e)
    {
        if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vhall))
        {
            // The picture-in-picture window is closed before the network check, so it also closes
            // when the device is offline.
            await KillWindowInPIP();
            if (Networking.IsNetworkAvailable(Context))
            {
                // Switches the header to now playing before the player starts;
                // HandleVisibilityForNowPlaying switches it back when the player reports this
                // program's id.
                SetMediaUIVisibility();
                // Vhall plays in PictureinPictureActivity. The other types use
                // VideoPlayerFloatingActivity with a virtualmeetingType key that tells it which
                // source to play.
                Intent intentPipActivity = new Intent(ctx, typeof(PictureinPictureActivity));
                intentPipActivity.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                intentPipActivity.PutExtra("virtualmeetinglink", ProgramListItem.VirtualMeetingLink);
                intentPipActivity.PutExtra("ProgramItemId", ProgramListItem.Id);
                intentPipActivity.PutExtra("hidechromecast", true);
                ctx.StartActivity(intentPipActivity);
            }
            else
            {
                Toast.MakeText(ctx, "Internet Connection is required", ToastLength.Short).Show();
            }
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.YouTube))
        {
            await KillWindowInPIP();
            if (Networking.IsNetworkAvailable(Context))
            {
                SetMediaUIVisibility();
                Intent intentPipActivity = new Intent(ctx, typeof(VideoPlayerFloatingActivity));
                intentPipActivity.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                intentPipActivity.PutExtra("virtualmeetingType", "youtube");
                intentPipActivity.PutExtra("ComesFrom", EventApp.Core.HelperClasses.MuxVodType.VodNormal.ToString());
                intentPipActivity.PutExtra("ProgramItemId", ProgramListItem.Id);
                intentPipActivity.PutExtra("virtualmeetinglink", ProgramListItem.VirtualMeetingLink);
                intentPipActivity.PutExtra("hidechromecast", true);
                ctx.StartActivity(intentPipActivity);
            }
            else
            {
                Toast.MakeText(ctx, "Internet Connection is required", ToastLength.Short).Show();
            }
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vimeo))
        {
            await KillWindowInPIP();
            if (Networking.IsNetworkAvailable(Context))
            {
                SetMediaUIVisibility();
                Intent intentPipActivity = new Intent(ctx, typeof(VideoPlayerFloatingActivity));
                intentPipActivity.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                intentPipActivity.PutExtra("virtualmeetingType", "vimeo");
                intentPipActivity.PutExtra("ComesFrom", EventApp.Core.HelperClasses.MuxVodType.VodNormal.ToString());
                intentPipActivity.PutExtra("ProgramItemId", ProgramListItem.Id);
                intentPipActivity.PutExtra("virtualmeetinglink", ProgramListItem.VirtualMeetingLink);
                intentPipActivity.PutExtra("hidechromecast", true);
                ctx.StartActivity(intentPipActivity);
            }
            else
            {
                Toast.MakeText(ctx, "Internet Connection is required", ToastLength.Short).Show();
            }
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vonage))
        {
            if (participantInfo != null && participantInfo.FirstName != null && participantInfo.LastName != null && ExtensionHelper.IsValidString(participantInfo.FirstName) && ExtensionHelper.IsValidString(participantInfo.LastName))
            {
                if (Networking.IsNetworkAvailable(Context))
                {
                    // The meeting status is computed against the time returned by the API client,
                    // not the device clock.
                    var now = await EventApp.Core.HelperClasses.APIClient.getInstance().GetCurrentUtc();
                    if (ProgramItemMeetingDetail != null)
                    {
                        VirtualMeetingItemStatus virtualMeetingItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, now, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                        // Only InFuture and Ended block playback; any other status starts the
                        // player.
                        if (virtualMeetingItemStatus.Equals(VirtualMeetingItemStatus.InFuture) || virtualMeetingItemStatus.Equals(VirtualMeetingItemStatus.Ended))
                        {
                            string dateString = GetVirtualMeetingDateStringForVonage(virtualMeetingItemStatus, ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, now, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(ctx);
                            builder.SetTitle("");
                            builder.SetMessage(dateString);
                            builder.SetPositiveButton("OK", (c, ev) =>
                            {

                            });
                            builder.Create().Show();
                        }
                        else
                        {
                            await KillWindowInPIP();
                            SetMediaUIVisibility();
                            Intent intentPipActivity = new Intent(ctx, typeof(VideoPlayerFloatingActivity));
                            intentPipActivity.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                            intentPipActivity.PutExtra("virtualmeetingType", "vonage");
                            intentPipActivity.PutExtra("ComesFrom", EventApp.Core.HelperClasses.MuxVodType.VodNormal.ToString());
                            intentPipActivity.PutExtra("ProgramItemId", ProgramListItem.Id);
                            intentPipActivity.PutExtra("virtualmeetinglink", ProgramListItem.VirtualMeetingLink);
                            intentPipActivity.PutExtra("hidechromecast", true);
                            ctx.StartActivity(intentPipActivity);
                        }
                    }       
                }
                else
                {
                    Toast.MakeText(ctx, "Internet Connection is required", ToastLength.Short).Show();
                }
            }
            else
            {
                // Without both names, a dialog offers profile setup instead of playing.
                AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(ctx);
                builder.SetMessage(ctx.Resources.GetString(Resource.String.vonagemissingnamemessage));
                builder.SetPositiveButton(ctx.GetString(Resource.String.SetupProfile), (s, args) =>
                {
                    Intent intent = new Intent(ctx, typeof(ProfileListActivity));
                    intent.PutExtra("needbackpress", true);
                    StartActivity(intent);
                });
                builder.SetNegativeButton(ctx.GetString(Resource.String.Cancel), (s, args) =>
                {
                });
                builder.Create().Show();
            }


        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Mux))
        {
            if (Networking.IsNetworkAvailable(Context))
            {
                var now = await EventApp.Core.HelperClasses.APIClient.getInstance().GetCurrentUtc();
                if (ProgramItemMeetingDetail != null)
                {
                    VirtualMeetingItemStatus virtualMeetingItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, now, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                    if (virtualMeetingItemStatus.Equals(VirtualMeetingItemStatus.InFuture) || virtualMeetingItemStatus.Equals(VirtualMeetingItemStatus.Ended))
                    {
                        // Mux uses the VOD wording, while Vonage and MuxRTMPCast use the Vonage
                        // wording.
                        string dateString = GetVirtualMeetingDateStringForVOD(virtualMeetingItemStatus, ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, now, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                        AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this.Activity);
                        builder.SetTitle("");
                        builder.SetMessage(@dateString);
                        builder.SetPositiveButton("OK", (c, ev) =>
                        {

                        });
                        builder.Create().Show();
                    }
                    else
                    {
                        await KillWindowInPIP();
                        SetMediaUIVisibility();
                        Intent intentPipActivity = new Intent(ctx, typeof(VideoPlayerFloatingActivity));
                        intentPipActivity.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                        intentPipActivity.PutExtra("ComesFrom", EventApp.Core.HelperClasses.MuxVodType.VodNormal.ToString());
                        intentPipActivity.PutExtra("EntityId", ProgramListItem.Id.ToString());
                        intentPipActivity.PutExtra("ProgramItemId", ProgramListItem.Id);
                        intentPipActivity.PutExtra("virtualmeetingType", "mux");
                        intentPipActivity.PutExtra("virtualmeetinglink", ProgramListItem.VirtualMeetingLink);
                        intentPipActivity.PutExtra("hidechromecast", true);
                        ctx.StartActivity(intentPipActivity);
                    }
                }
            }
            else
            {
                Toast.MakeText(ctx, "Internet Connection is required", ToastLength.Short).Show();
            }
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.MuxRTMPCast))
        {
            if (Networking.IsNetworkAvailable(Context))
            {
                var now = await EventApp.Core.HelperClasses.APIClient.getInstance().GetCurrentUtc();
                if (ProgramItemMeetingDetail != null)
                {
                    VirtualMeetingItemStatus virtualMeetingItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, now, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                    if (virtualMeetingItemStatus.Equals(VirtualMeetingItemStatus.InFuture) || virtualMeetingItemStatus.Equals(VirtualMeetingItemStatus.Ended))
                    {
                        string dateString = GetVirtualMeetingDateStringForVonage(virtualMeetingItemStatus, ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, now, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                        AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(ctx);
                        builder.SetTitle("");
                        builder.SetMessage(dateString);
                        builder.SetPositiveButton("OK", (c, ev) =>
                        {

                        });
                        builder.Create().Show();
                    }
                    else
                    {
                        await KillWindowInPIP();
                        SetMediaUIVisibility();
                        Intent intentPipActivity = new Intent(ctx, typeof(VideoPlayerFloatingActivity));
                        intentPipActivity.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                        intentPipActivity.PutExtra("virtualmeetingType", "rtmp");
                        intentPipActivity.PutExtra("ComesFrom", EventApp.Core.HelperClasses.MuxVodType.VodNormal.ToString());
                        intentPipActivity.PutExtra("virtualmeetinglink", ProgramListItem.VirtualMeetingLink);
                        intentPipActivity.PutExtra("hidechromecast", true);
                        intentPipActivity.PutExtra("ProgramItemId", ProgramListItem.Id);
                        intentPipActivity.PutExtra("EntityId", ProgramListItem.Id.ToString());
                        ctx.StartActivity(intentPipActivity);
                    }
                }
            }
            else
            {
                Toast.MakeText(ctx, "Internet Connection is required", ToastLength.Short).Show();
            }
        }
    }
    /// <summary>
    /// Puts the header into the now-playing state: placeholder image, now-playing label shown, play
    /// icon removed.
    /// </summary>
    void SetMediaUIVisibility()
    {
        Glide.With(ctx)
                    .Load(Resource.Drawable.vmplaceholder)
                    .Placeholder(Resource.Drawable.bg_no_image_available)
                    .Into(_programVideoPlaceHolderImage);
        _nowPlayingText.Visibility = ViewStates.Visible;
        _playIconText.Visibility = ViewStates.Gone;
    }
    /// <summary>
    /// Does nothing unless the picture-in-picture flag is set. Otherwise it sends the broadcast and
    /// waits 1000 ms, so a caller that awaits it starts the next player only after that pause.
    /// </summary>
    private async Task KillWindowInPIP()
    {
        if (EventApp.Core.Utils.isinpicturemode)
        {
            var intent = new Android.Content.Intent("com.renledexevent.killpip");
            ctx.SendBroadcast(intent);
            await Task.Delay(1000);
        }
    }
    /// <summary>
    /// Builds the dialog text for the Vonage and MuxRTMPCast clicks. Start and current times are
    /// shown in device-local time when the local-zone setting is on, otherwise in the event zone.
    /// An InFuture meeting whose start is still ahead gets the start wording plus the formatted
    /// start; Ended gets the ended wording. Every other case, missing event info, or any exception
    /// gives an empty string.
    /// </summary>
    private string GetVirtualMeetingDateStringForVonage(VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, System.DateTime? endTimeUTC)
    {
        string resultdate;
        try
        {
            if (_currentEventInfo != null)
            {
                // Underscores in the device zone id become spaces; for example, "America/New_York"
                // becomes "America/New York" before it is passed to the helper.
                string clientTimeZoneid = System.TimeZoneInfo.Local.Id.Replace('_', ' ');
                System.DateTime startdate = Utils.ShowProgramsInLocalTimeZone ? startTimeUTC.Value.ToLocalTime() : TimeZoneHelper.GetEventTimeZoneDateTime(startTimeUTC.Value.ToLocalTime(), clientTimeZoneid, _currentEventInfo.IanaTimeZone);
                System.DateTime currentdate = Utils.ShowProgramsInLocalTimeZone ? currentUTC.Value.ToLocalTime() : TimeZoneHelper.GetEventTimeZoneDateTime(currentUTC.Value.ToLocalTime(), clientTimeZoneid, _currentEventInfo.IanaTimeZone);
                if (vmItemStatus == VirtualMeetingItemStatus.InFuture)
                {
                    // An InFuture status with the current time already at or past the start gives
                    // an empty message, and the caller still shows its dialog.
                    if (currentUTC.Value.Ticks < startTimeUTC.Value.Ticks)
                    {
                        // Both branches build the same text; the day check compares only the day
                        // of the month.
                        if (currentdate.Day == startdate.Day)
                        {
                            string dateStr = TimeZoneHelper.GetFormattedStreamDateTime(startdate, currentdate);
                            resultdate = ctx.Resources.GetString(Resource.String.virtualmeetingstarttimevonage) + " " + dateStr;
                        }
                        else
                        {
                            string dateStr = TimeZoneHelper.GetFormattedStreamDateTime(startdate, currentdate);
                            resultdate = ctx.Resources.GetString(Resource.String.virtualmeetingstarttimevonage) + " " + dateStr;
                        }
                    }
                    else
                    {
                        resultdate = string.Empty;
                    }
                }
                else if (vmItemStatus == VirtualMeetingItemStatus.Ended)
                {
                    resultdate = ctx.Resources.GetString(Resource.String.virtualmeetingendedvonage);
                }
                else
                {
                    resultdate = string.Empty;
                }
            }
            else
            {
                resultdate = string.Empty;
            }
        }
        catch (Exception ex)
        {
            resultdate = string.Empty;
        }
        return resultdate;
    }
    /// <summary>
    /// VOD counterpart of the Vonage helper, with different string resources. Unlike that helper,
    /// it has no try block and no event-info check, so an exception propagates to
    /// TxtPlayIcon_Click. The start is converted before the status is checked, so a null start
    /// throws for every status.
    /// </summary>
    private string GetVirtualMeetingDateStringForVOD(VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, System.DateTime? endTimeUTC)
    {
        string clientTimeZoneid = System.TimeZoneInfo.Local.Id.Replace('_', ' ');
        System.DateTime startdate = Utils.ShowProgramsInLocalTimeZone ? startTimeUTC.Value.ToLocalTime() : TimeZoneHelper.GetEventTimeZoneDateTime(startTimeUTC.Value.ToLocalTime(), clientTimeZoneid, this._currentEventInfo.IanaTimeZone);
        if (vmItemStatus == VirtualMeetingItemStatus.InFuture)
        {
            if ((currentUTC.Value.Ticks) < startTimeUTC.Value.Ticks)
            {
                System.DateTime currentdate = Utils.ShowProgramsInLocalTimeZone ? currentUTC.Value.ToLocalTime() : TimeZoneHelper.GetEventTimeZoneDateTime(currentUTC.Value.ToLocalTime(), clientTimeZoneid, this._currentEventInfo.IanaTimeZone);
                if (currentdate.Day == startdate.Day)
                {
                    string dateStr = TimeZoneHelper.GetFormattedStreamDateTime(startdate, currentdate);
                    return ctx.Resources.GetString(Resource.String.virtualmetingstarttimefrom) + " " + dateStr;
                }
                else
                {
                    string dateStr = TimeZoneHelper.GetFormattedStreamDateTime(startdate, currentdate);
                    return ctx.Resources.GetString(Resource.String.virtualmetingstarttimefrom) + " " + dateStr;

                }

            }
        }
        else if (vmItemStatus == VirtualMeetingItemStatus.Ended)
        {
            return ctx.Resources.GetString(Resource.String.virtualmeetingend);
        }
        // Reached for any status other than InFuture and Ended, and for InFuture when the start is
        // no longer ahead of the current time.
        return string.Empty;
    }

    /// <summary>
    /// Records the click synchronously and then shows the meeting overlay as a dialog fragment in
    /// the child fragment manager, tagged "mydialog". The overlay receives the program's link,
    /// code, admin URL and id.
    /// </summary>
    void LinearvirtualmeetingLink_Click(object sender, EventArgs e)
    {
        AnalyticsClient.Instance.TrackVirtualMeetingClick(ProgramListItem.Id, _authToken, _appId, ProgramListItem.VirtualMeetingType);
        AndroidX.Fragment.App.DialogFragment newFragment = new VirtualMeetingOverlayFragment(_eventId, virtualMeetingfragment, ProgramListItem.VirtualMeetingLink, ProgramListItem.MeetingType, ProgramListItem.VirtualMeetingCode, ProgramListItem.VirtualMeetingAdminBaseUrl, ProgramListItem.Id, privateEventCode);
        newFragment.SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNormal, Resource.Style.overlayAlertTheme);
        newFragment.Show(ChildFragmentManager.BeginTransaction(), "mydialog");
    }

    /// <summary>
    /// Sets the meeting title and chooses the icon and the button text for the meeting type. The
    /// link types get the virtual-meeting wording, and the streamed types get the virtual-program
    /// wording. Only the five link types reach this from SetVisibilityForVirtualMeeting. A type
    /// that matches none of the branches keeps the layout's icon and text.
    /// </summary>
    private void SetTextForVirtualMeetings()
    {
        _programVirtualMeetingTitle.Text = Resources.GetString(Resource.String.virtualmeeting_virtual_meeting);
        // A fixed 60 by 60 pixels, not dp, so the icon's physical size changes with screen
        // density.
        var paramsImg = new LinearLayout.LayoutParams(60, 60);
        paramsImg.Gravity = GravityFlags.CenterVertical;
        _virtualMeetingIconImageView.LayoutParameters = paramsImg;
        _virtualMeetingIconImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
        _virtualMeetingIconImageView.SetPadding(0, 0, 0, 0);
        if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Disable))
        {
            Glide.With(ctx).Load(Resource.Drawable.icon_desktop_pc).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualMeeting);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.GoToWebinar))
        {
            Glide.With(ctx).Load(Resource.Drawable.gotowebinar).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualMeeting);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.MicrosoftTeam))
        {
            Glide.With(ctx).Load(Resource.Drawable.teamwork).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualMeeting);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Webex))
        {
            Glide.With(ctx).Load(Resource.Drawable.webex).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualMeeting);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vhall))
        {
            Glide.With(ctx).Load(Resource.Drawable.mux_face).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualProgram);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.YouTube))
        {
            Glide.With(ctx).Load(Resource.Drawable.youtube).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualProgram);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vimeo))
        {
            Glide.With(ctx).Load(Resource.Drawable.vimeolast).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualProgram);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Vonage))
        {
            Glide.With(ctx).Load(Resource.Drawable.mux_face).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualProgram);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Mux))
        {
            Glide.With(ctx).Load(Resource.Drawable.mux_face).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualProgram);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.MuxRTMPCast))
        {
            // This branch sets the drawable directly instead of going through Glide.
            _virtualMeetingIconImageView.SetImageResource(Resource.Drawable.mux_face);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualProgram);
        }
        else if (ProgramListItem.MeetingType.Equals(VirtualMeetingType.Zoom))
        {
            Glide.With(ctx).Load(Resource.Drawable.mux_face).Into(_virtualMeetingIconImageView);
            _programVirtualMeetingText.Text = Resources.GetString(Resource.String.virtualmeeting_joinVirtualMeeting);
        }
    }
    /// <summary>
    /// Loads the questions named in the program's comma-separated id string, keeping the order of
    /// that string. For example, "7,3,9" lists question 7 first even if the database returns them
    /// in another order. It also loads the existing answers and then fills the list on the UI
    /// thread. A non-numeric id makes Convert.ToInt32 throw inside the task, and the section stays
    /// hidden.
    /// </summary>
    private void InitialiseProgramQuestions()
    {
        _questionSeparator.Visibility = _programQuestionView.Visibility = ViewStates.Gone;


        System.Threading.Tasks.Task.Run(() =>
        {
            if (!String.IsNullOrWhiteSpace(ProgramListItem.QuestionCommaSeparatedIds))
            {
                var PQIDsList = ProgramListItem.QuestionCommaSeparatedIds.Split(",").Select(x => Convert.ToInt32(x)).ToList();
                var allquestions = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestions(_eventId);
                listprogramquestions = allquestions.Where(x => PQIDsList.Contains(x.id)).OrderBy(p => PQIDsList.IndexOf(p.id)).ToList();
                programQuestionResponse = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetAllProgramQuestionResponses(ProgramListItem.Id).Result;

            }
            // When the id string is empty, the list keeps whatever it held before, and only a
            // non-empty list shows the section.
            if (listprogramquestions.Count > 0)
            {

                this.Activity?.RunOnUiThread(() =>
                {
                    programQuestionListAdapter = new NewProgramQuestionListAdapter(programQuestionResponse, listprogramquestions);

                    _programQuestionListView.SetAdapter(programQuestionListAdapter);
                    programQuestionListAdapter.ItemClick += MlistAdapter_ItemClick;
                    _questionSeparator.Visibility = _programQuestionView.Visibility = ViewStates.Visible;
                });
            }
        });
    }

    /// <summary>
    /// e is the adapter position and indexes listprogramquestions directly. The result comes back
    /// through OnActivityResult with QUESTION_FRAGMENT_REQUEST_CODE.
    /// </summary>
    private void MlistAdapter_ItemClick(object sender, int e)
    {
        var item = listprogramquestions[e];

        Intent intent = new Intent(Activity, typeof(ProgramQuestionsDetailsActivity));
        intent.PutExtra("ProgramQuestionId", item.id);
        intent.PutExtra("ProgramId", ProgramListItem.Id);
        StartActivityForResult(intent, QUESTION_FRAGMENT_REQUEST_CODE);
        Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);

    }

    /// <summary>
    /// Reloads the program synchronously on the UI thread. It updates the evaluated checkmark and
    /// the header play state, and then refreshes the chat badge. Because ProgramItemMeetingDetail
    /// is not updated here, a first resume before BindViews finishes falls back to the placeholder
    /// poster. Failures are only logged.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        try
        {
            ProgramListItem = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(mContentProgramId, this._eventId);
            if (ProgramListItem != null)
            {      
                _evaluateIcon.Visibility = ProgramListItem.IsEvaluated ? ViewStates.Visible : ViewStates.Gone;
                // VMPLAYINGID holds the id of the program the floating player is showing, so
                // returning to a program that is still playing keeps the now-playing state.
                if (ProgramListItem.Id == VideoPlayerFloatingActivity.VMPLAYINGID)
                {
                    Glide.With(ctx)
                       .Load(Resource.Drawable.vmplaceholder)
                       .Placeholder(Resource.Drawable.bg_no_image_available)
                       .Into(_programVideoPlaceHolderImage);
                    _nowPlayingText.Visibility = ViewStates.Visible;
                    _playIconText.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (this.ProgramItemMeetingDetail!=null && this.ProgramItemMeetingDetail.VODDetails!=null && ExtensionHelper.IsValidString(this.ProgramItemMeetingDetail.VODDetails.VideoPosterUrl))
                    {
                        Glide.With(ctx)
                       .Load(ProgramItemMeetingDetail.VODDetails.VideoPosterUrl)
                       .Placeholder(Resource.Drawable.bg_no_image_available)
                       .Into(_programVideoPlaceHolderImage);
                    }
                    else
                    {
                        Glide.With(ctx)
                       .Load(Resource.Drawable.vmplaceholder)
                       .Placeholder(Resource.Drawable.bg_no_image_available)
                       .Into(_programVideoPlaceHolderImage);
                    }
                    
                    // Invisible keeps the label's space in the layout, unlike the Gone used by
                    // HandleVisibilityForNowPlaying.
                    _nowPlayingText.Visibility = ViewStates.Invisible;
                    _playIconText.Visibility = ViewStates.Visible;
                }
                // The returned task is not awaited, so the badge and timer update after OnResume
                // returns.
                HandleChat();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }
    /// <summary>
    /// The timer is stopped and released with the view, and the player events are left. Their
    /// callbacks use views that no longer exist after this point.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        VideoPlayerFloatingActivity.VideoPlayingStatus -= HandleVisibilityForNowPlaying;
        PictureinPictureActivity.VideoPlayingStatus -= HandleVisibilityForNowPlaying;

        if (_timer != null)
        {
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
        }
    }
    /// <summary>
    /// Runs the saved-program lookup on the thread pool. IsProgramFavourite below runs the same
    /// lookup on the caller's thread.
    /// </summary>
    public async System.Threading.Tasks.Task<bool> IsProgramFavouriteAsync()
    {
        return await Task.Run(() =>
        {
            return ProgramSQLClient.GetInstance(Util.DBManagerParams).IsMyProgram(mContentProgramId, _eventId);
        });
    }
    public bool IsProgramFavourite()
    {
        return ProgramSQLClient.GetInstance(Util.DBManagerParams).IsMyProgram(mContentProgramId, _eventId);
    }

    /// <summary>
    /// IsProgFav is the current saved state, and this call flips it. If saved, the program is
    /// unmarked and its reminder cancelled; if not, it is marked and a reminder is set for
    /// StartDate, using mContentProgramId as the reminder id. The ProgramListItem parameter hides
    /// the field of the same name. The state sync to the server runs whenever there is a network
    /// connection, even when the item is null.
    /// </summary>
    public void ChangeMyProgram(bool IsProgFav, Context context, ProgramItems ProgramListItem)
    {
        if (ProgramListItem != null)
        {
            if (IsProgFav == true)
            {
                Util.AnnounceTheEvent(context, context.Resources.GetString(Resource.String.Unsavemessage));
                ProgramSQLClient.GetInstance(Util.DBManagerParams).MarkMyProgram(mContentProgramId, false, _eventId); //UnMark program
                EventApp.HelperClasses.RemindersHelperClass.CancelReminder(context, mContentProgramId);
            }
            else
            {
                Util.AnnounceTheEvent(context, context.Resources.GetString(Resource.String.Savemessage));
                ProgramSQLClient.GetInstance(Util.DBManagerParams).MarkMyProgram(mContentProgramId, true, _eventId); //Mark program
                EventApp.HelperClasses.RemindersHelperClass.AddReminder(context, mContentProgramId, ProgramListItem.StartDate, ProgramListItem.Title, mContentProgramId, "MyProgramReminder");
            }
        }

        if (Networking.IsNetworkAvailable(context))
        {
            UserStateManagement.Standard.Interfaces.IUserStateManagement stateManager = new UserStateManagement.Standard.Helpers.StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new EventApp.Core.HelperClasses.UserStateAPI.UserStateLocalDB(), EventApp.Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_API_KEY"));
            // Posts the stored user state for this token and event to the state-management
            // service.
            stateManager.PostStateEntityToServer(this._authToken, this._eventId);
        }
    }

    /// <summary>
    /// Runs when the page's menu visibility changes. On becoming visible it records a program view,
    /// reading the app id and token from secure storage first if they are not set. Tracking needs a
    /// program id, an app id and a valid token.
    /// </summary>
    public override void SetMenuVisibility(bool menuVisible)
    {
        base.SetMenuVisibility(menuVisible);
        if (menuVisible)
        {
            //track analytics for the program screen

            if (_appId == 0)
            {
                // Blocking reads on the calling thread; the token key is built from the app id
                // just read.
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
            }
            if (this.mContentProgramId != 0 && _appId != 0 && ExtensionHelper.IsValidString(this._authToken))
            {
                this.TrackAnalytics();
            }

        }

    }
    /// <summary>
    /// After the question screen returns a positive question id, the stored answer for it is read
    /// again. That answer replaces the one with the same answer id, or is added when none matches.
    /// The adapter is then given the new list and redrawn.
    /// </summary>
    public override void OnActivityResult(int requestCode, int resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        if (requestCode == QUESTION_FRAGMENT_REQUEST_CODE && data != null)
        {
            int questionId = data.GetIntExtra("questionId", -1);
            if (questionId > 0)
            {
                var qindex = listprogramquestions.FindIndex(x => x.id == questionId);
                var updateresponse = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestionResponse(ProgramListItem.Id, questionId);
                if (programQuestionResponse?.Any() == true)
                {
                    // Removing inside foreach is allowed here only because the loop breaks right
                    // after; continuing the enumeration after Remove would throw
                    // InvalidOperationException.
                    foreach (var rs in programQuestionResponse)
                    {
                        if (rs.id == updateresponse.id)
                        {
                            programQuestionResponse.Remove(rs);
                            break;
                        }
                    }
                    programQuestionResponse.Add(updateresponse);
                }
                else
                {
                    // The list can only be null if something assigned null to it; a new empty list
                    // is created then so the answer can be added.
                    if (programQuestionResponse == null)
                    {
                        programQuestionResponse = new List<ProgramQuestionResponse>();
                    }
                    programQuestionResponse.Add(updateresponse);
                }
                programQuestionListAdapter?.updateList(programQuestionResponse);
                programQuestionListAdapter?.NotifyDataSetChanged();
            }

        }
    }
    #endregion
}
