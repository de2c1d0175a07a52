/*
 * Shows one event participant's profile in a fragment. The participant id arrives as a string,
 * from the constructor or from saved state. The participant record and interests are read from the
 * local participant database, and each contact or social row is shown only when its field holds a
 * value. OnCreateView drives the order: restore the id, inflate, reload the app and event context
 * from secure storage if the ids are missing, then InitViews (look up views, fonts, branding
 * colours, bind data) and finally ButtonClicks. Click handlers open links in a web view, start
 * dial, SMS or email intents, edit a note and favorite flag, or open a direct-message chat.
 * Favorite and note edits are written locally and, when online, posted to the state server on a
 * background task.
 */
using Android.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text.Method;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Ixvovik.Android.Modules.Chat.Views;
using Ixvovik.Chat;
using static Android.Graphics.Color;
using Color = Android.Graphics.Color;
using Android.Util;
using Android.Content;
using RenleDex.Standard.HelperClasses;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.HelperClasses;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;

namespace EventApp
{
    /// <summary>
    /// The view fields are assigned in InitViews and read by the bind and click methods, so those
    /// methods depend on InitViews having run on the current view.
    /// </summary>
    public class ParticipantFragment : AndroidX.Fragment.App.Fragment
    {
        #region Parameters       
        /// <summary>
        /// Value labels that show the participant's data. The lbl fields on the next line are
        /// mostly their caption labels, which get upper-cased captions in InitViews.
        /// </summary>
        private TextView lblValueTitle, lblValuePhone, lblvalueEmail, lblValueSite, lblValueFacebook, lblValueLinkdin, lblValueTwitter, lblValueInstagram;
        private TextView lblProfileName, lblCompany, lblDecsription, lblphone, lblEmail, lblsite, lblFacebook, lblLinkdin, lblTwitter, lblInstagram, txtInterest, txtAddToFavoritesIcon, txtMyNoteIcon, addParticipantToChat;
        private TextView mTxtChat, mTxtNotes, mTxtFav;
        private TextView initialsView;
        private ImageView imgProfilePic;
        /// <summary>
        /// Row containers for each contact or social field. SetViewsVisibility hides them, and
        /// BindViewsAsync shows only those whose field is non-empty.
        /// </summary>
        private LinearLayout linearPhone, linearEmail, linearsite, linearFacebook, linearLinkdin, linearTwitter, linearInstagram;
        private LinearLayout FavoritesContainer, MyNoteContainer, ChatContainer;
        /// <summary>
        /// Separator views shown and hidden together with their matching row.
        /// </summary>
        private View ViewPhone, ViewEmail, ViewSite, ViewFacebook, ViewLinkdin, ViewTwitter;
        public RenleDex.Standard.Model.AllEvents _currentEventInfo;
        /// <summary>
        /// Bundle key under which mContent is saved and restored across fragment recreation.
        /// </summary>
        private const string KEY_CONTENT = "ParticipantFragment:Content";
        private NestedListView InterestList;
        /// <summary>
        /// The displayed participant, loaded in BindViewsAsync. It stays null when the id is 0 or
        /// the lookup finds nothing, and every click handler dereferences it.
        /// </summary>
        private Participant _listItems;
        private ParticipantInterestStringAdapter adapter;
        private LinearLayout mLinFavBar;
        /// <summary>
        /// Participant id as text. It holds the placeholder until the constructor or saved state
        /// replaces it; a value that does not parse leaves mContentParticipantId at 0, which skips
        /// binding.
        /// </summary>
        private string mContent = "???";
        /// <summary>
        /// Backing list for the interest adapter. It is cleared before each refill, so a rebind
        /// does not duplicate entries.
        /// </summary>
        List<ParticipantInterestBaseClass> LinkItems = new List<ParticipantInterestBaseClass>();
        /// <summary>
        /// A value of zero or less for _appId or _eventId means the value is not known yet;
        /// OnCreateView and SetMenuVisibility reload it from storage in that case.
        /// </summary>
        private int _appId, _eventId, mContentParticipantId;
        private string _authToken = string.Empty;
        public Participant _myParticipantInfo;
        private ApplicationInformation _applicationInfo;
        #endregion
        /// <summary>
        /// Group string of the signed-in participant, looked up just before launching the chat or
        /// profile screen and passed along as an intent extra.
        /// </summary>
        protected string _participantGroups;
        /// <summary>
        /// Used when Android recreates the fragment. All ids stay at their defaults, which makes
        /// OnCreateView reload them from storage.
        /// </summary>
        public ParticipantFragment()
        {
        }

        /// <summary>
        /// content is the participant id as text. If int.TryParse fails, mContentParticipantId is
        /// set to 0 and the profile is not bound.
        /// </summary>
        public ParticipantFragment(string content, int appId, int eventId, RenleDex.Standard.Model.AllEvents eventInfo, ApplicationInformation _applicationInfo, string _authToken)
        {
            mContent = content.ToString();
            int.TryParse(mContent, out mContentParticipantId);
            _appId = appId;
            _eventId = eventId;
            _currentEventInfo = eventInfo;
            this._authToken = _authToken;
            this._applicationInfo = _applicationInfo;
        }


