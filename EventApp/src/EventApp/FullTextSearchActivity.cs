/*
 * Shows a full-screen search screen whose results list is filled from a fixed set of ProgramVT
 * entries built by Data. OnCreate looks up the current event from storage and the local database,
 * binds the views, tints them with that event's branding theme and wires the handlers, in that
 * order, because the later steps read the views and event fetched first. Each non-empty change of
 * the query text rebuilds the list and hands it to a new FullTextSearchListAdapter, while clearing
 * the text detaches the adapter so the list shows nothing. Tapping the cancel text closes the
 * screen with a slide-down animation, and tapping the root layout hides the keyboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using Bumptech.Glide;
using EventApp.Adapter;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.VirtualTableModels;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using StickyListHeaders;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace EventApp
{
    /// <summary>
    /// Locked to portrait and opens with the soft keyboard shown; Exported = false keeps other apps
    /// from starting it.
    /// </summary>
    [Activity(Theme = "@style/Theme.MyAppTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateAlwaysVisible, Exported = false)]
    public class FullTextSearchActivity : AppCompatActivity
    {
        SearchView searchView;
        TextView txtcancelsearch;
        LinearLayout linSearchrootlayout, linTopbarsearch, searchviewplate;
        StickyListHeadersListView searchlistview;
        FullTextSearchListAdapter adapter;
        ImageView searchimageicon, msearchcloseicon;
        SearchView.SearchAutoComplete searchAutoComplete;
        AndroidX.CardView.Widget.CardView searchcardView;
        /// <summary>
        /// Backing list for the results; replaced by a fresh Data() result on every non-empty
        /// query, and that same instance is passed to the adapter.
        /// </summary>
        List<ProgramVT> listprogramname;
        /// <summary>
        /// Current event, or null when none is found; every branding step checks it before reading
        /// CustomBrandingTheme.
        /// </summary>
        AllEvents _currentEventInfo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_full_text_search);
            // InitializeViews must run first: SetColors and HandleClicks dereference the views and
            // _currentEventInfo it sets.
            InitializeViews();
            SetColors();
            HandleClicks();
        }
        void InitializeViews()
        {
            // Blocks on both async lookups with .Result: the current app id picks the stored event
            // id, which in turn picks the event record from the local event list.
            var eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
            _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            listprogramname = new List<ProgramVT>();
            searchView = FindViewById<SearchView>(Resource.Id.searchview);
            txtcancelsearch = FindViewById<TextView>(Resource.Id.txtcancelsearch);
            linSearchrootlayout = FindViewById<LinearLayout>(Resource.Id.linSearchrootlayout);
            linTopbarsearch = FindViewById<LinearLayout>(Resource.Id.linTopbarsearch);
            searchlistview = FindViewById<StickyListHeadersListView>(Resource.Id.searchlistview);
            searchimageicon = FindViewById<ImageView>(Resource.Id.searchimageicon);
            searchviewplate = FindViewById<LinearLayout>(Resource.Id.searchviewplate);
            msearchcloseicon = FindViewById<ImageView>(Resource.Id.msearchcloseicon);
            searchAutoComplete = FindViewById<SearchView.SearchAutoComplete>(Resource.Id.search_src_text);
            searchcardView = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.searchcardView);
            // Overwrites the empty list made above, so listprogramname holds the full set from the
            // start.
            listprogramname = Data();
        }
        /// <summary>
        /// Builds a new list on each call with 16 entries in five groups: three PROGRAM, three QA,
        /// three FAMILY, four DIALOGUE and three INFORMATIONDOCUMENT. rowid runs 0 to 15 in list
        /// order, while programItemId restarts at each hundred per group, e.g. 101-103 for PROGRAM
        /// and 401-404 for DIALOGUE. FAMILY entries leave Title empty and carry FirstName and
        /// LastName instead, only DIALOGUE entries set dialogueType, StartDate is default(DateTime)
        /// throughout, and IconUrl is empty where no image is given.
        /// </summary>
        public static List<ProgramVT> Data()
        {
            List<ProgramVT> listprogramname = new List<ProgramVT>
            {
                new ProgramVT
                {
                    type = VTType.PROGRAM, rowid = 0, programItemId = 101, Title = "Gathering at Airport", Description = "It is a long established fact that a reader will be distracted by the readable content of a page when looking at its layout. The point of using Lorem Ipsum is that it has a more-or-less normal distribution of letters, as opposed to using 'Content here, content here', making it look like readable English.", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.PROGRAM, rowid = 1, programItemId = 102, Title = "Hotel Information", Description = "Many desktop publishing packages and web page editors now use Lorem Ipsum as their default model text, and a search for 'lorem ipsum' will uncover many web sites still in their infancy. Various versions have evolved over the years, sometimes by accident, sometimes on purpose.", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.PROGRAM, rowid = 2, programItemId = 103, Title = "Things to do in Barcelona such that it will be memorable", Description = "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, making it over 2000 years old. Richard McClintock, a Latin professor at Hampden-Sydney College in Virginia, looked up one of the more obscure Latin words, consectetur, from a Lorem Ipsum passage, and going through the cites of the word in classical literature, discovered the undoubtable source.", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.QA, rowid = 3, programItemId = 201, Title = "Transportation at Hotel", Description = "There are many variations of passages of Lorem Ipsum available, but the majority have suffered alteration in some form, by injected humour, or randomised words which don't look even slightly believable.", IconUrl = "https://files.example/appl1/fa-newspaper-o_6457A6_ffffff.png", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.QA, rowid = 4, programItemId = 202, Title = "Arriving at Barcelona Airport", Description = "If you are going to use a passage of Lorem Ipsum, you need to be sure there isn't anything embarrassing hidden in the middle of text. All the Lorem Ipsum generators on the Internet tend to repeat predefined chunks as necessary, making this the first true generator on the Internet.", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.QA, rowid = 5, programItemId = 203, Title = "Guided Lounge Bar tour and look like a pretty awsome place to dine in for the best view", Description = "It uses a dictionary of over 200 Latin words, combined with a handful of model sentence structures, to generate Lorem Ipsum which looks reasonable. The generated Lorem Ipsum is therefore always free from repetition, injected humour, or non-characteristic words etc.", IconUrl = "https://files.example/appl1/t_5ba1ce2b-dc1c-45e6-9fe4-8ea20af1f10e.png", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.FAMILY, rowid = 6, programItemId = 301, Title = "",Description = "Software Developer",IconUrl = "https://files-dev.example/appl1/818db3f1-c4e7-435b-a511-60a05304049e.jpg", StartDate = default(DateTime),
                    FirstName= "Alex", LastName = "Morgan"
                },
                new ProgramVT
                {
                    type = VTType.FAMILY, rowid = 7, programItemId = 302, Title = "",
                    Description = "www.facebook.com/SamTaylor",IconUrl = "https://files.example/appl1/t_2d50e427-15a2-42dc-afd4-9419b421f643.jpg", StartDate = default(DateTime),
                    FirstName= "Sam", LastName = "Taylor"
                },
                new ProgramVT
                {
                    type = VTType.FAMILY, rowid = 8, programItemId = 303, Title = "",
                    Description = "I am a engineer and no one can measure my potential", IconUrl = "", StartDate = default(DateTime),
                    FirstName= "Jordan", LastName = "Lee"
                },
                new ProgramVT
                {
                    type = VTType.DIALOGUE, dialogueType = DialogueType.SINGLE_CHOICE, rowid = 9, programItemId = 401, Title = "Which is yoour favorite color ?",
                    Description = "It is a long established fact that a reader will be distracted by the readable content of a page when looking at its layout. The point of using Lorem Ipsum is that it has a more-or-less normal distribution of letters", IconUrl ="https://files-dev.example/appl1/818db3f1-c4e7-435b-a511-60a05304049e.jpg", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.DIALOGUE, dialogueType = DialogueType.WRITTEN, rowid = 10, programItemId = 402, Title = "Write a brief description about yourself and also let us know what you like about this event in detail",
                    Description = "Many desktop publishing packages and web page editors now use Lorem Ipsum as their default model text, and a search for 'lorem ipsum' will uncover many web sites still in their infancy. Various versions have evolved over the years, sometimes by accident, sometimes on purpose.",
                    IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.DIALOGUE, dialogueType = DialogueType.MULTIPLE_CHOICE, rowid = 11, programItemId = 403, Title = "Which is your favorite city", Description = "", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.DIALOGUE, dialogueType = DialogueType.SURVEY, rowid = 12, programItemId = 404, Title = "This is the survey to make sure that how it looks in search view",
                    Description = "It uses a dictionary of over 200 Latin words, combined with a handful of model sentence structures, to generate Lorem Ipsum which looks reasonable", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.INFORMATIONDOCUMENT, rowid = 13, programItemId = 501, Title = "Hotel Information", Description = "Hotel Freys", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.INFORMATIONDOCUMENT, rowid = 14, programItemId = 502, Title = "Flight Information", Description = "Finair", IconUrl = "", StartDate = default(DateTime)
                },
                new ProgramVT
                {
                    type = VTType.INFORMATIONDOCUMENT, rowid = 15, programItemId = 503, Title = "Meal Information", Description = "Vegetation", IconUrl = "", StartDate = default(DateTime)
                }
            };
            return listprogramname;
        }

        /// <summary>
        /// Called last from OnCreate, after the views exist; each subscription is made once per
        /// activity instance.
        /// </summary>
        private void HandleClicks()
        {
            searchlistview.ItemClick += Searchlistview_ItemClick;
            txtcancelsearch.Click += Txtcancelsearch_Click;
            linSearchrootlayout.Click += LinSearchrootlayout_Click;
            searchView.QueryTextChange += SearchView_QueryTextChange;
        }

        private void Searchlistview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var Query = e.Position;
            var ItemGetValue = listprogramname[e.Position];
        }

        /// <summary>
        /// The typed text only chooses between the two branches and is not passed on, so any
        /// non-empty query gives the adapter the same full list.
        /// </summary>
        void SearchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            var s = e.NewText;
            // Empty or cleared text detaches the adapter, leaving the list blank.
            if (string.IsNullOrEmpty(e.NewText))
                searchlistview.Adapter = null;
            else
            {
                // Clear empties the list the previous adapter still holds before the field is
                // pointed at a new list from Data().
                listprogramname.Clear();
                listprogramname = Data();
                // A new adapter is built on each keystroke instead of reusing the old one, along
                // with the current event, which may be null.
                adapter = new FullTextSearchListAdapter(this, listprogramname, _currentEventInfo);
                searchlistview.Adapter = adapter;
            }

            // After the empty branch this notifies the adapter that was just detached; before any
            // query was typed, adapter is still null and the call is skipped.
            adapter?.NotifyDataSetChanged();
        }

        /// <summary>
        /// Theme colours are applied only when an event was found; the black input text and the
        /// removed plate background are applied in every case. Each theme value goes through
        /// Color.ParseColor, which throws on a string that is not a valid colour such as #RRGGBB.
        /// </summary>
        private void SetColors()
        {
            if (_currentEventInfo != null)
            {
                // The root background is a fixed light grey, independent of the theme.
                linSearchrootlayout.SetBackgroundColor(Color.ParseColor("#f1f1f1"));
                linTopbarsearch.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));

                // The card gets a translucent fill derived from the primary font colour; see
                // SetupSearchViewBackground.
                SetupSearchViewBackground();
                txtcancelsearch.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                searchimageicon.SetColorFilter(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                msearchcloseicon.SetColorFilter(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                searchAutoComplete.SetHintTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            }
            searchAutoComplete.SetTextColor(Android.Graphics.Color.Black);
            searchviewplate.Background = null;
        }

        /// <summary>
        /// Builds a rounded rectangle in the primary font colour at alpha 26 of 255, about 10%
        /// opacity, and makes it the card's background.
        /// </summary>
        void SetupSearchViewBackground()
        {
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            if (_currentEventInfo != null)
            {
                // The variable named blue holds the green component and green holds the blue one;
                // they are passed to Argb in that order, so the channels come out as red, green,
                // blue. For a font colour #336699 the fill is Argb(26, 0x33, 0x66, 0x99).
                var red = Color.GetRedComponent(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                var blue = Color.GetGreenComponent(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                var green = Color.GetBlueComponent(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));

                shape.SetColor(Color.Argb(26, red, blue, green));
                // The corner radius is in pixels, so the rounding looks smaller on denser screens.
                shape.SetCornerRadius(30);
                searchcardView.SetBackgroundDrawable(shape);
            }
        }

        private void LinSearchrootlayout_Click(object sender, EventArgs e)
        {
            HideKeyboard();
        }

        private void Txtcancelsearch_Click(object sender, EventArgs e)
        {
            // OverridePendingTransition must follow Finish directly: the screen underneath appears
            // without animation while this one slides out to the bottom.
            Finish();
            OverridePendingTransition(Resource.Animation.no_animation, Resource.Animation.abc_slide_out_bottom);
        }

        void HideKeyboard()
        {
            try
            {
                // Uses the decor view's window token, so the keyboard is hidden whichever view has
                // focus; any failure here is swallowed and the tap has no effect.
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
            }
            catch (Exception) { }
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // The activity attaches to the context returned by LocaleHelper.onAttach, so resource
            // lookups in this screen go through it.
            var context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }
}
