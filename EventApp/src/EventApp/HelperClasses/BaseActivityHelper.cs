/*
 * Builds and runs the side menu shared by the app's activities. The helper reads app, event, token
 * and participant from secure storage and local databases; OnCreateHelper then configures the
 * sliding menu and builds the header, the footer and the event menu list in that order, painted
 * with the event's branding. Each open runs Menu_Open, which updates the profile icon, schedules a
 * delayed CheckTimer refresh on a static one-shot timer, checks the event code on a longer gap,
 * and refreshes the chat badge, dialogue count and check-in row. Row clicks clear highlights,
 * record the selection in Utils statics and start the matching screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using SlidingMenuSharp;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using EventApp.Core.HelperClasses.APICalls;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using AndroidX.Core.Content.Resources;
using AndroidX.ConstraintLayout.Widget;
using Ixvovik.Android.Activity;
using Ixvovik.Android.Modules.Chat.Views;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Android.Content.Res;
using System.Timers;
using Ixvovik.Android;
using Android.Provider;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;
using TimeZoneHelper = EventApp.Core.HelperClasses.TimeZoneHelper;
using VirtualMeetingStatusHelper = EventApp.Core.HelperClasses.VirtualMeetingStatusHelper;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// One instance serves one activity. It keeps that activity and its sliding menu, the app,
    /// event and participant ids, and references to every view it finds or inflates, so the click
    /// handlers and refresh paths can update them later. The view fields are filled by
    /// InitialiZeHeaderViews, InitializeFooterViews and List, so they stay null until
    /// OnCreateHelper has run.
    /// </summary>
    public class BaseActivityHelper
    {
        /// <summary>
        /// Footer text views. Addnewevent gets its label in SetMenuNames, which runs only while
        /// List builds an event menu, so with no event selected it keeps the layout text. ChangeApp
        /// only receives a font and a colour here.
        /// </summary>
        Android.Widget.TextView Addnewevent, ChangeApp;
        /// <summary>
        /// Glyph views beside the footer labels. InitializeFooterViews gives each one its glyph
        /// code, the icon typeface and MenuFontColor.
        /// </summary>
        TextView txtIconChangeEvent;
        TextView txtChangeApp;
        public static bool IsBackButtonPressedOnce = false;
        public static long PreviousExitAttemptTick = DateTime.Now.Ticks;
        /// <summary>
        /// Header chat icon. Its click checks the network, reloads participant info and opens
        /// either chat or the no-profile screen. List hides it unless messaging is enabled for both
        /// the app and the event.
        /// </summary>
        TextView txtIconChat;
        /// <summary>
        /// My-information row label and icon. They are found in the inflated menu list, and the row
        /// is shown only when EnableMyExtraInformation is true on the event.
        /// </summary>
        TextView lblMyInformation, txtIconMyInformation;
        /// <summary>
        /// Activity-feed row label and icon. The row shows only when the application record and the
        /// event both enable the feed.
        /// </summary>
        TextView txtIconActivityFeed, lblActivityFeed;

        /// <summary>
        /// Label of the check-in row. SetMenuNames gives it the check-in/check-out resource string.
        /// </summary>
        TextView mTxtCheckIn;
        TextView mTxtIconCheckIn;
        /// <summary>
        /// Footer licence link. It starts hidden and is shown, underlined and clickable only when
        /// Utils.ShowLicenceLink is set.
        /// </summary>
        TextView mTxtLicenceDetails;

        /// <summary>
        /// Header logo. It loads the branding logo through Glide, and its click leads to the start
        /// page or, from the forms entry screen, to the brand screen.
        /// </summary>
        ImageView imgLogoIcon;
        /// <summary>
        /// Rows found in the inflated menu list. List hides both by default and then shows each one
        /// according to its own flags.
        /// </summary>
        RelativeLayout relativeMyInformation, relativeActivityFeed;

        /// <summary>
        /// footerView is the inflated footer layout that AddMenuLayout appends after the menu list.
        /// The two separator lines come from the menu list and are tinted with MenuFontColor at
        /// alpha 50 of 255.
        /// </summary>
        View footerView, BottomSeparatorLine, TopSeparatorLine;
        /// <summary>
        /// Container in the activity's own layout. It receives the menu view built by List and then
        /// the footer.
        /// </summary>
        LinearLayout linearlistlayout;
        LinearLayout linearFirstLayout;
        LinearLayout linearHeaderLayout;
        LinearLayout relativeChangeEvent;
        LinearLayout FooterView;
        /// <summary>
        /// Minute-resolution times used by Menu_Open. LastRefreshMenuTime is set only in
        /// OnCreateHelper, from storage. LastLongRefreshMenuTime is read from storage again on each
        /// open. A field with nothing stored keeps default(DateTime), so its first comparison
        /// yields a very large gap.
        /// </summary>
        DateTime LastRefreshMenuTime, CurrentTime, LastLongRefreshMenuTime;
        /// <summary>
        /// The en-US format info used to write and parse the stored times. OnCreateHelper sets it
        /// before subscribing Menu_Open, so every open parses with it. CheckTimer creates the same
        /// value again before writing.
        /// </summary>
        DateTimeFormatInfo fmt;
        public static bool isLicenceSlicked = false, isChangeAppClicked = false;
        /// <summary>
        /// loadingIcon is visible while the menu is built for an event, and AddMenuLayout hides it.
        /// poweredBy is the footer image; its artwork follows how dark the menu background is.
        /// </summary>
        ImageView loadingIcon, poweredBy;
        /// <summary>
        /// Frame behind the menu. InitialiZeHeaderViews sets its background to MenuBackgroundColor.
        /// </summary>
        FrameLayout menu_frame;
        /// <summary>
        /// relativeSearchView is hidden unless Utils.EnableFTS is set. relativeVideoLayout is
        /// hidden by default and shown only when the event has a live-stream start time.
        /// </summary>
        private RelativeLayout relativeSearchView, relativeVideoLayout;
        public static bool dialogCountInProgress = false;

        /// <summary>
        /// iconProfile shows the participant's picture when an IconUrl exists. Otherwise the static
        /// txtIconProfile shows initials or a glyph. After SetProfileButtonUI runs, only one of the
        /// two is visible.
        /// </summary>
        ImageView iconProfile;
        /// <summary>
        /// The search field acts as a button: a tap opens full-text search, and its cursor is
        /// hidden.
        /// </summary>
        EditText searchEditText;
        TextView imageSearchIcon;


        /// <summary>
        /// App-wide settings and flags, read by app id from the application database. Footer setup,
        /// ProfileIconClick and Menu_Open read it directly; List reloads it only when it is null.
        /// </summary>
        private ApplicationInformation _applicationInfo;

        /// <summary>
        /// The check-in row. It is found by the chatIconRelative id, and CheckForSelfCheckedIn
        /// shows either it or the checked-in label.
        /// </summary>
        ConstraintLayout mRelativeCheckIn;
        public static ChatHelperDroid chatHelper;
        /// <summary>
        /// Chat badge in the header. It starts hidden, and HandleRedIcon shows it only when unread
        /// chat messages are reported.
        /// </summary>
        ConstraintLayout txtIconChatCounter;
        /// <summary>
        /// Footer strip around the powered-by image; it takes the menu background colour.
        /// </summary>
        private LinearLayout poweredByContainer;

        /// <summary>
        /// Request code passed to RequestPermissions when WebAccessClick asks for the camera. The
        /// activity receives the permission result under this code, while check-in requests use
        /// CHECK_IN_REQUEST.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        /// <summary>
        /// The current event record. It is loaded in GetValuesFromPrefs or passed in by the caller,
        /// replaced from the event list by CheckForEventCodeChanged, and read by most menu and
        /// click methods. List reads it without a null check, so a null event throws there and is
        /// caught there.
        /// </summary>
        AllEvents _currentEventInfo;
        /// <summary>
        /// mLblCount and mLinCount are static and are replaced by each InitializeMenuItems call.
        /// The dialogue badge therefore belongs to whichever menu was built last, across all
        /// activities.
        /// </summary>
        public static TextView mLblCount;
        public static LinearLayout mLinCount;
        /// <summary>
        /// The owning activity. It is used for view lookups, starting screens, UI-thread calls,
        /// resources and permission checks.
        /// </summary>
        Activity _activity;
        /// <summary>
        /// Sliding menu. OnCreateHelper sets its width, shadow and touch mode, and its Opened event
        /// drives Menu_Open.
        /// </summary>
        SlidingMenu _slidingMenu;

        /// <summary>
        /// Static text icon for the profile. InitialiZeHeaderViews sets it to the current
        /// activity's view, so the last header built owns it.
        /// </summary>
        public static TextView txtIconProfile;

        /// <summary>
        /// Request code CheckInClick uses when it asks for the camera permission; the activity
        /// receives the result under this code.
        /// </summary>
        const int CHECK_IN_REQUEST = 3;

        /// <summary>
        /// Fallback event icon. It is a glyph on a branded circle, shown when the event has no logo
        /// URL starting with http.
        /// </summary>
        TextView mTxtCalenderIcon;

        /// <summary>
        /// Event code read from storage on each web-access tap. An empty value selects the
        /// public-event path.
        /// </summary>
        string privateEventCode;
        /// <summary>
        /// App, event and participant ids. Every storage key is built from _appId. An _eventId of 0
        /// means no event is selected; it hides the loading icon and stops the menu rows from being
        /// built.
        /// </summary>
        int _eventId, _appId, participantId;
        /// <summary>
        /// Token passed to every server call. CheckTimer and CheckForEventCodeChanged do nothing
        /// without a valid one.
        /// </summary>
        string _authToken;
        /// <summary>
        /// Stored event code. The first constructor reads it and the second leaves it null;
        /// CheckTimer reads it again before calling the server.
        /// </summary>
        string eventCode;

        TextView txtIconTicket;
        TextView txtIconProgram;
        TextView txtIconInformation;
        TextView txtIconParticipant;
        TextView txtIconPolls;
        TextView txtIconSocial;
        TextView txtIconSetting;
        TextView txtIconWebAccess;
        TextView lblTicket;
        TextView lblParticipants;
        TextView lblPolls;
        TextView lblSocial;
        TextView txtSettings;
        TextView lblInformation;
        TextView lblProgram;
        TextView lbleventDate;
        TextView lblEventname;
        TextView lbleventLocation;
        TextView lblVideo, lblWebAccess;
        TextView txticonVideo;
        ImageView ImgEventIconUrl;
        /// <summary>
        /// True when List was built with index 0, which shows the event detail block and date; any
        /// other index sets it false and hides them.
        /// </summary>
        public bool EventToggle = true;
        /// <summary>
        /// Event detail block and name row. Tapping the name row opens the about-event screen with
        /// the event's coordinates, address and title.
        /// </summary>
        LinearLayout linearEventDetail;
        LinearLayout linearEventName;
        /// <summary>
        /// Container of the check-in button. List shows it only on event days when the event
        /// requires check-in.
        /// </summary>
        LinearLayout checkInContainer;
        RelativeLayout relativeParticipant;
        RelativeLayout relativePolls;
        RelativeLayout relativeSocial;
        RelativeLayout relativeSettings;
        RelativeLayout relativeInformation;
        RelativeLayout relativeProgram;
        RelativeLayout relativePinned;
        RelativeLayout relativeTicket;
        RelativeLayout relativeWebAccess;
        RelativeLayout relativeNotes;
        RelativeLayout relativeImageGallery;
        TextView txtIconNotes;
        TextView txtNotes;
        TextView txtIconImageGallery;
        TextView txtImageGallery;

        /// <summary>
        /// Check-in button. List sets its label and colours through SetButtonState and gives it a
        /// click handler that calls the server.
        /// </summary>
        Button checkInButton;
        LinearLayout mLinCheckedIn;
        /// <summary>
        /// Participant record. The chat and live-chat taps reload it. CheckInClick and the vonage
        /// stream type read it as last loaded, and a null value makes both ask the user to update
        /// the profile.
        /// </summary>
        Participant myParticipantDetail;

        TextView mTxtCheckedInIcon;
        TextView mTxtLabelCheckedIn;

        /// <summary>
        /// Pinned folder rows, in the order List creates them. List reads the previous entry to
        /// chain each row below it, and ChangeSelectedItemBackground finds a row by its Id minus
        /// one.
        /// </summary>
        List<RelativeLayout> relLayPinnedFolders = new List<RelativeLayout>();
        /// <summary>
        /// One shared one-shot timer that delays CheckTimer after a menu open. The change-event
        /// footer click stops it.
        /// </summary>
        public static System.Timers.Timer runoncet1;
        /// <summary>
        /// The helper currently subscribed to the two static ChatStatus events. List unsubscribes
        /// it before this helper subscribes.
        /// </summary>
        private static BaseActivityHelper chatStatusHelper;
        /// <summary>
        /// Branding theme whose colour strings are parsed with Color.ParseColor throughout. Any
        /// method that reaches a parse with a null theme throws, and the caller's catch decides how
        /// much of the remaining work is skipped.
        /// </summary>
        private CustomBranding customBranding;
        /// <summary>
        /// Builds a helper from stored values; GetValuesFromPrefs blocks on storage and database
        /// reads. No views are touched here, so OnCreateHelper must be called afterwards to build
        /// the menu.
        /// </summary>
        public BaseActivityHelper(Activity activity, SlidingMenu slidingMenu)
        {
            _activity = activity;
            _slidingMenu = slidingMenu;
            GetValuesFromPrefs();
        }
        /// <summary>
        /// The reads run in dependency order. The app id comes first because every later key and
        /// record is found through it, and the participant lookup needs the token and participant
        /// id that are read before it.
        /// </summary>
        private void GetValuesFromPrefs()
        {
            // Storage and database reads are waited on with Result, so this constructor blocks the
            // caller's thread until they finish.
            _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            // Event id stored per app. A value of 0 is later taken to mean no event is selected.
            _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
            // The auth token and the global event code are stored under keys formatted with the
            // app id, so a different app id yields that app's values.
            _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
            eventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;

            // Application record found by app id. Its flags control messaging, the activity feed,
            // the powered-by image and the profile prompt.
            _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
            participantId = SecureStorageWrapper.GetParticipantId(_appId).Result;

            // Participant info needs the app id, token and participant id, so it must follow those
            // reads. Callers treat a null result as having no profile.
            myParticipantDetail = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);

            // Branding comes from the stored event and is null when no event is stored;
            // OnCreateHelper tries again before use.
            _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId, "").Result;
            // Branding comes from the event read on the line before; a null event leaves it null.
            customBranding = _currentEventInfo?.CustomBrandingTheme;
        }

        /// <summary>
        /// This constructor reads nothing from storage; myParticipantDetail must be non-null
        /// because its Id is read right away.
        /// </summary>
        public BaseActivityHelper(Activity activity, SlidingMenu slidingMenu,
            int appId, int eventId, string authToken, ApplicationInformation applicationInfo, AllEvents currentEventInfo, Participant myParticipantDetail)
        {
            _activity = activity;
            _slidingMenu = slidingMenu;
            _appId = appId;
            _authToken = authToken;
            _applicationInfo = applicationInfo;
            _currentEventInfo = currentEventInfo;
            this.myParticipantDetail = myParticipantDetail;
            _eventId = eventId;
            customBranding = currentEventInfo?.CustomBrandingTheme;
            // eventCode is not set by this constructor. CheckTimer reads it again before use.
            participantId = myParticipantDetail.Id;
        }
        /// <summary>
        /// Builds the menu for the activity. It awaits nothing, so it runs to the end on the
        /// caller's thread. Every failure is caught below and shown as a short toast, and the
        /// remaining steps are skipped. The activity's content view must be set first, because the
        /// header views are looked up in it.
        /// </summary>
        public async void OnCreateHelper()
        {
            // Stored refresh times are always written and read with the en-US "f" pattern, so the
            // stored strings parse the same way whatever the device culture is.
            fmt = new CultureInfo("en-US").DateTimeFormat;
            // A throw at any step skips the rest. For example, a null branding theme fails in
            // InitialiZeHeaderViews, so the footer and list are never added, while the Opened
            // handler is already attached.
            try
            {
                // A theme that was still null after construction is taken from the event again; it
                // stays null if the event is missing too.
                if (customBranding == null)
                {
                    customBranding = _currentEventInfo?.CustomBrandingTheme;
                }

                // Blocking read of the stored short-refresh time, kept per app.
                string lastRefreshMenuTime = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime")).Result;
                if (lastRefreshMenuTime.IsValidString())
                {
                    // Parsed with the same en-US info used to write it. A string in any other
                    // format makes Convert.ToDateTime throw; the catch below handles it and the
                    // menu is not built.
                    LastRefreshMenuTime = Convert.ToDateTime(lastRefreshMenuTime, fmt);
                    // Round-tripping the current time through the same "f" en-US format drops the
                    // seconds, so CurrentTime is measured on the same minute grid as the stored
                    // LastRefreshMenuTime when the two are subtracted in Menu_Open.
                    CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);
                }
                else
                {
                    // The first launch has no stored value, so the current time is saved instead
                    // and LastRefreshMenuTime keeps its default. The next Menu_Open then finds a
                    // gap well over five minutes and schedules a refresh.
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", fmt));
                }

                // The long-refresh time, used for the event-code check, follows the same read,
                // parse and first-launch pattern as the short one above.
                string LastLongRefreshMenuTime1 = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime")).Result;
                if (LastLongRefreshMenuTime1.IsValidString())
                {
                    LastLongRefreshMenuTime = Convert.ToDateTime(LastLongRefreshMenuTime1, fmt);
                    // CurrentTime is computed again with the same minute rounding. Within the same
                    // minute this gives the same value as above.
                    CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);
                }
                else
                {
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime"), DateTime.Now.ToString("f", fmt));
                }

                // Either tablet check selects the wider menu width.
                _slidingMenu.BehindWidthRes = (Util.IsTablet(_activity) || Util.IsTablet(_activity, _activity.Resources.DisplayMetrics)) ? Resource.Dimension.tablet_slidingmenu_width : Resource.Dimension.slidingmenu_width;
                _slidingMenu.ShadowWidthRes = Resource.Dimension.shadow_width;
                _slidingMenu.TouchModeAbove = TouchMode.Margin;
                // Menu_Open runs on every open and drives the profile icon, the timed refreshes
                // and the badges.
                _slidingMenu.Opened += Menu_Open;
                // The header comes first because it finds linearlistlayout and txtIconChat, which
                // the list step uses. The footer is inflated next so AddMenuLayout can append it
                // after the list it builds.
                InitialiZeHeaderViews();
                InitializeFooterViews();
                AddMenuLayout();
                Util.GetNavigationBarSize(Android.App.Application.Context);


                // The switch-app flag is consumed after the menu has been built once.
                if (Utils.IsLauncherApp() && AppSplachActivity.isSwitchApp)
                {
                    AppSplachActivity.isSwitchApp = false;
                }
            }
            catch (Exception e)
            {
                // The stack trace goes to the console, and only the exception message reaches the
                // user, as a toast.
                Console.WriteLine("Exception stackTrace3: " + e.StackTrace);
                Toast.MakeText(_activity, "base activity screen" + e.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Runs on every menu open. It fetches participant info again, so a changed picture or name
        /// appears on the next open.
        /// </summary>
        void SetProfileButtonUI()
        {
            try
            {
                var mInfo = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);
                // When participant info is unavailable, the icon keeps its previous state and
                // handlers.
                if (mInfo == null)
                {
                    return;
                }

                // Handlers are removed first so repeated menu opens do not attach ProfileIconClick
                // more than once.
                iconProfile.Click -= ProfileIconClick;
                txtIconProfile.Click -= ProfileIconClick;

                // A picture URL selects the image view. Without one, the text icon is shown and
                // styled from branding.
                if (mInfo.IconUrl.IsValidString())
                {
                    iconProfile.Visibility = ViewStates.Visible;
                    txtIconProfile.Visibility = ViewStates.Gone;
                    // Glide loads the URL asynchronously into the image view, cropped to a circle,
                    // and shows the bundled logo until the image arrives.
                    Glide.With(_activity)
                        .Load(mInfo.IconUrl)
                        .Apply(RequestOptions.CircleCropTransform())
                        .Placeholder(Resource.Drawable.new_logo)
                        .Into(iconProfile);

                    iconProfile.Click += ProfileIconClick;
                }
                else
                {
                    iconProfile.Visibility = ViewStates.Gone;
                    txtIconProfile.Visibility = ViewStates.Visible;
                    txtIconProfile.Click += ProfileIconClick;

                    // Initials are drawn only when branding exists and both names are present;
                    // without branding the text icon keeps its layout defaults.
                    if (customBranding != null)
                    {
                        // Example: when FirstName and LastName are both present,
                        // Utils.GetNameInitials supplies the initials, drawn bold at 14 dip. A
                        // blank last name takes the glyph branch at 27 dip instead.
                        if (!string.IsNullOrWhiteSpace(mInfo.FirstName) && !string.IsNullOrWhiteSpace(mInfo.LastName))
                        {
                            string initials = Utils.GetNameInitials(mInfo.FirstName, mInfo.LastName);
                            txtIconProfile.Text = initials;
                            // Initials use the primary background colour on a circle of the
                            // primary font colour. This reverses the header strip, whose
                            // background is PrimaryBackgroundColor.
                            txtIconProfile.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                            txtIconProfile.SetTextSize(Android.Util.ComplexUnitType.Dip, 14);
                            txtIconProfile.SetTypeface(FontFactory.GetFontBold(_activity), TypefaceStyle.Normal);

                            Color color = Color.ParseColor(customBranding.PrimaryFontColor);
                            // The oval turns the text view into a filled circle. Its fill and its
                            // 1-pixel stroke are the same colour.
                            GradientDrawable shape = new GradientDrawable();
                            shape.SetShape(ShapeType.Oval);
                            shape.SetCornerRadius(100);
                            shape.SetColor(color);
                            shape.SetStroke(1, color);
                            txtIconProfile.Background = shape;
                        }
                        else
                        {
                            // Without both names a glyph is shown. Its code only draws as an icon
                            // with the icon typeface set two lines below.
                            txtIconProfile.Text = "\uf2bd";
                            txtIconProfile.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                            txtIconProfile.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                            txtIconProfile.SetTextSize(Android.Util.ComplexUnitType.Dip, 27);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception stackTrace5: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Opens the profile screen from either profile icon; SetProfileButtonUI wires both icons
        /// to this one handler.
        /// </summary>
        void ProfileIconClick(object sender, EventArgs e)
        {
            try
            {
                // Clearing highlights also resets the saved selection, so no row is highlighted
                // when a menu is rebuilt after the profile visit.
                RemovebackgroundforItems();
                // After a profile launch has started, the text icon no longer responds to taps.
                txtIconProfile.Clickable = false;
                Intent profileResult = new Intent(_activity, typeof(ProfileListActivity));

                // The toast only prompts the user; the profile screen opens in every case.
                if (myParticipantDetail == null && _applicationInfo.authenticationMode == "AutoCreateUsernameAndPassword" && !_applicationInfo.AskForParticipantDetailsUponRegistration)
                {
                    Toast.MakeText(_activity, "Please update your profile...", ToastLength.Short).Show();
                }
                _activity.StartActivity(profileResult);
                // slide1 and slide2 are the enter and exit animations used for most screen changes
                // from this menu.
                _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
            }
            catch (Exception we)
            {
                Console.WriteLine("Exception stackTrace6: " + we.StackTrace);
            }
        }

        /// <summary>
        /// Looks up the header views in the activity layout, wires the logo and chat clicks, and
        /// paints the header with the branding colours.
        /// </summary>
        void InitialiZeHeaderViews()
        {
            // These containers belong to the activity's own layout, not to the inflated menu list.
            linearlistlayout = _activity.FindViewById<LinearLayout>(Resource.Id.listLayout);
            linearFirstLayout = _activity.FindViewById<LinearLayout>(Resource.Id.linearFirstLayout);
            linearHeaderLayout = _activity.FindViewById<LinearLayout>(Resource.Id.linearHeaderLayout);

            txtIconChat = _activity.FindViewById<TextView>(Resource.Id.txticonChat);

            // The chat badge view is a ConstraintLayout; it is hidden a few lines below.
            txtIconChatCounter = _activity.FindViewById<ConstraintLayout>(Resource.Id.chatIconCounterRocketMessage);

            // Assigning the static here makes the current activity's view the one that every
            // helper uses.
            txtIconProfile = _activity.FindViewById<TextView>(Resource.Id.txtIconProfile);

            imgLogoIcon = _activity.FindViewById<ImageView>(Resource.Id.imgLogoIcon);
            loadingIcon = _activity.FindViewById<ImageView>(Resource.Id.loading);

            menu_frame = _activity.FindViewById<FrameLayout>(Resource.Id.menu_frame);

            iconProfile = _activity.FindViewById<ImageView>(Resource.Id.icon_profile);

            // Event id 0 means no event is selected, so no loading icon is shown.
            loadingIcon.Visibility = (_eventId == 0) ? ViewStates.Gone : ViewStates.Visible;
            txtIconChatCounter.Visibility = ViewStates.Gone;

            // The logo handler clears the highlight and the saved selection before it navigates.
            imgLogoIcon.Click += (sender, e) =>
           {
               try
               {
                   RemovebackgroundforItems();

                   // From the forms entry screen the logo leads to the brand screen; from anywhere
                   // else it leads to the start page.
                   if (_activity.GetType() != typeof(FormsEntryActivity))
                   {
                       // Util.NavigateStartPage builds the start page intent from four empty
                       // strings.
                       _activity.StartActivity(Util.NavigateStartPage(_activity, "", "", "", ""));
                   }
                   else
                   {
                       _activity.StartActivity(typeof(BrandActivity));
                   }
                   _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
               }
               catch (Exception ef)
               {
                   Console.WriteLine("Exception stackTrace2: " + ef.StackTrace);
                   Toast.MakeText(_activity, "TOast on Logo CLick " + ef.Message, ToastLength.Short).Show();
               }

           };

            // The network check comes before any other work, so an offline tap only shows a toast.
            txtIconChat.Click += (object sender, EventArgs e) =>
            {
                if (Networking.IsNetworkAvailable(_activity))
                {
                    RemovebackgroundforItems();
                    // The click already runs on the UI thread, and RunOnUiThread runs its action
                    // at once when called from that thread.
                    _activity.RunOnUiThread(() =>
                    {
                        // Participant info is fetched again, so a name added since the helper was
                        // built lets chat open.
                        myParticipantDetail = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);

                        // Chat requires a first and last name; otherwise the no-profile screen is
                        // shown.
                        if (myParticipantDetail != null && myParticipantDetail.FirstName.IsValidString() && myParticipantDetail.LastName.IsValidString())
                        {
                            _activity.StartActivity(typeof(ChatWebActivity));
                            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                            return;
                        }
                        _activity.StartActivity(typeof(ChatNoProfile));
                        _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                    });
                }
                else
                {
                    Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.network_notavailable), ToastLength.Short).Show();
                }
            };


            // customBranding must be set by now; a null theme throws here and is caught in
            // OnCreateHelper.
            menu_frame.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));
            // The chat glyph code only draws as an icon with the icon typeface set two lines
            // below.
            txtIconChat.Text = "\uf0e6";
            txtIconChat.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
            txtIconChat.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);


            // The menu body takes the menu background colour, and the header strip takes the
            // primary background colour.
            linearFirstLayout.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));
            linearHeaderLayout.SetBackgroundColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
            // When branding has a logo URL, Glide loads it with the bundled logo as placeholder.
            // Otherwise the bundled logo is set as the view's background.
            if (customBranding.LightModeLogoUrl.IsValidString())
            {
                Glide.With(_activity)
                        .Load(customBranding.LightModeLogoUrl)
                        .Placeholder(Resource.Drawable.new_logo)
                        .Into(imgLogoIcon);
            }
            else
            {
                imgLogoIcon.Background = ContextCompat.GetDrawable(_activity, Resource.Drawable.new_logo);
            }

        }

        /// <summary>
        /// Dialog-style callback that takes the tapped flag. True opens the profile screen with the
        /// slide animation; false does nothing.
        /// </summary>
        public void UnknownErrorHandle(bool isClick)
        {
            if (isClick)
            {
                Intent profileResult = new Intent(_activity, typeof(ProfileListActivity));
                _activity.StartActivity(profileResult);
                _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
            }
        }
        /// <summary>
        /// Inflates the footer, wires its change-event, powered-by and licence actions, and paints
        /// it with branding. _applicationInfo and customBranding must both be set, or it throws
        /// into OnCreateHelper's catch.
        /// </summary>
        void InitializeFooterViews()
        {
            // The footer is inflated without a parent and added to the list later by
            // AddMenuLayout.
            footerView = ((LayoutInflater)_activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.footerLayout, null);
            // Every footer lookup runs on the inflated footerView, not on the activity, because
            // the footer is not attached yet.
            relativeChangeEvent = footerView.FindViewById<LinearLayout>(Resource.Id.relativeChangeEvent);
            FooterView = footerView.FindViewById<LinearLayout>(Resource.Id.footerView);
            Addnewevent = footerView.FindViewById<Android.Widget.TextView>(Resource.Id.addnewevent);
            ChangeApp = footerView.FindViewById<Android.Widget.TextView>(Resource.Id.changeApp);
            txtIconChangeEvent = footerView.FindViewById<TextView>(Resource.Id.txticonChaneEvent);
            txtChangeApp = footerView.FindViewById<TextView>(Resource.Id.txticonChaneApp);
            mTxtLicenceDetails = footerView.FindViewById<TextView>(Resource.Id.mTxtLicenceDetails);

            poweredByContainer = footerView.FindViewById<LinearLayout>(Resource.Id.poweredByContainer);
            poweredBy = footerView.FindViewById<ImageView>(Resource.Id.powered_by);

            // Change-event tap: clears highlights, clears the deep-link flag, then opens the
            // add-event screen.
            relativeChangeEvent.Click += (object sender, EventArgs e) =>
            {
                RemovebackgroundforItems();
                Utils.FromFireBaseDeepLink = false;
                // The refresh timer is stopped and the language reset before switching events, so
                // a pending refresh does not act on the event being left.
                runoncet1?.Stop();
                LocaleHelper.changeLanguage(null);
                _activity.StartActivity(typeof(AddEventActivity));
                _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
            };


            // The powered-by image opens a fixed web address through an ActionView intent, which
            // Android hands to a browser or other viewer.
            poweredBy.Click += delegate
            {
                var uri = Android.Net.Uri.Parse("https://poweredby.example/");
                Intent intent = new Intent(Intent.ActionView, uri);
                _activity.StartActivity(intent);
            };


            // The application flag alone decides whether the powered-by image is shown.
            if (_applicationInfo.DisplayPoweredByRenleDex)
                poweredBy.Visibility = ViewStates.Visible;
            else
                poweredBy.Visibility = ViewStates.Gone;

            // Hidden by default; only the ShowLicenceLink block below can show it.
            mTxtLicenceDetails.Visibility = ViewStates.Gone;
            // Glyph codes for the change-event and change-app icons. Each is paired with the icon
            // typeface on the next line.
            txtIconChangeEvent.Text = "\uf0ec";
            txtIconChangeEvent.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconChangeEvent.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtChangeApp.Text = "\uf08b";
            txtChangeApp.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtChangeApp.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            ChangeApp.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            ChangeApp.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));

            Addnewevent.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            Addnewevent.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));

            // The footer, the change-event row and the powered-by strip all take the menu
            // background, so the footer matches the list above it.
            FooterView.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));
            relativeChangeEvent.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));
            poweredByContainer.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));

            // The light artwork is set first as the default for dark menu backgrounds.
            poweredBy.SetImageResource(Resource.Drawable.Light_PoweredBy);
            // The dark artwork is used on light menu backgrounds and the light artwork on dark
            // ones.
            if (!Util.IsColorDark(Color.ParseColor(customBranding.MenuBackgroundColor)))
            {
                poweredBy.SetImageResource(Resource.Drawable.Dark_PoweredBy);
            }

            // The click handler and the visibility are set only in this branch. With the flag off,
            // the link stays hidden and has no handler.
            if (Utils.ShowLicenceLink)
            {
                mTxtLicenceDetails.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
                mTxtLicenceDetails.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
                mTxtLicenceDetails.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                // The handler opens the bundled licence PDF through OpenLicencePDFfile.
                mTxtLicenceDetails.Click += (object s, EventArgs e) =>
                {
                    OpenLicencePDFfile();
                };

                mTxtLicenceDetails.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Refreshes the dialogue badge from a background task. It uses the cached unread count
        /// when that count is recent and positive, and otherwise falls back to DialogData.
        /// </summary>
        void UpdateDialogueCount()
        {
            Task.Run(async () =>
            {
                try
                {
                    DateTime currentTime = DateTime.UtcNow;
                    // The request-time record is keyed by event id. Result blocks this worker
                    // thread, not the UI thread.
                    RequestedTimeUtility Timerequest = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId).Result;

                    // Cached unread counts are trusted only within 15 minutes of the last
                    // notification request; after that, or when no request time is recorded, the
                    // notifications are fetched again.
                    if (Timerequest != null && ((currentTime - Timerequest.LastNotificationRequestTime).TotalMinutes <= 15))
                    {
                        // Example: with the last request 10 minutes ago and 3 unread items, the
                        // badge shows 3. The same request time with 0 unread, or a request 20
                        // minutes ago, calls DialogData instead.
                        int pendingCount = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetUnreadItemsCount(_eventId);

                        // A count of zero may come from an out-of-date cache, so it triggers a
                        // fetch. A positive count is shown directly.
                        if (pendingCount > 0)
                        {
                            // SetDialogueCount moves the label change to the UI thread, so calling
                            // it from this task is allowed.
                            SetDialogueCount(pendingCount);
                        }
                        else
                        {
                            DialogData();
                        }
                    }
                    else
                    {
                        DialogData();
                    }
                }
                catch (Exception e1)
                {

                    System.Console.WriteLine("Exception stackTrace7: " + e1.StackTrace);
                }
            });
        }

        /// <summary>
        /// Fetches the current event's notifications from the server on a worker task, then reads
        /// the unread count from the local database and shows it.
        /// </summary>
        void DialogData()
        {
            Task.Run(async () =>
            {
                try
                {
                    // The event id is sent as a string, together with the token read when the
                    // helper was built.
                    var _notifications =
                        await RenleDex.Standard.Api.DialogueAPI.GetInstance(Util.DBManagerParams).GetNotifications(_authToken, Convert.ToString(_eventId));


                    // The badge is updated only when the server returns at least one notification.
                    // An empty or null reply leaves the previous count on screen.
                    if (_notifications != null && _notifications.Any())
                    {
                        // The count comes from the database after the fetch returns, not from the
                        // reply itself.
                        int pendingCount = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetUnreadItemsCount(_eventId);
                        // The count is read on the background thread, but the label may only be
                        // changed on the UI thread.
                        _activity.RunOnUiThread(() =>
                        {
                            try
                            {
                                SetDialogueCount(pendingCount);
                            }
                            catch (Exception e1)
                            {
                                System.Console.WriteLine("Exception stackTrace8: " + e1.StackTrace);
                            }
                        });
                    }
                }
                catch (Exception e1)
                {
                    Console.WriteLine("Exception stackTrace11: " + e1.StackTrace);
                }

            });
        }

        /// <summary>
        /// Handler for the sliding menu's Opened event, subscribed in OnCreateHelper. It updates
        /// the profile icon and runs the timed refresh and event-code checks unless the push flag
        /// is set. It then updates the chat badge, the dialogue count and the check-in row.
        /// </summary>
        async void Menu_Open(object sender, EventArgs e)
        {
            // The profile icon is updated before the first await, so it changes as soon as the
            // menu opens.
            SetProfileButtonUI();

            AndroidSecureStorage dataStore = AndroidSecureStorage.GetInstance();
            // A push can mark the app data as changed. In that case the time-based refresh is
            // skipped once and the flag is cleared, so the next open goes back to the normal
            // timing.
            bool _isActiveAppDataChangedDueToPush = Convert.ToBoolean(await
                  dataStore.GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefereshMenuOnPush")));

            if (_isActiveAppDataChangedDueToPush == false)
            {
                // Example: with a stored refresh of 13:40, an open at 13:46 gives a gap of 6
                // minutes, over 5, so a refresh is scheduled. An open at 13:44 gives 4 minutes and
                // nothing happens.
                CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);
                // A refresh is considered only after more than five minutes since the last
                // successful one. CheckTimer writes LastRefreshMenuTime back to storage but does
                // not update this field, so the gap keeps growing until the helper is rebuilt.
                if ((CurrentTime - LastRefreshMenuTime).TotalMinutes > 5)
                {
                    // Only one pending refresh timer exists at a time. The timer is static, so a
                    // timer scheduled by one activity's helper also holds off the others until it
                    // has fired.
                    if (runoncet1 == null || runoncet1.Enabled == false)
                    {
                        // The delay is picked at random between the two Utils bounds, so many
                        // devices opening the menu together do not all call the server at the same
                        // moment.
                        int timeintervalRandom = new Random().Next(Utils.MinRefereshWindowMS, Utils.MaxRefereshWindowMS);

                        // The Elapsed handler runs on a thread-pool thread, and CheckTimer starts
                        // its own tasks from there.
                        runoncet1 = new System.Timers.Timer(timeintervalRandom);
                        runoncet1.Elapsed += delegate
                        {
                            CheckTimer();
                        };
                        // With AutoReset off the timer fires once and then reports Enabled false,
                        // which lets the check above schedule a new one on a later open.
                        runoncet1.AutoReset = false;
                        runoncet1.Start();
                    }
                }

                // The long-refresh time is read from storage on every open, not taken from the
                // field set in OnCreateHelper.
                string LastLongRefreshMenuTime1 = await dataStore.GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime"));
                // This reads the value written by CheckForEventCodeChanged. That value is written
                // only after a successful event-code lookup, so failed lookups keep the check due.
                LastLongRefreshMenuTime = Convert.ToDateTime(LastLongRefreshMenuTime1, fmt);
                // The event-code check runs on a longer gap than the menu refresh: more than ten
                // minutes against more than five.
                if ((CurrentTime - LastLongRefreshMenuTime).TotalMinutes > 10)
                {
                    // Example: with the last check at 13:00, an open at 13:11 is 11 minutes later,
                    // over 10, so the event code is checked. The method is async void, so this
                    // call returns at its first await and is not waited on.
                    CheckForEventCodeChanged();
                }
            }
            else
            {
                // The flag is cleared here, so only the first open after a push skips the timed
                // checks.
                dataStore.SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefereshMenuOnPush"), Convert.ToString(false));
            }
            // The chat badge is refreshed only when messaging is enabled both for the app and for
            // the current event; the same pair of flags controls whether the chat icon is shown in
            // List.
            if (_applicationInfo.EnableMessaging && _currentEventInfo?.EnableMessaging == true)
            {
                // The chat badge update is awaited before the dialogue count and check-in updates
                // start.
                await HandleRedIcon();
            }
            // These two run on every open, including the open that only cleared the push flag.
            UpdateDialogueCount();
            CheckForSelfCheckedIn();
        }

        /// <summary>
        /// Shows or hides the header chat badge from the result of EventHelper.unreadCountAsync,
        /// called with an empty string and 0.
        /// </summary>
        public async Task HandleRedIcon()
        {
            // The badge is hidden first and shown only when there are unread messages, so a failed
            // or false check leaves it hidden rather than stale.
            txtIconChatCounter.Visibility = ViewStates.Gone;
            if (await EventHelper.unreadCountAsync("", 0))
            {
                txtIconChatCounter.Visibility = ViewStates.Visible;
            }
        }


        /// <summary>
        /// Background refresh started by the one-shot timer. The outer try only covers starting the
        /// task; the work itself and its failures are handled inside the task.
        /// </summary>
        public void CheckTimer()
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The refresh does nothing when there is no network, no valid app id, no
                        // database for the app, no token or no current event. In those cases
                        // nothing is written, so the next open tries again.
                        if (Networking.IsNetworkAvailable(_activity))
                        {
                            // Example: an _appId of 0, or an app id with no database, ends the
                            // refresh here without writing anything.
                            if (_appId >= 1 && DBFactory.IsDBExistsForAppId(_appId))
                            {
                                if (_authToken.IsValidString())
                                {
                                    // The event code is read again here because the code in
                                    // storage may have changed since this helper was built.
                                    eventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;
                                    // The event fetch and the side tasks below start only when an
                                    // event is selected.
                                    if (_eventId > 0)
                                    {

                                        Task.Run(async () =>
                                        {
                                            try
                                            {
                                                // The event is fetched with the token and the event
                                                // code read just above.
                                                AllEvents responseEvent = await EventsAPI.GetInstance(Util.DBManagerParams).GetCurrentEventInformation(_authToken, eventCode);

                                                // A null reply does nothing: no refresh time is
                                                // written, so the next open tries again.
                                                if (responseEvent != null)
                                                {
                                                    // A live event gets its group selection, language,
                                                    // refresh time and check-in flag updated. An
                                                    // archived or deleted event instead clears its
                                                    // reminders and shows a dialog whose OK button runs
                                                    // HandleClicked.
                                                    if (responseEvent.Id > 0 && !responseEvent.IsArchived && !responseEvent.IsDeleted)
                                                    {
                                                        if (responseEvent.EnableGroupSelectionOnAppLevel)
                                                        {
                                                            // A non-empty result means the participant's group
                                                            // choices need attention, so the group selection
                                                            // screen is opened with MenuRefresh set.
                                                            List<GroupSelections> result = await EventHelper.ManageGroupSelection(_appId, _authToken, responseEvent.Id, _currentEventInfo.GroupSelectionLastModifiedDate);
                                                            if (result != null && result.Any())
                                                            {
                                                                _activity.RunOnUiThread(() =>
                                                                {
                                                                    Intent groupSelectionIntent = new Intent(_activity, typeof(GroupSelectionActivity));
                                                                    groupSelectionIntent.PutExtra("MenuRefresh", true);
                                                                    _activity.StartActivity(groupSelectionIntent);
                                                                    _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                                                                });
                                                            }
                                                        }
                                                        // The app language follows the language code the
                                                        // server returns for the event.
                                                        LocaleHelper.changeLanguage(responseEvent.LanguageCode);

                                                        fmt = new CultureInfo("en-US").DateTimeFormat;
                                                        // LastRefreshMenuTime is written only after a
                                                        // successful event fetch, so a failed call leaves
                                                        // the refresh due on the next open.
                                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", fmt));

                                                        // The check-in flag is stored per event under
                                                        // IsCheckIn; CheckForSelfCheckedIn reads it back to
                                                        // choose between the check-in row and the checked-in
                                                        // label.
                                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(responseEvent.Id), "IsCheckIn"), Convert.ToString(responseEvent.IsCheckedIn));
                                                        // Participant groups are updated from the fetched
                                                        // event after the check-in flag is stored.
                                                        EventHelper.UpdateParticipantGroups(responseEvent);
                                                    }
                                                    else if (responseEvent.IsArchived || responseEvent.IsDeleted)
                                                    {
                                                        // The stored program-reminders value for that event
                                                        // is set to "0".
                                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, responseEvent.Id.ToString(), "MyProgramReminders"), "0");
                                                        // This dialog is shown from a worker thread, not
                                                        // through RunOnUiThread like the other UI calls in
                                                        // this method.
                                                        DialogHelper.ShowSuccessMsg(_activity, _activity.Resources.GetString(Resource.String.Ok), _activity.Resources.GetString(Resource.String.eventArchivedMessage), HandleClicked);
                                                    }
                                                }

                                            }
                                            catch (Exception e1)
                                            {
                                                Console.WriteLine("Exception stackTrace9: " + e1.StackTrace);
                                            }
                                        });

                                        // Analytics, gamification sync, notification fetch and
                                        // token renewal each run as their own task, so one failure
                                        // or slow call does not hold up the others. Only the event
                                        // fetch and gamification sync catch their own errors.
                                        Task.Run(async () =>
                                        {
                                            await AnalyticsClient.Instance.PushData(_authToken);
                                        });

                                        Task.Run(async () =>
                                        {
                                            try
                                            {
                                                // Points are synced only for events with
                                                // gamification enabled.
                                                if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                                                {
                                                    await GamificationClass.Instance.SyncPointsToServer(_authToken, _eventId);
                                                }
                                            }
                                            catch (Exception e1)
                                            {
                                                Console.WriteLine("Exception stackTrace10: " + e1.StackTrace);
                                            }
                                        });

                                        // DialogData starts its own task, so the notification
                                        // fetch also runs alongside the others.
                                        DialogData();

                                        Task.Run(async () =>
                                        {
                                            // ChatHelperDroid renews the chat token only when it
                                            // has expired.
                                            await ChatHelperDroid.GetNewFirebaseTokenIfExpired();
                                        });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        Console.WriteLine("Exception stackTrace12: " + e1.StackTrace);
                    }
                });
            }
            catch (Exception e1)
            {
                Console.WriteLine("Exception stackTrace13: " + e1.StackTrace);
            }
        }

        /// <summary>
        /// Checks whether the stored event's access code still matches an event on the server.
        /// Menu_Open calls it without waiting and it is async void, so its effects arrive after the
        /// open has moved on.
        /// </summary>
        async void CheckForEventCodeChanged()
        {
            // Without a network or a token, nothing is checked and LastLongRefreshMenuTime is not
            // written, so the next open after ten minutes tries again.
            if (Networking.IsNetworkAvailable(_activity))
            {
                if (_authToken.IsValidString())
                {
                    // This local eventCode hides the field of the same name and is read from
                    // storage again.
                    string eventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;
                    if (_eventId >= 1)
                    {
                        // The event is reloaded from the local list so that
                        // RequiresApplicationCode and EventCode reflect the latest stored copy;
                        // the field is replaced for the rest of this helper.
                        _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;

                        try
                        {
                            if (_currentEventInfo != null)
                            {
                                // The live-stream info is attached to the replacement event
                                // object, so later video taps use the stored stream settings.
                                _currentEventInfo.LiveStreamingDto = await EventSQLClient.GetInstance(Util.DBManagerParams).GetLiveStreamingInfoForEvent(_currentEventInfo.Id);

                                // Only events that require an application code are checked. Other
                                // events are left alone.
                                if (_currentEventInfo.RequiresApplicationCode)
                                {
                                    // A stored event without a code is treated as having changed
                                    // mode, so the visited entry and the stored code are removed
                                    // and the user is sent to add an event.
                                    if (_currentEventInfo.EventCode.IsValidString())
                                    {
                                        try
                                        {
                                            // The event is looked up by the stored code, and the
                                            // continuation runs once the lookup task has finished.
                                            await EventsAPI.GetInstance(Util.DBManagerParams).GetEventByEventCode(_authToken, eventCode)
                                            .ContinueWith(taskGetEventByCode =>
                                            {
                                                // Reading Result rethrows if the lookup failed. The
                                                // exception then escapes this continuation and is
                                                // not caught by the surrounding try.
                                                AllEvents response = taskGetEventByCode.Result;
                                                DateTimeFormatInfo fmt = new CultureInfo("en-US").DateTimeFormat;
                                                // The long-refresh time is written before the reply
                                                // is examined, so any returned event, even one with
                                                // an Id below 1, restarts the ten-minute wait.
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime"), DateTime.Now.ToString("f", fmt));

                                                _activity.RunOnUiThread(() =>
                                                {
                                                    // A returned Id below 1 means the code no longer
                                                    // matches an event, so the user is told and the
                                                    // event is dropped through HandleClicked.
                                                    if (response.Id < 1)
                                                    {
                                                        DialogHelper.ShowSuccessMsg(_activity, "OK", _activity.Resources.GetString(Resource.String.eventcodechanged),
                                                            HandleClicked);
                                                    }
                                                });
                                            }
                                            );
                                        }
                                        catch (Exception e)
                                        {
                                            System.Console.WriteLine("Exception stackTrace14: " + e.StackTrace);
                                        }
                                    }
                                    else
                                    {
                                        // The Utils.selectedItemId entry is removed from the
                                        // visited events before the global code key is removed.
                                        Utils.visitedEvents.Remove(Utils.selectedItemId);
                                        SecureStorageWrapper.RemovePreferenceByKey("GlobalEventCode");
                                        // EventModeChanged touches views and starts a screen, so
                                        // it runs on the UI thread. The null-conditional skips it
                                        // when there is no activity.
                                        _activity?.RunOnUiThread(() => EventModeChanged());
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            System.Console.WriteLine("Exception stackTrace15: " + e.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the current event after its mode has changed: opens add-event, deletes the local
        /// event, resets the stored id and code, and resets the language.
        /// </summary>
        void EventModeChanged()
        {
            try
            {
                // The add-event screen is started before the local event is deleted and the stored
                // id and code are reset. If deletion throws, the screen has already been opened.
                _activity.StartActivity(typeof(AddEventActivity));
                _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);

                // Deletes the local event record with the id this helper holds.
                EventSQLClient.GetInstance(Util.DBManagerParams).DeleteEvent(_eventId);
                // An event id of "0" and an empty event code mark that no event is selected.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), "0");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), string.Empty);

                // A null language code resets the app language; the change-event footer tap does
                // the same reset.
                LocaleHelper.changeLanguage(null);
            }
            catch (Exception e1)
            {
                Console.WriteLine("Exception stackTrace16: " + e1.StackTrace);
            }
        }

        /// <summary>
        /// This runs as the callback of the archived-event and changed-code dialogs. It does
        /// nothing unless isClick is true.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            if (isClick)
            {
                try
                {
                    // The steps and their order match EventModeChanged: the screen first, then the
                    // deletion, the reset of the stored id and code, and the language reset.
                    _activity.StartActivity(typeof(AddEventActivity));
                    _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);

                    EventSQLClient.GetInstance(Util.DBManagerParams).DeleteEvent(_eventId);
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), "0");
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), string.Empty);

                    LocaleHelper.changeLanguage(null);
                }
                catch (Exception e1)
                {
                    Console.WriteLine("Exception stackTrace17: " + e1.StackTrace);
                }
            }
        }

        /// <summary>
        /// Adds the event menu, when there is one, and then the footer to the activity's list
        /// container, then hides the loading icon.
        /// </summary>
        public void AddMenuLayout()
        {
            try
            {
                // Menu items are added only when an event is selected. With no event, only the
                // footer is added, and the loading icon is hidden in both cases.
                if (_currentEventInfo != null && _eventId > 0)
                {
                    // The event's language code is applied before the menu rows and labels are
                    // built.
                    LocaleHelper.changeLanguage(_currentEventInfo.LanguageCode);

                    // An index of 0 makes List show the event detail block and date.
                    linearlistlayout.AddView(List(0));
                }

                // Adding the footer after the menu keeps it at the bottom of the list container.
                linearlistlayout.AddView(footerView);
                loadingIcon.Visibility = ViewStates.Gone;
            }
            catch (Exception e1)
            {
                // A failure here leaves the loading icon as it was, and the container may be left
                // without its footer.
                Console.WriteLine("Exception stackTrace18: " + e1.StackTrace);
            }
        }

        /// <summary>
        /// Inflates and fills one menu view for the current event. The view is returned even when a
        /// step throws, so a failure gives a partly filled menu plus a toast with the error.
        /// </summary>
        public View List(int i)
        {
            // Inflated without a parent; AddMenuLayout adds it to the list container.
            View view = _activity.LayoutInflater.Inflate(Resource.Layout.lefterMenuList, null);
            try
            {

                string eventStartDateString = string.Empty;
                string eventEndDateString = string.Empty;
                string eventDateTimeTemp = string.Empty;

                // InitializeMenuItems must come first, because every later step reads the fields
                // it fills from this new view.
                InitializeMenuItems(view);


                if (_applicationInfo == null)
                {
                    // Loaded from the database when missing, because the row flags below read it.
                    _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;
                }

                // The dialogue badge shape depends only on the branding colours.
                ProvideOvalShapeToDialogueCounter();

                // The glyph codes are set here, and SetMenuItemsTypeFace later gives the views the
                // icon typeface they need.
                SetMenuFontAwesomeIcons();

                eventStartDateString = string.Empty;
                // A nullable date prints as an empty string when it has no value, so this check
                // skips events with no start date. DateTime.MinValue is also treated as no date.
                if (_currentEventInfo.StartDate.ToString().IsValidString())
                {
                    // Both date strings are only tested for emptiness. The text shown comes from
                    // DateTimeStandardFormatsHelper further down.
                    if (_currentEventInfo.StartDate.Equals(DateTime.MinValue))
                    {
                        eventStartDateString = string.Empty;
                    }
                    else
                    {
                        eventStartDateString = _currentEventInfo.StartDate.GetValueOrDefault().ToString("MMM dd");
                    }
                }
                eventEndDateString = string.Empty;
                // The end date goes through the same no-value and MinValue checks as the start
                // date.
                if (_currentEventInfo.EndDate.ToString().IsValidString())
                {
                    if (_currentEventInfo.EndDate.Equals(DateTime.MinValue))
                    {
                        eventEndDateString = string.Empty;
                    }
                    else
                    {
                        eventEndDateString = _currentEventInfo.EndDate.GetValueOrDefault().ToString("MMM dd, yyyy");
                    }
                }
                // The date line is shown only when both the start and the end date are known.
                if (string.IsNullOrEmpty(eventStartDateString) || string.IsNullOrEmpty(eventEndDateString))
                {
                    eventDateTimeTemp = string.Empty;
                    lbleventDate.Visibility = ViewStates.Gone;
                }
                else
                {
                    lbleventDate.Visibility = ViewStates.Visible;
                    // Equal start and end values use the same-day format; otherwise the range
                    // format is used. The comparison includes the time of day, so two different
                    // times on the same day still use the range format.
                    if (_currentEventInfo.StartDate.Equals(_currentEventInfo.EndDate))
                    {
                        eventDateTimeTemp = DateTimeStandardFormatsHelper.Instance.GetEventMenuSameDayDateTime(_currentEventInfo.StartDate.GetValueOrDefault());
                    }
                    else
                    {
                        eventDateTimeTemp = DateTimeStandardFormatsHelper.Instance.GetEventMenuMultiDayeDateTime(_currentEventInfo.StartDate.GetValueOrDefault(), _currentEventInfo.EndDate.GetValueOrDefault());
                    }

                }

                // The date, the name and the location are made focusable, so each can take focus
                // on its own.
                lbleventDate.Text = eventDateTimeTemp;
                lbleventDate.Focusable = true;
                // The event name is shown as given, without an empty check.
                lblEventname.Text = _currentEventInfo.Name;
                lblEventname.Focusable = true;

                // The location shows only City and stays hidden when no city is stored.
                lbleventLocation.Visibility = ViewStates.Gone;
                if (_currentEventInfo.City.IsValidString())
                {
                    lbleventLocation.Visibility = ViewStates.Visible;
                    lbleventLocation.Text = _currentEventInfo.City;
                    lbleventLocation.Focusable = true;
                }

                // Only logo URLs starting with "http" are loaded. Anything else falls back to the
                // calendar icon drawn on a branded circle.
                if (!string.IsNullOrEmpty(_currentEventInfo.ListLogoUrl) && _currentEventInfo.ListLogoUrl.StartsWith("http"))
                {
                    ImgEventIconUrl.Visibility = ViewStates.Visible;
                    ImgEventIconUrl.Focusable = true;
                    // The content description gives the logo the event name for accessibility
                    // services.
                    ImgEventIconUrl.ContentDescription = _currentEventInfo.Name;
                    mTxtCalenderIcon.Visibility = ViewStates.Invisible;
                    // Glide loads the logo as a circle with a bundled placeholder. The calendar
                    // glyph is made invisible but keeps its space.
                    Glide.With(_activity.BaseContext)
                        .Load(_currentEventInfo.ListLogoUrl)
                        .Apply(RequestOptions.CircleCropTransform())
                        .Placeholder(Resource.Drawable.building)
                        .Into(ImgEventIconUrl);
                }
                else
                {
                    GradientDrawable shape1 = new GradientDrawable();
                    shape1.SetShape(ShapeType.Oval);
                    shape1.SetCornerRadius(100);
                    // The circle and glyph colours are swapped depending on whether the primary
                    // background is dark, so the glyph always contrasts with its circle.
                    if (!Util.IsColorDark(Color.ParseColor(customBranding.PrimaryBackgroundColor)))
                    {
                        shape1.SetColor(Color.ParseColor(customBranding.PrimaryFontColor));
                        shape1.SetStroke(1, Color.ParseColor(customBranding.PrimaryFontColor));
                        mTxtCalenderIcon.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                    }
                    else
                    {
                        shape1.SetColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                        shape1.SetStroke(1, Color.ParseColor(customBranding.PrimaryBackgroundColor));
                        mTxtCalenderIcon.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                    }

                    mTxtCalenderIcon.SetBackgroundDrawable(shape1);
                    // Invisible, not Gone, keeps the logo's space, so both icon variants take up
                    // the same area.
                    ImgEventIconUrl.Visibility = ViewStates.Invisible;
                    mTxtCalenderIcon.Visibility = ViewStates.Visible;
                }

                // Colours, then typefaces, then search setup; all three only style or wire views
                // found by InitializeMenuItems.
                SetMenuItemsColors();

                SetMenuItemsTypeFace();

                SetUpSearchView();

                // The search row is hidden unless full-text search is enabled in Utils.
                if (!Utils.EnableFTS)
                {
                    relativeSearchView.Visibility = ViewStates.Gone;
                }

                relativeActivityFeed.Visibility = ViewStates.Gone;
                if (_applicationInfo.EnableActivityFeed && _currentEventInfo.EnableActivityFeeds)
                {
                    relativeActivityFeed.Visibility = ViewStates.Visible;
                }

                // Each row follows one event flag, and the social row is always hidden.
                relativeTicket.Visibility = (_currentEventInfo.IsParticipantQRVisible) ? ViewStates.Visible : ViewStates.Gone;
                relativeMyInformation.Visibility = (_currentEventInfo.EnableMyExtraInformation == true) ? ViewStates.Visible : ViewStates.Gone;
                relativeParticipant.Visibility = (_currentEventInfo.EnableParticipantList == true) ? ViewStates.Visible : ViewStates.Gone;
                relativePolls.Visibility = (_currentEventInfo.EnableDialogue == true) ? ViewStates.Visible : ViewStates.Gone;
                relativeProgram.Visibility = (_currentEventInfo.EnableProgram == true) ? ViewStates.Visible : ViewStates.Gone;
                relativeSocial.Visibility = ViewStates.Gone;
                relativeNotes.Visibility = (_currentEventInfo.EnableNotes == true) ? ViewStates.Visible : ViewStates.Gone;
                relativeImageGallery.Visibility = (_currentEventInfo.EnableImageArchive == true) ? ViewStates.Visible : ViewStates.Gone;
                relativeWebAccess.Visibility = (_currentEventInfo.EnableWebApp == true) ? ViewStates.Visible : ViewStates.Gone;

                // Also called here, not only in Menu_Open, so the check-in row is correct on the
                // first build, before any open.
                CheckForSelfCheckedIn();

                // Handlers are added with +=. Each call to List inflates new views, and only the
                // most recently built helper stays subscribed to the two static ChatStatus events.
                mRelativeCheckIn.Click += CheckInClick;
                relativeMyInformation.Click += MyInformationClick;
                relativeActivityFeed.Click += ActivityFeedClick;
                relativeTicket.Click += TicketClick;
                relativeProgram.Click += ProgramClick;
                relativeInformation.Click += InformationClick;
                relativeParticipant.Click += ParticipantClick;
                relativePolls.Click += PollsClick;
                relativeSettings.Click += SettingClick;
                relativeNotes.Click += NotesClick;
                relativeImageGallery.Click += ImageGalleryClick;
                relativeVideoLayout.Click += VideoLayoutClick;
                relativeWebAccess.Click += WebAccessClick;
                if (chatStatusHelper != null)
                {
                    VideoPlayerFloatingActivity.ChatStatus -= chatStatusHelper.WatchLiveChatClick;
                    PictureinPictureActivity.ChatStatus -= chatStatusHelper.WatchLiveChatClick;
                }
                // The static now points to this helper, so the next List call can unsubscribe it.
                chatStatusHelper = this;
                VideoPlayerFloatingActivity.ChatStatus += WatchLiveChatClick;
                PictureinPictureActivity.ChatStatus += WatchLiveChatClick;

                // Labels are set after the rows are wired. Each one uses the event's custom name
                // when there is one.
                SetMenuNames();

                txtIconChat.Visibility = ViewStates.Gone;
                // The chat icon needs messaging enabled both for the app and for the event.
                if (_applicationInfo.EnableMessaging && _currentEventInfo.EnableMessaging)
                {
                    txtIconChat.Visibility = ViewStates.Visible;
                }


                // The event dates are compared with today's date in UTC.
                DateTime date = DateTime.Now.ToUniversalTime();

                if (_currentEventInfo.RequireEventCheckIn)
                {
                    // Check-in is offered only from the start date through the end date, compared
                    // with today's UTC date. A missing date becomes DateTime.MinValue, which
                    // passes the start check and fails the end check.
                    if (_currentEventInfo.StartDate.GetValueOrDefault() <= date.Date)
                    {
                        // Example: an end date of 18:00 today is not before today's UTC midnight,
                        // so check-in is still offered on the last day. An end date of yesterday
                        // hides it.
                        if (_currentEventInfo.EndDate.GetValueOrDefault() >= date.Date)
                        {
                            // This status is kept per app under CheckInStatus, apart from the
                            // per-event IsCheckIn flag that CheckForSelfCheckedIn reads.
                            Task<string> getCheckInStatus = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "CheckInStatus"));
                            // A missing or unparsable stored status counts as not checked in.
                            bool.TryParse(getCheckInStatus.Result, out bool currentCheckedInStatus);
                            checkInContainer.Visibility = ViewStates.Visible;
                            checkInButton.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                            // SetButtonState reads the event list from the database to colour the
                            // button.
                            SetButtonState(checkInButton, currentCheckedInStatus);
                            // The handler captures currentCheckedInStatus. Once a check-in
                            // succeeds, later taps find it true and do nothing.
                            checkInButton.Click += async (object sender, EventArgs e) =>
                            {
                                // Tapping only checks in; once checked in the button only changes
                                // its look. The status is stored only after the server accepts it.
                                if (currentCheckedInStatus == false)
                                {
                                    try
                                    {
                                        if (Networking.IsNetworkAvailable(_activity))
                                        {
                                            // The server call runs only with a network. A false
                                            // reply leaves the status false and shows an error
                                            // toast.
                                            if (await APIClient.getInstance().SetCheckInStatus(_authToken, true /* because the user.Checkedin has to be set to true*/))
                                            {
                                                currentCheckedInStatus = true;
                                                SetButtonState((Button)sender, currentCheckedInStatus);
                                                // The stored status is the text "True", which
                                                // bool.TryParse reads back on the next build.
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "CheckInStatus"), currentCheckedInStatus.ToString());
                                            }
                                            else
                                            {
                                                Android.Widget.Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.settingErrorTitle), ToastLength.Short).Show();
                                            }
                                        }
                                        else
                                        {
                                            Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.network_notavailable), ToastLength.Short).Show();
                                        }
                                    }
                                    catch (Exception ef)
                                    {
                                        Console.WriteLine("Exception stackTrace23: " + ef.StackTrace);

                                    }
                                }
                            };
                        }
                    }
                }

                if (_currentEventInfo.EnableInformation)
                {
                    // The folder query is run on the thread pool and waited on here, so the menu
                    // is built with the folder rows already in place.
                    List<PinnedFolder> pinnedFoldersList =  Task.Run(() => EventSQLClient.GetInstance(Util.DBManagerParams).GetPinnedFoldersForEvent(_eventId)).GetAwaiter().GetResult();
                    // A null or empty folder list skips the loop, and the rows keep their layout
                    // state.
                    if (pinnedFoldersList != null && pinnedFoldersList.Any())
                    {
                        for (int j = 0; j < pinnedFoldersList.Count; j++)
                        {
                            RelativeLayout relativeInnerChild = new RelativeLayout(_activity);
                            // The Id starts at 1 rather than 0, and the next row's Below rule
                            // refers to it. ChangeSelectedItemBackground subtracts one from this
                            // value to find the row in relLayPinnedFolders.
                            relativeInnerChild.Id = j + 1;
                            // The folder's database Id is carried in Tag so the shared click
                            // handler can load the right folder; relativePinnedFolders_Click casts
                            // it back to int.
                            relativeInnerChild.Tag = pinnedFoldersList[j].Id;
                            relativeInnerChild.Background = ResourcesCompat.GetDrawable(_activity.Resources, Resource.Drawable.menu_bg, null);
                            RelativeLayout.LayoutParams pinnedRelativeLayoutParams =
                                new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)Util.DipToPixels(_activity, 50));
                            // The first pinned row hangs below the Information row and each later
                            // row hangs below the row added just before it, so the order of
                            // relLayPinnedFolders must match the order the rows are added.
                            if (j == 0)
                            {
                                pinnedRelativeLayoutParams.AddRule(LayoutRules.Below, relativeInformation.Id);
                            }
                            else
                            {
                                pinnedRelativeLayoutParams.AddRule(LayoutRules.Below, relLayPinnedFolders[j - 1].Id);
                            }

                            relativeInnerChild.LayoutParameters = pinnedRelativeLayoutParams;
                            relativeInnerChild.Click += relativePinnedFolders_Click;
                            // The row is added to the list before the next pass reads
                            // relLayPinnedFolders[j - 1], so this must stay inside the loop and
                            // ahead of the next pass.
                            relLayPinnedFolders.Add(relativeInnerChild);
                            TextView iconFolderTv = new TextView(_activity);
                            // The folder icon is stored as a hex string and converted to the glyph
                            // text for the icon typeface.
                            iconFolderTv.Text = TextCleaning.ConvertHexStringToString(pinnedFoldersList[j].Icon);
                            // Sizes are converted to pixels and applied in pixel units: 25 dip for
                            // the icon and 18 scalable pixels for the title.
                            iconFolderTv.SetTextSize(Android.Util.ComplexUnitType.Px, Util.DipToPixels(_activity, 25));
                            iconFolderTv.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.MenuFontColor));
                            iconFolderTv.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                            RelativeLayout.LayoutParams iconFolderTvLayoutParam = new RelativeLayout.LayoutParams(WindowManagerLayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            // The icon sits 25 dip from the left and the title 65 dip, which
                            // leaves room for the icon. The title is cut to one line with an
                            // ellipsis at the end.
                            iconFolderTvLayoutParam.LeftMargin = (int)(Util.DipToPixels(_activity, 25));
                            iconFolderTvLayoutParam.AddRule(LayoutRules.AlignParentLeft);
                            iconFolderTvLayoutParam.AddRule(LayoutRules.CenterVertical);
                            iconFolderTv.LayoutParameters = iconFolderTvLayoutParam;

                            // Folder Title
                            TextView folderTitleTv = new TextView(_activity);
                            folderTitleTv.Text = pinnedFoldersList[j].Name;
                            folderTitleTv.SetTextSize(Android.Util.ComplexUnitType.Px, Util.DipToScalablePixels(_activity, 18));
                            folderTitleTv.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
                            folderTitleTv.SetMaxLines(1);
                            folderTitleTv.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                            folderTitleTv.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                            RelativeLayout.LayoutParams folderTitleTvLayoutParam = new RelativeLayout.LayoutParams(WindowManagerLayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            folderTitleTvLayoutParam.LeftMargin = (int)(Util.DipToPixels(_activity, 65));
                            folderTitleTvLayoutParam.RightMargin = (int)(Util.DipToPixels(_activity, 25));
                            folderTitleTvLayoutParam.AddRule(LayoutRules.AlignParentLeft);
                            folderTitleTvLayoutParam.AddRule(LayoutRules.CenterVertical);
                            folderTitleTv.LayoutParameters = folderTitleTvLayoutParam;


                            relativeInnerChild.AddView(iconFolderTv);
                            relativeInnerChild.AddView(folderTitleTv);

                            // A separator view tinted with the menu font colour is added after
                            // each folder row.
                            View separatorView = new View(_activity);
                            separatorView.SetBackgroundColor(Android.Graphics.Color.ParseColor(customBranding.MenuFontColor));

                            // The rows go into the pinned container declared in the menu list
                            // layout.
                            relativePinned.AddView(relativeInnerChild);
                            relativePinned.AddView(separatorView);
                        }

                        // Information and its pinned folders are shown only when the event enables
                        // information and has at least one pinned folder. With no folders both
                        // keep their layout state.
                        relativeInformation.Visibility = ViewStates.Visible;
                        relativePinned.Visibility = ViewStates.Visible;
                    }
                    
                }
                else
                {
                    relativeInformation.Visibility = ViewStates.Gone;
                    relativePinned.Visibility = ViewStates.Gone;
                }

                relativeVideoLayout.Visibility = ViewStates.Gone;

                // The video row appears only when a live-stream start time exists; the
                // type-specific icon and label are chosen afterwards.
                if (_currentEventInfo.LiveStreamingDto != null)
                {
                    if (_currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc != null)
                    {
                        relativeVideoLayout.Visibility = ViewStates.Visible;
                        SetLiveStreamFontAwesomeIcons();
                    }
                }
                linearEventName.Tag = i;

                // Tapping the event name opens the about-event screen, with longitude, latitude,
                // address and name passed in a bundle.
                linearEventName.Click += (object sender, EventArgs e) =>
                {
                    RemovebackgroundforItems();

                    Intent aboutEventIntent = new Intent(_activity, typeof(AboutTheEventActivity));
                    Bundle b = new Bundle();
                    b.PutDouble("Long", _currentEventInfo.Longitude);
                    b.PutDouble("Lat", _currentEventInfo.Latitude);
                    b.PutString("Address", _currentEventInfo.Address);
                    b.PutString("Title", _currentEventInfo.Name);
                    aboutEventIntent.PutExtras(b);

                    _activity.StartActivity(aboutEventIntent);
                    _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                };

                // Index 0 forces the detail block and date visible. This overrides the hiding
                // above when dates are missing, so the date row can show with empty text.
                if (i == 0)
                {
                    EventToggle = true;
                    linearEventDetail.Visibility = ViewStates.Visible;
                    lbleventDate.Visibility = ViewStates.Visible;
                }
                else
                {
                    EventToggle = false;
                    linearEventDetail.Visibility = ViewStates.Gone;
                    lbleventDate.Visibility = ViewStates.Gone;
                }

                // The selection saved in Utils is applied again so the highlight survives
                // rebuilding the menu.
                ChangeSelectedItemBackground(Utils.menuItemClick);
            }
            catch (Exception e1)
            {
                // The stack trace goes to the console and the message to a toast; the partly built
                // view is still returned.
                Console.WriteLine("Exception stackTrace25: " + e1.StackTrace);
                Toast.MakeText(_activity, "Method List Error: " + e1.Message, ToastLength.Short).Show();
            }
            return view;
        }

        /// <summary>
        /// This is raised from the video screens and opens chat with the live-video origin.
        /// </summary>
        private void WatchLiveChatClick(string obj)
        {
            // Same flow as the header chat icon, except that the chat screen is told it was opened
            // from live video.
            if (Networking.IsNetworkAvailable(_activity))
            {
                RemovebackgroundforItems();
                _activity.RunOnUiThread(() =>
                {
                    myParticipantDetail = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);

                    if (myParticipantDetail != null && myParticipantDetail.FirstName.IsValidString() && myParticipantDetail.LastName.IsValidString())
                    {
                        Intent i = new Intent(_activity, typeof(ChatWebActivity));
                        // The origin is put as an sbyte, which selects the byte overload of
                        // PutExtra, so the chat screen must read it as a byte.
                        i.PutExtra("COME_FROM", (sbyte)ActivityEnums.LiveVideo);
                        _activity.StartActivity(i);
                        _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                        return;
                    }

                    _activity.StartActivity(typeof(ChatNoProfile));
                    _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                });
            }
            else
            {
                Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.network_notavailable), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Opens the QR scanner for web access when the camera is allowed. Otherwise it asks for
        /// the permission or sends the user to settings. The web-access row is highlighted in every
        /// case.
        /// </summary>
        void WebAccessClick(object sender, EventArgs e)
        {
            try
            {
                // The event code is read from storage on every tap, so a code changed elsewhere is
                // picked up.
                privateEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;

                if (_activity.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                {
                    Intent codeIntent = new Intent(_activity, typeof(QRScannerActivity));

                    // The scanner gets entity 0, the event id, no back-button override, the
                    // web-access flag and a title.
                    codeIntent.PutExtra("EntityId", 0);
                    codeIntent.PutExtra("EventId", _eventId);
                    codeIntent.PutExtra("OverrideBackButton", false);
                    codeIntent.PutExtra("WebAccess", true);
                    codeIntent.PutExtra("Title", _activity.Resources.GetString(Resource.String.webAccess));

                    // An empty stored event code marks a public event; a non-empty one is passed
                    // on as a private event code.
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        codeIntent.PutExtra("EventCode", string.Empty);
                        codeIntent.PutExtra("WebAccessModule", "PublicEvent");
                    }
                    else
                    {
                        codeIntent.PutExtra("EventCode", privateEventCode);
                        codeIntent.PutExtra("WebAccessModule", "PrivateEvent");
                    }
                    _activity.StartActivity(codeIntent);
                    _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                }
                else
                {
                    // When Android says a rationale should be shown, the user is sent to settings;
                    // otherwise the permission is requested with SCANNER_REQUEST.
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(_activity, Android.Manifest.Permission.Camera))
                    {
                        SettingHelper.GotoSetting(_activity, _activity.Resources.GetString(Resource.String.camerapermission));
                    }
                    else
                    {
                        List<string> permissions = new List<string>();

                        if (_activity.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                        {
                            permissions.Add(Android.Manifest.Permission.Camera);
                        }
                        // The result of this request comes back to the activity under
                        // SCANNER_REQUEST.
                        ActivityCompat.RequestPermissions(_activity, permissions.ToArray(), SCANNER_REQUEST);
                    }
                }
                // The row is highlighted after the launch or permission step, whether or not the
                // scanner opened.
                RemovebackgroundforItems();
                ChangeSelectedItemBackground(MenuItemClickType.WebAccess);
            }
            catch (Exception e1)
            {
                Console.WriteLine("Exception stackTrace20: " + e1.StackTrace);
            }
        }
        /// <summary>
        /// Opens the event's live stream. Each known type first checks the stream window against
        /// server time: outside the window a dialog explains the timing, and inside it the matching
        /// player starts.
        /// </summary>
        void VideoLayoutClick(object sender, EventArgs e)
        {
            try
            {
                if (Networking.IsNetworkAvailable(_activity))
                {
                    if (_currentEventInfo.LiveStreamingDto != null)
                    {
                        // A stream needs both a start time and a type; without either, the tap
                        // does nothing.
                        if (_currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc != null && _currentEventInfo.LiveStreamingDto.LiveStreamType != null)
                        {
                            // The server's UTC time is used rather than the device clock to decide
                            // whether the stream is active.
                            DateTime currentUTC = APIClient.getInstance().GetCurrentUtc().Result;

                            DateTime? startTimeUTC = _currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc;
                            DateTime? endTimeUTC = _currentEventInfo.LiveStreamingDto.LiveStreamingEndDateUtc;

                            // ToLower makes the match ignore case, so any casing of "youtube"
                            // takes this branch.
                            if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("youtube"))
                            {
                                VirtualMeetingItemStatus vmItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, currentUTC, endTimeUTC);
                                // Before the start or after the end, an info dialog is shown
                                // instead of the player.
                                if (vmItemStatus.Equals(VirtualMeetingItemStatus.NOT_ACTIVE_YET) || vmItemStatus.Equals(VirtualMeetingItemStatus.ALREADY_DONE))
                                {

                                    // The dialog text comes from
                                    // GetEventVirtualMeetingDateStringForRTMP for every type, not
                                    // only rtmp.
                                    string textTemp = GetEventVirtualMeetingDateStringForRTMP(vmItemStatus, startTimeUTC, currentUTC, endTimeUTC);

                                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                    builder.SetTitle("");
                                    builder.SetMessage(textTemp);
                                    // The OK button only closes the dialog.
                                    builder.SetPositiveButton("OK", (c, ev) =>
                                    {

                                    });
                                    builder.Create().Show();
                                }
                                else
                                {
                                    // The floating player gets program item "0", the meeting type,
                                    // the live origin and the stream data as its video URL.
                                    Intent meetingIntent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                    // ClearTop with ClearTask clears the task before the player
                                    // starts.
                                    meetingIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    meetingIntent.PutExtra("ProgramItemId", "0");
                                    meetingIntent.PutExtra("virtualmeetingType", "youtube");
                                    meetingIntent.PutExtra("ComesFrom", MuxVodType.Live.ToString());
                                    meetingIntent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    _activity.StartActivity(meetingIntent);
                                }
                            }
                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("hls"))
                            {
                                VirtualMeetingItemStatus vmItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, currentUTC, endTimeUTC);
                                if (vmItemStatus.Equals(VirtualMeetingItemStatus.NOT_ACTIVE_YET) || vmItemStatus.Equals(VirtualMeetingItemStatus.ALREADY_DONE))
                                {
                                    string textTemp = GetEventVirtualMeetingDateStringForRTMP(vmItemStatus, startTimeUTC, currentUTC, endTimeUTC);
                                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                    builder.SetTitle("");
                                    builder.SetMessage(textTemp);
                                    builder.SetPositiveButton("OK", (c, ev) =>
                                    {

                                    });
                                    builder.Create().Show();
                                }
                                else
                                {
                                    // The hls type opens the picture-in-picture player with only
                                    // the stream data as its URL.
                                    Intent meetingIntent = new Intent(_activity, typeof(PictureinPictureActivity));
                                    meetingIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    meetingIntent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    _activity.StartActivity(meetingIntent);
                                }

                            }
                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vimeo"))
                            {
                                VirtualMeetingItemStatus vmItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, currentUTC, endTimeUTC);
                                if (vmItemStatus.Equals(VirtualMeetingItemStatus.NOT_ACTIVE_YET) || vmItemStatus.Equals(VirtualMeetingItemStatus.ALREADY_DONE))
                                {

                                    string textTemp = GetEventVirtualMeetingDateStringForRTMP(vmItemStatus, startTimeUTC, currentUTC, endTimeUTC);

                                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                    builder.SetTitle("");
                                    builder.SetMessage(textTemp);
                                    builder.SetPositiveButton("OK", (c, ev) =>
                                    {

                                    });
                                    builder.Create().Show();
                                }
                                else
                                {
                                    Intent meetingIntent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                    meetingIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    meetingIntent.PutExtra("ProgramItemId", "0");
                                    meetingIntent.PutExtra("virtualmeetingType", "vimeo");
                                    meetingIntent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    meetingIntent.PutExtra("ComesFrom", MuxVodType.Live.ToString());
                                    _activity.StartActivity(meetingIntent);
                                }
                            }

                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vonage"))
                            {
                                // The vonage type requires a first and last name before the stream
                                // can open.
                                if (myParticipantDetail != null && !string.IsNullOrWhiteSpace(myParticipantDetail.FirstName) && !string.IsNullOrWhiteSpace(myParticipantDetail.LastName))
                                {
                                    VirtualMeetingItemStatus vmItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, currentUTC, endTimeUTC);

                                    if (vmItemStatus.Equals(VirtualMeetingItemStatus.NOT_ACTIVE_YET) || vmItemStatus.Equals(VirtualMeetingItemStatus.ALREADY_DONE))
                                    {

                                        string textTemp = GetEventVirtualMeetingDateStringForRTMP(vmItemStatus, startTimeUTC, currentUTC, endTimeUTC);

                                        AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                        builder.SetTitle("");
                                        builder.SetMessage(textTemp);
                                        builder.SetPositiveButton("OK", (c, ev) =>
                                        {

                                        });
                                        builder.Create().Show();
                                    }
                                    else
                                    {
                                        Intent meetingIntent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                        meetingIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                        meetingIntent.PutExtra("virtualmeetingType", "vonage");
                                        meetingIntent.PutExtra("ProgramItemId", "0");
                                        meetingIntent.PutExtra("ComesFrom", MuxVodType.Live.ToString());
                                        meetingIntent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                        _activity.StartActivity(meetingIntent);
                                    }

                                }
                                else
                                {
                                    // The profile prompt offers the profile screen, or a no button
                                    // that only closes the dialog.
                                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                    builder.SetMessage(_activity.GetString(Resource.String.needProfileSetup));
                                    builder.SetPositiveButton(_activity.GetString(Resource.String.UpdateProfile), (s, args) =>
                                    {
                                        _activity.StartActivity(typeof(ProfileListActivity));
                                    });
                                    builder.SetNegativeButton(_activity.GetString(Resource.String.no), (s, args) =>
                                    {
                                    });
                                    builder.Create().Show();
                                }
                            }

                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("rtmp"))
                            {


                                // The rtmp type takes its active window from the meeting details,
                                // not from the stream start and end dates. A missing details
                                // object throws here and is caught below.
                                EventVirtualMeetingDetails vmDetails = _currentEventInfo.LiveStreamingDto.VirtualMeetingDetails;

                                VirtualMeetingItemStatus vmItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(vmDetails.VirtualMeetingItemStartUTC, currentUTC, vmDetails.VirtualMeetingItemEndUTC);

                                if (vmItemStatus.Equals(VirtualMeetingItemStatus.NOT_ACTIVE_YET) || vmItemStatus.Equals(VirtualMeetingItemStatus.ALREADY_DONE))
                                {

                                    // The same details' start and end times are passed on to build
                                    // the dialog text.
                                    DateTime? startUTC1 = vmDetails.VirtualMeetingItemStartUTC;
                                    DateTime? endUTC1 = vmDetails.VirtualMeetingItemEndUTC;
                                    string textTemp = GetEventVirtualMeetingDateStringForRTMP(vmItemStatus, startUTC1, currentUTC, endUTC1);

                                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                    builder.SetTitle("");
                                    builder.SetMessage(textTemp);
                                    builder.SetPositiveButton("OK", (c, ev) =>
                                    {

                                    });
                                    builder.Create().Show();
                                }
                                else
                                {
                                    Intent meetingIntent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                    meetingIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    meetingIntent.PutExtra("virtualmeetingType", "rtmp");
                                    meetingIntent.PutExtra("ProgramItemId", "0");
                                    meetingIntent.PutExtra("ComesFrom", MuxVodType.Live.ToString());
                                    meetingIntent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    _activity.StartActivity(meetingIntent);
                                }

                            }

                            else
                            {
                                VirtualMeetingItemStatus vmItemStatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, currentUTC, endTimeUTC);

                                if (vmItemStatus.Equals(VirtualMeetingItemStatus.NOT_ACTIVE_YET) || vmItemStatus.Equals(VirtualMeetingItemStatus.ALREADY_DONE))
                                {
                                    string textTemp = GetEventVirtualMeetingDateStringForRTMP(vmItemStatus, startTimeUTC, currentUTC, endTimeUTC);

                                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                                    builder.SetTitle("");
                                    builder.SetMessage(textTemp);
                                    builder.SetPositiveButton("OK", (c, ev) =>
                                    {

                                    });
                                    builder.Create().Show();
                                }
                                else
                                {
                                    // Stream types not handled above open the generic meeting
                                    // screen with the raw stream data and access code.
                                    string eventcode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;
                                    // The generic screen receives the URL, type, base link, access
                                    // code, event id and event code under its own extra names.
                                    Intent meetingIntent = new Intent(_activity, typeof(VirtualMeetingHelperActivity));

                                    meetingIntent.PutExtra("MeetingUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    meetingIntent.PutExtra("MeetingType", _currentEventInfo.LiveStreamingDto.LiveStreamType);
                                    meetingIntent.PutExtra("MeetingUrlAdmin", _currentEventInfo.LiveStreamingDto.LiveStreamBaseLink);
                                    meetingIntent.PutExtra("MeetingCode", _currentEventInfo.LiveStreamingDto.LiveStreamingAccessCode);
                                    meetingIntent.PutExtra("GlobleEventId", _eventId);
                                    meetingIntent.PutExtra("GlobleEventcode", eventcode);

                                    _activity.StartActivity(meetingIntent);
                                }
                            }
                        }
                    }

                }
                else
                {
                    Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.network_notavailable), ToastLength.Short).Show();
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine("Exception stackTrace24: " + e1.StackTrace);
            }
        }
        void ImageGalleryClick(object sender, EventArgs e)
        {
            // RemovebackgroundforItems resets the saved selection to None, so it must run before
            // ChangeSelectedItemBackground records the new one. The image gallery opens without
            // the slide animation.
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.ImageGallery);
            _activity.StartActivity(typeof(ImageGalleryActivity));
        }
        void NotesClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Notes);
            _activity.StartActivity(typeof(NotesActivity));
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }
        /// <summary>
        /// The settings screen is started with the ClearTask flag on its intent.
        /// </summary>
        void SettingClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Setting);
            Intent intent = new Intent(_activity, typeof(SettingActivity));
            intent.SetFlags(ActivityFlags.ClearTask);
            _activity.StartActivity(intent);
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }
        void SocialClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Opens the dialogue screen after moving the highlight to the polls row.
        /// </summary>
        void PollsClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Polls);
            _activity.StartActivity(new Intent(_activity, typeof(DialogActivity)));
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        void ParticipantClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Participant);
            _activity.StartActivity(typeof(ParticipantActivity));
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        /// <summary>
        /// EnableMyProgram is copied into Utils before the information listing opens.
        /// </summary>
        void InformationClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Information);
            // The program setting is copied to a static before the screen opens, so the next
            // screen can read it from Utils.
            Utils.EnableMyProgram = _currentEventInfo.EnableMyProgram;
            _activity.StartActivity(typeof(InformationListingActivity));
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        /// <summary>
        /// The program screen opens with ClearTop and gets EnableMyProgram both as an extra and
        /// through Utils.
        /// </summary>
        void ProgramClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Program);
            Intent programIntent = new Intent(_activity, typeof(ProgramListingActivity));
            Utils.EnableMyProgram = _currentEventInfo.EnableMyProgram;
            programIntent.PutExtra("EnableProgram", _currentEventInfo.EnableMyProgram);
            programIntent.SetFlags(ActivityFlags.ClearTop);
            _activity.StartActivity(programIntent);
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        void TicketClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.Ticket);
            _activity.StartActivity(typeof(TicketActivity));
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        /// <summary>
        /// The activity feed opens with the ClearTask flag on its intent.
        /// </summary>
        void ActivityFeedClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.ActivityFeed);
            ChatHelperDroid chatHelperDroid = new ChatHelperDroid();

            Intent intent = new Intent(_activity, typeof(ActivityFeedActivity));
            intent.SetFlags(ActivityFlags.ClearTask);
            _activity.StartActivity(intent);
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        void MyInformationClick(object sender, EventArgs e)
        {
            RemovebackgroundforItems();
            ChangeSelectedItemBackground(MenuItemClickType.MyInformation);
            _activity.StartActivity(typeof(MyInformationActivity));
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        /// <summary>
        /// Opens one pinned folder. A single category opens its detail slide; zero or several
        /// categories open the folder's category list.
        /// </summary>
        void relativePinnedFolders_Click(object sender, EventArgs e)
        {
            RelativeLayout rel = (RelativeLayout)sender;
            if (rel != null)
            {
                RemovebackgroundforItems();
                // The selection is recorded in Utils, but no highlight is drawn here;
                // ChangeSelectedItemBackground draws it when List next rebuilds the menu.
                Utils.menuItemClick = MenuItemClickType.CustomFolder;
                // The row's Id is stored so ChangeSelectedItemBackground can find this row again.
                Utils.PinnedItemClick = rel.Id;
                // The folder is read from the database by the Id stored in the row's Tag.
                PinnedFolder pinnedFolder = EventSQLClient.GetInstance(Util.DBManagerParams).GetPinnedFolderItem(((int)rel.Tag));

                // The participant's group string restricts the categories to those this
                // participant's groups may see.
                string groupsText =   Task.Run(() =>ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, participantId)).GetAwaiter().GetResult();
                List<CustomCategoryItem> cats = new List<CustomCategoryItem>();
                if (pinnedFolder != null)
                {
                    // Categories come from the local database, filtered by folder, event and group
                    // string.
                    cats = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(pinnedFolder.Id, _eventId, groupsText);

                    if (cats != null)
                    {
                        // When nothing is cached, the categories are requested from the server and
                        // then read again from the database. An empty second read falls through to
                        // the list screen.
                        if (cats.Count == 0)
                        {
                            CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, Convert.ToString(_eventId));
                            cats = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(pinnedFolder.Id, _eventId, groupsText);
                        }

                        // Change for fowardng to Slide Detail Activity
                        if (cats.Count == 1)
                        {
                            try
                            {
                                var cat = cats[0];
                                Intent info = new Intent(_activity, typeof(InformationDetailsSlideActivity));
                                // subId is put as an int here, while the list screen below
                                // receives it as a string.
                                info.PutExtra("subId", pinnedFolder.Id);
                                info.PutExtra("IndexId", 1);
                                info.PutExtra("InfoTitle", cats[0].Name);
                                info.PutExtra("FromLeftMenu", true);
                                // A ContentType of "ExternalUrl" also passes the category's URL,
                                // "Normal" only sets the activity type, and any other value sets
                                // neither extra.
                                if (cat.ContentType == "ExternalUrl")
                                {
                                    info.PutExtra("ActivityType", "FolderExternalUrl");
                                    info.PutExtra("ExternalUrl", cats[0].ContentUrl);
                                }
                                else if (cat.ContentType == "Normal")
                                {
                                    info.PutExtra("ActivityType", "FolderNormal");
                                }
                                DateTime lastCustomCategoryFetchTime;
                                // The per-event request-time record also holds the last category
                                // request time.
                                RequestedTimeUtility Timerequest = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId).Result;
                                if (Timerequest != null)
                                {
                                    lastCustomCategoryFetchTime = Timerequest.LastCustomCategoryRequestTime;
                                }
                                else
                                {
                                    // A missing request record is treated as five years old, so
                                    // the check below refreshes the categories.
                                    lastCustomCategoryFetchTime = DateTime.UtcNow.AddYears(-5);
                                }

                                // The categories are fetched again when the last request is more
                                // than 15 minutes old and the network is available.
                                if ((DateTime.UtcNow - lastCustomCategoryFetchTime).TotalMinutes > 15 && Networking.IsNetworkAvailable(_activity))
                                    CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, Convert.ToString(_eventId));

                                _activity.StartActivity(info);
                                _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Exception stackTrace26: " + ex.StackTrace);
                                Toast.MakeText(_activity, ex.Message, ToastLength.Short).Show();
                            }
                        }
                        //Change for forwarding to Speaker List Screen...
                        else
                        {
                            Intent info = new Intent(_activity, typeof(InformationSpeakerActivity));
                            // The list screen gets the folder id as text, the folder name and the
                            // left-menu origin.
                            info.PutExtra("subId", Convert.ToString(pinnedFolder.Id));
                            info.PutExtra("FolderName", pinnedFolder.Name);
                            info.PutExtra("FromLeftMenu", true);
                            _activity.StartActivity(info);
                            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens the QR scanner for check-in when the profile has both names and the camera is
        /// allowed.
        /// </summary>
        void CheckInClick(object sender, EventArgs e)
        {
            try
            {
                // Check-in requires a first and last name. Without them the user is asked to
                // update the profile.
                if (myParticipantDetail != null && !string.IsNullOrWhiteSpace(myParticipantDetail.FirstName) && !string.IsNullOrWhiteSpace(myParticipantDetail.LastName))
                {
                    if (_activity.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                    {

                        // The scanner gets the event id, no back-button override, web access false
                        // and the check-in title.
                        Intent intent = new Intent(_activity, typeof(QRScannerActivity));
                        intent.PutExtra("EventId", _eventId);
                        intent.PutExtra("OverrideBackButton", false);
                        intent.PutExtra("WebAccess", false);
                        intent.PutExtra("Title", _activity.Resources.GetString(Resource.String.checkInCheckOut));

                        _activity.StartActivity(intent);
                        _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
                    }
                    else
                    {
                        // When Android says a rationale should be shown, the user is sent to
                        // settings; otherwise the permission is requested with CHECK_IN_REQUEST,
                        // so the result reaches the activity under that code.
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(_activity, Android.Manifest.Permission.Camera))
                        {
                            SettingHelper.GotoSetting(_activity, _activity.Resources.GetString(Resource.String.camerapermission));
                        }
                        else
                        {
                            List<string> permissions = new List<string>();

                            if (_activity.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                            {
                                permissions.Add(Android.Manifest.Permission.Camera);
                            }
                            ActivityCompat.RequestPermissions(_activity, permissions.ToArray(), CHECK_IN_REQUEST);
                        }

                    }

                    // The check-in row is highlighted after the scanner or permission step.
                    RemovebackgroundforItems();
                    ChangeSelectedItemBackground(MenuItemClickType.CheckIn);

                }
                else
                {
                    // Without a full profile, a dialog offers the profile screen; its no button
                    // only closes it.
                    AlertDialog.Builder builder = new AlertDialog.Builder(_activity);
                    builder.SetMessage(_activity.GetString(Resource.String.profileLoginMess));
                    builder.SetPositiveButton(_activity.GetString(Resource.String.UpdateProfile), (s, args) =>
                    {
                        _activity.StartActivity(typeof(ProfileListActivity));
                    });
                    builder.SetNegativeButton(_activity.GetString(Resource.String.no), (s, args) =>
                    {
                    });
                    builder.Create().Show();
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine("Exception stackTrace21: " + e1.StackTrace);
            }
        }
        /// <summary>
        /// Shows either the check-in row or the checked-in label, based on the stored per-event
        /// IsCheckIn flag. It is async void, and List and Menu_Open call it without waiting.
        /// </summary>
        async void CheckForSelfCheckedIn()
        {
            // With self check-in disabled, both the check-in row and the checked-in label are
            // hidden.
            if (_currentEventInfo == null)
            {
                return;
            }
            if (_currentEventInfo.EnableParticipantSelfCheckIn)
            {
                try
                {
                    bool isCheckIn = false;
                    // bool.TryParse leaves false for a missing or unreadable value, which shows
                    // the check-in row. CheckTimer writes the flag after each successful fetch of
                    // a live event.
                    bool.TryParse(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(_currentEventInfo.Id), "IsCheckIn")), out isCheckIn);
                    if (isCheckIn == true)
                    {
                        mRelativeCheckIn.Visibility = ViewStates.Gone;
                        mLinCheckedIn.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        mRelativeCheckIn.Visibility = ViewStates.Visible;
                        mLinCheckedIn.Visibility = ViewStates.Gone;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception stackTrace19 " + ex.StackTrace);
                    DialogHelper.ShowSuccessMsg(_activity, "OK", "Exception stackTrace19:  BaseActivityHelper" + ex.StackTrace,
                        (bool _) =>
                        {
                        });
                }
            }
            else
            {
                mRelativeCheckIn.Visibility = ViewStates.Gone;
                mLinCheckedIn.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The menu highlight is the menu font colour at alpha 50 of 255, about 20 percent. The
        /// choice is also saved in Utils.menuItemClick so a rebuilt menu can restore it.
        /// </summary>
        void ChangeSelectedItemBackground(MenuItemClickType menuItemClickType)
        {
            // The selection is stored before the colour is parsed, so it is kept even if a null
            // theme throws below.
            Utils.menuItemClick = menuItemClickType;

            Color color1 = Color.ParseColor(customBranding.MenuFontColor);


            // A selection with no case here, such as None, is stored but draws nothing.
            switch (menuItemClickType)
            {
                case MenuItemClickType.Ticket:
                    relativeTicket.SetBackgroundColor(color1);
                    // SetBackgroundColor leaves a colour drawable as the background, and its alpha
                    // is then set to 50 of 255.
                    relativeTicket.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.Program:
                    relativeProgram.SetBackgroundColor(color1);
                    relativeProgram.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.Information:
                    relativeInformation.SetBackgroundColor(color1);
                    relativeInformation.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.Participant:
                    relativeParticipant.SetBackgroundColor(color1);
                    relativeParticipant.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.Polls:
                    relativePolls.SetBackgroundColor(color1);
                    relativePolls.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.SocialWalll:
                    relativeSocial.SetBackgroundColor(color1);
                    relativeSocial.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.Setting:
                    relativeSettings.SetBackgroundColor(color1);
                    relativeSettings.Background.SetAlpha(50);
                    break;

                case MenuItemClickType.Notes:
                    relativeNotes.SetBackgroundColor(color1);
                    relativeNotes.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.ImageGallery:
                    relativeImageGallery.SetBackgroundColor(color1);
                    relativeImageGallery.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.ActivityFeed:
                    relativeActivityFeed.SetBackgroundColor(color1);
                    relativeActivityFeed.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.MyInformation:
                    relativeMyInformation.SetBackgroundColor(color1);
                    relativeMyInformation.Background.SetAlpha(50);
                    break;
                case MenuItemClickType.CheckIn:
                    mRelativeCheckIn.SetBackgroundColor(color1);
                    mRelativeCheckIn.Background.SetAlpha(50);
                    break;

                case MenuItemClickType.CustomFolder:
                    // Pinned rows get Ids 1, 2, 3 and so on in List, so subtracting one gives the
                    // index into relLayPinnedFolders; the first folder has Id 1 and sits at index
                    // 0.
                    relLayPinnedFolders[Utils.PinnedItemClick - 1].SetBackgroundColor(color1);
                    relLayPinnedFolders[Utils.PinnedItemClick - 1].Background.SetAlpha(50);
                    break;

                case MenuItemClickType.WebAccess:
                    relativeWebAccess.SetBackgroundColor(color1);
                    relativeWebAccess.Background.SetAlpha(50);
                    break;


            }
        }
        /// <summary>
        /// All highlights are cleared and the saved selection is reset to None and -1. Pinned rows
        /// and the check-in row are not cleared here.
        /// </summary>
        void RemovebackgroundforItems()
        {
            relativeTicket.SetBackgroundColor(Color.Transparent);
            relativeProgram.SetBackgroundColor(Color.Transparent);
            relativeInformation.SetBackgroundColor(Color.Transparent);
            relativeParticipant.SetBackgroundColor(Color.Transparent);
            relativePolls.SetBackgroundColor(Color.Transparent);
            relativeSocial.SetBackgroundColor(Color.Transparent);
            relativeSettings.SetBackgroundColor(Color.Transparent);
            relativeNotes.SetBackgroundColor(Color.Transparent);
            relativeImageGallery.SetBackgroundColor(Color.Transparent);
            relativeVideoLayout.SetBackgroundColor(Color.Transparent);
            relativeActivityFeed.SetBackgroundColor(Color.Transparent);
            relativeMyInformation.SetBackgroundColor(Color.Transparent);
            relativeWebAccess.SetBackgroundColor(Color.Transparent);
            // With the saved selection reset, a menu rebuilt later shows no highlight until a row
            // is chosen again.
            Utils.menuItemClick = MenuItemClickType.None;
            Utils.PinnedItemClick = -1;
        }

        /// <summary>
        /// Known stream types get their own icon and a custom or default label. rtmp streams that
        /// are not live show the on-demand label. Any other type uses a separate icon font and the
        /// generic Video label.
        /// </summary>
        void SetLiveStreamFontAwesomeIcons()
        {
            // The video row's icon and label are chosen from the stream type.
            if (_currentEventInfo.LiveStreamingDto != null)
            {
                // Unlike VideoLayoutClick, this method needs the type to be a valid string, so an
                // empty type leaves the icon and label from the layout.
                if (_currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc != null && _currentEventInfo.LiveStreamingDto.LiveStreamType.IsValidString())
                {
                    if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("youtube"))
                    {
                        txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                        txticonVideo.Text = "\uf167";
                        // GetBaseMenuName returns the event's custom label for the live-stream
                        // item, or null, in which case the resource string is used.
                        lblVideo.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveStream) ?? _activity.Resources.GetString(Resource.String.ReplayVideo);

                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("hls"))
                    {
                        txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                        txticonVideo.Text = "\uf03d";
                        lblVideo.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveStream) ?? _activity.Resources.GetString(Resource.String.ReplayVideo);
                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vimeo"))
                    {
                        txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                        txticonVideo.Text = "\uf27d";
                        lblVideo.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveStream) ?? _activity.Resources.GetString(Resource.String.ReplayVideo);

                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vonage"))
                    {
                        txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                        txticonVideo.Text = "\uf03d";
                        lblVideo.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveStream) ?? _activity.Resources.GetString(Resource.String.ReplayVideo);

                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("rtmp"))
                    {

                        txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                        txticonVideo.Text = "\uf03d";
                        // Example: rtmp details whose VOD details have IsLiveVideo false show the
                        // on-demand label. Missing details, or a live video, use the custom or
                        // default label.
                        if (_currentEventInfo.LiveStreamingDto.VirtualMeetingDetails != null
                            && _currentEventInfo.LiveStreamingDto.VirtualMeetingDetails.VODDetails != null
                            && _currentEventInfo.LiveStreamingDto.VirtualMeetingDetails.VODDetails.IsLiveVideo == false)
                        {
                            lblVideo.Text = _activity.Resources.GetString(Resource.String.vod);
                        }
                        else
                        {
                            lblVideo.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveStream) ?? _activity.Resources.GetString(Resource.String.ReplayVideo);
                        }
                    }
                    else
                    {
                        // Unknown types switch to the FontAwesomeFive typeface, which their glyph
                        // code needs.
                        txticonVideo.SetTypeface(FontFactory.GetFontAwesomeFive(_activity), TypefaceStyle.Normal);
                        txticonVideo.Text = "\uf500";
                        lblVideo.Text = _activity.Resources.GetString(Resource.String.Video);
                    }
                }
            }
        }

        /// <summary>
        /// Wires the search row and field to open full-text search and styles them with branding.
        /// </summary>
        private void SetUpSearchView()
        {
            relativeSearchView.Click += RelativeSearchView_Click;
            searchEditText.Click += SearchEditText_Click;
            // The cursor is hidden, and a tap on the field starts the search screen.
            searchEditText.SetCursorVisible(false);


            imageSearchIcon.Text = "\uf002";
            imageSearchIcon.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            searchEditText.SetHintTextColor(Color.ParseColor(customBranding.MenuFontColor));

            SetupSearchViewBackground();

            imageSearchIcon.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            searchEditText.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
        }

        /// <summary>
        /// Builds the rounded search field background from the menu font colour.
        /// </summary>
        private void SetupSearchViewBackground()
        {
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);

            // The search field uses the menu font colour at alpha 26 of 255, about 10 percent,
            // over the menu background.
            int red = Color.GetRedComponent(Color.ParseColor(customBranding.MenuFontColor));
            int blue = Color.GetBlueComponent(Color.ParseColor(customBranding.MenuFontColor));
            int green = Color.GetGreenComponent(Color.ParseColor(customBranding.MenuFontColor));
            // Example: a MenuFontColor of #FFFFFF gives Argb(26, 255, 255, 255), a faint white
            // over the menu background.
            Color alphaColor = Color.Argb(26, red, green, blue);

            shape.SetColor(alphaColor);
            // The corner radius is 30 pixels.
            shape.SetCornerRadius(30);
            searchEditText.SetBackgroundDrawable(shape);
        }

        /// <summary>
        /// The field and the row both open the full-text search screen with the slide animation.
        /// </summary>
        private void SearchEditText_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(_activity, typeof(FullTextSearchActivity));
            _activity.StartActivity(intent);
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        private void RelativeSearchView_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(_activity, typeof(FullTextSearchActivity));
            _activity.StartActivity(intent);
            _activity.OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        /// <summary>
        /// Finds every row, label and icon in the newly inflated menu view. It also replaces the
        /// static badge views, so the newest menu owns them.
        /// </summary>
        void InitializeMenuItems(View view)
        {
            relativeWebAccess = view.FindViewById<RelativeLayout>(Resource.Id.relativeWaccess);
            relativeParticipant = view.FindViewById<RelativeLayout>(Resource.Id.relativeParticipant);
            relativePolls = view.FindViewById<RelativeLayout>(Resource.Id.relativePolls);
            relativeSocial = view.FindViewById<RelativeLayout>(Resource.Id.relativeSocial);
            relativeSettings = view.FindViewById<RelativeLayout>(Resource.Id.relativeSettings);
            relativeInformation = view.FindViewById<RelativeLayout>(Resource.Id.relativeInformation);
            relativeTicket = view.FindViewById<RelativeLayout>(Resource.Id.relativeTicket);
            relativeProgram = view.FindViewById<RelativeLayout>(Resource.Id.relativeProgram);
            relativeNotes = view.FindViewById<RelativeLayout>(Resource.Id.relativeNotes);
            relativeImageGallery = view.FindViewById<RelativeLayout>(Resource.Id.relativeImageGallery);
            relativePinned = view.FindViewById<RelativeLayout>(Resource.Id.relativePinned);
            linearEventDetail = view.FindViewById<LinearLayout>(Resource.Id.linearEventDetail);
            linearEventName = view.FindViewById<LinearLayout>(Resource.Id.linearEventName);
            checkInContainer = view.FindViewById<LinearLayout>(Resource.Id.checkInCountainer);
            mLinCount = view.FindViewById<LinearLayout>(Resource.Id.mLinCount);
            mLblCount = view.FindViewById<TextView>(Resource.Id.mLblCount);

            mRelativeCheckIn = view.FindViewById<ConstraintLayout>(Resource.Id.chatIconRelative);
            mLinCheckedIn = view.FindViewById<LinearLayout>(Resource.Id.mLinCheckedIn);
            mTxtCheckedInIcon = view.FindViewById<TextView>(Resource.Id.mTxtIconCheckedInIcon);
            mTxtLabelCheckedIn = view.FindViewById<TextView>(Resource.Id.mTxtLabelCheckedIn);

            txtIconWebAccess = view.FindViewById<TextView>(Resource.Id.txticonWaccess);
            txtIconTicket = view.FindViewById<TextView>(Resource.Id.txticonTicket);
            txtIconProgram = view.FindViewById<TextView>(Resource.Id.txticonProgram);
            txtIconInformation = view.FindViewById<TextView>(Resource.Id.txticonInformation);
            txtIconParticipant = view.FindViewById<TextView>(Resource.Id.txticonParticipant);
            txtIconPolls = view.FindViewById<TextView>(Resource.Id.txticonPolls);
            txtIconSocial = view.FindViewById<TextView>(Resource.Id.txticonSocial);
            txtIconSetting = view.FindViewById<TextView>(Resource.Id.txticonSetting);
            txtIconNotes = view.FindViewById<TextView>(Resource.Id.txticonNotes);
            txtIconImageGallery = view.FindViewById<TextView>(Resource.Id.txticonImageGallery);
            mTxtIconCheckIn = view.FindViewById<TextView>(Resource.Id.txticonCheckIn);
            lblParticipants = view.FindViewById<TextView>(Resource.Id.participants);
            lblPolls = view.FindViewById<TextView>(Resource.Id.polls);
            lblSocial = view.FindViewById<TextView>(Resource.Id.social);
            txtSettings = view.FindViewById<TextView>(Resource.Id.setting);
            txtNotes = view.FindViewById<TextView>(Resource.Id.txtNotes);
            txtImageGallery = view.FindViewById<TextView>(Resource.Id.txtImageGallery);
            mTxtCheckIn = view.FindViewById<TextView>(Resource.Id.mTxtCheckIn);
            lblInformation = view.FindViewById<TextView>(Resource.Id.information);
            lblWebAccess = view.FindViewById<TextView>(Resource.Id.webAccess);
            lblTicket = view.FindViewById<TextView>(Resource.Id.ticket);
            lblProgram = view.FindViewById<TextView>(Resource.Id.program);
            lbleventDate = view.FindViewById<TextView>(Resource.Id.txteventDate);
            lblEventname = view.FindViewById<TextView>(Resource.Id.txteventName);
            lbleventLocation = view.FindViewById<TextView>(Resource.Id.txteventlocation);
            ImgEventIconUrl = view.FindViewById<ImageView>(Resource.Id.imgEventIcon);
            mTxtCalenderIcon = view.FindViewById<TextView>(Resource.Id.mTxtCalenderIcon);


            checkInButton = view.FindViewById<Button>(Resource.Id.CheckInButton);

            relativeMyInformation = view.FindViewById<RelativeLayout>(Resource.Id.relativeMyInfo);

            txtIconMyInformation = view.FindViewById<TextView>(Resource.Id.txticonMyInformation);
            lblMyInformation = view.FindViewById<TextView>(Resource.Id.myInformation);

            relativeActivityFeed = view.FindViewById<RelativeLayout>(Resource.Id.relativeActivityFeed);
            txtIconActivityFeed = view.FindViewById<TextView>(Resource.Id.txticonActivityFeed);
            lblActivityFeed = view.FindViewById<TextView>(Resource.Id.activityFeed);
            txticonVideo = view.FindViewById<TextView>(Resource.Id.txticonVideo);
            lblVideo = view.FindViewById<TextView>(Resource.Id.lblVideo);

            relativeSearchView = view.FindViewById<RelativeLayout>(Resource.Id.relativeSearchView);
            searchEditText = view.FindViewById<EditText>(Resource.Id.et_search);
            imageSearchIcon = view.FindViewById<TextView>(Resource.Id.imageSearchIcon);

            // The video row and both separators also come from the menu view.
            relativeVideoLayout = view.FindViewById<RelativeLayout>(Resource.Id.relativeVideoLayout);
            TopSeparatorLine = view.FindViewById<View>(Resource.Id.topSeparatorLine);
            BottomSeparatorLine = view.FindViewById<View>(Resource.Id.bottomSeparatorLine);
        }

        /// <summary>
        /// Styles the dialogue badge as a pill: a rectangle with a 100-pixel corner radius.
        /// </summary>
        private void ProvideOvalShapeToDialogueCounter()
        {
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            shape.SetCornerRadius(100);

            // When the menu background equals one of the primary colours, the badge uses the other
            // primary colour, so it never matches the menu. Otherwise it follows how dark the
            // primary background is.
            if (customBranding.MenuBackgroundColor.Equals(customBranding.PrimaryFontColor))
            {
                // Example: a menu background of "#FFFFFF" and a primary font of "#FFFFFF" match,
                // so the badge is filled with the primary background and the count drawn in the
                // primary font colour. The strings are compared exactly, so "#ffffff" does not
                // match "#FFFFFF".
                mLblCount.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                shape.SetColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(customBranding.PrimaryBackgroundColor));
            }
            else if (customBranding.MenuBackgroundColor.Equals(customBranding.PrimaryBackgroundColor))
            {
                mLblCount.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                shape.SetColor(Color.ParseColor(customBranding.PrimaryFontColor));
                shape.SetStroke(1, Color.ParseColor(customBranding.PrimaryFontColor));
            }
            else if (Util.IsColorDark(Color.ParseColor(customBranding.PrimaryBackgroundColor)))
            {
                mLblCount.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                shape.SetColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(customBranding.PrimaryBackgroundColor));
            }
            else
            {
                mLblCount.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                shape.SetColor(Color.ParseColor(customBranding.PrimaryFontColor));
                shape.SetStroke(1, Color.ParseColor(customBranding.PrimaryFontColor));
            }


            mLinCount.SetBackgroundDrawable(shape);
        }

        /// <summary>
        /// Assigns glyph codes to every row icon, the calendar fallback and the checked-in icon;
        /// SetMenuItemsTypeFace gives them the icon typeface. The program row and the calendar
        /// fallback share one code, as do the ticket and check-in rows.
        /// </summary>
        private void SetMenuFontAwesomeIcons()
        {
            txtIconProgram.Text = "\uf073";
            mTxtCalenderIcon.Text = "\uf073";
            mTxtCheckedInIcon.Text = "\uf058";
            txtIconWebAccess.Text = "\uF108";
            txtIconTicket.Text = "\uf029";
            txtIconInformation.Text = "\uf05a";
            txtIconParticipant.Text = "\uf0c0";
            txtIconPolls.Text = "\uf27a";
            txtIconSocial.Text = "\uf099";
            txtIconSetting.Text = "\uf013";
            txtIconNotes.Text = "\uf044";
            txtIconImageGallery.Text = "\uf03e";
            mTxtIconCheckIn.Text = "\uf029";
            txtIconMyInformation.Text = "\uf05a";
            txtIconActivityFeed.Text = "\uf1ea";
        }

        /// <summary>
        /// Paints every label, icon and both separators with MenuFontColor, parsing the colour
        /// string again for each view.
        /// </summary>
        private void SetMenuItemsColors()
        {

            lblWebAccess.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblTicket.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblParticipants.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblPolls.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblSocial.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblInformation.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblProgram.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lbleventDate.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblEventname.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lbleventLocation.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtSettings.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtNotes.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtImageGallery.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            mTxtCheckIn.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            mTxtCheckedInIcon.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            mTxtLabelCheckedIn.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));

            txtIconWebAccess.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconTicket.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconProgram.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconInformation.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconParticipant.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconPolls.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconSocial.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconSetting.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconNotes.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconImageGallery.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            mTxtIconCheckIn.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblMyInformation.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconMyInformation.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));

            lblActivityFeed.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconActivityFeed.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));

            txticonVideo.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            lblVideo.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));


            TopSeparatorLine.SetBackgroundColor(Color.ParseColor(customBranding.MenuFontColor));
            BottomSeparatorLine.SetBackgroundColor(Color.ParseColor(customBranding.MenuFontColor));

            // The separators are drawn at alpha 50 of 255, the same as a selected row.
            TopSeparatorLine.Background.SetAlpha(50);
            BottomSeparatorLine.Background.SetAlpha(50);
        }

        /// <summary>
        /// Icons get the icon typeface and labels the regular font; the event name is set in bold.
        /// </summary>
        private void SetMenuItemsTypeFace()
        {
            txtIconWebAccess.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconTicket.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconProgram.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconInformation.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconParticipant.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconPolls.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconSocial.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconSetting.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconNotes.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconImageGallery.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            mTxtIconCheckIn.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            mTxtCheckedInIcon.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            mTxtCalenderIcon.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);

            lblTicket.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblEventname.SetTypeface(FontFactory.GetFontBold(_activity), TypefaceStyle.Normal);
            lbleventLocation.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lbleventDate.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblPolls.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblSocial.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblProgram.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblParticipants.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblInformation.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);

            txtSettings.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            txtNotes.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            txtImageGallery.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            mTxtCheckIn.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            mTxtLabelCheckedIn.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            txtIconMyInformation.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            lblMyInformation.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);

            txtIconActivityFeed.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            lblActivityFeed.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblVideo.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
        }

        /// <summary>
        /// Sets the row labels. Each custom-named item takes the event's translation from
        /// GetBaseMenuName and falls back to a resource string on null. Social, web access and the
        /// two check-in labels always use resources.
        /// </summary>
        private void SetMenuNames()
        {
            mTxtLabelCheckedIn.Text = _activity.Resources.GetString(Resource.String.checkedIn);
            mTxtCheckIn.Text = _activity.Resources.GetString(Resource.String.checkInCheckOut);

            lblActivityFeed.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ActivityFeed) ?? _activity.Resources.GetString(Resource.String.ActivityFeed);
            lblTicket.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.PersonalQR) ?? _activity.Resources.GetString(Resource.String.Ticket);
            lblProgram.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Programme) ?? _activity.Resources.GetString(Resource.String.Program);
            lblMyInformation.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.MyInformation) ?? _activity.Resources.GetString(Resource.String.MyInformation);
            lblInformation.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Categories) ?? _activity.Resources.GetString(Resource.String.Information);
            lblPolls.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Dialogue) ?? _activity.Resources.GetString(Resource.String.Polls);

            lblSocial.Text = _activity.Resources.GetString(Resource.String.Social);
            lblParticipants.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ParticipantList) ?? _activity.Resources.GetString(Resource.String.Participants);
            txtNotes.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Notes) ?? _activity.Resources.GetString(Resource.String.Notes);
            txtImageGallery.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ImageArchive) ?? _activity.Resources.GetString(Resource.String.ImageGallery);
            txtSettings.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Settings) ?? _activity.Resources.GetString(Resource.String.Setting);
            lblWebAccess.Text = _activity.Resources.GetString(Resource.String.webAccess);
            // The footer's change-event label is set here, so it gets a custom name only when an
            // event menu is built.
            Addnewevent.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ChangeEvent) ?? _activity.Resources.GetString(Resource.String.addNewEvent);
        }
        /// <summary>
        /// Styles the check-in button for its state. The parameters hide the field and local
        /// variable that share their names.
        /// </summary>
        private void SetButtonState(Button checkInButton, bool currentCheckedInStatus)
        {
            GradientDrawable drawable = new GradientDrawable();
            // Branding is read again from the stored event list rather than the field, so the
            // button follows the latest stored theme.
            var currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
            // A null event from the list throws here, and List's catch then reports it.
            CustomBranding customBrand = currentEvent.CustomBrandingTheme;
            drawable.SetCornerRadius(Util.DipToPixels(_activity.ApplicationContext, 4));
            drawable.SetStroke((int)Util.DipToPixels(_activity.ApplicationContext, 1.5f), Color.ParseColor(customBrand.MenuFontColor));

            // The checked-in state fills the button with the font colour and uses the background
            // colour for the text; the other state reverses this.
            if (currentCheckedInStatus)
            {
                // The label is a glyph code, two spaces and the check-out or check-in string.
                checkInButton.Text = "\uf041" + "  " + _activity.Resources.GetString(Resource.String.checkOut);
                checkInButton.SetTextColor(Color.ParseColor(customBrand.MenuBackgroundColor));
                drawable.SetColor(Color.ParseColor(customBrand.MenuFontColor));
            }
            else
            {
                checkInButton.Text = "\uf041" + "  " + _activity.Resources.GetString(Resource.String.checkIn);
                checkInButton.SetTextColor(Color.ParseColor(customBrand.MenuFontColor));
                drawable.SetColor(Color.ParseColor(customBrand.MenuBackgroundColor));
            }
            checkInButton.Background = drawable;
        }


        /// <summary>
        /// Copies the bundled licence PDF to app storage and asks another app to show it through a
        /// content URI.
        /// </summary>
        void OpenLicencePDFfile()
        {
            string assetFileName = "licencedetails.pdf";
            // The asset is copied to the app's external files folder because a viewer app cannot
            // open an asset directly. The file is overwritten on every tap.
            string tempFilePath = System.IO.Path.Combine(_activity.ApplicationContext.GetExternalFilesDir(null).AbsolutePath, assetFileName);

            // The StreamReader only wraps the asset stream. The bytes are copied from its base
            // stream, so no text decoding takes place.
            using (var sourceStream = new StreamReader(_activity.Assets.Open(assetFileName)))
            {
                using (var memoryStream = new MemoryStream())
                {
                    sourceStream.BaseStream.CopyTo(memoryStream);
                    byte[] bytes = memoryStream.ToArray();

                    // Save the PDF to a temporary file
                    System.IO.File.WriteAllBytes(tempFilePath, bytes);
                }
            }

            // Get the content URI of the temporary file using FileProvider
            Android.Net.Uri contentUri = FileProvider.GetUriForFile(_activity, $"{_activity.ApplicationContext.PackageName}.fileprovider", new Java.IO.File(tempFilePath));

            // Create an intent to open the PDF file
            var intent = new Intent(Intent.ActionView);
            // GrantReadUriPermission lets the receiving viewer read the content URI.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
            intent.SetDataAndType(contentUri, "application/pdf");
            // Start the activity to open the PDF file
            try
            {
                // Without a PDF viewer, StartActivity throws ActivityNotFoundException and a toast
                // is shown instead.
                _activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.pdfviewerapp), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Builds the dialog text for a stream outside its window, converting the UTC times to
        /// local time before formatting.
        /// </summary>
        private string GetEventVirtualMeetingDateStringForRTMP(VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, DateTime? endTimeUTC)
        {
            // Value throws on a null start or current time. The rtmp path can pass a null start if
            // the meeting details lack one.
            DateTime startTime = startTimeUTC.Value.ToLocalTime();
            DateTime currentTime = currentUTC.Value.ToLocalTime();
            if (vmItemStatus == VirtualMeetingItemStatus.NOT_ACTIVE_YET)
            {
                // A "not active yet" status gives a message only while the current time is before
                // the start. Otherwise, and for statuses other than these two, an empty message is
                // returned.
                if (currentUTC.Value.Ticks < startTimeUTC.Value.Ticks)
                {
                    string dateTimeTemp;
                    if (currentTime.Day == startTime.Day)
                    {
                        // TimeZoneHelper formats the start time from the local start and current
                        // times.
                        dateTimeTemp = TimeZoneHelper.GetFormattedStreamDateTime(startTime, currentTime);
                        return _activity.Resources.GetString(Resource.String.videouTruncate) + " " + dateTimeTemp;
                    }
                    else
                    {
                        string startTimeString = TimeZoneHelper.GetFormattedStreamDateTime(startTime, currentTime);
                        return _activity.Resources.GetString(Resource.String.videouTruncate) + " " + startTimeString;
                    }
                }
            }
            else if (vmItemStatus == VirtualMeetingItemStatus.ALREADY_DONE)
            {
                // An ALREADY_DONE status returns the finished-stream text whatever the times are.
                return _activity.Resources.GetString(Resource.String.videoHased);
            }

            return string.Empty;
        }

        /// <summary>
        /// Shows a number in the dialogue badge; it may be called from any thread.
        /// </summary>
        void SetDialogueCount(int count)
        {
            // SetDialogueCount is called from background tasks, so the label update is always
            // moved to the UI thread. mLblCount is static and is null until a menu list has been
            // built.
            _activity.RunOnUiThread(() =>
            {
                // Example: a count of 4 sets the text "4", and zero sets "0" instead of hiding the
                // badge.
                if (mLblCount != null)
                    mLblCount.Text = $"{count}";
            });
        }
    }
}
