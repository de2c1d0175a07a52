/*
 * Shows one participant's profile by hosting a ParticipantFragment, with a back button and a
 * button that opens the device's add-contact screen for that participant. OnCreate sets the
 * layout, then reads the ids, the auth token and the application and event objects from the
 * launching Intent on a background task. Only after those values are set does it switch to the UI
 * thread to find the views, apply branding, wire the clicks and add the fragment. The view fields
 * therefore stay null until that callback runs.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Java.Util;
using System;
using System.Threading.Tasks;
using RenleDex.Standard.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp
{
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class LeaderBoardParticipantActivity : FragmentActivity
    {
        private RelativeLayout RelativeTopNav;
        private TextView txtBackIcon, ProgramImgTitle, txtAddContact;

        private AllEvents _currentEventInfo;
        public CustomBranding customBranding;
        /// <summary>
        /// These ids default to 0 when the launching Intent lacks the extra.
        /// </summary>
        public int _eventId;
        public int _appId;
        public int _participantId;
        public ApplicationInformation _applicationInfo;
        public string _authToken;
        public string eventCode;
        /// <summary>
        /// Filled only when the add-contact button is tapped.
        /// </summary>
        public Participant _myParticipantInfo;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.activity_leaderBoardParticipant);
            Util.StatusBarColor(this,customBranding, true);

             Task.Run(() =>
            {
                _appId = Intent.GetIntExtra("_appId", 0);
                _eventId = Intent.GetIntExtra("_eventId", 0);
                _participantId = Intent.GetIntExtra("ParticipantId", 0);
                _authToken = Intent.GetStringExtra("_authToken");
                _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
                _currentEventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");

                RunOnUiThread(() =>
                {
                    txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                    txtAddContact = FindViewById<TextView>(Resource.Id.txtAddContact);
                    ProgramImgTitle = FindViewById<TextView>(Resource.Id.ProgramImgTitle);
                    RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                    // These two labels are drawn with the typeface from FontFactory.GetFontAwesome
                    // set below, not the regular text font.
                    txtBackIcon.Text = "\uF104";

                    txtAddContact.Text = "\uF067";

                    ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
                    txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtAddContact.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                    SetColors();
                    ButtonClicks();

                    // The fragment gets the participant id as a string plus the values read from
                    // the Intent. It is added, not replaced, into fragmentContainer under the tag
                    // "Participant".
                    ParticipantFragment participantFragment = new ParticipantFragment(_participantId.ToString(), _appId, _eventId, _currentEventInfo, _applicationInfo, _authToken);
                    SupportFragmentManager.BeginTransaction()
                 .Add(Resource.Id.fragmentContainer, (AndroidX.Fragment.App.Fragment)participantFragment, "Participant")
                 .Commit();
            });
        });
    }

        private void ButtonClicks()
        {
            txtBackIcon.Click += delegate
            {
                OnBackPressed();
            };

            // Fetches the participant details by app id, auth token and participant id on every
            // tap; if nothing is returned, the tap does nothing.
            txtAddContact.Click += delegate
            {
                _myParticipantInfo = Core.HelperClasses.EventHelper.GetMyParticipantInfo(_appId, _authToken, _participantId);
                if (_myParticipantInfo != null)
                {
                    // Opens the system insert-contact screen prefilled with the full name, phone
                    // and email. Note fills the notes field when it is a valid string, otherwise
                    // Notes does. The request code passed to StartActivityForResult is 1.
                    Intent contactIntent = new Intent(Intent.ActionInsert, ContactsContract.Contacts.ContentUri);
                    contactIntent.SetType(ContactsContract.Contacts.ContentType);

                    contactIntent.PutExtra(ContactsContract.Intents.Insert.Name, _myParticipantInfo.FirstName + " " + _myParticipantInfo.LastName);
                    contactIntent.PutExtra(ContactsContract.Intents.Insert.Phone, _myParticipantInfo.Phone);
                    contactIntent.PutExtra(ContactsContract.Intents.Insert.Email, _myParticipantInfo.Email);


                    if (ExtensionHelper.IsValidString(_myParticipantInfo.Note))
                    {
                        contactIntent.PutExtra(ContactsContract.Intents.Insert.Notes, _myParticipantInfo.Note);
                    }
                    else
                    {
                        contactIntent.PutExtra(ContactsContract.Intents.Insert.Notes, _myParticipantInfo.Notes);
                    }

                    StartActivityForResult(contactIntent, 1);
                }
            };

           
        }


        /// <summary>
        /// Colors come from the event's branding theme. A null event or theme, or a color string
        /// that Color.ParseColor rejects, throws and is logged. Any views not yet colored then keep
        /// their layout defaults.
        /// </summary>
        private void SetColors()
        {
            try
            {
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                txtAddContact.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                ProgramImgTitle.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        public override void OnBackPressed()
        {
            // The transition is overridden after Finish so that it applies to this activity's
            // closing animation.
            Finish();
            OverridePendingTransition(Resource.Animation.from_left_half, Resource.Animation.activity_close_out);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wraps the base context through LocaleHelper.onAttach before it is attached, so
            // resources resolve through the wrapped context.
            var newContext = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(newContext);
        }
    }
}
