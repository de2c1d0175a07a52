/*
 * Shows a participant's event ticket: a QR image decoded from a base64 attachment, the event name
 * and dates, the email, and a list of ticket types. OnCreate reads the app, event and participant
 * context from the intent when it carries a positive app id, and otherwise from stored
 * preferences. It then sets up the views, applies branding colors and starts the load on the UI
 * thread. Loading runs through RefereshIfGreaterThan5 into AddValuesToDatabase, which fetches the
 * check-in from the API when a network is available and otherwise falls back to the locally stored
 * record. Both paths end in SetData, which refills the list handed to the adapter in
 * BindTicketData, so the views must exist before any data arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using EventApp.CustomAndHud;
using EventApp.Adapter.Common;
using RenleDex.Standard.Model;
using AndroidX.RecyclerView.Widget;
using Android.Content.PM;
using AndroidX.ConstraintLayout.Widget;
using Android.Graphics;
using Android.Util;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using EventApp.HelperClasses;
using EventApp.Core.HelperClasses;
using Android.Content;
using RenleDex.Standard.HelperClasses;
using Activity = Android.App.Activity;
using Color = Android.Graphics.Color;
using static EventApp.CustomAndHud.CustomAndHudDialog;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using System.Diagnostics;

namespace EventApp
{
    /// <summary>
    /// Portrait-only and not exported, so only components inside the app can start this screen.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class TicketActivity : DrawerBaseActivity
    {
        ConstraintLayout _topNav;
        TextView _txtSliderIcon, _txtHeading, _eventNameTextView, _dateTextView, _ticketdetailTextView, _emailTextView;
        ImageView _qrImageView;
        RecyclerView _ticketsRecyclerView;
        View topSeparatorLine;
        TicketsAdapter _ticketsAdapter;
        /// <summary>
        /// The adapter keeps this same list instance, so SetData clears and refills it in place
        /// instead of assigning a new list; replacing it would leave the adapter showing the old
        /// rows.
        /// </summary>
        List<RenleDex.Standard.Model.TicketType> TicketList = new List<RenleDex.Standard.Model.TicketType>();


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ticket_layout);
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading));
            Util.StatusBarColor(this, customBranding);

            // Intent and preference reading runs on a pool thread, and every view change is posted
            // back with RunOnUiThread, because Android views may only be touched on the UI thread.
            Task.Run(async () =>
            {
                _appId = Intent.GetIntExtra("_appId", 0);

                // A missing "_appId" extra reads as 0, which sends control to the preference
                // fallback instead of the intent extras.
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

                // Event code and branding come from whichever source filled _currentEventInfo;
                // when it is null, both keep their earlier values.
                if (_currentEventInfo != null)
                {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }

                // InitViews must run first: it looks up the views and creates the adapter that
                // SetColors and the load path ending in SetData depend on.
                RunOnUiThread(() =>
                {
                    InitViews();
                    SetColors();
                    RefereshIfGreaterThan5();
                    Menu_Open();
                });
            });
        }

        private void InitViews()
        {
            _topNav = FindViewById<ConstraintLayout>(Resource.Id._topNav);
            topSeparatorLine = FindViewById<View>(Resource.Id.topSeparatorLine);
            _txtSliderIcon = FindViewById<TextView>(Resource.Id._txtSliderIcon);
            _txtHeading = FindViewById<TextView>(Resource.Id._txtHeading);
            _eventNameTextView = FindViewById<TextView>(Resource.Id._eventNameTextView);
            _dateTextView = FindViewById<TextView>(Resource.Id._dateTextView);
            _ticketdetailTextView = FindViewById<TextView>(Resource.Id._ticketdetailTextView);
            _emailTextView = FindViewById<TextView>(Resource.Id._emailTextView);
            _qrImageView = FindViewById<ImageView>(Resource.Id._qrImageView);
            _ticketsRecyclerView = FindViewById<RecyclerView>(Resource.Id._ticketsRecyclerView);

            // When no translated menu title exists for the tickets entry, the heading falls back
            // to the string resource.
            _txtHeading.Text = EventHelper.GetBaseMenuName(_currentEventInfo?.CustomMenuItemTranslations, CustomMenuItemType.MyTicketsMenuTitleKey) ?? Resources.GetString(Resource.String.title_activity_ticket);
            _txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // This character only shows as an icon because the FontAwesome typeface is applied on
            // the line above.
            _txtSliderIcon.Text = "\uF0C9";
            _txtSliderIcon.Click += (object sender, EventArgs e) =>
            {
                OpenDrawer();
            };

            BindTicketData();
        }

        void SetColors()
        {
            if (_currentEventInfo != null)
            {
                // Color.ParseColor throws on a color string it cannot parse, and a null
                // CustomBrandingTheme would also throw here.
                _topNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                _txtSliderIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                _txtHeading.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            }
        }

        void BindTicketData()
        {
            _ticketsAdapter = new TicketsAdapter(TicketList);
            _ticketsRecyclerView.SetAdapter(_ticketsAdapter);
        }

        public void SetData(TicketCheckIn ticketData)
        {
            // Only the text after the first comma is decoded, which strips a prefix such as
            // "data:image/png;base64,". With no comma, IndexOf returns -1, the start becomes 0,
            // and the whole string is decoded.
            var bytes = Base64.Decode(ticketData.TicketAttachment.Substring(ticketData.TicketAttachment.IndexOf(",") + 1), Base64Flags.Default);
            Bitmap bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            _qrImageView.SetImageBitmap(bmp);

            _eventNameTextView.Text = _currentEventInfo?.Name;
            string dateTime = string.Empty;

            // Equal start and end use the single-day format; a null date on either side falls back
            // to the default DateTime when formatted. Without event info the date stays empty.
            if (_currentEventInfo != null)
            {
                if (_currentEventInfo.StartDate.Equals(_currentEventInfo.EndDate))
                {
                    dateTime = DateTimeStandardFormatsHelper.Instance.GetEventMenuSameDayDateTime(_currentEventInfo.StartDate.GetValueOrDefault());
                }
                else
                {
                    dateTime = DateTimeStandardFormatsHelper.Instance.GetEventMenuMultiDayeDateTime(_currentEventInfo.StartDate.GetValueOrDefault(), _currentEventInfo.EndDate.GetValueOrDefault());
                }
            }

            _dateTextView.Text = dateTime;
            _emailTextView.Text = ticketData.Email;
            // The previous ticket types are removed before adding new ones, so repeated loads do
            // not duplicate rows.
            TicketList.Clear();

            // A null or empty TicketType list hides the detail label and separator while still
            // refreshing the adapter, which then has zero rows.
            if (ticketData.TicketType?.Any()==true)
            {
                TicketList.AddRange(ticketData.TicketType);
                _ticketdetailTextView.Visibility = ViewStates.Visible;
                topSeparatorLine.Visibility = ViewStates.Visible;
            }
            else
            {
                _ticketdetailTextView.Visibility = ViewStates.Gone;
                topSeparatorLine.Visibility = ViewStates.Gone;
            }
            _ticketsAdapter.NotifyDataSetChanged();

            // Screen readers get the same text that is displayed; these lines run after every text
            // above is set, so the copies are current.
            _ticketdetailTextView.ContentDescription = _ticketdetailTextView.Text;
            _dateTextView.ContentDescription = _dateTextView.Text;
            _emailTextView.ContentDescription = _emailTextView.Text;
            _txtHeading.ContentDescription = _txtHeading.Text;
        }

        void RefereshIfGreaterThan5()
        {
            // With no stored record, the default DateTime (year 1) stays in place; the value is
            // only written to the log.
            var appEvent = new DateTime();
            try
            {
                // .Result blocks the UI thread until the SQLite lookup for this event id finishes.
                var lastdate = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId).Result;

                if (lastdate!= null)
                {
                    appEvent = lastdate.LastNotificationRequestTime;
                }
                Console.Error.WriteLine("DateTime.Now : " + DateTime.UtcNow.ToString());
                Console.Error.WriteLine("SqlLastTime : " + appEvent.ToString());
                // The load starts whatever the stored time is; both times above only go to the
                // error log.
                AddValuesToDatabase();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }
        public void AddValuesToDatabase()
        {
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    // A second loading dialog is shown for the network request, since the offline
                    // branch and both catch blocks dismiss the shared dialog.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading));

                    Task.Run(async () =>
                    {
                        // The API call runs on a pool thread using the auth token and event id
                        // read in OnCreate.
                        var response = await TicketCheckinAPI.GetInstance(Util.DBManagerParams).ParticipantCheckIn(_authToken, _eventId);

                        try
                        {
                            // A response without an attachment leaves the screen unchanged;
                            // SetData is queued on the UI thread.
                            RunOnUiThread(() =>
                            {
                                if (response.TicketAttachment != null)
                                {
                                    SetData(response);
                                }
                            });
                            // The dialog is dismissed right after SetData is queued, not after it
                            // has run on the UI thread.
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                        catch (Exception e)
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            Console.WriteLine(e.Message);
                        }
                    });
                }
                else
                {
                    // Offline the locally stored ticket is shown, followed by a notice that the
                    // data may not be current; the loading dialog from OnCreate is closed.
                    CustomAndHudDialog.Shared.Dismiss();
                    SetValuesFromDatabase();
                    DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.oops), Resources.GetString(Resource.String.no_internet_retrive_data), _ => { });
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                // Any exception from the network check or from showing the dialogs ends here as a
                // short toast with the exception message.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        public void SetValuesFromDatabase()
        {
            try
            {
                // The stored check-in is looked up by the same _eventId key, and .Result blocks
                // until the read completes.
                var response = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<TicketCheckIn>(_eventId).Result;
                // A missing record makes this access throw, and the empty catch swallows it, so
                // the offline screen stays blank apart from the notice.
                if (response.TicketAttachment != null)
                {
                    SetData(response);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
