/*
 * Lets a participant write a new note for the current event, or view and edit an existing one,
 * keeping it in local SQLite through SQLClient. OnCreate reads the note id from the "NoteId_"
 * intent extra, loads the app, event, token and participant ids from secure storage, applies the
 * event's branding and attaches click handlers. Notes are saved from three places: the add button,
 * OnBackPressed and OnPause. Each inserts when _noteId is 0 and updates otherwise, and the insert
 * branch awards gamification points online or stores them locally when offline. _noteId is the
 * shared state that turns the first successful insert into later updates, and _isBackButtonPressed
 * stops OnPause from saving again after OnBackPressed has already saved and finished.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using EventApp.Models;
using Android.Text;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;

using EventApp.Core.Gamification;

namespace EventApp
{
    /// <summary>
    /// Portrait-only and not exported, so other apps cannot start this screen.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class AddNotesActivity : Activity
    {
        TextView lblMainHeaderTitle, txtBackArrow, txtAddNotes,txtShare, txtDelete;
        RelativeLayout RelativeTopNav;
        EditText txtAnswer;
        LinearLayout linearLayoutbottom;
        /// <summary>
        /// Row loaded when an existing note is opened; only its description is read from it.
        /// </summary>
        Models.Notes NoteItems;
        /// <summary>
        /// Captured once in OnCreate and passed to every insert and update, so each save in a
        /// session carries the time the screen opened, not the time of the save.
        /// </summary>
        DateTime CurrentDate;
        /// <summary>
        /// 0 means no row exists yet for this screen; any other value is the id of the row that
        /// saves update.
        /// </summary>
        int _noteId;
        int _eventId;
        int participantId;
        /// <summary>
        /// Used only when points are sent over the network after a note is inserted.
        /// </summary>
        private string _authToken = string.Empty;
        /// <summary>
        /// Because of the await on the participant id, the view lookups and handler wiring after it
        /// may run after OnCreate has returned, once that lookup completes.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.AddNotesLayout);
                // Convert.ToInt32 turns a missing (null) extra into 0, which opens the screen in
                // new-note mode.
                _noteId = Convert.ToInt32(Intent.GetStringExtra("NoteId_"));
                // Blocks on the app id because it keys the event id, token and participant id
                // lookups that follow.
                var appId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                _eventId = SecureStorageWrapper.GetEventId(appId).Result;
                // The token's storage key is built from the app id plus "AuthToken".
                _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(appId, "AuthToken")).Result;
                participantId = await SecureStorageWrapper.GetParticipantId(appId);
                // The local event record supplies the branding theme; when it is null, the screen
                // keeps its layout defaults.
                var platformlist = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                txtBackArrow = (TextView)FindViewById(Resource.Id.txtBackArrow);
                lblMainHeaderTitle = (TextView)FindViewById(Resource.Id.lblMainHeaderTitle);
                txtAddNotes = (TextView)FindViewById(Resource.Id.txtAddNotes);
                txtDelete = (TextView)FindViewById(Resource.Id.txtDelete);
                txtShare = (TextView)FindViewById(Resource.Id.txtShare);
                txtAnswer = (EditText)FindViewById(Resource.Id.txtAnswer);
                RelativeTopNav = (RelativeLayout)FindViewById(Resource.Id.RelativeTopNav);
                linearLayoutbottom = (LinearLayout)FindViewById(Resource.Id.linearLayoutbottom);
                // Cursor, focus and soft keyboard are set up so typing can start immediately.
                txtAnswer.SetCursorVisible(true);
                txtAnswer.RequestFocus();
                //... Focus edittext open keyboard
                var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(txtAnswer, 0);
                if (platformlist != null)
                {
                    this.lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    this.txtShare.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    this.txtDelete.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    // Color.ParseColor throws on a malformed color string, which would end setup
                    // here.
                    this.txtDelete.SetTextColor(Color.ParseColor(platformlist.CustomBrandingTheme.PrimaryFontColor));
                    this.txtShare.SetTextColor(Color.ParseColor(platformlist.CustomBrandingTheme.PrimaryFontColor));
                    txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtBackArrow.SetTextColor(Color.ParseColor(platformlist.CustomBrandingTheme.PrimaryFontColor));
                    txtAddNotes.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    txtAddNotes.SetTextColor(Color.ParseColor(platformlist.CustomBrandingTheme.PrimaryFontColor));
                    lblMainHeaderTitle.SetTextColor(Color.ParseColor(platformlist.CustomBrandingTheme.PrimaryFontColor));
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(platformlist.CustomBrandingTheme.PrimaryBackgroundColor));
                    Util.StatusBarColor(this, platformlist.CustomBrandingTheme, true);
                }
             
                // An existing note opens read-only looking: text filled in, bottom bar shown,
                // cursor hidden, and the note marked as read.
                if (_noteId != 0)
                {
                    NoteItems = SQLClient.getInstance().GetNoteById(_eventId, participantId, _noteId);
                    this.txtAnswer.Text = NoteItems.NoteDescription;
                    this.linearLayoutbottom.Visibility = ViewStates.Visible;
                    this.txtAnswer.SetCursorVisible(false);
                    SQLClient.getInstance().NoteIsRead(_noteId);
                }
                // The header shows this open time even for an existing note, not the note's own
                // date.
                CurrentDate = DateTime.Now;
                Console.WriteLine(CurrentDate);
                this.txtBackArrow.Text = "\uf104";// back arrrow
                this.txtShare.Text = "\uf045";
                this.txtDelete.Text = "\uf1F8";
                this.txtAddNotes.Text = Resources.GetString(Resource.String.text_addnotes);
                this.lblMainHeaderTitle.Text = DateTimeStandardFormatsHelper.Instance.GetNotesDetailDateTime(CurrentDate);
                // The back arrow goes through OnBackPressed, so it saves the same way as the
                // hardware back button.
                txtBackArrow.Click += delegate
                {
                    OnBackPressed();

                };

                // Hides the keyboard, then inserts or updates depending on _noteId, and afterwards
                // hides the add button until the text is tapped or changed.
                txtAddNotes.Click += delegate
                {
                    imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                    if (_noteId == 0)
                    {

                        // InsertNotes returns the new row id, and 0 signals failure; on failure
                        // _noteId stays 0, so the next save tries an insert again.
                        var NoteId = SQLClient.getInstance().InsertNotes(txtAnswer.Text, _eventId, participantId, CurrentDate);
                        if (NoteId == 0)
                        {
                            Android.Widget.Toast.MakeText(this, "Could not insert notes due to sqlite error", ToastLength.Short).Show();
                        }
                        else
                        {
                            // Points are awarded only after a new note is inserted, never on an
                            // update, and only when gamification is on for this event.
                            if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                            {

                                    var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);

                                var activeConnection = connectivityManager.ActiveNetworkInfo;
                                    // With a live connection the award is sent on a background
                                    // task that is not awaited; without one it is recorded locally
                                    // through SavePointsToDB instead.
                                    if (activeConnection != null && activeConnection.IsConnected)
                                    {
                                        //if internet connection is available then network call
                                        Task.Run(async () =>
                                        {
                                            await GamificationClass.Instance.EarnPoints(_authToken, 11, Convert.ToString(NoteId), _eventId);

                                        });

                                    }
                                    else
                                    {
                                        //store points in db
                                        GamificationClass.Instance.SavePointsToDB(11, _eventId, Convert.ToString(NoteId), false, 1);
                                    }

                                    //show toast confirmation if threshold is achieved
                                    if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                                    {
                                        // The threshold check runs right away, so when online it
                                        // may run before the background award has finished.
                                        CustomView.RewardsToastMessages.CustomToastMessageRewards.DisplayRewardsToast(this);
                                    }
                                
                            }
                            // Example: the first tap inserts row 7 and sets _noteId to 7, and a
                            // later tap, back press or pause then updates row 7 rather than
                            // inserting a second note.
                            _noteId = NoteId;
                        }
                        // The bottom bar is shown whether or not the insert succeeded.
                        this.linearLayoutbottom.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // A nonzero return replaces _noteId, while 0 reports the error and keeps
                        // the previous id.
                        var NoteID = SQLClient.getInstance().UpdateNotes(_noteId, txtAnswer.Text, _eventId, participantId, CurrentDate);
                        if (NoteID == 0)
                        {
                            Android.Widget.Toast.MakeText(this, "Could not Update notes due to sqlite error", ToastLength.Short).Show();
                        }
                        else
                        {

                            _noteId = NoteID;
                        }
                        this.linearLayoutbottom.Visibility = ViewStates.Visible;
                    }

                    // Leaves the screen in its viewing state and announces the save to
                    // accessibility services.
                    txtAnswer.SetCursorVisible(false);
                    Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.acc_add_note_added));
                    this.txtAddNotes.Visibility = ViewStates.Invisible;
                };
                // Tapping the text returns to editing: bottom bar gone, cursor and add button
                // shown.
                this.txtAnswer.Click += delegate
                {
                    this.linearLayoutbottom.Visibility = ViewStates.Gone;
                    this.txtAnswer.SetCursorVisible(true);
                    this.txtAddNotes.Visibility = ViewStates.Visible;
                };

                // The add button follows the text: empty text hides it. Whitespace-only text still
                // shows it, although back and pause skip saving such text.
                this.txtAnswer.AfterTextChanged += delegate (object? a, Android.Text.AfterTextChangedEventArgs? b)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(txtAnswer.Text))
                        {
                            txtAddNotes.Visibility = ViewStates.Invisible;

                        }
                        else
                        {
                            txtAddNotes.Visibility = ViewStates.Visible;
                        }
                    }
                    catch (Exception ex)
                    {
                        Android.Widget.Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // Asks for confirmation with Delete and Cancel buttons and a title and message
                // joined by a newline; HandleNotes receives the choice.
                txtDelete.Click += delegate
                {
                    DialogHelper.RetryOrCancel(this,
                                                  Resources.GetString(Resource.String.text_Delete),
                                                  Resources.GetString(Resource.String.cancel),
                                                  Resources.GetString(Resource.String.alert_title_deletenote) + "\n" + Resources.GetString(Resource.String.alert_msg_deletenote),
                                                  HandleNotes
                                                  , false);

                };
                this.txtShare.Click += delegate
                {
                    string shortenedTitle = txtAnswer.Text;

                    if (txtAnswer.Text.Length > 40)
                    {
                        shortenedTitle = shortenedTitle.Substring(0, 40);
                    }

                    // Shares the full note text as plain text through the system chooser, with a
                    // slide-up transition.
                    var intent = new Intent(Intent.ActionSend);
                    intent.PutExtra(Intent.ExtraText, txtAnswer.Text);
                    intent.SetType("text/plain");
                    StartActivity(Intent.CreateChooser(intent, "Share"));
                    OverridePendingTransition(Resource.Animation.push_up_in, Resource.Animation.push_up_out);
                };
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Called with the dialog result; only true deletes the row for _noteId, and then the
        /// screen is left through OnBackPressed.
        /// </summary>
        public void HandleNotes(bool isClick)
        {
            try
            {
                if (isClick == true)
                {
                    SQLClient.getInstance().deleteNotesById(_noteId);
                    OnBackPressed();

                }
            }
            catch (Exception exception)
            {
                Android.Widget.Toast.MakeText(this, exception.Message, ToastLength.Short).Show();

            }

        }

        /// <summary>
        /// Set before Finish so the OnPause that follows finishing does not save a second time; it
        /// is never reset.
        /// </summary>
        private bool _isBackButtonPressed = false;
        /// <summary>
        /// Saves only text that has at least one non-whitespace character, then always finishes
        /// with a slide-down transition.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                _isBackButtonPressed = true;
                var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);

                int NoteId;
                if (!string.IsNullOrEmpty(txtAnswer.Text) && !string.IsNullOrWhiteSpace(txtAnswer.Text))
                {

                    if (_noteId == 0)
                    {
                        // Same insert path as the add button: 0 means failure, and a nonzero id
                        // may earn points and becomes _noteId.
                        NoteId = SQLClient.getInstance().InsertNotes(txtAnswer.Text, _eventId, participantId, CurrentDate);
                        if (NoteId == 0)
                        {
                            Android.Widget.Toast.MakeText(this, "Could not insert notes.", ToastLength.Short).Show();
                        }
                        else
                        {
                            if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                            {
                                var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);

                                var activeConnection = connectivityManager.ActiveNetworkInfo;
                                // Online awards go out on an unawaited background task; offline
                                // ones are stored locally.
                                if (activeConnection != null && activeConnection.IsConnected)
                                {
                                    //if internet connection is available then network call
                                    Task.Run(async () =>
                                    {
                                        await GamificationClass.Instance.EarnPoints(_authToken, 11, Convert.ToString(NoteId), _eventId);

                                    });

                                }
                                else
                                {
                                    //store points in db
                                    GamificationClass.Instance.SavePointsToDB(11, _eventId, Convert.ToString(NoteId), false, 1);
                                }

                                //show toast confirmation if threshold is achieved
                                if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                                {
                                    // Shown directly after the award step, without waiting for a
                                    // network award to complete.
                                    CustomView.RewardsToastMessages.CustomToastMessageRewards.DisplayRewardsToast(this);
                                }
                            }
                            _noteId = NoteId;
                        }
                    }
                    else
                    {
                        // A failed update here shows no message, unlike the add button and OnPause
                        // paths.
                        var NoteID = SQLClient.getInstance().UpdateNotes(_noteId, txtAnswer.Text, _eventId, participantId, CurrentDate);
                        if (NoteID != 0)
                        {

                            _noteId = NoteID;
                        }
                    }
                }
                // Runs whether or not the save worked, so a failed insert shows its toast and the
                // screen still closes.
                Finish();
                OverridePendingTransition(Resource.Animation.push_down_in, Resource.Animation.push_down_out);

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Saves when the screen is left by anything other than back, such as switching apps or
        /// opening the share chooser, using the same insert or update rules.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            try
            {
                // Skipped after OnBackPressed, because that method has already saved before
                // calling Finish.
                if (!_isBackButtonPressed)
                {

                    // Hide the keyboard when the activity is paused
                    var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);

                    int NoteId;
                    if (!string.IsNullOrEmpty(txtAnswer.Text) && !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        if (_noteId == 0)
                        {
                            // An insert here is what lets a note typed and then left via the home
                            // button survive without pressing Add.
                            NoteId = SQLClient.getInstance().InsertNotes(txtAnswer.Text, _eventId, participantId, CurrentDate);
                            if (NoteId == 0)
                            {
                                Android.Widget.Toast.MakeText(this, "Could not insert notes.", ToastLength.Short).Show();
                            }
                            else
                            {

                                // The same award rules as the other insert paths: only for a new
                                // row and only when gamification is enabled for the event.
                                if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                                {
                                    //EARN POINTS WHEN ADDING A NOTE - 
                                 
                                        var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);

                                        var activeConnection = connectivityManager.ActiveNetworkInfo;
                                        if (activeConnection != null && activeConnection.IsConnected)
                                        {
                                            //if internet connection is available then network call
                                            Task.Run(async () =>
                                            {
                                                await GamificationClass.Instance.EarnPoints(_authToken, 11, Convert.ToString(NoteId), _eventId);

                                            });

                                        }
                                        else
                                        {
                                            //store points in db
                                            GamificationClass.Instance.SavePointsToDB(11, _eventId, Convert.ToString(NoteId), false, 1);
                                        }

                                        //show toast confirmation if threshold is achieved
                                        if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                                        {
                                            CustomView.RewardsToastMessages.CustomToastMessageRewards.DisplayRewardsToast(this);
                                        }
                               
                                }
                                _noteId = NoteId;
                                // Writes the new id under "NoteId_", the key OnCreate reads, so a
                                // recreated activity that reads its intent picks this value up.
                                Intent.PutExtra("NoteId_", NoteId.ToString());
                            }
                        }
                        else
                        {
                            // Updates the row already created by an earlier save, so repeated
                            // pauses do not create duplicates.
                            var NoteID = SQLClient.getInstance().UpdateNotes(_noteId, txtAnswer.Text, _eventId, participantId, CurrentDate);
                            if (NoteID == 0)
                            {
                                Android.Widget.Toast.MakeText(this, "Could not Update notes.", ToastLength.Short).Show();
                            }
                            else
                            {
                                _noteId = NoteID;
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The context returned by LocaleHelper.onAttach becomes this activity's base, so the
        /// strings loaded by this screen come from it.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            var newBase = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(newBase);
        }

    }
}
