/*
 * Shows a bottom sheet where the user picks whether programs are listed in the event's time zone
 * or the device's. OnAttach keeps the host when it is a ProgramListingActivity. OnCreateView
 * inflates the layout, applies fonts and sets the tick marks from the shared
 * Utils.ShowProgramsInLocalTimeZone flag. BindViews then reads the app and event ids, wires the
 * clicks and fills in the zone labels. Picking the mode already in effect just closes the sheet;
 * picking the other one flips the flag, swaps the ticks, asks the host to refresh and closes.
 */
using System;

using Google.Android.Material.BottomSheet;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using Android.Graphics;
using RenleDex.Standard.DB;
namespace EventApp
{
    public class ProgramOverlayFragment : BottomSheetDialogFragment
    {
        private LinearLayout btn_eventtimezone, btn_localtimezone;
        private TextView txt_eventTimeZone, txt_localTimeZone;
        private TextView timezoneclosebtn;
        private TextView eventTimeZoneTickIcon, localTimeZoneTickIcon;
        /// <summary>
        /// Set only when the host is a ProgramListingActivity. The fonts, resource strings and list
        /// refresh all go through it, so any other host leaves it null.
        /// </summary>
        private ProgramListingActivity context;
        /// <summary>
        /// Filled by BindViews from secure storage; SetTextforTimeZoneLayout uses it to load the
        /// event record for the label.
        /// </summary>
        private int _eventId;
        public ProgramOverlayFragment()
        {

        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ProgramListingActivity)
            {
                this.context = (ProgramListingActivity)context;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var window = this.Dialog.Window;
            View view = inflater.Inflate(Resource.Layout.layout_programtimezone, container, false);

            btn_eventtimezone = view.FindViewById<LinearLayout>(Resource.Id.btn_eventtimezone);
            btn_localtimezone = view.FindViewById<LinearLayout>(Resource.Id.btn_localtimezone);
            timezoneclosebtn = view.FindViewById<TextView>(Resource.Id.timezoneclosebtn);
            eventTimeZoneTickIcon = view.FindViewById<TextView>(Resource.Id.eventtimeZoneTickIcon);
            localTimeZoneTickIcon = view.FindViewById<TextView>(Resource.Id.localTimeZoneTickIcon);
            txt_eventTimeZone = view.FindViewById<TextView>(Resource.Id.eventtimeZoneTxt);
            txt_localTimeZone = view.FindViewById<TextView>(Resource.Id.localTimeZoneTxt);
            // The close button and tick marks use the icon typeface so the character codes below
            // draw as glyphs.
            timezoneclosebtn.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            txt_eventTimeZone.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
            txt_localTimeZone.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
            eventTimeZoneTickIcon.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            localTimeZoneTickIcon.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            eventTimeZoneTickIcon.Text = "\uF00C";
            localTimeZoneTickIcon.Text = "\uF00C";
            timezoneclosebtn.Text = "\uF00D";
            // Exactly one tick is visible: the event tick when the flag is false, the local tick
            // when it is true.
            eventTimeZoneTickIcon.Visibility = Utils.ShowProgramsInLocalTimeZone ? ViewStates.Gone : ViewStates.Visible;
            localTimeZoneTickIcon.Visibility = Utils.ShowProgramsInLocalTimeZone ? ViewStates.Visible : ViewStates.Gone;
            BindViews();


            return view;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
        }

        private void BindViews()
        {
            // Blocks on .Result to read the ids synchronously. The event id must be stored before
            // SetTextforTimeZoneLayout queries the event list, which is why this comes first.
            int _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
            ButtonClicks();
            SetTextforTimeZoneLayout();
        }

        private void ButtonClicks()
        {
            btn_eventtimezone.Click += Btn_eventtimezone_Click;
            btn_localtimezone.Click += Btn_localtimezone_Click;
            timezoneclosebtn.Click += Timezoneclosebtn_Click;

        }

        private void SetTextforTimeZoneLayout()
        {
            var localtimezone = TimeZoneInfo.Local;
            var eventdetail = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
            // Underscores in the device zone id become spaces for display, so an id such as
            // America/New_York is shown as America/New York.
            string localTimeZone = localtimezone.Id.Replace('_', '\u0020');
            // When no event row is found, both labels keep their layout text.
            if (eventdetail != null)
            {
                txt_localTimeZone.Text = context.Resources.GetString(Resource.String.my_device_time_zone_title) + " " + localTimeZone;
                txt_eventTimeZone.Text = context.Resources.GetString(Resource.String.event_time_zone_title) + " " + eventdetail.TimeZoneIanaDisplayName;
            }

        }

        private void Timezoneclosebtn_Click(object sender, EventArgs e)
        {
            // Closes the sheet without touching the time zone flag.
            Dialog.Dismiss();
        }

        private void Btn_localtimezone_Click(object sender, EventArgs e)
        {
           

            // Choosing the mode already in effect only closes the sheet, so the host's list is not
            // refreshed.
            if (Utils.ShowProgramsInLocalTimeZone) 
            {
                Dismiss();
            }
            else
            {
                // The shared flag changes before the host refresh is requested, so anything the
                // refresh reads from Utils sees the new choice.
                Utils.ShowProgramsInLocalTimeZone = true;
                eventTimeZoneTickIcon.Visibility = ViewStates.Gone;
                localTimeZoneTickIcon.Visibility = ViewStates.Visible;
                context.RefreshtheListToTimeZone();
                Dismiss();

            }

        }

        private void Btn_eventtimezone_Click(object sender, EventArgs e)
        {
        

            // Mirror of the local handler: a false flag means the event zone is already active, so
            // the sheet just closes.
            if (!Utils.ShowProgramsInLocalTimeZone)
            {
                Dismiss();
            }
            else
            {
                Utils.ShowProgramsInLocalTimeZone = false;
                eventTimeZoneTickIcon.Visibility = ViewStates.Visible;
                localTimeZoneTickIcon.Visibility = ViewStates.Gone;
                context.RefreshtheListToTimeZone();
                Dismiss();
            }
           
        }

        
    }
}
