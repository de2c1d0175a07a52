/*
 * Shows an event's program, or agenda, in two tabs: every program item, optionally narrowed to
 * chosen tags, and the user's own "my program" list. OnCreate shows a loading overlay and reads
 * the session and event data on a background task, from the intent or from stored preferences. It
 * then wires the views on the UI thread and fills the lists from the local SQL store, calling the
 * programs API when the store is empty or the last request is over 15 minutes old. The screen is
 * driven by a few shared fields: programList, programItemVMs, listTags, the filterTags flags,
 * filterOrAll and selectedFragment. The chosen tag ids are also saved in secure storage under the
 * "SelectedTags" key, so the filter survives restarts. Each list loaded from the store goes
 * through ChangetimeZone before view models are built, and each list is shown by replacing the
 * fragment in content_frame through LoadFragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RecyclerWithExpandableView.Model;
using Marker = Android.Gms.Maps.Model.Marker;
using Microsoft.Maui.Controls;
using Ixvovik.Core.HelperClasses;
using Java.Lang;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using String = System.String;
using Color = Android.Graphics.Color;
using EventApp.Core.Model;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using EventApp.Core.HelperClasses.UserStateAPI;
using TimeZoneHelper = EventApp.Core.HelperClasses.TimeZoneHelper;
using AllEvents = RenleDex.Standard.Model.AllEvents;

namespace EventApp
{
    /// <summary>
    /// Portrait-only activity with Exported = false, so only the app itself can start it. It
    /// listens to its own tab layout: tab 0 is the full or filtered agenda and tab 1 is my program.
    /// Most methods call GetTabAt(0) or GetTabAt(1) without a check, so the layout must supply both
    /// tabs.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class ProgramListingActivity : DrawerBaseActivity, TabLayout.IOnTabSelectedListener
    {
        #region Private Variables        
        private Bundle _savedInstanceState;
        private TabLayout tabLayout;
        private Android.Widget.Toolbar toolbar;
        private TextView txtSliderIcon, txtHeading, txtFilterIcon, txtFilterCount, txtFilterIconRed;
        private TextView clearAllFilterLink, clearAllFilterText, txtselecttimezone, txtglobetimezoneicon, txttimezoneupicon;
        private AndroidX.Fragment.App.Fragment selectedFragment;
        private AndroidX.Fragment.App.FragmentTransaction fragmentTransaction;
        private SwipeRefreshLayout swipeRefreshLayout;
        private LinearLayout rltFilterView, linearLayoutbottom;
        private ConstraintLayout relativetimezoneselect;
        /// <summary>
        /// Copy of Core.Utils.EnableMyProgram, taken in CheckIfLandFromNotification. It decides
        /// whether the tab strip is shown at all and whether tab fonts are set during setup.
        /// </summary>
        private bool EnableProgram;
        private ImageView imgAdvertise;
        private ImageView img_refresh_content;
        /// <summary>
        /// Program id passed in the launching intent under "ProgramId"; 0 means none. When a
        /// reminder notification opened the screen, GoToProgramOnRemider uses it to jump to that
        /// item's details.
        /// </summary>
        private int _programItemId = 0;
        /// <summary>
        /// Static hook that lets other code show or hide the time-zone bar. InitAllViews adds
        /// HandleTimeZoneBarVisibility with +=, so each InitAllViews call adds one more
        /// subscription to this shared delegate.
        /// </summary>
        public static Action<bool> TimeZoneBarVisibility;
        /// <summary>
        /// Tags loaded by _currentEventInfo.Id, not _eventId. They only feed the all-programs and
        /// my-program view-model builders.
        /// </summary>
        private List<Tags> applicationInstanceTags;
        /// <summary>
        /// Raw rows for whichever list is on screen. Each load replaces it, and ChangetimeZone may
        /// shift its dates in place.
        /// </summary>
        private List<ProgramItems> programList = new();
        /// <summary>
        /// View models for the list on screen. GoToProgramOnRemider and
        /// HandleTimeZoneVisibilityforFilteredList read it after it has been built.
        /// </summary>
        private List<ProgramItemVM> programItemVMs = new();
        private List<TrackInformations> allTracks = new();
        private List<Tags> listTags = new();
        /// <summary>
        /// Kept parallel to listTags: "1" at index i means listTags[i] is selected in the filter,
        /// "0" means it is not. The filter dialog uses the same index as each checkbox's Tag.
        /// </summary>
        private List<string> filterTags = new();
        /// <summary>
        /// Used only as a factory: its SetViewModelFor... methods turn program rows into the
        /// view-model lists handed to fragments.
        /// </summary>
        private ProgramItemVM programsViewModel = new();
        /// <summary>
        /// True while tab 0 shows every program, false while it shows the tag-filtered list.
        /// Refresh, tab selection and the time-zone reload all branch on it.
        /// </summary>
        private bool filterOrAll = true;
        #endregion
        /// <summary>
        /// Request code checked in OnActivityResult; a result with this code and OK status reloads
        /// the visible list.
        /// </summary>
        public const int PROGRAMREQUESTCODE = 555;
        /// <summary>
        /// findTagsCheck holds the selected tag ids as quoted, comma-separated text, for example
        /// "'3','7'". It is handed as is to GetProgramListByTagsWithParticipantGroups and stored
        /// under "SelectedTags".
        /// </summary>
        private String findTagsCheck, myProgramText, FilterProgramText;
        /// <summary>
        /// List position markers. This file only resets them to 0, on refresh, on tab change and
        /// after an API reload.
        /// </summary>
        public int myFavouritepos, pos;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.program_listing_activity);
                _savedInstanceState = savedInstanceState;
                // A blocking loading overlay with a black mask covers the screen while the session
                // and event data are read. AddValuesToDataBase dismisses it on each of its
                // completion paths.
                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.renledex_str_loading), -1, EventApp.CustomAndHud.CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                // Uses the inherited customBranding as it stands at this point. The background
                // task below sets it from the event afterwards.
                Util.StatusBarColor(this, customBranding, true);

                // The intent and preference reads run off the UI thread because
                // GetValuesFromPrefsAsync is awaited. Everything that touches views is posted back
                // through RunOnUiThread.
                Task.Run(async () =>
                {
                    // A positive _appId in the intent means the caller passed the whole session:
                    // ids, token and serialized event and participant objects. Otherwise the same
                    // values come from stored preferences.
                    _appId = Intent.GetIntExtra("_appId", 0);
                    if (_appId > 0)
                    {
                        _eventId = Intent.GetIntExtra("_eventId", 0);
                        participantId = Intent.GetIntExtra("participantId", 0);
                        _participantGroups = Intent.GetStringExtra("participantGroups");
                        _authToken = Intent.GetStringExtra("_authToken");
                        _applicationInfo = Util.GetObject<RenleDex.Standard.Model.ApplicationInformation>(Intent, "applicationInfo");
                        _currentEventInfo = Util.GetObject<RenleDex.Standard.Model.AllEvents>(Intent, "_currentEventInfo");
                        _myParticipantInfo = Util.GetObject<RenleDex.Standard.Model.Participant>(Intent, "_myParticipantInfo");
                    }
                    else
                    {
                        await GetValuesFromPrefsAsync();
                    }

                    // Event code and branding are taken from the event only when one was found.
                    // Later steps still read _currentEventInfo directly.
                    if (_currentEventInfo != null)
                    {
                        eventCode = _currentEventInfo.EventCode;
                        customBranding = _currentEventInfo.CustomBrandingTheme;
                    }

                    RunOnUiThread(() =>
                    {
                        // Copies the event's my-program switch into the shared setting. It has to
                        // happen before CheckIfLandFromNotification, which reads that setting into
                        // EnableProgram.
                        Core.Utils.EnableMyProgram = _currentEventInfo.EnableMyProgram;
                        Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
                        CheckIfLandFromNotification();
                        // The order matters. Views must exist before text, colours and handlers
                        // are applied, and GetProgramItems fills programList, allTracks and the
                        // tag lists that SetAllProgramItemsWithLoadingState and SetTagIconView
                        // read.
                        InitAllViews();
                        BindDataStrings();
                        GetProgramItems();
                        SetThemeColors();
                        SetTextForTimeZoneViews();
                        SetActionBar(toolbar);
                        SetAllProgramItemsWithLoadingState();
                        // Puts a "(0)" count on the my-program tab label right away;
                        // IncrementMyProgramCount a few steps later replaces it with the real
                        // count from the store.
                        tabLayout.GetTabAt(1).SetText(myProgramText + " (" + 0.ToString() + ")");
                        tabLayout.AddOnTabSelectedListener(this);
                        Buttonclick();
                        IncrementMyProgramCount();
                        // May start a second API refresh when the stored request time is stale,
                        // even if GetProgramItems already found local data.
                        CheckTimeIsGreaterThanThreshold();
                        Util.GenerateAdvertisement(this, null, _eventId, imgAdvertise, linearLayoutbottom, _authToken);
                        TrackProgramView();
                        // Runs after the default list is shown. If a tag filter was saved, it
                        // replaces the fragment with the filtered list.
                        SetTagIconView();
                        Menu_Open();
                        drawerLayout.CloseDrawers();
                        // Runs last because it looks the reminder's program up in programItemVMs,
                        // which the steps above have built.
                        GoToProgramOnRemider();
                    });
                });
            }
            catch (Exception ex)
            {
                // Only the synchronous part of setup is covered here. Work inside the background
                // task reports its own errors.
                ex.PrintWithDetails();
            }
        }

        /// <summary>
        /// Records whether the screen was opened from a reminder notification. Both a non-zero
        /// "ProgramId" extra and a "CameFromReminder" extra equal to "true" are needed; the flag is
        /// then stored per program id so GetCameFromProgram can confirm it later.
        /// </summary>
        private void CheckIfLandFromNotification()
        {
            EnableProgram = Core.Utils.EnableMyProgram;
            _programItemId = Intent.GetIntExtra("ProgramId", 0);
            if (_programItemId != 0 && Intent.GetStringExtra("CameFromReminder").IsValidString() && Intent.GetStringExtra("CameFromReminder") == "true")
            {
                Core.Utils.EnableMyProgram = EnableProgram;
                RemindersHelperClass.SetCameFromReminder(_programItemId, true);
            }
        }


        /// <summary>
        /// Looks up every view from program_listing_activity, sets icon and text fonts, and
        /// attaches the refresh, drawer and time-zone handlers. It must run before any method that
        /// touches these fields.
        /// </summary>
        private void InitAllViews()
        {
            toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
            txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
            txtFilterIcon = FindViewById<TextView>(Resource.Id.txtFilterIcon);
            txtFilterCount = FindViewById<TextView>(Resource.Id.txtFilterCount);
            txtFilterIconRed = FindViewById<TextView>(Resource.Id.txtFilterIconRed);
            rltFilterView = FindViewById<LinearLayout>(Resource.Id.rltFilterView);
            clearAllFilterText = FindViewById<TextView>(Resource.Id.txt_ClearFilter);
            clearAllFilterLink = FindViewById<TextView>(Resource.Id.txtclearAllFilters);
            relativetimezoneselect = FindViewById<ConstraintLayout>(Resource.Id.relativetimezoneselect);
            txtselecttimezone = FindViewById<TextView>(Resource.Id.txt_selecttimezone);
            txtglobetimezoneicon = FindViewById<TextView>(Resource.Id.txt_globetimezoneicon);
            txttimezoneupicon = FindViewById<TextView>(Resource.Id.txt_timezoneupicon);
            swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.activity_swipe_refresh_layout);
            imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
            linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayoutbottom);
            img_refresh_content = FindViewById<ImageView>(Resource.Id.img_refresh_content);

            // With my program turned off, the tab strip is hidden and only the full agenda is
            // reachable.
            tabLayout.Visibility = EnableProgram ? ViewStates.Visible : ViewStates.Gone;
            TimeZoneBarVisibility += HandleTimeZoneBarVisibility;
            img_refresh_content.Visibility = ViewStates.Visible;
            txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            txtFilterIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // Glyph code points drawn with the icon typeface set just above.
            txtSliderIcon.Text = "\uF0C9";
            txtFilterIcon.Text = "\uF0B0";
            txtselecttimezone.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
            txtglobetimezoneicon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txttimezoneupicon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

            if (EnableProgram)
            {
                SetTabTypeface(tabLayout.GetTabAt(0), FontFactory.GetFontBold(this));
            }
            // The drop-down marker is hidden when the event's time zone equals the device's. In
            // that case Relativetimezoneselect_Click also does nothing, because there is nothing
            // to switch.
            txttimezoneupicon.Visibility = TimeZoneHelper.IsEqualsToLocalTimeZone(_eventId) ? ViewStates.Gone : ViewStates.Visible;
            swipeRefreshLayout.Refresh += SwipeRefreshLayout_Refresh;
            txtSliderIcon.Click += (s, e) =>
            {
                OpenDrawer();
            };
            relativetimezoneselect.Click += Relativetimezoneselect_Click;
        }

        /// <summary>
        /// Sets the heading to the event's custom Agenda menu name, or the default agenda string
        /// when there is none. A custom name also switches the my-program and filter dialog titles
        /// to their alternate resource strings.
        /// </summary>
        private void BindDataStrings()
        {
            txtHeading.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Agenda) ?? Resources.GetString(Resource.String.renledex_str_agnda);
            FilterProgramText = Resources.GetString(Resource.String.renledex_str_filter_agenda);
            myProgramText = Resources.GetString(Resource.String.renledex_str_my_program);
            if (EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Agenda).IsValidString())
            {
                myProgramText = Resources.GetString(Resource.String.renledex_str_acutal_myprogram);
                FilterProgramText = Resources.GetString(Resource.String.renledex_str_actualfilter_agenda);
            }
        }

        /// <summary>
        /// Pull-to-refresh and the refresh icon both land here. The position marker of the current
        /// tab is reset and a server reload is started.
        /// </summary>
        private void SwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            if (tabLayout.SelectedTabPosition == 0)
                pos = 0;
            else
                myFavouritepos = 0;
            AddValuesToDataBase();

            // The spinner stops at once, because AddValuesToDataBase shows its own overlay and
            // finishes on a background task.
            swipeRefreshLayout.Refreshing = false;
        }

        /// <summary>
        /// Applies the event's branding: the primary background colour for the toolbar and tabs,
        /// and the primary font colour for icons, heading, tab text and indicator. ParseColor
        /// throws on badly formed colour text; that is caught and logged, leaving default colours.
        /// </summary>
        private void SetThemeColors()
        {
            try
            {
                if (_currentEventInfo != null)
                {
                    Color fromColor = Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor);
                    Color fromColor2 = Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor);

                    toolbar.SetBackgroundColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    tabLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    tabLayout.SetSelectedTabIndicatorColor((int)fromColor2);
                    // Normal and selected tab text get the same colour, so the indicator line and
                    // font weight are the only cues for the selected tab.
                    tabLayout.SetTabTextColors((int)fromColor, (int)fromColor2);
                    txtSliderIcon.SetTextColor(fromColor);
                    txtHeading.SetTextColor(fromColor);
                    txtFilterIcon.SetTextColor(fromColor);
                    img_refresh_content.SetColorFilter(new PorterDuffColorFilter(fromColor, PorterDuff.Mode.SrcIn));
                }
            }
            catch (Exception secex)
            {
                System.Console.WriteLine("Exception stackTrace: " + secex.StackTrace);
            }
        }
        /// <summary>
        /// Builds the time-zone bar label around either the event's official zone name or the
        /// device's zone id. Which one is used follows Core.Utils.ShowProgramsInLocalTimeZone.
        /// </summary>
        private void SetTextForTimeZoneViews()
        {
            AllEvents dto = _currentEventInfo;
            var OfficialTime = Resources.GetString(Resource.String.label_official_timezone) + " " + dto.TimeZoneIanaDisplayName + " " + Resources.GetString(Resource.String.label_event_schedule);
            // Underscores in the zone id become spaces for display, e.g. "America/New_York"
            // becomes "America/New York".
            string localIanaTimeZone = TimeZoneInfo.Local.Id.Replace('_', ' ');
            var localtimezone = Resources.GetString(Resource.String.label_official_timezone) + " " + localIanaTimeZone + " " + Resources.GetString(Resource.String.label_event_schedule);
            txtselecttimezone.Text = Core.Utils.ShowProgramsInLocalTimeZone ? localtimezone : OfficialTime;
            txtglobetimezoneicon.Text = "\uF0AC";
            txttimezoneupicon.Text = "\uF078";
        }

        /// <summary>
        /// Target of the static TimeZoneBarVisibility hook: true shows the time-zone bar, false
        /// removes it from the layout.
        /// </summary>
        private void HandleTimeZoneBarVisibility(bool ShouldVisible)
        {
            relativetimezoneselect.Visibility = ShouldVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Brings back a saved tag filter. It rebuilds filterTags from the stored id list, counts
        /// the matches for the red badge, writes the "clear filter" summary and styles the
        /// clear-all link. When a filter exists it loads the filtered list and sets filterOrAll to
        /// false. Example: stored "'3','7'" with listTags ids 3, 5 and 7 gives filterTags
        /// "1","0","1" and a count of 2.
        /// </summary>
        public void SetTagIconView()
        {
            int checkedcount = 0;

            // Waits synchronously for the stored tag string; an empty value means no filter.
            findTagsCheck = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
            // The filter icon appears only when the event has at least one tag.
            if (listTags.Count == 0)
            {
                txtFilterIcon.Visibility = ViewStates.Gone;
            }
            else
            {
                txtFilterIcon.Visibility = ViewStates.Visible;
            }

            if (findTagsCheck.IsValidString())
            {
                var b = findTagsCheck.Split(',');
                filterTags.Clear();
                for (int i = 0; i < listTags.Count(); i++)
                {
                    string isFound = "0";
                    for (int j = 0; j < b.Length; j++)
                    {
                        // Quotes and spaces are stripped so a stored "'7'" compares equal to a tag
                        // whose Id is 7.
                        var newString = b[j].ToString().Replace("'", "").Trim();
                        var id = listTags[i].Id;
                        if (id.ToString() == newString)
                        {
                            isFound = "1";
                            // The count rises once per matching entry, so an id stored twice
                            // counts twice.
                            checkedcount = checkedcount + 1;
                        }
                    }
                    filterTags.Add(isFound);
                }
                rltFilterView.Visibility = ViewStates.Visible;
                txtFilterCount.Visibility = ViewStates.Visible;
                txtFilterIconRed.Visibility = ViewStates.Visible;
                txtFilterCount.Text = checkedcount.ToString();
                tabLayout.GetTabAt(0).SetText(Resources.GetString(Resource.String.renledex_str_my_program_filter));
                var selectedTagNames = new System.Text.StringBuilder("");
                string tagIdList = findTagsCheck.Replace("'", "");
                var tagIds = tagIdList.Split(',');
                // Tag names are joined with " , " in stored order. An id that is no longer in
                // listTags adds an empty name followed by the separator.
                for (var i = 0; i < tagIds.Length; i++)
                {
                    selectedTagNames.Append((listTags.FirstOrDefault(x => x.Id.ToString() == tagIds[i]) != null ? listTags.FirstOrDefault(x => x.Id.ToString() == tagIds[i]).TagName : string.Empty));
                    selectedTagNames.Append(" , ");
                }

                if (selectedTagNames.ToString().EndsWith(" , "))
                {
                    selectedTagNames.Remove(selectedTagNames.Length - 3, 2);
                }

                clearAllFilterText.Text = Resources.GetString(Resource.String.renledex_str_clear_filter) + " " + selectedTagNames.ToString();
                // The summary may wrap to two lines and is cut with an ellipsis after that.
                clearAllFilterText.Ellipsize = TextUtils.TruncateAt.End;
                clearAllFilterText.SetSingleLine(false);
                clearAllFilterText.SetMaxLines(2);
            }
            else
            {
                rltFilterView.Visibility = ViewStates.Gone;
            }

            string Source = Resources.GetString(Resource.String.renledex_str_clear_all_filters);
            SpannableString content = new(Source);
            clearAllFilterLink.TextFormatted = content;

            // The link uses the branding background colour when it is dark, and otherwise falls
            // back to the font colour.
            Color color = Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor);
            if (!color.IsColorDark())
                color = Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor);

            _ = new CustomClickableSpan(color);

            // Underlines the whole clear-all text so it reads as a link; the click itself is wired
            // in Buttonclick.
            content.SetSpan(new UnderlineSpan(), 0, Source.Length, SpanTypes.UserShift);
            clearAllFilterLink.SetTypeface(null, TypefaceStyle.BoldItalic);
            clearAllFilterLink.TextFormatted = content;
            clearAllFilterLink.Visibility = ViewStates.Visible;
            // A saved filter replaces the list shown during setup with the filtered one and marks
            // tab 0 as filtered.
            if (findTagsCheck.IsValidString())
            {
                programList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListByTagsWithParticipantGroups(_eventId, findTagsCheck, _participantGroups);
                ChangetimeZone(programList);
                programItemVMs = programsViewModel.SetViewModelForFilterProgramItems(this, programList, _currentEventInfo);
                selectedFragment = new ProgramAllFragment(programItemVMs);
                LoadFragment(selectedFragment);
                filterOrAll = false;
                if (EnableProgram)
                {
                    SetTabTypeface(tabLayout.GetTabAt(0), FontFactory.GetFontBold(this));
                }
            }
        }

        /// <summary>
        /// Wires the refresh icon, the clear-all link and the filter dialog. Call it once after
        /// InitAllViews, because each call adds another set of handlers.
        /// </summary>
        public void Buttonclick()
        {
            img_refresh_content.Click += SwipeRefreshLayout_Refresh;
            // Clear-all goes back to the full list: it hides the filter bar and badge, restores
            // the agenda tab title, reloads from the local store, shows every program and saves an
            // empty tag string.
            clearAllFilterLink.Click += (sender22, e22) =>
            {
                rltFilterView.Visibility = ViewStates.Gone;
                tabLayout.GetTabAt(0).SetText(Resources.GetString(Resource.String.renledex_str_agnda));
                txtFilterCount.Visibility = ViewStates.Gone;
                txtFilterIconRed.Visibility = ViewStates.Gone;
                for (int i = 0; i < listTags.Count(); i++)
                {
                    filterTags.Add("0");
                }
                SetValuesFromDatabase();
                SetAllProgramItems();

                filterOrAll = true;
                findTagsCheck = "";
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags"), findTagsCheck);
            };
            // Opens a dialog with one checkbox per tag, pre-checked from filterTags, and Apply,
            // Cancel and Clear-all buttons.
            txtFilterIcon.Click += (s, e) =>
            {
                TextView tv = new(this)
                {
                    Text = FilterProgramText,
                    ContentDescription = FilterProgramText,
                    Gravity = GravityFlags.Center
                };
                tv.TextSize = 20;
                tv.SetPadding(10, 40, 10, 10);
                tv.SetTextColor(Color.Black);
                tv.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                String neutralButtonText = Resources.GetString(Resource.String.renledex_str_clear_all_filters);
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this, Resource.Style.Theme_AppCompat_Light_Dialog_Alert);
                // Create your dialog.
                LinearLayout mainlayout = new(this);
                alert.SetCustomTitle(tv);
                // The buttons are created with no handler. Click handlers are attached to the
                // button views after Show, which replaces the dialog's built-in handling, so the
                // dialog stays open unless a handler calls Dismiss.
                alert.SetPositiveButton(Resources.GetString(Resource.String.label_apply), (EventHandler<DialogClickEventArgs>)null);
                alert.SetNegativeButton(Resources.GetString(Resource.String.renledex_str_cancel), (EventHandler<DialogClickEventArgs>)null);
                alert.SetNeutralButton(neutralButtonText, (EventHandler<DialogClickEventArgs>)null);
                mainlayout.Orientation = Orientation.Vertical;
                // The checkbox list scrolls inside a box 600 px tall, with 40 px side margins.
                LinearLayout.LayoutParams layparms = new(ViewGroup.LayoutParams.MatchParent, 600);
                layparms.SetMargins(40, 10, 40, 10);
                Android.App.AlertDialog alertDialog = alert.Create();


                LinearLayout layoutTag = new(this)
                {
                    Id = 2000
                };
                layoutTag.Orientation = Orientation.Vertical;
                Android.Widget.ScrollView scroller = new Android.Widget.ScrollView(this);
                scroller.LayoutParameters = layparms;
                alert.SetCancelable(false);
                // If filterTags no longer has one entry per tag, for example after tags were
                // reloaded, it is reset to all "0". This keeps the index loops below in range.
                if (filterTags == null || filterTags.Count != listTags.Count)
                {
                    filterTags.Clear();
                    for (int i = 0; i < listTags.Count; i++)
                    {
                        filterTags.Add("0");
                    }
                }
                for (int i = 0; i < listTags.Count; i++)
                {
                    Android.Widget.CheckBox checkBox = new(this);
                    checkBox.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Color.Black);
                    checkBox.Text = listTags[i].TagName;
                    checkBox.SetTextColor(Android.Graphics.Color.Black);
                    // The index is stored as the checkbox Tag so handlers can find the box for
                    // listTags[i] with FindViewWithTag(i).
                    checkBox.Tag = i;
                    checkBox.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
                    checkBox.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    checkBox.SetPadding(15, 20, 6, 20);
                    layoutTag.AddView(checkBox);
                    if (filterTags != null && filterTags.Count == listTags.Count)
                    {
                        if (filterTags[i] == "1")
                        {
                            checkBox.Checked = true;
                        }
                        else
                        {
                            checkBox.Checked = false;
                        }
                    }
                }
                scroller.AddView(layoutTag);
                mainlayout.AddView(scroller);
                alertDialog.SetView(mainlayout);
                // GetButton returns the button views only after Show, which is why the handlers
                // are attached below this point.
                alertDialog.Show();
                alertDialog.Window.SetGravity(GravityFlags.Center);
                var firstButton = alertDialog.GetButton((int)DialogButtonType.Positive);
                var secondButton = alertDialog.GetButton((int)DialogButtonType.Negative);
                var neutralButton = alertDialog.GetButton((int)DialogButtonType.Neutral);
                // Apply rebuilds the selection from the checkboxes. With boxes 0 and 2 checked,
                // for tag ids 3 and 7, findTagsCheck becomes "'3','7'", count becomes 2 and
                // filterTags becomes "1","0","1". The filtered list is shown and the selection
                // saved. If nothing is checked, the screen goes back to the full list.
                firstButton.Click += async (sndr, evnt) =>
                {
                    filterOrAll = false;
                    rltFilterView.Visibility = ViewStates.Visible;
                    tabLayout.GetTabAt(0).SetText(Resources.GetString(Resource.String.renledex_str_my_program_filter));
                    SetTabTypeface(tabLayout.GetTabAt(0), FontFactory.GetFontBold(this));

                    txtFilterCount.Visibility = ViewStates.Visible;
                    txtFilterIconRed.Visibility = ViewStates.Visible;
                    int count = 0;
                    findTagsCheck = string.Empty;
                    for (int i = 0; i < listTags.Count; i++)
                    {
                        // Each flag is cleared first and set again only when its box is checked,
                        // so unchecked tags end as "0".
                        filterTags[i] = "0";
                        Android.Widget.CheckBox cb = (Android.Widget.CheckBox)layoutTag.FindViewWithTag(i);
                        cb.SetPadding(20, 5, 5, 5);
                        cb.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                        if (cb != null && cb.Checked)
                        {
                            findTagsCheck = findTagsCheck + "'" + listTags.ElementAt(i).Id + "',";
                            count++;
                            filterTags[i] = "1";
                        }
                    }
                    txtFilterCount.Text = count.ToString();
                    // Drops the trailing comma left by the loop: "'3','7'," becomes "'3','7'".
                    if (findTagsCheck.EndsWith(","))
                    {
                        findTagsCheck = findTagsCheck.Remove(findTagsCheck.Length - 1);
                    }

                    // The filtered list is loaded only when at least one tag is selected. An empty
                    // selection is handled further down.
                    if (findTagsCheck.IsValidString())
                    {
                        SetFilterViewPrograms(findTagsCheck);
                        HandleTimeZoneVisibilityforFilteredList();
                    }

                    var fied = new System.Text.StringBuilder("");
                    string successcle = findTagsCheck.Replace("'", "");
                    var tagIds = successcle.Split(',');
                    for (var i = 0; i < tagIds.Length; i++)
                    {
                        fied.Append((listTags.FirstOrDefault(x => x.Id.ToString() == tagIds[i]) != null ? listTags.FirstOrDefault(x => x.Id.ToString() == tagIds[i]).TagName : string.Empty));
                        fied.Append(" , ");
                    }

                    if (fied.ToString().EndsWith(" , "))
                    {
                        fied.Remove(fied.Length - 3, 2);
                    }

                    clearAllFilterText.Text = Resources.GetString(Resource.String.renledex_str_clear_filter) + " " + fied.ToString();
                    clearAllFilterText.Ellipsize = TextUtils.TruncateAt.End;
                    clearAllFilterText.SetSingleLine(false);
                    clearAllFilterText.SetMaxLines(2);

                    // Saves the selection, or an empty string when none; SetTagIconView and the
                    // reload paths read it back.
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags"), findTagsCheck);
                    if (count == 0)
                    {
                        rltFilterView.Visibility = ViewStates.Gone;
                        tabLayout.GetTabAt(0).SetText(Resources.GetString(Resource.String.renledex_str_agnda));
                        txtFilterCount.Visibility = ViewStates.Gone;
                        txtFilterIconRed.Visibility = ViewStates.Gone;
                        for (int i = 0; i < listTags.Count(); i++)
                        {
                            filterTags.Add("0");
                        }

                        // Starts a server reload. filterOrAll is set to true right after, and the
                        // reload's UI step is posted later to this same UI thread, so
                        // UpdateUIAfterAPICall sees true and shows the full list.
                        AddValuesToDataBase();

                        filterOrAll = true;
                    }
                    // Accessibility announcement that the filter changed.
                    Util.AnnounceTheEvent(this, GetString(Resource.String.renledex_str_filters_applied));
                    alertDialog.Dismiss();
                };
                secondButton.Click += (sndr, evnt) =>
                {
                    alertDialog.Dismiss();
                };
                // Clear-all inside the dialog only unchecks the boxes. Nothing changes until Apply
                // is pressed, and the dialog stays open.
                neutralButton.Click += (sndr, evnt) =>
                {
                    for (int i = 0; i < listTags.Count; i++)
                    {
                        Android.Widget.CheckBox cb = (Android.Widget.CheckBox)layoutTag.FindViewWithTag(i);
                        cb.Checked = false;
                    }
                };
            };
        }

        /// <summary>
        /// Sends a view event for the program screen on a background task. The result is not
        /// awaited, so the UI does not wait for analytics.
        /// </summary>
        private void TrackProgramView()
        {
            _ = Task.Run(async () =>
            {
                await EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackViewAppear("Program", _eventId, _authToken, _appId);
            });
        }

        /// <summary>
        /// Shows the programs matching the quoted tag-id list. It loads them for the user's
        /// participant groups, adjusts time zones, builds filter view models, saves the list as the
        /// current selection and replaces the fragment. The parameter hides the field of the same
        /// name.
        /// </summary>
        private void SetFilterViewPrograms(string findTagsCheck)
        {
            programList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListByTagsWithParticipantGroups(_eventId, findTagsCheck, _participantGroups);
            ChangetimeZone(programList);
            programItemVMs = programsViewModel.SetViewModelForFilterProgramItems(this, programList, _currentEventInfo);
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags"), findTagsCheck);
            selectedFragment = new ProgramAllFragment(programItemVMs);
            LoadFragment(selectedFragment);
        }

        //Here we are going to load fragment using fragment manager with fragment transations to perform without leak
        private void LoadFragment(AndroidX.Fragment.App.Fragment selectedFragment)
        {
            // The fragment is not swapped once the activity is destroyed, because a transaction
            // committed then would fail.
            if (!IsDestroyed)
            {
                var fragmentManager = SupportFragmentManager;
                fragmentTransaction = fragmentManager.BeginTransaction();
                fragmentTransaction.Replace(Resource.Id.content_frame, selectedFragment);
                fragmentTransaction.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentFade);
                fragmentTransaction.Commit();
            }
        }

        /// <summary>
        /// Reads local data first and calls the API only when the store has no programs for this
        /// participant's groups.
        /// </summary>
        private void GetProgramItems()
        {
            SetValuesFromDatabase();
            if (programList == null || programList.Count == 0)
            {
                AddValuesToDataBase();
            }
        }

        /// <summary>
        /// Refreshes from the server when the stored last program request is more than 15 minutes
        /// old. Example: a request 20 minutes ago triggers AddValuesToDataBase, one 10 minutes ago
        /// does not. With no stored record, nothing is called.
        /// </summary>
        private void CheckTimeIsGreaterThanThreshold()
        {
            bool callservice = false;
            RequestedTimeUtility requestedTimeUtility = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId, "").Result;
            if (requestedTimeUtility != null)
            {
                DateTime date1 = requestedTimeUtility.LastProgramRequestTime;
                // The stored time is compared with DateTime.UtcNow, so it is treated as UTC.
                if ((DateTime.UtcNow - date1).TotalMinutes > 15)
                {
                    callservice = true;
                }
                else
                {
                    callservice = false;
                }
            }

            if (callservice)
            {
                AddValuesToDataBase();
            }
        }

        /// <summary>
        /// Online, it shows the overlay, fetches the programs and then the user's state entities on
        /// a background task. Back on the UI thread it re-reads the store, schedules reminders,
        /// updates the tab count and redraws. A failure dismisses the overlay and offers Retry or
        /// Cancel. Offline, it shows a toast and only re-reads the local store.
        /// </summary>
        private void AddValuesToDataBase()
        {
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    EventApp.CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.renledex_str_loading), -1, EventApp.CustomAndHud.CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                    Task.Run(async () =>
                    {
                        try
                        {
                            // The API result is discarded; the screen always rebuilds from the
                            // local store afterwards.
                            _ = await ProgramsAPI.GetInstance(Util.DBManagerParams).GetPrograms(_authToken, Convert.ToString(_eventId));
                            // Syncs the user's state from the state-management service, for
                            // example my-program choices, before the store is read again.
                            await ((IUserStateManagement)new StateManager(new StateManagerParams(new UserStateLocalDB(), Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_API_KEY"))).GetStateEntityFromServer(_authToken, _eventId);
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    // Order matters: fresh rows first, then reminders and the
                                    // my-program count built from them, then the visible list.
                                    SetValuesFromDatabase();
                                    AddReminderToMyProgram();
                                    IncrementMyProgramCount();
                                    UpdateUIAfterAPICall();

                                    EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                                }
                                catch (Exception ex)
                                {
                                    EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                                    System.Console.WriteLine(ex.Message);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            ex.Print(false);
                            RunOnUiThread(() =>
                            {
                                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                                // The choice goes to HandleService: Retry calls the API again,
                                // Cancel falls back to local data.
                                DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService);
                            });
                        }
                    });
                }
                else
                {
                    EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                    Toast.MakeText(this, Resources.GetString(Resource.String.renledex_str_no_network), ToastLength.Short).Show();
                    SetValuesFromDatabase();
                }
            }
            catch (Exception ex)
            {
                EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss(null);
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Callback for the retry dialog. True calls the API again, false reloads from the local
        /// store; exceptions are swallowed.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    AddValuesToDataBase();
                }
                else
                {
                    SetValuesFromDatabase();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Redraws the current tab after an API reload. Tab 0 shows either the full list, updated
        /// in the existing fragment, or the saved filter re-applied from storage; tab 1 rebuilds my
        /// program.
        /// </summary>
        private void UpdateUIAfterAPICall()
        {
            myFavouritepos = 0;
            pos = 0;
            if (tabLayout.SelectedTabPosition == 0)
            {
                SetTabTypeface(tabLayout.GetTabAt(0), FontFactory.GetFontBold(this));
                txtFilterIcon.Visibility = listTags.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                if (filterOrAll)
                {
                    rltFilterView.Visibility = ViewStates.Gone;
                    SetAllProgramItemsWithLoadingState();
                }
                else
                {
                    rltFilterView.Visibility = ViewStates.Visible;
                    // Re-reads the saved tag string from storage rather than the field.
                    var findTagsCheck = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
                    SetFilterViewPrograms(findTagsCheck);
                }
            }
            else
            {
                SetTabTypeface(tabLayout.GetTabAt(1), FontFactory.GetFontBold(this));
                SetMyProgramItems();
            }
        }

        /// <summary>
        /// Always builds a new ProgramAllFragment for the full list.
        /// SetAllProgramItemsWithLoadingState is the variant that updates an existing one.
        /// </summary>
        private void SetAllProgramItems()
        {
            programItemVMs = programsViewModel.SetViewModelForAllProgramItems(this, programList, allTracks, _currentEventInfo, _currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor, applicationInstanceTags);
            selectedFragment = new ProgramAllFragment(programItemVMs);
            LoadFragment(selectedFragment);
        }

        /// <summary>
        /// Builds the full-list view models and, if a ProgramAllFragment is already shown, hands
        /// them to it through LoadDataWithLoadingState instead of replacing it. A first call, or a
        /// call while my program is shown, creates and loads a new fragment.
        /// </summary>
        private void SetAllProgramItemsWithLoadingState()
        {
            programItemVMs = programsViewModel.SetViewModelForAllProgramItems(this, programList, allTracks, _currentEventInfo, _currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor, applicationInstanceTags);

            // Check if fragment already exists, update it instead of creating new one
            if (selectedFragment is ProgramAllFragment existingFragment)
            {
                existingFragment.LoadDataWithLoadingState(programItemVMs);
            }
            else
            {
                selectedFragment = new ProgramAllFragment(programItemVMs);
                LoadFragment(selectedFragment);
            }
        }

        /// <summary>
        /// Reloads the top-level program rows for the participant's groups, converted by
        /// ChangetimeZone, plus the event's tracks and both tag lists. Later steps need this to
        /// have run first: filter setup, list rebuilds and the time-zone reload.
        /// </summary>
        private void SetValuesFromDatabase()
        {
            programList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);
            ChangetimeZone(programList);
            allTracks = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramTracksForEvent(_eventId).Result;
            listTags = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetTagsForEvent(_eventId).Result;
            applicationInstanceTags = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetTagsForEvent(_currentEventInfo.Id).Result;
        }
        /// <summary>
        /// Counts the my-program rows for the participant's groups and writes "label (N)" on tab 1
        /// in the regular font. Failures are logged and the old label stays.
        /// </summary>
        public void IncrementMyProgramCount()
        {
            try
            {
                List<ProgramItems> programItems = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetMyProgramListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);
                tabLayout.GetTabAt(1).SetText(myProgramText + " (" + programItems.Count().ToString() + ")");
                SetTabTypeface(tabLayout.GetTabAt(1), FontFactory.GetFontRegular(this));
            }
            catch (Exception ex)
            {
                ex.Print(false);
            }
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {

        }

        /// <summary>
        /// Reloads from the store and bolds the selected tab. Tab 0 shows the full or filtered
        /// list, following filterOrAll. Tab 1 shows my program, hides refresh and filter controls
        /// and updates the count.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab tab)
        {
            SetValuesFromDatabase();
            SetTabTypeface(tab, FontFactory.GetFontBold(this));

            if (tab.Position == 0)
            {
                img_refresh_content.Visibility = ViewStates.Visible;
                pos = 0;
                System.Console.WriteLine(pos);
                if (filterOrAll)
                {
                    txtFilterIcon.Visibility = listTags.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                    SetAllProgramItems();
                }
                else
                {
                    // The filtered view is rebuilt from the saved selection, so it matches what
                    // the user last applied.
                    var findTagsCheck = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
                    rltFilterView.Visibility = ViewStates.Visible;
                    txtFilterIcon.Visibility = ViewStates.Visible;
                    txtFilterIconRed.Visibility = ViewStates.Visible;
                    txtFilterCount.Visibility = ViewStates.Visible;
                    SetFilterViewPrograms(findTagsCheck);
                }
            }
            else if (tab.Position == 1)
            {
                SetMyProgramItems();
                img_refresh_content.Visibility = ViewStates.Gone;
                txtFilterIcon.Visibility = ViewStates.Gone;
                txtFilterIconRed.Visibility = ViewStates.Gone;
                txtFilterCount.Visibility = ViewStates.Gone;
                rltFilterView.Visibility = ViewStates.Gone;
                IncrementMyProgramCount();
            }
        }

        /// <summary>
        /// Loads the participant's my-program rows, adjusts time zones and shows them in a new
        /// MyProgramFragment.
        /// </summary>
        private void SetMyProgramItems()
        {
            programList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetMyProgramListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);
            ChangetimeZone(programList);
            programItemVMs = programsViewModel.SetViewModelForMyProgramItems(this, programList, _currentEventInfo, applicationInstanceTags);
            myFavouritepos = 0;
            selectedFragment = new MyProgramFragment(programItemVMs);
            LoadFragment(selectedFragment);
        }

        public void OnTabUnselected(TabLayout.Tab tab) { }
        /// <summary>
        /// After a filter is applied, the time-zone bar is shown only if the event has an assigned
        /// time zone and the filtered list is not empty.
        /// </summary>
        private void HandleTimeZoneVisibilityforFilteredList()
        {
            if (!TimeZoneHelper.HasTimeZoneAssigned(_eventId))
            {
                relativetimezoneselect.Visibility = ViewStates.Gone;
                return;
            }
            relativetimezoneselect.Visibility = programItemVMs.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Opens the time-zone overlay as a full-screen dialog fragment. It does nothing when the
        /// event's zone equals the device's.
        /// </summary>
        private void Relativetimezoneselect_Click(object sender, EventArgs e)
        {
            if (TimeZoneHelper.IsEqualsToLocalTimeZone(_eventId))
            {
                return;
            }

            var myoverlay = new ProgramOverlayFragment();
            myoverlay.SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNormal, Resource.Style.Theme_RenleDex);//set the overlay theme
            myoverlay.Show(SupportFragmentManager.BeginTransaction(), "mydialog");

        }
        /// <summary>
        /// Re-reads the store before rebuilding. ChangetimeZone shifts dates in place, so it has to
        /// work on fresh rows, not on rows already converted. It then refreshes the label and
        /// redraws the current tab, filtered or not.
        /// </summary>
        public void RefreshtheListToTimeZone()
        {
            SetValuesFromDatabase();
            SetTextForTimeZoneViews();
            if (tabLayout.SelectedTabPosition == 0)
            {
                if (filterOrAll)
                {
                    SetAllProgramItems();
                }
                else
                {
                    var findTagsCheck = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
                    SetFilterViewPrograms(findTagsCheck);
                }
            }
            else
            {
                SetMyProgramItems();
            }
        }
        /// <summary>
        /// Schedules a reminder for each my-program item that starts after the current local time.
        /// The item's position in the full my-program list is passed along with its start, title
        /// and id. Errors are ignored.
        /// </summary>
        public void AddReminderToMyProgram()
        {
            try
            {
                List<ProgramItems> myProgramItems = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetMyProgramItems(_eventId).Result;

                foreach (ProgramItems item in myProgramItems.Where(x => x.StartDate > DateTime.Now).ToList())
                {
                    RemindersHelperClass.AddReminder(this, myProgramItems.FindIndex(x => x.Id == item.Id), item.StartDate, item.Title, item.Id, "MyProgramReminder");
                }
            }
            catch (Exception) { }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
        /// <summary>
        /// When a reminder opened the screen, starts the details screen for that program as a
        /// "MyProgram" item and clears the stored reminder flag. Nothing happens if the program is
        /// not in the list now shown.
        /// </summary>
        public void GoToProgramOnRemider()
        {
            if (RemindersHelperClass.GetCameFromProgram(_programItemId) && Intent.GetStringExtra("CameFromReminder").IsValidString() && Intent.GetStringExtra("CameFromReminder") == "true")
            {
                var reminderItem = programItemVMs.Find(x => x.programId == _programItemId);
                if (reminderItem == null)
                {
                    return;
                }
                var IndexId = reminderItem.Id;

                // IndexId is the view model's own Id, not the program id. Both are passed so the
                // details screen can find the item.
                var programDetailsIntent = new Intent(this, typeof(ProgramDetailsSlideActivity));
                programDetailsIntent.PutExtra("IndexId", IndexId);
                programDetailsIntent.PutExtra("ProgramId", _programItemId);
                programDetailsIntent.PutExtra("ActivityType", "MyProgram");
                programDetailsIntent.PutExtra("Title", programItemVMs.FirstOrDefault(x => x.programId == _programItemId).title);
                programDetailsIntent.PutExtra("StartDate", programItemVMs.FirstOrDefault(x => x.programId == _programItemId).startDate.ToString());
                programDetailsIntent.PutExtra("CameFromReminder", "true");
                StartActivity(programDetailsIntent);
                RemindersHelperClass.SetCameFromReminder(_programItemId, false);
                // Marks the app as started and sends a ChatStartMessage through MessagingCenter
                // after the details screen is launched.
                ChatHelperDroid.isAppStarted = true;
                MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");

            }
        }
        /// <summary>
        /// Sets the font of a tab by walking its view's direct children and changing each TextView;
        /// other children are left alone.
        /// </summary>
        private void SetTabTypeface(TabLayout.Tab tab, Typeface typeface)
        {
            for (int i = 0; i < tab.View.ChildCount; i++)
            {
                var tabViewChild = tab.View.GetChildAt(i);
                if (tabViewChild is TextView)
                {
                    ((TextView)tabViewChild).SetTypeface(typeface, TypefaceStyle.Normal);
                }
            }
        }

        /// <summary>
        /// Handles the result of a screen started with PROGRAMREQUESTCODE. -1 is Android's
        /// RESULT_OK. Tab 0 gets filtered or full data pushed into the existing ProgramAllFragment,
        /// tab 1 reloads my program, and the count is refreshed.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (requestCode == PROGRAMREQUESTCODE && (int)resultCode == (-1))
            {
                SetValuesFromDatabase();
                var findTagsCheck = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
                if (tabLayout.SelectedTabPosition == 0)
                {
                    if (findTagsCheck.IsValidString())
                    {
                        // Like SetFilterViewPrograms, but it reloads data into the current
                        // fragment instead of replacing it.
                        programList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListByTagsWithParticipantGroups(_eventId, findTagsCheck, _participantGroups);
                        ChangetimeZone(programList);
                        programItemVMs = programsViewModel.SetViewModelForFilterProgramItems(this, programList, _currentEventInfo);
                        (selectedFragment as ProgramAllFragment).ReloadAllFilterProgramData(programItemVMs);
                    }
                    else
                    {
                        programItemVMs = programsViewModel.SetViewModelForAllProgramItems(this, programList, allTracks, _currentEventInfo, _currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor, applicationInstanceTags);
                        (selectedFragment as ProgramAllFragment).ReloadAllProgramData(programItemVMs);
                    }
                }
                else if (tabLayout.SelectedTabPosition == 1)
                {
                    ReloadMyProgramFragment();
                }
                IncrementMyProgramCount();
            }
        }

        /// <summary>
        /// Token for the latest my-program reload; a newer reload cancels the one before it.
        /// </summary>
        private System.Threading.CancellationTokenSource? reloadCts;

        /// <summary>
        /// Reloads my program on a background task and pushes the result into the shown
        /// MyProgramFragment. It only runs while tab 1 is selected. Starting a new reload cancels
        /// the previous one, so only the latest one reaches the UI.
        /// </summary>
        public void ReloadMyProgramFragment()
        {
            if (tabLayout.SelectedTabPosition != 1) return;

            // Cancel any previous reload task
            reloadCts?.Cancel();
            reloadCts = new System.Threading.CancellationTokenSource();
            var token = reloadCts.Token;

            _ = Task.Run(() =>
            {
                try
                {
                    var list = ProgramSQLClient.GetInstance(Util.DBManagerParams)
                        .GetMyProgramListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);

                    ChangetimeZone(list);
                    var vms = programsViewModel.SetViewModelForMyProgramItems(this, list, _currentEventInfo, applicationInstanceTags);

                    // A reload replaced while it was working stops here and never touches the UI.
                    if (token.IsCancellationRequested) return;

                    RunOnUiThread(() =>
                    {
                        // Skips the UI update once the activity is closing or destroyed.
                        if (IsFinishing || IsDestroyed) return;
                        if (selectedFragment is MyProgramFragment fragment)
                        {
                            fragment.ReloadData(vms);
                        }
                        // The time-zone bar shows only when my program has items.
                        relativetimezoneselect.Visibility = vms.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    });
                }
                catch (System.Exception ex)
                {
                    Android.Util.Log.Error("ReloadMyProgramFragment", ex.ToString());
                }
            }, token);
        }
        /// <summary>
        /// When programs are shown in local time, it moves each row's start and end from the
        /// event's IANA zone to the device zone. The list is changed in place, so call it once per
        /// fresh load. Null or empty lists, or the setting turned off, leave the dates unchanged.
        /// </summary>
        private void ChangetimeZone(List<ProgramItems> ProgramList)
        {
            if (Core.Utils.ShowProgramsInLocalTimeZone && ProgramList != null && ProgramList.Any())
            {
                foreach (var ProgramItem in ProgramList)
                {
                    ProgramItem.StartDate = Core.HelperClasses.TimeZoneHelper.GetLocalDateTime(ProgramItem.StartDate, _currentEventInfo.IanaTimeZone);
                    ProgramItem.EndDate = Core.HelperClasses.TimeZoneHelper.GetLocalDateTime(ProgramItem.EndDate, _currentEventInfo.IanaTimeZone);
                }
            }
        }
    }
}
