/*
 * Plays an event video inside a WebView-backed activity that can shrink into a picture-in-picture
 * window. OnCreate gathers state in a fixed order: first the stored app id, auth token, event id
 * and event record, then the intent extras, then the stored live-stream record, and only then
 * builds the views and loads the player. That order matters because GetValues reads _eventId and
 * the intent link, and InitializeViews reads _currentEventInfo and _comesFrom. SetWebView chooses
 * a player page from _virtualMeetingType and wraps hosted pages in an iframe that carries the auth
 * token. Back, Home, swipe-down and the pip and chat icons all lead into pictureInPictureMode. The
 * lifecycle methods register the PIPKillReciever, reset the static VMPLAYINGID and raise
 * VideoPlayingStatus or ChatStatus for other screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Fragment.App;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using ChatLib = RenleDex.ChatLib;
using AndroidX.Core.View;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager2.Widget;
using System.Web;
using EventApp.Core.AppAsync;
using Try = System.Action;
using JAction = Java.Lang.IRunnable;
using LaunchMode = Android.Content.PM.LaunchMode;
namespace EventApp
{
	/// <summary>
	/// SingleTask with its own TaskAffinity keeps a single player instance in a separate task. The
	/// listed ConfigurationChanges send rotations to OnConfigurationChanged instead of recreating
	/// the activity, which would otherwise rebuild and reload the WebView.
	/// </summary>
	[Activity(Label = "", ResizeableActivity = true, Theme = "@style/Theme.MyAppTheme", TaskAffinity = "com.renledexevent.renledexgo.pip", AllowTaskReparenting = true, ParentActivity = typeof(BrandActivity), AutoRemoveFromRecents = true, ExcludeFromRecents = true, LaunchMode = LaunchMode.SingleTask, SupportsPictureInPicture = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize, Exported = false)]
	public class VideoPlayerFloatingActivity : AppCompatActivity, View.IOnClickListener, ICustomTouchListener
	{
		WebView mWebview;
		TextView pip;
		TextView txtVideoClose;
		TextView mTxtChromeCast;
		TextView txtIconChat;
		/// <summary>
		/// One builder is reused for every picture-in-picture entry and is also handed to the swipe
		/// touch listener.
		/// </summary>
		Android.App.PictureInPictureParams.Builder pictureInPictureParamsBuilder = new Android.App.PictureInPictureParams.Builder();
		RelativeLayout rel_ControlLayout;
		/// <summary>
		/// Registered in OnStart and unregistered in OnStop, so each registration has a matching
		/// removal within one visible period.
		/// </summary>
		HelperClasses.PIPKillReciever reciever;
		LiveStreamingDto _liveDtoObj;

		string _privateEventCode = string.Empty;
		string _virtualMeetingType = string.Empty;//type of video
		string _entityId = string.Empty;
		string _authToken = string.Empty;
		string _videoId = string.Empty;//url of video
		/// <summary>
		/// Set when the intent supplied its own link; HandleChromecastVisiblity then hides the cast
		/// icon.
		/// </summary>
		bool hidechromecast;
		/// <summary>
		/// SetWebView sets this for vonage so the first OnStart skips a reload. OnStop clears it,
		/// so a later OnStart reloads the page whose iframe was blanked.
		/// </summary>
		bool fromOnCreate;
		/// <summary>
		/// Request code matched in OnRequestPermissionsResult to pick out the camera request made
		/// from the cast icon.
		/// </summary>
		const int SCANNER_REQUEST = 7;
		int _eventId;
		int _programId;
		int _appId;
		/// <summary>
		/// Null when the ComesFrom extra is absent, in which case every _comesFrom.Equals check in
		/// this class is false.
		/// </summary>
		MuxVodType? _comesFrom;
		/// <summary>
		/// Static, so other classes can read which program is playing without an instance. It holds
		/// the program id while open and drops back to 0 on stop or close.
		/// </summary>
		public static int VMPLAYINGID = 0;

		/// <summary>
		/// Static events, so a handler stays attached across activity instances until its
		/// subscriber removes it.
		/// </summary>
		public static event Action<string> VideoPlayingStatus;
		public static event Action<string> ChatStatus;
		AllEvents _currentEventInfo;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.VideoPlayerFloatingActivity);
			reciever = new HelperClasses.PIPKillReciever();

			GetValuesFromPrefs();
			GetValuesFromIntent();
			GetValues();
			InitializeViews();
			HandleClickOnViews();
			HandleChromecastVisiblity();
			SetWebView();

		}

		void GetValuesFromIntent()
		{
			// Defaults to -1 when the extra is missing, and OnStop checks for -1 before reporting
			// a program id.
			_programId = Intent.GetIntExtra("ProgramItemId", -1);
			_entityId = Intent.GetStringExtra("EntityId");
			_comesFrom = Intent.GetStringExtra("ComesFrom")?.ToEnum(MuxVodType.LiveStreaming);
			_videoId = Intent.GetStringExtra("virtualmeetinglink");
			_virtualMeetingType = Intent.GetStringExtra("virtualmeetingType");
			// Published before any check so it reflects the program even when ComesFrom is
			// missing.
			VMPLAYINGID = _programId;
			if(_comesFrom == null)
			{
				// The toast only warns; OnCreate still runs the remaining setup with _comesFrom
				// null.
				Toast.MakeText(this, "Unknown host", ToastLength.Short).Show();
				return;
			}
		}
		void GetValues()
		{
			// Blocks the UI thread until the database read finishes. The record is loaded even
			// when the intent supplied a link, because HandleChromecastVisiblity reads it.
			_liveDtoObj = EventSQLClient.GetInstance(Util.DBManagerParams).GetLiveStreamingInfoForEvent(_eventId).GetAwaiter().GetResult();
			// A link from the intent wins. Only when it is absent does the stored LiveStreamData,
			// trimmed, become the video id.
			if (_videoId.IsValidString())
			{
				//chromeCast status id VMLinkData so hiding the cast
				hidechromecast = true;
				return;
			}
			else
			{
				if (_liveDtoObj != null && _liveDtoObj.LiveStreamData.IsValidString())
				{
					_videoId = _liveDtoObj.LiveStreamData.Trim();
				}
			}
		}
		void SetWebView()
		{
			// Base address for the hosted player pages and the base URL given to the WebView for
			// them.
			var URLPrefix = Networking.ManageUrl;

			// The iframe wraps a hosted player page at full width and height. The id vonageframe
			// is the element OnStop's script blanks.
			string sourceFormat = "<html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='";
			string endFormat = "'width='100%' height='100%' frameborder='0' id='vonageframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html>";

			string html_data = string.Empty;
			string language = Java.Util.Locale.Default.Language;
			// Falls back to English when the device locale reports no usable language.
			string lang = language.IsValidString() ? language : "en";
			// Tick count added to the mux and rtmp query strings, so each load builds a different
			// URL.
			var ts = DateTime.Now.Ticks;
			var myParticipant = EventHelper.GetMyParticipantInfo();
			// Comparisons are exact and case-sensitive, and a type matching none of these branches
			// leaves the WebView empty.
			if (_virtualMeetingType.Equals("youtube"))
			{
				// Loads a bundled asset page and passes the id in its query string.
				mWebview.LoadUrl("file:///android_asset/youtubeplayer.html?videoId=" + _videoId);

			}
			else if (_virtualMeetingType.Equals("vimeo"))
			{
				html_data = VimeoHelper.ReturnVimeoUrl(_videoId);

				// Vimeo links containing "event" get a base URL on the Vimeo site and zoom
				// controls; other Vimeo HTML is loaded without a base URL.
				if (_videoId.Contains("event"))
				{
					mWebview.LoadDataWithBaseURL("https://vimeo.com", html_data, "text/html", "UTF-8", null);
					mWebview.Settings.BuiltInZoomControls = true;
				}
				else
					mWebview.LoadData(html_data, "text/html", "UTF-8");
			}
			else if (_virtualMeetingType.Equals("vonage"))
			{
				// Only the auth token is escaped; the program id and language go into the query as
				// they are.
				html_data = sourceFormat + URLPrefix + "/vonageplayer.html?auth=" + Uri.EscapeDataString(_authToken) + "&programId=" + _programId.ToString() + "&lang=" + lang + endFormat;
				mWebview.LoadDataWithBaseURL(URLPrefix, html_data, "text/html", "UTF-8", null);
				fromOnCreate = true;
			}
			else if (_virtualMeetingType.Equals("mux"))
			{
				if (_entityId.IsValidString())
				{
					// entityType is the enum name of _comesFrom, or an empty string when it is
					// null. Without an entity id nothing loads and only a toast appears.
					html_data = sourceFormat + URLPrefix + "/vodplayer.html?auth=" + Uri.EscapeDataString(_authToken) + "&entityId=" + _entityId
					+ "&entityType=" + _comesFrom.ToString() + "&userhash=" + myParticipant.UserHash + "&lang=" + lang + "&playername=android&ts=" + ts + endFormat;
					mWebview.LoadDataWithBaseURL(URLPrefix, html_data, "text/html", "UTF-8", null);
				}
				else
					Toast.MakeText(this, "Entitiy Id is null", ToastLength.Short).Show();

			}
			else if (_virtualMeetingType.Equals("rtmp"))
			{
				// rtmp uses the same player page as mux, keyed by programId instead of entityId
				// and entityType.
				html_data = sourceFormat + URLPrefix + "/vodplayer.html?auth=" + Uri.EscapeDataString(_authToken) + "&programId=" + _programId.ToString()
					+ "&userhash=" + myParticipant.UserHash + "&lang=" + lang + "&playername=android&ts=" + ts + endFormat;
				mWebview.LoadDataWithBaseURL(URLPrefix, html_data, "text/html", "UTF-8", null);
			}
		
		}
		void GetValuesFromPrefs()
		{
			// Every read below blocks the UI thread. The app id must come first, because the
			// token, event id and event code keys are built from it.
			_appId = SecureStorageWrapper.GetCurrentAppId().GetAwaiter().GetResult();
			_authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).GetAwaiter().GetResult();
			_eventId = SecureStorageWrapper.GetEventId(_appId).GetAwaiter().GetResult();
			_privateEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).GetAwaiter().GetResult();
			// The event record supplies EnableChat for the chat icon in InitializeViews.
			_currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).GetAwaiter().GetResult();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (mWebview != null)
			{
				// Blanking the page before clearing the cache stops playback before the activity
				// goes away.
				mWebview.LoadUrl("about:blank");
				mWebview.ClearCache(true);
			}
		}
		void HandleChromecastVisiblity()
		{
			// Hidden when the stream disallows web access or the link came from the intent. For
			// example, a missing stored record plus no intent link leaves the icon visible.
			if ((_liveDtoObj != null && !_liveDtoObj.EnableWebAccessToStream) || hidechromecast)
			{
				mTxtChromeCast.Visibility = ViewStates.Gone;
			}
			else
				mTxtChromeCast.Visibility = ViewStates.Visible;
		}
		void HandleClickOnViews()
		{
			txtIconChat.SetOnClickListener(this);
			mTxtChromeCast.SetOnClickListener(this);
			pip.SetOnClickListener(this);
			txtVideoClose.SetOnClickListener(this);
			// Passes this activity as the ICustomTouchListener, whose onSwipeDown enters
			// picture-in-picture.
			mWebview.SetOnTouchListener(new OnSwipeTouchListener(this, pictureInPictureParamsBuilder, this));
		}
		void InitializeViews()
		{
			pip = FindViewById<TextView>(Resource.Id.txtIconFullScreen);
			txtVideoClose = FindViewById<TextView>(Resource.Id.txtVideoClose);
			txtIconChat = FindViewById<TextView>(Resource.Id.txtIconChat);
			mTxtChromeCast = FindViewById<TextView>(Resource.Id.txtIconCast);
			rel_ControlLayout = FindViewById<RelativeLayout>(Resource.Id.rel_ControlLayout);
			mWebview = FindViewById<WebView>(Resource.Id.mWebview);
			// Glyph codes drawn by the icon font applied below; the text and the typeface must
			// change together.
			txtVideoClose.Text = "\uf00d";
			mTxtChromeCast.Text = "\uf108";
			pip.Text = "\uf078";
			txtIconChat.Text = "\uf0e6";
			pip.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txtIconChat.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			mTxtChromeCast.SetTextColor(Color.White);
			txtVideoClose.SetTextColor(Color.White);
			pip.SetTextColor(Color.White);
			txtIconChat.SetTextColor(Color.White);
			// JavaScript is needed by the iframe and asset players, and turning off the gesture
			// requirement lets media start without a tap.
			mWebview.Settings.JavaScriptEnabled = true;
			mWebview.Settings.LoadWithOverviewMode = true;
			mWebview.Settings.UseWideViewPort = true;
			mWebview.Settings.MediaPlaybackRequiresUserGesture = false;
			// Chat shows only for event livestreams with chat enabled; a missing
			// _currentEventInfo or LiveStreamingDto hides it.
			if (_currentEventInfo?.LiveStreamingDto?.EnableChat == true && _comesFrom.Equals(MuxVodType.LiveStreaming))
			{
				txtIconChat.Visibility = ViewStates.Visible;
			}
			else
				txtIconChat.Visibility = ViewStates.Gone;

		}
		protected override void OnStart()
		{
			base.OnStart();
			// The action string must match whatever sends the kill broadcast to close this player.
			var intentFilter = new IntentFilter("com.renledexevent.killpip");
			// From Android 14, receivers registered at runtime must declare whether they are
			// exported. NotExported limits this one to broadcasts from the app.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.U)
			{
				RegisterReceiver(reciever, intentFilter, ReceiverFlags.NotExported);
			}
			else
			{
				RegisterReceiver(reciever, intentFilter);
			}

			// Reloads vonage only when returning after OnStop blanked the iframe; the first start
			// after OnCreate is skipped through fromOnCreate.
			if (_virtualMeetingType.Equals("vonage") && !fromOnCreate)
			{
				mWebview.Reload();
			}
		}
		protected override void OnUserLeaveHint()
		{
			base.OnUserLeaveHint();
			// Leaving with Home shrinks the video instead of stopping it, unless it is already in
			// picture-in-picture.
			if (!IsInPictureInPictureMode)
			{
				pictureInPictureMode();
			}
		}
		public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Configuration newConfig)
		{
			base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);
			// Controls are first reset to visible and then hidden while in picture-in-picture.
			// Utils.isinpicturemode mirrors the mode for shared code.
			pip.Visibility = ViewStates.Visible;
			txtVideoClose.Visibility = ViewStates.Visible;
			rel_ControlLayout.Visibility = ViewStates.Visible;
			Utils.isinpicturemode = false;
			if (IsInPictureInPictureMode)
			{
				pip.Visibility = ViewStates.Gone;
				txtIconChat.Visibility = ViewStates.Gone;
				txtVideoClose.Visibility = ViewStates.Gone;
				rel_ControlLayout.Visibility = ViewStates.Gone;
				Utils.isinpicturemode = true;
			}
		}
		/// <summary>
		/// With SingleTask, relaunching an open player lands here and the new extras are ignored,
		/// so the current video keeps playing.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
		}
		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			// Immersive full screen applies only in landscape while focused; any other state
			// restores the stable layout.
			if (hasFocus && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
			{
				hideSystemUI();
			}
			else
			{
				showSystemUI();
			}
		}
		public override void OnConfigurationChanged(Configuration newConfig)
		{
			// Called instead of recreation because of ConfigurationChanges. Landscape hides every
			// control, and portrait brings them back.
			base.OnConfigurationChanged(newConfig);
			if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
			{
				pip.Visibility = ViewStates.Gone;
				txtIconChat.Visibility = ViewStates.Gone;
				txtVideoClose.Visibility = ViewStates.Gone;
				rel_ControlLayout.Visibility = ViewStates.Gone;
			}
			else
			{
				pip.Visibility = ViewStates.Visible;
				// In portrait the chat icon hides for Program and ConcurrentLiveStreaming and
				// shows for any other source, including a null _comesFrom; EnableChat is not
				// rechecked here.
				if (_comesFrom.Equals(MuxVodType.Program) || _comesFrom.Equals(MuxVodType.ConcurrentLiveStreaming))
				{
					txtIconChat.Visibility = ViewStates.Gone;
				}
				else
					txtIconChat.Visibility = ViewStates.Visible;
				txtVideoClose.Visibility = ViewStates.Visible;
				rel_ControlLayout.Visibility = ViewStates.Visible;
			}
		}

		private void hideSystemUI()
		{
			// Hides the status and navigation bars while keeping the layout stable, so the WebView
			// does not jump when the bars return.
			Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable
					| SystemUiFlags.LayoutFullscreen
					| SystemUiFlags.HideNavigation
					| SystemUiFlags.Fullscreen
					| SystemUiFlags.Immersive);
		}
		private void showSystemUI()
		{
			Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable;
		}
		private bool CheckPIPPermissions()
		{
			AppOpsManager appOps = (AppOpsManager)GetSystemService(AppOpsService);
			// Only an explicit Allowed mode counts; default or ignored modes for the
			// picture-in-picture app op return false.
			return AppOpsManagerMode.Allowed == appOps.CheckOpNoThrow(AppOpsManager.OpstrPictureInPicture, Android.OS.Process.MyUid(), ApplicationContext.PackageName);
		}
		protected override void OnStop()
		{
			base.OnStop();
			// Resets the shared flags whenever the activity stops, whether the user closed it or
			// dismissed the picture-in-picture window.
			VMPLAYINGID = 0;
			Utils.isinpicturemode = false;
			//unregister broadcast reciver
			UnregisterReceiver(reciever);
			// Progress is reported only for Program and ConcurrentLiveStreaming sources. Mux
			// videos with an entity id report that id, and other types report the program id
			// unless it is -1.
			if (_comesFrom.Equals(MuxVodType.ConcurrentLiveStreaming) || (_comesFrom.Equals(MuxVodType.Program)))
			{
				if (_virtualMeetingType.Equals("mux") && _entityId.IsValidString())
					VideoPlayingStatus?.Invoke(_entityId);
				else if (_programId != -1)
					VideoPlayingStatus?.Invoke(_programId.ToString());
			}
			if (_virtualMeetingType.Equals("vonage"))
			{
				// Clearing the iframe src ends the vonage session while stopped; OnStart reloads
				// it because fromOnCreate becomes false.
				string javascript = "var videos = document.getElementById('vonageframe').setAttribute('src','')";
				mWebview.EvaluateJavascript(javascript, null);
				fromOnCreate = false;
			}
		}
		public override void OnBackPressed()
		{
			// Base is not called, so Back never closes the player directly. It enters
			// picture-in-picture, or finishes when that is not allowed.
			pictureInPictureMode();
		}
		void pictureInPictureMode()
		{
			if (CheckPIPPermissions())
			{

				// A 200:110 ratio, about 1.82 wide to 1 tall, sets the shape of the floating
				// window.
				Rational rational = new Rational(200, 110);
				// This Build result is discarded; the next line builds again from the same
				// builder, which now holds the ratio.
				pictureInPictureParamsBuilder.SetAspectRatio(rational).Build();
				EnterPictureInPictureMode(pictureInPictureParamsBuilder.Build());
			}
			else
			{
				// Without the app-op permission the player closes instead of staying full screen.
				Toast.MakeText(this, "Please enable Picture mode from app settings", ToastLength.Long).Show();
				Finish();
			}
		}
		public void OnClick(View v)
		{
			switch (v.Id)
			{
				case Resource.Id.txtIconFullScreen:
					{
						pictureInPictureMode();
						break;
					}
				case Resource.Id.txtIconChat:
					{
						pictureInPictureMode();
						// Enters picture-in-picture first so the video keeps playing in a small
						// window, then raises ChatStatus with the event id for LiveStreaming
						// sources only.
						if (_comesFrom.Equals(MuxVodType.LiveStreaming))
							ChatStatus?.Invoke(_eventId.ToString());
						break;
					}
				case Resource.Id.txtIconCast:
					{
						// The cast icon opens the QR scanner and closes this player. The scanner
						// is launched with module ModuleWatchLive here.
						if (CheckCallingOrSelfPermission(
							Android.Manifest.Permission.Camera) == Permission.Granted)
						{
							Finish();
							var intent = new Intent(this, typeof(QRScannerActivity));
							intent.PutExtra(ExtraConstants.EntityId.Value, 0);
							intent.PutExtra(ExtraConstants.EventId.Value, _eventId);
							intent.PutExtra(ExtraConstants.OverrideBackButton.Value, true);
							intent.PutExtra(ExtraConstants.WebAccess.Value, true);
							intent.PutExtra(ExtraConstants.WebAccessModule.Value, ExtraConstants.ModuleWatchLive);
							intent.PutExtra(ExtraConstants.Title.Value, Resources.GetString(EventApp.Resource.String.btn_scan_to_watch_from_lib));
							if (string.IsNullOrEmpty(_privateEventCode))
								intent.PutExtra(ExtraConstants.EventCode.Value, string.Empty);
							else
								intent.PutExtra(ExtraConstants.EventCode.Value, _privateEventCode);
							StartActivity(intent);
							OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
						}
						else
						{
							// After an earlier denial the user is sent to app settings instead of
							// being prompted again.
							if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
							{
								SettingHelper.GotoSetting(this, Resources.GetString(EventApp.Resource.String.alert_Camera_Permission));
								break;
							}

							// The list only ever holds the camera permission, and the result comes
							// back with SCANNER_REQUEST.
							List<string> permissionList = new List<string>();
							if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
								permissionList.Add(Android.Manifest.Permission.Camera);

							ActivityCompat.RequestPermissions(this, permissionList.ToArray(), SCANNER_REQUEST);
						}
						break;
					}
				case Resource.Id.txtVideoClose:
					{
						if (mWebview != null)
						{
							// Same teardown as OnDestroy, plus clearing VMPLAYINGID before
							// finishing.
							mWebview.LoadUrl("about:blank");
							mWebview.ClearCache(true);
						}
						VMPLAYINGID = 0;
						Finish();
						break;
					}
			}
		}
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			if (requestCode == SCANNER_REQUEST)
			{
				// A single Denied entry blocks the scanner launch.
				bool hasPersmission = true;
				foreach (Permission res in grantResults)
				{
					if (res == Permission.Denied)
						hasPersmission = false;
				}
				if (hasPersmission)
				{
					Finish();
					Intent intent = new Intent(this, typeof(QRScannerActivity));
					intent.PutExtra(ExtraConstants.EntityId.Value, 0);
					intent.PutExtra(ExtraConstants.EventId.Value, _eventId);
					intent.PutExtra(ExtraConstants.OverrideBackButton.Value, true);
					intent.PutExtra(ExtraConstants.WebAccess.Value, true);
					intent.PutExtra(ExtraConstants.Title.Value, Resources.GetString(EventApp.Resource.String.btn_scan_to_watch_from_lib));
					// Unlike the direct path in OnClick, the module here depends on the code:
					// ModuleEvent without a private event code, ModulePrivateEvent with one.
					if (string.IsNullOrEmpty(_privateEventCode))
					{
						intent.PutExtra(ExtraConstants.EventCode.Value, string.Empty);
						intent.PutExtra(ExtraConstants.WebAccessModule.Value, ExtraConstants.ModuleEvent);
					}
					else
					{
						intent.PutExtra(ExtraConstants.EventCode.Value, _privateEventCode);
						intent.PutExtra(ExtraConstants.WebAccessModule.Value, ExtraConstants.ModulePrivateEvent);
					}

					StartActivity(intent);
					OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
				}
				else
				{
					// After denial the user is sent to app settings to grant the camera.
					SettingHelper.GotoSetting(this, Resources.GetString(EventApp.Resource.String.alert_Camera_Permission));
				}

			}
			else
			{
				base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			}
		}
		public void onSwipeDown()
		{
			pictureInPictureMode();
		}
		protected override void AttachBaseContext(Context @base)
		{
			// Wraps the base context through LocaleHelper before attaching, so resources in this
			// activity resolve in the chosen locale.
			var newContext = LocaleHelper.onAttach(@base);
			base.AttachBaseContext(newContext);
		}
	}
}
