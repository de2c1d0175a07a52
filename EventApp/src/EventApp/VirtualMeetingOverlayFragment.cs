/*
 * Shows a bottom sheet for joining a virtual meeting. The user can open the meeting link on the
 * phone in WebviewActivity or scan a code shown on a computer with QRScannerActivity. One
 * constructor serves a program item and tags the scan with the ProgramVirtualMeeting module. The
 * other serves a whole event, keeps the calling activity to finish on dismiss, and uses
 * EventWatchLive. A missing camera permission is requested on the host activity with request code
 * 7, so that activity handles the result.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Fragment.App;
using BranchSDK;
using EventApp.HelperClasses;
using Google.Android.Material.BottomSheet;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.OS;
using Android.Media;
using Android.Views.InputMethods;
using AndroidX.Core.App;
using RenleDex.Standard.HelperClasses;
using UserStateManagement.Standard;
using Android;
using Microsoft.Maui.Networking;
using Trace = System.Diagnostics.Trace;
using EventApp.Core.HelperClasses;
using VirtualMeetingType = RenleDex.Standard.HelperClasses.VirtualMeetingType;

namespace EventApp
{
    public class VirtualMeetingOverlayFragment : BottomSheetDialogFragment
    {
        LinearLayout linrootvmzone;
        TextView phonetxt, computertxt, vmclosebtn;
        Context context;
        FrameLayout virtualMeetingfragment;
        string virtualMeetingLink;
        VirtualMeetingType meetingType;
        string VirtualMeetingCode;
        string VirtualMeetingAdminBaseUrl;
        /// <summary>
        /// Set only by the event constructor. OnDismiss finishes this activity when
        /// CloseCallingActivity is true, which that constructor already sets.
        /// </summary>
        FragmentActivity callingActivity;
        bool CloseCallingActivity;
        /// <summary>
        /// Matches SCANNER_REQUEST in BaseActivity, whose permission handler opens the scanner when
        /// the host derives from it.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        int GlobleEventId, ProgramItemId;
        string privateeventcode;
        string webaccessmodule;
        AllEvents currentEventInfo;
        /// <summary>
        /// Program-item variant: there is no calling activity, so dismissing the sheet finishes
        /// nothing.
        /// </summary>
        public VirtualMeetingOverlayFragment(int GlobleEventId, FrameLayout virtualMeetingfragment, string virtualMeetingLink, VirtualMeetingType meetingType, string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl, int ProgramItemId, String privateeventcode)
        {
            this.virtualMeetingfragment = virtualMeetingfragment;
            this.virtualMeetingLink = virtualMeetingLink;
            this.meetingType = meetingType;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.GlobleEventId = GlobleEventId;
            this.ProgramItemId = ProgramItemId;
            this.privateeventcode = privateeventcode;
            webaccessmodule = "ProgramVirtualMeeting";
        }
        /// <summary>
        /// Event variant: ProgramItemId keeps its default of 0, so the scanner receives EntityId 0.
        /// </summary>
        public VirtualMeetingOverlayFragment(int GlobleEventId, FrameLayout virtualMeetingfragment, string virtualMeetingLink, VirtualMeetingType meetingType, string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl, FragmentActivity activity, String privateeventcode)
        {
            this.virtualMeetingfragment = virtualMeetingfragment;
            this.virtualMeetingLink = virtualMeetingLink;
            this.meetingType = meetingType;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.GlobleEventId = GlobleEventId;
            this.privateeventcode = privateeventcode;
            this.callingActivity = activity;
            this.CloseCallingActivity = true;
            webaccessmodule = "EventWatchLive";
        }

        /// <summary>
        /// Public parameterless constructor, needed when Android recreates the fragment. After that
        /// only the link, event id, item id, event code and module come back from saved state;
        /// every other field keeps its default.
        /// </summary>
        public VirtualMeetingOverlayFragment() : base()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (outState != null)
            {
                // Only these values survive recreation; OnViewStateRestored reads them back under
                // the same keys.
                outState.PutString("virtualMeetingLink", virtualMeetingLink);
                outState.PutInt("GlobleEventId", GlobleEventId);
                outState.PutInt("ProgramItemId", ProgramItemId);
                outState.PutString("privateeventcode", privateeventcode);
                outState.PutString("webaccessmodule", webaccessmodule);
            }
        }

        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            if (savedInstanceState != null)
            {
                // This runs after OnCreateView, but the click handlers read the fields at click
                // time, so they see the restored values.
                virtualMeetingLink = savedInstanceState.GetString("virtualMeetingLink");
                GlobleEventId = savedInstanceState.GetInt("GlobleEventId");
                ProgramItemId = savedInstanceState.GetInt("ProgramItemId");
                privateeventcode = savedInstanceState.GetString("privateeventcode");
                webaccessmodule = savedInstanceState.GetString("webaccessmodule");
            }
        }

        /// <summary>
        /// Stores the host context, which is used later for resources, fonts, permission checks and
        /// intents.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            this.context = context;
        }

        /// <summary>
        /// Inflates the layout and keeps its views. It then loads the event record for
        /// GlobleEventId by blocking on the database call, and fills texts, fonts and click
        /// handlers. This relies on OnAttach having stored context, which Android calls before the
        /// view is created.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var window = (this.Dialog).Window;

            View vmError = inflater.Inflate(Resource.Layout.VirtualMeetingOverlayFragment, container, false);

            linrootvmzone = vmError.FindViewById<LinearLayout>(Resource.Id.linrootvmzone);
            phonetxt = vmError.FindViewById<TextView>(Resource.Id.phonetxt);
            computertxt = vmError.FindViewById<TextView>(Resource.Id.computertxt);
            vmclosebtn = vmError.FindViewById<TextView>(Resource.Id.vmclosebtn);

            currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(GlobleEventId).Result;
            AddTimeZoneLayout();

            return vmError;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Runs on every dismissal, including those made by the click handlers, so choosing an
        /// option in the event variant also finishes the calling activity.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            if (callingActivity != null && CloseCallingActivity)
            {
                callingActivity.Finish();
            }
        }

        private void AddTimeZoneLayout()
        {
            // Texts and fonts are set before the click handlers are attached.
            SetTextforTimeZoneLayout();
            SetTypefaceforTimeZoneLayout();
            HandleClicksForTimeZoneLayout();
        }

        private void HandleClicksForTimeZoneLayout()
        {

            phonetxt.Click += Btn_phonetxt_Click;
            computertxt.Click += Btn_computertxt_Click;
            vmclosebtn.Click += VMclosebtn_Click;

        }

        private void VMclosebtn_Click(object sender, EventArgs e)
        {
            this.Dialog.Dismiss();
        }

        private void SetTypefaceforTimeZoneLayout()
        {
            vmclosebtn.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            phonetxt.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
            computertxt.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
        }

        private void SetTextforTimeZoneLayout()
        {
            vmclosebtn.Text = "\uf00d";
            phonetxt.Text = context.Resources.GetString(Resource.String.virtualmeeting_phonly);
            computertxt.Text = context.Resources.GetString(Resource.String.virtualmeeting_scanqr);
        }

        /// <summary>
        /// When a calling activity exists, this sets CloseCallingActivity again. It broadcasts the
        /// shown action when Core.Utils.isinpicturemode is set, then dismisses the sheet before
        /// starting WebviewActivity. With a null or empty link the click only dismisses.
        /// </summary>
        private async void Btn_phonetxt_Click(object sender, EventArgs e)
        {
            if ( callingActivity != null)
            {
                CloseCallingActivity = true;
            }

            if (Core.Utils.isinpicturemode)
            {
                Intent mi = new Intent("com.renledexevent.killpip");
                context.SendBroadcast(mi);
            }
            this.Dialog.Dismiss();
            if (!string.IsNullOrEmpty(virtualMeetingLink))
            {
                var textUrl = virtualMeetingLink;
                Intent intent = new Intent(context, typeof(WebviewActivity));
                intent.PutExtra("textUrl", textUrl);
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// With the camera granted, this opens the scanner with ProgramItemId, the event id, web
        /// access on, the saved module, and the private event code or an empty one, then dismisses.
        /// If Android would show a rationale, the user is sent to settings and the sheet stays
        /// open. Otherwise the camera is requested on the host activity. The sheet is dismissed
        /// there only in the program-item variant; in the event variant it stays open and the
        /// calling activity is not finished.
        /// </summary>
        private void Btn_computertxt_Click(object sender, EventArgs e)
        {
            if ((int)context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == (int)Android.Content.PM.Permission.Granted)
            {
                Intent intent = new Intent(context, typeof(QRScannerActivity));
                intent.PutExtra("EntityId", ProgramItemId);
                intent.PutExtra("EventId", GlobleEventId);
                intent.PutExtra("OverrideBackButton", true);
                intent.PutExtra("WebAccess", true);
                intent.PutExtra("WebAccessModule", webaccessmodule);
                intent.PutExtra("Title", this.Resources.GetString(Resource.String.OnlineEvents));
                if (string.IsNullOrEmpty(privateeventcode))
                {
                    intent.PutExtra("EventCode", string.Empty);
                }
                else
                {
                    intent.PutExtra("EventCode", privateeventcode);
                }
                this.StartActivity(intent);
                // Uses the host activity to apply the animation pair to the scanner launch.
                Activity.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                this.Dialog.Dismiss();
            }
            else if (ActivityCompat.ShouldShowRequestPermissionRationale((Activity)context, Android.Manifest.Permission.Camera))
            {
                SettingHelper.GotoSetting((Activity)context, this.Resources.GetString(Resource.String.scan_code_error));
            }
            else
            {
                List<string> permissionNeeded = new List<string>();
                if ((int)context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != (int)Android.Content.PM.Permission.Granted)
                {
                    permissionNeeded.Add(Android.Manifest.Permission.Camera);
                }
                ActivityCompat.RequestPermissions((Activity)context, permissionNeeded.ToArray(), SCANNER_REQUEST);
                if (callingActivity == null)
                {
                    this.Dialog.Dismiss();
                }

            }
        }

        public override void OnStop()
        {
            base.OnStop();
        }
    }
}
