/*
 * Shows the participant's "my information" key/value list for the current event in a ListView,
 * inside the drawer-based layout. OnCreate loads session state off the UI thread, from intent
 * extras when a positive _appId is passed and otherwise from stored preferences. It then wires
 * views, branding and strings on the UI thread and calls RefereshIfGreaterThan15. That method
 * reads the last sync time from the local utility table. It refetches from the API when the last
 * sync is more than five minutes old and the network is up; otherwise it loads from the local
 * database. SetValuesFromDatabase fills tableItems, and when nothing is stored it shows a HUD and
 * fetches once more. InitializeAdapter then binds the list and hides the HUD on the UI thread.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.CustomAndHud;
using Java.Lang.Reflect;
using Java.Util;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using System.Threading;
using System.Threading.Tasks;
using Object = System.Object;
using EventApp.Core.Model;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using System.Net.Mail;
using Ixvovik.Core.HelperClasses;
using Environment = System.Environment;
using LinearLayout = Android.Widget.LinearLayout;
using DateTime = System.DateTime;
using AllEvents = RenleDex.Standard.Model.AllEvents;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class MyInformationActivity : DrawerBaseActivity
    {
        TextView lblMainHeaderTitle, txtBackArrow,emptyList;
        ListView MyInfoListView;
        /// <summary>
        /// Rebuilt on each load and handed by reference to each new adapter. It is also written
        /// from background threads.
        /// </summary>
        List<MyInformationBaseClass> tableItems = new List<MyInformationBaseClass>();
        RelativeLayout RelativeTopNav;
        MyInformationAdapter adapter;
        List<Core.Model.MyInformation> myInformation;
        /// <summary>
        /// Stays at DateTime.MinValue when no utility row exists, which makes the age check always
        /// refresh.
        /// </summary>
        DateTime SqlLastTime;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.myinformation);


            // Uses customBranding as it stands here, before the task below assigns it from the
            // current event.
            Util.StatusBarColor(this, customBranding);
            try
            {
                // Extras, preferences and later SQL calls run off the UI thread. View lookups are
                // marshalled back through RunOnUiThread.
                Task.Run(async () =>
                {
                    // A positive _appId means the caller passed the full session in extras. A
                    // missing extra reads as 0 and falls back to saved preferences.
                    _appId = Intent.GetIntExtra("_appId", 0);

                    if (_appId > 0)
                    {
                        _eventId = Intent.GetIntExtra("_eventId", 0);
                        participantId = Intent.GetIntExtra("participantId", 0);
                        _participantGroups = Intent.GetStringExtra("participantGroups");
                        _authToken = Intent.GetStringExtra("_authToken");
                        _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
                        _currentEventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");
                        _myParticipantInfo = Util.GetObject<Participant>(Intent, "_myParticipantInfo");
                    }
                    else

                    {
                        await GetValuesFromPrefsAsync();
                    }
                    // Event code and branding are only set when there is a current event;
                    // otherwise they keep their inherited values.
                    if (_currentEventInfo != null)
                    {
                        eventCode = _currentEventInfo.EventCode;
                        customBranding = _currentEventInfo.CustomBrandingTheme;
                    }
                    RunOnUiThread(() =>
                    {
                        txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                        lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
                        MyInfoListView = FindViewById<ListView>(Resource.Id.MyInfoListView);
                        emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                        emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                        RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                        lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                        txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                        if (_currentEventInfo != null)
                        {

                            // Branding colours must be strings Color.ParseColor accepts, such as
                            // "#1A2B3C", or ParseColor throws.
                            txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                            // The glyph only renders as intended with the FontAwesome typeface set
                            // on this view above.
                            txtBackArrow.Text = "\uf0c9";
                            RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                            lblMainHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                        }

                        txtBackArrow.Click+= (object sender, EventArgs e) =>{ OpenDrawer(); };

                        // Strings are bound before loading starts, so the empty label already has
                        // text if it is shown.
                        BindDataStrings();
                        RefereshIfGreaterThan15();
                        Menu_Open();
                    });
                });
            }
            catch (Exception)
            {

            }
        }
        void BindDataStrings()
        {
            // With no current event the default strings are used.
            var menuName = _currentEventInfo == null ? null : EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.MyInformationLabel);
            // With no custom menu name the empty label uses No_information, otherwise
            // my_information. The header uses the custom name when there is one.
            emptyList.Text = string.IsNullOrEmpty(menuName) ? Resources.GetString(Resource.String.No_information) : Resources.GetString(Resource.String.my_information);
            lblMainHeaderTitle.Text = menuName ?? Resources.GetString(Resource.String.myinformation);
            // Content descriptions copy the visible text so screen readers announce the same
            // wording.
            emptyList.ContentDescription = emptyList.Text;
            lblMainHeaderTitle.ContentDescription = lblMainHeaderTitle.Text;
        }
        void RefereshIfGreaterThan15()
        {
            // Runs on its own thread because the SQL and API calls block.
            new Thread(async () =>
            {


                var utility = SQLClient.getInstance().GetUtility(_eventId);
                if (utility.Count > 0)
                {
                    // Only the first utility row's MyInformationDateTime is used as the last sync
                    // time.
                    SqlLastTime = Convert.ToDateTime(utility[0].MyInformationDateTime);
                }
                // If the last sync was at 10:00, at 10:07 the age is 7 minutes, which is over 5,
                // so data is refetched; at 10:03 only the local copy is read.
                TimeSpan ts = DateTime.Now - SqlLastTime;
                if (ts.TotalMinutes > 5)
                {
                    if ((Networking.IsNetworkAvailable(this)))
                    {

                        // After the API call finishes, the list is rebuilt from the local
                        // database.
                        await APIClient.getInstance().GetMyInformation(_authToken, _eventId);
                        SetValuesFromDatabase();

                    }
                    else
                    {
                        // When offline with stale data, the list is left as is, the HUD is closed
                        // and the empty label is shown.
                        RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.network_error), ToastLength.Short).Show();
                            CustomAndHudDialog.Shared.Dismiss();
                            emptyList.Visibility = ViewStates.Visible;


                        });
                    }
                }
                else
                {
                    SetValuesFromDatabase();
                }

            }).Start();
        }

        public void SetValuesFromDatabase()
        {
            try
            {
                // Cleared first so repeated loads do not append duplicates.
                tableItems.Clear();
    
                // Queried by the participantId field, which comes from extras or preferences.
                myInformation = SQLClient.getInstance().GetMyInformation(participantId);
                if (myInformation != null && myInformation.Count > 0)
                {
                    
                    foreach (var myInformation in myInformation)
                    {
                        // Each stored row is copied into a MyInformationBaseClass item for the
                        // adapter.
                        tableItems.Add(new MyInformationBaseClass { Id = myInformation.Id, participantId = myInformation.participantId, KeyValue = myInformation.KeyValue, KeyInformation = myInformation.KeyInformation });
                    }

                    InitializeAdapter();
                }
                else
                {
                    // With nothing stored, a blocking HUD with a black mask covers the screen
                    // while one fetch is tried.
                    CustomAndHudDialog.Shared.Show(
                        this, 
                        Resources.GetString(Resource.String.reload_information),
                        -1,
                        CustomAndHudDialog.MaskType.Black);
                                // Only one fetch is attempted. An empty result still reaches
                                // InitializeAdapter, which shows the empty label and closes the
                                // HUD.
                                if ((Networking.IsNetworkAvailable(this)))
                                {
                                    new Thread(async () =>
                                    {



                                        await APIClient.getInstance()
                                            .GetMyInformation(_authToken, _eventId);
                                        // This second read uses Utils.GetMyParticipantId converted
                                        // with Convert.ToInt32, not the participantId field used
                                        // above.
                                        myInformation = SQLClient.getInstance()
                                            .GetMyInformation(Convert.ToInt32(EventApp.Core.Utils.GetMyParticipantId()));
                                        if (myInformation != null && myInformation.Count > 0)
                                        {
                                            foreach (var myInformation in myInformation)
                                            {
                                                tableItems.Add(new MyInformationBaseClass { Id = myInformation.Id, participantId = myInformation.participantId, KeyValue = myInformation.KeyValue, KeyInformation = myInformation.KeyInformation });
                                            }
                                        }


                                        InitializeAdapter();

                                    }).Start();
                                }
                                else
                                {

                                    RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(this, Resources.GetString(Resource.String.network_error), ToastLength.Short).Show();
                                        CustomAndHudDialog.Shared.Dismiss();
                                        emptyList.Visibility = ViewStates.Visible;
                                       


                                    });
                                }

      
                }
                
            }
            
            catch (Exception) { CustomAndHudDialog.Shared.Dismiss(); }

        }
        /// <summary>
        /// Builds a fresh adapter over tableItems on the UI thread and shows either the list or the
        /// empty label. It then closes any HUD and registers the list for a context menu.
        /// </summary>
        private void InitializeAdapter()
        {
            RunOnUiThread(() =>
            {
                adapter = new MyInformationAdapter(this, tableItems);
                MyInfoListView.Adapter = adapter;
                // IsEmpty reflects tableItems at binding time, so an empty list shows only the
                // empty label.
                if (adapter.IsEmpty)
                {
                    MyInfoListView.Visibility = ViewStates.Gone;
                    emptyList.Visibility = ViewStates.Visible;
                }
                else
                {
                    MyInfoListView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                }

                CustomAndHudDialog.Shared.Dismiss();
                this.RegisterForContextMenu(MyInfoListView);
            });
        }
    }
}
