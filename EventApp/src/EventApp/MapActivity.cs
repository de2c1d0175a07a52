/*
 * Shows one location on a Google map inside a screen coloured with the current event's branding.
 * OnCreate loads the event synchronously, reads the coordinates and address from the launching
 * intent, and adds a MapFragment to the nlMap container. OnResume then asks that fragment for its
 * map, and OnMapReady places a single marker and moves the camera to it. OnResume relies on
 * OnCreate having already stored the fragment in _mapFragment. Setup errors in OnCreate appear as
 * a toast, while errors in the map steps are only logged or ignored.
 */
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;

namespace EventApp
{
    /// <summary>
    /// Locked to portrait and not exported, so only this app can start it.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class MapActivity : Activity, IOnMapReadyCallback
    {
        TextView txtBackIcon;
        TextView ProgramTitle;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Address and Title_ come from the launching intent's string extras; Address becomes the
        /// marker title.
        /// </summary>
        string Address = string.Empty;
        string Title_ = string.Empty;
        /// <summary>
        /// Both stay 0 when the intent carries no coordinate, because Bundle.GetDouble returns 0
        /// for a missing key, and a zero value hides the map.
        /// </summary>
        double Latitude;
        double Longitude;
        /// <summary>
        /// Null until OnMapReady runs; SetupMapIfNeeded requests the map only while this is still
        /// null.
        /// </summary>
        GoogleMap _map;
        MapFragment _mapFragment;
        /// <summary>
        /// Both are built in OnCreate from the same latitude and longitude; OnMapReady uses
        /// VimyRidge for the marker and the camera.
        /// </summary>
        LatLng Passchendaele;
        LatLng VimyRidge;
        FrameLayout map;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);

            // Blocks on three async lookups in turn: the current app id gives the event id, and
            // the event id selects the event record. A null record keeps the default colours.
            int appId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
            AllEvents allEvents = EventSQLClient
                      .GetInstance(Util.DBManagerParams)
                      .GetEventFromEventList(appId).Result;

            SetContentView(Resource.Layout.MapLayout);

            // Runs before the try block and is skipped when no event is found.
            if (allEvents != null)
            {
                Util.StatusBarColor(this, allEvents.CustomBrandingTheme);
            }

            
            try
            {

                var extraBundle = Intent.Extras;
                // Intent.Extras is null when the activity starts without extras; the exception
                // goes to the catch below, and everything after this step, including the map
                // fragment setup, is skipped.
                Longitude = extraBundle.GetDouble("Longitude");
                Latitude = extraBundle.GetDouble("Latitude");
                Address = Intent.GetStringExtra("Address");
                Title_ = Intent.GetStringExtra("Title");
                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                ProgramTitle = FindViewById<TextView>(Resource.Id.txtProgramTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeidTopNav);
                map = FindViewById<FrameLayout>(Resource.Id.nlMap);
                txtBackIcon.Text = FontFactory.ChevronLeft;               
                ProgramTitle.Text = "Map";
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                ProgramTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                if (allEvents != null)
                {

                    // Color.ParseColor throws on a malformed colour string, which skips the rest
                    // of the setup and shows the toast.
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));
                    ProgramTitle.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));
                }

                // Compares string forms, so a value of exactly 0 on either axis hides the map. For
                // example, 0 and 4.5 hides it, while 51.2 and 4.5 shows it.
                if (Latitude.ToString() != "0" && Longitude .ToString() != "0")
                {
                    map.Visibility = ViewStates.Visible;
                }
                else
                {
                    map.Visibility = ViewStates.Gone;
                }

                Passchendaele = new Android.Gms.Maps.Model.LatLng(Convert.ToDouble(Latitude), Convert.ToDouble(Longitude));
                VimyRidge = new Android.Gms.Maps.Model.LatLng(Convert.ToDouble(Latitude), Convert.ToDouble(Longitude));
                // This must run before OnResume, so that SetupMapIfNeeded has a fragment to ask
                // for the map.
                InitMapFragment();
                txtBackIcon.Click += (sender, e) =>
                {
                    OnBackPressed();
                };
            }
            catch (Exception ex)
            {
                // Any setup error is shown briefly as a toast, and the screen stays open with
                // whatever was set up before the failure.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                // Runs on every resume, but asks for the map only until OnMapReady has delivered
                // it.
                SetupMapIfNeeded();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("error map : " + ex.Message);
            }
        }
        public override void OnBackPressed()
        {
            // Closes the screen and applies the popup enter and exit animations to this
            // transition.
            Finish();
            OverridePendingTransition(Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit);
        }

        public void InitMapFragment()
        {
            try
            {
                // The tag lookup reuses a fragment that the FragmentManager restored after
                // recreation, so a second map is never stacked in nlMap.
                _mapFragment = FragmentManager.FindFragmentByTag("map") as MapFragment;
                if (_mapFragment == null)
                {
                    // Normal map tiles, no zoom buttons, and the compass enabled.
                    GoogleMapOptions mapOptions = new GoogleMapOptions()
                       .InvokeMapType(GoogleMap.MapTypeNormal)
                       .InvokeZoomControlsEnabled(false)
                       .InvokeCompassEnabled(true);

                    var fragTx = FragmentManager.BeginTransaction();
                    _mapFragment = MapFragment.NewInstance(mapOptions);
                    fragTx.Add(Resource.Id.nlMap, _mapFragment, "map");
                    fragTx.Commit();

                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Google Map:-" + ex.Message);
            }
        }

        public void SetupMapIfNeeded()
        {
            try
            {
                if (_map == null)
                {
                    // Passes this activity as the callback; the map arrives later in OnMapReady
                    // rather than being returned here.
                    _mapFragment.GetMapAsync(this);
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Google Map:-" + ex.Message);
            }

        }


        public void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                //Initialize GoogleMap Object
                _map = googleMap;


                if (_map != null)
                {
                    MarkerOptions m = new MarkerOptions();

                    m.SetPosition(VimyRidge);
                    m.SetTitle(Address);
                    _map.AddMarker(m);

                    //Set camera to the Venue location with constant zoom level of 17
                    CameraUpdate location = CameraUpdateFactory.NewLatLngZoom(VimyRidge, 17);
                    _map.MoveCamera(location);
                }

            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Wraps the base context with LocaleHelper.onAttach before OnCreate runs, so resources
        /// load through the returned context.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context contextWrap = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(contextWrap);
        }

    }
}
