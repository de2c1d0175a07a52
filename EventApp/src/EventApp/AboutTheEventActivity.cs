/*
 * Shows one event's details screen: its name, description, date range, address and city, a logo or
 * calendar badge, branded colours, and a map pin when the coordinates pass validation. OnCreate
 * hides the content, then a background task reads the event data, either from intent extras when
 * "_appId" is above zero or through GetValuesFromPrefsAsync otherwise. It then switches to the UI
 * thread to bind every view and reveal the content. InitMapFragment requests the map
 * asynchronously, and OnMapReady later places the marker using the _latLng and Address fields set
 * earlier in that same UI block. The camera callbacks keep the fragment's parent views from
 * intercepting touches.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    /// <summary>
    /// Portrait only and not exported, so other apps cannot start this activity directly.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false, Theme = "@style/Theme.MyMaterialAppTheme")]
    public class AboutTheEventActivity : DrawerBaseActivity, IOnMapReadyCallback, GoogleMap.IOnCameraMoveListener, GoogleMap.IOnCameraIdleListener
    {
        /// <summary>
        /// Views are looked up inside the UI-thread block in OnCreate, so they stay null until the
        /// event data has loaded and a non-null event was found.
        /// </summary>
        TextView lblMainHeaderTitle,
            txtStartEndDate,
            txtAddress;

        TextView txtBackArrow;
        TextView lblHeader;
        TextView lblSubheader;
        TextView lblCalendarIcon;
        TextView lblLocation,
        txtLocation;

        ImageView imgBgImage, imgBgBlur;
        ImageView ImgEventIcon;
        RelativeLayout RelativeTopMenu;
        LinearLayout lytAddress, linearcalendarIconlayout,llMainChild;
        /// <summary>
        /// Copied from the event in OnCreate and used again in OnMapReady as the marker title.
        /// </summary>
        string Address = string.Empty;
        string Title_ = string.Empty;
        /// <summary>
        /// Copied from the event's Latitude and Longitude; the map is only built when
        /// ValidateHelper.IsValidLatLang accepts this pair.
        /// </summary>
        private double Lat;
        private double Long;

        /// <summary>
        /// Created in InitMapFragment; OnCameraMove and OnCameraIdle dereference it without a null
        /// check, so they assume the map was set up.
        /// </summary>
        private SupportMapFragment _mapFragment;
        /// <summary>
        /// Marker position and camera target read by OnMapReady; assigned before the map is
        /// requested.
        /// </summary>
        private LatLng _latLng;
        private ScrollView mScrollView;
        private AndroidX.Fragment.App.FragmentContainerView _mapFragmentView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be set before any FindViewById call below, or every lookup returns
            // null.
            SetContentView(Resource.Layout.Event_Information_Layout);
            Util.StatusBarColor(this, customBranding,true);
            try
            {
                llMainChild = FindViewById<LinearLayout>(Resource.Id.llMainChild);
                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBgImage);
                imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBgBlur);

                // The main content and both background images stay hidden until the data is loaded
                // and the UI block shows them again, so a half-bound screen is never displayed.
                llMainChild.Visibility = ViewStates.Gone;
                imgBgImage.Visibility = ViewStates.Gone;
                imgBgBlur.Visibility = ViewStates.Gone;

                // Intent parsing and the preference read run off the UI thread, and every view
                // change is passed back through RunOnUiThread. The task is not awaited, so an
                // exception inside it is held by the task rather than reaching the catch below;
                // that catch only covers the lookups before Task.Run returns.
                Task.Run(async () =>
                {
                    // GetIntExtra returns 0 when the extra is missing, so an intent without
                    // "_appId" falls through to the preferences path.
                    _appId = Intent.GetIntExtra("_appId",0);
                    if (_appId > 0)
                    {
                        _eventId = Intent.GetIntExtra("_eventId", 0);
                        participantId = Intent.GetIntExtra("participantId", 0);
                        _participantGroups = Intent.GetStringExtra("participantGroups");
                        _authToken = Intent.GetStringExtra("_authToken");
                        // All three model objects come from the same intent under fixed keys; any
                        // of them may be null if the sender did not supply it.
                        _applicationInfo = Util.GetObject<RenleDex.Standard.Model.ApplicationInformation>(Intent, "applicationInfo");
                        _currentEventInfo = Util.GetObject<RenleDex.Standard.Model.AllEvents>(Intent, "_currentEventInfo");
                        _myParticipantInfo = Util.GetObject<RenleDex.Standard.Model.Participant>(Intent, "_myParticipantInfo");
                    }
                    else
                    {
                        await GetValuesFromPrefsAsync();
                    }

                    // When neither path produced event info, eventCode and customBranding keep
                    // their previous values.
                    if (_currentEventInfo != null)
                    {
                        eventCode = _currentEventInfo.EventCode;
                        customBranding = _currentEventInfo.CustomBrandingTheme;
                    }

                    // Android views may only be changed on the UI thread, hence the switch back
                    // before any binding.
                    RunOnUiThread(() =>
                    {

                        // The content is shown even when no event was loaded; the early return
                        // below then leaves the views empty.
                        llMainChild.Visibility = ViewStates.Visible;
                        imgBgImage.Visibility = ViewStates.Visible;
                        imgBgBlur.Visibility = ViewStates.Visible;

                        // Everything below reads _currentEventInfo, so the block stops here when
                        // neither of the two load paths set the event info.
                        if (_currentEventInfo == null)
                            return;
                        // Stored in fields because OnMapReady and the validity check read them
                        // later.
                        Long = _currentEventInfo.Longitude;
                        Lat = _currentEventInfo.Latitude;
                        Address = _currentEventInfo.Address;
                        Title_ = _currentEventInfo.Name;

                        txtBackArrow = FindViewById<TextView>(Resource.Id.txtback);

                        lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
                        lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
                        lblSubheader = FindViewById<TextView>(Resource.Id.lblSubheader);
                        txtStartEndDate = FindViewById<TextView>(Resource.Id.txtStartEndDate);
                        txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);

                        ImgEventIcon = FindViewById<ImageView>(Resource.Id.ImgEventIcon);

                        RelativeTopMenu = FindViewById<RelativeLayout>(Resource.Id.relativeTopMenu);

                        linearcalendarIconlayout = FindViewById<LinearLayout>(Resource.Id.linearcalendarIconlayout);

                        lblLocation = FindViewById<TextView>(Resource.Id.lblLocation);
                        _mapFragmentView = FindViewById<AndroidX.Fragment.App.FragmentContainerView>(Resource.Id.frame_layout);
                        txtLocation = FindViewById<TextView>(Resource.Id.txtLocation);

                        mScrollView = FindViewById<ScrollView>(Resource.Id.mScrollView);

                        // The back arrow and calendar label show glyphs from the FontAwesome
                        // typeface, so the typeface must be set for the text to render as icons.
                        txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                        txtBackArrow.Text = "\uF0C9";
                        lblCalendarIcon = FindViewById<TextView>(Resource.Id.lblCalendarIcon);
                        lblCalendarIcon.Text = "\uF073";
                        lblCalendarIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);


                        lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                        lblHeader.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                        lblHeader.Text = _currentEventInfo.Name;
                        lblSubheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                        lblSubheader.Text = _currentEventInfo.Description;

                        txtStartEndDate.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                        txtStartEndDate.SetTextColor(Util.GetColorEx(this, Resource.Color.black2));

                        txtAddress.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                        txtAddress.SetTextColor(Util.GetColorEx(this, Resource.Color.black2));

                        txtLocation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                        lblLocation.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                        // ToUpper uses the current culture, so the label's casing follows the
                        // device locale.
                        lblLocation.Text = Resources.GetString(Resource.String.str_location).ToUpper();

                        // Branding colours are hex strings turned into colours by
                        // Color.ParseColor; the header bar and back arrow take the primary
                        // background and font colours.
                        if (_currentEventInfo != null && _currentEventInfo.CustomBrandingTheme != null)
                        {
                            RelativeTopMenu.SetBackgroundColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                            lblMainHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                            txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));

                            var shape = new Android.Graphics.Drawables.GradientDrawable();
                            shape.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
                            // A large corner radius on a rectangle turns the calendar badge into a
                            // rounded pill or circle.
                            shape.SetCornerRadius(100);

                            // The badge is inverted for contrast. On a light primary background it
                            // is filled and outlined with the font colour and the icon takes the
                            // background colour. On a dark background it is filled and outlined
                            // with the background colour and the icon takes the font colour.
                            if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                            {
                                shape.SetStroke(3, Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                shape.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                                lblCalendarIcon.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                            }
                            else
                            {
                                shape.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                                shape.SetStroke(3, Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                                lblCalendarIcon.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                            }

                            linearcalendarIconlayout.SetBackgroundDrawable(shape);
                        }

                        // Background choice: with no start image URI, imgBgImage gets a solid
                        // colour (event branding first, else the app's start colour), the blur
                        // layer is hidden and the text uses startForegroundColor. Otherwise Glide
                        // loads the image with a placeholder, the blur overlay is set and the text
                        // turns white.
                        if (_applicationInfo != null)
                        {
                            if (string.IsNullOrEmpty(_applicationInfo.startBackgroundImageUri))
                            {
                                if (_currentEventInfo.CustomBrandingTheme != null)
                                {
                                    imgBgImage.SetBackgroundColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                                    imgBgBlur.Visibility = ViewStates.Gone;
                                }
                                else
                                {
                                    imgBgImage.SetBackgroundColor(Android.Graphics.Color.ParseColor(_applicationInfo.startBackgroundColor));
                                    imgBgBlur.Visibility = ViewStates.Gone;
                                }

                                lblLocation.SetTextColor(Android.Graphics.Color.ParseColor(_applicationInfo.startForegroundColor));
                                txtLocation.SetTextColor(Android.Graphics.Color.ParseColor(_applicationInfo.startForegroundColor));
                                lblHeader.SetTextColor(Android.Graphics.Color.ParseColor(_applicationInfo.startForegroundColor));
                                txtStartEndDate.SetTextColor(Android.Graphics.Color.ParseColor(_applicationInfo.startForegroundColor));
                            }
                            else
                            {
                                Bumptech.Glide.Glide.With(this).Load(_applicationInfo.startBackgroundImageUri).Placeholder(Resource.Drawable.Festivus).Into(imgBgImage);
                                imgBgBlur.SetImageResource(Resource.Drawable.img_blur);
                                lblHeader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                                txtStartEndDate.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                                lblLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                                txtLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                            }
                        }

                        // These run after the background branch, so they override any colour given
                        // to lblLocation and txtLocation above. lblSubheader and txtAddress always
                        // end with black4.
                        lblLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.black3));
                        lblSubheader.SetTextColor(Util.GetColorEx(this, Resource.Color.black4));
                        txtAddress.SetTextColor(Util.GetColorEx(this, Resource.Color.black4));
                        txtLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.black4));

                        if (!string.IsNullOrEmpty(_currentEventInfo.ListLogoUrl))
                        {
                            if (_currentEventInfo.ListLogoUrl.Contains("https://"))
                            {
                                linearcalendarIconlayout.Visibility = ViewStates.Gone;
                                ImgEventIcon.Visibility = ViewStates.Visible;
                                lblHeader.Gravity = GravityFlags.Left;
                                lblSubheader.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                                if (!string.IsNullOrEmpty(_currentEventInfo.ListLogoUrl))
                                {
                                    Bumptech.Glide.Glide.With(this).Load(_currentEventInfo.ListLogoUrl).Apply(Bumptech.Glide.Request.RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.Festivus).Into(ImgEventIcon);
                                }
                                else
                                {

                                    ImgEventIcon.SetImageResource(Resource.Drawable.Festivus);
                                }
                            }
                            else
                            {

                                linearcalendarIconlayout.Visibility = ViewStates.Visible;
                                ImgEventIcon.Visibility = ViewStates.Gone;
                                lblHeader.Gravity = GravityFlags.Left;
                                lblSubheader.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                            }
                        }
                        else
                        {
                            linearcalendarIconlayout.Visibility = ViewStates.Visible;
                            ImgEventIcon.Visibility = ViewStates.Gone;
                            lblHeader.Gravity = GravityFlags.Left;
                            lblSubheader.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                        }

                        var curlocale = Resources.Configuration;
                        // The default Java locale string is compared with "en-US". When it
                        // differs, dates are formatted "MMM dd, yyyy"; when it matches, they are
                        // formatted "yyyy-MMM-dd".
                        string H_locale = Java.Util.Locale.Default.ToString();

                        string strTitleAddress = string.Empty;
                        string startDate = string.Empty;
                        string endDate = string.Empty;

                        // Gone rather than Invisible, so an event without a description leaves no
                        // blank gap under the title.
                        if (string.IsNullOrEmpty(_currentEventInfo.Description))
                            lblSubheader.Visibility = ViewStates.Gone;
                        else
                            lblSubheader.Visibility = ViewStates.Visible;

                        // StartDate is nullable, and ToString on an empty nullable returns "", so
                        // both a missing date and DateTime.MinValue produce an empty startDate.
                        if (string.IsNullOrEmpty(_currentEventInfo.StartDate.ToString()))
                            startDate = string.Empty;
                        else if (_currentEventInfo.StartDate.Equals(DateTime.MinValue))
                            startDate = string.Empty;
                        else
                            startDate = (H_locale != "en-US") == true ? _currentEventInfo.StartDate.GetValueOrDefault().ToString("MMM dd, yyyy") : _currentEventInfo.StartDate.GetValueOrDefault().ToString("yyyy-MMM-dd");

                        // Same rule for EndDate: null or DateTime.MinValue gives an empty endDate.
                        if (string.IsNullOrEmpty(_currentEventInfo.EndDate.ToString()))
                            endDate = string.Empty;
                        else if (_currentEventInfo.EndDate.Equals(DateTime.MinValue))
                            endDate = string.Empty;
                        else
                            endDate = (H_locale != "en-US") == true ? _currentEventInfo.EndDate.GetValueOrDefault().ToString("MMM dd, yyyy") : _currentEventInfo.EndDate.GetValueOrDefault().ToString("yyyy-MMM-dd");

                        // The formatted startDate and endDate only decide visibility; the
                        // displayed text comes from GetEventDetailDateTime. If either date is
                        // missing the row becomes Invisible, which keeps its space in the layout.
                        if (string.IsNullOrEmpty(startDate) || string.IsNullOrEmpty(endDate))
                        {
                            txtStartEndDate.Visibility = ViewStates.Invisible;
                            txtStartEndDate.Text = string.Empty;
                        }
                        else
                        {
                            txtStartEndDate.Visibility = ViewStates.Visible;
                            txtStartEndDate.Text = RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper.Instance.GetEventDetailDateTime(_currentEventInfo.StartDate.GetValueOrDefault(), _currentEventInfo.EndDate.GetValueOrDefault());
                        }

                        // The address row collapses when the event has no address.
                        if (!string.IsNullOrEmpty(_currentEventInfo.Address))
                        {
                            txtAddress.Text = _currentEventInfo.Address;
                            txtAddress.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            txtAddress.Text = string.Empty;
                            txtAddress.Visibility = ViewStates.Gone;
                        }

                        // The city row follows the same rule as the address row.
                        if (!string.IsNullOrEmpty(_currentEventInfo.City))
                        {
                            txtLocation.Text = (string)_currentEventInfo.City;
                            txtLocation.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            txtLocation.Text = string.Empty;
                            txtLocation.Visibility = ViewStates.Gone;
                        }

                        // The "location" heading appears when at least one of address or city is
                        // present, and is hidden only when both are empty.
                        if (!string.IsNullOrEmpty(_currentEventInfo.Address) || !string.IsNullOrEmpty(_currentEventInfo.City))
                        {
                            lblLocation.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            lblLocation.Visibility = ViewStates.Gone;
                        }

                        // With invalid coordinates no map fragment is created and the container
                        // keeps the visibility given in the layout.
                        if (RenleDex.Standard.HelperClasses.ValidateHelper.IsValidLatLang(Lat, Long))
                        {
                            _mapFragmentView.Visibility = ViewStates.Visible;
                            // _latLng is assigned here and again inside InitMapFragment with the
                            // same coordinates.
                            _latLng = new LatLng(Convert.ToDouble(Lat),Convert.ToDouble(Long));
                            InitMapFragment(Convert.ToDouble(Lat), Convert.ToDouble(Long));
                        }

                        Menu_Open();

                        // The header's left icon opens the navigation drawer rather than going
                        // back. The handler is attached only inside this block, so it does nothing
                        // until the data has loaded and an event was found.
                        txtBackArrow.Click += (sender, e) =>
                        {
                            base.OpenDrawer();
                        };
                    });
                });       
            }
            catch (Exception)
            { }
        }

     
        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Initializes the Maps SDK with the latest renderer, builds a normal map with zoom buttons
        /// off and the compass on, and adds the fragment to the frame_layout container.
        /// GetMapAsync(this) leads to a later OnMapReady call once the map is available.
        /// </summary>
        private void InitMapFragment(double lat, double lng)
        {
            MapsInitializer.Initialize(this, MapsInitializer.Renderer.Latest, null);
            _latLng = new LatLng(lat, lng);
            GoogleMapOptions options = new GoogleMapOptions()
                .InvokeMapType(GoogleMap.MapTypeNormal)
                .InvokeZoomControlsEnabled(false)
                .InvokeCompassEnabled(true);
            _mapFragment = SupportMapFragment.NewInstance(options);
            _mapFragment.GetMapAsync(this);
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.frame_layout, _mapFragment).Commit();
        }

        /// <summary>
        /// Places one marker at _latLng, titled with the event address, and jumps the camera there
        /// without animation. Any exception here is swallowed, so a failure leaves the map shown
        /// without a pin.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                if (googleMap != null)
                {
                    // Create a MarkerOptions instance
                    MarkerOptions markerOptions = new MarkerOptions();
                    markerOptions.SetPosition(_latLng);
                    markerOptions.SetTitle(Address);
                    googleMap.AddMarker(markerOptions);
                    // Zoom level 17 frames the venue at street scale.
                    CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(_latLng, 17);
                    googleMap.MoveCamera(cameraUpdate);

                }
            }
            catch (Exception)
            { }
        }

        

        /// <summary>
        /// RequestDisallowInterceptTouchEvent(true) is passed up through the ancestors, so the
        /// enclosing ScrollView stops taking the drag and the map keeps the gesture.
        /// </summary>
        public void OnCameraMove()
        {
            _mapFragment.View?.Parent?.RequestDisallowInterceptTouchEvent(true);
        }

        /// <summary>
        /// Idle also sends true, so interception is never given back to the parents from here.
        /// </summary>
        public void OnCameraIdle()
        {
            _mapFragment.View?.Parent?.RequestDisallowInterceptTouchEvent(true);
        }
    }
}