        // It's being used...
        public override void OnSaveInstanceState(Bundle outState)
        {
            // Only the id string is saved. The app id, event id, token and objects are not stored
            // in the bundle and are recovered from storage in OnCreateView instead.
            base.OnSaveInstanceState(outState);
            outState.PutString(KEY_CONTENT, mContent);
        }
        // It's being used...
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container,
                                                        Bundle savedInstanceState)
        {
            Android.Views.View view = null;
            try
            {
                // A saved id takes precedence over the constructor value, so a recreated fragment
                // shows the same participant.
                if (savedInstanceState != null && savedInstanceState.ContainsKey(KEY_CONTENT))
                {
                    mContent = savedInstanceState.GetString(KEY_CONTENT);
                    int.TryParse(mContent, out mContentParticipantId);
                }
                // attachToRoot is false because the fragment manager attaches the returned view
                // itself.
                view = inflater.Inflate(Resource.Layout.fragment_participant, container, false);

                // An appId or event id of zero or less means the parameterless constructor was used, which
                // happens when Android recreates the fragment; the ids, token, app info and event
                // are then reloaded from secure storage and the local database instead of
                // constructor arguments.
                if (_appId <= 0 || _eventId <= 0)
                {
                    // These calls block on .Result, on the UI thread. The order matters: the event
                    // id, the token key and the app record are all looked up by the app id read
                    // first.
                    _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                    _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                    _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
                    _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;
                    _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RenleDex.Standard.Model.AllEvents>(_eventId).Result;
                }

                // InitViews must come before ButtonClicks because it assigns the view fields that
                // ButtonClicks subscribes to.
                InitViews(view);

                ButtonClicks();
            }
            catch (Exception ex)
            {
                // Any failure is only logged. The method still returns view, which is null if
                // inflation itself threw.
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
            return view;
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        #region Methods

        /// <summary>
        /// Finds every view, applies icon glyphs, fonts and upper-cased captions, then applies
        /// branding colours and binds the participant. SetColors runs before binding, so the
        /// favorite and note icons start white and are raised to the accent colour only when the
        /// data calls for it.
        /// </summary>
        private void InitViews(Android.Views.View v)
        {

            imgProfilePic = v.FindViewById<ImageView>(Resource.Id.imgProfile);
            InterestList = v.FindViewById<NestedListView>(Resource.Id.lstInterest);
            FavoritesContainer = v.FindViewById<LinearLayout>(Resource.Id.favoritesContainer);
            MyNoteContainer = v.FindViewById<LinearLayout>(Resource.Id.myNoteContainer);
            ChatContainer = v.FindViewById<LinearLayout>(Resource.Id.chatContainer);

            linearPhone = v.FindViewById<LinearLayout>(Resource.Id.linearphone);
            linearEmail = v.FindViewById<LinearLayout>(Resource.Id.linearEmail);
            linearsite = v.FindViewById<LinearLayout>(Resource.Id.linearsite);
            linearFacebook = v.FindViewById<LinearLayout>(Resource.Id.linearFacebook);
            linearLinkdin = v.FindViewById<LinearLayout>(Resource.Id.linearLinkdin);
            linearTwitter = v.FindViewById<LinearLayout>(Resource.Id.linearTwitter);
            linearInstagram = v.FindViewById<LinearLayout>(Resource.Id.linearInstagram);

            lblProfileName = v.FindViewById<TextView>(Resource.Id.lblProfileName);
            lblCompany = v.FindViewById<TextView>(Resource.Id.lblCompany);
            lblDecsription = v.FindViewById<TextView>(Resource.Id.lbldecsription);
            lblphone = v.FindViewById<TextView>(Resource.Id.lblphone);
            lblEmail = v.FindViewById<TextView>(Resource.Id.lblEmail);
            lblsite = v.FindViewById<TextView>(Resource.Id.lblsite);
            lblFacebook = v.FindViewById<TextView>(Resource.Id.lblFacebook);
            lblLinkdin = v.FindViewById<TextView>(Resource.Id.lblLinkdin);
            lblTwitter = v.FindViewById<TextView>(Resource.Id.lblTwitter);
            lblInstagram = v.FindViewById<TextView>(Resource.Id.lblInstagram);
            txtInterest = v.FindViewById<TextView>(Resource.Id.txtInterest);
            addParticipantToChat = v.FindViewById<TextView>(Resource.Id.addParticipantToChat);
            mTxtFav = v.FindViewById<TextView>(Resource.Id.txtFav);
            mTxtNotes = v.FindViewById<TextView>(Resource.Id.txtNotes);
            mTxtChat = v.FindViewById<TextView>(Resource.Id.txtChat);

            mLinFavBar = v.FindViewById<LinearLayout>(Resource.Id.linearFavoritesBottomBar);
            initialsView = v.FindViewById<TextView>(Resource.Id.initialsView);
            txtAddToFavoritesIcon = v.FindViewById<TextView>(Resource.Id.txtaddFavoritesIcon);
            txtMyNoteIcon = v.FindViewById<TextView>(Resource.Id.txtMyNoteIcon);

            lblValueTitle = v.FindViewById<TextView>(Resource.Id.lblValueTitle);
            lblValuePhone = v.FindViewById<TextView>(Resource.Id.lblValuePhone);
            lblvalueEmail = v.FindViewById<TextView>(Resource.Id.lblvalueEmail);
            lblValueSite = v.FindViewById<TextView>(Resource.Id.lblvaluesite);
            lblValueFacebook = v.FindViewById<TextView>(Resource.Id.lblvalueFacebook);
            lblValueLinkdin = v.FindViewById<TextView>(Resource.Id.lblvalueLinkdin);
            lblValueTwitter = v.FindViewById<TextView>(Resource.Id.lblvalueTwitter);
            lblValueInstagram = v.FindViewById<TextView>(Resource.Id.lblvalueInstagram);

            ViewPhone = v.FindViewById<View>(Resource.Id.View2);
            ViewEmail = v.FindViewById<View>(Resource.Id.View3);
            ViewSite = v.FindViewById<View>(Resource.Id.View4);
            ViewFacebook = v.FindViewById<View>(Resource.Id.View5);
            ViewLinkdin = v.FindViewById<View>(Resource.Id.View6);
            ViewTwitter = v.FindViewById<View>(Resource.Id.View7);

            // Set Icons
            txtAddToFavoritesIcon.Text = "\uf005";
            // Glyph code points that render as icons only with the icon font applied below.
            // addParticipantToChat receives its icon typeface further down, with the other labels.
            txtMyNoteIcon.Text = "\uf044";
            addParticipantToChat.Text = "\uf086";

            // These icon views take their fonts from the application context; the labels below use
            // the hosting Activity.
            txtAddToFavoritesIcon.SetTypeface(FontFactory.GetFontAwesome(Android.App.Application.Context), TypefaceStyle.Normal);
            txtMyNoteIcon.SetTypeface(FontFactory.GetFontAwesome(Android.App.Application.Context), TypefaceStyle.Normal);
            initialsView.SetTypeface(FontFactory.GetFontRegular(Android.App.Application.Context), TypefaceStyle.Normal);

            // Setting Fonts
            lblProfileName.SetTypeface(FontFactory.GetFontMedium(Activity), TypefaceStyle.Normal);
            lblCompany.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblDecsription.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);

            lblphone.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            lblEmail.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            lblsite.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            lblFacebook.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            lblLinkdin.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            lblTwitter.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            lblInstagram.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);

            mTxtFav.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            mTxtNotes.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            mTxtChat.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            initialsView.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);

