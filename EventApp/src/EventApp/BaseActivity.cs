/*
 * Provides the base for activities that sit over a sliding menu. OnCreate hides the title, sets
 * the view behind the menu, then loads app, event, participant and group data from secure storage
 * and the local databases into fields that subclasses read. Permission results for four request
 * codes open the QR scanner or the licence PDF when every permission was granted, and send the
 * user to settings otherwise. Back must be pressed twice within 500 ms to leave, and a one-time
 * confirmation dialog may appear on resume.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.HelperClasses;
using SlidingMenuSharp.App;
using SlidingMenuSharp;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Content.PM;
using Java.IO;
using AndroidX.Core.App;
using Android;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp
{
	[Activity (Exported = false)]

	public class BaseActivity : SlidingFragmentActivity
	{

		// This will determine the event to be fired by raising the key up from the menu

		public bool IsKeyUpDefaultBehaviour = false;
        /// <summary>
        /// Static, so one flag is shared by every BaseActivity instance. OnKeyUp sets it on the
        /// first Back press, and a delayed callback clears it after 500 ms.
        /// </summary>
        public static bool IsBackButtonPressedOnce;

		/// <summary>
		/// Filled by GetValuesFromPrefs during OnCreate. Subclasses can rely on these only after
		/// base.OnCreate has run.
		/// </summary>
		public int _appId;
		public string _authToken;
		public int _eventId;
		public string eventCode;
		public ApplicationInformation _applicationInfo;
		public AllEvents _currentEventInfo;
		public Participant _myParticipantInfo;
		protected string _participantGroups;

		/// <summary>
		/// OnRequestPermissionsResult picks its branch by these codes. SCANNER_REQUEST has the same
		/// value as the constant in VirtualMeetingOverlayFragment, which requests the camera on its
		/// host activity. When that host is a BaseActivity, the result lands in the scanner branch
		/// here.
		/// </summary>
		const int CAMERA_REQUEST = 1;
		const int StORAGE_REQUEST = 2;
        const int CHECK_IN_REQUEST = 3;
        const int SCANNER_REQUEST = 7;

		/// <summary>
		/// Each read blocks on .Result, and the order matters. The app id comes first because every
		/// storage key and record lookup is built from it. The event id must be known before the
		/// event record is loaded, and the participant info must be loaded before its Id is used to
		/// fetch the group string.
		/// </summary>
		void GetValuesFromPrefs ()
		{
            _appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            _authToken = EventApp.Core.HelperClasses.SecureStorageWrapper.Get(Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
			_eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;
            _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId, "").Result;
			eventCode = _currentEventInfo.EventCode;
			_applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
            _myParticipantInfo = Core.HelperClasses.EventHelper.GetMyParticipantInfo(_appId, _authToken, 0);
			_participantGroups = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, _myParticipantInfo.Id).Result;
        }


		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

            // Requested before any content is set, because Android accepts window features only
            // before the content view exists.
            RequestWindowFeature(WindowFeatures.NoTitle);

            // Sets the view that sits behind the sliding content.
            SetBehindContentView(Resource.Layout.FieldGuideLayout);

            GetValuesFromPrefs();
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Camera branch: any Denied entry blocks the scanner. An empty grantResults array
            // leaves permitted true.
            if (requestCode == CAMERA_REQUEST)
            {
                var permitted = true;
                foreach (var val in grantResults)
                {
                    if (val == Android.Content.PM.Permission.Denied)

                        permitted = false;
                }

                if (permitted)
                {
                    // Opens the scanner for the current event with web access off and back
                    // handling not overridden, titled with the MyCodes string.
                    Intent intent = new Intent(this, typeof(QRScannerActivity));
                    intent.PutExtra("EventId", _eventId);
                    intent.PutExtra("OverrideBackButton", false);
                    intent.PutExtra("WebAccess", false);
                    intent.PutExtra("Title", base.Resources.GetString(Resource.String.MyCodes));
                    this.StartActivity(intent);

                    // Applies the enter/exit animation pair to the transition just started.
                    this.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.scan_code_error));
                }
            }
			else if(requestCode == StORAGE_REQUEST)
            {
				// Storage branch: when every entry is granted, OpenLicencePDFfile runs again and
				// this time passes its own permission check.
				var permitted = true;
				foreach (var val in grantResults)
				{ 
					if (val == Android.Content.PM.Permission.Denied)
					{ 
						permitted = false; 
					}
				}

				if (permitted)
				{
					OpenLicencePDFfile();
				}
				else
				{
					SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.licence_error));
				}
			}
			else if (requestCode == CHECK_IN_REQUEST)
            {
                // Check-in branch: builds the same scanner intent as the camera branch, so both
                // request codes lead to the same screen.
                bool permitted = true;
                foreach (var val in grantResults)
                {
                    if (val == Android.Content.PM.Permission.Denied)
                    {
                        permitted = false;
                    }
                }

                if (permitted)
                {
                    Intent intent = new Intent(this, typeof(QRScannerActivity));
                    intent.PutExtra("EventId", _eventId);
                    intent.PutExtra("OverrideBackButton", false);
                    intent.PutExtra("WebAccess", false);
                    intent.PutExtra("Title", base.Resources.GetString(Resource.String.MyCodes));
                    this.StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.scan_code_error));
                }
            }
            else if (requestCode == SCANNER_REQUEST)
            {
                try
                {
                    // Reads the app and event ids fresh from storage rather than from the fields,
                    // blocking on each. Any exception in this branch is only written to the
                    // console, and no scanner opens.
                    int appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                    int eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(appId).Result;
                    string privateeventCode = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode")).Result;
                    bool permitted = true;
                    foreach (Android.Content.PM.Permission val in grantResults)
                    {
                        if (val == Android.Content.PM.Permission.Denied)
                        {
                            permitted = false;
                        }
                    }

                    if (permitted)
                    {
                        Intent intent = new Intent(this, typeof(QRScannerActivity));
                        intent.PutExtra("EntityId", 0);
                        intent.PutExtra("EventId", eventId);
                        intent.PutExtra("OverrideBackButton", false);
                        intent.PutExtra("WebAccess", true);
                        intent.PutExtra("Title", base.Resources.GetString(Resource.String.OnlineEvents));
                        // Example: no stored GlobalEventCode gives EventCode "" and module
                        // PublicEvent. A stored code "ABC" is passed on with module PrivateEvent.
                        if (string.IsNullOrEmpty(privateeventCode))
                        {
                            intent.PutExtra("EventCode", string.Empty);
                            intent.PutExtra("WebAccessModule", "PublicEvent");
                        }
                        else
                        {
                            intent.PutExtra("EventCode", privateeventCode);
                            intent.PutExtra("WebAccessModule", "PrivateEvent");
                        }
                        this.StartActivity(intent);
                        this.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                    }
                    else
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.scan_code_error));
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("BaseActivity: " + ex.StackTrace);
                }
            }

            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

		/// <summary>
		/// Copies the licencedetails.pdf asset into the app's external files directory, overwriting
		/// any earlier copy, and opens it with an app that handles application/pdf. The asset goes
		/// through a MemoryStream so the whole file is written in one WriteAllBytes call.
		/// </summary>
		void OpenLicencePDFfile()
		{
			BaseActivity context = this;

			// Both storage permissions must be granted. Otherwise the request path below runs, and
			// the storage result handler calls this method again.
			if ((int)context.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == (int)Android.Content.PM.Permission.Granted
				&& (int)context.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == (int)Android.Content.PM.Permission.Granted)
			{

				string pdf = "licencedetails.pdf";
				string localFilename = System.IO.Path.Combine(context.ApplicationContext.GetExternalFilesDir(null).AbsolutePath, pdf);

				using (var sr = new StreamReader (context.Assets.Open(pdf)))
				{
					using (var ms = new MemoryStream ())
					{
						sr.BaseStream.CopyTo (ms);

						byte [] pdfresult = ms.ToArray ();

						System.IO.File.WriteAllBytes (localFilename, pdfresult);
					}
				}

				// The viewer gets a content URI from the FileProvider rather than a file path.
				// GrantReadUriPermission on the intent lets it read that URI.
				Android.Net.Uri path = AndroidX.Core.Content.FileProvider.GetUriForFile (context, "com.renledexevent.renledexgo.fileprovider", new Java.IO.File (localFilename));
				Intent intent = new Intent (Intent.ActionView);
				intent.SetFlags (ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
				intent.SetDataAndType (path, "application/pdf");
				try
				{
					context.StartActivity (intent);
				}

				catch (Android.Content.ActivityNotFoundException e)
				{
					// Reached when no installed app can view PDFs. The flag below is reset in both
					// cases.
					Toast.MakeText (this, "NO Pdf Viewer", ToastLength.Short).Show ();
				}

				BaseActivityHelper.isLicenceSlicked = false;

			}

			else
                             
			{
				// Android reports a rationale only after the user has refused before. When it
				// would show one for both permissions, the user is sent to settings instead of
				// being asked again.
				if (ActivityCompat.ShouldShowRequestPermissionRationale ((Activity)this, Android.Manifest.Permission.ReadExternalStorage)
				  && ActivityCompat.ShouldShowRequestPermissionRationale ((Activity)this, Android.Manifest.Permission.WriteExternalStorage))
				{
					SettingHelper.GotoSetting (this, Resources.GetString (Resource.String.licence_error));
				}

				else
				{
					var permissionNeeded = new List<string> ();
					// Both storage permissions are requested only when both are missing. If
					// exactly one is missing, only that one is requested. Any result comes
					// back under StORAGE_REQUEST.
					if ((int)context.CheckCallingOrSelfPermission (Android.Manifest.Permission.ReadExternalStorage) != (int)Android.Content.PM.Permission.Granted
						&& (int)context.CheckCallingOrSelfPermission (Android.Manifest.Permission.WriteExternalStorage) != (int)Android.Content.PM.Permission.Granted)
					{
						permissionNeeded.AddRange (new List<string> { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage });
					}
						
					else if ((int)context.CheckCallingOrSelfPermission (Android.Manifest.Permission.ReadExternalStorage) != (int)Android.Content.PM.Permission.Granted)
					{
						permissionNeeded.Add (Android.Manifest.Permission.ReadExternalStorage);
					}
					else if ((int)context.CheckCallingOrSelfPermission (Android.Manifest.Permission.WriteExternalStorage) != (int)Android.Content.PM.Permission.Granted)
					{
						permissionNeeded.Add (Android.Manifest.Permission.WriteExternalStorage);
					}
					
					if (permissionNeeded.Count > 0)
					{
						ActivityCompat.RequestPermissions ((Activity)context, permissionNeeded.ToArray (), StORAGE_REQUEST);
					}

				}
			}
		}

		/// <summary>
		/// When IsKeyUpDefaultBehaviour is false and the SDK level is above 15, Back needs two
		/// presses within 500 ms to leave. The first press toggles the sliding menu and arms the
		/// shared flag. The second runs OnBackPressed and FinishAffinity, which also finishes the
		/// activities below this one in the task that share its affinity. Example: presses at 0 ms
		/// and 300 ms exit, while presses at 0 ms and 700 ms toggle the menu twice.
		/// </summary>
		public override bool OnKeyUp (Android.Views.Keycode keyCode, KeyEvent e)
		{
			if (IsKeyUpDefaultBehaviour) {
				return base.OnKeyUp (keyCode, e);
			} else {
                //To check the current device version is it below or above of android 4.0.4
                if ((int)Build.VERSION.SdkInt <= 15)
                {
                    return base.OnKeyUp(keyCode, e);
                }
                else
                {
                    if (keyCode == Keycode.Back)
                    {

                        if (IsBackButtonPressedOnce)
                        {
                            base.OnBackPressed();
                            this.FinishAffinity();
                            return true;
                        }
                        Toggle();
                        IsBackButtonPressedOnce = true;
                        var handler = new Handler();
                        // The reset is posted through a Handler on the current thread and then run
                        // on the UI thread. Both Back paths return true, so the base class does
                        // not handle the event as well.
                        handler.PostDelayed(() => { RunOnUiThread(() => { IsBackButtonPressedOnce = false; }); }, 500);
                        return true;


                    }

                    return base.OnKeyUp(keyCode, e);
                }


			}
		}

        protected override void OnResume()
        {
            base.OnResume();

            // The flag is cleared right after the dialog is shown, so the dialog appears once each
            // time the flag is set.
            if (Util.IsShowOkDialogOnScannerClose)
            {
                ShowOkDialog(this.Resources.GetString(Resource.String.scanned_valid));
                Util.IsShowOkDialogOnScannerClose = false;
            }
        }

        /// <summary>
        /// Builds a non-cancelable alert with an empty title and a single OK button. Pressing OK
        /// hides and cancels the alert and dismisses the shared CustomAndHud dialog on the UI
        /// thread.
        /// </summary>
        public async void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;

            adDialog = new AlertDialog.Builder(this).Create();
            adDialog.SetTitle("");
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(Resources.GetString(Resource.String.ok_btn_title_toast), (s, args) =>
            {
                RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHud.CustomAndHudDialog.Shared.Dismiss();

                });
            });
            adDialog.Show();
        }

        /// <summary>
        /// The context returned by LocaleHelper.onAttach replaces the one Android supplies, so the
        /// resources this activity loads resolve through it.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            Context context = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }
}
