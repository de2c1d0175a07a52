/*
 * Hosts a dialog fragment that presents an external virtual meeting chosen from intent extras.
 * OnCreate reads the meeting URL, admin URL, code, event id and event code, maps the meeting type
 * text to VirtualMeetingType and shows VirtualMeetingOverlayFragment only when a URL is present.
 * The fragment receives this activity, and the activity answers camera permission results for
 * SCANNER_REQUEST by opening the QR scanner with the stored event id and code.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using EventApp.Core.AppAsync;
using EventApp.Core.HelperClasses;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using EventApp.HelperClasses;
using VirtualMeetingType = RenleDex.Standard.HelperClasses.VirtualMeetingType;

namespace EventApp
{
	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/dialogFragmentStyle", Exported = false)]
	public class VirtualMeetingHelperActivity : FragmentActivity
	{
		FrameLayout virtualMeetingfragment;
		VirtualMeetingType virtualMeetingType;
		const int SCANNER_REQUEST = 7;
		int GlobleEventId;
		string privateEventCode;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.VirtualMeetingHelperActivity);
			virtualMeetingfragment = FindViewById<FrameLayout>(Resource.Id.fragmentVirtualMeeting);
			var meetingUrl = Intent.GetStringExtra("MeetingUrl");
			var meetingType = Intent.GetStringExtra("MeetingType");
			var adminUrl = Intent.GetStringExtra("MeetingUrlAdmin");
			var meetingCode = Intent.GetStringExtra("MeetingCode");
			GlobleEventId = Intent.GetIntExtra("GlobleEventId", -1);
			privateEventCode = Intent.GetStringExtra("GlobleEventcode");

			// Lower-casing makes the match case-insensitive: "Zoom" becomes "zoom" and maps to
			// Zoom, while any unlisted name maps to Unknown.
			meetingType = meetingType.ToLower();
			switch (meetingType)
			{
				case "microsoftteams":
					virtualMeetingType = VirtualMeetingType.MicrsoftTeams;
					break;
				case "zoom":
					virtualMeetingType = VirtualMeetingType.Zoom;
					break;
				case "gotomeeting":
					virtualMeetingType = VirtualMeetingType.GotoMeeting;
					break;
				case "gotowebinar":
					virtualMeetingType = VirtualMeetingType.GotoWebinar;
					break;
				default:
					virtualMeetingType = VirtualMeetingType.Unknown;
					break;
			}
			// Without a URL no dialog appears and the activity shows only its empty frame.
			if (!string.IsNullOrEmpty(meetingUrl))
			{
				// The fragment receives the frame, both URLs, the code, the event id and event
				// code, and this activity.
				AndroidX.Fragment.App.DialogFragment newFragment = new VirtualMeetingOverlayFragment(GlobleEventId, virtualMeetingfragment, meetingUrl, virtualMeetingType, meetingCode, adminUrl, this, privateEventCode);
				newFragment.SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.CustomDialog);
				newFragment.Show(SupportFragmentManager, "mydialog");
				var ft = SupportFragmentManager.BeginTransaction();
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Only requests that use code 7 are handled here; any other code goes to the base
			// class.
			if (requestCode == SCANNER_REQUEST)
			{
				bool hasPersmission = true;
				foreach (Permission res in grantResults)
				{
					if (res == Permission.Denied)
						hasPersmission = false;

				}
				if (hasPersmission)
				{
					// Finishes this helper before opening the scanner, so Back from the scanner
					// does not return here.
					Finish();
					Intent intent = new Intent(this, typeof(QRScannerActivity));
					intent.PutExtra(ExtraConstants.EntityId.Value, 0);
					intent.PutExtra(ExtraConstants.EventId.Value, GlobleEventId);
					intent.PutExtra(ExtraConstants.OverrideBackButton.Value, true);
					intent.PutExtra(ExtraConstants.WebAccess.Value, true);
					intent.PutExtra(ExtraConstants.WebAccessModule.Value, ExtraConstants.ModuleWatchLive);
					intent.PutExtra(ExtraConstants.Title.Value, Resources.GetString(EventApp.Resource.String.btn_scan_to_watch_from_lib));
					if (string.IsNullOrEmpty(privateEventCode))
						intent.PutExtra(ExtraConstants.EventCode.Value, string.Empty);
					else
						intent.PutExtra(ExtraConstants.EventCode.Value, privateEventCode);
					StartActivity(intent);
					OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
				}
				else
				{
					// On denial it only shows a toast. Unlike the video player, it does not open
					// app settings.
					Toast.MakeText(this, Resources.GetString(EventApp.Resource.String.alert_Camera_Permission), ToastLength.Short).Show();
				}

			}
			else
			{
				base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			}
		}
		protected override void AttachBaseContext(Context @base)
		{
			var newContext = LocaleHelper.onAttach(@base);
			base.AttachBaseContext(newContext);
		}
	}
}
