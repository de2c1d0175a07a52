/*
 * Wraps every screen derived from it in a side navigation drawer and keeps the drawer's menu,
 * header and footer in step with the current app, event and participant. SetContentView puts the
 * subclass layout inside the drawer and finds the drawer views. On the first load it reads context
 * from secure storage and local databases, then opens the drawer and builds the menu through
 * Menu_Open. Each drawer opening runs checkDataonRefreshMenu, which may start a one-shot timer
 * whose CheckTimer fetches the event and rebuilds the menu. Menu clicks pass the context on as
 * intent extras through AddValueInIntent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Extensions;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Snackbar;
using Ixvovik.Android.Activity;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.Install.Model;
using EventApp.Core;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Ixvovik.Android.Modules.Chat.Views;
using TimeZoneHelper = EventApp.Core.HelperClasses.TimeZoneHelper;
using VirtualMeetingStatusHelper = EventApp.Core.HelperClasses.VirtualMeetingStatusHelper;


namespace EventApp
{
    /// <summary>
    /// Subclasses get the drawer by calling SetContentView with their own layout. Most state lives
    /// in instance fields that drawer callbacks, menu clicks and Task.Run work all read and write,
    /// so each reader sees whatever value was stored last, whichever thread stored it.
    /// </summary>
    [Activity(Label = "",
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/Theme.MyMaterialAppTheme",
        Exported = false)]
    public class DrawerBaseActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// Filled by addPinFolders from the local event database. HandlePinFolderClick looks up a
        /// tapped folder here by its id, so a folder row only works after the call that inserted it
        /// into the menu has also loaded this list.
        /// </summary>
        List<PinnedFolder> pinnedFolders = new List<PinnedFolder>();
        /// <summary>
        /// The full menu before filtering. SetMenuItemData replaces it with the fixed entries,
        /// addPinFolders inserts folders into it, and checkedVisibiltyOfMenuItems sets titles,
        /// icons and visibility on its items in place.
        /// </summary>
        List<MenuItem> menuItems = new List<MenuItem>();
        public RenleDex.Standard.Model.CustomBranding customBranding;

        /// <summary>
        /// The en-US date format used both to write and to parse the stored refresh times, so their
        /// text round-trips whatever the current culture is.
        /// </summary>
        System.Globalization.DateTimeFormatInfo fmt;
        /// <summary>
        /// Parsed stored times and the current time, all at minute precision.
        /// checkDataonRefreshMenu compares them to decide on a five-minute refresh and a ten-minute
        /// event-code check.
        /// </summary>
        DateTime LastLongRefreshMenuTime;
        DateTime LastRefreshMenuTime;
        DateTime CurrentTime;

        /// <summary>
        /// Static, so one pending refresh timer is shared by every instance of this activity and
        /// its subclasses. checkDataonRefreshMenu creates a new one only when none exists or the
        /// last one has stopped, and the change-event link stops it.
        /// </summary>
        public static System.Timers.Timer runoncet1 = null;
        public DrawerLayout drawerLayout;
        RecyclerView recyclerView; 
        MenuAdapter adapter;
        NestedScrollView navMenuParent;
        FrameLayout container;
        View TopSepratorLine, BottomSepratorLine;
        /// <summary>
        /// Context of the signed-in app, event and participant. These fields are filled either from
        /// the intent extras written by AddValueInIntent or from secure storage and the local
        /// databases, and every screen opened from the menu receives them again the same way.
        /// </summary>
        public int _eventId;
        /// <summary>
        /// Zero means not yet known. GetValuesFromIntentOrPrefsAsync treats an intent value above
        /// zero as a sign that the caller passed the full set of extras, and CheckTimer stops when
        /// the value is below one.
        /// </summary>
        public int _appId = 0;
        public int participantId;
        public RenleDex.Standard.Model.ApplicationInformation _applicationInfo;
        public string _authToken;
        public string eventCode;
        public RenleDex.Standard.Model.AllEvents _currentEventInfo;
        public RenleDex.Standard.Model.Participant _myParticipantInfo;
        protected string _participantGroups;
        TextView eventLocation, eventDates, eventTitle, txtIconProfile, mTxtCalenderIcon, changeEventIcon, changeEventTitle, txtcheckedIn, txtcheckedInIcon, txtIconChat, txtLiscenceDetail, txtIconChatCounter;
        ImageView imgLogoIcon, eventImage, iconProfile, PoweredByImage;
        LinearLayout checkedInParent, menuparent;
        /// <summary>
        /// The visible subset that the adapter shows. Adapter_ItemClick indexes this list by
        /// adapter position, so it must be replaced together with adapter.updateList, as Menu_Open
        /// does, or a tap would open the wrong entry.
        /// </summary>
        List<MenuItem> enabledItemList = new List<MenuItem>();
        ConstraintLayout headerParentView, eventHeader;
        ConstraintLayout menuFooter;
        /// <summary>
        /// When a web page's code is scanned ("OnWebScanSuccess"), FormsEntryActivity closes and sets
        /// a static flag. The message that the page is signed in is shown once here when the drawer
        /// screen comes back, and then the flag is cleared.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (Util.IsShowOkDialogOnScannerClose)
            {
                ShowOkDialog(this.Resources.GetString(Resource.String.item_not_scanned));
                Util.IsShowOkDialogOnScannerClose = false;
            }
        }
        /// <summary>
        /// Request codes passed to RequestPermissions and matched in OnRequestPermissionsResult.
        /// Each must stay distinct from the others so that the matching follow-up screen opens
        /// after the user answers.
        /// </summary>
        private const int CHECK_IN_REQUEST = 3;

        /// <summary>
        /// Replaces the normal content view. The base drawer layout is inflated first and the
        /// subclass layout is inflated into its activity_container frame, so subclasses still find
        /// their own views while the drawer wraps them. Being async void, the method returns to the
        /// caller at its first await, and the rest of the set-up runs later on the UI thread.
        /// </summary>
        public override async void SetContentView(int layoutResID)
        {
            View drawerView = LayoutInflater.Inflate(Resource.Layout.activity_drawer_base, null);
            drawerLayout = drawerView.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            container = drawerView.FindViewById<FrameLayout>(Resource.Id.activity_container);
            // With attachToRoot set to true, the inflated subclass layout becomes a child of the
            // container at once, and no separate AddView call is needed.
            LayoutInflater.Inflate(layoutResID, container, true);
            drawerLayout.SetScrimColor(new Android.Graphics.Color(Android.Resource.Color.Transparent));

            drawerView.Elevation = 3;

            // Only the wrapping drawer view is handed to the base class. Passing layoutResID here
            // instead would replace the drawer with the bare subclass layout.
            base.SetContentView(drawerView);

            // The drawer views are found before the first await: SetContentView is async void, so
            // the subclass's OnCreate goes on at that await and may open the menu, which uses them.
            initViews();

            // On the first menu load, and again after the change-event link sets the flag, context
            // is read from storage before the drawer is shown. Later calls skip the read here.
            if (Utils.FirstTimeMenuLoad)
            {
                await GetValuesFromPrefsAsync();
            }

            RunOnUiThread(() =>
            {
                // The flag is tested again inside the UI callback and cleared in the same step
                // that opens the drawer and runs Menu_Open, so the automatic opening happens once
                // for each time the flag is set.
                if (Utils.FirstTimeMenuLoad)
                {
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    Utils.FirstTimeMenuLoad = false;
                    Menu_Open();
                }
                // Opening the drawer triggers checkDataonRefreshMenu, which is where the periodic
                // refresh checks start. The slide callback moves the content frame by drawer width
                // times offset. With an 800-pixel drawer half open (offset 0.5), the content
                // shifts 400 pixels right and follows the drawer's edge.
                drawerLayout.AddDrawerListener(new DrawerListener(
             drawerView => { checkDataonRefreshMenu(); },
             drawerView => { Android.Util.Log.Debug("Drawer", "Closed"); },
             (drawerView, offset) =>
             {
                 container.TranslationX = drawerView.Width * offset;
                 Android.Util.Log.Debug("Drawer", $"Sliding... offset: {offset}");
             },
             state => { Android.Util.Log.Debug("Drawer", $"State Changed: {state}"); }
         ));
            });
        }
        /// <summary>
        /// The caller's standard extras (AddValueInIntent) when it passed them, else the stored
        /// values.
        /// </summary>
        protected async Task GetValuesFromIntentOrPrefsAsync()
        {
            // The assignment inside the test stores the intent's app id. A missing extra gives 0,
            // and then every field comes from storage instead. The keys read here are the ones
            // AddValueInIntent writes. This branch sets neither eventCode nor customBranding;
            // settingMenuHeader later takes the branding from _currentEventInfo when it is null.
            if ((_appId = Intent.GetIntExtra("_appId", 0)) > 0)
            {
                _eventId = Intent.GetIntExtra("_eventId", 0);
                participantId = Intent.GetIntExtra("participantId", 0);
                _participantGroups = Intent.GetStringExtra("participantGroups");
                _authToken = Intent.GetStringExtra("_authToken");
                // The objects come back through Util.GetObject under the same keys that
                // Util.PutObject used in AddValueInIntent.
                _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
                _currentEventInfo = Util.GetObject<AllEvents>(Intent, "_currentEventInfo");
                _myParticipantInfo = Util.GetObject<Participant>(Intent, "_myParticipantInfo");
            }
            else
            {
                await GetValuesFromPrefsAsync();
            }
        }

        private const int SCANNER_REQUEST = 7;
        /// <summary>
        /// Loads the context in dependency order. The app id keys the stored event id, token and
        /// participant id. The event record supplies eventCode and branding. The participant
        /// record's Id is needed for the participant-group string. Any exception stops the sequence
        /// and is only logged, so the fields after the failing step keep their earlier values.
        /// </summary>
        public async Task GetValuesFromPrefsAsync()
        {
            try
            {
                _appId = await SecureStorageWrapper.GetCurrentAppId();

                _eventId = await SecureStorageWrapper.GetEventId(_appId);

                _currentEventInfo = await EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId);

                eventCode = _currentEventInfo.EventCode;
                customBranding = _currentEventInfo.CustomBrandingTheme;

                _authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"));
                _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId);
                participantId = await SecureStorageWrapper.GetParticipantId(_appId);

                // GetMyParticipantInfo is synchronous, so it runs on the thread pool and is
                // awaited there rather than on the calling thread.
                _myParticipantInfo = await Task.Run(() => EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId));



                // The participant groups are kept as one string. It is passed unchanged to the
                // folder queries in HandlePinFolderClick and to every screen opened with
                // AddValueInIntent.
                _participantGroups = await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, _myParticipantInfo.Id);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetValuesFromPrefsAsync: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the fixed menu in display order. The ids are MenuItemClickType member names
        /// from ToString(), plus the literal "watch_live". The switches in
        /// checkedVisibiltyOfMenuItems and Adapter_ItemClick match on these exact strings, so
        /// renaming an enum member changes which case an item reaches. The titles and icons given
        /// here are overwritten for most entries when the list is filtered.
        /// </summary>
        public void SetMenuItemData()
        {
            // Assigning a new list drops any pinned folders inserted earlier. That is why
            // Menu_Open calls addPinFolders after this method.
            menuItems = new List<MenuItem>
            {
                new MenuItem { Id = MenuItemClickType.CheckIn.ToString(), Title = "Check In", Icon = "\uf029" },
                new MenuItem { Id = "watch_live", Title = "Watch Live", Icon = "\uf05b" },
                new MenuItem { Id = MenuItemClickType.ActivityFeed.ToString(), Title = "Activity Feed", Icon = "\uf1ea" },
                new MenuItem { Id = MenuItemClickType.Program.ToString(), Title = "Program", Icon = "\uf133" },
                new MenuItem { Id = MenuItemClickType.MyInformation.ToString(), Title = "My Information", Icon = "\uf05a" },
                new MenuItem { Id = MenuItemClickType.Information.ToString(), Title = "Information", Icon = "\uf05a" },
                new MenuItem { Id = MenuItemClickType.Dialogue.ToString(), Title = "Dialogue", Icon = "\uf27a" },
                new MenuItem { Id = MenuItemClickType.Participant.ToString(), Title = "Participant", Icon = "\uf0c0" },
                new MenuItem { Id = MenuItemClickType.MyTickets.ToString(), Title = "Ticket", Icon = "\uf029"},
                new MenuItem { Id = MenuItemClickType.Notes.ToString(), Title = "Notes", Icon = "\uf044" },
                new MenuItem { Id = MenuItemClickType.ImageGallery.ToString(), Title = "Image Gallery", Icon = "\uf03e" },
                new MenuItem { Id = MenuItemClickType.WebApp.ToString(), Title = "Web Access", Icon = "\uf108" },
                new MenuItem { Id = MenuItemClickType.Settings.ToString(), Title = "Settings", Icon = "\uf013" }
            };
            // If the adapter already exists, it gets the full, unfiltered list here. Menu_Open
            // later replaces it with the filtered list.
            RunOnUiThread(() =>
            {
                if (adapter != null)
                {
                    adapter.updateList(menuItems);
                }
            });

        }

        /// <summary>
        /// Inserts the event's pinned folders into menuItems directly after the Information entry,
        /// keeping folder order, but only when the event has Information enabled. Folder ids become
        /// the item ids as decimal strings. Adapter_ItemClick uses int.TryParse on these ids to
        /// tell a folder from a fixed entry.
        /// </summary>
        public void addPinFolders()
        {


            if (_currentEventInfo.EnableInformation)
            {

                // The async database query runs on the thread pool, and .Result blocks the caller
                // until it returns. The result also replaces the pinnedFolders field that
                // HandlePinFolderClick searches.
                pinnedFolders = Task.Run(async () => await EventSQLClient.GetInstance(Util.DBManagerParams).GetPinnedFoldersForEvent(_eventId)).Result;

                if (pinnedFolders != null && pinnedFolders.Any())
                {

                    // Find the index of the "Information" menu item
                    int helpIndex = menuItems.FindIndex(m => m.Id == "Information");

                    // Insert the pinnedFolders right below "Information" if the index is found
                    if (helpIndex != -1)
                    {
                        // insertIndex moves forward after each insert, so folders keep their
                        // order. With Information at index 5 and folders A and B, A goes to 6 and
                        // B to 7, and the entries that followed Information shift down by two.
                        int insertIndex = helpIndex + 1;

                        foreach (var folder in pinnedFolders)
                        {
                            var folderId = folder.Id.ToString();

                            // A folder whose id is already in the list is skipped, so running this
                            // twice on the same list adds no duplicates. If the list has no
                            // Information item, nothing is inserted at all.
                            if (!menuItems.Any(item => item.Id == folderId))
                            {
                                menuItems.Insert(insertIndex++, new MenuItem { Id = folderId, Title = folder.Name, Icon = folder.Icon });
                            }
                        }
                    }

                }
            }

        }
        /// <summary>
        /// Sets IsVisible, title and icon on every item in place, from the app and event switches,
        /// and returns a new list of the visible items. The input list keeps its hidden items.
        /// Where a custom title exists, GetBaseMenuName's non-null result wins over the localized
        /// resource string.
        /// </summary>
        private List<MenuItem> checkedVisibiltyOfMenuItems(List<MenuItem> menuItems)
        {

            foreach (var item in menuItems)
            {

                switch (item.Id)
                {
                    case "ActivityFeed":
                        // Activity Feed needs both the app-level and the event-level switch to be
                        // on.
                        item.IsVisible = _applicationInfo.EnableActivityFeed && _currentEventInfo.EnableActivityFeeds;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.SocialMenuTitleKey) ?? Resources.GetString(Resource.String.socialwall);
                        item.Icon = "\uf1ea";
                        break;
                    case "MyTickets":
                        item.IsVisible = _currentEventInfo.IsParticipantQRVisible;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.MyTicketsMenuTitleKey) ?? Resources.GetString(Resource.String.my_Tickets);
                        item.Icon = "\uf029";
                        break;
                    case "MyInformation":
                        item.IsVisible = _currentEventInfo.EnableMyExtraInformation;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.MyInformationMenuTitleKey) ?? Resources.GetString(Resource.String.my_information);
                        item.Icon = "\uf05a";
                        break;
                    case "Participant":
                        item.IsVisible = _currentEventInfo.EnableParticipantList;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ParticipantListMenuTitleKey) ?? Resources.GetString(Resource.String.participant_users);
                        item.Icon = "\uf0c0";
                        break;
                    case "Dialogue":
                        item.IsVisible = _currentEventInfo.EnableDialogue;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.DialogueLBLMenuTitleKey) ?? Resources.GetString(Resource.String.Chat_Dialogue);
                        item.Icon = "\uf27a";
                        break;
                    case "Information":
                        item.IsVisible = _currentEventInfo.EnableInformation;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.InformationMenuTitleKey) ?? Resources.GetString(Resource.String.Information);
                        item.Icon = "\uf05a";
                        break;
                    case "Program":
                        item.IsVisible = _currentEventInfo.EnableProgram;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ProgramMenuTitleKey) ?? Resources.GetString(Resource.String.program_title);
                        item.Icon = "\uf073";
                        break;
                    case "Social":
                        item.IsVisible = false;
                        break;
                    case "Notes":
                        item.IsVisible = _currentEventInfo.EnableNotes;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.NotesMenuTitleKey) ?? Resources.GetString(Resource.String.notes);
                        item.Icon = "\uf044";
                        break;
                    case "ImageGallery":
                        item.IsVisible = _currentEventInfo.EnableImageArchive;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ImageGalleryMenuTitleKey) ?? Resources.GetString(Resource.String.image_gallery);
                        item.Icon = "\uf03e";
                        break;

                    // Settings is the one fixed entry shown regardless of any switch, though its
                    // title can still be customized.
                    case "Settings":
                        item.IsVisible = true;
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.SettingsMenuTitleKey) ?? Resources.GetString(Resource.String.Settings);
                        item.Icon = "\uf013";
                        break;
                    // Web Access takes its title only from resources, with no custom translation.
                    case "WebApp":
                        item.IsVisible = _currentEventInfo.EnableWebApp;
                        item.Title = Resources.GetString(Resource.String.WebAccess);
                        item.Icon = "\uf108";
                        break;
                    // The live entry's visibility is set only inside
                    // SetLiveStreamFontAwesomeIcons, and only to true. Without live-streaming
                    // data, the item keeps the IsVisible value it was created with.
                    case "watch_live":
                        SetLiveStreamFontAwesomeIcons(item);
                        break;
                    case "CheckIn":
                        item.Title = this.Resources.GetString(Resource.String.check_in);
                        CheckForSelfCheckedIn(item);
                        break;
                    // Pinned folders, whose ids are numeric, fall into this case. They are shown
                    // and all given the same icon, which replaces the folder's own icon, while the
                    // folder name stays as the title.
                    default:
                        item.IsVisible = true;
                        item.Icon = "\uf05a";
                        break;

                }
            }

            return menuItems.Where(item => item.IsVisible).ToList();
        }

        /// <summary>
        /// Chooses the live entry's icon and title from the live stream type, compared in lower
        /// case, so type strings that differ only in case behave the same. The item becomes visible
        /// as soon as a start date exists, even when the type is empty; in that case the icon and
        /// title keep their earlier values.
        /// </summary>
        private void SetLiveStreamFontAwesomeIcons(MenuItem item)
        {
            //check live stream video

            if (_currentEventInfo.LiveStreamingDto != null)
            {
                if (_currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc != null)
                {
                    item.IsVisible = true;
                }
            }
            if (_currentEventInfo.LiveStreamingDto != null)
            {
                if (_currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc != null && _currentEventInfo.LiveStreamingDto.LiveStreamType.IsValidString())
                {
                    if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("youtube"))
                    {
                        item.Icon = "\uf167";
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveMenuTitleKey) ?? Resources.GetString(Resource.String.watch_live);
                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("hls"))
                    {
                        item.Icon = "\uf03d";

                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveMenuTitleKey) ?? Resources.GetString(Resource.String.watch_live);
                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vimeo"))
                    {
                        item.Icon = "\uf27d";

                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveMenuTitleKey) ?? Resources.GetString(Resource.String.watch_live);
                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vonage"))
                    {
                        item.Icon = "\uf03d";
                        item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveMenuTitleKey) ?? Resources.GetString(Resource.String.watch_live);
                    }
                    else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("rtmp"))
                    {
                        item.Icon = "\uf03d";

                        // For the rtmp type, a recording that is not live (VODDetails.IsLiveVideo
                        // false) gets the on-demand title instead of the live one.
                        if (_currentEventInfo.LiveStreamingDto.VirtualMeetingDetails != null && _currentEventInfo.LiveStreamingDto.VirtualMeetingDetails.VODDetails != null && !_currentEventInfo.LiveStreamingDto.VirtualMeetingDetails.VODDetails.IsLiveVideo)
                        {
                            item.Title = Resources.GetString(Resource.String.watch_vod);
                        }
                        else
                        {
                            item.Title = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.LiveMenuTitleKey) ?? Resources.GetString(Resource.String.watch_live);
                        }

                    }
                    else
                    {
                        // Any type not named above gets the webinar icon and title.
                        // VideoLayoutClick sends such types to VirtualMeetingHelperActivity.
                        item.Icon = "\uf500";
                        item.Title = Resources.GetString(Resource.String.watch_webinar);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the drawer views, creates the menu adapter and wires the header clicks. Each
        /// header click first clears Utils.selectedMenuItemId, so no menu row stays highlighted
        /// while a header screen is open. The event-block views are found later, in
        /// InitialiseEventHeader.
        /// </summary>
        public void initViews()
        {
            navMenuParent = drawerLayout.FindViewById<NestedScrollView>(Resource.Id.drawerNavMenu);
            TopSepratorLine = drawerLayout.FindViewById<View>(Resource.Id.topSepratorline);
            BottomSepratorLine = drawerLayout.FindViewById<View>(Resource.Id.bottomSepratorLine);
            imgLogoIcon = drawerLayout.FindViewById<ImageView>(Resource.Id.img_logo_icon);
            txtIconChat = drawerLayout.FindViewById<TextView>(Resource.Id.txt_icon_chat);
            txtIconChatCounter = drawerLayout.FindViewById<TextView>(Resource.Id.txt_icon_chat_counter);
            txtIconProfile = drawerLayout.FindViewById<TextView>(Resource.Id.txt_icon_profile);
            iconProfile = drawerLayout.FindViewById<ImageView>(Resource.Id.icon_profile);

            recyclerView = drawerLayout.FindViewById<RecyclerView>(Resource.Id.recyclerView_menu);
            headerParentView = drawerLayout.FindViewById<ConstraintLayout>(Resource.Id.HeaderParentView);
            menuparent = drawerLayout.FindViewById<LinearLayout>(Resource.Id.menu_parent);
            checkedInParent = drawerLayout.FindViewById<LinearLayout>(Resource.Id.checkedInParent);
            txtcheckedIn = drawerLayout.FindViewById<TextView>(Resource.Id.checkedIn);
            txtcheckedInIcon = drawerLayout.FindViewById<TextView>(Resource.Id.txt_checkedIn_Icon);

            // A new adapter is created on each call, and the click handler is attached to that new
            // adapter.
            adapter = new MenuAdapter();
            adapter.ItemClick += Adapter_ItemClick;

            recyclerView.SetAdapter(adapter);


            iconProfile.Click += (sender, e) => { Utils.selectedMenuItemId = ""; OpenProfile(); };
            txtIconProfile.Click += (sender, e) => { Utils.selectedMenuItemId = ""; OpenProfile(); };
            txtIconChat.Click += (sender, e) => { Utils.selectedMenuItemId = ""; OpenChat(); };
            imgLogoIcon.Click += (sender, e) => { Utils.selectedMenuItemId = ""; OpenBrand(); };

            // When this is the launcher build and an app switch has just happened, the switch flag
            // is consumed here.
            if (Utils.IsLauncherApp() && AppSplachActivity.isSwitchApp)
            {
                AppSplachActivity.isSwitchApp = false;
            }
            // Both player activities expose a static ChatStatus event. Subscribing here means a
            // chat request raised from either player runs WatchLiveChatClick on this activity.
            VideoPlayerFloatingActivity.ChatStatus += WatchLiveChatClick;
            PictureinPictureActivity.ChatStatus += WatchLiveChatClick;
        }
        /// <summary>
        /// Applies the branding colours to the drawer. It needs customBranding to be set and the
        /// event header views to be found, so Menu_Open calls it after settingMenuHeader, which
        /// runs InitialiseEventHeader. Color.ParseColor throws on any colour string it cannot
        /// parse.
        /// </summary>
        public void setColors()
        {
            txtcheckedInIcon.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            txtIconChat.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
            txtcheckedIn.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            eventLocation.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            eventTitle.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
            eventDates.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));

            headerParentView.SetBackgroundColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
            recyclerView.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));
            TopSepratorLine.SetBackgroundColor(Color.ParseColor(customBranding.MenuFontColor));
            BottomSepratorLine.SetBackgroundColor(Color.ParseColor(customBranding.MenuFontColor));
            navMenuParent.SetBackgroundColor(Color.ParseColor(customBranding.MenuBackgroundColor));

            // SetAlpha takes 0 to 255, so 50 draws both separator lines at about 20 percent
            // opacity.
            TopSepratorLine.Background.SetAlpha(50);
            BottomSepratorLine.Background.SetAlpha(50);
        }

        /// <summary>
        /// Fills the header: the chat and checked-in glyphs in the icon font, the logo, the event
        /// block and the profile icon. The chat icon is shown only when both the app and the event
        /// enable messaging.
        /// </summary>
        private void settingMenuHeader()
        {
            txtIconChat.Text = "\uf0e6";

            txtIconChat.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

            txtcheckedInIcon.Text = "\uf058";
            txtcheckedInIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtcheckedIn.Text = this.Resources.GetString(Resource.String.checked_in);

            txtIconChat.Visibility = ViewStates.Gone;
            if (_applicationInfo.EnableMessaging && _currentEventInfo.EnableMessaging)
            {
                txtIconChat.Visibility = ViewStates.Visible;
            }
            // Branding can be missing when the context came from the intent path, so the event's
            // own theme is used in that case.
            if (customBranding == null)
            {
                customBranding = _currentEventInfo.CustomBrandingTheme;
            }
            if (customBranding.LightModeLogoUrl.IsValidString())
            {
                // Glide refuses loads for an activity that is finishing or destroyed, so the load
                // is skipped in that state. The same check is made before every Glide call in this
                // class.
                if (!IsFinishing && !IsDestroyed)
                {
                    Glide.With(this).Load(customBranding.LightModeLogoUrl).Placeholder(Resource.Drawable.logo_new).Into(imgLogoIcon);
                }

            }
            else
            {
                // Without a logo URL, the bundled logo is set as the view's background instead of
                // being loaded as an image.
                imgLogoIcon.Background = ContextCompat.GetDrawable(this, Resource.Drawable.logo_new);
            }

            InitialiseEventHeader();
            setProfileIconUI();
        }

        /// <summary>
        /// Shows the participant's photo when IconUrl is set, and a text avatar otherwise. It first
        /// reloads the participant synchronously on the calling thread, and returns without
        /// touching any view when no participant is found.
        /// </summary>
        private void setProfileIconUI()
        {
            try
            {
                _myParticipantInfo = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);

                if (_myParticipantInfo == null)
                {
                    return;
                }
                if (_myParticipantInfo.IconUrl.IsValidString())
                {
                    iconProfile.Visibility = ViewStates.Visible;
                    txtIconProfile.Visibility = ViewStates.Invisible;
                    if (!IsFinishing && !IsDestroyed)
                    {
                        Glide.With(this).Load(_myParticipantInfo.IconUrl).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable
                        .logo_new).Into(iconProfile);
                    }
                }
                else
                {
                    iconProfile.Visibility = ViewStates.Invisible;
                    txtIconProfile.Visibility = ViewStates.Visible;
                    if (customBranding != null)
                    {
                        // With both names present, the avatar shows the initials in the primary
                        // background colour on a filled oval of the primary font colour. Otherwise
                        // it shows a generic profile glyph at 27 dip. With no branding, the text
                        // view is made visible but left unchanged.
                        if (!string.IsNullOrWhiteSpace(_myParticipantInfo.FirstName) && !string.IsNullOrWhiteSpace(_myParticipantInfo.LastName))
                        {
                            string initials = Utils.GetNameInitials(_myParticipantInfo.FirstName, _myParticipantInfo.LastName);

                            txtIconProfile.Text = initials;
                            txtIconProfile.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                            txtIconProfile.SetTextSize(ComplexUnitType.Dip, 14);
                            txtIconProfile.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                            // Create a background drawable
                            Android.Graphics.Color color = Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor);
                            GradientDrawable background = new GradientDrawable();
                            background.SetShape(ShapeType.Oval);
                            background.SetCornerRadius(100);
                            background.SetColor(color);
                            background.SetStroke(1, color);
                            // Set the background drawable
                            txtIconProfile.Background = background;
                        }
                        else
                        {
                            txtIconProfile.Text = "\uf2bd";
                            txtIconProfile.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                            txtIconProfile.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                            txtIconProfile.SetTextSize(ComplexUnitType.Dip, 27);
                        }
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace5: " + ex.StackTrace); }
        }

        /// <summary>
        /// Routes a menu tap. position is an index into enabledItemList, the list the adapter
        /// shows, and -1 means there is no valid position. Folder ids parse as integers and go to
        /// HandlePinFolderClick. The other ids are matched by name; some cases build an intent
        /// here, and others run their own flow and leave intent null.
        /// </summary>
        private void Adapter_ItemClick(object sender, int position)
        {
            if (position > -1)
            {

                var item = enabledItemList[position];
                Intent intent = null;

                if (int.TryParse(item.Id, out int pinfolderId))
                {
                    HandlePinFolderClick(pinfolderId);
                }
                else
                {
                    switch (item.Id)
                    {
                        case "Notes":
                            intent = new Intent(this, typeof(NotesActivity));
                            break;
                        case "Settings":
                            intent = new Intent(this, typeof(SettingActivity));
                            break;
                        case "Dialogue":
                            intent = new Intent(this, typeof(DialogActivity));
                            break;
                        case "ActivityFeed":
                            var helper = new ChatHelperDroid();
                            intent = new Intent(this, typeof(ActivityFeedActivity));
                            // ClearTask is set here, and ClearTop is set on Program and
                            // Participant; the other screens open with default flags.
                            intent.SetFlags(ActivityFlags.ClearTask);
                            break;
                        case "MyInformation":
                            intent = new Intent(this, typeof(MyInformationActivity));
                            break;
                        case "Information":
                            intent = new Intent(this, typeof(InformationListingActivity));
                            break;
                        case "Program":
                            intent = new Intent(this, typeof(ProgramListingActivity));
                            intent.SetFlags(ActivityFlags.ClearTop);
                            break;
                        case "Participant":
                            intent = new Intent(this, typeof(ParticipantActivity));
                            intent.SetFlags(ActivityFlags.ClearTop);
                            break;
                        // VideoLayoutClick either starts a player itself or shows a message, so
                        // intent stays null for this entry.
                        case "watch_live":
                            VideoLayoutClick();
                            break;
                        case "WebApp":
                            WebAccessClick();
                            break;
                        case "CheckIn":
                            CheckInClick();
                            break;
                        case "ImageGallery":
                            intent = new Intent(this, typeof(ImageGalleryActivity));
                            break;
                        case "MyTickets":
                            intent = new Intent(this, typeof(TicketActivity));
                            break;
                        default:
                            Toast.MakeText(this, "Unknown menu item", ToastLength.Short)!.Show();
                            break;
                    }
                }
                // The highlight id is cleared first. It is then set to the tapped id for every
                // item except the live entry, whose highlight stays cleared.
                Utils.selectedMenuItemId = "";
                if (item.Id != "watch_live")
                {
                    if (intent != null)
                    {
                        // AddValueInIntent is not awaited. When _applicationInfo and
                        // _currentEventInfo are already loaded, it reaches no await and puts all
                        // extras before it returns, so StartActivity sees them. The start itself
                        // is posted back to the UI thread.
                        Task.Run(() =>
                        {
                            AddValueInIntent(intent);
                            RunOnUiThread(() =>
                            {
                                StartActivity(intent);
                                this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                            });
                        });

                    }
                    Utils.selectedMenuItemId = item.Id;
                }
            }
        }
        /// <summary>
        /// Marks the row with this id as selected and redraws every row through
        /// NotifyDataSetChanged, on the UI thread whichever thread calls it.
        /// </summary>
        public void updateMenuItemShadow(string currentItem)
        {
            RunOnUiThread(() =>
            {
                adapter.updateSelectedItem(currentItem);
                adapter.NotifyDataSetChanged();
                Console.WriteLine("Item___Clicked__" + currentItem);
            });
        }
        /// <summary>
        /// Opens a pinned folder. The folder is looked up by id in pinnedFolders, and its items are
        /// read from the local database, filtered by event and participant groups. The count
        /// decides the screen: exactly one item opens that item directly, and any other count opens
        /// the folder listing. A missing folder or a null item list does nothing.
        /// </summary>
        private void HandlePinFolderClick(int pinfolderId)
        {

            List<CustomCategoryItem> folderItems;
            PinnedFolder pinnedFolder = null;
            if (pinnedFolders != null && pinnedFolders.Any())
            {

                foreach (var item in pinnedFolders)
                {
                    if (item.Id == pinfolderId)
                    {
                        pinnedFolder = item;
                        break;
                    }
                }
            }
            if (pinnedFolder != null)
            {
                folderItems = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(pinnedFolder.Id, _eventId, _participantGroups);

                if (folderItems != null)
                {
                    // An empty result triggers a server fetch of the categories and a second local
                    // read. If the list is still empty, the listing screen is opened.
                    if (folderItems.Count == 0)
                    {
                        CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, Convert.ToString(_eventId));

                        folderItems = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(pinnedFolder.Id, _eventId, _participantGroups);
                    }
                    if (folderItems.Count == 1)
                    {
                        try
                        {
                            var firstItem = folderItems[0];
                            var Information_activity = new Intent(this, typeof(InformationDetailsSlideFromMenuActivity));

                            Task.Run(() =>
                            {
                                AddValueInIntent(Information_activity);
                                Information_activity.PutExtra("subId", pinnedFolder.Id);
                                Information_activity.PutExtra("IndexId", 1);
                                // The single-item screen receives subId as an int, while the
                                // listing screen below receives it as a string, so each receiver
                                // must read the type it is sent.
                                Information_activity.PutExtra("InfoTitle", folderItems[0].Name);
                                Information_activity.PutExtra("FromLeftMenu", true);

                                // ExternalUrl items carry their URL. Normal items first check how
                                // stale the local categories are. Any other content type gets no
                                // ActivityType extra.
                                if (firstItem.ContentType == "ExternalUrl")
                                {
                                    Information_activity.PutExtra("ActivityType", "FolderExternalUrl");
                                    Information_activity.PutExtra("ExternalUrl", folderItems[0].ContentUrl);
                                }
                                else if (firstItem.ContentType == "Normal")
                                {

                                    //check last data refresh request
                                    DateTime LastNotificationRequestTime;
                                    // The request-time record is read synchronously. With no
                                    // record, the last request is treated as five years ago, so
                                    // the staleness test always passes.
                                    RequestedTimeUtility requested = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId).Result;
                                    if (requested != null)
                                    {
                                        LastNotificationRequestTime = requested.LastCustomCategoryRequestTime;
                                    }
                                    else
                                    {
                                        LastNotificationRequestTime = (DateTime.UtcNow).AddYears(-5);
                                    }
                                    TimeSpan diff = DateTime.UtcNow - (LastNotificationRequestTime);
                                    // Data older than 15 minutes is refreshed when the device is
                                    // online. A last request 20 minutes ago gives 20 > 15 and
                                    // fetches; one 10 minutes ago does not.
                                    if (diff.TotalMinutes > 15)
                                    {
                                        //check network and refresh data
                                        if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this))
                                            CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, Convert.ToString(_eventId));
                                    }

                                    Information_activity.PutExtra("ActivityType", "FolderNormal");
                                }

                                RunOnUiThread(() =>
                                {
                                    StartActivity(Information_activity);
                                    this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                                });
                            });
                            // The drawer closes at once, before the background task has started
                            // the new screen.
                            drawerLayout.CloseDrawers();
                        }
                        catch (System.Exception ex) { Console.WriteLine("Exception stackTrace26: " + ex.StackTrace); Toast.MakeText(this, ex.Message, ToastLength.Short)!.Show(); }

                    }
                    else
                    {
                        var Information_activity = new Intent(this, typeof(InformationSpeakerActivity));
                        Task.Run(() =>
                        {
                            AddValueInIntent(Information_activity);
                            Information_activity.PutExtra("subId", pinnedFolder.Id.ToString());
                            Information_activity.PutExtra("FolderName", pinnedFolder.Name);
                            Information_activity.PutExtra("FromLeftMenu", true);
                            RunOnUiThread(() =>
                            {
                                StartActivity(Information_activity);
                                this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                            });
                        });
                        drawerLayout.CloseDrawers();
                    }
                }
            }
        }

        /// <summary>
        /// Puts the whole current context into an intent under fixed keys, which
        /// GetValuesFromIntentOrPrefsAsync reads back. If the app or event record is missing, it
        /// first reloads every field from storage in the same order as GetValuesFromPrefsAsync. A
        /// null intent does nothing, and any exception is logged and leaves the intent partly
        /// filled.
        /// </summary>
        public async Task AddValueInIntent(Intent intent)
        {
            if (intent == null)
            {
                return;
            }
            try
            {
                if ((_applicationInfo == null) || (_currentEventInfo == null))
                {
                    _appId = await SecureStorageWrapper.GetCurrentAppId();
                    _eventId = await SecureStorageWrapper.GetEventId(_appId);
                    _authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"));
                    _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId);
                    participantId = await SecureStorageWrapper.GetParticipantId(_appId);
                    _myParticipantInfo = await Task.Run(() => EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId));
                    _currentEventInfo = await EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId);
                    _participantGroups = await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString(_eventId, _myParticipantInfo.Id);
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }

                // The records go through Util.PutObject; the ids, token and group string go in as
                // plain extras.
                Util.PutObject(intent, "applicationInfo", _applicationInfo);
                Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                Util.PutObject(intent, "_myParticipantInfo", _myParticipantInfo);
                intent.PutExtra("_appId", _appId);
                intent.PutExtra("_eventId", _eventId);
                intent.PutExtra("_authToken", _authToken);
                intent.PutExtra("participantId", participantId);
                intent.PutExtra("participantGroups", _participantGroups);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in AddValueInIntent: " + ex?.ToString());
            }
        }

        /// <summary>
        /// Opens the profile screen in every case. The toast appears only when no participant
        /// record exists and the app uses the auto-created-credentials mode without asking for
        /// details at registration.
        /// </summary>
        public void OpenProfile()
        {
            var Profile_activity = new Intent(this, typeof(ProfileListActivity));
            if (_myParticipantInfo == null && _applicationInfo.authenticationMode == "AutoCreateUsernameAndPassword" && !_applicationInfo.AskForParticipantDetailsUponRegistration)
            {
                Toast.MakeText(this, "Please update your profile...", ToastLength.Short)!.Show();
            }
            Task.Run(() =>
            {
                AddValueInIntent(Profile_activity);
                RunOnUiThread(() =>
                {
                    StartActivity(Profile_activity);
                    this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                });
            });
        }

        /// <summary>
        /// Picks the chat screen when the participant has both names, and the no-profile screen
        /// otherwise. Called on the UI thread, RunOnUiThread runs the choice at once, so intent is
        /// set before the background task reads it. Offline, intent stays null: AddValueInIntent
        /// returns on null and the start callback returns too, so only the toast shows.
        /// </summary>
        public void OpenChat()
        {
            Intent intent = null;
            if (Networking.IsNetworkAvailable(this))
            {
                RunOnUiThread(() =>
                {
                    _myParticipantInfo = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);

                    if (_myParticipantInfo != null && _myParticipantInfo.FirstName.IsValidString() && _myParticipantInfo.LastName.IsValidString())
                    {
                        intent = new Intent(this, typeof(ChatWebActivity));
                    }
                    else
                    {
                        intent = new Intent(this, typeof(ChatNoProfile));
                    }
                });
            }
            else
            {
                Toast.MakeText(this, this.Resources.GetString(Resource.String.network_msg), ToastLength.Short)!.Show();
            }
            Task.Run(() =>
            {
                AddValueInIntent(intent);
                RunOnUiThread(() =>
                {
                    if (intent == null)
                    {
                        return;
                    }
                    StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                });
            });
        }

        /// <summary>
        /// The logo leads to the start page built by Util.NavigateStartPage from every screen
        /// except FormsEntryActivity, which opens BrandActivity instead. Failures are only logged.
        /// </summary>
        public void OpenBrand()
        {
            try
            {
                if (GetType() != typeof(FormsEntryActivity))
                {
                    StartActivity(Util.NavigateStartPage(this, "", "", "", ""));
                }
                else
                {
                    StartActivity(typeof(BrandActivity));
                }
                OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace2: " + ex.StackTrace); }
        }

        /// <summary>
        /// Posts to the UI thread, then opens the drawer only when the layout exists and the drawer
        /// is not already open.
        /// </summary>
        public void OpenDrawer()
        {
            RunOnUiThread(() =>
            {
                if (drawerLayout != null && !drawerLayout.IsDrawerOpen(GravityCompat.Start))
                {
                    drawerLayout.OpenDrawer(GravityCompat.Start);

                }
            });


        }

        /// <summary>
        /// Time in milliseconds of the last back press that opened the drawer; it stays 0 until the
        /// first such press.
        /// </summary>
        long backPressedTime;
        private const int BACK_PRESS_INTERVAL = 1000; // Interval in milliseconds

        /// <summary>
        /// Back never performs the default finish here. An open drawer is closed. Otherwise a press
        /// opens the drawer and starts a 1000 ms window, and a further press inside that window
        /// while IsDrawerOpen is false ends the whole task with FinishAffinity. For example, a
        /// press at 0 ms opens the drawer; a press at 700 ms with the drawer closed exits, while a
        /// press at 1500 ms only opens the drawer again.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                var currentTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                if (currentTime - backPressedTime < BACK_PRESS_INTERVAL)
                {
                    FinishAffinity();
                    return;
                }
                else
                {
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    backPressedTime = currentTime;
                }
            }
        }

        /// <summary>
        /// Rebuilds the drawer in a fixed order. The fresh item list must exist before
        /// addPinFolders inserts into it. settingMenuHeader must find the header views before
        /// setColors paints them. Filtering runs after the language change because it reads the
        /// titles from resources. The method touches views directly, so it must be called on the UI
        /// thread, as both callers here do.
        /// </summary>
        public async void Menu_Open()
        {
            SetMenuItemData();
            settingMenuHeader();

            settingMenuFooterViews();
            setColors();
            updateMenuItemShadow(Utils.selectedMenuItemId);
            addPinFolders();
            RunOnUiThread(() =>
            {
                EventApp.HelperClasses.LocaleHelper.changeLanguage(_currentEventInfo.LanguageCode);
                enabledItemList = checkedVisibiltyOfMenuItems(menuItems);
                adapter.updateList(enabledItemList);
                adapter.updateColor(customBranding);
            });
            // The dialogue unread badge is refreshed last, in the background.
            UpdateDialogueCount();
        }

        /// <summary>
        /// Runs on each drawer opening. It checks for an app update and reads the stored refresh
        /// times and the push flag. Unless a push asked for a refresh, it may schedule a delayed
        /// server refresh and an event-code check. It then reloads missing app or event records and
        /// updates the chat badge when messaging is enabled.
        /// </summary>
        public async void checkDataonRefreshMenu()
        {
            CheckForInAppUpdate();
            fmt = new CultureInfo("en-US").DateTimeFormat;

            string RefreshMenuTime = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"));
            string LongRefreshMenuTime = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime"));
            // Convert.ToBoolean returns false when the stored value is null, so no refresh is
            // treated as pending.
            bool RefereshMenu = Convert.ToBoolean(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefereshMenuOnPush")));

            if (RefreshMenuTime.IsValidString())
            {
                // The stored text was written with en-US "f" formatting, so it is parsed with the
                // same format, whatever the locale of the event language.
                LastRefreshMenuTime = Convert.ToDateTime(RefreshMenuTime, fmt);
                // Formatting now with "f" and parsing it back drops the seconds, so the current
                // time has the same minute precision as the stored times.
                CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);
            }
            else
            {
                // With no stored time yet, the current time is stored. On a first run in this
                // instance, LastRefreshMenuTime is still default(DateTime), so the five-minute
                // test below passes.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", fmt));
            }
            //LongMenu Refresh
            if (LongRefreshMenuTime.IsValidString())
            {
                LastLongRefreshMenuTime = Convert.ToDateTime(LongRefreshMenuTime, fmt);
                CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);
            }
            else
            {
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime"), DateTime.Now.ToString("f", fmt));
            }

            // A pending push flag skips both time checks once and is reset to false below. Without
            // it, the time checks run.
            if (!RefereshMenu)
            {
                CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);

                // With a stored time of 10:00 and now 10:06, 6 > 5 starts the timer. At exactly
                // 10:05 it does not, because the test is strictly greater.
                if ((CurrentTime - LastRefreshMenuTime).TotalMinutes > 5)
                {

                    // A new timer is made only when none exists or the last one has stopped. With
                    // AutoReset false, a timer disables itself after firing once, which frees the
                    // slot for the next one.
                    if (runoncet1 == null || !runoncet1.Enabled)
                    {
                        // Random runonce of timer Start
                        runoncet1 = new System.Timers.Timer(new Random().Next(Utils.MinRefereshWindowMS, Utils.MaxRefereshWindowMS));
                        // Random.Next excludes its upper bound, so the delay is at least
                        // MinRefereshWindowMS and below MaxRefereshWindowMS milliseconds. Elapsed
                        // fires on a thread-pool thread, and CheckTimer does its work off the UI
                        // thread.
                        runoncet1.Elapsed += (s, e) => CheckTimer();
                        runoncet1.AutoReset = false; // Important: Make the timer run once
                        runoncet1.Start();
                    }
                }
                // The long-refresh time is read from storage again rather than taken from the
                // field. Convert.ToDateTime returns DateTime.MinValue for a null string, and that
                // value passes the ten-minute test.
                LastLongRefreshMenuTime = Convert.ToDateTime(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime")), fmt);
                // CheckForEventCodeChanged stores a new long-refresh time only when the event has
                // gone. So once ten minutes have passed since the stored time, the check runs on
                // every drawer opening.
                if ((CurrentTime - LastLongRefreshMenuTime).TotalMinutes > 10)
                {
                    CheckForEventCodeChanged();

                }
            }
            else
            {
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefereshMenuOnPush"), Convert.ToString(false));
            }
            // These reloads cover activities whose context was never loaded. The event reload also
            // resets eventCode and customBranding.
            if (_applicationInfo == null)
            {
                _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId);
            }
            if (_currentEventInfo == null)
            {
                _currentEventInfo = await EventSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<AllEvents>(_eventId);
                eventCode = _currentEventInfo.EventCode;
                customBranding = _currentEventInfo.CustomBrandingTheme;
            }

            // The badge is checked only when both the app and the event enable messaging;
            // otherwise it keeps its current state.
            if (_applicationInfo.EnableMessaging && _currentEventInfo.EnableMessaging)
            {
                await HandleRedIcon();
            }
        }

        /// <summary>
        /// Finds and fills the event block at the top of the drawer: the name, the dates, the city,
        /// and either the event logo or a calendar glyph. Tapping the block opens
        /// AboutTheEventActivity with the standard extras.
        /// </summary>
        private void InitialiseEventHeader()
        {
            //event Header
            eventHeader = drawerLayout.FindViewById<ConstraintLayout>(Resource.Id.event_header);
            mTxtCalenderIcon = drawerLayout.FindViewById<TextView>(Resource.Id.txt_calendar_icon);
            eventLocation = drawerLayout.FindViewById<TextView>(Resource.Id.eventLocation);
            eventDates = drawerLayout.FindViewById<TextView>(Resource.Id.eventDates);
            eventTitle = drawerLayout.FindViewById<TextView>(Resource.Id.eventTitle);
            eventImage = drawerLayout.FindViewById<ImageView>(Resource.Id.eventImage);

            mTxtCalenderIcon.Text = "\uf073";
            mTxtCalenderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

            eventTitle.Text = _currentEventInfo.Name;
            eventLocation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
            eventDates.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

            eventTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

            string startAt = string.Empty;
            string endAt = string.Empty;
            string dates = string.Empty;

            eventHeader.Click += (sender, e) =>
            {
                Utils.selectedMenuItemId = "";
                var AboutTheEvent_activity = new Intent(this, typeof(AboutTheEventActivity));
                Task.Run(() => { AddValueInIntent(AboutTheEvent_activity); RunOnUiThread(() => { StartActivity(AboutTheEvent_activity); this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up); }); });
            };

            // A null StartDate prints as an empty string, so this test is a has-value check.
            // DateTime.MinValue is also treated as no date.
            if (_currentEventInfo.StartDate.ToString().IsValidString())
            {
                if (_currentEventInfo.StartDate.Equals(DateTime.MinValue))
                {
                    startAt = string.Empty;
                }
                else
                {
                    startAt = _currentEventInfo.StartDate.GetValueOrDefault().ToString("MMM dd");
                }
            }
            endAt = string.Empty;
            if (_currentEventInfo.EndDate.ToString().IsValidString())
            {
                if (_currentEventInfo.EndDate.Equals(DateTime.MinValue))
                {
                    endAt = string.Empty;
                }
                else
                {
                    endAt = _currentEventInfo.EndDate.GetValueOrDefault().ToString("MMM dd, yyyy");
                }
            }
            // Dates are shown only when both start and end exist. startAt and endAt only decide
            // this; the visible text comes from the date helper, which uses its same-day format
            // when start and end are equal.
            if (string.IsNullOrEmpty(startAt) || string.IsNullOrEmpty(endAt))
            {
                dates = string.Empty;
                eventDates.Visibility = ViewStates.Gone;
            }
            else
            {
                eventDates.Visibility = ViewStates.Visible;
                if (_currentEventInfo.StartDate.Equals(_currentEventInfo.EndDate))
                {
                    dates = DateTimeStandardFormatsHelper.Instance.GetEventMenuSameDayDateTime(_currentEventInfo.StartDate.GetValueOrDefault());
                }
                else
                {
                    dates = DateTimeStandardFormatsHelper.Instance.GetEventMenuMultiDayeDateTime(_currentEventInfo.StartDate.GetValueOrDefault(), _currentEventInfo.EndDate.GetValueOrDefault());
                }
            }

            eventDates.Text = dates;
            eventDates.Focusable = true;
            eventLocation.Visibility = ViewStates.Gone;

            if (_currentEventInfo.City.IsValidString())
            {
                eventLocation.Visibility = ViewStates.Visible;
                eventLocation.Text = _currentEventInfo.City;
                eventLocation.Focusable = true;
            }

            // Only a URL beginning with "http", which includes https, is loaded as the circular
            // event logo. Anything else falls back to the calendar glyph.
            if (!string.IsNullOrEmpty(_currentEventInfo.ListLogoUrl) && _currentEventInfo.ListLogoUrl.StartsWith("http"))

            {
                eventImage.Visibility = ViewStates.Visible;
                eventImage.Focusable = true;
                eventImage.ContentDescription = _currentEventInfo.Name;
                mTxtCalenderIcon.Visibility = ViewStates.Invisible;
                if (!IsFinishing && !IsDestroyed)
                {
                    Glide.With(this).Load(_currentEventInfo.ListLogoUrl).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable
                        .default_icon).Into(eventImage);
                }
            }
            else
            {

                // Create a background drawable
                GradientDrawable background = new GradientDrawable();
                background.SetShape(ShapeType.Oval);
                background.SetCornerRadius(100);

                // The oval and glyph colours swap with the header's darkness. On a light primary
                // background, the oval takes the primary font colour and the glyph takes the
                // background colour; on a dark one, the reverse.
                if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor)))
                {
                    background.SetColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
                    background.SetStroke(1, Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
                    mTxtCalenderIcon.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
                }
                else
                {
                    background.SetColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
                    background.SetStroke(1, Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
                    mTxtCalenderIcon.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
                }

                // Set the background drawable
                mTxtCalenderIcon.SetBackgroundDrawable(background);

                eventImage.Visibility = ViewStates.Invisible;
                mTxtCalenderIcon.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Sets up the footer: the change-event link, the powered-by logo and the optional licence
        /// link, all coloured from the menu font colour. It then shows the footer and both
        /// separator lines.
        /// </summary>
        private void settingMenuFooterViews()
        {
            menuFooter = drawerLayout.FindViewById<ConstraintLayout>(Resource.Id.menu_footer);
            changeEventTitle = drawerLayout.FindViewById<TextView>(Resource.Id.change_eventTitle);
            changeEventIcon = drawerLayout.FindViewById<TextView>(Resource.Id.changeEvent_icon);
            txtLiscenceDetail = drawerLayout.FindViewById<TextView>(Resource.Id.licence_Details);
            PoweredByImage = drawerLayout.FindViewById<ImageView>(Resource.Id.poweredByLogo);

            changeEventTitle.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ChangeEventMenuTitleKey) ?? Resources.GetString(Resource.String.change_event);
            // Leaving the event stops the shared refresh timer and sets FirstTimeMenuLoad, so the
            // next drawer screen reloads context from storage and opens the drawer again. The
            // language is reset before AddEventActivity starts.
            changeEventTitle.Click += (sender, e) =>
            {
                Utils.selectedMenuItemId = "";
                Utils.FromFireBaseDeepLink = false;
                runoncet1?.Stop();
                Utils.FirstTimeMenuLoad = true;
                EventApp.HelperClasses.LocaleHelper.changeLanguage(null);
                StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up); ;
            };
            // The logo opens a fixed web address in whatever app handles ACTION_VIEW.
            PoweredByImage.Click += (sender, e) =>
            {
                var uri = Android.Net.Uri.Parse("https://www.vendor.example/"); // missing 'http://' will cause crashed
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
            // DisplayPoweredByRenleDex on the app record decides whether the powered-by logo is
            // shown.
            PoweredByImage.Visibility = _applicationInfo.DisplayPoweredByRenleDex ? ViewStates.Visible : ViewStates.Gone;

            txtLiscenceDetail.Visibility = ViewStates.Gone;
            changeEventIcon.Text = "\uf0ec";
            changeEventIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            changeEventIcon.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.MenuFontColor));
            changeEventTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
            changeEventTitle.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.MenuFontColor));
            // The dark logo is the default. On a light menu background, the coloured dark variant
            // replaces it.
            PoweredByImage.SetImageResource(Resource.Drawable.logo_dark);
            if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(customBranding.MenuBackgroundColor)))
            {
                PoweredByImage.SetImageResource(Resource.Drawable.logo_color_dark);

            }

            // The licence link is hidden above and shown only when Utils.ShowLicenceLink is set.
            if (Utils.ShowLicenceLink)
            {
                txtLiscenceDetail.SetTextColor(Color.ParseColor(customBranding.MenuFontColor));
                txtLiscenceDetail.PaintFlags = PaintFlags.UnderlineText;
                txtLiscenceDetail.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtLiscenceDetail.Click += (s, e) => { OpenLicencePDFfile(); };
                txtLiscenceDetail.Visibility = ViewStates.Visible;
            }


            menuFooter.Visibility = ViewStates.Visible;
            TopSepratorLine.Visibility = ViewStates.Visible;
            BottomSepratorLine.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Copies the bundled PDF asset into the app's external files directory, overwriting any
        /// earlier copy, then opens it through a FileProvider content URI with read permission
        /// granted to the viewer. The authority is the package name plus ".fileprovider", which
        /// must match the provider declared for the app. With no PDF viewer installed, a toast is
        /// shown.
        /// </summary>
        public void OpenLicencePDFfile()
        {
            var fileName = "licencedetails.pdf";
            // Construct the path to the file in the app's external files directory
            var filePath = System.IO.Path.Combine(
              ApplicationContext.GetExternalFilesDir(null).AbsolutePath, fileName);
            // Open the file from the assets
            using (var sr = new StreamReader(Assets.Open(fileName)))
            {
                using (var ms = new MemoryStream())
                {
                    // Only the reader's underlying stream is used, so the bytes are copied
                    // unchanged, with no text decoding.
                    sr.BaseStream.CopyTo(ms);
                    byte[] data = ms.ToArray();

                    // Write the contents of the file to storage
                    File.WriteAllBytes(filePath, data);
                }
            }

            var fileUri = FileProvider.GetUriForFile(this,
                ApplicationContext.PackageName + ".fileprovider", new Java.IO.File(filePath));

            var intent = new Intent(Intent.ActionView);
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
            intent.SetDataAndType(fileUri, "application/pdf");

            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // Handle the case where there is no app available to open PDF files
                Toast.MakeText(this, Resources.GetString(Resource.String.no_file_viewer), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Hides the chat counter and shows it again only when EventHelper reports unread messages.
        /// It sets a view after an await, so it relies on resuming on the UI thread.
        /// </summary>
        public async Task HandleRedIcon()
        {

            txtIconChatCounter.Visibility = ViewStates.Gone;

            if (await EventHelper.unreadCountAsync())
            {
                txtIconChatCounter.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Decides in the background whether the local unread dialogue count is recent enough. With
        /// no request record, nothing happens. If the last request is at most 15 whole minutes old,
        /// the local count is shown when above zero; otherwise DialogData fetches from the server.
        /// The minutes are truncated, so 15 minutes 50 seconds gives (int)15.83 = 15 and counts as
        /// recent.
        /// </summary>
        private void UpdateDialogueCount()
        {
            try
            {
                Task.Run(async () =>
                {
                    var currentTime = DateTime.UtcNow;
                    var requested = await DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId);

                    if (requested == null)
                    {
                        return;
                    }
                    var diff = currentTime - requested.LastNotificationRequestTime;
                    if ((int)diff.TotalMinutes <= 15)
                    {
                        int dialogueCount = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetUnreadItemsCount(_eventId);
                        RunOnUiThread(() =>
                        {
                            if (dialogueCount > 0)
                            {
                                SetDialogueCount(dialogueCount);
                            }
                            else
                            {
                                DialogData();
                            }
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            DialogData();
                        });
                    }
                });
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace7: " + ex.StackTrace); }
        }

        /// <summary>
        /// Does the delayed refresh on thread-pool threads. It stops when offline, when the app id
        /// is below one or has no database, or when there is no token. With an event id above zero,
        /// it starts the event refresh, analytics push, gamification sync, dialogue fetch and token
        /// check, none waiting for another.
        /// </summary>
        public void CheckTimer()
        {
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        if (Networking.IsNetworkAvailable(this))
                        {
                            if (_appId < 1 || !EventApp.Core.HelperClasses.DBFactory.IsDBExistsForAppId(_appId))
                            {
                                return;
                            }
                            if (!_authToken.IsValidString())
                            {
                                return;
                            }
                            // The event code comes from storage rather than the field and is
                            // written back into eventCode.
                            eventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;

                            if (_eventId > 0)
                            {

                                Task.Run(async () =>
                                {

                                    try
                                    {
                                        AllEvents eventInfo = await EventsAPI.GetInstance(Util.DBManagerParams).GetCurrentEventInformation(_authToken, eventCode);

                                        if (eventInfo == null)
                                        {
                                            return;
                                        }

                                        // Only a live event with a positive id is applied. An
                                        // archived or deleted one leads to the removal dialog, and
                                        // any other result changes nothing.
                                        if (eventInfo.Id > 0 && !eventInfo.IsArchived && !eventInfo.IsDeleted)
                                        {
                                            _currentEventInfo = eventInfo;
                                            if (eventInfo.EnableGroupSelectionOnAppLevel)
                                            {
                                                // Group selection is checked only when the event
                                                // enables it. A non-empty result opens
                                                // GroupSelectionActivity with MenuRefresh set.
                                                var groupSelection = EventHelper.ManageGroupSelection(_appId, _authToken, eventInfo.Id, _currentEventInfo.GroupSelectionLastModifiedDate).Result;
                                                if (groupSelection != null && groupSelection.Any())
                                                {
                                                    RunOnUiThread(() =>
                                                    {
                                                        Intent Groupselection_activity = new Intent(this, typeof(GroupSelectionActivity));

                                                        Groupselection_activity.PutExtra("MenuRefresh", true);
                                                        StartActivity(Groupselection_activity);
                                                        OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                                                    });

                                                }
                                            }
                                            RunOnUiThread(() =>
                                            {
                                                EventApp.HelperClasses.LocaleHelper.changeLanguage(eventInfo.LanguageCode);
                                                fmt = new CultureInfo("en-US").DateTimeFormat;
                                                // Storing the refresh time here restarts the
                                                // five-minute window checked in
                                                // checkDataonRefreshMenu. The check-in status is
                                                // stored per event, for CheckForSelfCheckedIn to
                                                // read.
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", fmt));
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(eventInfo.Id), "IsCheckIn"), Convert.ToString(eventInfo.IsCheckedIn));
                                                EventHelper.UpdateParticipantGroups(eventInfo);
                                                _currentEventInfo = eventInfo;
                                                // The menu is rebuilt on the UI thread from the
                                                // event just received.
                                                Menu_Open();
                                            });
                                        }
                                        else if (eventInfo.IsArchived || eventInfo.IsDeleted)
                                        {
                                            // For a removed event, the reminders flag is reset and
                                            // the user is told; pressing OK goes through
                                            // HandleClicked.
                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, eventInfo.Id.ToString(), "MyProgramReminders"), "0");
                                            DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.event_removed), (adapter) => HandleClicked(adapter), false);
                                        }
                                    }
                                    catch (Exception ex) { Console.WriteLine("Exception stackTrace9: " + ex.StackTrace); }
                                });

                                Task.Run(async () =>
                                {
                                    await AnalyticsClient.Instance.PushData(_authToken);
                                });

                                Task.Run(async () =>
                                {
                                    try
                                    {
                                        if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
                                        {
                                            await GamificationClass.Instance.SyncPointsToServer(_authToken, _eventId);
                                        }
                                    }
                                    catch (Exception ex) { Console.WriteLine("Exception stackTrace10: " + ex.StackTrace); }
                                });


                                DialogData();

                                Task.Run(async () => await ChatHelperDroid.GetNewFirebaseTokenIfExpired());
                            }
                        }
                    }
                    catch (Exception ex) { Console.WriteLine("Exception stackTrace12: " + ex.StackTrace); }
                });

            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace13: " + ex.StackTrace); }
        }
        /// <summary>
        /// Runs when the dialog is confirmed. When isClick is true, it opens AddEventActivity,
        /// deletes the local event, clears the stored global event id and code, then resets the
        /// language. Any exception is logged.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            if (isClick)
            {
                try
                {
                    StartActivity(typeof(AddEventActivity));
                    OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                    EventSQLClient.GetInstance(Util.DBManagerParams).DeleteEvent(_eventId);
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), "0");
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), string.Empty);
                    EventApp.HelperClasses.LocaleHelper.changeLanguage(null);
                }
                catch (Exception ex) { Console.WriteLine("Exception stackTrace17: " + ex.StackTrace); }
            }
        }

        private const int CAMERA_REQUEST = 1;
        private const int StORAGE_REQUEST = 2;

        public MenuAdapter menuAdapter;

        /// <summary>
        /// Sets the check-in menu entry and the checked-in badge from the event's self check-in
        /// switch and the stored per-event IsCheckIn value. A missing or non-boolean value parses
        /// as false, so the entry shows and the badge hides; true hides the entry and shows the
        /// badge. With self check-in disabled, both are hidden. The value is read synchronously
        /// with .Result.
        /// </summary>
        public void CheckForSelfCheckedIn(MenuItem item)
        {
            if (_currentEventInfo.EnableParticipantSelfCheckIn)
            {
                try
                {
                    bool isCheckInParticipant = false;
                    var returnVal = bool.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(_currentEventInfo.Id), "IsCheckIn")).Result, out isCheckInParticipant);

                    if (isCheckInParticipant)
                    {
                        item.IsVisible = false;
                        checkedInParent.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        item.IsVisible = true;
                        checkedInParent.Visibility = ViewStates.Gone;
                    }

                }

                catch (Exception e)
                {
                    Console.WriteLine("Exception stackTrace19 " + e.StackTrace);
                    DialogHelper.ShowSuccessMsg(this, "OK", "Exception stackTrace19:  BaseActivityHelper" + e.StackTrace, (adapter) => { }, false);
                }
            }
            else
            {
                item.IsVisible = false;
                checkedInParent.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fetches dialogue notifications from the server in the background. Only when some come
        /// back does it read the unread count from the local database and show it; an empty or null
        /// result leaves the badge as it was.
        /// </summary>
        private void DialogData()
        {
            Task.Run(async () =>
            {
                try
                {
                    var notifications = await DialogueAPI.GetInstance(Util.DBManagerParams).GetNotifications(_authToken, Convert.ToString(_eventId));
                    if (notifications != null && notifications.Any())
                    {
                        int dialogueCount = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetUnreadItemsCount(_eventId);

                        RunOnUiThread(() =>
                        {
                            try
                            {
                                SetDialogueCount(dialogueCount);
                            }
                            catch (Exception ex) { Console.WriteLine("Exception stackTrace8: " + ex.StackTrace); }
                        });
                    }
                }
                catch (Exception ex) { Console.WriteLine("Exception stackTrace11: " + ex.StackTrace); }
            });
        }
        /// <summary>
        /// Skips updates once the activity is finishing or destroyed. Otherwise the adapter gets
        /// the count and redraws all rows on the UI thread.
        /// </summary>
        private void SetDialogueCount(int count)
        {
            if (!IsFinishing && !IsDestroyed)
            {
                RunOnUiThread(() =>
                {
                    adapter.updateDialogueCount(count);
                    adapter.NotifyDataSetChanged();
                    Console.WriteLine("XXXXXXXXXXXX" + count);
                });
            }
        }
        /// <summary>
        /// Checks whether the current event still exists for its code. It needs a network, a token
        /// and an event id of at least one. The event is reloaded from the local list with its
        /// live-stream data; events that need no application code stop there. If the server returns
        /// no event for the code, the removal dialog follows; if a code is required but none is
        /// stored, EventModeChanged drops the event.
        /// </summary>
        private async void CheckForEventCodeChanged()
        {
            if (!EventApp.HelperClasses.Networking.IsNetworkAvailable(this))
            {
                return;
            }
            if (_authToken.IsValidString())
            {
                var localeventcode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;

                if (_eventId < 1)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "event" + _eventId.ToString(), ToastLength.Short)!.Show();
                    });

                    return;
                }
                // _currentEventInfo is replaced by this local record, so the menu reads this copy
                // from now on.
                _currentEventInfo = await EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId);
                if (_currentEventInfo.Id < 1)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "not empty", ToastLength.Short)!.Show();
                    });
                }
                try
                {
                    if (_currentEventInfo == null)
                    {
                        return;
                    }

                    // Live-stream data is kept in its own table and is attached to the event
                    // record here, read synchronously.
                    _currentEventInfo.LiveStreamingDto = (EventSQLClient.GetInstance(Util.DBManagerParams).GetLiveStreamingInfoForEvent(_currentEventInfo.Id).Result);

                    if (!_currentEventInfo.RequiresApplicationCode)
                    {
                        return;
                    }
                    if (_currentEventInfo.EventCode.IsValidString())
                    {
                        try
                        {
                            var currentEventinfo = await EventsAPI.GetInstance(Util.DBManagerParams).GetEventByEventCode(_authToken, _currentEventInfo.EventCode, false);
                            if (currentEventinfo.Id < 1)
                            {
                                DateTimeFormatInfo fmt = new CultureInfo("en-US").DateTimeFormat;
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastLongRefreshMenuTime"), DateTime.Now.ToString("f", fmt));

                                RunOnUiThread(() =>
                                {
                                    DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.event_removed), (adapter) => HandleClicked(adapter), false);
                                });
                            }
                        }
                        catch (Exception ex) { Console.WriteLine("Exception stackTrace14: " + ex.StackTrace); }
                    }
                    else
                    {
                        // The visited entry and the stored global code are removed before
                        // EventModeChanged deletes the event and opens AddEventActivity.
                        Utils.visitedEvents.Remove(Utils.selectedItemId);
                        SecureStorageWrapper.RemovePreferenceByKey("GlobalEventCode");


                        RunOnUiThread(() =>
                        {
                            EventModeChanged();
                        });
                    }
                }
                catch (Exception ex) { Console.WriteLine("Exception stackTrace15: " + ex.StackTrace); }
            }
        }

        /// <summary>
        /// Does the same clean-up as HandleClicked but without a confirmation: it opens
        /// AddEventActivity, deletes the local event, clears the stored global event id and code,
        /// and resets the language.
        /// </summary>
        private void EventModeChanged()
        {
            try
            {
                StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                EventSQLClient.GetInstance(Util.DBManagerParams).DeleteEvent(_eventId);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), "0");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), string.Empty);
                EventApp.HelperClasses.LocaleHelper.changeLanguage(null);
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace16: " + ex.StackTrace); }
        }

        /// <summary>
        /// Opens the check-in scanner when the participant has both names and the camera is
        /// allowed. If Android says a rationale should be shown, meaning the user denied the camera
        /// before, the user is sent to settings. Otherwise the camera is requested with
        /// CHECK_IN_REQUEST, and the scanner opens from OnRequestPermissionsResult. Without both
        /// names, the user is asked to complete the profile first.
        /// </summary>
        private void CheckInClick()
        {
            try
            {
                if (_myParticipantInfo != null && _myParticipantInfo.FirstName.IsValidString() && _myParticipantInfo.LastName.IsValidString())
                {
                    if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
                    {
                        var qrScannerIntent = new Intent(this, typeof(QRScannerActivity));

                        qrScannerIntent.PutExtra("OverrideBackButton", false);
                        qrScannerIntent.PutExtra("WebAccess", false);
                        qrScannerIntent.PutExtra("Title", Resources.GetString(Resource.String.check_in));

                        Task.Run(() =>
                        {
                            AddValueInIntent(qrScannerIntent);
                            RunOnUiThread(() =>
                            {
                                StartActivity(qrScannerIntent);
                                this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                            });
                        });

                    }
                    else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.setting_permission_failed_forCamera));
                    }
                    else
                    {
                        List<string> listRequestPermission = new List<string>();

                        if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                        {
                            listRequestPermission.Add(Manifest.Permission.Camera);
                        }
                        ActivityCompat.RequestPermissions(this, listRequestPermission.ToArray(), CHECK_IN_REQUEST);
                    }
                }
                else
                {
                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                    alertDialog.SetMessage(GetString(Resource.String.please_update_your_profile_data));
                    alertDialog.SetPositiveButton(GetString(Resource.String.ok), (s, args) =>
                    {
                        var Profile_activity = new Intent(this, typeof(ProfileListActivity));
                        Task.Run(() =>
                        {
                            AddValueInIntent(Profile_activity);
                            RunOnUiThread(() =>
                            {
                                StartActivity(Profile_activity);
                                this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                            });
                        });
                    });
                    alertDialog.SetNegativeButton(GetString(Resource.String.cancel), (s, args) => { });
                    alertDialog.Create().Show();
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace21: " + ex.StackTrace); }
        }


        /// <summary>
        /// Opens the scanner in web-access mode when the camera is allowed, with the same rationale
        /// and request path as check-in but using SCANNER_REQUEST. An empty eventCode marks the
        /// module as public; otherwise it is private, with the code attached. Unlike check-in, no
        /// profile is required.
        /// </summary>
        private void WebAccessClick()
        {
            try
            {
                if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
                {
                    var qrScannerIntent = new Intent(this, typeof(QRScannerActivity));
                    qrScannerIntent.PutExtra("EntityId", 0);
                    qrScannerIntent.PutExtra("OverrideBackButton", false);
                    qrScannerIntent.PutExtra("WebAccess", true);
                    qrScannerIntent.PutExtra("Title", Resources.GetString(Resource.String.WebAccess));
                    if (string.IsNullOrEmpty(eventCode))
                    {
                        qrScannerIntent.PutExtra("EventCode", string.Empty);
                        qrScannerIntent.PutExtra("WebAccessModule", "PublicEvent");
                    }
                    else
                    {
                        qrScannerIntent.PutExtra("EventCode", eventCode);
                        qrScannerIntent.PutExtra("WebAccessModule", "PrivateEvent");
                    }
                    Task.Run(() =>
                    {
                        AddValueInIntent(qrScannerIntent);
                        RunOnUiThread(() =>
                        {
                            StartActivity(qrScannerIntent);
                            this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                        });
                    });
                }
                else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.setting_permission_failed_forCamera));
                }
                else
                {
                    List<string> listRequestPermission = new List<string>();

                    if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                    {
                        listRequestPermission.Add(Manifest.Permission.Camera);
                    }
                    ActivityCompat.RequestPermissions(this, listRequestPermission.ToArray(), SCANNER_REQUEST);
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace20: " + ex.StackTrace); }
        }
        /// <summary>
        /// Shows a non-cancelable message with one OK button. OK hides and cancels the dialog and
        /// dismisses the shared progress HUD.
        /// </summary>
        public void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(this).Create();
            adDialog.SetTitle("");
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(this.Resources.GetString(Resource.String.ok), (s, args) =>
            {
                this.RunOnUiThread(() =>
                {

                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHudDialog.Shared.Dismiss();
                });
            });
            adDialog.Show();
        }

        /// <summary>
        /// Opens the live stream when it is running, or explains why not. It needs a network, a
        /// start date and a type, and it waits synchronously for the server's current UTC time, so
        /// the status does not depend on the device clock. For each type, Upcoming or NotAvailable
        /// shows a message, and any other status closes the drawer and starts the matching player.
        /// </summary>
        private void VideoLayoutClick()
        {
            try
            {
                if (EventApp.HelperClasses.Networking.IsNetworkAvailable(this))

                {
                    if (_currentEventInfo.LiveStreamingDto != null)
                    {
                        if (_currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc != null && _currentEventInfo.LiveStreamingDto.LiveStreamType != null)
                        {
                            DateTime CurrentDate = APIClient.getInstance().GetCurrentUtc().Result;

                            DateTime? startTimeUTC = _currentEventInfo.LiveStreamingDto.LiveStreamingStartDateUtc;
                            DateTime? endUTC = _currentEventInfo.LiveStreamingDto.LiveStreamingEndDateUtc;

                            if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("youtube"))
                            {
                                VirtualMeetingItemStatus vmstatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, CurrentDate, endUTC);
                                if (VirtualMeetingItemStatus.Upcoming.Equals(vmstatus) || VirtualMeetingItemStatus.NotAvailable.Equals(vmstatus))
                                {
                                    var remainingDate = GetEventVirtualMeetingDateStringForRTMP(vmstatus, startTimeUTC, CurrentDate, endUTC);

                                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                    alertDialog.SetTitle("");
                                    alertDialog.SetMessage(remainingDate);
                                    alertDialog.SetPositiveButton("OK", (c, ev) => { });
                                    alertDialog.Create().Show();
                                }
                                else
                                {
                                    drawerLayout.CloseDrawers();
                                    Intent intent = new Intent(this, typeof(VideoPlayerFloatingActivity));
                                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    intent.PutExtra("ProgramItemId", "0");
                                    intent.PutExtra("virtualmeetingType", "youtube");
                                    intent.PutExtra("ComesFrom", MuxVodType.LiveStreaming.ToString());
                                    intent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);

                                    StartActivity(intent);
                                }
                            }
                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("hls"))
                            {
                                VirtualMeetingItemStatus vmstatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, CurrentDate, endUTC);
                                if (VirtualMeetingItemStatus.Upcoming.Equals(vmstatus) || VirtualMeetingItemStatus.NotAvailable.Equals(vmstatus))
                                {
                                    var remainingDate = GetEventVirtualMeetingDateStringForRTMP(vmstatus, startTimeUTC, CurrentDate, endUTC);

                                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                    alertDialog.SetTitle("");
                                    alertDialog.SetMessage(remainingDate);
                                    alertDialog.SetPositiveButton("OK", (c, ev) => { });
                                    alertDialog.Create().Show();
                                }
                                else
                                {
                                    drawerLayout.CloseDrawers();
                                    // The hls type uses the picture-in-picture player and passes
                                    // only the URL. The other player types also pass their type, a
                                    // program item id of "0" and the live-streaming origin.
                                    Intent intent = new Intent(this, typeof(PictureinPictureActivity));
                                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    intent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);

                                    StartActivity(intent);
                                }
                            }
                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vimeo"))
                            {
                                VirtualMeetingItemStatus vmstatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, CurrentDate, endUTC);
                                if (VirtualMeetingItemStatus.Upcoming.Equals(vmstatus) || VirtualMeetingItemStatus.NotAvailable.Equals(vmstatus))
                                {
                                    var remainingDate = GetEventVirtualMeetingDateStringForRTMP(vmstatus, startTimeUTC, CurrentDate, endUTC);

                                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                    alertDialog.SetTitle("");
                                    alertDialog.SetMessage(remainingDate);
                                    alertDialog.SetPositiveButton("OK", (c, ev) => { });
                                    alertDialog.Create().Show();
                                }
                                else
                                {
                                    drawerLayout.CloseDrawers();
                                    Intent intent = new Intent(this, typeof(VideoPlayerFloatingActivity));
                                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    intent.PutExtra("ProgramItemId", "0");
                                    intent.PutExtra("virtualmeetingType", "vimeo");
                                    intent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    intent.PutExtra("ComesFrom", MuxVodType.LiveStreaming.ToString());
                                    StartActivity(intent);
                                }
                            }
                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("vonage"))
                            {

                                // This type also needs both participant names. Without them, the
                                // user is offered the profile screen instead.
                                if (_myParticipantInfo != null && !string.IsNullOrWhiteSpace(_myParticipantInfo.FirstName) && !string.IsNullOrWhiteSpace(_myParticipantInfo.LastName))
                                {
                                    VirtualMeetingItemStatus vmstatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, CurrentDate, endUTC);
                                    if (VirtualMeetingItemStatus.Upcoming.Equals(vmstatus) || VirtualMeetingItemStatus.NotAvailable.Equals(vmstatus))
                                    {
                                        var remainingDate = GetEventVirtualMeetingDateStringForRTMP(vmstatus, startTimeUTC, CurrentDate, endUTC);

                                        Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                        alertDialog.SetTitle("");
                                        alertDialog.SetMessage(remainingDate);
                                        alertDialog.SetPositiveButton("OK", (c, ev) => { });
                                        alertDialog.Create().Show();
                                    }
                                    else
                                    {
                                        drawerLayout.CloseDrawers();
                                        Intent intent = new Intent(this, typeof(VideoPlayerFloatingActivity));
                                        intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                        intent.PutExtra("virtualmeetingType", "vonage");
                                        intent.PutExtra("ProgramItemId", "0");
                                        intent.PutExtra("ComesFrom", MuxVodType.LiveStreaming.ToString());
                                        intent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);

                                        StartActivity(intent);
                                    }
                                }
                                else
                                {
                                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                    alertDialog.SetMessage(GetString(Resource.String.please_update_your_profile_data));
                                    alertDialog.SetPositiveButton(GetString(Resource.String.ok), (s, args) =>
                                    {
                                        StartActivity(typeof(ProfileListActivity));
                                    });
                                    alertDialog.SetNegativeButton(GetString(Resource.String.cancel), (s, args) => { });
                                    alertDialog.Create().Show();
                                }
                            }
                            else if (_currentEventInfo.LiveStreamingDto.LiveStreamType.ToLower().Equals("rtmp"))
                            {
                                // The rtmp type takes its start and end from VirtualMeetingDetails
                                // instead of the stream's own dates, so that object must be
                                // present.
                                RenleDex.Standard.Model.EventVirtualMeetingDetails VirtualMeetingDetails = _currentEventInfo.LiveStreamingDto.VirtualMeetingDetails;
                                VirtualMeetingItemStatus vmstatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(VirtualMeetingDetails.VirtualMeetingItemStartUTC, CurrentDate, VirtualMeetingDetails.VirtualMeetingItemEndUTC);
                                if (VirtualMeetingItemStatus.Upcoming.Equals(vmstatus) || VirtualMeetingItemStatus.NotAvailable.Equals(vmstatus))
                                {
                                    var remainingDate = GetEventVirtualMeetingDateStringForRTMP(vmstatus, VirtualMeetingDetails.VirtualMeetingItemStartUTC, CurrentDate, VirtualMeetingDetails.VirtualMeetingItemEndUTC);

                                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                    alertDialog.SetTitle("");
                                    alertDialog.SetMessage(remainingDate);
                                    alertDialog.SetPositiveButton("OK", (c, ev) => { });
                                    alertDialog.Create().Show();
                                }
                                else
                                {
                                    drawerLayout.CloseDrawers();
                                    Intent intent = new Intent(this, typeof(VideoPlayerFloatingActivity));
                                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                    intent.PutExtra("virtualmeetingType", "rtmp");
                                    intent.PutExtra("ProgramItemId", "0");
                                    intent.PutExtra("ComesFrom", MuxVodType.LiveStreaming.ToString());
                                    intent.PutExtra("videoUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);

                                    StartActivity(intent);
                                }
                            }
                            else
                            {
                                VirtualMeetingItemStatus vmstatus = VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(startTimeUTC, CurrentDate, endUTC);
                                if (VirtualMeetingItemStatus.Upcoming.Equals(vmstatus) || VirtualMeetingItemStatus.NotAvailable.Equals(vmstatus))
                                {
                                    var remainingDate = GetEventVirtualMeetingDateStringForRTMP(vmstatus, startTimeUTC, CurrentDate, endUTC);

                                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                                    alertDialog.SetTitle("");
                                    alertDialog.SetMessage(remainingDate);
                                    alertDialog.SetPositiveButton("OK", (c, ev) => { });
                                    alertDialog.Create().Show();
                                }
                                else
                                {
                                    drawerLayout.CloseDrawers();
                                    string privateEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode")).Result;
                                    // Any other type opens VirtualMeetingHelperActivity with the
                                    // meeting URL, type, base link, access code, event id and
                                    // stored event code.
                                    Intent intent = new Intent(this, typeof(VirtualMeetingHelperActivity));

                                    intent.PutExtra("MeetingUrl", _currentEventInfo.LiveStreamingDto.LiveStreamData);
                                    intent.PutExtra("MeetingType", _currentEventInfo.LiveStreamingDto.LiveStreamType);
                                    intent.PutExtra("MeetingUrlAdmin", _currentEventInfo.LiveStreamingDto.LiveStreamBaseLink);
                                    intent.PutExtra("MeetingCode", _currentEventInfo.LiveStreamingDto.LiveStreamingAccessCode);
                                    intent.PutExtra("GlobleEventId", _eventId);
                                    intent.PutExtra("GlobleEventcode", privateEventCode);

                                    StartActivity(intent);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.network_msg), ToastLength.Short)!.Show();
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace24: " + ex.StackTrace); }
        }

        /// <summary>
        /// Builds the message for a stream that cannot be watched yet. The start and current times
        /// must have values, since .Value throws otherwise. Upcoming with now before the start
        /// gives the will-be-on text plus the start time, formatted by TimeZoneHelper in local
        /// time. NotAvailable gives the not-available text. Anything else, including Upcoming when
        /// now is not before the start, gives an empty string.
        /// </summary>
        private string GetEventVirtualMeetingDateStringForRTMP(VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, DateTime? endTimeUTC)
        {
            string timeZoneName = TimeZoneInfo.Local.Id.Replace('_', ' '); //replace underscore with space
            DateTime currentDateLocal;
            // ToLocalTime treats an Unspecified DateTime as UTC, so server times without a kind
            // are still converted.
            DateTime startTimeLocal = startTimeUTC.Value.ToLocalTime();

            currentDateLocal = currentUTC.Value.ToLocalTime();

            if (vmItemStatus == VirtualMeetingItemStatus.Upcoming)
            {
                // Ticks are compared on the UTC values, before any local conversion, so the test
                // is unaffected by the device time zone.
                if (currentUTC.Value.Ticks < startTimeUTC.Value.Ticks)
                {
                    string formattedStreamStartTime;
                    if (currentDateLocal.Day == startTimeLocal.Day)
                    {
                        formattedStreamStartTime = TimeZoneHelper.GetFormattedStreamDateTime(startTimeLocal, currentDateLocal);
                        return this.Resources.GetString(Resource.String.stream_will_on) + " " + formattedStreamStartTime;
                    }
                    else
                    {
                        string formatStreamStartTime1 = TimeZoneHelper.GetFormattedStreamDateTime(startTimeLocal, currentDateLocal);

                        return this.Resources.GetString(Resource.String.stream_will_on) + " " + formatStreamStartTime1;
                    }
                }
            }

            else if (vmItemStatus == VirtualMeetingItemStatus.NotAvailable)
            {
                return this.Resources.GetString(Resource.String.stream_not_available);
            }

            return string.Empty;
        }


        /// <summary>
        /// Runs when a player raises ChatStatus. It picks the chat screen the same way as OpenChat,
        /// adds a COME_FROM value of 7 as an sbyte for the chat screen, and closes the drawer. When
        /// the event is raised on the UI thread, the choice runs at once, before the background
        /// task reads intent. Offline, only the toast shows.
        /// </summary>
        private void WatchLiveChatClick(string obj)
        {
            Intent intent = null;
            if (Networking.IsNetworkAvailable(this))
            {
                RunOnUiThread(() =>
                {
                    _myParticipantInfo = EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId);

                    if (_myParticipantInfo != null && _myParticipantInfo.FirstName.IsValidString() && _myParticipantInfo.LastName.IsValidString())
                    {
                        intent = new Intent(this, typeof(ChatWebActivity));
                        intent.PutExtra("COME_FROM", (sbyte)7);
                    }
                    else
                    {
                        intent = new Intent(this, typeof(ChatNoProfile));
                    }
                });
            }
            else
            {
                Toast.MakeText(this, this.Resources.GetString(Resource.String.network_msg), ToastLength.Short)!.Show();
            }
            Task.Run(() =>
            {
                AddValueInIntent(intent);
                RunOnUiThread(() =>
                {
                    if (intent == null)
                    {
                        return;
                    }
                    StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                });
            });
            drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Continues the flow that asked for the permission, chosen by request code. A request
        /// counts as granted when no result is Denied, so an empty result array also counts as
        /// granted. A denial sends the user to the settings screen with a matching message, and
        /// unknown codes go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == CAMERA_REQUEST)
            {
                bool ispermission = true;
                foreach (Permission itr in grantResults)
                {
                    if (itr == Permission.Denied)
                        ispermission = false;
                }

                if (ispermission)
                {
                    var qrScannerIntent = new Intent(this, typeof(QRScannerActivity));

                    // The camera and check-in codes open the same check-in scanner, with EventId
                    // added to its extras.
                    Task.Run(() =>
                    {
                        qrScannerIntent.PutExtra("EventId", _eventId);
                        qrScannerIntent.PutExtra("OverrideBackButton", false);
                        qrScannerIntent.PutExtra("WebAccess", false);
                        qrScannerIntent.PutExtra("Title", Resources.GetString(Resource.String.check_in));

                        AddValueInIntent(qrScannerIntent);
                        RunOnUiThread(() =>
                        {
                            StartActivity(qrScannerIntent);
                            this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                        });
                    });
                }
                else
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.setting_permission_failed_forCamera));
            }
            else if (requestCode == StORAGE_REQUEST)
            {
                bool ispermission = true;
                foreach (Permission itr in grantResults)
                {
                    if (itr == Permission.Denied)
                        ispermission = false;
                }

                if (ispermission)
                {
                    OpenLicencePDFfile();
                }
                else
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.setting_permission_failed_forStorageImage));
            }
            else if (requestCode == CHECK_IN_REQUEST)
            {
                bool ispermission = true;
                foreach (Permission itr in grantResults)
                {
                    if (itr == Permission.Denied)
                        ispermission = false;
                }

                if (ispermission)
                {
                    var qrScannerIntent = new Intent(this, typeof(QRScannerActivity));

                    Task.Run(() =>
                    {
                        qrScannerIntent.PutExtra("EventId", _eventId);
                        qrScannerIntent.PutExtra("OverrideBackButton", false);
                        qrScannerIntent.PutExtra("WebAccess", false);
                        qrScannerIntent.PutExtra("Title", Resources.GetString(Resource.String.check_in));

                        AddValueInIntent(qrScannerIntent);
                        RunOnUiThread(() =>
                        {
                            StartActivity(qrScannerIntent);
                            this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                        });
                    });
                }
                else
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.setting_permission_failed_forCamera));
            }
            else if (requestCode == SCANNER_REQUEST)
            {
                try
                {

                    // The web-access branch reads the app id, event id and event code from storage
                    // synchronously instead of using the fields.
                    int currentAppId = SecureStorageWrapper.GetCurrentAppId().Result;

                    var GlobleEventId = SecureStorageWrapper.GetEventId(currentAppId).Result;

                    string privateEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "GlobalEventCode")).Result;
                    bool ispermission = true;
                    foreach (Permission itr in grantResults)
                    {
                        if (itr == Permission.Denied)
                            ispermission = false;
                    }

                    if (ispermission)
                    {
                        var qrScannerIntent = new Intent(this, typeof(QRScannerActivity));

                        Task.Run(() =>
                        {
                            qrScannerIntent.PutExtra("EntityId", 0);
                            qrScannerIntent.PutExtra("EventId", GlobleEventId);
                            qrScannerIntent.PutExtra("OverrideBackButton", false);
                            qrScannerIntent.PutExtra("WebAccess", true);
                            qrScannerIntent.PutExtra("Title", Resources.GetString(Resource.String.WebAccess));

                            AddValueInIntent(qrScannerIntent);
                            // EventCode and WebAccessModule are put after AddValueInIntent, since
                            // they do not depend on it. An empty stored code means a public event.
                            if (string.IsNullOrEmpty(privateEventCode))
                            {
                                qrScannerIntent.PutExtra("EventCode", string.Empty);
                                qrScannerIntent.PutExtra("WebAccessModule", "PublicEvent");
                            }
                            else
                            {
                                qrScannerIntent.PutExtra("EventCode", privateEventCode);
                                qrScannerIntent.PutExtra("WebAccessModule", "PrivateEvent");
                            }
                            RunOnUiThread(() =>
                            {
                                StartActivity(qrScannerIntent);
                                this.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                            });
                        });
                    }
                    else
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.setting_permission_failed_forCamera));
                    }
                }
                catch (Exception ex) { Console.WriteLine("BaseActivity: " + ex.StackTrace); }
            }

            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        #region Inapp Update Manager
        /// <summary>
        /// Request code for the update flow. OnActivityResult matches it to tell the update result
        /// apart from other results.
        /// </summary>
        const int RequestCode = 100;

        IAppUpdateManager _appUpdateManager;
        /// <summary>
        /// Asks the in-app update API for update info on each drawer opening, except in the dev
        /// build. An update that is already downloaded gets a restart snackbar; otherwise an
        /// immediate update starts when that type is allowed. Any error is ignored.
        /// </summary>
        private async void CheckForInAppUpdate()
        {
            if (EventApp.Core.Utils.IsDevApp())
            {
                return;
            }

            try
            {
                _appUpdateManager = AppUpdateManagerFactory.Create(this);
                var appUpdateInfoTask = await _appUpdateManager.GetAppUpdateInfo();

                if (appUpdateInfoTask is AppUpdateInfo appUpdateInfo)
                {
                    if (appUpdateInfo.UpdateAvailability() == UpdateAvailability.UpdateAvailable)
                    {
                        if (appUpdateInfo.InstallStatus() == InstallStatus.Downloaded)
                        {
                            ShowSnackbarForCompleteUpdate(appUpdateInfo);
                        }

                        else if (appUpdateInfo.IsUpdateTypeAllowed(AppUpdateType.Immediate))
                        {
                            StartInAppUpdate(appUpdateInfo);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The snackbar stays until the user acts on it, and its restart action starts the
        /// immediate flow with the same update info.
        /// </summary>
        private void ShowSnackbarForCompleteUpdate(AppUpdateInfo appUpdateInfoTask)
        {
            Snackbar.Make(FindViewById(Android.Resource.Id.Content), Resource.String.new_update_downloaded, Snackbar.LengthIndefinite)
                    .SetAction(Resource.String.restart, v => StartInAppUpdate(appUpdateInfoTask))
                    .Show();
        }

        /// <summary>
        /// Starts the immediate, full-screen update flow, whose result arrives in OnActivityResult
        /// with RequestCode. Failures are logged or shown only in the dev build.
        /// </summary>
        private void StartInAppUpdate(AppUpdateInfo appUpdateInfo)
        {
            try
            {
                var appUpdateOptions = AppUpdateOptions.DefaultOptions(AppUpdateType.Immediate);
                var updateResult = _appUpdateManager.StartUpdateFlowForResult(appUpdateInfo, this, appUpdateOptions, RequestCode);

                if (!updateResult)
                {
                    if (EventApp.Core.Utils.IsDevApp())
                    {
                        Log.Error("InAppUpdate", "Failed to start the update flow.");
                    }
                }
            }
            catch (Exception ex)
            {
                if (EventApp.Core.Utils.IsDevApp())
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short)!.Show();
                    Log.Error("InAppUpdate", "Error starting update flow: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Handles the update flow result. OK shows a toast. Any other result shows a dialog that
        /// cannot be dismissed by touching outside, and its button runs the update check again.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == RequestCode)
            {
                if (resultCode == Result.Ok)
                {
                    Toast.MakeText(this, Resource.String.app_will_be_updated_after_restart, ToastLength.Short)!.Show();
                }
                else
                {
                    Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);
                    alertDialog.SetMessage(GetString(Resource.String.download_cancelled));
                    alertDialog.SetPositiveButton(GetString(Resource.String.take_me_to_eventapp), (s, args) =>
                    {
                        CheckForInAppUpdate();
                    });
                    var dialog = (Dialog)alertDialog.Create();
                    dialog.SetCanceledOnTouchOutside(false);
                    dialog.Show();
                }
            }
        }

        #endregion

        #region Multi language
        /// <summary>
        /// Wraps the base context through LocaleHelper.onAttach before the activity uses it, so
        /// resources resolve in the chosen language from the start.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            var baseContext = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(baseContext);
        }
        #endregion
    }
}
