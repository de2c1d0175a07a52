/*
 * Shows an event's participants in three tabs: everyone (optionally narrowed by an interest filter
 * or a name search), favourites, and, when gamification is enabled, a leaderboard. OnCreate reads
 * the app and event context from the intent or from stored preferences on a worker thread, then on
 * the UI thread binds views, colors and handlers and starts a server sync; when the sync ends,
 * SetValuesFromDatabase and initializeAdapter rebuild the lists from the local database.
 * CurrentBtnId holds the active tab, while filterChoose and filterOrSearch decide which list and
 * which top bar are shown. The filter choice and the chosen interest names persist in
 * AndroidSecureStorage under "ChooseFilter" and "SelectedInterests", so a filter survives
 * restarts. The leaderboard is a separately inflated view added to mFrameMain and removed again
 * when another tab is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Adapter;
using EventApp.Core;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Model;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using StickyListHeaders;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using static Android.Widget.TextView;
using static Android.Widget.Toast;
using static EventApp.Core.Gamification.GamificationClass;
using ChatBlockedParticipantsResponse = EventApp.Core.Model.ChatBlockedParticipantsResponse;
using EventAdvertisements = RenleDex.Standard.Model.EventAdvertisements;
using LeaderboardParticipant = RenleDex.Standard.Model.LeaderboardParticipant;
using ParticipantInterest = RenleDex.Standard.Model.ParticipantInterest;

namespace EventApp
{
    /// <summary>
    /// Portrait only and not exported, so other apps cannot start this activity directly.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class ParticipantActivity : DrawerBaseActivity
    {
        /// <summary>
        /// View references filled by InitViews; every later method assumes InitViews has already
        /// run.
        /// </summary>
        TextView txtHeading, txtSliderIcon, emptyList, addOrEditProfile, txtFilterIcon, clearAllFilterText, clearAllFilterLink, txtFilterCount, txtFilterIconRed;
        /// <summary>
        /// Leaderboard widgets: they live inside the inflated leaderboard layout and are rebound
        /// each time AddLeaderBoardView inflates it, so they are null until the leaderboard tab has
        /// been opened once.
        /// </summary>
        TextView txtparticipantScore, txtparticipantRankheader, txtparticipantPointsheader, txtparticipantRank, txtheader, txtupperheader;
        EditText editSearch;
        RelativeLayout RelativeTopNav, rltSearchView;
        LinearLayout rltFilterView, linearupperlayout, linearmiddlelayout, RltTabMenu, linearLayoutbottom;
        Button AllBtn, FavoritesBtn, LeaderboardBtn;
        SwipeRefreshLayout swiperefresh, gamificationrefresher;
        ImageView imgAdvertise;
        View LeaderBoardView, segmentSeparator;
        FrameLayout mFrameMain;
        /// <summary>
        /// Cached tab backgrounds that FormatButton recolors to mark the selected tab; the casts
        /// that fill them require GradientDrawable backgrounds.
        /// </summary>
        private GradientDrawable FavoritesBtnbackgroundGradient, AllBtnbackgroundGradient, LeaderboardbackgroundGradient;
        /// <summary>
        /// CurrentBtnId is 1 for all participants, 5 for favourites and 6 for the leaderboard,
        /// matching the values ButtonsClick passes to FormatButton. filterOrSearch is "S" while the
        /// search bar is shown and "F" while the filter bar is shown. isLeaderBoardShown stops the
        /// leaderboard view from being added to the frame twice.
        /// </summary>
        int CurrentBtnId = 1; bool IsLeaderBoardEnable; bool isLeaderBoardShown; string filterOrSearch = "S";
        /// <summary>
        /// Filter mode: "1" all participants, "2" participants sharing my interests, "3"
        /// individually chosen interests. It is saved under "ChooseFilter" when the dialog is
        /// confirmed or the filter is cleared.
        /// </summary>
        string filterChoose = "1";
        /// <summary>
        /// Static, so it holds a value across instances; it is true only while the favourites tab
        /// is active and is reset by OnCreate and at the start of each FormatButton call.
        /// </summary>
        public static bool isFavouritesOpen = false;
        /// <summary>
        /// Request code for the profile screen opened from the leaderboard's sign-in links; an OK
        /// result rebuilds the leaderboard view.
        /// </summary>
        public readonly int PROFILE_UPDATE_REQUESTCODE = 1010;
        /// <summary>
        /// Set when a participant detail screen is opened, so that OnResume refreshes the
        /// favourites count and profile link only after returning from it.
        /// </summary>
        public bool ComeFromBack;
        /// <summary>
        /// Set by a pull-to-refresh so that the sync and adapter paths know to stop the refresh
        /// spinner; no shown code sets it back to false.
        /// </summary>
        bool isRefresh = false;

        /// <summary>
        /// Adapter of the sticky-header main list; replaced on every tab change, filter change and
        /// sync.
        /// </summary>
        ParticipantListAdapter ParticipantMainListingAdapter;
        GamificationParticipantListAdapter GamificationlistAdapter;
        /// <summary>
        /// Adapter of the flat search result list, built from SearchTableItems; its MatchItems map
        /// click positions back to participant ids.
        /// </summary>
        ParticipantListSearchAdapter ParticipantSearchListingAdapter;
        ListView searchedParticipantListView;
        RecyclerView gamificationRecyclerView;
        /// <summary>
        /// Raw participant rows for the event, reloaded by PopulateSearchTableItems.
        /// </summary>
        List<Participant> SearchListItems;
        /// <summary>
        /// Rows matching the current interest filter. While it is non-empty, the All tab shows
        /// these rows instead of every participant, even when initializeAdapter is called without
        /// the filter flag.
        /// </summary>
        List<Participant> FilterListItems = new List<Participant>();
        /// <summary>
        /// Flattened copies of SearchListItems, with missing text fields replaced by empty strings,
        /// fed to the search adapter.
        /// </summary>
        List<ParticipantBaseClass> SearchTableItems = new List<ParticipantBaseClass>();
        StickyListHeadersListView StickListHeaderListView;
        /// <summary>
        /// All interests defined for the event, loaded in SetFilterUi; FormatButton uses it to
        /// decide whether the filter icon is shown.
        /// </summary>
        List<Interest> _allInterests;
        /// <summary>
        /// Parallel to the interest list: entry i is "1" when interest i is ticked and "0"
        /// otherwise. It is kept the same length as the interest list so that checkbox i and entry
        /// i refer to the same interest.
        /// </summary>
        List<string> filterInterests = new List<string>();
        /// <summary>
        /// Saved scroll state of the main list. It is static so it outlives this activity instance,
        /// is restored once by getDataonResume and is then cleared.
        /// </summary>
        private static IParcelable mListState;
        /// <summary>
        /// Request code for the create or edit profile link; an OK result reloads the lists from
        /// the database.
        /// </summary>
        private const int PROFILE_UPDATED_NEW_REQUESTCODE = 90;
        /// <summary>
        /// Clickable span that forwards a tap to its Click delegate; used for the sign-in links
        /// inside the leaderboard messages.
        /// </summary>
        private class MyClickableSpan : ClickableSpan
        {
            public Action<View> Click;
            public override void OnClick(View widget)
            {
                Click?.Invoke(widget);
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Participant);
            // The wait dialog stays up until one of the sync outcomes in AddValuesToDatabase
            // dismisses it.
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait));
            Util.StatusBarColor(this, customBranding);

            // Runs on a worker thread because GetValuesFromPrefsAsync is awaited; every view call
            // inside is sent back to the UI thread.
            _ = Task.Run(async () =>
            {
                _appId = Intent.GetIntExtra("_appId", 0);
                // A positive _appId means the caller put the full context into the intent;
                // otherwise the same values are loaded from stored preferences.
                if (_appId > 0)
                {
                    _eventId = Intent.GetIntExtra("_eventId", 0);
                    participantId = Intent.GetIntExtra("participantId", 0);
                    _participantGroups = Intent.GetStringExtra("participantGroups");
                    _authToken = Intent.GetStringExtra("_authToken");
                    // Complex objects travel as serialized extras and are rebuilt here by
                    // Util.GetObject.
                    _applicationInfo = Util.GetObject<RenleDex.Standard.Model.ApplicationInformation>(Intent, "applicationInfo");
                    _currentEventInfo = Util.GetObject<RenleDex.Standard.Model.AllEvents>(Intent, "_currentEventInfo");
                    _myParticipantInfo = Util.GetObject<Participant>(Intent, "_myParticipantInfo");
                }
                else
                {
                    await GetValuesFromPrefsAsync();
                }
                // eventCode and customBranding are taken from the event only when it was found;
                // otherwise they keep their earlier values.
                if (_currentEventInfo != null)
                {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }
                // Order matters: InitViews must bind the views first, and SetLeaderBoardButton
                // replaces FavoritesBtn's background before SetColors caches it as a
                // GradientDrawable. The sync and the filter restore come after the handlers are
                // attached, and the tab bar and search bar are only made visible once all of this
                // has run.
                RunOnUiThread(() =>
                {
                    try
                    {
                        isFavouritesOpen = false;
                        IsLeaderBoardEnable = _currentEventInfo.EnableGamification;
                        InitViews();
                        SetLeaderBoardButton();
                        SetColors();
                        ButtonsClick();
                        AddValuesToDatabase();
                        UpdteChatBlockedParticipants();
                        SetFilterUi();
                        getDataonResume();
                        RltTabMenu.Visibility = ViewStates.Visible;
                        rltSearchView.Visibility = ViewStates.Visible;
                        Menu_Open();
                    }
                    catch (Exception ex)
                    {
                        // Any failure during setup is only printed, which leaves the screen partly
                        // initialized and the wait dialog possibly still open.
                        ex.Print();
                    }
                });
            });
        }
        /// <summary>
        /// Restores the persisted interest filter, attaches the filter dialog to the filter icon,
        /// builds the search adapter in the background and, when a saved filter is active, switches
        /// the screen to filter mode.
        /// </summary>
        private void SetFilterUi()
        {
            // The same SpannableString instance later gets the colored clickable span in the
            // dialog's OK handler, so the link picks up its color only after a filter has been
            // confirmed.
            string textClear = Resources.GetString(Resource.String.participant_filter_clear);
            SpannableString spannableStringF = new SpannableString(textClear);
            clearAllFilterLink.TextFormatted = spannableStringF;
            clearAllFilterLink.TextFormatted = spannableStringF;
            var findInterest = string.Empty;
            int findInterestCount = 0;
            // .Result blocks the UI thread until the local database query returns.
            _allInterests = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Interest>(x => x.EventId == _eventId).Result;
            // Without interests for this event there is nothing to filter by, so the icon is
            // hidden.
            txtFilterIcon.Visibility = _allInterests.Count > 0 ? ViewStates.Visible : ViewStates.Gone;

            // Both values are read synchronously. SelectedInterests is a comma-separated list of
            // quoted interest names in the form GetFilterList expects.
            var isParticipantguideFilterValueFromStorage = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ChooseFilter")).Result;
            var isParticipantguideFilterTextFromStorage = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests")).Result;
            if (isParticipantguideFilterValueFromStorage.IsValidString())
            {
                filterChoose = isParticipantguideFilterValueFromStorage;
                if (isParticipantguideFilterTextFromStorage.IsValidString())
                {
                    // Example: the stored text "'Music', 'Art'" splits into "'Music'" and "
                    // 'Art'", and stripping quotes and trimming gives "Music" and "Art". Each
                    // interest whose Name equals one of these gets "1", so with interests [Art,
                    // Food, Music] filterInterests becomes ["1","0","1"] and findInterestCount
                    // becomes 2.
                    string[] words = isParticipantguideFilterTextFromStorage.Split(',');
                    filterInterests.Clear();
                    for (int i = 0; i < _allInterests.Count; i++)
                    {
                        string filterValue = "0";
                        for (int j = 0; j < words.Length; j++)
                        {

                            string wd = words[j].ToString().Replace("'", "").Trim();
                            if (_allInterests[i].Name == wd)
                            {
                                filterValue = "1";
                                // Counts the matches; the count becomes the number on the filter
                                // badge.
                                findInterestCount++;
                            }

                        }
                        filterInterests.Add(filterValue);
                    }
                    // When none of the stored names still matches an event interest, storage is
                    // reset to no interests and mode "1". The in-memory filterChoose keeps the
                    // stored mode for this run.
                    if (!filterInterests.Any(str => str.Equals("1")))
                    {
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests"), string.Empty);
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ChooseFilter"), "1");
                    }
                }
            }


            // The dialog is rebuilt on every tap, so it always reflects the current filterChoose,
            // filterInterests and database contents.
            txtFilterIcon.Click += (sender, e) =>
            {
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                LinearLayout linearLayout = new LinearLayout(this);
                dialog.SetTitle(Resources.GetString(Resource.String.participant_filter_title));
                linearLayout.Orientation = Android.Widget.Orientation.Vertical;
                LinearLayout.LayoutParams linearLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                linearLayoutParams.BottomMargin = 20;
                linearLayoutParams.TopMargin = 5;

                // Fixed ids 10, 11 and 12 let the RadioGroup keep exactly one of the three options
                // checked.
                RadioGroup rg = new RadioGroup(this);
                rg.LayoutParameters = linearLayoutParams;
                RadioButton showAllParticipants = new RadioButton(this);
                showAllParticipants.Checked = filterChoose == "1" ? true : false;
                showAllParticipants.Id = 10;
                showAllParticipants.SetTextSize(ComplexUnitType.Sp, 18);
                showAllParticipants.LayoutParameters = linearLayoutParams;
                showAllParticipants.Text = Resources.GetString(Resource.String.participant_filter_all);
                rg.AddView(showAllParticipants);
                // The user's own interests; the "like me" option is disabled when there are none,
                // since such a filter would be empty.
                List<ParticipantInterest> participantInterest = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInterests(_myParticipantInfo.Id, _eventId).Result;
                RadioButton showParticipantsLikeMe = new RadioButton(this);
                showParticipantsLikeMe.Checked = filterChoose == "2" ? true : false;
                showParticipantsLikeMe.Id = 11;
                showParticipantsLikeMe.SetTextSize(ComplexUnitType.Sp, 18);
                showParticipantsLikeMe.LayoutParameters = linearLayoutParams;
                showParticipantsLikeMe.Text = Resources.GetString(Resource.String.participant_filter_show_like_me);
                if (participantInterest == null || participantInterest.Count == 0)
                {
                    showParticipantsLikeMe.Enabled = false;
                }
                rg.AddView(showParticipantsLikeMe);
                RadioButton selectIndividualFilterSettings = new RadioButton(this);
                if (filterChoose == "3")
                {
                    selectIndividualFilterSettings.Checked = true;
                    findInterest = string.Empty;
                }
                else
                {
                    selectIndividualFilterSettings.Checked = false;
                }
                selectIndividualFilterSettings.Id = 12;
                selectIndividualFilterSettings.SetTextSize(ComplexUnitType.Sp, 18);
                selectIndividualFilterSettings.LayoutParameters = linearLayoutParams;
                selectIndividualFilterSettings.Text = Resources.GetString(Resource.String.participant_filter_individul_settings);
                rg.AddView(selectIndividualFilterSettings);
                LinearLayout layoutInterest = new LinearLayout(this);
                // The interest checkboxes sit in this layout, which is shown only for mode "3" and
                // scrolls because the list can be long.
                layoutInterest.Id = 2000;
                layoutInterest.Orientation = Android.Widget.Orientation.Vertical;
                ScrollView scrollView = new ScrollView(this);
                scrollView.LayoutParameters = linearLayoutParams;
                // Interests are reloaded each time the dialog opens, so the checkbox list follows
                // the current database.
                List<Interest> interestList = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Interest>(x => x.EventId == _eventId).Result;
                // If the interest count changed since filterInterests was built, all ticks are
                // reset to "0" so that index i still lines up with checkbox i.
                if (filterInterests == null || filterInterests.Count != interestList.Count)
                {
                    filterInterests.Clear();
                    for (int x = 0; x < interestList.Count; x++)
                    {
                        filterInterests.Add("0");
                    }
                }
                for (int i = 0; i < interestList.Count; i++)
                {
                    CheckBox chkBox = new CheckBox(this);
                    chkBox.Text = interestList[i].Name;
                    // The index tag lets the OK handler find each checkbox again with
                    // FindViewWithTag.
                    chkBox.Tag = i;
                    chkBox.SetTextSize(ComplexUnitType.Sp, 18);
                    layoutInterest.AddView(chkBox);
                    if (filterInterests != null && filterInterests.Count == interestList.Count)
                    {
                        chkBox.Checked = filterInterests[i] == "1" ? true : false;
                    }

                }

                layoutInterest.LayoutParameters = linearLayoutParams;

                layoutInterest.Visibility = filterChoose == "3" ? ViewStates.Visible : ViewStates.Gone;
                scrollView.AddView(layoutInterest);
                linearLayout.AddView(rg);
                linearLayout.AddView(scrollView);
                dialog.SetView(linearLayout);
                // The radio handlers only change the visible panel and filterChoose; nothing is
                // stored or applied until OK is pressed.
                showAllParticipants.Click += (sender1, e1) =>
                {
                    layoutInterest.Visibility = ViewStates.Gone;
                    filterChoose = "1";
                };
                showParticipantsLikeMe.Click += (sender1, e1) =>
                {
                    layoutInterest.Visibility = ViewStates.Gone;
                    filterChoose = "2";

                    // Builds the query string from the user's interest titles. Example: titles
                    // "Art" and "Music" give "'Art','Music'," and, after the trailing comma is
                    // removed, "'Art','Music'" with findInterestCount 2.
                    var ParticipantInterest = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInterests(_myParticipantInfo.Id, _eventId).Result;

                    findInterest = string.Empty;
                    findInterestCount = 0;
                    for (int i = 0; i < ParticipantInterest.Count; i++)
                    {
                        findInterest = findInterest + "'" + string.Format("{0}", ParticipantInterest[i].Title) + "',";
                        findInterestCount++;
                    }


                    if (findInterest.EndsWith(",")) findInterest = findInterest.Remove(findInterest.Length - 1); ;
                };
                // Clears the pending interest string; the OK handler rebuilds it from the
                // checkboxes.
                selectIndividualFilterSettings.Click += (sender1, e1) =>
                {
                    layoutInterest.Visibility = ViewStates.Visible;
                    findInterest = string.Empty;
                    filterChoose = string.Format("{0}", "3");

                };
                // On OK the interest string is rebuilt for the chosen mode, the filter bar is
                // shown, the choice is saved, the search is reset and the main list is rebuilt
                // either filtered or unfiltered.
                dialog.SetPositiveButton(Resources.GetString(Resource.String.app_ok), (sndr, evnt) =>
                {
                    if (filterChoose == "1")
                        showAllParticipants.Checked = true;


                    // The "like me" string is rebuilt here because the radio handlers may have
                    // cleared findInterest after the option was first picked.
                    if (filterChoose == "2")
                    {
                        showParticipantsLikeMe.Checked = true;
                        List<ParticipantInterest> ParticipantInterest = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInterests(_myParticipantInfo.Id, _eventId).Result;
                        findInterest = string.Empty;
                        findInterestCount = 0;
                        for (int i = 0; i < ParticipantInterest.Count; i++)
                        {
                            findInterest = findInterest + "'" + string.Format("{0}", ParticipantInterest[i].Title) + "',";
                            findInterestCount++;
                        }
                        if (findInterest.EndsWith(",")) findInterest = findInterest.Remove(findInterest.Length - 1); ;

                    }


                    if (filterChoose == "3")
                    {
                        selectIndividualFilterSettings.Checked = true;
                        layoutInterest.Visibility = ViewStates.Visible;
                        findInterest = string.Empty;
                    }

                    AllBtn.Text = Resources.GetString(Resource.String.participant_show_all_btn);
                    var fontColor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor);

                    // Reads each ticked checkbox by its index tag; ticked names are joined into
                    // the quoted, comma-separated string, and filterInterests is updated so the
                    // next dialog shows the same ticks.
                    if (selectIndividualFilterSettings.Checked)
                    {
                        findInterest = string.Empty;
                        findInterestCount = 0;
                        for (int i = 0; i < interestList.Count; i++)
                        {
                            CheckBox chkBox = (CheckBox)layoutInterest.FindViewWithTag(i);
                            if (chkBox != null && chkBox.Checked)
                            {
                                findInterest = findInterest + "'" + chkBox.Text + "',";
                                filterInterests[i] = "1";
                                findInterestCount++;
                            }
                            else
                            {
                                filterInterests[i] = "0";
                            }
                        }
                        if (findInterest.EndsWith(","))
                            findInterest = findInterest.Remove(findInterest.Length - 1); ;
                    }


                    // Colors the "clear filter" link text with the event's CTA font color.
                    CustomClickableSpan customClickableSpan = new CustomClickableSpan(fontColor);

                    spannableStringF.SetSpan(customClickableSpan, 0, textClear.Length, SpanTypes.UserShift);

                    rltSearchView.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Visible;
                    clearAllFilterText.Visibility = ViewStates.Visible;
                    clearAllFilterLink.Visibility = ViewStates.Visible;
                    clearAllFilterText.Text = Resources.GetString(Resource.String.participant_filter_text);

                    // An empty interest string, such as from mode "3" with nothing ticked, falls
                    // back to mode "1", so the all-participants branch below then undoes the
                    // filter UI.
                    if (findInterest.IsValidString())
                    {
                        // The names are stored and FilterListItems is reloaded from the database
                        // before initializeAdapter reads it.
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests"), findInterest);


                        GetFilterList(findInterest);

                    }
                    else
                    {
                        filterChoose = "1";
                        showAllParticipants.Checked = true;
                    }
                    // Stored in every case, so the next start restores the same mode.
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ChooseFilter"), filterChoose);
                    // Any active search is dropped: the search adapter is reset and rebuilt from
                    // SearchTableItems, and the search text is cleared.
                    ParticipantSearchListingAdapter.ResetSearch();
                    ParticipantSearchListingAdapter = new ParticipantListSearchAdapter(this, Resource.Layout.participant_list, SearchTableItems.ToArray(), _currentEventInfo.CustomBrandingTheme);
                    searchedParticipantListView.Adapter = ParticipantSearchListingAdapter;
                    searchedParticipantListView.Visibility = ViewStates.Gone;
                    StickListHeaderListView.Visibility = ViewStates.Visible;
                    txtFilterCount.Visibility = ViewStates.Visible;
                    txtFilterIconRed.Visibility = ViewStates.Visible;
                    // Badge number: the count of interests used in the filter.
                    txtFilterCount.Text = findInterestCount.ToString();
                    editSearch.Text = string.Empty;
                    // Falling back to all participants clears FilterListItems first, because
                    // initializeAdapter would otherwise still prefer the non-empty filtered rows.
                    if (showAllParticipants.Checked == true)
                    {
                        FilterListItems.Clear();
                        rltSearchView.Visibility = ViewStates.Visible;
                        rltFilterView.Visibility = ViewStates.Gone;
                        clearAllFilterText.Visibility = ViewStates.Gone;
                        clearAllFilterLink.Visibility = ViewStates.Gone;
                        AllBtn.Text = Resources.GetString(Resource.String.participants);
                        txtFilterCount.Visibility = ViewStates.Gone;
                        txtFilterIconRed.Visibility = ViewStates.Gone;
                        filterOrSearch = "S";
                        initializeAdapter(false);
                    }
                    else
                    {
                        // Marks the screen as being in filter mode once a filter is saved.
                        // FormatButton uses this to choose between the search bar and the filter bar.
                        filterOrSearch = "F";
                        initializeAdapter(true);

                    }
                    // Announces the saved filter, including to accessibility services.
                    Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.participant_filter_settings_session_saved_toast));

                });
                // Cancel closes the dialog without applying or storing anything; a mode clicked
                // before Cancel still remains in filterChoose.
                dialog.SetNegativeButton(Resources.GetString(Resource.String.cancel), (sndr, evnt) =>
                {
                });
                dialog.Show();
            };

            // Search rows come from the database on a worker thread, and the adapter is then
            // created on the UI thread.
            searchedParticipantListView.Visibility = ViewStates.Gone;
            _ = Task.Run(() =>
            {
                PopulateSearchTableItems();

                RunOnUiThread(() =>
                {
                    ParticipantSearchListingAdapter = new ParticipantListSearchAdapter(this, Resource.Layout.participant_list, SearchTableItems.ToArray(), _currentEventInfo.CustomBrandingTheme);
                    searchedParticipantListView.Adapter = ParticipantSearchListingAdapter;
                });
            });
            StickListHeaderListView.Visibility = ViewStates.Visible;
            // Restores the mode persisted at start-up: for "1" the search bar stays; for any other
            // mode the stored interest string reloads FilterListItems and the filter bar and badge
            // are shown.
            if (filterChoose == "1")
            {
                filterOrSearch = "S";
            }
            else
            {
                AllBtn.Text = Resources.GetString(Resource.String.participant_show_all_btn);
                isParticipantguideFilterTextFromStorage = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests")).Result;
                GetFilterList(isParticipantguideFilterTextFromStorage);
                rltSearchView.Visibility = ViewStates.Gone;
                rltFilterView.Visibility = ViewStates.Visible;
                clearAllFilterText.Visibility = ViewStates.Visible;
                clearAllFilterLink.Visibility = ViewStates.Visible;
                txtFilterCount.Visibility = ViewStates.Visible;
                txtFilterIconRed.Visibility = ViewStates.Visible;
                clearAllFilterText.Text = Resources.GetString(Resource.String.participant_filter_text);
                // findInterestCount here is the number of stored names matched in the loop near
                // the top of this method.
                txtFilterCount.Text = findInterestCount.ToString();
                filterOrSearch = "F";
                initializeAdapter(true);
            }

        }
        /// <summary>
        /// Replaces FilterListItems with the event's participants matching the quoted interest
        /// list, sorted by first name and then last name. Example: "'Art','Music'" returns
        /// participants having either interest, as the database client resolves it.
        /// </summary>
        private void GetFilterList(string findInterest)
        {
            FilterListItems = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantsByInterests(_eventId, findInterest).OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ToList();
        }
        /// <summary>
        /// Loads the user's participant record on a worker thread, then sets up the profile link.
        /// The text is "create" when there is no record or no first name, and "edit" otherwise,
        /// shown in upper case.
        /// </summary>
        private async void SetProfileUI()
        {
            _myParticipantInfo = await Task.Run(() => EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId));

            if (_currentEventInfo != null && _currentEventInfo.EnableUserEditedParticipant)
            {
                var text = Resources.GetString(Resource.String.edit_my_profile).ToUpper();
                if (_myParticipantInfo == null || !_myParticipantInfo.FirstName.IsValidString())
                {
                    text = Resources.GetString(Resource.String.create_my_profile).ToUpper();
                }
                var spannable = new SpannableString(text);
                var customClickableSpan = new CustomClickableSpan(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTAFontColor));
                // A tap opens the profile screen with PROFILE_UPDATED_NEW_REQUESTCODE, so an OK
                // result reloads the lists.
                customClickableSpan.Click += ClickableSpanClick;
                spannable.SetSpan(customClickableSpan, 0, text.Length, SpanTypes.ExclusiveExclusive);
                addOrEditProfile.TextFormatted = spannable;
                // Without a LinkMovementMethod the TextView would not pass taps to the
                // ClickableSpan.
                addOrEditProfile.MovementMethod = new LinkMovementMethod();
            }
            else
            {
                // When the event does not allow participants to edit themselves, the whole profile
                // row is hidden instead of the link alone.
                FindViewById<LinearLayout>(Resource.Id.layoutAddOrEditProfile).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Binds every view of the main layout, sets the heading and tab height, then starts the ad
        /// banner and the analytics call.
        /// </summary>
        public void InitViews()
        {
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            rltSearchView = FindViewById<RelativeLayout>(Resource.Id.rltSearchView);
            RltTabMenu = FindViewById<LinearLayout>(Resource.Id.RltTabMenu);
            rltFilterView = FindViewById<LinearLayout>(Resource.Id.rltFilterView);
            linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayoutbottom);

            txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
            txtFilterIcon = FindViewById<TextView>(Resource.Id.txtFilterIcon);
            txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
            emptyList = FindViewById<TextView>(Resource.Id.emptyList);
            clearAllFilterText = FindViewById<TextView>(Resource.Id.clearAllFilterText);

            txtFilterIconRed = FindViewById<TextView>(Resource.Id.txtFilterIconRed);
            txtFilterCount = FindViewById<TextView>(Resource.Id.txtFilterCount);

            addOrEditProfile = FindViewById<TextView>(Resource.Id.addOrEditProfile);
            clearAllFilterLink = FindViewById<TextView>(Resource.Id.clearAllFilterLink);
            AllBtn = FindViewById<Button>(Resource.Id.AllBtn);
            FavoritesBtn = FindViewById<Button>(Resource.Id.FavoritesBtn);
            LeaderboardBtn = FindViewById<Button>(Resource.Id.LeaderboardBtn);
            editSearch = FindViewById<EditText>(Resource.Id.editSearch);
            StickListHeaderListView = FindViewById<StickyListHeadersListView>(Resource.Id.StickListHeaderListView);
            searchedParticipantListView = FindViewById<ListView>(Resource.Id.searchedParticipantListView);
            imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
            mFrameMain = FindViewById<FrameLayout>(Resource.Id.mFrameMain);
            segmentSeparator = FindViewById<View>(Resource.Id.segment_separator);
            swiperefresh = FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);


            // Uses the event's custom name for the attendee menu when one exists, and falls back
            // to the default "participants" text on null.
            txtHeading.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Attendees)
                                ?? Resources.GetString(Resource.String.participants);

            // With a system font scale above Util.FontScaleFactor the tab bar grows from 53 dp to
            // 67 dp so the larger labels fit.
            if (Resources.Configuration.FontScale > Util.FontScaleFactor)
            {
                var valueInDp = (int)Util.DipToPixels(this, 67);
                (RltTabMenu.LayoutParameters as LinearLayout.LayoutParams).Height = valueInDp;
            }
            else
            {
                var valueInDp = (int)Util.DipToPixels(this, 53);
                (RltTabMenu.LayoutParameters as LinearLayout.LayoutParams).Height = valueInDp;
            }
            DisplayMetrics metrics = Resources.DisplayMetrics;
            // On tablets the ad image is scaled with FitCenter.
            if (Util.IsTablet(this, metrics))
            {
                imgAdvertise.SetScaleType(ImageView.ScaleType.FitCenter);
            }
            SetBackgroundOfEditButton();
            Util.GenerateAdvertisement(this, null, _eventId, imgAdvertise, linearLayoutbottom, _authToken);
            TrackAnalytics();
        }


        /// <summary>
        /// Gives the profile link a rounded pill background filled and outlined in the event's CTA
        /// background color; the 72 px radius makes the ends round on a normal-height row.
        /// </summary>
        void SetBackgroundOfEditButton()
        {
            GradientDrawable gradientShape = new GradientDrawable();
            gradientShape.SetShape(ShapeType.Rectangle);
            gradientShape.SetCornerRadius(72);
            gradientShape.SetColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTABackgroundColor));
            gradientShape.SetStroke(1, Color.ParseColor(_currentEventInfo.CustomBrandingTheme.CTABackgroundColor));
            addOrEditProfile.Background = gradientShape;
        }

        /// <summary>
        /// With gamification enabled, the three tabs get equal 0.33 weights and the leaderboard tab
        /// starts grey as unselected. Its gradient is cached for FormatButton, and the favourites
        /// tab gets the drawable that SetColors later recolors.
        /// </summary>
        public void SetLeaderBoardButton()
        {
            if (IsLeaderBoardEnable)
            {
                LeaderboardBtn.Text = Resources.GetString(Resource.String.leader_board);
                LeaderboardBtn.Visibility = ViewStates.Visible;
                FavoritesBtn.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.selected_bottom_round_click); ;
                LeaderboardbackgroundGradient = (GradientDrawable)LeaderboardBtn.Background;
                var allParam = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent);
                var favParam = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent);
                allParam.Weight = 0.33f;
                favParam.Weight = 0.33f;
                AllBtn.LayoutParameters = allParam;
                FavoritesBtn.LayoutParameters = favParam;
                LeaderboardbackgroundGradient.SetVisible(true, true);
                LeaderboardbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                LeaderboardBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                segmentSeparator.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Applies fonts and branding colors and marks the All tab as selected.
        /// </summary>
        public void SetColors()
        {
            // Both glyph codes render as icons through the FontAwesome typeface set below.
            txtSliderIcon.Text = "\uF0C9";
            txtFilterIcon.Text = "\uF0B0";
            emptyList.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
            addOrEditProfile.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
            AllBtn.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
            FavoritesBtn.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
            LeaderboardBtn.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
            txtHeading.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
            editSearch.SetTypeface(FontFactory.GetFontLight(this), Android.Graphics.TypefaceStyle.Normal);
            txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txtFilterIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
            txtSliderIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            txtFilterIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
            txtHeading.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));

            // These casts need GradientDrawable backgrounds, and recoloring them changes the
            // shared drawable objects that FormatButton recolors again on each tab change.
            AllBtnbackgroundGradient = (GradientDrawable)AllBtn.Background;
            FavoritesBtnbackgroundGradient = (GradientDrawable)FavoritesBtn.Background;
            // The selected tab uses the primary background color when that color is dark, and the
            // primary font color otherwise; unselected tabs are grey with the label text color.
            if (Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
            {
                AllBtnbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                AllBtn.SetTextColor(Android.Graphics.Color.White);

                FavoritesBtnbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                FavoritesBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
            }
            else
            {
                AllBtnbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                AllBtn.SetTextColor(Android.Graphics.Color.White);

                FavoritesBtnbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                FavoritesBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
            }
        }

        /// <summary>
        /// Attaches all list, search, tab and refresh handlers; the tab ids 1, 5 and 6 are the
        /// values stored in CurrentBtnId.
        /// </summary>
        public void ButtonsClick()
        {
            StickListHeaderListView.ImportantForAccessibility = ImportantForAccessibility.No;
            swiperefresh.Refresh += HandleRefresh;
            StickListHeaderListView.ItemClick += OnMainListItemClick;
            searchedParticipantListView.ItemClick += OnListItemClick;
            editSearch.TextChanged += SearchHandleClick;
            txtSliderIcon.Click += (sender, e) => OpenDrawer();
            AllBtn.Click += (sender, e) => FormatButton(1);
            FavoritesBtn.Click += (sender, e) => FormatButton(5);
            LeaderboardBtn.Click += (sender, e) => FormatButton(6);
            // Clearing the filter stores mode "1" with no interests, empties FilterListItems,
            // restores the search bar, resets the search and rebuilds the unfiltered list.
            clearAllFilterLink.Click += (sender22, e22) =>
            {
                FilterListItems.Clear();
                rltSearchView.Visibility = ViewStates.Visible;
                rltFilterView.Visibility = ViewStates.Gone;
                clearAllFilterText.Visibility = ViewStates.Gone;
                clearAllFilterLink.Visibility = ViewStates.Gone;
                AllBtn.Text = Resources.GetString(Resource.String.participants);
                txtFilterCount.Visibility = ViewStates.Gone;
                txtFilterIconRed.Visibility = ViewStates.Gone;
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ChooseFilter"), "1");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests"), string.Empty);

                ParticipantSearchListingAdapter.ResetSearch();
                editSearch.Text = string.Empty;
                ParticipantSearchListingAdapter = new ParticipantListSearchAdapter(this, Resource.Layout.participant_list, SearchTableItems.ToArray(), _currentEventInfo.CustomBrandingTheme);
                searchedParticipantListView.Adapter = ParticipantSearchListingAdapter;
                searchedParticipantListView.Visibility = ViewStates.Gone;
                StickListHeaderListView.Visibility = ViewStates.Visible;
                initializeAdapter(false);
                filterOrSearch = "S";
                filterChoose = "1";

            };
        }
        /// <summary>
        /// Reports the screen view in the background without waiting for the result.
        /// </summary>
        private void TrackAnalytics()
        {
            _ = Task.Run(async () =>
            {
                await AnalyticsClient.Instance.TrackViewAppear("Participant", _eventId, _authToken, _appId);
            });
        }
        /// <summary>
        /// AddValuesToDatabase only starts its network work in the background, so
        /// SetGamificationView redraws right away from the leaderboard data already stored locally,
        /// and the spinner is stopped immediately.
        /// </summary>
        private void HandleGamificationRefresh(object sender, EventArgs e)
        {
            AddValuesToDatabase();
            SetGamificationView();
            gamificationrefresher.Refreshing = false;
        }
        /// <summary>
        /// Builds the leaderboard from the locally stored leaderboard and participant tables and
        /// sets the rank, points and message area. Which message is shown depends on the user's
        /// rank, points and the number of leaderboard entries.
        /// </summary>
        private void SetGamificationView()
        {
            var allParticipants = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId, false).Result;
            var leaderboardResponse = GamificationSQLClient.GetInstance(Util.DBManagerParams).GetEventLeaderBoard(_eventId).Result;
            var myRank = 0;
            var myPoints = 0;
            var leaderboardParticipants = new List<LeaderboardParticipant>();
            // With no stored leaderboard, the rank stays 0 and the list stays empty, which leads
            // to the "no data" branch below.
            if (leaderboardResponse != null)
            {
                if (leaderboardResponse.MyRank != null)
                {
                    myRank = leaderboardResponse.MyRank.MyRank;
                }
                leaderboardParticipants = leaderboardResponse.LeaderboardParticipants;
            }

            myPoints = GamificationClass.Instance.GetMyTotalPointsForEvent(_eventId, MyPointsType.Activity);
            // Leaderboard entries carry only ids and scores, so names, company, title and icon are
            // copied from the participant table. Entries without a matching participant keep their
            // own values.
            foreach (var lbp in leaderboardParticipants)
            {
                var participant = allParticipants.Where(x => x.Id == lbp.ParticipantId).ToList().FirstOrDefault();
                if (participant != null)
                {
                    lbp.FirstName = participant.FirstName;
                    lbp.LastName = participant.LastName;
                    lbp.Company = participant.Company;
                    lbp.Title = participant.Title;
                    lbp.IconUrl = participant.IconUrl;
                }
            }

            GamificationlistAdapter = new GamificationParticipantListAdapter(leaderboardParticipants, _currentEventInfo);
            gamificationRecyclerView.SetAdapter(GamificationlistAdapter);
            GamificationlistAdapter.NotifyDataSetChanged();
            gamificationRecyclerView.AddItemDecoration(new EventApp.Adapter.Common.MyRecyclerViewItemDecoration(this, Resource.Drawable.abc_list_selector_holo_light));
            gamificationRecyclerView.ImportantForAccessibility = ImportantForAccessibility.No;
            // The click position is an index into leaderboardParticipants, which is the list the
            // adapter was built from.
            GamificationlistAdapter.ItemClick += (sender, e) =>
            {
                var intentParticipant = new Intent(this, typeof(LeaderBoardParticipantActivity));
                AddValueInIntent(intentParticipant);
                intentParticipant.PutExtra("ParticipantId", leaderboardParticipants.ElementAt(e).ParticipantId);
                StartActivity(intentParticipant);
                OverridePendingTransition(Resource.Animation.slide_up_animation, Resource.Animation.slide_up_animation_exit);
            };
            txtupperheader.SetTextColor(Android.Graphics.Color.Black);
            txtparticipantRankheader.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
            txtparticipantRankheader.Text = Resources.GetString(Resource.String.rank);
            txtparticipantRankheader.SetTextColor(Color.ParseColor("#C6C6C6"));
            txtparticipantPointsheader.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
            txtparticipantPointsheader.Text = Resources.GetString(Resource.String.points);
            txtparticipantPointsheader.SetTextColor(Color.ParseColor("#C6C6C6"));
            txtparticipantScore.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
            // The "0,0" format adds group separators, so 1234567 becomes "1,234,567"; it also pads
            // to two digits, so 7 becomes "07".
            txtparticipantScore.Text = myPoints.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture);
            txtparticipantScore.SetTextColor(Util.GetColorEx(this, Resource.Color.activeIconColor));
            txtparticipantRank.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
            txtparticipantRank.Text = myRank.ToString();
            txtparticipantRank.SetTextColor(Util.GetColorEx(this, Resource.Color.activeIconColor));

            // Nothing at all yet, with no rank, no points and no entries: dashes and a plain
            // message in place of the list.
            if (myRank == 0 && myPoints == 0 && leaderboardParticipants.Count == 0)
            {
                txtparticipantScore.Text = "-";
                txtparticipantRank.Text = "-";
                gamificationRecyclerView.Visibility = ViewStates.Gone;
                linearmiddlelayout.Visibility = ViewStates.Visible;
                txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtheader.Text = Resources.GetString(Resource.String.leaderboard_message_2);
            }
            else if (myRank == 0 && myPoints > 0 && leaderboardParticipants.Count == 0)
            {
                txtparticipantScore.Text = myPoints.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture);
                txtparticipantRank.Text = "-";
                gamificationRecyclerView.Visibility = ViewStates.Gone;
                linearmiddlelayout.Visibility = ViewStates.Visible;
                string completeString = Resources.GetString(Resource.String.leaderboard_message_4);
                string textoToFindAndFormat = Resources.GetString(Resource.String.log_in_label_2);
                var i = completeString.IndexOf(textoToFindAndFormat);
                var length = textoToFindAndFormat.Length;
                var j = i + length;

                SpannableStringBuilder objSpannableString = SpannableStringBuilder.ValueOf(completeString);
                MyClickableSpan linkSpan = new MyClickableSpan();
                linkSpan.Click += (View v) =>
                {

                    if (Networking.IsNetworkAvailable(this))
                    {
                        CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait));
                        var profileIntent = new Intent(this, typeof(ProfileListActivity));
                        AddValueInIntent(profileIntent);
                        profileIntent.PutExtra("needbackpress", true);
                        StartActivityForResult(profileIntent, PROFILE_UPDATE_REQUESTCODE);
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.check_network), ToastLength.Short).Show();
                    }
                };

                txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                objSpannableString.SetSpan(linkSpan, i, j, SpanTypes.ExclusiveExclusive);
                txtheader.TextFormatted = objSpannableString;
                txtheader.MovementMethod = LinkMovementMethod.Instance;
            }
            else if (myRank > 0 && leaderboardParticipants.Count == 1 && _myParticipantInfo != null && _myParticipantInfo.Id == leaderboardParticipants[0].ParticipantId)
            {
                txtparticipantScore.Text = myPoints.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture);
                txtparticipantRank.Text = myRank.ToString();
                gamificationRecyclerView.Visibility = ViewStates.Gone;
                linearmiddlelayout.Visibility = ViewStates.Visible;
                txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtheader.Text = Resources.GetString(Resource.String.leaderboard_message_1);

            }
            else if (leaderboardParticipants.Count > 0 && myPoints == 0)
            {
                txtparticipantScore.Text = "-";
                txtparticipantRank.Text = "-";
                linearupperlayout.Visibility = ViewStates.Visible;
                txtupperheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtupperheader.Text = Resources.GetString(Resource.String.leaderboard_message_3);
            }
            else if (myPoints > 0 && _myParticipantInfo != null && !_myParticipantInfo.FirstName.IsValidString() && !_myParticipantInfo.LastName.IsValidString() && leaderboardParticipants.Count > 0)
            {
                string completeString = Resources.GetString(Resource.String.leaderboard_message_5);
                string textoToFindAndFormat = Resources.GetString(Resource.String.log_in_label_2);
                var i = completeString.IndexOf(textoToFindAndFormat);
                var length = textoToFindAndFormat.Length;
                var j = i + length;

                SpannableStringBuilder objSpannableString = SpannableStringBuilder.ValueOf(completeString);
                MyClickableSpan linkSpan = new MyClickableSpan();
                linkSpan.Click += (View v) =>
                {
                    if (Networking.IsNetworkAvailable(this))
                    {
                        CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait));
                        var profileIntent = new Intent(this, typeof(ProfileListActivity));
                        AddValueInIntent(profileIntent);
                        profileIntent.PutExtra("needbackpress", true);
                        StartActivityForResult(profileIntent, PROFILE_UPDATE_REQUESTCODE);
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.check_network), ToastLength.Short).Show();
                    }
                };

                objSpannableString.SetSpan(linkSpan, i, j, SpanTypes.ExclusiveExclusive);
                txtupperheader.TextFormatted = objSpannableString;
                txtupperheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtupperheader.MovementMethod = LinkMovementMethod.Instance;
                txtparticipantRank.Text = "-";
                txtparticipantScore.Text = myPoints.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture);
                linearupperlayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Opens the profile screen from the create or edit link; PROFILE_UPDATED_NEW_REQUESTCODE
        /// makes OnActivityResult reload the lists on OK.
        /// </summary>
        void ClickableSpanClick(View obj)
        {
            var profileIntent = new Intent(this, typeof(ProfileListActivity));
            AddValueInIntent(profileIntent);
            profileIntent.PutExtra("needbackpress", true);
            StartActivityForResult(profileIntent, PROFILE_UPDATED_NEW_REQUESTCODE);
        }
        protected override void OnSaveInstanceState(Bundle state)
        {
            base.OnSaveInstanceState(state);
            // Keeps the main list's scroll position in the static field so getDataonResume can
            // restore it.
            mListState = StickListHeaderListView.OnSaveInstanceState();
        }
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                // Only returning from a detail screen triggers a refresh, since a participant may
                // have been marked or unmarked as a favourite there. Exceptions are swallowed.
                if (ComeFromBack)
                {
                    getDataonResume();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Recounts favourites on a worker thread and writes the label on the UI thread, reloads
        /// the profile link, and restores the saved scroll position once.
        /// </summary>
        public void getDataonResume()
        {
            Task.Run(() =>
            {
                var count = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetFavoriteParticipantsCount(_eventId);
                RunOnUiThread(() =>
                {
                    FavoritesBtn.Text = string.Format("{0} ({1})", Resources.GetString(Resource.String.favorite_button_label), count);
                });
            });
            SetProfileUI();
            if (mListState != null)
            {
                StickListHeaderListView.OnRestoreInstanceState(mListState);
            }
            mListState = null;
        }
        /// <summary>
        /// Rebuilds the lists from the local database after a sync or a profile change. On the All
        /// tab the search rows are rebuilt as well, and on every tab the main adapter follows the
        /// current filter mode and the favourites count is rewritten.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            try
            {
                if (CurrentBtnId == 1)
                {
                    emptyList.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Attendees).IsValidString()
                        ? Resources.GetString(Resource.String.custom_participants_no_match) : Resources.GetString(Resource.String.participants_no_match);
                    // Reloading the search rows here keeps the search results in step with the
                    // newly synced participants.
                    PopulateSearchTableItems();
                    // The search adapter holds a copy of the rows, so it is made again from the synced ones.
                    ParticipantSearchListingAdapter = new ParticipantListSearchAdapter(this, Resource.Layout.participant_list, SearchTableItems.ToArray(), _currentEventInfo.CustomBrandingTheme);
                    searchedParticipantListView.Adapter = ParticipantSearchListingAdapter;
                }
                // Any mode other than "1" counts as an applied interest filter.
                var interestFilterApplied = filterChoose != "1" ? true : false;
                initializeAdapter(interestFilterApplied);
                FavoritesBtn.Text = string.Format("{0} ({1})", Resources.GetString(Resource.String.favorite_button_label), ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId, true).Result.Count);

                // Content descriptions mirror the visible text so screen readers read the current
                // values.
                emptyList.ContentDescription = emptyList.Text;
                FavoritesBtn.ContentDescription = FavoritesBtn.Text;
            }
            catch (Exception ex) { ex.Print(); }
        }
        /// <summary>
        /// Rebuilds SearchTableItems from the database, replacing missing names, company, icon and
        /// title with empty strings so the search adapter can compare and show them. An exception
        /// stops the loop and leaves the rows built so far.
        /// </summary>
        private void PopulateSearchTableItems()
        {
            try
            {
                SearchListItems = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId, false).Result;
                SearchTableItems.Clear();
                for (int i = 0; i < SearchListItems.Count; i++)
                {
                    SearchTableItems.Add(new ParticipantBaseClass()
                    {
                        FirstName = SearchListItems[i].FirstName.IsValidString() ? SearchListItems[i].FirstName : string.Empty,
                        LastName = SearchListItems[i].LastName.IsValidString() ? SearchListItems[i].LastName : string.Empty,
                        ParticipantId = SearchListItems[i].Id,
                        Company = SearchListItems[i].Company.IsValidString() ? SearchListItems[i].Company : string.Empty,
                        IconUrl = SearchListItems[i].IconUrl.IsValidString() ? SearchListItems[i].IconUrl : string.Empty,
                        Title = SearchListItems[i].Title.IsValidString() ? SearchListItems[i].Title : string.Empty
                    });
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Syncs participants and then the user's state from the server, and afterwards rebuilds
        /// the lists on the UI thread. The profile link is disabled while the sync runs. When
        /// offline, a toast is shown and the lists are built from local data right away.
        /// </summary>
        public void AddValuesToDatabase()
        {
            addOrEditProfile.Enabled = false;
            addOrEditProfile.Clickable = false;
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            // Uses the user's participant id, so _myParticipantInfo must be set; a
                            // null value throws inside the task and ends in the catch below, which
                            // still renders local data.
                            var responseTask = ParticipantsAPI.GetInstance(Util.DBManagerParams).GetParticipants(_authToken, _eventId, _myParticipantInfo.Id);
                            await responseTask;
                            if (responseTask.IsCompleted)
                            {
                                // The user's state entity for this event is fetched after the
                                // participant list and before the lists are rebuilt.
                                await new StateManager(new StateManagerParams(new UserStateLocalDB(), EventApp.Core.AppSettings.Current.StateManagementUrl, "YOUR_LICENSE_KEY")).GetStateEntityFromServer(_authToken, _eventId);
                                RunOnUiThread(() =>
                                {
                                    SetValuesFromDatabase();
                                    addOrEditProfile.Enabled = true;
                                    addOrEditProfile.Clickable = true;
                                    CustomAndHudDialog.Shared.Dismiss();
                                });
                            }
                            else
                            {
                                // This branch shows a retry dialog that calls HandleService with
                                // the user's choice.
                                RunOnUiThread(() =>
                                {
                                    if (isRefresh)
                                    {
                                        swiperefresh.Refreshing = false;
                                    }
                                    CustomAndHudDialog.Shared.Dismiss();
                                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
                                });
                            }
                        }
                        catch (Exception ex)
                        { ex.Print(); RunOnUiThread(() => { if (isRefresh) swiperefresh.Refreshing = false; addOrEditProfile.Enabled = true; addOrEditProfile.Clickable = true; SetValuesFromDatabase(); CustomAndHudDialog.Shared.Dismiss(); }); }
                    });
                    // The leaderboard is fetched in parallel and not awaited, so the leaderboard
                    // tab may still show older local data until it is refreshed.
                    if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                    {
                        _ = Task.Run(async () =>
                        {
                            await GamificationAPI.GetInstance(Util.DBManagerParams).GetEventLeaderboard(_authToken, _eventId);
                        });
                    }
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.check_network), ToastLength.Short).Show();
                    addOrEditProfile.Enabled = true;
                    addOrEditProfile.Clickable = true;
                    SetValuesFromDatabase();
                }
            }
            catch (Exception ex)
            {
                if (isRefresh) swiperefresh.Refreshing = false;
                addOrEditProfile.Enabled = true;
                addOrEditProfile.Clickable = true;
                ex.Print();
            }
        }

        /// <summary>
        /// Callback of the retry dialog: true repeats the whole sync, false leaves the screen as it
        /// is.
        /// </summary>
        public void HandleService(bool isClick)
        {
            if (isClick)
                AddValuesToDatabase();
        }

        /// <summary>
        /// Builds the main list adapter for the current tab. Favourites (5) reads favourite
        /// participants. Otherwise the filtered rows are used when a filter is applied or
        /// FilterListItems is non-empty, else all participants. Example: with the flag false but
        /// FilterListItems holding 3 rows, those 3 rows are shown.
        /// </summary>
        private void initializeAdapter(bool interestFilterApplied = false)
        {
            try
            {
                if (CurrentBtnId == 5)
                {
                    emptyList.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Attendees).IsValidString()
                        ? Resources.GetString(Resource.String.custom_favourites_participants_no_match) : Resources.GetString(Resource.String.favourites_participants_no_match);
                    List<Participant> list = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_currentEventInfo.Id, true).Result;
                    ParticipantMainListingAdapter = new ParticipantListAdapter(_currentEventInfo, list);
                    StickListHeaderListView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                    if (ParticipantMainListingAdapter.IsEmpty)
                    {
                        StickListHeaderListView.Visibility = ViewStates.Gone;
                        emptyList.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    emptyList.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Attendees).IsValidString()
                        ? Resources.GetString(Resource.String.custom_participants_no_match) : Resources.GetString(Resource.String.participants_no_match);
                    if (interestFilterApplied)
                    {
                        ParticipantMainListingAdapter = new ParticipantListAdapter(_currentEventInfo, FilterListItems);
                    }
                    else
                    {
                        List<Participant> allParticipants = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_currentEventInfo.Id, false).Result;
                        ParticipantMainListingAdapter = FilterListItems.Count > 0 ? new ParticipantListAdapter(_currentEventInfo, FilterListItems) : new ParticipantListAdapter(_currentEventInfo, allParticipants);
                    }

                    // While search text is present, the search result list stays in front and the
                    // main list is rebuilt behind it.
                    if (editSearch.Text.IsValidString())
                    {
                        searchedParticipantListView.Visibility = ViewStates.Visible;
                        StickListHeaderListView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        StickListHeaderListView.Visibility = ViewStates.Visible;
                        emptyList.Visibility = ViewStates.Gone;
                        // An empty adapter swaps the list for the no-match text, which was chosen
                        // above depending on whether a custom attendee name exists.
                        if (ParticipantMainListingAdapter.IsEmpty)
                        {
                            StickListHeaderListView.Visibility = ViewStates.Gone;
                            emptyList.Visibility = ViewStates.Visible;
                        }

                    }
                }

                emptyList.ContentDescription = emptyList.Text;
                StickListHeaderListView.Adapter = ParticipantMainListingAdapter;
                ParticipantMainListingAdapter.NotifyDataSetChanged();
                // Ends a pull-to-refresh, since this method is the final step of the sync path.
                if (isRefresh) swiperefresh.Refreshing = false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error: " + e.Message);
            }
        }
        /// <summary>
        /// Opens the detail slider for the tapped row. The adapter item wraps the participant, so
        /// the Participant is read through the item's "Instance" property by reflection. Any
        /// exception, such as a header row without that property, is swallowed and nothing opens.
        /// </summary>
        protected void OnMainListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                var item = ParticipantMainListingAdapter.GetItem(e.Position);
                var instancProp = item.GetType().GetProperty("Instance");
                var participant = instancProp == null ? null : instancProp.GetValue(item, null) as Participant;
                var intent = new Intent(this, typeof(ParticipantDetailsSlideActivity));

                Util.PutObject(intent, "applicationInfo", _applicationInfo);
                Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                intent.PutExtra("_appId", _appId);
                intent.PutExtra("_eventId", _eventId);
                intent.PutExtra("_authToken", _authToken);
                intent.PutExtra("IndexId", e.Position);
                intent.PutExtra("ParticipantId", participant.Id);
                // "WithOutSearch" and "IndexId" tell the detail screen which list the index
                // belongs to.
                intent.PutExtra("SlideType", "WithOutSearch");
                // Makes OnResume refresh the favourites count after returning.
                ComeFromBack = true;
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.slide_up_animation, Resource.Animation.slide_up_animation_exit);
            }
            catch (Exception) { }
        }
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // MatchItems holds only the current search matches, so the tapped position maps to
                // the right participant even after filtering.
                var id = ParticipantSearchListingAdapter.MatchItems[e.Position].ParticipantId;
                var intent = new Intent(this, typeof(ParticipantDetailsSlideActivity));
                Util.PutObject(intent, "applicationInfo", _applicationInfo);
                Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                intent.PutExtra("_appId", _appId);
                intent.PutExtra("_eventId", _eventId);
                intent.PutExtra("_authToken", _authToken);
                intent.PutExtra("IndexId", e.Position.ToString());
                intent.PutExtra("ParticipantId", id);
                intent.PutExtra("SlideType", "WithSearch");
                ComeFromBack = true;
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.slide_up_animation, Resource.Animation.slide_up_animation_exit);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Empty text resets the search and shows the main list; any other text shows the search
        /// list and filters it with the trimmed text.
        /// </summary>
        public void SearchHandleClick(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!e.Text.ToString().IsValidString())
                {
                    ParticipantSearchListingAdapter.ResetSearch();
                    searchedParticipantListView.Visibility = ViewStates.Gone;
                    StickListHeaderListView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                }
                else
                {
                    searchedParticipantListView.Visibility = ViewStates.Visible;
                    StickListHeaderListView.Visibility = ViewStates.Gone;
                    ParticipantSearchListingAdapter.Filter.InvokeFilter(e.Text.ToString().Trim());
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Marks the sync as a pull-to-refresh so that its completion paths stop the spinner.
        /// </summary>
        void HandleRefresh(object sender, EventArgs e)
        {
            isRefresh = true;
            AddValuesToDatabase();
        }
        /// <summary>
        /// Switches tabs: recolors the tab buttons, rebuilds the main list for the tab and shows or
        /// hides the search bar, filter bar, badge and leaderboard. Tab 6 only hides the list UI
        /// and adds the leaderboard. Any exception is shown as a toast.
        /// </summary>
        private void FormatButton(int BtnId)
        {
            try
            {
                isFavouritesOpen = false;
                // The favourites count is rewritten on every tab change, since favourites may have
                // changed in the meantime.
                FavoritesBtn.Text = string.Format("{0} ({1})", Resources.GetString(Resource.String.favorite_button_label), ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId, true).Result.Count.ToString());
                CurrentBtnId = BtnId;
                // All tab: the leaderboard view is removed and the filtered rows are used when
                // there are any, else all participants.
                if (BtnId == 1)
                {
                    RemoveLeaderBoardView();
                    if (IsLeaderBoardEnable)
                    {
                        LeaderboardbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                        LeaderboardBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                    }
                    AllBtn.SetTextColor(Android.Graphics.Color.White);
                    FavoritesBtnbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                    FavoritesBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                    segmentSeparator.Visibility = ViewStates.Visible;
                    if (Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        AllBtnbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    }
                    else
                    {
                        AllBtnbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    }
                    List<Participant> list = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_currentEventInfo.Id, false).Result;
                    ParticipantMainListingAdapter = FilterListItems.Count > 0 ? new ParticipantListAdapter(_currentEventInfo, FilterListItems) : new ParticipantListAdapter(_currentEventInfo, list);
                    StickListHeaderListView.Adapter = ParticipantMainListingAdapter;
                    ParticipantMainListingAdapter.NotifyDataSetChanged();
                    // filterOrSearch decides whether the search bar or the filter bar with its
                    // badge comes back.
                    if (filterOrSearch == "S")
                    {
                        rltSearchView.Visibility = ViewStates.Visible;
                        rltFilterView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        rltSearchView.Visibility = ViewStates.Gone;
                        rltFilterView.Visibility = ViewStates.Visible;
                        txtFilterIconRed.Visibility = ViewStates.Visible;
                        txtFilterCount.Visibility = ViewStates.Visible;
                    }
                    // The filter icon is hidden when the event has no interests or the first one
                    // has Id 0.
                    if (_allInterests.Count == 0 || _allInterests.FirstOrDefault().Id == 0)
                    {
                        txtFilterIcon.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        txtFilterIcon.Visibility = ViewStates.Visible;
                    }
                    emptyList.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Attendees).IsValidString()
                        ? Resources.GetString(Resource.String.custom_participants_no_match) : Resources.GetString(Resource.String.participants_no_match);

                    emptyList.ContentDescription = emptyList.Text;
                    //to handle edittext search and show no match found textview
                    if (!editSearch.Text.ToString().IsValidString() && filterOrSearch == "S")
                    {
                        StickListHeaderListView.Visibility = ViewStates.Visible;
                        emptyList.Visibility = ViewStates.Gone;
                        if (ParticipantMainListingAdapter.IsEmpty)
                        {
                            StickListHeaderListView.Visibility = ViewStates.Gone;
                            emptyList.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        searchedParticipantListView.Visibility = ViewStates.Visible;
                        StickListHeaderListView.Visibility = ViewStates.Gone;
                        // In filter mode the search list is hidden; the no-match text shows unless
                        // FilterListItems has rows, in which case the main list is shown.
                        if (filterOrSearch == "F")
                        {
                            searchedParticipantListView.Visibility = ViewStates.Gone;
                            emptyList.Visibility = ViewStates.Visible; //no match message
                            if (FilterListItems.Any())
                            {
                                emptyList.Visibility = ViewStates.Gone;
                                StickListHeaderListView.Visibility = ViewStates.Visible;
                            }
                        }
                    }
                }
                else if (BtnId == 5)
                {
                    isFavouritesOpen = true;
                    RemoveLeaderBoardView();
                    if (IsLeaderBoardEnable)
                    {
                        LeaderboardbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                        LeaderboardBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                    }
                    AllBtnbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                    AllBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                    FavoritesBtn.SetTextColor(Android.Graphics.Color.White);
                    segmentSeparator.Visibility = ViewStates.Visible;
                    if (Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        FavoritesBtnbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    }
                    else
                    {
                        FavoritesBtnbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    }
                    List<Participant> list = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_currentEventInfo.Id, true).Result;

                    ParticipantMainListingAdapter = new ParticipantListAdapter(_currentEventInfo, list);
                    StickListHeaderListView.Adapter = ParticipantMainListingAdapter;
                    ParticipantMainListingAdapter.NotifyDataSetChanged();
                    rltSearchView.Visibility = ViewStates.Gone;
                    txtFilterIcon.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Gone;
                    txtFilterIconRed.Visibility = ViewStates.Gone;
                    txtFilterCount.Visibility = ViewStates.Gone;

                    emptyList.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Attendees).IsValidString()
                        ? Resources.GetString(Resource.String.custom_favourites_participants_no_match) : Resources.GetString(Resource.String.favourites_participants_no_match);
                    emptyList.ContentDescription = emptyList.Text;
                    searchedParticipantListView.Visibility = ViewStates.Gone;
                    StickListHeaderListView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                    if (ParticipantMainListingAdapter.IsEmpty)
                    {
                        StickListHeaderListView.Visibility = ViewStates.Gone;
                        emptyList.Visibility = ViewStates.Visible;
                    }
                }
                else if (BtnId == 6)
                {
                    AllBtnbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                    AllBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                    FavoritesBtnbackgroundGradient.SetColor((int)Util.GetColorEx(this, Resource.Color.labelTextColorGray));
                    FavoritesBtn.SetTextColor(Util.GetColorEx(this, Resource.Color.labelTextColor));
                    LeaderboardBtn.SetTextColor(Android.Graphics.Color.White);
                    if (Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        LeaderboardbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    }
                    else
                    {
                        LeaderboardbackgroundGradient.SetColor((int)Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    }

                    rltSearchView.Visibility = ViewStates.Gone;
                    txtFilterIcon.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Gone;
                    txtFilterIconRed.Visibility = ViewStates.Gone;
                    txtFilterCount.Visibility = ViewStates.Gone;
                    StickListHeaderListView.Visibility = ViewStates.Gone;
                    addOrEditProfile.Visibility = ViewStates.Gone;
                    emptyList.Visibility = ViewStates.Gone;
                    linearLayoutbottom.Visibility = ViewStates.Gone;
                    searchedParticipantListView.Visibility = ViewStates.Gone;
                    AddLeaderBoardView();
                }

            }
            catch (System.Exception e)
            {
                global::Android.Widget.Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Inflates the leaderboard layout, binds its widgets to the fields, fills it with
        /// SetGamificationView and adds it to mFrameMain. isLeaderBoardShown makes repeated calls
        /// do nothing until RemoveLeaderBoardView or OnActivityResult resets it.
        /// </summary>
        private void AddLeaderBoardView()
        {
            try
            {
                if (isLeaderBoardShown)
                {
                    return;
                }
                LeaderBoardView = LayoutInflater.Inflate(Resource.Layout.LeaderBoardView, null, false);
                var linearLeaderboardView = (View)LeaderBoardView.FindViewById<LinearLayout>(Resource.Id.linearLeaderboardView);
                var txtCrownifal = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtCrownifal);
                var txtArrowRight = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtArrowRight);
                // These fields must be bound before SetGamificationView runs, because it writes
                // into them.
                txtparticipantScore = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtparticipantScore);
                txtparticipantRankheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtparticipantRankheader);
                txtparticipantPointsheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtparticipantPointsheader);
                txtparticipantRank = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtparticipantRank);
                txtheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtheader);
                gamificationRecyclerView = LeaderBoardView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.list);
                linearmiddlelayout = LeaderBoardView.FindViewById<LinearLayout>(Resource.Id.linearmiddlelayout);
                linearupperlayout = LeaderBoardView.FindViewById<LinearLayout>(Resource.Id.linearupperlayout);
                txtupperheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtupperheader);
                gamificationrefresher = LeaderBoardView.FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.gamificationrefresher);

                gamificationrefresher.Refresh += HandleGamificationRefresh;
                StickListHeaderListView.Visibility = ViewStates.Gone;
                SetGamificationView();


                // Glyph codes drawn through the FontAwesome typeface.
                txtCrownifal.Text = "\uF091";
                txtCrownifal.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtCrownifal.SetTextColor(Color.ParseColor("#C6C6C6"));

                txtArrowRight.Text = "\uF138";
                txtArrowRight.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtArrowRight.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                // On a dark branding background the arrow uses the background color, as the
                // selected tab does.
                if (Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                {
                    txtArrowRight.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                }

                // Removing the handler before adding it keeps it attached exactly once.
                linearLeaderboardView.Click -= LinearLeaderboardView_Click;
                linearLeaderboardView.Click += LinearLeaderboardView_Click;

                txtupperheader.SetTextColor(Android.Graphics.Color.Black);
                mFrameMain.AddView(LeaderBoardView);
                isLeaderBoardShown = true;


            }
            catch (System.Exception ex)
            {

                System.Console.WriteLine("Exception", ex);
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                // After a profile update from the leaderboard, the view is removed and the flag
                // cleared so AddLeaderBoardView builds it again with the new profile data; the
                // guard would otherwise return early.
                if (requestCode == PROFILE_UPDATE_REQUESTCODE)
                {
                    if (resultCode == Result.Ok)
                    {
                        mFrameMain.RemoveView(LeaderBoardView);
                        isLeaderBoardShown = false;
                        AddLeaderBoardView();
                    }
                }
                else if (requestCode == PROFILE_UPDATED_NEW_REQUESTCODE)
                {
                    if (resultCode == Result.Ok)
                    {
                        SetValuesFromDatabase();
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception", ex);
            }
            // The base call runs after this handling, even when the handling threw.
            base.OnActivityResult(requestCode, resultCode, data);
        }
        /// <summary>
        /// Opens the user's points screen, passing the participant, app and event as JSON strings.
        /// </summary>
        private void LinearLeaderboardView_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MyPointViewActivity));
            intent.PutExtra("AppId", _appId);
            intent.PutExtra("AuthToken", _authToken);
            intent.PutExtra("EventId", _eventId);
            intent.PutExtra("ParticipantInfo", JsonConvert.SerializeObject(_myParticipantInfo));
            intent.PutExtra("ApplicationInfoJson", JsonConvert.SerializeObject(_applicationInfo));
            intent.PutExtra("CurrentEventInfoJson", JsonConvert.SerializeObject(_currentEventInfo));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.slide_up_animation, Resource.Animation.slide_up_animation_exit);
        }
        /// <summary>
        /// Takes the leaderboard view out of the frame when it is enabled and shown, and brings
        /// back the ad area and the profile link. The filter bar is hidden here, and the All tab
        /// shows it again if filter mode is active.
        /// </summary>
        private void RemoveLeaderBoardView()
        {
            if (IsLeaderBoardEnable)
            {
                if (LeaderBoardView != null && isLeaderBoardShown)
                {
                    mFrameMain.RemoveView(LeaderBoardView);
                }
            }
            rltFilterView.Visibility = ViewStates.Gone;
            isLeaderBoardShown = false;
            // The ad area is hidden when Utils.getRandom returns a negative number for the event's
            // ad count.
            int number = EventApp.Core.Utils.getRandom(RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecords<EventAdvertisements>(x => x.EventId == _eventId).Result.Count);
            try
            {
                linearLayoutbottom.Visibility = number < 0 ? ViewStates.Gone : ViewStates.Visible;
                addOrEditProfile.Visibility = ViewStates.Visible;
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Runs only for events with messaging enabled; syncs the local blocked flag of chat
        /// participants with the server's block list on a worker thread.
        /// </summary>
        private void UpdteChatBlockedParticipants()
        {
            if (_currentEventInfo.EnableMessaging)
            {
                _ = Task.Run(async () =>
                {
                    // Once the server's block list has arrived, every known chat participant is
                    // first set to unblocked, and then only the server's block list is set back
                    // to blocked. This way an unblock made elsewhere is picked up. Between the
                    // two steps, all local participants read as unblocked.

                    ChatBlockedParticipantsResponse response = await ChatAPIClient.Instance.ListBlockedParticipants(_authToken, _myParticipantInfo.Id);
                    // A null response leaves every local blocked flag unchanged.
                    if (response != null)
                    {
                        List<ChatParticipant> chatParticipants = ChatSQLClient.getInstance().ListChatParticipants();
                        if (chatParticipants != null && chatParticipants.Any())
                        {
                            foreach (var chatParticipant in chatParticipants)
                            {
                                chatParticipant.Blocked = false;
                                ChatSQLClient.getInstance().UpdateChatParticipant(chatParticipant);
                            }
                        }
                        if (response.ListOfChatBlocks?.Any() == true)
                        {
                            foreach (var block in response.ListOfChatBlocks)
                            {
                                ChatParticipant participant = ChatSQLClient.getInstance().GetChatParticipantById(block.BlockedParticipantId);
                                if (participant != null)
                                {
                                    participant.Blocked = true;
                                    ChatSQLClient.getInstance().UpdateChatParticipant(participant);
                                }
                                else
                                {
                                    // A blocked id without a local chat participant is saved as a
                                    // new row holding only the id and the blocked flag, so the
                                    // block applies once that participant appears.
                                    ChatParticipant aChatParticipant = new ChatParticipant();
                                    aChatParticipant.Id = block.BlockedParticipantId;
                                    aChatParticipant.Blocked = true;
                                    ChatSQLClient.getInstance().SaveChatParticipant(aChatParticipant);
                                }
                            }
                        }
                    }
                });
            }
        }
    }

}
