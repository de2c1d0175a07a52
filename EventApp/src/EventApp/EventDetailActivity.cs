/*
 * Displays one event's details, loaded from the local event database, and runs the join flow that
 * switches the app over to that event. OnCreate calls InitFields, which reads the current app id,
 * stored event id and auth token from secure storage and loads the event named by the intent. If
 * that id is positive, InitViews looks up the views, BindData fills and colours them, and
 * AttachClicks wires the back and join buttons. When the event has usable coordinates, InitMap
 * adds a map fragment whose OnMapReady callback places a marker at _latLng. The join button calls
 * the change-event API on a background thread, stores the new token and event settings, then opens
 * group selection, interests or the start page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using EventApp.Core;
using System.Globalization;
using Ixvovik.Android.Activity;
using RenleDex.Standard.DB;
using RenleDex.LauncherLib;
using RenleDex.Standard.Model;
using RenleDex.Standard.Api;
using EventApp.Core.HelperClasses;
using AndroidX.Fragment.App;
using EventApp.Models;
using EventApp.Core.HelperClasses.APICalls;
using Bumptech.Glide.Request;
using Ixvovik.Core.HelperClasses.Chat;
using Bumptech.Glide;
using AndroidX.ConstraintLayout.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Core.Gamification;
using RenleDex.Standard.HelperClasses;
using ExtensionHelper = RenleDex.Standard.HelperClasses.ExtensionHelper;
using EventGamificationRule = RenleDex.Standard.Model.EventGamificationRule;

namespace EventApp
{
    /// <summary>
    /// Shows one event's details and lets the user join it. The event comes from the "EVENT_ID"
    /// intent extra. Joining replaces the app's session token and global event with that event,
    /// then opens group selection, interests or the start page.
    /// </summary>
    [Activity(Label = "EventDetailActivityy", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/TransparentStatusBar", WindowSoftInputMode = SoftInput.AdjustResize, Exported = false)]
    public class EventDetailActivity : FragmentActivity, IOnMapReadyCallback, GoogleMap.IOnCameraMoveListener, GoogleMap.IOnCameraIdleListener
    {
        /// <summary>
        /// Read from storage in InitFields and sent with the change-event request. During a join it
        /// is overwritten with the response's session identifier, so a retry after a failed join
        /// sends whatever value that response held.
        /// </summary>
        private string _authToken = string.Empty;
        /// <summary>
        /// Zero until InitFields reads a positive EVENT_ID extra. Every later step (binding, the
        /// API call, the storage keys, gamification) uses this id.
        /// </summary>
        private int _selectedEventId;
        /// <summary>
        /// Taken from the selected event's row and sent with the change-event request. On success
        /// it is stored as GlobalEventCode, with null stored as an empty string.
        /// </summary>
        private string _selectedEventCode = string.Empty;
        /// <summary>
        /// Keys every per-app storage entry this screen reads or writes, and selects the
        /// ApplicationInformation row in BindData.
        /// </summary>
        private int _appId;
        /// <summary>
        /// Starts as the event id stored for the app, then becomes the selected id once one is
        /// read. BindData uses the event's own branding theme only when this is positive.
        /// </summary>
        private int _eventId;
        /// <summary>
        /// Replaced in BindData by the database row for _appId. Its colorProfile is the fallback
        /// theme, and it is copied into a joined event that has no theme of its own.
        /// </summary>
        ApplicationInformation _applicationInfo = new ApplicationInformation();
        /// <summary>
        /// Row for the intent's event. It drives all the bound text and the map, and it is deleted
        /// locally on an Auth_InvalidAppCode error.
        /// </summary>
        private AllEvents _selectedEventInfo;
        /// <summary>
        /// First the row for the stored event, then the same object as _selectedEventInfo once a
        /// valid intent id is read. BindData reads only its branding theme.
        /// </summary>
        private AllEvents _currentEventInfo;
        private ConstraintLayout _imageContainerView;
        private ConstraintLayout _parentConstraintView;
        private ImageView _appLogoImageView;
        private TextView _eventDescriptionTextView, _aboutTitleTextView, _cityTextView, _streetAddressTextView, _locationTitleTextView, _txtBackIcon, _titleTextView, _dateAndTimeTextView;
        private ImageView _calanderIconImageView;
        private ScrollView _cardScrollView;
        private Button _joinButton;
        private FragmentContainerView _mapFragmentView;
        private ImageView _backgroundImageView, _emptyIconImageView;
        /// <summary>
        /// Static, so the value outlives this activity instance. It is set to true at the end of a
        /// successful join.
        /// </summary>
        public static bool speakJoinEvent = false;
        /// <summary>
        /// Created only in InitMap. The camera callbacks that dereference it are registered only in
        /// OnMapReady, which runs for this fragment, so it is set by the time they fire.
        /// </summary>
        private SupportMapFragment _mapFragment;
        /// <summary>
        /// Set in InitMap before GetMapAsync. OnMapReady uses it for both the marker and the camera
        /// target.
        /// </summary>
        private LatLng _latLng;

        /// <summary>
        /// If binding fails, the exception is logged and the screen stays open.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Util.SetStatusBarColorTransparent(this);
            // The layout has to be inflated before InitFields runs, because InitViews finds every
            // view with FindViewById against it.
            SetContentView(Resource.Layout.eventdetail);
            try
            {
                InitFields();
            }
            catch (Exception ex)
            {
                ex.PrintWithDetails();
            }
        }
        /// <summary>
        /// Loads state in a fixed order: the app id first, because the stored event id and the
        /// token key are both formatted with it, then the intent's event. Views are bound only when
        /// that event id is positive.
        /// </summary>
        void InitFields()
        {
            try
            {
                // This blocks on storage. Without a current app id nothing is bound, and the
                // screen shows only the bare layout.
                var appId = SecureStorageWrapper.GetCurrentAppId().Result;
                if (appId == null)
                    return;

                _appId = appId;
                // The stored event id is keyed per app, so it can be read only after _appId is
                // set.
                _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                // Reads the stored event from the local event list. A valid intent id replaces
                // this value a few lines below.
                _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                // The token key is formatted with the app id, so each app keeps its own token.
                _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;


                // Filter and interest selections are reset every time this screen opens.
                SecureStorageWrapper.Set("ChooseFilter", "1");
                SecureStorageWrapper.Set("SelectedInterests", string.Empty);
                SecureStorageWrapper.Set("SelectedTags", string.Empty);

                // A missing or non-positive EVENT_ID leaves the views unbound.
                _selectedEventId = Intent.GetIntExtra("EVENT_ID", 0);
                if (_selectedEventId <= 0)
                    return;

                // The event comes from the local database, not the network, so the id passed in
                // the intent must already exist in the local event list.
                _selectedEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_selectedEventId).Result;
                _selectedEventCode = _selectedEventInfo.EventCode;
                // The selected event becomes the current one, so the branding below uses its
                // theme.
                _currentEventInfo = _selectedEventInfo;
                _eventId = _selectedEventId;
                
                // Reached only with a positive id and a loaded event. Every earlier return leaves
                // the fields and click handlers unset.
                InitViews();
            }
            catch (Exception stx1)
            {
                // Only the stack trace is written to the console. The activity stays on whatever
                // part of the layout had been bound when the exception was thrown.
                System.Console.WriteLine("Exception stackTrace1: " + stx1.StackTrace);
            }
        }
        /// <summary>
        /// Every view lookup finishes before BindData runs, because BindData sets visibility and
        /// colours on most of these fields. AttachClicks comes last, so the join button is wired
        /// only after its colours are applied.
        /// </summary>
        void InitViews()
        {
            _emptyIconImageView = FindViewById<ImageView>(Resource.Id.icon_EmptyDetails);
            _backgroundImageView = FindViewById<ImageView>(Resource.Id.bgImageView);
            _txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            _parentConstraintView = FindViewById<ConstraintLayout>(Resource.Id.cl_parentConstraint);
            _imageContainerView = FindViewById<ConstraintLayout>(Resource.Id.cl_Image_container);
            _appLogoImageView = FindViewById<ImageView>(Resource.Id.img_eventimage);
            _calanderIconImageView = FindViewById<ImageView>(Resource.Id.img_calender_icon);
            _titleTextView = FindViewById<TextView>(Resource.Id.txtEvent_Title);
            _dateAndTimeTextView = FindViewById<TextView>(Resource.Id.txtDateTime);
            _cardScrollView = FindViewById<ScrollView>(Resource.Id.scroll_View);
            _locationTitleTextView = FindViewById<TextView>(Resource.Id.txt_LocationTitle);
            _streetAddressTextView = FindViewById<TextView>(Resource.Id.txt_StreetAddress);
            _cityTextView = FindViewById<TextView>(Resource.Id.txt_City);
            _aboutTitleTextView = FindViewById<TextView>(Resource.Id.txt_AboutTitle);
            _eventDescriptionTextView = FindViewById<TextView>(Resource.Id.txt_EventDescription);
            _joinButton = FindViewById<Button>(Resource.Id.btn_JoinNow);
            _mapFragmentView = FindViewById<FragmentContainerView>(Resource.Id.googleMap);
            BindData();
            AttachClicks();
        }
        /// <summary>
        /// Picks a theme and then fills the content views. The event's own branding is used when
        /// _eventId is positive and the current event has a theme. Otherwise the app colour profile
        /// is used. In either case, a light background fills the rounded shape with the font colour
        /// and tints the calendar icon with the background colour, and a dark one does the reverse,
        /// so the icon always contrasts with its shape.
        /// </summary>
        void BindData()
        {
            _txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // This glyph exists only in the FontAwesome typeface set on the line above. The
            // typeface has to be applied for it to render as an icon.
            _txtBackIcon.Text = "\uF104";
            // The shape is built and coloured here, but it is attached to the image container only
            // when no https logo is shown.
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);
            // A radius of 100 rounds the image container into a pill or circle shape.
            gradientDrawable.SetCornerRadius(100f);
            // A blocking database read on the UI thread. If no row exists for _appId, the fallback
            // theme and the background settings below are skipped.
            _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;

            //set colors
            if (_eventId > 0 && _currentEventInfo != null && _currentEventInfo.CustomBrandingTheme != null)
            {
                // Color.ParseColor throws on a malformed colour string. The exception then ends
                // binding through the catch in InitFields, and later views are left unset.
                _joinButton.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor));
                _joinButton.Background.SetTint(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTABackgroundColor));
                // The brightness of the primary background colour decides which of the two theme
                // colours fills the shape and which tints the icon.
                if (!Util.IsColorDark(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                {
                    gradientDrawable.SetColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    gradientDrawable.SetStroke(3, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    _calanderIconImageView.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor), PorterDuff.Mode.SrcIn));
                }
                else
                {
                    // On a dark background the stroke and the fill use the same colour, so the
                    // three-pixel border blends into the shape.
                    gradientDrawable.SetStroke(3, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    gradientDrawable.SetColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    _calanderIconImageView.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor), PorterDuff.Mode.SrcIn));
                }
            }
            else if (_applicationInfo != null)
            {
                // The fallback reads the top-navigation colour pair, not the primary pair used for
                // event branding, but the light and dark split works the same way.
                _joinButton.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.CTAFontColor));
                _joinButton.Background.SetTint(Color.ParseColor(_applicationInfo.colorProfile.CTABackgroundColor));
                if (!Util.IsColorDark(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor)))
                {
                    gradientDrawable.SetColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    gradientDrawable.SetStroke(3, Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    _calanderIconImageView.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor), PorterDuff.Mode.SrcIn));
                }
                else
                {
                    gradientDrawable.SetStroke(3, Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    gradientDrawable.SetColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    _calanderIconImageView.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor), PorterDuff.Mode.SrcIn));
                }
            }

            // Runs separately from the theme choice above, so the page background follows the app
            // settings even when event branding coloured the button and the shape.
            if (_applicationInfo != null)
            {
                // A background image takes priority over background colours and forces white
                // header text.
                if (ExtensionHelper.IsValidString(_applicationInfo.startBackgroundImageUri))
                {
                    _backgroundImageView.Visibility = ViewStates.Visible;
                    // Glide loads the image asynchronously. The header text turns white at once,
                    // before the image appears.
                    Glide.With(this).Load(_applicationInfo.startBackgroundImageUri).Into(_backgroundImageView);
                    _txtBackIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.color_White));
                    _titleTextView.SetTextColor(Util.GetColorEx(this, Resource.Color.color_White));
                    _dateAndTimeTextView.SetTextColor(Util.GetColorEx(this, Resource.Color.color_White));
                }
                else
                {
                    // Both colour strings have to be valid before either is applied, so a
                    // background with no foreground colour is ignored.
                    if (ExtensionHelper.IsValidString(_applicationInfo.startBackgroundColor) && ExtensionHelper.IsValidString(_applicationInfo.startForegroundColor))
                    {
                        // The colours are applied unless both of them are "#000000".
                        if (!_applicationInfo.startBackgroundColor.Equals("#000000") || !_applicationInfo.startForegroundColor.Equals("#000000"))
                        {

                            _parentConstraintView.SetBackgroundColor(Color.ParseColor(_applicationInfo.startBackgroundColor));
                            _txtBackIcon.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                            _titleTextView.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                            _dateAndTimeTextView.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                        }
                    }
                    // The status bar mode is adjusted only on the path without a background image.
                    // With an image, it keeps the transparent setting from OnCreate.
                    Util.StatusBarColorLightDarkMode(this);
                }
            }
            
            // Each content view is made visible only when its value is present, so any missing
            // field stays in whatever state the layout gives it.
            if (_selectedEventInfo != null)
            {
                // The logo is loaded only for https URLs. Otherwise the calendar icon is shown on
                // the coloured shape.
                if (ExtensionHelper.IsValidString(_selectedEventInfo.ListLogoUrl) && _selectedEventInfo.ListLogoUrl.Contains("https://"))
                {
                    _appLogoImageView.Visibility = ViewStates.Visible;
                    // The logo is circle-cropped to fit the round image container.
                    Glide.With(this).Load(_selectedEventInfo.ListLogoUrl).Apply(RequestOptions.CircleCropTransform()).Into(_appLogoImageView);
                }
                else
                {
                    _calanderIconImageView.Visibility = ViewStates.Visible;
                    // With no https logo, the calendar icon sits on the rounded shape coloured
                    // earlier, for example the event's primary font colour on a light primary
                    // background.
                    _imageContainerView.Background = gradientDrawable;
                }
                if (ExtensionHelper.IsValidString(_selectedEventInfo.Name))
                {
                    _titleTextView.Visibility = ViewStates.Visible;
                    _titleTextView.Text = _selectedEventInfo.Name;
                }
                // DateTime.MinValue is treated as an unset date, as is null.
                if (_selectedEventInfo.StartDate.HasValue && _selectedEventInfo.EndDate.HasValue && _selectedEventInfo.StartDate.Value != DateTime.MinValue && _selectedEventInfo.EndDate.Value != DateTime.MinValue)
                {
                    _dateAndTimeTextView.Visibility = ViewStates.Visible;
                    _dateAndTimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetEventDetailDateTime(_selectedEventInfo.StartDate.Value, _selectedEventInfo.EndDate.Value);
                }
                // The location title shows if either the address or the city is present. Each line
                // below is then shown on its own test, so a city alone shows the title and the
                // city.
                if (ExtensionHelper.IsValidString(_selectedEventInfo.Address) || ExtensionHelper.IsValidString(_selectedEventInfo.City))
                {
                    _locationTitleTextView.Visibility = ViewStates.Visible;
                    if (ExtensionHelper.IsValidString(_selectedEventInfo.Address))
                    {
                        _streetAddressTextView.Visibility = ViewStates.Visible;
                        _streetAddressTextView.Text = _selectedEventInfo.Address;
                    }
                    if (ExtensionHelper.IsValidString(_selectedEventInfo.City))
                    {
                        _cityTextView.Visibility = ViewStates.Visible;
                        _cityTextView.Text = _selectedEventInfo.City;
                    }
                }
                if (ExtensionHelper.IsValidString(_selectedEventInfo.Description))
                {
                    _aboutTitleTextView.Visibility = ViewStates.Visible;
                    _eventDescriptionTextView.Visibility = ViewStates.Visible;
                    _eventDescriptionTextView.Text = _selectedEventInfo.Description;
                }
                // The map container is shown and the fragment created only when the helper accepts
                // the pair. For any other event, OnMapReady and the camera callbacks never run.
                if (ValidateHelper.IsValidLatLang(_selectedEventInfo.Latitude, _selectedEventInfo.Longitude))
                {
                    _mapFragmentView.Visibility = ViewStates.Visible;
                    InitMap(_selectedEventInfo.Latitude, _selectedEventInfo.Longitude);
                }
                // The empty state appears when there is no address, city, description or valid
                // location. The name and dates do not count toward this.
                if (!ExtensionHelper.IsValidString(_selectedEventInfo.Address) && !ExtensionHelper.IsValidString(_selectedEventInfo.City) && !ExtensionHelper.IsValidString(_selectedEventInfo.Description) && !ValidateHelper.IsValidLatLang(_selectedEventInfo.Latitude, _selectedEventInfo.Longitude))
                {
                    _emptyIconImageView.Visibility = ViewStates.Visible;
                    _cardScrollView.Visibility = ViewStates.Gone;
                }
            }
        }
        /// <summary>
        /// Builds the map options, creates a SupportMapFragment with them, registers this activity
        /// for the ready callback and adds the fragment to the googleMap container in one
        /// transaction.
        /// </summary>
        void InitMap(double lat, double lng)
        {
            // The renderer is initialised before the map fragment is created.
            MapsInitializer.Initialize(this, MapsInitializer.Renderer.Latest, null);
            _latLng = new LatLng(lat, lng);
            // Normal map type, with the zoom buttons hidden and the compass shown.
            GoogleMapOptions mapOptions = new GoogleMapOptions()
                .InvokeMapType(GoogleMap.MapTypeNormal) // Set the map type here
                .InvokeZoomControlsEnabled(false) // Disable zoom controls
                .InvokeCompassEnabled(true); // Enable compass

            // Initialize SupportMapFragment with the specified options
            _mapFragment = SupportMapFragment.NewInstance(mapOptions);
            // OnMapReady reads _latLng, so it has to be set before this call.
            _mapFragment.GetMapAsync(this);
            // Add the fragment to the map container
            SupportFragmentManager.BeginTransaction()
            .Add(Resource.Id.googleMap, _mapFragment)
            .Commit();
        }
        /// <summary>
        /// Called once, from InitViews. The handlers are added with +=, so calling this again would
        /// make each click fire twice.
        /// </summary>
        void AttachClicks()
        {
            _txtBackIcon.Click += TxtBackIcon_Click;
            _joinButton.Click += JoinButton_Click;
        }
        private void TxtBackIcon_Click(object sender, EventArgs e)
        {
            // The back animation slides in from the left.
            OnBackPressed();
            // Called after OnBackPressed, so the custom animation replaces the default one for the
            // closing transition.
            OverridePendingTransition(Resource.Animation.from_left, Resource.Animation.to_right);
        }
        private void JoinButton_Click(object sender, EventArgs e)
        {
            // JoinButtonClick is async void, so this handler returns at once while the join goes
            // on in the background.
            JoinButtonClick();
        }
        /// <summary>
        /// Runs the whole join: network check, change-event request, local state updates, then
        /// navigation. Exceptions are caught at several levels and only written to the console, so
        /// a failure leaves the user on this screen once the progress HUD is dismissed.
        /// </summary>
        async void JoinButtonClick()
        {
            try
            {
                // This closes any picture-in-picture window before the event switch begins.
                Utils.ShowProgramsInLocalTimeZone = false;
                // The time-zone flag and the broadcast both happen before the network check, so
                // they take effect even when the join stops at the offline dialog.
                Intent killPipIntent = new Intent("com.renledexevent.killpip");
                SendBroadcast(killPipIntent);
                // When offline, no request is made and no state changes. The user gets the retry
                // dialog instead.
                if (Networking.IsNetworkAvailable(this))
                {
                    // The HUD is shown on the UI thread before the background work starts, and the
                    // dialog blocks input under it.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.PleaseWait), -1, CustomAndHudDialog.MaskType.Black);
                    // The change-event call and all the storage and database work below run off
                    // the UI thread. Anything that touches views goes through RunOnUiThread. The
                    // progress HUD is dismissed in the finally block, whether the work succeeds,
                    // returns an error or throws.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            // Sends the current token, the selected id as a string, the event code
                            // and the device type name.
                            var changeEventResponse = await EventsAPI.GetInstance(Util.DBManagerParams).ChangeEvent(_authToken, Convert.ToString(_selectedEventId), _selectedEventCode, DeviceType.ANDROID.ToString());
                            try
                            {
                                // A null response skips both branches, so no dialog appears. The
                                // HUD closes and the user stays on this screen.
                                if (changeEventResponse != null)
                                {
                                    // The returned session identifier replaces the held token
                                    // before validity is checked. The stored token is only written
                                    // inside the success branch.
                                    _authToken = changeEventResponse.SessionIdentifier;
                                    // A join counts only when the response is valid, carries a
                                    // non-empty session identifier and has no error message.
                                    // Anything else goes to the error dialog.
                                    if (changeEventResponse.Valid && ExtensionHelper.IsValidString(_authToken) && !ExtensionHelper.IsValidString(changeEventResponse.ErrorMessage))
                                    {
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                        // Flags the menu for a first-time load under the new
                                        // event.
                                        Utils.FirstTimeMenuLoad = true;
                                        if (Utils.IsLauncherApp())
                                        {
                                            // In launcher mode the new token is also written to
                                            // the launcher's own app record, keyed by the app id
                                            // as a string.
                                            LauncherApp.UpdateMyAppAuthTokenInDB(Convert.ToString(_appId), _authToken, MobileOS.Android);
                                        }
                                        // From here on, the global event id and code in storage
                                        // point to the joined event.
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), _selectedEventId.ToString());
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), _selectedEventCode ?? string.Empty);

                                        // These per-app keys are cleared here, in addition to the
                                        // unformatted ones InitFields reset when the screen
                                        // opened.
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests"), string.Empty);
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ChooseFilter"), "1");
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags"), string.Empty);
                                        // A fixed en-US culture keeps the stored "f" string in the
                                        // same shape whatever the device locale is.
                                        CultureInfo cult = new CultureInfo("en-US");
                                        DateTimeFormatInfo f = cult.DateTimeFormat;
                                        // The "f" pattern gives the full date with a short time.
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"),
                                            DateTime.Now.ToString("f", f));
                                        // The analytics call carries the new session token, not
                                        // the one held before the join.
                                        AnalyticsClient.Instance.TrackChangeEvent(_selectedEventId, _authToken, _appId);
                                        // The event row is read again here. That fresh record is
                                        // the one given the colour profile and then saved.
                                        var eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_selectedEventId).Result;
                                        if (eventInfo != null)
                                        {                                       
                                            // If an event has no branding theme of its own, it
                                            // gets the app colour profile copied in and saved.
                                            // Later screens can then read colours from the event
                                            // alone.
                                            if (eventInfo?.CustomBrandingTheme == null)
                                            {
                                                eventInfo = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(eventInfo, _applicationInfo.colorProfile);
                                                // The event is saved with its child records, so the
                                                // copied theme persists along with it.
                                                EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(eventInfo);
                                            }
                                        }
                                        // Participant groups and the app language are updated from
                                        // the re-read event before any navigation starts.
                                        EventHelper.UpdateParticipantGroups(eventInfo);
                                        // The app language follows the joined event.
                                        LocaleHelper.changeLanguage(eventInfo.LanguageCode);
                                        // The check-in flag is stored per event, under a key built
                                        // from the app id and the event id, as the bool's string
                                        // form.
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(eventInfo.Id), "IsCheckIn"), Convert.ToString(eventInfo.IsCheckedIn));
                                        // If any utility rows already exist for the event, a new
                                        // Utility carrying only the event id is saved.
                                        List<Utility> appUtility = SQLClient.getInstance().GetUtility(_selectedEventId);
                                        if (appUtility?.Any() == true)
                                        {
                                            Utility utility = new Utility
                                            {
                                                eventId = _selectedEventId
                                            };
                                            SQLClient.getInstance().SaveUtility(utility);
                                        }
                                        // Reset utility variables
                                        Utils.programComeBackPosition = 0;
                                        // Saved list positions from the previous event are reset
                                        // here.
                                        Utils.MyProgramComeBackPosition = 0;
                                        // These program and dialogue position counters all go back
                                        // to zero, along with the ones just above.
                                        Utils.programPos = 0;
                                        Utils.MyprogramPos = 0;
                                        Utils.DialogueComeBackPosition = 0;
                                        // Gamification data is refreshed for the new event before
                                        // the welcome-point rules are read.
                                        if (GamificationClass.Instance.GetIfGamificationEnabled(_selectedEventId))
                                        {
                                            // Awaited, so the rules read next come from the
                                            // refreshed gamification data.
                                            await GamificationClass.Instance.HandleGamificationChanged(eventInfo.GamificationLastModifiedDate, _authToken,
                                                _selectedEventId);

                                            // .Result blocks this background thread until the
                                            // rules are loaded.
                                            List<EventGamificationRule> eventGamificationRules = GamificationSQLClient
                                                .GetInstance(Util.DBManagerParams).GetEventGamificationRules(_selectedEventId).Result.ToList();
                                            EventGamificationRule eventGameRule = null;
                                            if (eventGamificationRules != null && eventGamificationRules.Count > 0)
                                            {
                                                // Example: if the first rule's Frequency is " 1 ",
                                                // it trims to "1", and when a points row exists the
                                                // welcome points are skipped. Any other frequency,
                                                // or no points row, shows them.
                                                eventGameRule = eventGamificationRules.FirstOrDefault();
                                                // Welcome points are suppressed only when the first
                                                // rule's frequency is "1" and the participant
                                                // already has points for this event. If there are no
                                                // rules, ShowWelcomePoints keeps whatever value it
                                                // already had.
                                                if (eventGameRule != null && (eventGameRule.Frequency.Trim() == "1") && GamificationSQLClient.GetInstance(Util.DBManagerParams)
                                                        .GetParticipantEventPoints(_selectedEventId) != null)
                                                {
                                                    GamificationClass.ShowWelcomePoints = false;
                                                }
                                                else
                                                {
                                                    GamificationClass.ShowWelcomePoints = true;
                                                }
                                            }
                                            // The welcome award is saved only while the flag is
                                            // true. A flag left true from an earlier event also
                                            // applies here.
                                            if (GamificationClass.ShowWelcomePoints)
                                             GamificationClass.Instance.SavePointsToDB((int)EventActionType.RENLEDEX_WELCOME,
                                                 _selectedEventId, _authToken, true, 1);
                                        }
                                        if (eventInfo.EnableMessaging)
                                        {
                                            // The social token fetch is not awaited, so navigation
                                            // below does not wait for it.
                                            Task.Run(async () =>
                                            {
                                                await SocialTokenHelper.FetchSocialTokenFromServer(_appId, _authToken, Util.DBManagerParams);
                                            });
                                        }
                                        // Records whether navigation to group selection has been
                                        // scheduled. When it has, the interests request is not
                                        // made.
                                        bool isChecked = false;
                                        // Group selection takes precedence. When groups come back,
                                        // GroupSelectionActivity opens and this screen finishes,
                                        // and the interests step is skipped.
                                        if (eventInfo.EnableGroupSelectionOnAppLevel)
                                        {
                                            // .Result blocks this background thread until the
                                            // group selections are fetched.
                                            List<GroupSelections> groupSelections = EventHelper.ManageGroupSelection(_appId, _authToken, _selectedEventId, _selectedEventInfo.GroupSelectionLastModifiedDate).Result;
                                            // Only a non-empty list leads to group selection. An
                                            // empty or null list falls through to the interests
                                            // step.
                                            if (groupSelections?.Any() == true)
                                            {
                                                isChecked = true;
                                                RunOnUiThread(() =>
                                                {
                                                    StartActivity(typeof(GroupSelectionActivity));
                                                    // Finish runs after StartActivity, so going back
                                                    // from group selection does not return to this
                                                    // screen.
                                                    Finish();
                                                });
                                            }
                                        }
                                        if (!isChecked)
                                        {
                                            // With a non-empty interest list the user goes to
                                            // InterestActivity. Otherwise the start page opens
                                            // with the slider flag set.
                                            await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetInterests(_authToken, _selectedEventId).ContinueWith(response =>
                                            {
                                                // If the interests request failed, reading Result
                                                // throws inside the continuation. The awaited task
                                                // then faults, and the exception reaches the catch
                                                // below, so no navigation happens.
                                                List<Interest> interestsList = response.Result;
                                                RunOnUiThread(() =>
                                                {
                                                    if (interestsList?.Any() == true)
                                                    {
                                                        StartActivity(typeof(InterestActivity));
                                                    }
                                                    else
                                                    {
                                                        // The slider flag is set before the start page
                                                        // opens, so that page sees it when it starts.
                                                        Utils.showSlider = true;
                                                        StartActivity(Util.NavigateStartPage(this, "AddEvent"));
                                                    }
                                                    // The slide-in transition applies to whichever of
                                                    // the two activities was started.
                                                    OverridePendingTransition(Resource.Animation.from_right, Resource.Animation.to_left);
                                                });

                                            });
                                        }
                                        // Set once navigation has been scheduled. The posted UI
                                        // actions may not have run yet at this point.
                                        speakJoinEvent = true;
                                    }
                                    else
                                    {
                                        // Covers a response that is not valid, has no session
                                        // identifier or carries an error message. The dialog
                                        // cannot be dismissed without pressing OK.
                                        string apiErrorMsg = changeEventResponse.ErrorMessage;
                                        // The raw error code is turned into display text by
                                        // Util.GetErrorMessage. The untouched code is kept for the
                                        // check in the callback.
                                        DialogHelper.ShowSuccessMsg(this, "OK", Util.GetErrorMessage(this, apiErrorMsg), _ =>
                                            {
                                                RunOnUiThread(() =>
                                                {
                                                    // For this error code the event is removed locally
                                                    // and the global event id and code are cleared
                                                    // before going back.
                                                    if (apiErrorMsg == "Auth_InvalidAppCode")
                                                    {
                                                        // Removes the selected event's row from the local
                                                        // database, so it no longer appears in the local
                                                        // event list.
                                                        EventSQLClient.GetInstance(Util.DBManagerParams).DeleteRecord(_selectedEventInfo);
                                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), string.Empty);
                                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), string.Empty);
                                                    }
                                                    // For every error, the user goes back after pressing
                                                    // OK, whether or not the event was removed.
                                                    OnBackPressed();
                                                });
                                            },
                                            isCancelable: false); ;
                                    }
                                }
                            }
                            catch (Exception stx2)
                            {
                                // Catches failures after a response arrives (storage, database,
                                // gamification, navigation). Changes written before the failure
                                // stay in place.
                                System.Console.WriteLine("Exception stackTrace2: " + stx2.StackTrace);
                            }
                        }
                        catch (Exception stx3)
                        {
                            // Catches a failure of the change-event request itself. Nothing has
                            // been written to storage at that point.
                            System.Console.WriteLine("Exception stackTrace3: " + stx3.StackTrace);
                        }
                        finally
                        {
                            // Runs on the background thread after every outcome, including the
                            // null-response case.
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                    });
                }
                else
                {
                    // Retry calls HandleJoinButtonClick, which reruns the whole join only when the
                    // dialog passes true.
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.Retry), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.Oops) + "\n" + Resources.GetString(Resource.String.NoInternetConnection),
                     HandleJoinButtonClick, isCancelable: false);
                }
            }
            catch (Exception stx4)
            {
                // Covers the synchronous part before the first await: the flag, the broadcast, the
                // network check and showing the dialog.
                System.Console.WriteLine("Exception stackTrace4: " + stx4.StackTrace);
            }
        }

        /// <summary>
        /// Callback for the offline retry dialog. False, from cancel, does nothing and the user
        /// stays on this screen.
        /// </summary>
        public void HandleJoinButtonClick(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    // Starts a fresh join from the top, including the network check, so a retry
                    // while still offline shows the dialog again.
                    JoinButtonClick();
                }
            }
            catch (Exception stx)
            {
                System.Console.WriteLine("Exception stackTrace: " + stx.StackTrace);
            }
        }

        /// <summary>
        /// Called once the fragment from InitMap has a map. A marker is added only when the event
        /// row is loaded, and its title is the event's address, which may be empty.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            MarkerOptions markerOptions = new MarkerOptions();
            if (_selectedEventInfo != null)
            {
                markerOptions.SetPosition(_latLng).SetTitle(_selectedEventInfo.Address);
                googleMap.AddMarker(markerOptions);
            }
            // The camera listeners are registered here, so OnCameraMove and OnCameraIdle can only
            // fire after the map is ready.
            googleMap.SetOnCameraMoveListener(this);
            googleMap.SetOnCameraIdleListener(this);
            // Zoom 17 is close to street level.
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(_latLng, 17);
            // MoveCamera jumps straight to the target without animating.
            googleMap.MoveCamera(cameraUpdate);
        }

        /// <summary>
        /// Called repeatedly while the camera is moving, whether the user drags it or code moves
        /// it.
        /// </summary>
        public void OnCameraMove()
        {
            // While the camera moves, this stops the enclosing scroll view from taking over
            // touches, so a drag pans the map instead of scrolling the page.
            _mapFragment.View?.Parent?.RequestDisallowInterceptTouchEvent(true);
        }

        /// <summary>
        /// Called once each camera move has ended.
        /// </summary>
        public void OnCameraIdle()
        {
            // The same request is made again once the camera settles, so the next gesture on the
            // map also reaches the map rather than the scroll view.
            _mapFragment.View?.Parent?.RequestDisallowInterceptTouchEvent(true);
        }
    }
}
