/*
 * Shows participant profiles in a swipeable pager, opening at the participant whose Id arrives in
 * the intent, and offers a button that sends that profile to the phone's contacts insert screen.
 * OnCreate reads ids, event info and the auth token from intent extras, then on the UI thread
 * starts loading participants from the local database, applies branding colors, builds the pager
 * and wires the click handlers. _listItems is shared by the pager setup and the add-contact
 * handler, which reads it at the pager's current position. Leaving the screen finishes the
 * activity with a slide animation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using EventApp.HelperClasses;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using RenleDex.Standard;

namespace EventApp
{
    /// <summary>
    /// Swipeable pager of participant profiles, opened at the chosen participant, with a button
    /// that saves the current profile to the phone's contacts.
    /// </summary>
    [Activity(Label = "ParticipantDetails", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class ParticipantDetailsSlideActivity : FragmentActivity
    {
        public ParticipantFragmentAdapter _fragmentAdapter;
        public ViewPager _viewPager;
        RelativeLayout RelativeTopNav;
        TextView txtBackIcon;
        TextView lblTitle;
        TextView txtAddContact;
        List<Participant> _listItems;
        /// <summary>
        /// Pager position to open; BindViews sets it to the position of the participant whose Id
        /// matches, and it stays 0 when nothing matches.
        /// </summary>
        int _indexId;
        /// <summary>
        /// Read from the "comeFrom" extra; the value "Feedclick" narrows the list to a single
        /// participant in BindViews.
        /// </summary>
        string _comeFrom;

        public CustomBranding customBranding;
        public int _eventId;
        public int _appId;
        public int _participantId;
        public ApplicationInformation _applicationInfo;
        public string _authToken;
        public AllEvents _currentEventInfo;
        protected string _participantGroups;
        /// <summary>
        /// Nothing is awaited here; all setup runs inside the RunOnUiThread lambda, whose
        /// exceptions are written to the console and not rethrown.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(RenleDex.Standard.Resource.Layout.ParticipantDetailsLayout);

            // get all the data
            _appId = Intent.GetIntExtra("_appId", 0);
            _eventId = Intent.GetIntExtra("_eventId", 0);
            _participantId = Intent.GetIntExtra("ParticipantId", 0);
            _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
            _currentEventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");
            _authToken = Intent.GetStringExtra("_authToken");
            _comeFrom = Intent.GetStringExtra("comeFrom");
            RunOnUiThread(() =>
            {
                try
                {
                    // Not awaited, so _listItems may still be null when BindViews runs and the
                    // pager is then not set up.
                    GetValuesFromPrefsAsync();
                    // customBranding is assigned in GetValuesFromPrefsAsync before its first
                    // await, so it is already set here when _currentEventInfo is not null.
                    Util.StatusBarColor(this, customBranding,true);
                    InitViews();
                    BindViews();
                    ButtonClicks();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("error message" + ex.Message);
                }
            });
        }


        private void InitViews()
        {
            txtBackIcon = FindViewById<TextView>(RenleDex.Standard.Resource.Id.txtBackIcon);
            txtAddContact = FindViewById<TextView>(RenleDex.Standard.Resource.Id.txtAddContact);
            lblTitle = FindViewById<TextView>(RenleDex.Standard.Resource.Id.lblTitle);

            RelativeTopNav = FindViewById<RelativeLayout>(RenleDex.Standard.Resource.Id.RelativeTopNav);

            _viewPager = FindViewById<ViewPager>(RenleDex.Standard.Resource.Id.viewpager);

            // These characters are drawn by the icon font set a few lines below, so they only show
            // as icons with that typeface.
            txtBackIcon.Text = "\uF104";
            txtAddContact.Text = "\uF067";
            lblTitle.Text = Resources.GetString(Resource.String.Info);
            lblTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtAddContact.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            
            // Runs after the FindViewById calls because it colors the views they return.
            SetColors();
        }
        private void BindViews()
        {
            try
            {
                if (_listItems != null)
                {
                    // From a feed click the list is cut down to the one participant whose Id is
                    // ParticipantId.
                    if (_comeFrom.IsValidString() && _comeFrom.Equals("Feedclick"))
                    {
                        // Result blocks the UI thread until the query ends; unlike
                        // GetValuesFromPrefsAsync this query passes no favourites flag.
                        _listItems = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId).Result.Where(x => x.Id == _participantId).ToList();
                    }
                    // Advances in step with j, so it always equals the loop index.
                    var indexId2 = 0;
                    // With duplicate Ids the last match wins; with no match _indexId keeps its
                    // previous value.
                    for (int j = 0; j < _listItems.Count; j++)
                    {
                        if (_listItems[j].Id == _participantId)
                        {
                            _indexId = indexId2; // displaying index of selected participant
                        }
                        indexId2++;
                    }

                    // The adapter gets ids, event info and the token, not _listItems, so the
                    // pager's pages are built apart from this list.
                    _fragmentAdapter = new ParticipantFragmentAdapter(SupportFragmentManager, _comeFrom, _appId, _eventId, _currentEventInfo, _participantId, _applicationInfo, _authToken);
                    _viewPager.Adapter = _fragmentAdapter;
                    // The true argument animates the move to the chosen page rather than jumping
                    // to it.
                    _viewPager.SetCurrentItem(_indexId, true);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }


        }
        private void ButtonClicks()
        {
            // The back icon takes the same exit path as the system back button, including the
            // transition.
            txtBackIcon.Click += (sender, e) =>
            {
                OnBackPressed();
            };
            txtAddContact.Click += (sender, e) =>
            {
                // The pager index is used as the index into _listItems, so both must hold the same
                // participants in the same order.
                if (_listItems == null)
                {
                    return;
                }
                // The full record is read from the local database by the Id of the participant on
                // screen; e.g. pager position 2 reads _listItems[2].Id.
                var participantInfo = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInfo(_listItems[_viewPager.CurrentItem].Id);
                var contactIntent = new Intent(Intent.ActionInsert, ContactsContract.Contacts.ContentUri);
                contactIntent.SetType(ContactsContract.Contacts.ContentType);
                // First and last names are joined with one space into a single display name.
                contactIntent.PutExtra("name", participantInfo.FirstName + " " + participantInfo.LastName);     
                contactIntent.PutExtra("phone", participantInfo.Phone);
                contactIntent.PutExtra("email", participantInfo.Email);

                if (participantInfo.Note.IsValidString())
                {
                    contactIntent.PutExtra("notes", participantInfo.Note);
                }
                else
                {
                     contactIntent.PutExtra("notes", participantInfo.Notes);
                }                
                // Extra keys are the names the contacts insert screen reads; Note is preferred and
                // Notes is used when Note is empty.
                StartActivityForResult(contactIntent, 1);
            };
        }



        /// <summary>
        /// Being async void, callers cannot await it, so OnCreate continues while the query is
        /// still running; failures are only logged.
        /// </summary>
        public async void GetValuesFromPrefsAsync()
        {
            try
            {
                customBranding = _currentEventInfo.CustomBrandingTheme;
                // The favourites flag from ParticipantActivity is passed to the query, so the list
                // matches the one the user opened the profile from.
                _listItems = await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId, ParticipantActivity.isFavouritesOpen);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error in GetValuesFromPrefsAsync: " + ex.Message);
            }
        }

        private void SetColors()
        {
            try
            {
                // With no event info the default layout colors stay unchanged.
                if (_currentEventInfo != null)
                {
                    // ParseColor throws on a malformed color string; the catch then leaves the
                    // remaining colors unset.
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    txtAddContact.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    lblTitle.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Finish comes first and OverridePendingTransition then sets the animation for this exit.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();

            OverridePendingTransition(RenleDex.Standard.Resource.Animation.pull_in_right, RenleDex.Standard.Resource.Animation.push_out_left);
        }


        /// <summary>
        /// Downloads the whole response into memory and wraps it in a new MemoryStream positioned
        /// at the start.
        /// </summary>
        private static Stream GetStreamFromUrl(string url)
        {
            try
            {
                byte[] imageData;
                using (var wc = new System.Net.WebClient())
                    imageData = wc.DownloadData(url);
                return new MemoryStream(imageData);
            }
            catch (IOException exception)
            {
                Console.WriteLine("error message" + exception.Message);
                return null;
            }
        }


    }
}
