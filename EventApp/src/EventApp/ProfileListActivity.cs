/*
 * Lets a signed-in participant view and edit their event profile, photo, segment answers and group
 * selections, then saves them to the server. OnCreate reads the app, event and auth context from
 * the intent or from stored preferences on a background thread. It then, on the UI thread, finds
 * the views, loads the profile, builds the segment controls and wires the handlers, in that order.
 * A new photo goes from camera or gallery through permission checks and a crop, and ends as a file
 * path or as in-memory bytes that the save uploads. Segment answers sit in one shared list that
 * the text and spinner handlers update and the save checks and sends.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using Java.IO;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using AndroidX.Core.App;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.Gamification;
using EventApp.Core.Model;
using EventApp.Models;
using Newtonsoft.Json.Linq;
using Ixvovik.Android.Adapter;
using Ixvovik.Core.HelperClasses.Database;
using AlertDialog = Android.App.AlertDialog;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using Button = Android.Widget.Button;
using Console = System.Console;
using SimpleDateFormat = Java.Text.SimpleDateFormat;
using Uri = Android.Net.Uri;
using View = Android.Views.View;

namespace EventApp
{
    [Activity(Label = "",
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Exported = false,
        Theme = "@style/Theme.MyMaterialAppTheme")]
    public class ProfileListActivity : DrawerBaseActivity
    {
		#region object
        /// <summary>
        /// View references are filled by InitViews. Every loader and handler below uses them
        /// without null checks, so none of that code may run before the UI-thread part of OnCreate
        /// has called InitViews.
        /// </summary>
        private TextView ProfileInternet;
		private TextView ProfileHeading;
		private TextView btnUpdateProfile;
		private TextView txtSliderIcon;
		private TextView txtUpdateMessage;
		private TextView txtNonEditableEmail;
		private TextView mTxtCheck;
		private TextView mTxtPlusIcon;
		private TextView mTxtGeneral;
		private TextView mTxtSocial;
		private TextView txtAccountDeletion;
		private TextView populateFromLinkedin;
		private TextView GroupSelectionHeader;
		private EditText txtFirstName;
		private EditText txtLastName;
		private EditText txtCompany;
		private EditText txtTitle;
		private EditText txtYourPresentation;
		private EditText txtWebsite;
		private EditText txtEmail;
		private EditText txtPhone;
		private EditText txtLinkedInPublicProfileUrl;
		private EditText txtFacebookProfileId;
		private EditText txtInstagram;
		private EditText txtTwitterHandle;
        private ImageView imgProfileIcon;
		private LinearLayout ScrollProfileLayout;
		private LinearLayout ProfileMainLayout;
		private LinearLayout mLinUpdate;
		private LinearLayout SegmentQuestionsLayout;
		private LinearLayout GroupSelectionLayout;
		private RelativeLayout RelativeTopNav;
		private RecyclerView GroupSelectionRecyclerView;
        /// <summary>
        /// One adapter instance serves the whole activity. ManageGroupSelection attaches it to the
        /// recycler view, and OnActivityResult reuses it to refresh a single row after a group
        /// question has been edited.
        /// </summary>
        GroupSelectionProfileListAdapter groupSelectionProfileListAdapter = new GroupSelectionProfileListAdapter();
        /// <summary>
        /// Holds one entry per segment question, keyed by segment Id, added by Segments in display
        /// order. The text and spinner handlers change Value in place, the save check rejects any
        /// null or empty Value, and the upload sends the list as it stands. Segments only appends
        /// to this list and never clears it, so each run of Segments adds entries.
        /// </summary>
        private List<SegmentResponse> _segmentResponses = new List<SegmentResponse>();
        /// <summary>
        /// Both values come from the loaded profile or from the network profile fetched after
        /// sign-in, and the save sends them back unchanged with the participant details.
        /// </summary>
        private string _linkedinAccessToken = string.Empty;
        private string _linkedinId = string.Empty;
        /// <summary>
        /// Set once a photo URL has been read from the network profile. When it is set, the save
        /// downloads the photo from _imageFilePath and uses it ahead of any cropped photo.
        /// </summary>
        private bool _gotFromLinkedin = false;
        private string _fromChat = string.Empty;
        /// <summary>
        /// Decides whether the slider icon, the back button and the back key finish this screen or
        /// open the drawer. It also gates the leaderboard refresh after a successful save.
        /// </summary>
        private bool _needBackPress = false;
        /// <summary>
        /// Remote photo URL: either the stored profile photo set by LoadUserProfile or the
        /// network-profile photo. The download retry handler and the save step both read this
        /// field.
        /// </summary>
        private string _imageFilePath = string.Empty;
        /// <summary>
        /// Local file path of the cropped photo, set only below API 29 from the image store's data
        /// column. The save reads the file from disk at this path.
        /// </summary>
        private string _path = string.Empty;
        private string _imageFileName = string.Empty;
        /// <summary>
        /// Bytes of the cropped photo as saved to the image store, set only on API 29 and above,
        /// and uploaded as they are by the save.
        /// </summary>
        private byte[] imageBytes;
        /// <summary>
        /// Segment questions as returned by the server. The spinner handler reads it to turn a list
        /// position into a choice Id, and the save reads it to decide whether segment answers are
        /// sent.
        /// </summary>
        private ParticipantSegment _participantSegments;
        private Participant _participantDetail;
        /// <summary>
        /// Group selection questions shown in the recycler view. A click position indexes straight
        /// into this list, so it must stay in the same order as the adapter's list.
        /// </summary>
        private List<GroupSelections> _groupSelectionQuestion;
        private GroupSelections _groupSelectionsItem;
        /// <summary>
        /// Static fields are shared by all instances of this activity. dir is set by
        /// GetEventAppDirectory, mediaFile by getOutputMediaFile, and the camera result checks
        /// mediaFile to see whether the capture was written.
        /// </summary>
        public static Java.IO.File dir;
        public static Java.IO.File mediaFile;
        public static Java.IO.File file1;
		public static Java.IO.File mediaStorageDir { get; set; }
        public Uri uri;
        /// <summary>
        /// picUri is the image handed to the crop, from the camera output or the gallery pick.
        /// croppedPicUri is where the crop writes its result, and the crop result handler decodes
        /// it.
        /// </summary>
        public Uri picUri;
        public Uri croppedPicUri;
        public delegate void UserRemoved();
        /// <summary>
        /// RemoveYourAccount attaches RemoveUserPermanently to this action. Invoking it runs every
        /// handler attached so far, each of which shows the account-deleted popup.
        /// </summary>
        public Action RemoveUser;
        /// <summary>
        /// Request codes for activity results and permission requests. CAMERA_REQUEST and
        /// MEDIA_TYPE_IMAGE share the value 1 but are used in separate places. The permission
        /// result also uses a literal 1 for a camera-only retry and 3 for the check-in scanner, and
        /// the gallery pick uses the literal 11.
        /// </summary>
        private const int CAMERA_REQUEST = 1;
        private const int STORAGE_REQUEST = 2;
        private const int MEDIA_TYPE_IMAGE = 1;
        private const int PIC_CROP = 12;
        private const int CHECK_IN_REQUEST = 3;
        private const int STORAGE_REQUEST_CAMERA = 4;
        private const int STORAGE_REQUEST_GALLERY = 5;
        private const int EDIT_GROUP_SELECTION_QUESTION = 6;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be inflated before InitViews, which looks up every view by its Id.
            SetContentView(Resource.Layout.ProfileList);

            // Clearing the code here means OnResume only reacts to a code set after this screen
            // was created, such as one left by the sign-in screen that populateFromLinkedin opens.
            Utils.RedirectionCode = string.Empty;
            // Colours the status bar with customBranding as it stands at this point. The branding
            // from the event info is assigned later on the background thread, so this call does
            // not see it.
            Util.StatusBarColor(this, customBranding);

            // Intent and preference data is loaded off the UI thread. Views are built afterwards
            // on the UI thread because they depend on the event info and branding.
            Task.Run(async () =>
            {
                // Reads 0 when the extra is absent, which sends the code to the stored-preferences
                // branch.
                _appId = Intent.GetIntExtra("_appId", 0);

                // A positive _appId shows the caller passed full context in the intent. Otherwise
                // the values come from stored preferences.
                if (_appId > 0)
                {
                    _eventId = Intent.GetIntExtra("_eventId", 0);
                    participantId = Intent.GetIntExtra("participantId", 0);
                    _participantGroups = Intent.GetStringExtra("participantGroups");
                    _authToken = Intent.GetStringExtra("_authToken");
                    _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
                    _currentEventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");
                    _myParticipantInfo = Util.GetObject<Participant>(Intent, "_myParticipantInfo");
                }
                else
                {
                    // Awaited so that the event info check below sees the values loaded from
                    // preferences.
                    await GetValuesFromPrefsAsync();
                }
                // With no event info, eventCode and customBranding keep their earlier values, and
                // SetColors later skips all branding.
                if (_currentEventInfo != null)
                {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }
                // The remaining steps touch views, so they run on the UI thread and in a fixed
                // order. InitViews must come first. LoadUserProfile and BindViews fill the views
                // and start the server calls, ButtonClicks wires the handlers, and Menu_Open runs
                // last.
                RunOnUiThread(() =>
                {
                    try
                    {
                        // Falls back to an empty string when the extra is missing or not a valid
                        // string.
                        _fromChat = Intent.GetStringExtra("fromChat").IsValidString() ? Intent.GetStringExtra("fromChat") : string.Empty;
                        // Read before InitViews, because InitViews picks the slider icon glyph
                        // from this flag.
                        _needBackPress = Intent.GetBooleanExtra("needbackpress", false);
                        InitViews();
                        LoadUserProfile();
                        BindViews();
                        ButtonClicks();
                        Menu_Open();
                    }
                    catch (Exception ex)
                    {
                        // An exception in any step skips every later step in the sequence and is
                        // only logged, so the screen can be left partly set up.
                        Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                    }

                });
            });
        }

        private void InitViews()
        {
            // Every lookup must find its view, because the lines below and the later methods call
            // into these views without null checks.
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
			ScrollProfileLayout = FindViewById<LinearLayout>(Resource.Id.ScrollProfileLayout);
			SegmentQuestionsLayout = FindViewById<LinearLayout>(Resource.Id.SegmentQuestionsLayout);
			ProfileMainLayout = FindViewById<LinearLayout>(Resource.Id.LinMain);
            mLinUpdate = FindViewById<LinearLayout>(Resource.Id.mLinUpdate);
            GroupSelectionLayout = FindViewById<LinearLayout>(Resource.Id.GroupSelectionLayout);
			ProfileInternet = FindViewById<TextView>(Resource.Id.ProfileInternet);
			txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
			ProfileHeading = FindViewById<TextView>(Resource.Id.ProfileHeading);
			txtNonEditableEmail = FindViewById<TextView>(Resource.Id.txtNonEditableEmail);
			btnUpdateProfile = FindViewById<TextView>(Resource.Id.btnUpdateProfile);
			txtUpdateMessage = FindViewById<TextView>(Resource.Id.txtUpdateMessage);
			mTxtCheck = FindViewById<TextView>(Resource.Id.mTxtCheck);
            mTxtPlusIcon = FindViewById<TextView>(Resource.Id.mTxtPlusIcon);
			mTxtGeneral = FindViewById<TextView>(Resource.Id.mTxtGeneral);
			mTxtSocial = FindViewById<TextView>(Resource.Id.mTxtSocial);
			txtAccountDeletion = FindViewById<TextView>(Resource.Id.txtAccountDeletion);
			populateFromLinkedin = FindViewById<TextView>(Resource.Id.populateFromLinkedin);
            GroupSelectionHeader = FindViewById<TextView>(Resource.Id.GroupSelectionHeader);
			txtFirstName = FindViewById<EditText>(Resource.Id.txtFirstName);
			txtLastName = FindViewById<EditText>(Resource.Id.txtLastName);
			txtCompany = FindViewById<EditText>(Resource.Id.txtCompany);
			txtTitle = FindViewById<EditText>(Resource.Id.txtTitle);
			txtWebsite = FindViewById<EditText>(Resource.Id.txtWebsite);
			txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);
			txtPhone = FindViewById<EditText>(Resource.Id.txtPhone);
			txtLinkedInPublicProfileUrl = FindViewById<EditText>(Resource.Id.txtLinkedInPublicProfileUrl);
			txtFacebookProfileId = FindViewById<EditText>(Resource.Id.txtFacebookProfileId);
			txtInstagram = FindViewById<EditText>(Resource.Id.txtInstagram);
			txtTwitterHandle = FindViewById<EditText>(Resource.Id.txtTwitterHandle);
			txtYourPresentation = FindViewById<EditText>(Resource.Id.txtYourPresentation);
			imgProfileIcon = FindViewById<ImageView>(Resource.Id.imgProfileIcon);
			GroupSelectionRecyclerView = FindViewById<RecyclerView>(Resource.Id.GroupSelectionRecyclerView);
            // These glyph codes only render correctly with the icon font that is applied to the
            // same views further down.
            mTxtPlusIcon.Text = "\uF067"; 
			// One glyph is shown when the icon finishes the screen (_needBackPress set) and
			// another when it opens the drawer, matching the click handler in ButtonClicks.
			txtSliderIcon.Text = _needBackPress ? "\uF104" : "\uF0C9";
			mTxtCheck.Text = "\uF058";
			populateFromLinkedin.Text = "\uF08C";
			populateFromLinkedin.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			mTxtGeneral.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
			mTxtSocial.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
			txtUpdateMessage.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
            mTxtPlusIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			ProfileInternet.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			ProfileHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
			txtFirstName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtLastName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtCompany.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtWebsite.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtPhone.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtLinkedInPublicProfileUrl.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtFacebookProfileId.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtInstagram.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtTwitterHandle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtNonEditableEmail.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtYourPresentation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
			txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			mTxtCheck.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // The network-profile icon is enlarged to 45 dip so it reads as a button.
            populateFromLinkedin.SetTextSize(ComplexUnitType.Dip, 45);
			ProfileMainLayout.SetPadding(0, 0, 0, 20);
			// Colours are applied last, once every view that SetColors uses has been found.
			SetColors();
        }

        private void SetColors()
        {
            try
            {
                // Without event info nothing is recoloured, and all views keep their layout
                // colours.
                if (_currentEventInfo != null)
                {
                    // Color.ParseColor throws on a malformed colour string. The catch below then
                    // stops the remaining steps, so views after the failing one keep their
                    // defaults.
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtSliderIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    ProfileHeading.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    mTxtCheck.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor));

                    // A fully transparent rounded shape with a 100 px corner radius, used as the
                    // plus icon's background so the icon shows no fill.
                    GradientDrawable gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetShape(ShapeType.Rectangle);
                    gradientDrawable.SetCornerRadius(100);
                    gradientDrawable.SetColor((int)Resources.GetColor(Resource.Color.transparent));
                    gradientDrawable.SetStroke(1, Resources.GetColor(Resource.Color.transparent));
                    
                    // A filled rounded shape in the CTA background colour, with a 72 px radius and
                    // a 1 px stroke of the same colour, used behind the update button container.
                    GradientDrawable selectedButtonGradientDrawable = new GradientDrawable();
                    selectedButtonGradientDrawable.SetShape(ShapeType.Rectangle);
                    selectedButtonGradientDrawable.SetCornerRadius(72);
                    selectedButtonGradientDrawable.SetColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTABackgroundColor)); 
                    selectedButtonGradientDrawable.SetStroke(1, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTABackgroundColor));

                    btnUpdateProfile.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor));
                    // On a light primary background, the check icon takes the primary background
                    // colour, which replaces the CTA font colour set above.
                    if (!Util.IsColorDark(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor))) 
                    {
                        mTxtCheck.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    }

                    mLinUpdate.SetBackgroundDrawable(selectedButtonGradientDrawable);
                    mTxtPlusIcon.SetBackgroundDrawable(gradientDrawable);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void ButtonClicks()
        {
            // Handlers are added with +=, not replaced, so this must run once per set of views.
            // OnCreate calls it once, after InitViews.
            populateFromLinkedin.Click += PopulateFromLikedin_Click;
            mLinUpdate.Click += btnUpdateProfile_Click;
            imgProfileIcon.Click += imgProfileIcon_Click;
            // Tapping an empty area of either layout hides the soft keyboard.
            ProfileMainLayout.Click += HideKeyboard_Click;
            ScrollProfileLayout.Click += HideKeyboard_Click;

			// Behaves the same as OnBackPressed: it either finishes with a slide-out animation or
			// opens the drawer.
			txtSliderIcon.Click +=  delegate
			{
			    if (_needBackPress)
			    {
			        Finish();
			        OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
			    }
			    else
			    {
				    OpenDrawer();
			    }
			};
        }

        private void HideKeyboard_Click(object? sender, System.EventArgs e) 
        {
            // If the service, window, decor view or root view is null, the call chain stops and
            // nothing happens.
            InputMethodManager? imm = (InputMethodManager?)GetSystemService(Context.InputMethodService);
            imm?.HideSoftInputFromWindow(Window?.DecorView?.RootView?.WindowToken, 0);
        }

        private void imgProfileIcon_Click(object? sender, System.EventArgs e)
        {
            Dialog dialogAction;
            try
            {
                // A new dialog is built on each tap of the photo, so the click handlers below are
                // attached to fresh buttons each time.
                dialogAction = new Dialog(this);
                dialogAction.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialogAction.SetContentView(Resource.Layout.dialogwithphoto);

                var txtTakePhoto = dialogAction.FindViewById<Button>(Resource.Id.txtTakePhoto);
                var txtFromGallery = dialogAction.FindViewById<Button>(Resource.Id.txtFromGallery);
                var txtCancel = dialogAction.FindViewById<Button>(Resource.Id.txtCancel);

                txtTakePhoto.Text = Resources.GetString(Resource.String.take_photo);
                txtFromGallery.Text = Resources.GetString(Resource.String.from_gallery);
                txtCancel.Text = Resources.GetString(Resource.String.cancel);

                txtTakePhoto.Click += (sender1, e1) =>
                {
                    // The dialog is dismissed before any permission prompt or camera intent, so it
                    // is not left behind those screens.
                    dialogAction.Dismiss();
                    // Below API 23 no runtime permission is needed. PIC_CROP (12) is also used
                    // here as an API level threshold.
                    if ((int)Build.VERSION.SdkInt < 23)
                    {
                         if ((int)Build.VERSION.SdkInt < PIC_CROP)
                        {
                            // Both capture helpers build the same intent and start it with
                            // CAMERA_REQUEST. The choice between them changes nothing in the shown
                            // code.
                            onImgProfile();
                        }
                        else
                        {
                            onImgProfile_kitkat();
                        }
                    }
                    else
                    {
                        // From API 23 the camera opens only once the permissions are granted. If
                        // the system would show a rationale, the user is sent to settings instead.
                        // Otherwise the missing permissions are requested under code 4, and
                        // OnRequestPermissionsResult carries the flow on.
                        if (CheckCameraRelatedPermissions())
                        {
                            onImgProfile();
                        }
                        else if (CheckCameraRationaleStatus())
                        {
                            SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_camera_access));
                        }
                        else
                        {
                            CheckFirstTimePermissionsForCamera();
                        }
                    }
                };

                txtFromGallery.Click += (sender2, e2) =>
                {
                    dialogAction.Dismiss();
                    // Same pattern as the camera: open the picker if granted, go to settings if a
                    // rationale would show, or else request the permissions under code 5.
                    if (CheckGalleryRelatedPermissions())
                    {
                        onImgFromGallery();
                    }
                    else if (CheckGalleryRationaleStatus())
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_camera_access));
                    }
                    else
                    {
                        CheckFirstTimePermissionsForGallery();
                    }

                };
                txtCancel.Click += (sender3, e3) =>
                {
                    dialogAction.Dismiss();
                };
                // The dialog is not cancelable, so only its three buttons close it.
                dialogAction.SetCancelable(false);
                dialogAction.Show();

            }
            catch (Exception E)
            {
                // Any failure while building the dialog is only logged, and no dialog appears.
                System.Console.Error.WriteLine("profile image change menu" + E.Message);
            }

        }

        private void BindViews()
        {
            // In confirmed-email mode the email is shown as read-only text and the editable field
            // is hidden.
            if (_applicationInfo.authenticationMode.Equals("Confirmedemail"))
            {
                txtNonEditableEmail.SetTextColor(Color.ParseColor("#B3222222"));
                txtNonEditableEmail.Visibility = ViewStates.Visible;
                txtEmail.Visibility = ViewStates.Gone;
            }

			// The two spans are set up before the server-backed segment questions, and the
			// text-change styling is wired last.
			RemoveYourAccount();
			PrivacyPolicy();
			Segments();
			EditTextsAfterTextChanged();
        }

        private void ManageGroupSelection()
        {
            // Reads the questions from the local database. LoadUserProfile calls this only after
            // the user responses have been fetched.
            _groupSelectionQuestion = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestions(_eventId);
            // A null or empty list leaves the group section's visibility as it was and attaches
            // nothing.
            if (_groupSelectionQuestion?.Any() == true)
            {
                GroupSelectionLayout.Visibility = ViewStates.Visible;

                var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                GroupSelectionRecyclerView.SetLayoutManager(layoutManager);
                GroupSelectionRecyclerView.SetAdapter(groupSelectionProfileListAdapter);
                groupSelectionProfileListAdapter.updateList(_groupSelectionQuestion);
                // The item click handler is added each time this method runs.
                groupSelectionProfileListAdapter.ItemClick += GroupSelectionItem_Click;
            }
        }

        private void GroupSelectionItem_Click(object sender, int e)
        {
            // The editor needs the question fetched from the server first, so without network only
            // a toast is shown.
            if (Networking.IsNetworkAvailable(this))
            {
                try
                {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.alert_progress_message));
                    // e is the clicked position. The item is kept in a field so that the UI-thread
                    // callback below reads the same question.
                    _groupSelectionsItem = _groupSelectionQuestion[e];

                    Task.Run(async () =>
                    {
                        // The question is fetched by Id before the editor starts. The editor's
                        // result comes back to OnActivityResult under
                        // EDIT_GROUP_SELECTION_QUESTION.
                        await GroupSelectionAPI.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestionById(_authToken, _groupSelectionsItem.Id, _eventId);
                        RunOnUiThread(() =>
                        {
                            var intent = new Intent(this, typeof(Ixvovik.Android.Activity.GroupSelectionActivity));
                            intent.PutExtra("QuestionId", _groupSelectionsItem.Id);
                            intent.PutExtra("ComeFromProfile", true);
                            StartActivityForResult(intent, EDIT_GROUP_SELECTION_QUESTION);
                            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
                            // The progress dialog is dismissed only after the editor has been
                            // started.
                            CustomAndHudDialog.Shared.Dismiss();
                        });
                    });
                }
                catch (Exception e2)
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    e2.Print(false);
                }
            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.internet_required), ToastLength.Short).Show();
            }
        }

        private void EditTextsAfterTextChanged()
        {
            // Each field below is set to bold while it holds text and back to normal when it is
            // emptied. The five handlers repeat the same pattern and differ only in the field and
            // the toast label.
            txtFirstName.AfterTextChanged += (a, b) =>
            {
                try
                {
                    if (txtFirstName.Text.IsValidString())
                    {
                        txtFirstName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                    }
                    else
                    {
                        txtFirstName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, "txtFirstName " + e.Message, ToastLength.Short).Show();
                }
            };
            txtLastName.AfterTextChanged += (a, b) =>
            {
                try
                {
                    if (txtLastName.Text.IsValidString())
                    {
                        txtLastName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                    }
                    else
                    {
                        txtLastName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, "txtLastName " + e.Message, ToastLength.Short).Show();
                }
            };
            txtCompany.AfterTextChanged += (a, b) =>
            {
                try
                {
                    if (txtCompany.Text.IsValidString())
                    {
                        txtCompany.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                    }
                    else
                    {
                        txtCompany.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, "txtCompany " + e.Message, ToastLength.Short).Show();
                }
            };
            txtTitle.AfterTextChanged += (a, b) =>
            {
                try
                {
                    if (txtTitle.Text.IsValidString())
                    {
                        txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                    }
                    else
                    {
                        txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, "txtTitle " + e.Message, ToastLength.Short).Show();
                }
            };
            txtYourPresentation.AfterTextChanged += (a, b) =>
            {
                try
                {
                    if (txtYourPresentation.Text.IsValidString())
                    {
                        txtYourPresentation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                    }
                    else
                    {
                        txtYourPresentation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, "txtYourPresentation " + e.Message, ToastLength.Short).Show();
                }
            };
            // Only the multi-line presentation field gets the touch listener that keeps the outer
            // scroll view from stealing its drags.
            txtYourPresentation.SetOnTouchListener(new DroidTouchListener());
        }

        private void Segments()
        {
            // Without network a retry dialog appears, and a retry goes through HandleSegment back
            // into this method.
            if (Networking.IsNetworkAvailable(this))
            {
                try
                {
                    Task.Run(async () =>
                    {
						// The fetch runs off the UI thread, and the controls are added to
						// SegmentQuestionsLayout on the UI thread afterwards.
						_participantSegments = await SegmentsAPI.GetInstance(Util.DBManagerParams).GetParticipantSegmentQuestions(_authToken);
						if (_participantSegments != null)
                        {

							RunOnUiThread(() =>
							{
                                try
                                {
                                    // Segments are shown with a higher Type first, then by
                                    // SortOrder within each type. Every segment also adds an entry
                                    // to _segmentResponses, which the save check and upload both
                                    // use.
                                    foreach (var item in _participantSegments.Segments.OrderByDescending(x => x.Type).ThenBy(x => x.SortOrder))
                                    {
                                        var tvLabel = new TextView(this);
                                        // Each question gets an upper-case label, followed by
                                        // either a text field or a spinner.
                                        tvLabel.Text = item.Name.ToUpper();
                                        tvLabel.Focusable = true;
                                        tvLabel.SetPadding((int)Util.DipToPixels(this, 27), (int)Util.DipToPixels(this, 20), (int)Util.DipToPixels(this, 20), 0);    
                                        tvLabel.SetTextColor(Resources.GetColor(Resource.Color.bordercolor));
                                        tvLabel.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                                        SegmentQuestionsLayout.AddView(tvLabel);
                                        if (item.Type == ChoiceType.FreeText)
                                        {
                                            // Text answers start from the stored value. An empty
                                            // value counts as unanswered when saving.
                                            _segmentResponses.Add(new SegmentResponse() { Id = item.Id, Value = item.Value });
                                            var etTextResponse = new EditText(this);
                                            // The segment Id in Tag is the only link between this
                                            // field and its entry in _segmentResponses.
                                            etTextResponse.Tag = item.Id;
                                            etTextResponse.Text = item.Value?.ToString();
                                            etTextResponse.SetPadding((int)Util.DipToPixels(this, 20), 0, (int)Util.DipToPixels(this, 20), 0);
                                            // The answer is kept to a single line inside a 50 dip
                                            // tall box.
                                            etTextResponse.SetMaxLines(1);
                                            etTextResponse.Background = AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(Resources, Resource.Color.cell_np, null);
                                            etTextResponse.SetTextSize(ComplexUnitType.Sp, 18);
                                            var layoutParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, (int)Util.DipToPixels(this, 50));
                                            layoutParam.LeftMargin = (int)Util.DipToPixels(this, 15);
                                            layoutParam.RightMargin = (int)Util.DipToPixels(this, 15);
                                            layoutParam.TopMargin = (int)Util.DipToPixels(this, 7);

                                            etTextResponse.LayoutParameters = layoutParam;
                                            etTextResponse.InputType = Android.Text.InputTypes.TextFlagCapSentences;
                                            etTextResponse.SetTextColor(Util.GetColorEx(this, Resource.Color.textfieldcolor));
                                            etTextResponse.LayoutParameters.Width = LinearLayout.LayoutParams.MatchParent;     
                                            etTextResponse.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                                            etTextResponse.SetBackgroundResource(Resource.Drawable.cell_np);
                                            // The listener is attached after Text is set, so
                                            // filling in the stored value does not fire it.
                                            etTextResponse.TextChanged += segmentQuestionAnswer_TextChanged;
                                            SegmentQuestionsLayout.AddView(etTextResponse);
                                        }
                                        else
                                        {
                                            // A choice answer starts as the selected choice Id.
                                            // Zero is kept as is here, and the save check only
                                            // tests the value's string form.
                                            _segmentResponses.Add(new SegmentResponse(){ Id = item.Id, Value = item.SelectedChoice});
                                            // The first entry is always the placeholder, and
                                            // spinner_ItemSelected relies on this offset of one.
                                            var choices = new List<string> { GetString(Resource.String.make_a_selection) };
                                            choices.AddRange(item.Choices.Select(x => x.Name).ToList());
                                            var spinner = new Spinner(this, SpinnerMode.Dropdown);
                                            spinner.SetMinimumHeight((int)Util.DipToPixels(this, 50));
                                            // The spinner's Tag holds the segment Id, the same key
                                            // used for the text fields.
                                            spinner.Tag = item.Id;
                                            spinner.SetGravity(GravityFlags.CenterVertical);
                                            spinner.SetPadding((int)Util.DipToPixels(this, 20), 0, (int)Util.DipToPixels(this, 20), 0);
                                            spinner.SetBackgroundResource(Resource.Drawable.cell_np);
                                            var layoutParam = new LinearLayout.LayoutParams(
                                    LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                                            layoutParam.Gravity = GravityFlags.CenterVertical;
                                            layoutParam.LeftMargin = (int)Util.DipToPixels(this, 15);
                                            layoutParam.RightMargin = (int)Util.DipToPixels(this, 15);

                                            spinner.LayoutParameters = layoutParam;
                                            var adapter = new ArrayAdapter<string>(this, Resource.Layout.spinner, choices);
                                            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                                            spinner.Adapter = adapter;

                                            // A SelectedChoice of 0 skips the selection step, so
                                            // the spinner stays on the placeholder.
                                            if (item.SelectedChoice != 0)
                                            {
                                                // FindIndex is zero-based and the spinner list
                                                // starts with the placeholder, so one is added; a
                                                // choice Id found at index 0 selects position 1. An
                                                // Id that is not found gives -1 + 1 = 0, which
                                                // leaves the placeholder selected.
                                                spinner.SetSelection(item.Choices.FindIndex(x => x.Id == item.SelectedChoice) + 1);
                                            }
                                            // The handler is attached after the stored choice has
                                            // been selected.
                                            spinner.ItemSelected += spinner_ItemSelected;
                                            spinner.SetBackgroundResource(Resource.Drawable.cell_np);
                                            SegmentQuestionsLayout.AddView(spinner);
                                        }
                                    }   
                                }
                                catch (Exception e2)
                                {
                                    e2.Print(false);
                                }
							});
						}
						else
						{
							RunOnUiThread(() =>
							{
								// When the server returns no segments, the retry calls
								// HandleService, which reloads the profile rather than the
								// segments.
								DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong.", HandleService, false);
							});
						}
                    });
                }
                catch (Exception ex)
                {
                    ex.Print(false);
                }
            }
            else
            {
                // Network is missing, so the retry callback HandleSegment runs this method again
                // when the user chooses to reload.
                DialogHelper.RetryOrCancel(this,Resources.GetString(Resource.String.alert_reload_button_title), Resources.GetString(Resource.String.dialog_cancel), Resources.GetString(Resource.String.please_check_internet_alert), HandleSegment, false);
            }
        }

		#region Handle deletion and segment reload.

        private void HandleSegment(bool isClick)
        {
            try
            {
                // isClick is true when the user chose the reload button in the dialog.
                if (isClick)
                {
                    Segments();
                }
            }
            catch (System.Exception e)
            {
                Toast.MakeText(this, "HandleSegment " + e.Message, ToastLength.Short).Show();
            }
        }

        #endregion

        private void PrivacyPolicy()
        {
            // gdpr_part_2 holds the full sentence, and gdpr_comma_split holds the part of it that
            // becomes a link.
            var Comma = Resources.GetString(Resource.String.gdpr_part_2);
            var CommaSplit = Resources.GetString(Resource.String.gdpr_comma_split);
            var ss = SpannableStringBuilder.ValueOf(Comma);
            // The policy request starts now, and its Result is read only when the link is tapped,
            // waiting there for it to finish if it is still running.
            var currentPolicyResp = ApplicationAPI.GetInstance(Util.DBManagerParams).GetCurrentPolicy(_appId);

            var clickableSpan = new MyClickableSpan();

            // The clickable range covers the trimmed split text inside the full sentence. IndexOf
            // returns -1 if the text is absent.
            var index = Comma.IndexOf(CommaSplit.Trim());
            // For example, with the sentence "Read our policy here" and the split text "policy",
            // index is 9 and lastIndex is 9 + 6 = 15, so characters 9 to 14 become the link.
            var lastIndex = index + CommaSplit.ToLower().Trim().Length;
            ss.SetSpan(clickableSpan, index, lastIndex, SpanTypes.ExclusiveExclusive);
            txtUpdateMessage.TextFormatted = ss;
            // LinkMovementMethod is needed for taps on the clickable span to reach its OnClick.
            txtUpdateMessage.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

            clickableSpan.Click += (v) =>
            {
            	//Gdpr settings popup
                LocaleHelper.changeLanguage(null);

                var fragTransaction = SupportFragmentManager.BeginTransaction();
                // The dialog is built from the policy Id and text of the fetched policy.
                var clubDialog = new GdprActivity(this, false, currentPolicyResp.Result.Id, currentPolicyResp.Result.PolicyText, false, false);
                clubDialog.Show(fragTransaction, "dialog");
            };
        }

        private void RemoveYourAccount()
        {
			// Uses the same span technique as PrivacyPolicy, with term_part_3 as the sentence and
			// punch_split as the linked part.
			var punchText = Resources.GetString(Resource.String.term_part_3);
			var punchSplit = Resources.GetString(Resource.String.punch_split);
			var ss = SpannableStringBuilder.ValueOf(punchText);
			var clickableSpan = new MyClickableSpan();
			var index = punchText.IndexOf(punchSplit.Trim());
			var lastIndex = index + punchSplit.ToLower().Trim().Length;
			ss.SetSpan(clickableSpan, index, lastIndex, SpanTypes.ExclusiveExclusive);
			txtAccountDeletion.TextFormatted = ss;
			txtAccountDeletion.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

			clickableSpan.Click += (v) =>
			{
				// Tapping the link opens the deletion confirmation. The account-deleted popup is
				// shown separately through RemoveUser.
				var dialog = new UserDeletionConfirmationPopUpFragment();
				dialog.Show(FragmentManager, "RemoveUser");
			};
			// Adds another handler each time this runs.
			RemoveUser += RemoveUserPermanently;
        }

        #region Check for Camera and Gallery permissions

        private void CheckFirstTimePermissionsForGallery()
        {
            // Only permissions that are still missing are requested. If every one is granted, no
            // request is made and nothing follows.
            var listPermissionsNeeded = new List<string>();
            // Check for permissions above M targeting Android 13
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                // Access images
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadMediaImages) != Permission.Granted)
                {
                    listPermissionsNeeded.Add(Android.Manifest.Permission.ReadMediaImages);
                }
            }
            else
            {
                // Below API 33 the picker needs read storage, and below API 29 it also needs write
                // storage.
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    listPermissionsNeeded.Add(Android.Manifest.Permission.ReadExternalStorage);
                }

                if ((int)Build.VERSION.SdkInt < 29)
                {
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) !=
                        Permission.Granted)
                    {
                        listPermissionsNeeded.Add(Android.Manifest.Permission.WriteExternalStorage);
                    }
                }
            }

            if (listPermissionsNeeded.Any())
            {
                // ignore this warning as we are checking sdk version @Util.CheckFirstTimePermissions
                ActivityCompat.RequestPermissions(this, listPermissionsNeeded.ToArray(), STORAGE_REQUEST_GALLERY);
            }
        }

        private void CheckFirstTimePermissionsForCamera()
        {
            // Camera is always checked. Below API 29 write and read storage are checked as well,
            // since the capture is saved as a file.
            var listPermissionsNeeded = new List<string>();
            if ((int)Build.VERSION.SdkInt < 29)
            {
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    listPermissionsNeeded.Add(Android.Manifest.Permission.WriteExternalStorage);
                }

                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    listPermissionsNeeded.Add(Android.Manifest.Permission.ReadExternalStorage);
                }
            }
            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                listPermissionsNeeded.Add(Android.Manifest.Permission.Camera);
            }

            // The result arrives in OnRequestPermissionsResult under STORAGE_REQUEST_CAMERA.
            if (listPermissionsNeeded.Any())
            {
                // ignore this warning as we are checking sdk version @Util.CheckFirstTimePermissions
                ActivityCompat.RequestPermissions(this, listPermissionsNeeded.ToArray(), STORAGE_REQUEST_CAMERA);
            }
        }

        /// <summary>
        /// Returns true when the system would show a rationale for the gallery permissions of this
        /// API level. Below API 29 both read and write must report it. The caller treats true as a
        /// reason to send the user to settings.
        /// </summary>
        private bool CheckGalleryRationaleStatus()
        {
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadMediaImages))
                {
                    return true;
                }
            }
            else
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest
                        .Permission.ReadExternalStorage))
                {
                    if ((int)Build.VERSION.SdkInt < 29)
                    {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest
                                .Permission.WriteExternalStorage))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors the request rules: media images on API 33 and above, read storage below it, and
        /// also write storage below API 29.
        /// </summary>
        private bool CheckGalleryRelatedPermissions()
        {
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadMediaImages) == Permission.Granted)
                {
                    return true;
                }
            }
            else if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) ==
                     Permission.Granted)
            {
                if ((int)Build.VERSION.SdkInt < 29)
                {
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if a rationale would show for the camera alone or, below API 29, for either
        /// storage permission, whereas CheckCameraRelatedPermissions needs both storage permissions
        /// to be granted.
        /// </summary>
        private bool CheckCameraRationaleStatus()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
            {
                return true;
            }

            if ((int)Build.VERSION.SdkInt < 29)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage)
                    || ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The camera permission is always required, and below API 29 both storage permissions are
        /// required too.
        /// </summary>
        private bool CheckCameraRelatedPermissions()
        {
            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
            {
                if ((int)Build.VERSION.SdkInt < 29)
                {
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted
                    && CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                       return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        #region Remove User

        private void RemoveUserPermanently()
        {
            // Shows the account-deleted popup through the support fragment manager.
            var dialogFrag = new AccountDeletedPopupFragment();
            dialogFrag.Show(SupportFragmentManager, "DeletionPopUp");
        }

        #endregion

        #endregion

        /// <summary>
        /// Starts the LinkedIn Authentication Process
        /// </summary>
        private void PopulateFromLikedin_Click(object? sender, EventArgs e)
        {
            // No request code is used. OnResume finds the outcome through Utils.RedirectionCode
            // when this screen comes back to the front.
            Intent intent = new Intent(this, typeof(LinkedinAuthActivity));
            StartActivity(intent);
        }

        private void btnUpdateProfile_Click(object sender, EventArgs e)
        {
            try
            {
				// The keyboard is hidden first, so the toasts and progress dialog are not covered.
				InputMethodManager? imm = (InputMethodManager?)GetSystemService(Context.InputMethodService);
				imm?.HideSoftInputFromWindow(Window?.DecorView?.RootView?.WindowToken, 0);

                // A first and last name are required before anything is sent to the server.
                if (!(txtFirstName.Text.IsValidString()) || !(txtLastName.Text.IsValidString()))
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.first_last_name_required), ToastLength.Long).Show();
                    return;
                }

                //CheckForIncompleteSegments
                if (_segmentResponses.Any(x => x.Value == null || !x.Value.ToString().IsValidString()))
                {
					Toast.MakeText(this, Resources.GetString(Resource.String.Complete_all_questions), ToastLength.Long).Show();
					return;
				}

				// The progress dialog is dismissed in the final UI post of the task, or in the
				// fault handlers.
				CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.alert_progress_message));

				// Email comes from the editable field even in confirmed-email mode, where that
				// field is hidden but still holds the address loaded by LoadUserProfile.
				_participantDetail = new Participant
				{
					ApplicationId = _appId.ToString(),
					Id = participantId,
					FirstName = txtFirstName.Text,
					LastName = txtLastName.Text,
					Company = txtCompany.Text,
					Title = txtTitle.Text,
					Email = txtEmail.Text,
					Website = txtWebsite.Text,
					Phone = txtPhone.Text,
					LinkedInPublicProfileUrl = txtLinkedInPublicProfileUrl.Text,
					FacebookProfileId = txtFacebookProfileId.Text,
					Instagram = txtInstagram.Text,
					TwitterHandle = txtTwitterHandle.Text,
					Notes = txtYourPresentation.Text,
                    LinkedInId = _linkedinId,
                    LinkedInToken = _linkedinAccessToken
				};

                byte[]? bytes = null;
                string message = string.Empty;
				// Photo bytes come from one source, in this order: the photo fetched from the
				// professional network, then the file path on API below 29, then the in-memory
				// bytes on API 29 and above. When none applies, bytes stays null and only the text
				// fields are sent.
				if (_gotFromLinkedin)
				{
					// getBytes returns null if the download fails, and the update is then sent
					// without a photo.
					bytes = getBytes(_imageFilePath);
				}
                else if ((int)Build.VERSION.SdkInt < 29 && _path.IsValidString())
                {
					// ReadAllBytes throws if the file is missing, which the outer catch reports as
					// a toast before any request is sent.
					bytes = System.IO.File.ReadAllBytes(_path);
					Console.WriteLine("bytes : " + bytes);
				}
                else if ((int)Build.VERSION.SdkInt >= 29 && imageBytes != null)
                {
					bytes = imageBytes;
					Console.WriteLine("bytes : " + bytes);
				}

				// The network work runs off the UI thread. Exceptions thrown inside it are handled
				// by the continuation further down.
				Task.Run(async () =>
                {
					// The photo, if any, is uploaded with the participant details and labelled
					// with the jpg extension.
					var update = await ParticipantsAPI.GetInstance(Util.DBManagerParams).UpdateParticipantInfo(_authToken, _participantDetail, bytes, "jpg");
					if (update.Success.Equals(true))
                    {
                        System.Collections.Generic.List<Utility>? Utility = SQLClient.getInstance().GetUtility(_appId);
                        if (Utility != null && Utility.Count > 0 && Utility[0].ParticipantDatetime > DateTime.MinValue)
                        {
                            DateTime chkdate = Utility[0].ParticipantDatetime;
                            int chkyr = chkdate.Year;
                        }
                        // The caller's own profile and the event's participant list are refreshed
                        // in parallel, and both must finish before the result is set.
                        Task<Participant> one = Task.Run(async () => await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken, 0));
						var task = Task.Run(async () => { await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetParticipants(_authToken, _eventId, _participantDetail.Id); });

                        await Task.WhenAll(task, one);

                        // Ok tells the caller that the profile changed, even if the later steps
                        // fail.
                        SetResult(Result.Ok);
						// Segment answers are only sent after the profile update has succeeded,
						// and only when the server returned at least one segment.
						if (_participantSegments?.Segments != null && _participantSegments.Segments.Count > 0)
						{
							var responseObject = new SegmentResponseObject() { SegmentResponses = _segmentResponses };
							// A null response counts as a failure and shows the already-exists
							// message.
							var responseModel = SegmentsAPI.GetInstance(Util.DBManagerParams).SendSegmentsResponse(_authToken, _eventId, responseObject);
							if (responseModel != null)
							{
                                // Clearing brand data and resetting its timestamp to 2000-01-01
                                // makes the next sync fetch everything again, because answers may
                                // change what content applies.
                                SQLClient.getInstance().deleteAllBrand();
                                SQLClient.getInstance().UpdateBrandDatetime(new DateTime(2000, 1, 1, 00, 0, 0));

                                //Refreshing chat and the agendas.
                                if (_eventId > 0)
                                {
                                    // Unanswered dialogues for the event are dropped and their
                                    // sync time is reset, so chat and agenda reload with the new
                                    // answers.
                                    RenleDex.Standard.DB.DialogueSQLClient.GetInstance(Util.DBManagerParams).DeleteUnAnsweredDialgouesForEvent(_eventId);
                                    RenleDex.Standard.DB.DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateDialogueDatetime(_eventId, new DateTime(2000,1,1));
                                }

								RunOnUiThread(() =>
								{
									// Notifies listeners that chat should start again with the
									// updated profile.
									MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                                    // The message is set on the UI thread after it has been
                                    // queued. The success dialog further below reads it from its
                                    // own later UI post, and posts run in order.
                                    message = Resources.GetString(Resource.String.profile_updated);
								});
							}
							else
							{
								// This message is set on the background thread, unlike the success
								// message, which is set inside a UI post.
								message = Resources.GetString(Resource.String.email_or_name_already_exists);
							}
						}   
						else
						{
							RunOnUiThread(() =>
							{
								MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                                message = Resources.GetString(Resource.String.profile_updated);
							});

						}
                        // Action 1 is always recorded on a successful save. Action 2 is only
                        // recorded when a photo was uploaded, and action 3 only when company,
                        // title, email and phone are all filled.
                        if (EventApp.Core.Gamification.GamificationClass.Instance.GetIfGamificationEnabled(_eventId)) 
                        {
                            EventApp.Core.Gamification.GamificationClass.Instance.SavePointsToDB(1, _eventId);
                            if (bytes != null && bytes.Length != 0) 
                            {
                                EventApp.Core.Gamification.GamificationClass.Instance.SavePointsToDB(2, _eventId);
                            }

                            // These checks read the current text of the view fields at the moment
                            // this code runs.
                            if (txtCompany.Text.IsValidString() && txtTitle.Text.IsValidString() && txtEmail.Text.IsValidString() && txtPhone.Text.IsValidString()) 
                            {
                                EventApp.Core.Gamification.GamificationClass.Instance.SavePointsToDB(3, _eventId);
                            }

                            if (EventApp.Core.Gamification.GamificationClass.Instance.IsAThresHoldAchieved(_eventId)) 
                            {
                                CustomToastMessageRewards.DisplayRewardsToast(this);
                            }
                        }

                        // When the screen was opened to return to a caller, the leaderboard is
                        // refreshed and the result is set to Ok again once that finishes.
                        if (EventApp.Core.Gamification.GamificationClass.Instance.GetIfGamificationEnabled(_eventId) && _needBackPress)
                        {
                            Task.Run(() => RenleDex.Standard.Api.GamificationAPI.GetInstance(Util.DBManagerParams).GetEventLeaderboard(_authToken, _eventId))
                            .ContinueWith((response) =>
                            {
                                if (response.IsCompletedSuccessfully)
                                {
                                    RunOnUiThread(() =>
                                    {
                                        SetResult(Result.Ok);
                                    });
                                }
                            });
                        }
					}
                    else
                    {
                        // A failed update, for any reason the server reports, is shown as the
                        // already-exists message.
                        message = Resources.GetString(Resource.String.email_or_name_already_exists);
                    }
					// This runs on every path out of the update, including failure, so the
					// progress dialog is always dismissed and a message is shown.
					RunOnUiThread(() =>
					{
						CustomAndHudDialog.Shared.Dismiss();
						DialogHelper.ShowSuccessMsg(this, "OK", message, HandleClicked, false);
					});
                }).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        RunOnUiThread(() =>
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            Toast.MakeText(this, "Update Profile : " + t.Exception?.GetBaseException().Message, ToastLength.Short).Show();
                        });
                    }
                });
            }
            catch (Exception ct)
            {
                // Covers failures before the task starts, such as reading the photo file, and
                // dismisses the progress dialog.
                RunOnUiThread(() =>
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(this, "Update Profile : " + ct.Message, ToastLength.Short).Show();
                });
            }
        }

		#region Segments changed vale
        void segmentQuestionAnswer_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // The Tag holds the segment Id, and it is used to find which response this field
            // updates.
            Java.Lang.Object responseId = ((EditText)sender).Tag;
            // If no entry has this Id, the list stays unchanged.
            SegmentResponse segment = _segmentResponses.Where(x => x.Id == (int)responseId).FirstOrDefault();
            if (segment != null)
            {
                // Value holds the text as typed, so clearing the field leaves it empty and blocks
                // the save.
                segment.Value = ((EditText)sender).Text;
            }
        }

        void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The spinner's Tag holds the segment Id set when the spinner was built, so it maps
            // the selection back to its entry in _segmentResponses.
            int responseId = (int)((Spinner)sender).Tag;
			SegmentResponse segment = _segmentResponses.Where(x => x.Id == responseId).FirstOrDefault();

			// Position 0 is the "make a selection" placeholder added ahead of the real choices, so
			// picking it clears the answer and the save check then reports the questions as
			// incomplete.
			if (e.Id == 0)
            {
                segment.Value = null;
                return;
            }

			if (segment != null)
			{
                // With an ArrayAdapter the item Id equals the position, so MySelection counts the
                // placeholder as position 0.
                int MySelection = (int)((Spinner)sender).SelectedItemId;
			    // Looks up the segment again to reach its choice list. First throws if no segment
			    // has this Id.
			    var responseSegments = _participantSegments.Segments.Where(x => x.Id == responseId).First();
				// The choice list is shifted by one for the placeholder, so list position 3 maps
				// to Choices[2].
				segment.Value = responseSegments.Choices[MySelection-1].Id;
			}
		}
		#endregion

		public void LoadUserProfile()
        {
            if (Networking.IsNetworkAvailable(this))
            {
                // With network, the offline notice is hidden and the update controls are shown
                // before the load starts.
                ProfileInternet.Visibility = ViewStates.Gone;
                mLinUpdate.Visibility = ViewStates.Visible;
                btnUpdateProfile.Visibility = ViewStates.Visible;

                try
                {
                    // The progress dialog is dismissed once the fields are filled, or at once if
                    // the profile response is null.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.alert_progress_message));
                    Task.Run(async () =>
                    {
                        // Group selection answers are only fetched when the event enables them at
                        // app level. The list is then built from the local database on the UI
                        // thread.
                        if (_currentEventInfo.EnableGroupSelectionOnAppLevel)
                        {
                            await GroupSelectionAPI.GetInstance(Util.DBManagerParams).GetUserResponses(_authToken);
                            RunOnUiThread(() =>
                            {
                                ManageGroupSelection();
                            });
                        }
                        // The event Id is passed here, while the refresh after a save passes 0.
                        Participant response = await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken, _eventId);
                        if (response != null)
                        {
                            //ADOPTED FROM iOS
                            _participantGroups = await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, _myParticipantInfo.Id);
                            // _myParticipantInfo must be set before this runs, because its Id is
                            // read on the line above.
                            RunOnUiThread(async () =>
                            {
                                txtFirstName.Text = response.FirstName;
                                txtLastName.Text = response.LastName;
                                txtCompany.Text = response.Company;
                                txtTitle.Text = response.Title;
                                txtEmail.Text = response.Email;
                                txtNonEditableEmail.Text = response.Email;
                                txtWebsite.Text = response.Website;
                                txtPhone.Text = response.Phone;
                                txtLinkedInPublicProfileUrl.Text = response.LinkedInPublicProfileUrl;
                                txtFacebookProfileId.Text = response.FacebookProfileId;
                                txtInstagram.Text = response.Instagram;
                                txtTwitterHandle.Text = response.TwitterHandle;
                                txtYourPresentation.Text = response.Notes;
                                // The network-profile values are kept so that the save sends them
                                // back unchanged.
                                _linkedinId = response.LinkedInId;
                                _linkedinAccessToken = response.LinkedInToken;

                                // The fields are enabled again in case an earlier offline load
                                // disabled them.
                                txtFirstName.Enabled = true;
                                txtLastName.Enabled = true;
                                txtCompany.Enabled = true;
                                txtTitle.Enabled = true;
                                txtEmail.Enabled = true;
                                txtWebsite.Enabled = true;
                                txtPhone.Enabled = true;
                                txtLinkedInPublicProfileUrl.Enabled = true;
                                txtFacebookProfileId.Enabled = true;
                                txtInstagram.Enabled = true;
                                txtTwitterHandle.Enabled = true;
                                txtYourPresentation.Enabled = true;

                                // The photo is downloaded to the home directory as Profile.jpg
                                // off the UI thread, and Glide loads the same URL into the view,
                                // replacing the image set from the file.
                                if (response.PhotoUrl.IsValidString())
                                {
                                    _imageFilePath = response.PhotoUrl;
                                    _imageFileName = "Profile.jpg";
                                    var photoPath = _imageFilePath;
                                    var photoName = _imageFileName;
                                    // Local copies are passed so the background download uses this
                                    // path and name even if the fields change later.
                                    _ = Task.Run(() => GetBackgroundPic(photoPath, photoName));
                                    // Shows any photo already downloaded to the home directory
                                    // before Glide finishes loading.
                                    Uri? uri = Uri.FromFile(new Java.IO.File(PathConstant.HomeDirectory + "/Profile.jpg"));
                                    imgProfileIcon.SetImageURI(uri);

                                    Bumptech.Glide.Glide.With(this).Load(response.PhotoUrl)
                                        .CircleCrop()
                                        .Placeholder(Resource.Drawable.participants_placeholder)
                                        .Into(imgProfileIcon);
                                }
                                else
                                {
                                    // With no photo URL, the placeholder is shown.
                                    imgProfileIcon.SetImageResource(Resource.Drawable.participants_placeholder);
                                }

                                CustomAndHudDialog.Shared.Dismiss();
                            });
                        }
                        else
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                    });
                }
                catch (Exception e)
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    e.Print(false);
                }
            }
            else
            {
				// With no network, the fields are made read-only and the update button is hidden,
				// so nothing can be saved offline.
				txtFirstName.Enabled = false;
				// All twelve editable fields are disabled, matching the twelve fields enabled in
				// the online branch.
				txtLastName.Enabled = false;
				txtCompany.Enabled = false;
				txtTitle.Enabled = false;
				txtEmail.Enabled = false;
				txtWebsite.Enabled = false;
				txtPhone.Enabled = false;
				txtLinkedInPublicProfileUrl.Enabled = false;
				txtFacebookProfileId.Enabled = false;
				txtInstagram.Enabled = false;
				txtTwitterHandle.Enabled = false;
				txtYourPresentation.Enabled = false;

                ProfileInternet.Visibility = ViewStates.Visible;
                mLinUpdate.Visibility = ViewStates.Gone;
            }
        }

        public void HandleService(bool isClick)
        {
			try
			{
				// Retry callback for the segment failure dialog. It reloads the profile only, and
				// only when retry was chosen.
				if (isClick)
				{
					LoadUserProfile();
				}
			}
			catch (Exception e)
			{
                Toast.MakeText(this, "HandleService " + e.Message, ToastLength.Short).Show();
			}
        }

        public void HandleClicked(bool isClick)
        {
			try
			{ 
			}
			catch (Exception e)
			{
				Toast.MakeText(this, "HandleClicked " + e.Message, ToastLength.Short).Show();
			}
        }
 
        public void GetBackgroundPic(string ImagePath, string Name)
        {
            try
            {
                WebClient wc = new WebClient();
                // Attaches the completion handler that retries a failed download.
                wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Backgrounddownloader_DownloadFileCompleted);
                // The target is the home directory plus Name, for example ".../Profile.jpg".
                // DownloadFile is synchronous and runs on the calling thread.
                string path = GetEventAppDirectory() + Name;
                // file1 names the same target file, built through dir, which has to be set by the
                // previous line first.
                file1 = new Java.IO.File(dir, Name);
                wc.DownloadFile(new System.Uri(ImagePath), path);
            }
            catch (Exception e)
            {
                Toast.MakeText(this, "GetBackgroundPic " + e.Message, ToastLength.Short).Show();
            }
        }

        private byte[] getBytes(string path)
        {
            try
            {
                WebClient wc = new WebClient();
                // Downloads the whole resource into memory. On any failure null is returned, and
                // the save treats that as no photo.
                byte[]? bArray = wc.DownloadData(new System.Uri(path));
                return bArray;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception:" + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Backgrounddownloader_s the download file completed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void Backgrounddownloader_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                // Retries only happen when the event carries both an error and a user state other
                // than "success".
                if (e.Error != null && e.UserState != null)
                {
                    if (e.UserState.ToString() != "success")
                    {
                        // The retry uses the current field values, not the arguments of the failed
                        // call.
                        GetBackgroundPic(_imageFilePath, _imageFileName);
                    }
                }
            }
            catch (Exception es)
            {
                Toast.MakeText(this, "Backgrounddownloader_DownloadFileCompleted " + es.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Gets the directory for EventApp photos and videos in sd card.
        /// </summary>
        /// <returns>The event app directory.</returns>
        private string GetEventAppDirectory()
        {
            try
            {
                // dir is rebuilt on every call, and GetBackgroundPic reads it right after.
                dir = new Java.IO.File(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory);
                // Mkdirs also creates any missing parent folders.
                if (!dir.Exists())
                    dir.Mkdirs();
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateDirectory Error: " + e.Message);
            }
            // A trailing separator is added so callers can append a file name straight to the
            // result.
            return dir + "/";
        }

        /// <summary>
        /// Uses to get the path of the selected image. 
        /// This path is later used to upload multimedia.
        /// </summary>
        /// <returns>The path to image.</returns>
        /// <param name="uri_">Uri.</param>
        private string GetPathToImage(Uri uri_)
        {
            string doc_path = string.Empty;
            // Reads the legacy "_data" column to turn a MediaStore Uri into a file path. The path
            // is empty when the query returns no cursor.
            string[] projection = { "_data" };

            // Reads only the first row of the cursor, which is the single image for a MediaStore
            // item Uri.
            using (ICursor cursor = ManagedQuery(uri_, projection, null, null, null))
            {
                if (cursor != null)
                {
                    int columnIndex = cursor.GetColumnIndexOrThrow("_data");
                    cursor.MoveToFirst();
                    doc_path = cursor.GetString(columnIndex);
                }
            }

            return doc_path;
        }

        /// <summary>
        /// Profile picture change from gallery button
        /// </summary>
        private void onImgFromGallery()
        {
            // The picked image arrives in OnActivityResult under request code 11.
            Intent intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            StartActivityForResult(intent, 11/*SELECT_FILE*/);
        }

        /// <summary>
        /// Profile picture change from camera
        /// </summary>
        private void onImgProfile()
        {
            Intent intentfrontCamera = new Intent(MediaStore.ActionImageCapture);
            // This call also sets the static mediaFile, which the camera result checks.
            picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE);
            // With ExtraOutput the camera writes the full image to this Uri instead of returning a
            // thumbnail.
            intentfrontCamera.PutExtra(MediaStore.ExtraOutput, picUri);
            StartActivityForResult(intentfrontCamera, CAMERA_REQUEST);
        }

        /// <summary>
        /// Code block to handle permissions for Marshmallow and later
        /// </summary>
        /// <param name="requestCode"> Request code for permission</param>
        /// <param name="permissions"> Permissions</param>
        /// <param name="grantResults">Grant Result</param>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Code 4 answers the camera request, which may include storage permissions below API
            // 29. The camera is only opened once every result is granted.
            if (requestCode == STORAGE_REQUEST_CAMERA)
            {              
                var status = true;

                // A denial anywhere fails the whole request. An empty result array leaves status
                // true.
                foreach (var permissionStatus in grantResults)
                {
                    if (permissionStatus == Permission.Denied)
                    {
                        status = false;
                    }
                }

                if (status)
                {
                    // Even after every result is granted, the camera permission is checked again
                    // before the camera opens.
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                    {
                         onImgProfile();
                    }
                    else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_camera_permission));
                    }
                    else
                    {
                        var listPermissionsNeeded = new List<string>();

                        if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                        {
                            listPermissionsNeeded.Add(Android.Manifest.Permission.Camera);
                        }

                        // ignore this warning as we are checking sdk version @checkSelfPermission
                        ActivityCompat.RequestPermissions(this, listPermissionsNeeded.ToArray(), 1);
                    }
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_camera_access));
                }
            }
            else if (requestCode == 1)
            {
                // Code 1 is the camera-only follow-up request. It opens the camera only if nothing
                // was denied.
                var status = true;

                foreach (var permissionStatus in grantResults)
                {
                    if (permissionStatus == Permission.Denied)
                    {
                        status = false;
                    }
                }

                if (status)
                {
                    onImgProfile();
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_camera_permission));
                }
            }
            else if (requestCode == STORAGE_REQUEST)
            {
                // STORAGE_REQUEST is shared by the licence PDF flow and the gallery. The flag tells them
                // apart.
                if (BaseActivityHelper.isLicenceSlicked)
                {
                    BaseActivityHelper.isLicenceSlicked = false;
                    OpenLicencePDFfile();
                }
                else
                {
                    // Only the first result is checked here.
                    if (grantResults[0] == Permission.Granted)
                    {
                        onImgFromGallery();
                    }
                    else
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_all_permission));
                    }
                }
            }
            else if (requestCode == 3)
            {
                bool status = true;

                foreach (var permissionStatus in grantResults)
                {
                    if (permissionStatus == Permission.Denied)
                    {
                        status = false;
                    }
                }

                if (status)
                {
                    // Opens the scanner for this event with the check-in title, without overriding
                    // its back button or giving it web access.
                    var intent = new Intent(this, typeof(QRScannerActivity));
                    intent.PutExtra("EventId", _eventId);
                    intent.PutExtra("OverrideBackButton", false);
                    intent.PutExtra("WebAccess", false);
                    intent.PutExtra("Title", Resources.GetString(Resource.String.eventcheck_in));
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_camera_permission));
                }
            }
            else if (requestCode == STORAGE_REQUEST_GALLERY)
            {
                bool status = true;

                foreach (var permissionStatus in grantResults)
                {
                    if (permissionStatus == Permission.Denied)
                    {
                        status = false;
                    }
                }

                if (status)
                {
                    onImgFromGallery();
                }
                else
                {
                    // On API 33 and above, settings are opened only when a rationale would show.
                    // Otherwise the denial ends the flow.
                    if ((int)Build.VERSION.SdkInt >= 33)
                    {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadMediaImages))
                        {
                            SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.please_allow_all_permission));
                        }
                    }
                    else
                    {
                        // Below API 33 the missing storage permissions are asked for again under
                        // the same gallery code.
                        var listPermissionsNeeded = new List<string>();
                        if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                        {
                            listPermissionsNeeded.Add(Android.Manifest.Permission.ReadExternalStorage);
                        }

                        if ((int)Build.VERSION.SdkInt < 29)
                        {
                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                            {
                                listPermissionsNeeded.Add(Android.Manifest.Permission.WriteExternalStorage);
                            }
                        }

                        // ignore this warning as we are checking sdk version @checkSelfPermission
                        ActivityCompat.RequestPermissions(this, listPermissionsNeeded.ToArray(), STORAGE_REQUEST_GALLERY);
                    }
                }
            }
            else
            {
                // Codes this screen does not handle go to the base class.
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }       

        private void OpenLicencePDFfile()
        {
            // Both storage permissions must be held before the bundled PDF is copied out.
            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted ||
                CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                var listPermissionsNeeded = new List<string>();
                // The list is filled only when both permissions are missing.
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted &&
                    CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    listPermissionsNeeded.AddRange(new List<string>
                    {
                        Android.Manifest.Permission.WriteExternalStorage,
                        Android.Manifest.Permission.ReadExternalStorage
                    });
                }

                // ignore this warning as we are checking sdk version @checkSelfPermission
                ActivityCompat.RequestPermissions(this, listPermissionsNeeded.ToArray(), STORAGE_REQUEST);
            }
            else
            {
                // The PDF is read from the app's bundled assets under this name.
                var fileName = "licencedetails.pdf";
                // The asset is copied into app-specific external storage so it can be shared
                // through the FileProvider.
                var path = System.IO.Path.Combine( ApplicationContext.GetExternalFilesDir(null).AbsolutePath, fileName);
                // The reader is used only for its underlying stream, so the bytes are copied raw
                // without text decoding.
                using (var reader = new StreamReader(Assets.Open(fileName)))
                using (var memstream = new MemoryStream())
                {
                    reader.BaseStream.CopyTo(memstream);
                    var bytes = memstream.ToArray();
                    System.IO.File.WriteAllBytes(path, bytes); // puts bytes into a file
                }

                // The authority must match the package name plus ".fileprovider", the same one
                // used for camera output.
                var uri = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".fileprovider", new Java.IO.File(path));
                Intent intent = new Intent(Intent.ActionView);
                // Read permission lets the viewer open the FileProvider Uri.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.ClearTop);
                intent.SetDataAndType(uri, "application/pdf");

                try
                {
                    StartActivity(intent);
                }
                catch (ActivityNotFoundException e)
                {
                    // Without an app that can view PDFs, only a toast is shown.
                    Toast.MakeText(this, "NO Pdf Viewer", ToastLength.Short).Show();
                }
            }
        }

        private void onImgProfile_kitkat()
        {
            // Builds the same capture intent as onImgProfile, writing to a new timestamped file.
            Intent intentfrontCamera = new Intent(MediaStore.ActionImageCapture);
            picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE);
            intentfrontCamera.PutExtra(MediaStore.ExtraOutput, picUri);
            StartActivityForResult(intentfrontCamera, CAMERA_REQUEST);
        }

        public override void OnBackPressed()
        {
            // Same behaviour as the slider icon: finish with a slide-out animation, or open the
            // drawer.
            if (_needBackPress)
            {
                Finish();
                OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else
            {
                OpenDrawer();
            }
        }

        private Uri getOutputMediaFileUri(int type, string suffix = "")
        {
            // A FileProvider content Uri is handed to the camera and crop apps instead of a file
            // Uri.
            return FileProvider.GetUriForFile(this, Android.App.Application.Context.PackageName + ".fileprovider", getOutputMediaFile(type, suffix));
        }

        private Java.IO.File getOutputMediaFile(int type, string suffix = "")
        {
            // The app-specific Pictures folder is created on demand, and the file name is stamped
            // to the second.
            mediaStorageDir = GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            // GetExternalFilesDir returns the app-specific folder, so no storage permission is
            // needed to create it.
            if (!mediaStorageDir.Exists())
                mediaStorageDir.Mkdirs();
            var simpleDateFormat = new SimpleDateFormat("yyyyMMdd_HHmmss");
            var timeStamp = simpleDateFormat.Format(new Java.Util.Date());

            // Only type 1, an image, is supported. Any other type returns null.
            if (type == 1)
            {
                // For example, "IMG_20240101_120000_cropped.jpg" when the suffix is "_cropped".
                // Two captures within the same second share a name.
                mediaFile = new Java.IO.File(mediaStorageDir.Path + Java.IO.File.Separator + "IMG_" + timeStamp + suffix + ".jpg");
            }
            else
            {
                return null;
            }
            // The file is also kept in the static mediaFile, so the camera result and the crop
            // share it.
            return mediaFile;
        }

        /// <summary>
        /// This method gets invoked when the Camera/Gallery open and after
        ///selecting the image is triggered and passes the data containing
        ///Image Details with Image path
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="data">Data.</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The result code is not checked for the camera. Whether the capture file exists
            // decides if the crop runs.
            if (requestCode == CAMERA_REQUEST)
            {
                try
                {
                    // The camera writes into mediaFile, which getOutputMediaFile set just before
                    // the capture, so the crop only runs if that file now exists.
                    if (mediaFile.Exists())
                    {
                        //404 Not found bug fix in picking the image from camera
                        performCrop();
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, "mediaFile : " + ex.Message, ToastLength.Short).Show();
                }
            }
            else if (requestCode == 11)
            {
                try
                {
                    // data is null when the pick was cancelled, and then nothing happens.
                    if (data != null)
                    {
                        picUri = data.Data; //This is gallery photo Uri
                        //https://stackoverflow.com/questions/49102038/returning-null-for-mediastore-images-media-inserting-the-image-from-google-phot
                        if (picUri.ToString().StartsWith("content://com.google.android.apps.photos.content")) //Google photos app
                        {
                            try
                            {
                                // For that provider, the image is decoded and saved again through
                                // the image store, so the crop receives a Uri it can read.
                                var imageStream = ContentResolver.OpenInputStream(picUri);
                                if (imageStream != null)
                                {
                                    var bitmap = BitmapFactory.DecodeStream(imageStream);
                                    picUri = Uri.Parse(writeToTempImageAndGetPathUri(this, bitmap).ToString());
                                }
                            }
                            catch (Exception exception)
                            {
                                Toast.MakeText(this, "picUri " + exception.Message, ToastLength.Short).Show();
                            }
                        }
                        // The crop runs with either the picked Uri or the re-saved one.
                        performCrop();
                    }
                }
                catch (Exception exception)
                {
                    Toast.MakeText(this, "picUri " + exception.Message, ToastLength.Short).Show();
                }

            }
            else if (requestCode == PIC_CROP && resultCode == Result.Ok)
            {
                try
                {
                    // From API 29 the cropped image is stored through MediaStore with a relative
                    // path, and its bytes are kept in memory for upload. Older versions store a
                    // file path in _path instead.
                    if ((int)Build.VERSION.SdkInt >= 29)
                    {
                        //Get image cropped from api29 gallery or camera

                        var bitmap = ImageDecoder.DecodeBitmap(ImageDecoder.CreateSource(ContentResolver, croppedPicUri), new ImageDecodeListener());
                        if (bitmap != null)
                        {
							// Glide shows the cropped bitmap as a circle in the profile view.
							Bumptech.Glide.Glide.With(this).Load(bitmap)
								.CircleCrop()
								.Into(imgProfileIcon);

							//Save the bitmap as per API31provider rules
							var simpleDateFormat = new SimpleDateFormat("yyyyMMdd_HHmmss");
							var timeStamp = simpleDateFormat.Format(new Java.Util.Date());
							var contentValues = new ContentValues();
                            // The display name is "MyTitle" plus the timestamp, saved as a JPEG
                            // under the Pictures folder.
                            contentValues.Put(MediaStore.MediaColumns.DisplayName, "MyTitle" + timeStamp);
                            contentValues.Put(MediaStore.MediaColumns.MimeType, "image/jpeg");
                            contentValues.Put(MediaStore.MediaColumns.RelativePath, Android.OS.Environment.DirectoryPictures + "/RenleDex/");
							ContentResolver resolver = Android.App.Application.Context.ContentResolver;//context contentResolver
							// If the insert returns null, imageBytes keeps its earlier value.
							Uri imageUri = resolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
							if (imageUri != null)
							{
								var outputStream = resolver.OpenOutputStream(imageUri);
								// Quality 100 keeps the JPEG at full quality. The file is then
								// read back so the uploaded bytes match what was saved.
								bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, outputStream);
								outputStream.Close();

                                var inputStream = resolver.OpenInputStream(imageUri);
                                using (var reader = new StreamReader(inputStream))
								using (var memstream = new MemoryStream())
								{
									reader.BaseStream.CopyTo(memstream);
									imageBytes = memstream.ToArray();
								}
								inputStream.Close();
							}
						}
                    }
                    else
                    {
						//Get image cropped from earlier gallery or camera
						var bitmap = MediaStore.Images.Media.GetBitmap(ContentResolver, croppedPicUri);

						if (bitmap != null)
                        {
                            imgProfileIcon.SetImageBitmap(bitmap);
							//Save the bitmap for update.
							var simpleDateFormat = new SimpleDateFormat("yyyyMMdd_HHmmss");
							var timeStamp = simpleDateFormat.Format(new Java.Util.Date());
							// InsertImage returns the new image's Uri as a string, or null if
							// saving fails.
							var savedcroppedimage = MediaStore.Images.Media.InsertImage(ContentResolver, bitmap, "MyTitle" + timeStamp, null);
							if (savedcroppedimage != null)
							{
								var croppedimagetouri = Uri.Parse(savedcroppedimage);
								// _path is read back from the data column so the save can read the
								// file later.
								_path = GetPathToImage(croppedimagetouri);
							}
						}  
                    }
                } catch (Exception exception)
                {
                    Toast.MakeText(this, "Bundle extras : " + exception.Message, ToastLength.Short).Show();
                }
            }
            if (resultCode == (Result) 3)
            {
                string message = data.Extras.GetString("msg");
            }
            // After editing a group question, that one entry is reloaded from the database and
            // only its row is refreshed. Dialogues and the participant info are also refreshed, as
            // they depend on group answers.
            if (requestCode == EDIT_GROUP_SELECTION_QUESTION)
            {
                _groupSelectionQuestion = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestions(_eventId);      
                // Reads 0 when data is null or the extra is missing.
                int selectedGroupSelectionsId = data?.GetIntExtra("groupSelectionsId", 0) ?? 0;
                // FindIndex returns -1 when the returned Id is not in the list.
                int index = _groupSelectionQuestion.FindIndex(m => m.Id == selectedGroupSelectionsId);
                var groupSelect = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetGroupSelectionQuestion(_eventId, selectedGroupSelectionsId);

                if (index >= 0)
                {
                    // Only the edited question is replaced, and the rest of the list keeps the
                    // database order.
                    _groupSelectionQuestion[index] = groupSelect;
                }
                // The adapter gets the whole list first, then only the edited row is redrawn.
                groupSelectionProfileListAdapter.updateList(_groupSelectionQuestion);
                if (index >= 0)
                {
                    groupSelectionProfileListAdapter.NotifyItemChanged(index);
                }

                // Dialogues for the event are dropped and their sync time reset, as after a
                // segment save, so they reload with the new group answers.
                RenleDex.Standard.DB.DialogueSQLClient.GetInstance(Util.DBManagerParams).DeleteUnAnsweredDialgouesForEvent(_eventId);
                RenleDex.Standard.DB.DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateDialogueDatetime(_eventId, new DateTime(2000, 1, 1));

                // The participant info refresh runs in the background and is not awaited.
                Task.Run(async () =>
                {
                    await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetMyParticipantInfo(_authToken, _eventId);
                });
            }
        }

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // Back either finishes with a slide animation or defers to the base behaviour. The key
            // event is always consumed.
            if (_needBackPress == true && keyCode == Keycode.Back)
            {
                Finish();
                OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
            }
            else if (keyCode == Keycode.Back)
            {
                // base.OnBackPressed is called directly, so this class's OnBackPressed override
                // and its drawer step are skipped.
                base.OnBackPressed();
            }

            return true;
        }

		public static Android.Net.Uri writeToTempImageAndGetPathUri(Context inContext, Bitmap inImage)
		{
			MemoryStream bytes = new MemoryStream();
			inImage.Compress(Bitmap.CompressFormat.Jpeg, 100, bytes);

            var simpleDateFormat = new SimpleDateFormat("yyyyMMdd_HHmmss");
            var timeStamp = simpleDateFormat.Format(new Java.Util.Date());
			// Saves the bitmap into the shared image store with a timestamped title and returns
			// its content Uri.
			string path = Android.Provider.MediaStore.Images.Media.InsertImage(inContext.ContentResolver, inImage, "MyTitle" + timeStamp, null);

			return Android.Net.Uri.Parse(path);
		}

        private void performCrop()
        {
            try
            {
                // Uses the implicit crop intent for a square 650x650 output. Output is written to
                // croppedPicUri instead of returned as data.
                var cropIntent = new Intent("com.android.camera.action.CROP");
                // picUri is the camera output or the gallery pick, depending on which result
                // called this.
                cropIntent.SetDataAndType(picUri, "image/*");
                cropIntent.PutExtra("crop", "true");
                cropIntent.PutExtra("outputX", 650);
                cropIntent.PutExtra("outputY", 650);
                cropIntent.PutExtra("aspectX", 1);
                cropIntent.PutExtra("aspectY", 1);
                cropIntent.PutExtra("return-data", false);
                cropIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

				// A new file with the "_cropped" suffix. This also overwrites the static
				// mediaFile.
				croppedPicUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE, "_cropped");
                cropIntent.PutExtra(MediaStore.ExtraOutput, croppedPicUri);

				// Every app that can handle the crop is given read and write access to the output
				// Uri, since the chosen handler is not known in advance.
				var resolveInfoActivities = PackageManager.QueryIntentActivities(cropIntent, PackageInfoFlags.MatchDefaultOnly).ToList();
				foreach (var resolveInfo in resolveInfoActivities)
				{
					var packageName = resolveInfo.ActivityInfo.PackageName;
					GrantUriPermission(packageName, croppedPicUri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
				}
				
                // The result arrives in OnActivityResult under PIC_CROP.
                StartActivityForResult(cropIntent, PIC_CROP);

			}
			catch (ActivityNotFoundException anfe)
            {
                // Only a missing crop handler is caught here. Other exceptions go to the calling
                // result handler's catch.
                Toast.MakeText(this, "Whoops - your device doesn't support the crop action!" + anfe.Message, ToastLength.Short).Show();
            }
        }

        private async void getLinkedinAccessToken() 
        {
            // The token request waits for APIClient without blocking the UI thread.
            string linkedinToken = await APIClient.getInstance().GetLinkedinAccessToken();
            // "failed" is a sentinel the client returns when no token could be obtained.
            if (linkedinToken.IsValidString() && linkedinToken != "failed") 
            {
                GetLinkedinProfile(linkedinToken);
            }
        }

        private async void GetLinkedinProfile(string AccessToken) 
        {
            if (AccessToken.IsValidString()) {
                // The profile is requested only with a valid token, and a null response changes
                // nothing.
                JObject LinkedinProfileResp = await APIClient.getInstance().GetLinkedinProfile(AccessToken);
                if (LinkedinProfileResp != null) 
                {
                    Console.WriteLine("response " + LinkedinProfileResp);
                    RunOnUiThread(() =>
                    {
                        // The first name's preferred locale decides which localized entry is read
                        // for both names.
                        string country = (string)LinkedinProfileResp["firstName"]["preferredLocale"]["country"];
                        string language = (string)LinkedinProfileResp["firstName"]["preferredLocale"]["language"];
                        // The localized name map is keyed by language and country, for example
                        // "en_US".
                        string locale = language + "_" + country;
                        // The profile id is kept so that the save sends it with the participant.
                        _linkedinId = (string)LinkedinProfileResp["id"];
                        string FirstName = (string)LinkedinProfileResp["firstName"]["localized"][locale];
                        string LastName = (string)LinkedinProfileResp["lastName"]["localized"][locale];
                        string profilePictureString = string.Empty;
                        if (LinkedinProfileResp["profilePicture"] != null)
                        {
                            // Takes identifier 0 of display image element 3. This throws if fewer
                            // elements are returned.
                            profilePictureString = (string)LinkedinProfileResp["profilePicture"]["displayImage~"]["elements"][3]["identifiers"][0]["identifier"];
                        }
                        else 
                        {
                            imgProfileIcon.SetImageResource(Resource.Drawable.participants_placeholder);
                        }
                        txtFirstName.Text = FirstName;
                        txtLastName.Text = LastName;
                        // The main fields are enabled so the user can edit the values just filled
                        // in.
                        txtFirstName.Enabled = true;
                        txtLastName.Enabled = true;
                        txtCompany.Enabled = true;
                        txtTitle.Enabled = true;
                        txtLinkedInPublicProfileUrl.Enabled = true;
                        txtYourPresentation.Enabled = true;

                        if (profilePictureString.IsValidString()) {
                            // This flag makes the save step download the photo from
                            // _imageFilePath.
                            _gotFromLinkedin = true;
                            _imageFilePath = profilePictureString;
                            Bumptech.Glide.Glide.With(this).Load(profilePictureString)
                                    .CircleCrop()
                                    .Placeholder(Resource.Drawable.participants_placeholder)
                                    .Into(imgProfileIcon);
                        }
                        else {
                            imgProfileIcon.SetImageResource(Resource.Drawable.participants_placeholder);
                        }
                        // Forces the photo view to redraw after its source has changed.
                        imgProfileIcon.Invalidate();
                    });
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A redirection code left by the auth screen shows that sign-in on the professional
            // network has finished, so its profile is fetched. OnCreate clears the code.
            if (Utils.RedirectionCode.IsValidString())
            {
                // Starts the token and profile fetch, which then fills the name fields and photo
                // on the UI thread.
                getLinkedinAccessToken();
            }
        }

        #region Click Spans
        /// <summary>
        /// A clickable text span that hands taps to a delegate, so each span can use its own
        /// lambda.
        /// </summary>
        class MyClickableSpan : ClickableSpan
        {
            /// <summary>
            /// Set by the caller, and ignored when it is null.
            /// </summary>
            public Action<View> Click;

            public override void OnClick(View widget)
            {
                // A span tapped before Click is assigned does nothing.
                if (Click != null)
                    Click(widget);
            }
        }
        #endregion

        class DroidTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			public bool OnTouch(View v, MotionEvent e)
			{
				// Stops the scroll parent from taking touches while the text field is touched, so
				// the multi-line field can scroll. Control is released again on the up event.
				v.Parent?.RequestDisallowInterceptTouchEvent(true);
				// Up is checked on both the raw and the masked action. ActionMasked removes the
				// pointer index bits.
				if ((e.Action & MotionEventActions.Up) != 0
					 && (e.ActionMasked & MotionEventActions.Up) != 0)
				{
					v.Parent?.RequestDisallowInterceptTouchEvent(false);
				}
				// Returning false lets the text field handle the touch as usual, including cursor
				// placement and scrolling.
				return false;
			}
		}
	}
}
