/*
 * Shows the details of one program inside a fragment, under a header bar of back, favourite and
 * calendar icons styled with the current event's branding. OnCreate blocks on secure storage for
 * the app id, auth token and event id, loads the event and the program item from the local
 * databases, styles the header, and then places a ProgramFragment under the tag
 * "ProgramSingleFragment". The favourite click handler later finds that fragment by the same tag
 * and asks it for, and changes, the favourite state. OnResume shows a one-off OK dialog when a
 * shared flag in Util is set.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using static Android.Views.View;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using EventApp.Core;
using RenleDex.Standard.Model;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;

using RelativeLayout = Android.Widget.RelativeLayout;
using Console = System.Console;
using AndroidX.Fragment.App;
using Java.Util;
using J = Java;

namespace EventApp
{
	/// <summary>
	/// Image decoder header callback that asks for a mutable decoded bitmap by setting
	/// MutableRequired before decoding goes on.
	/// </summary>
	class ImageDecodeListener : Java.Lang.Object, ImageDecoder.IOnHeaderDecodedListener
	{
		public void OnHeaderDecoded(ImageDecoder decoder, ImageDecoder.ImageInfo info, ImageDecoder.Source source)
		{
			decoder.MutableRequired = true;
		}
	}

	[Activity(Label = "ProgramDetails", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
	public class ProgramDetailsSingleActivity : AppCompatActivity
	{

		FrameLayout mFrmRootLayout;
		RelativeLayout RelativeTopNav;
		TextView txtBackIcon, txt_program_favicon, txt_program_addcalendaricon;
		/// <summary>
		/// Program row loaded in OnCreate; it gives the first favourite glyph and is passed to the
		/// fragment when the favourite state changes.
		/// </summary>
		ProgramItems ProgramListItem;
		int _appId;
		AllEvents _eventInfo;
		string AuthToken;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.program_detail_heading_layout);
			// A missing "ProgramId" extra gives 0, which is then used as the program id for both
			// the lookup and the fragment.
			var programId = this.Intent.GetIntExtra("ProgramId", 0);
			_appId = SecureStorageWrapper.GetCurrentAppId().Result;

			AuthToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
			var CurrentEventId = SecureStorageWrapper.GetEventId(_appId).Result;
			_eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(CurrentEventId).Result;

			ProgramListItem = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(programId, CurrentEventId);
			Util.StatusBarColor(this, _eventInfo.CustomBrandingTheme, true);
			// InitAllViews has to run first, because the typeface, colour, text and click steps
			// all use the view fields it fills.
			InitAllViews();
			SetTypeFaceForViews();
			SetColorForViews();
			SetTextForViews();
			SetClicksForViews();
			SetViewForCalendarIcon();
			// The favourite icon is hidden once its setup is done, so its click handler can only
			// fire if something makes it visible again.
			txt_program_favicon.Visibility = ViewStates.Gone;
			try
			{
				string huddleCode = "ProgramDetailsSingleActivity";
				var participant = EventHelper.GetMyParticipantInfo();
				var groups = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(CurrentEventId, participant.Id).Result;
				var fragment = new ProgramFragment(programId, huddleCode, _appId, AuthToken, _eventInfo, CurrentEventId, participant, groups);
				// The fragment goes into the frame layout under a tag, so
				// Txt_program_favicon_Click can look it up later.
				SupportFragmentManager.BeginTransaction().Replace(mFrmRootLayout.Id, fragment, "ProgramSingleFragment").Commit();
				AnalyticsForTrackProgramView(programId);
			}
			catch (Exception e)
			{
				// A failure while getting the participant, groups or fragment shows its message as
				// a toast, and the analytics call is then skipped. Failures in the earlier lines
				// of OnCreate are not caught here.
				Toast.MakeText(this, e.Message, ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Sends the program-view analytics call on a thread-pool task so the network work stays
		/// off the UI thread.
		/// </summary>
		private void AnalyticsForTrackProgramView(int programId)
		{
			Task.Run(() =>
			{
				AnalyticsClient.Instance.TrackProgramView(programId, AuthToken, _appId);
			});
		}

		private void SetViewForCalendarIcon()
		{
			txt_program_addcalendaricon = FindViewById<TextView>(Resource.Id.txt_program_addcalendaricon);
			txt_program_addcalendaricon.Text = "\uF271";
			txt_program_addcalendaricon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txt_program_addcalendaricon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
			txt_program_addcalendaricon.Visibility = ViewStates.Visible;
			txt_program_addcalendaricon.Visibility = ViewStates.Visible;
			// The visibility set just above is replaced here by the EnableAddProgramToCalendar
			// setting.
			if (EventApp.Core.Utils.EnableAddProgramToCalendar)
			{
				txt_program_addcalendaricon.Visibility = ViewStates.Visible;
			}
			else
			{
				txt_program_addcalendaricon.Visibility = ViewStates.Gone;
			}
		}

		private void SetClicksForViews()
		{
			txtBackIcon.Click += TxtBackIcon_Click;
			txt_program_favicon.Click += Txt_program_favicon_Click;
		}

		private void TxtBackIcon_Click(object sender, EventArgs e)
		{
			OnBackPressed();
		}

		private void SetTextForViews()
		{
			txtBackIcon.Text = "\uF104";
			// MyProgram, converted to bool, chooses between the filled and hollow favourite
			// glyphs.
			txt_program_favicon.Text = Convert.ToBoolean(ProgramListItem.MyProgram) ? FontAwesomeCodeHelper.FAVOURITEFILLTAG : FontAwesomeCodeHelper.FAVOURITEHOLOTAG;
			txt_program_addcalendaricon.Text = "\uF271";
		}

		private void SetColorForViews()
		{
			try
			{
				// When there is no event, the header keeps its layout colours. A colour string
				// that cannot be parsed is only logged.
				if (_eventInfo != null)
				{
					RelativeTopNav.SetBackgroundColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
					txtBackIcon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
					txt_program_favicon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
					txt_program_addcalendaricon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
			}
		}

		private void SetTypeFaceForViews()
		{
			txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txt_program_favicon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txt_program_addcalendaricon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
		}

		private void InitAllViews()
		{
			mFrmRootLayout = FindViewById<FrameLayout>(Resource.Id.mFrameProgramSingle);
			RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeInfoTopnav);
			txtBackIcon = FindViewById<TextView>(Resource.Id.iconGotoBackProgramsSingle);
			txt_program_favicon = FindViewById<TextView>(Resource.Id.txt_program_favicon);
			txt_program_addcalendaricon = FindViewById<TextView>(Resource.Id.txt_program_addcalendaricon);
		}

		private void Txt_program_favicon_Click(object sender, EventArgs e)
		{
			var fragment = (ProgramFragment)SupportFragmentManager.FindFragmentByTag("ProgramSingleFragment");
			// The glyph is chosen from the state before the toggle. A program that is a favourite
			// now gets the hollow glyph, and one that is not gets the filled glyph.
			txt_program_favicon.Text = fragment.IsProgramFavourite() ? FontAwesomeCodeHelper.FAVOURITEHOLOTAG : FontAwesomeCodeHelper.FAVOURITEFILLTAG;
			fragment.ChangeMyProgram(fragment.IsProgramFavourite(), this, ProgramListItem);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// The flag is cleared after the dialog is shown, so each time it is set the dialog
			// appears on one resume only.
			if (Util.IsShowOkDialogOnScannerClose)
			{
				ShowOkDialog(Resources.GetString(Resource.String.program_change_link_alert_label));
				Util.IsShowOkDialogOnScannerClose = false;
			}
		}

		private void ShowOkDialog(String message)
		{
			// The variable is declared before the dialog is built so that the OK lambda can
			// capture it and close the dialog.
			Android.App.AlertDialog adDialog = null;
			adDialog = new Android.App.AlertDialog.Builder(this).Create();
			adDialog.SetTitle("");
			adDialog.SetMessage(message);
			// The dialog cannot be cancelled, so only the OK button closes it, and that button
			// also dismisses the shared HUD.
			adDialog.SetCancelable(false);
			adDialog.SetButton(Resources.GetString(Resource.String.okay), (s, args) =>
			{
				RunOnUiThread(delegate
				{
					adDialog.Hide();
					adDialog.Cancel();
					CustomAndHudDialog.Shared.Dismiss(null);
				});
			});
			adDialog.Show();
		}

		protected override void AttachBaseContext(Context @base)
		{
			// The base context is wrapped by LocaleHelper before it is attached, so the activity
			// uses the context that LocaleHelper returns.
			Context ctx = LocaleHelper.onAttach(@base);
			base.AttachBaseContext(ctx);
		}
	}
}