            lblValueTitle.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblvalueEmail.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblValuePhone.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblValueSite.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblValueFacebook.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblValueLinkdin.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblValueTwitter.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
            lblValueInstagram.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);

            txtInterest.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            addParticipantToChat.SetTypeface(FontFactory.GetFontAwesome(Activity), TypefaceStyle.Normal);

            // Row captions come from string resources and are upper-cased for display, for example
            // "Phone" becomes "PHONE".
            lblphone.Text = Resources.GetString(Resource.String.Phone).ToUpper();
            lblEmail.Text = Resources.GetString(Resource.String.Email_DRecord).ToUpper();
            lblsite.Text = Resources.GetString(Resource.String.site).ToUpper();
            lblFacebook.Text = Resources.GetString(Resource.String.Facebook).ToUpper();
            lblLinkdin.Text = Resources.GetString(Resource.String.Linkdln).ToUpper();
            lblTwitter.Text = Resources.GetString(Resource.String.Twitter).ToUpper();
            lblInstagram.Text = Resources.GetString(Resource.String.Instagram).ToUpper();

            //set Color From Api
            SetColors();

            // Despite its name, this runs synchronously and blocks on database reads before
            // InitViews returns.
            BindViewsAsync();
        }

        /// <summary>
        /// Resets all optional views to hidden, then loads the participant and interests by id and
        /// reveals only the parts with data. It returns without binding when the id is 0 or no
        /// record is found, leaving only the initials placeholder visible. Exceptions are logged,
        /// and any views set before the failure keep their state.
        /// </summary>
        private void BindViewsAsync()
        {
            // This must come first: rows are shown below only when the data has values, so without
            // the reset, rows from the layout defaults could remain visible.
            SetViewsVisibility();
            try
            {
                if (mContentParticipantId != 0)
                {
                    // The participant record and its interests for this event are read from the
                    // local database. The interest read blocks on .Result.
                    _listItems = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInfo(mContentParticipantId);
                    var lstPIntereset = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInterests(mContentParticipantId, _eventId).Result;

                    if (_listItems != null)
                    {
                        // Must run after _listItems is assigned, because the chat check compares
                        // this participant's id with the signed-in user's id.
                        HandelingChatIconVisibility();
                        lblCompany.Visibility = _listItems.Company.IsValidString() ? ViewStates.Visible : ViewStates.Gone;
                        // Initials are built from the first and last name and shown in the circle
                        // until a photo replaces it.
                        initialsView.Text = Core.Utils.getUserFirstandLastChar(_listItems.FirstName, _listItems.LastName);
                        lblProfileName.Text = _listItems.FirstName + " " + _listItems.LastName;
                        imgProfilePic.ContentDescription = _listItems.FirstName + " " + _listItems.LastName;
                        lblCompany.Text = _listItems.Company;
                        // Icons are only raised to the accent colour here. The white default comes
                        // from SetColors, which has already run.
                        if (_listItems.IsFavorite)
                        {
                            txtAddToFavoritesIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.AccentColor));
                        }
                        if (_listItems.Note.IsValidString())
                        {
                            txtMyNoteIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.AccentColor));
                        }
                        // Invisible, not Gone, keeps the initials view's space in the layout.
                        // Glide shows a grey circle placeholder while loading, then crops the
                        // photo to a circle.
                        if (_listItems.PhotoUrl.IsValidString())
                        {
                            initialsView.Visibility = ViewStates.Invisible;
                            Glide.With(this)
                            .Load(_listItems.PhotoUrl)
                            .Placeholder(Resource.Drawable.circled_grey)
                            .Apply(RequestOptions.CircleCropTransform())
                            .Into(imgProfilePic);
                        }
                        // Notes holds the profile description, separate from Note, which is the
                        // user's own note edited in MyNoteContainer_Click. Line breaks become <br>
                        // because the text is rendered as HTML, for example "Hi\r\nCall me"
                        // becomes "Hi<br>Call me". Phones and emails are marked up so
                        // LinkMovementMethod makes them tappable.
                        if (_listItems.Notes.IsValidString())
                        {
                            var text = _listItems.Notes.Replace("\r\n", "<br>");
                            Util.SetTextViewHTML(lblDecsription, Context, EventApp.Core.Utils.MarkPhoneAndEmails(text));
                            lblDecsription.Visibility = ViewStates.Visible;
                            lblDecsription.MovementMethod = LinkMovementMethod.Instance;
                        }
                        if (_listItems.Title.IsValidString())
                        {
                            lblValueTitle.Visibility = ViewStates.Visible;
                            lblValueTitle.Text = _listItems.Title;
                        }
                        // Each contact field follows the same pattern: set the value text, then
                        // show its row and its separator.
                        if (_listItems.Phone.IsValidString())
                        {
                            lblValuePhone.Text = _listItems.Phone;
                            linearPhone.Visibility = ViewStates.Visible;
                            ViewPhone.Visibility = ViewStates.Visible;
                        }
                        if (_listItems.Email.IsValidString())
                        {
                            lblvalueEmail.Text = _listItems.Email;
                            linearEmail.Visibility = ViewStates.Visible;
                            ViewEmail.Visibility = ViewStates.Visible;
                        }
                        if (_listItems.Website.IsValidString())
                        {
                            lblValueSite.Text = _listItems.Website;
                            linearsite.Visibility = ViewStates.Visible;
                            ViewSite.Visibility = ViewStates.Visible;
                        }
                        if (_listItems.FacebookProfileId.IsValidString())
                        {
                            lblValueFacebook.Text =  _listItems.FacebookProfileId;
                            linearFacebook.Visibility = ViewStates.Visible;
                            ViewFacebook.Visibility = ViewStates.Visible;
                        }
                        if (_listItems.LinkedInPublicProfileUrl.IsValidString())
                        {
                            lblValueLinkdin.Text =  _listItems.LinkedInPublicProfileUrl;
                            linearLinkdin.Visibility = ViewStates.Visible;
                            ViewLinkdin.Visibility = ViewStates.Visible;
                        }
                        if (_listItems.TwitterHandle.IsValidString())
                        {
                            lblValueTwitter.Text = _listItems.TwitterHandle;
                            linearTwitter.Visibility = ViewStates.Visible;
                            ViewTwitter.Visibility = ViewStates.Visible;
                        }
                        // The Instagram row has no separator view, so only the row is shown.
                        if (_listItems.Instagram.IsValidString())
                        {
                            lblValueInstagram.Text =  _listItems.Instagram;
                            linearInstagram.Visibility = ViewStates.Visible;
                        }
                        // Each interest row is copied into the adapter's item type. When there are
                        // no interests, the list and its header stay hidden.
                        if (lstPIntereset.Count > 0)
                        {
                            InterestList.Visibility = ViewStates.Visible;
                            LinkItems.Clear();
                            foreach (var item in lstPIntereset)
                            {
                                LinkItems.Add(new ParticipantInterestBaseClass()
                                {
                                    Id = item.Id,
                                    title = item.Title,
                                    EventId = item.EventId,
                                    participantId = item.ParticipantId
                                });
                            }
                            adapter = new ParticipantInterestStringAdapter(Activity, LinkItems);
                            InterestList.Adapter = adapter;
                            // The header is shown only when the adapter reports items.
                            if (!adapter.IsEmpty)
                            {
                                InterestList.Visibility = ViewStates.Visible;
                                txtInterest.Visibility = ViewStates.Visible;
                            }
                        }                     
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies the event's branding to the initials circle and the icon buttons.
        /// Color.ParseColor throws on a malformed colour string; that is caught and logged here,
        /// leaving whatever colours were already applied. Nothing happens when _currentEventInfo is
        /// null.
        /// </summary>
        private void SetColors()
        {
            try
            {
                if (_currentEventInfo != null)
                {
                    initialsView.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    txtAddToFavoritesIcon.SetTextColor(Color.White);
                    txtMyNoteIcon.SetTextColor(Color.White);
                    lblProfileName.SetTextColor(Color.Black);
                    lblCompany.SetTextColor(Color.Black);

                    // circleFrame backs the initials view. bgShapeFrame is the rounded backing for
                    // the favorite, note and chat icons.
                    GradientDrawable circleFrame = new GradientDrawable();
                    GradientDrawable bgShapeFrame = new GradientDrawable();

                    circleFrame.SetShape(ShapeType.Oval);
                    // GradientDrawable applies a corner radius only to rectangles. The radius
                    // matters for bgShapeFrame, giving it rounded ends; the oval shape ignores it.
                    circleFrame.SetCornerRadius(100f);
                    bgShapeFrame.SetShape(ShapeType.Rectangle);
                    bgShapeFrame.SetCornerRadius(100f);
                    circleFrame.SetColor((int)Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    circleFrame.SetStroke(1, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    bgShapeFrame.SetColor((int)Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    bgShapeFrame.SetStroke(1, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));

                    // On a light branding background the two colours are swapped. The font colour
                    // fills the shapes and the initials take the background colour, which keeps
                    // them readable. For example, a white background with dark font colour gives a
                    // dark circle with white initials.
                    if (!Util.IsColorDark(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.
                        PrimaryBackgroundColor)))
                    {
                        circleFrame.SetColor((int)Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                        circleFrame.SetStroke(1, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));

                        initialsView.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));

                        bgShapeFrame.SetColor((int)Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                        bgShapeFrame.SetStroke(1, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));


                    }

                    // The same bgShapeFrame instance backs three views, so any later change to its
                    // colour shows on all three.
                    initialsView.SetBackgroundDrawable(circleFrame);
                    txtAddToFavoritesIcon.SetBackgroundDrawable(bgShapeFrame);
                    txtMyNoteIcon.SetBackgroundDrawable(bgShapeFrame);
                    addParticipantToChat.SetBackgroundDrawable(bgShapeFrame);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Subscribes each handler once per created view. Calling this twice on the same views
        /// would add a second subscription, and each tap would then fire twice.
        /// </summary>
        private void ButtonClicks()
        {
            FavoritesContainer.Click += new EventHandler(FavoritesContainer_Click);
            MyNoteContainer.Click += new EventHandler(MyNoteContainer_Click);
            lblValuePhone.Click += new EventHandler(lblValuePhone_Click);
            ChatContainer.Click += new EventHandler(ChatContainer_Click);
            lblValueSite.Click += new EventHandler(lblValueSite_Click);
            lblValueFacebook.Click += new EventHandler(lblValueFacebook_Click);
            lblValueLinkdin.Click += new EventHandler(lblValueLinkdin_Click);
            lblValueTwitter.Click += new EventHandler(lblValueTwitter_Click);
            lblValueInstagram.Click += new EventHandler(lblValueInstagram_Click);
            linearEmail.Click += new EventHandler(linearEmail_Click);
        }

        /// <summary>
        /// A value containing "http" (case-sensitive) is used as a full address. Anything else is
        /// treated as a user name and appended to the service's base address, so "jane" becomes the
        /// profile path for jane.
        /// </summary>
        void lblValueInstagram_Click(object sender, EventArgs e)
        {
            string textUrl = _listItems.Instagram.Contains("http") ? _listItems.Instagram : $"https://instagram.com/{_listItems.Instagram}";
            CommonButtonClick(textUrl, "Instagram");
        }

        /// <summary>
        /// Same rule as Instagram: a value without "http" is taken as a handle and appended to the
        /// base address.
        /// </summary>
        void lblValueTwitter_Click(object sender, EventArgs e)
        {
            string textUrl = _listItems.TwitterHandle.Contains("http") ? _listItems.TwitterHandle : $"http://www.twitter.com/{_listItems.TwitterHandle}";
            CommonButtonClick(textUrl, "Twitter");
        }

        /// <summary>
        /// A value without "http" only gets an https scheme prefixed, so it is expected to already
        /// contain the host and path.
        /// </summary>
        void lblValueLinkdin_Click(object sender, EventArgs e)
        {
            string textUrl = _listItems.LinkedInPublicProfileUrl.Contains("http") ? _listItems.LinkedInPublicProfileUrl : $"https://{_listItems.LinkedInPublicProfileUrl}";
            CommonButtonClick(textUrl, "Linkdin");
        }

        void lblValueFacebook_Click(object sender, EventArgs e)
        {
            string textUrl = _listItems.FacebookProfileId.Contains("http") ? _listItems.FacebookProfileId : $"https://www.facebook.com/{_listItems.FacebookProfileId}";
            CommonButtonClick(textUrl, "Facebook");
        }

        void lblValueSite_Click(object sender, EventArgs e)
        {
            var url = _listItems.Website;
            string textUrl;
            if (url.Contains("http", StringComparison.OrdinalIgnoreCase))
            {
                textUrl = url;
            }
            else
            {
                textUrl = $"https://{url}";
            }
            CommonButtonClick(textUrl, "Site");

        }

        /// <summary>
        /// Opens the in-app web view. The link goes in extra "textUrl" and the label in "textType",
        /// with the shared slide-up transition.
        /// </summary>
        void CommonButtonClick(string typeUrl, string type)
        {
            Intent myIntent = new Intent(Activity, typeof(WebviewActivity));
            myIntent.PutExtra("textUrl", typeUrl);
            myIntent.PutExtra("textType", type);
            StartActivity(myIntent);
            Activity.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
        }

        /// <summary>
        /// Opening a chat requires the signed-in user's profile to have a first and last name, plus
        /// a network connection. The server check runs on a background task. If it succeeds, the
        /// chat screen opens as a direct-message sender; otherwise an error dialog is shown. With
        /// an incomplete profile, the user is asked to update it instead.
        /// </summary>
        void ChatContainer_Click(object sender, EventArgs e)
        {
            var myInfo = EventHelper.GetMyParticipantInfo();
            if (myInfo != null && myInfo.FirstName.IsValidString() && myInfo.LastName.IsValidString())
            {
                if (EventApp.HelperClasses.Networking.IsNetworkAvailable(Context))
                {
                    Task.Run(async () =>
                    {
                        // The channel checked on the server combines app id and participant id.
                        // For example, app 12 and participant 345 give "12-345".
                        string channelId = $"{_appId}-{_listItems.Id}";
                        var resp = await new SocialAPI(Util.DBManagerParams).CheckIfUserExistsInStreamChat(_authToken, channelId);
                        // The result is handled back on the UI thread because it shows dialogs and
                        // builds intents.
                        Activity.RunOnUiThread(() =>
                        {
                            if (resp)
                            {
                                // Groups are read by event and the signed-in user's id, blocking
                                // on .Result while on the UI thread.
                                _participantGroups = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, (int)myInfo.Id).Result;
                                Intent intent = new Intent(Activity, typeof(ChatWebActivity));
                                // The objects are serialised into the intent off the UI thread.
                                // Activity?. then skips the launch if the fragment has been
                                // detached in the meantime.
                                Task.Run(() =>
                                {
                                    Util.PutObject(intent, "applicationInfo", _applicationInfo);
                                    Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                                    Util.PutObject(intent, "_myParticipantInfo", myInfo);
                                    intent.PutExtra("_appId", _appId);
                                    intent.PutExtra("_eventId", _eventId);
                                    intent.PutExtra("_authToken", _authToken);
                                    intent.PutExtra("participantId", myInfo.Id);
                                    intent.PutExtra("participantGroups", _participantGroups);
                                    // COME_FROM marks this launch as the direct-message sender
                                    // flow. ChannelId carries only the target participant's id,
                                    // not the combined id checked above.
                                    intent.PutExtra("COME_FROM", (sbyte)ChatEnum.ChatType.DMSender);
                                    intent.PutExtra("ChannelId", _listItems.Id.ToString());

                                    Activity?.RunOnUiThread(() =>
                                    {
                                        StartActivity(intent);
                                        Activity.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
                                    });
                                });
                            }
                            else
                            {
                                // The callback does nothing, so the dialog only informs the user.
                                DialogHelper.ShowSuccessMsg(Activity, Resources.GetString(Resource.String.chat_error), Resources.GetString(Resource.String.chat_unable_message), (_) =>
                                {
                                    return;
                                });
                            }
                        });
                    });
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.dbtc_verify_network_settings), ToastLength.Short).Show();
                }
            }
            else
            {
                // HandleSetupProfileClick receives a bool telling whether the update option was
                // chosen; cancel passes through without action.
                DialogHelper.RetryOrCancel(Activity, Resources.GetString(Resource.String.dbtc_profile_update), Resources.GetString(Resource.String.button_cancel), Resources.GetString(Resource.String.dbtc_profile_incomplete), HandleSetupProfileClick);
            }
        }
        /// <summary>
        /// Opens the profile list screen for the signed-in user so an incomplete profile can be
        /// filled in. It only acts when isClick is true, and any failure, such as missing local
        /// info, is only logged.
        /// </summary>
        public void HandleSetupProfileClick(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    // The profile screen is opened for the signed-in user's own id, together with
                    // that id's groups.
                    int myId = (int)EventHelper.GetMyParticipantInfo().Id;
                    // A fuller participant record is fetched using the app id and token, and that
                    // record is what the profile screen receives.
                    _myParticipantInfo = EventHelper.GetMyParticipantInfo(_appId, _authToken, myId);
                    _participantGroups = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, myId).Result;
                    Intent intent = new Intent(Activity, typeof(ProfileListActivity));
                    Util.PutObject(intent, "applicationInfo", _applicationInfo);
                    Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                    Util.PutObject(intent, "_myParticipantInfo", _myParticipantInfo);
                    intent.PutExtra("_appId", _appId);
                    intent.PutExtra("_eventId", _eventId);
                    intent.PutExtra("_authToken", _authToken);
                    intent.PutExtra("participantId", myId);
                    intent.PutExtra("participantGroups", _participantGroups);
                    // needbackpress is passed as true to the profile screen.
                    intent.PutExtra("needbackpress", true);
                    StartActivity(intent);
                    Activity.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Offers call, text or cancel for the participant's phone number in a title-less dialog.
        /// Each button dismisses the dialog before acting.
        /// </summary>
        void lblValuePhone_Click(object sender, EventArgs e)
        {
            try
            {
                Dialog dialogAction = new Dialog(Activity);
                dialogAction.RequestWindowFeature((int)WindowFeatures.NoTitle);
                dialogAction.SetContentView(Resource.Layout.item_action_dialog);
                Button btn_Call = dialogAction.FindViewById<Button>(Resource.Id.dialog_btnCall);
                Button btn_Text = dialogAction.FindViewById<Button>(Resource.Id.dialog_btnSms);
                Button btn_Cancel = dialogAction.FindViewById<Button>(Resource.Id.dialog_btnCancel);

                btn_Call.Text = Resources.GetString(Resource.String.button_call);
                btn_Text.Text = Resources.GetString(Resource.String.button_text);
                btn_Cancel.Text = Resources.GetString(Resource.String.button_cancel);
                btn_Call.Click += delegate (object sender1, EventArgs e1)
                {
                    dialogAction.Dismiss(); //Make dialog disappear

                    // ActionDial only opens the dialer with the number filled in. The user places
                    // the call, so no call permission is involved.
                    Intent i = new Intent(Intent.ActionDial);
                    i.SetData(Android.Net.Uri.Parse("tel:" + _listItems.Phone));
                    StartActivity(i);
                    Activity.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
                };

                btn_Text.Click += delegate (object sender2, EventArgs e2)
                {
                    dialogAction.Dismiss(); //Make dialog disappear

                    // The sms: URI addresses the participant, and the body extra starts empty.
                    Intent smsIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("sms:" + _listItems.Phone));
                    smsIntent.PutExtra("sms_body", string.Empty);
                    StartActivity(smsIntent);
                    Activity.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
                };

                btn_Cancel.Click += delegate (object sender3, EventArgs e3)
                {
                    dialogAction.Dismiss(); //Make dialog disappear
                };
                // Not cancelable: back and outside taps do nothing, so only the three buttons
                // close the dialog.
                dialogAction.SetCancelable(false);

                dialogAction.Show();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Action phone : " + ex.Message);
            }
        }

        /// <summary>
        /// Starts an email to the participant through a mailto address. Failures such as no mail
        /// app are logged.
        /// </summary>
        void linearEmail_Click(object sender, EventArgs e)
        {
            try
            {
                Intent myIntent = new Intent(Intent.ActionSendto);
                myIntent.SetType("message/rfc822");
                myIntent.PutExtra(Intent.ExtraEmail, _listItems.Email);
                // On Android, setting data after setting a type clears the type, so the intent is
                // resolved by the mailto address alone.
                myIntent.SetData(Android.Net.Uri.Parse("mailto:" + _listItems.Email));

                // NewTask is added because the activity is started through Context rather than
                // through the fragment.
                myIntent.AddFlags(ActivityFlags.NewTask);
                myIntent.AddFlags(ActivityFlags.FromBackground);
                Context.StartActivity(myIntent);
                Activity.OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.slide_down);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows a dialog with a favorite checkbox and an editable note, prefilled with the current
        /// note. Confirming writes both to the local database and syncs them when online. Cancel
        /// leaves _listItems unchanged.
        /// </summary>
        void MyNoteContainer_Click(object sender, EventArgs e)
        {
            try
            {
                FragmentActivity view = this.Activity;
                AlertDialog.Builder noteAlert = new AlertDialog.Builder(view);
                noteAlert.SetTitle(this.Resources.GetString(Resource.String.add_note));
                LinearLayout ll = new LinearLayout(view);
                ll.Orientation = Orientation.Vertical;

                LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                                                                LinearLayout.LayoutParams.MatchParent);
                lp.TopMargin = 40;
                CheckBox isFavorite = new CheckBox(view);
                // The checkbox starts ticked, so saving marks the participant as favorite unless
                // the user unticks it. Unticking does not clear an existing favorite.
                isFavorite.Checked = true;
                isFavorite.LayoutParameters = lp;
                isFavorite.Text = this.Resources.GetString(Resource.String.favorite);

                ll.AddView(isFavorite);
                EditText note = new EditText(view);
                note.LayoutParameters = lp;
                note.Text = _listItems.Note;

                note.InputType = InputTypes.TextFlagMultiLine;
                note.InputType = InputTypes.TextFlagCapSentences;
                note.SetSingleLine(false);
                ll.AddView(note);

                noteAlert.SetView(ll);
                noteAlert.SetPositiveButton(this.Resources.GetString(Resource.String.chat_error), delegate (object sndr, DialogClickEventArgs evnt)
                {
                    // The note colour follows the saved text: accent colour when non-empty, white
                    // when cleared.
                    _listItems.Note = note.Text;
                    txtMyNoteIcon.SetTextColor(_listItems.Note.IsValidString() ? Util.GetColorEx(Activity, Resource.Color.AccentColor) : Android.Graphics.Color.White);
                    if (isFavorite.Checked)
                    {
                        _listItems.IsFavorite = true;
                        txtAddToFavoritesIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.AccentColor));
                    }
                    // The local write happens every time. The server post below runs only with a
                    // network connection, on a background task whose result is not awaited.
                    ParticipantSQLClient.GetInstance(Util.DBManagerParams).UpdateParticipantInfo(_listItems);
                    if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this.Context))
                    {
                        Task.Run(() =>
                        {
                            // A new state manager is built for each post, reading from the local
                            // user-state database and the configured state URL.
                            IUserStateManagement userStateApi = new StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new UserStateLocalDB(), EventApp.Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_KEY"));
                            userStateApi.PostStateEntityToServer(_authToken, Convert.ToInt32(_eventId));
                        });
                    }
                });

                // Cancel does nothing, discarding the edits because _listItems changes only in the
                // positive handler.
                noteAlert.SetNegativeButton(this.Resources.GetString(Resource.String.button_cancel), delegate (object sndr, DialogClickEventArgs evnt)
                {

                });
                noteAlert.Show();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Toggles the favorite flag, recolours the icon, announces the change for accessibility,
        /// saves locally and syncs when online. The toggle is applied to _listItems first, so the
        /// colour, announcement and saved record all reflect the new value.
        /// </summary>
        void FavoritesContainer_Click(object sender, EventArgs e)
        {
            try
            {
                _listItems.IsFavorite = !_listItems.IsFavorite;


                txtAddToFavoritesIcon.SetTextColor(
                    _listItems.IsFavorite
                        ? Util.GetColorEx(Activity, Resource.Color.AccentColor)
                        : Android.Graphics.Color.White);


                // Announces "added" or "removed" according to the value after the toggle.
                Util.AnnounceTheEvent(Activity, Activity.Resources.GetString(_listItems.IsFavorite ? Resource.String.added_to_fav : Resource.String.remove_from_fav));

                ParticipantSQLClient.GetInstance(Util.DBManagerParams).UpdateParticipantInfo(_listItems);

                if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this.Context))
                {
                    Task.Run(() =>
                    {
                        IUserStateManagement userStateApi = new StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new UserStateLocalDB(), EventApp.Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_KEY"));
                        userStateApi.PostStateEntityToServer(_authToken, Convert.ToInt32(_eventId));
                    });
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Puts every optional part into its hidden default before binding. The chat button stays
        /// hidden until HandelingChatIconVisibility decides, and the initials stay visible until a
        /// photo loads.
        /// </summary>
        private void SetViewsVisibility()
        {
            ChatContainer.Visibility = ViewStates.Gone;

            initialsView.Visibility = ViewStates.Visible;

            lblDecsription.Visibility = ViewStates.Gone;
            lblValueTitle.Visibility = ViewStates.Gone;

            linearPhone.Visibility = ViewStates.Gone;
            ViewPhone.Visibility = ViewStates.Gone;

            linearEmail.Visibility = ViewStates.Gone;
            ViewEmail.Visibility = ViewStates.Gone;

            linearFacebook.Visibility = ViewStates.Gone;
            ViewFacebook.Visibility = ViewStates.Gone;

            linearsite.Visibility = ViewStates.Gone;
            ViewSite.Visibility = ViewStates.Gone;

            InterestList.Visibility = ViewStates.Gone;
            txtInterest.Visibility = ViewStates.Gone;

            linearTwitter.Visibility = ViewStates.Gone;
            ViewTwitter.Visibility = ViewStates.Gone;

            linearLinkdin.Visibility = ViewStates.Gone;
            ViewLinkdin.Visibility = ViewStates.Gone;

            linearInstagram.Visibility = ViewStates.Gone;

            InterestList.Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// Hanling chat icon visibility base ap application and event for messaging permission
        /// common feature of event and application
        /// </summary> 
        private void HandelingChatIconVisibility()
        {
            var myInfo = EventHelper.GetMyParticipantInfo();
            var eventList = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
            // Chat is offered only when both the signed-in info and the app info exist, the
            // profile is not the user's own, and messaging is enabled for both the app and the
            // event.
            if (myInfo != null && _applicationInfo != null && _listItems.Id != myInfo.Id && _applicationInfo.EnableMessaging && eventList.EnableMessaging)
            {
                ChatContainer.Visibility = ViewStates.Visible;
                // On tablets the bottom bar is inset 150dp on each side when chat is shown.
                if (Util.IsTablet(Context))
                {
                    ((LinearLayout.MarginLayoutParams)mLinFavBar.LayoutParameters).LeftMargin = (int)Util.DipToPixels(Activity, 150f);
                    ((LinearLayout.MarginLayoutParams)mLinFavBar.LayoutParameters).RightMargin = (int)Util.DipToPixels(Activity, 150f);
                }
            }
            else
            {
                ((LinearLayout.LayoutParams)ChatContainer.LayoutParameters).Weight = 0.0f;
                ((LinearLayout.MarginLayoutParams)mLinFavBar.LayoutParameters).LeftMargin = (int)Util.DipToPixels(Activity, 95f);
                ((LinearLayout.MarginLayoutParams)mLinFavBar.LayoutParameters).RightMargin = (int)Util.DipToPixels(Activity, 95f);
                // Without chat, weight 0 collapses the chat slot, and the bar is narrowed with
                // 95dp margins on each side, or 200dp on tablets. DipToPixels converts these by
                // screen density; for example, 95dp at density 2.0 is 190 pixels.
                if (Util.IsTablet(Context))
                {
                    ((LinearLayout.MarginLayoutParams)mLinFavBar.LayoutParameters).LeftMargin = (int)Util.DipToPixels(Activity, 200f);
                    ((LinearLayout.MarginLayoutParams)mLinFavBar.LayoutParameters).RightMargin = (int)Util.DipToPixels(Activity, 200f);
                }
            }
        }

        /// <summary>
        /// Reports the participant view on a background task. The call is not awaited, and its
        /// outcome is not observed.
        /// </summary>
        private void TrackAnalytics()
        {
            Task.Run(() =>
           {
               AnalyticsClient.Instance.TrackParticipantView(mContentParticipantId, _authToken, _appId);
           });

        }

        #endregion
        /// <summary>
        /// Called when this fragment becomes the visible page. Each time it becomes visible, a
        /// participant-view analytics event is sent, provided the participant id, app id and token
        /// are all known.
        /// </summary>
        public override void SetMenuVisibility(bool menuVisible)
        {
            base.SetMenuVisibility(menuVisible);
            if (menuVisible)
            {
                // When the app id is not set yet, it is reloaded here along with the token,
                // because this can run before OnCreateView has restored them.
                if (_appId == 0)
                {
                    _appId = SecureStorageWrapper.GetCurrentAppId().Result;

                    _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                }
                // All three values are required; with any one missing, no analytics event is sent.
                if (mContentParticipantId != 0 && _appId != 0 && _authToken.IsValidString())
                {
                    TrackAnalytics();
                }


            }
        }
    }
}
