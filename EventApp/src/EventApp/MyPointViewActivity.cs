/*
 * Shows the participant's point total for an event and the event's gamification rules. All input
 * arrives as intent extras: the ids, the auth token, and the participant and event serialized as
 * JSON. OnCreate fills the header and branding, then reads the total from GamificationClass and
 * the rules from the local store. It hands the rules, sorted by RuleId, to MyPointsListAdapter
 * together with the event info.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter;
using EventApp.Core.Gamification;
using EventApp.HelperClasses;
using Newtonsoft.Json;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The user's own points in the event: the total, and per gamification rule what it awards and
    /// what the user has earned under it. Opened from the own row of the leaderboard.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class MyPointViewActivity : Activity
    {
        private int _appId, _eventId;
        private string _authToken;
        private Participant _myParticipantInfo;
        private AllEvents _currentEventInfo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_my_points);
            // Both ids default to 0 when their extras are missing.
            _appId = Intent.GetIntExtra("AppId", 0);
            _eventId = Intent.GetIntExtra("EventId", 0);
            _authToken = Intent.GetStringExtra("AuthToken");
            // A missing extra becomes the JSON text null, which deserializes to a null Participant
            // instead of failing on a null string; the same holds for the event info below.
            _myParticipantInfo = JsonConvert.DeserializeObject<Participant>(Intent.GetStringExtra("ParticipantInfo") ?? "null");
            _currentEventInfo = JsonConvert.DeserializeObject<AllEvents>(Intent.GetStringExtra("CurrentEventInfoJson") ?? "null");

            var topNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            var back = FindViewById<TextView>(Resource.Id.txtBackIcon);
            var title = FindViewById<TextView>(Resource.Id.lblTitle);
            var total = FindViewById<TextView>(Resource.Id.txtMyTotalPoints);
            var rules = FindViewById<RecyclerView>(Resource.Id.myPointsRecyclerView);

            back.Text = "\uF104";
            back.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            back.Click += (sender, e) => Finish();
            // The null-conditional parts add nothing when missing, so FirstName Ann with no
            // LastName gives "Ann " and then "Ann"; with no participant at all the title is empty.
            title.Text = (_myParticipantInfo?.FirstName + " " + _myParticipantInfo?.LastName).Trim();
            if (_currentEventInfo?.CustomBrandingTheme != null)
            {
                topNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                title.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                back.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            }

            // The format groups thousands with commas in every locale, so 12345 shows as 12,345
            // followed by the points string.
            total.Text = GamificationClass.Instance.GetMyTotalPointsForEvent(_eventId).ToString("#,0", CultureInfo.InvariantCulture) + " " + Resources.GetString(Resource.String.points);
            // Waits for the store query; a null result becomes an empty list, so the adapter
            // always receives a list.
            var gamificationRules = GamificationSQLClient.GetInstance(Util.DBManagerParams).GetEventGamificationRules(_eventId).Result ?? new System.Collections.Generic.List<EventGamificationRule>();
            rules.SetLayoutManager(new LinearLayoutManager(this));
            rules.SetAdapter(new MyPointsListAdapter(_currentEventInfo, gamificationRules.OrderBy(x => x.RuleId).ToList()));
        }
    }
}
