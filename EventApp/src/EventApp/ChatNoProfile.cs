/*
 * Shows a placeholder chat screen inside the drawer for a participant without a complete profile,
 * with a button that opens the profile list, and moves on to the chat web activity once a profile
 * with first and last name exists. OnCreate loads event and participant state on a background
 * task, from intent extras when an app id is passed and from stored preferences otherwise. It then
 * builds, colors and fills the views on the UI thread. OnResume chains onto that same task, so the
 * profile check runs only after loading has finished.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using RenleDex.Standard.HelperClasses;
using Newtonsoft.Json;
using AndroidX.ConstraintLayout.Widget;
using RenleDex.Standard.Model;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;

namespace EventApp;
/// <summary>
/// Not exported, so other apps cannot start this activity directly; it is locked to portrait.
/// </summary>
[Activity (Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
public class ChatNoProfile : DrawerBaseActivity
{
    ConstraintLayout RelativeTopNav;
    Button SetUpProfileButton;
    private TextView TxtSliderIcon, TxtHeading, TxtEmptyList;
    /// <summary>
    /// Started in OnCreate; OnResume continues from it instead of reading state that may still be
    /// loading.
    /// </summary>
    private Task _loadTask;
    protected override void OnCreate (Bundle savedInstanceState)
    {
        base.OnCreate (savedInstanceState);
        SetContentView (Resource.Layout.nosessionslayout);
        Util.StatusBarColor (this, customBranding, true);
        // Reading intents and preferences runs off the UI thread; all view work is posted back
        // through RunOnUiThread, because Android views may only be touched on the UI thread.
        _loadTask = Task.Run (async () => {
            _appId = Intent.GetIntExtra ("_appId", 0);
            // An app id of 0, which is also the default when the extra is missing, selects the
            // preferences path.
            if (_appId > 0) {
                _eventId = Intent.GetIntExtra ("_eventId", 0);
                participantId = Intent.GetIntExtra ("participantId", 0);
                _participantGroups = Intent.GetStringExtra ("participantGroups");
                _authToken = Intent.GetStringExtra ("_authToken");
                _applicationInfo = Util.GetObject<ApplicationInformation> (Intent, "applicationInfo");
                _currentEventInfo = Util.GetObject<AllEvents> (Intent, "_currentEventInfo");
                _myParticipantInfo = Util.GetObject<Participant> (Intent, "_myParticipantInfo");
            } else {
                await GetValuesFromPrefsAsync ();
            }
            // Event code and branding are copied only when event info was loaded; otherwise they
            // keep their earlier values.
            if (_currentEventInfo != null) {
                eventCode = _currentEventInfo.EventCode;
                customBranding = _currentEventInfo.CustomBrandingTheme;
            }
            RunOnUiThread (() => {
                // InitViews must run first, because SetColors and SetDataIntoViews use the fields
                // it assigns.
                InitViews ();
                SetColors ();
                SetDataIntoViews ();
                Menu_Open ();
            });
        });
    }

    private void InitViews ()
    {
        RelativeTopNav = FindViewById<ConstraintLayout> (Resource.Id.relativetoppartForEvents);
        TxtSliderIcon = FindViewById<TextView> (Resource.Id.TxtSliderIcon);
        TxtHeading = FindViewById<TextView> (Resource.Id.TxtHeading);
        TxtEmptyList = FindViewById<TextView> (Resource.Id.txtEmptyList);
        SetUpProfileButton = FindViewById<Button> (Resource.Id.SetUpProfileButton);
        // The icon text is a single glyph that only renders with the FontAwesome typeface set
        // here.
        TxtSliderIcon.SetTypeface (FontFactory.GetFontAwesome (this), TypefaceStyle.Normal);
        TxtSliderIcon.Text = "\uF0C9";
        TxtSliderIcon.Click += delegate {
            OpenDrawer ();
        };
        SetUpProfileButton.Click += SetUpProfileButtonClick;
    }
    private void SetUpProfileButtonClick (object sender, EventArgs e)
    {
        // Without a network, only a short toast is shown and no navigation happens.
        if (Networking.IsNetworkAvailable (this)) {
            var activityIntent = new Intent (this, typeof (ProfileListActivity));
            AddValueInIntent (activityIntent);
            // These two extras are added after the shared values from AddValueInIntent.
            activityIntent.PutExtra ("needbackpress", true);
            activityIntent.PutExtra ("fromChat", "Chat");
            StartActivity (activityIntent);
            OverridePendingTransition (Resource.Animation.enter, Resource.Animation.exit);
        } else {
            Toast.MakeText (this, Resources.GetString (Resource.String.network_unavailable_message), ToastLength.Short).Show ();
        }
    }
    private void SetColors ()
    {
        // Any exception while parsing or applying branding colors is caught and printed, so the
        // screen still appears with whatever colors were already set.
        try {

            if (_currentEventInfo != null) {
                // When IsColorDark reports the primary background as light, the two branding
                // colors swap roles: the top bar and button take the font color, and the text
                // takes the background color.
                if (!Util.IsColorDark (Android.Graphics.Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor))) {
                    RelativeTopNav.SetBackgroundColor (Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    TxtSliderIcon.SetTextColor (Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    TxtHeading.SetTextColor (Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    SetUpProfileButton.SetTextColor (Android.Graphics.Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    SetUpProfileButton.Background.SetTint ((int)Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                } else {
                    RelativeTopNav.SetBackgroundColor (Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    TxtSliderIcon.SetTextColor (Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    TxtHeading.SetTextColor (Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    SetUpProfileButton.SetTextColor (Android.Graphics.Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    SetUpProfileButton.Background.SetTint ((int)Color.ParseColor (_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                }
            }
        } catch (Exception ex) {
            ex.Print ();
        }
    }
    private void SetDataIntoViews ()
    {
        // Button and message are made visible only without a complete profile; otherwise they keep
        // their layout visibility, and OnResume forwards to chat.
        if (!IsProfileCreated ()) {
            SetUpProfileButton.Visibility = ViewStates.Visible;
            TxtEmptyList.Text = Resources.GetString (Resource.String.isStartChatEmptyList);
            TxtEmptyList.Visibility = ViewStates.Visible;
        }
    }
    private bool IsProfileCreated ()
    {
        // Re-reads participant info from EventHelper on each call and overwrites any value loaded
        // from the intent; a profile counts only when both names are non-empty.
        _myParticipantInfo = EventHelper.GetMyParticipantInfo ();
        if (_myParticipantInfo == null) {
            return false;
        }
        if (string.IsNullOrEmpty (_myParticipantInfo.FirstName) || string.IsNullOrEmpty (_myParticipantInfo.LastName)) {
            return false;
        }
        return true;
    }
    protected override void OnResume ()
    {
        base.OnResume ();
        // ContinueWith runs once the load task has ended, even if it faulted, and then posts the
        // check to the UI thread.
        _loadTask.ContinueWith (_ => RunOnUiThread (() => {
        if (IsProfileCreated ()) {
            var activityIntent = new Intent (this, typeof (Ixvovik.Android.Modules.Chat.Views.ChatWebActivity));
            // NewTask with ClearTask clears the current task before starting chat, so Back does
            // not return to this screen.
            activityIntent.SetFlags (ActivityFlags.NewTask | ActivityFlags.ClearTask);
            // AddValueInIntent runs on a background thread, and StartActivity then returns to the
            // UI thread.
            Task.Run (() => {
                AddValueInIntent (activityIntent);
                RunOnUiThread (() => {
                    StartActivity (activityIntent);
                    OverridePendingTransition (Resource.Animation.enter, Resource.Animation.exit);
                });
            });
        }
        }));
    }
}
