/*
 * Shows one information item inside an InformationFragment, built from values the starting screen
 * put in the intent. OnCreate reads the item id, the app and event ids, the token, the groups, the
 * participant and the event info. It then brands the top bar, loads the event's stored
 * participants and hands everything to the fragment, which fills the frame. Any exception from
 * branding, loading or fragment setup appears as a toast with its message, and the frame stays
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// One information item linked from a session or a dialogue: subId with the caller's app,
    /// event, token, participant and groups, shown in one InformationFragment; a link item's title
    /// (InfoTitle) heads the screen.
    /// </summary>
    [Activity(Label = "InformationDetails", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class InformationDetailsSingleActivity : AppCompatActivity
    {
        FrameLayout mFrameInformationSingle;
        RelativeLayout RelativeTopNav;
        TextView txtBackIcon, ProgramImgTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.information_details_single);
            mFrameInformationSingle = FindViewById<FrameLayout>(Resource.Id.mFrameInformationSingle);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            ProgramImgTitle = FindViewById<TextView>(Resource.Id.ProgramImgTitle);
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtBackIcon.Text = "\uF104";
            // The back icon behaves like the system Back.
            txtBackIcon.Click += delegate { OnBackPressed(); };

            // Missing int extras read as 0 and missing string extras as null.
            var subId = Intent.GetIntExtra("subId", 0);
            var appId = Intent.GetIntExtra("_appId", 0);
            var eventId = Intent.GetIntExtra("_eventId", 0);
            var authToken = Intent.GetStringExtra("_authToken");
            var groups = Intent.GetStringExtra("participantGroups");
            var participant = Util.GetObject<Participant>(Intent, "_myParticipantInfo");
            var eventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");
            // Without an InfoTitle the header is left empty.
            ProgramImgTitle.Text = Intent.GetStringExtra("InfoTitle") ?? string.Empty;
            try
            {
                // Without event info, branding is skipped. With it, CustomBrandingTheme and its
                // colour strings must be valid, or the exception skips the fragment.
                if (eventInfo != null)
                {
                    Util.StatusBarColor(this, eventInfo.CustomBrandingTheme, true);
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    ProgramImgTitle.SetTextColor(Color.ParseColor(eventInfo.CustomBrandingTheme.PrimaryFontColor));
                }
                // The linked participants of the item are looked up among the event's participants
                // stored on the phone.
                var participants = Task.Run(async () => await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(eventId)).Result;
                var fragment = new InformationFragment(subId, appId, eventId, eventInfo, groups, participant, authToken, participants);
                // The fragment replaces anything already in the frame and is tagged so it can be
                // found again.
                SupportFragmentManager.BeginTransaction().Replace(mFrameInformationSingle.Id, fragment, "InformationSingleFragment").Commit();
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
    }
}
