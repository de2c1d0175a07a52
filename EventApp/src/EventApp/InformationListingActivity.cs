/*
 * Lists the event's information folders and top-level items in two RecyclerViews. LoadAsync
 * restores the session values, refreshes the local category store from the server when online,
 * then reads the folders and the group-filtered items back from that store; ShowLists builds both
 * adapters from them. The folders and items fields hold exactly what the adapters show, so the
 * click handlers index them by position. A tap fills an intent with the session and item extras
 * off the UI thread, then starts the next screen with a slide animation on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// Menu Information: the event's information folders and its top-level items, fetched from the
    /// server into the local store and shown for the participant's groups. A folder with one item
    /// opens that item; any other folder opens its list. An item opens the pager of the top-level
    /// items at its position.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class InformationListingActivity : DrawerBaseActivity
    {
        private TextView txtBackIcon, lblMainHeaderTitle, emptyList;
        private RelativeLayout RelativeTopNav;
        private RecyclerView folderRecyclerView, itemsRecyclerView;
        private InformationFolderAdapter folderAdapter;
        private InformationItemsAdapter itemsAdapter;
        /// <summary>
        /// Replaced in LoadAsync and read by the click handlers by position.
        /// </summary>
        private List<CategoryFolder> folders = new List<CategoryFolder>();
        private List<CustomCategoryItem> items = new List<CustomCategoryItem>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.information_listing);
            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
            emptyList = FindViewById<TextView>(Resource.Id.emptyList);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            folderRecyclerView = FindViewById<RecyclerView>(Resource.Id.folderRecyclerView);
            itemsRecyclerView = FindViewById<RecyclerView>(Resource.Id.itemsRecyclerView);
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // On this screen the header icon is a menu button that opens the drawer, not a back
            // button.
            txtBackIcon.Text = "\uF0C9";
            txtBackIcon.Click += delegate { OpenDrawer(); };
            lblMainHeaderTitle.Text = Resources.GetString(Resource.String.Information);
            emptyList.Text = Resources.GetString(Resource.String.No_information);
            // Hidden until ShowLists knows whether both lists are empty.
            emptyList.Visibility = ViewStates.Gone;

            // Not awaited, so OnCreate returns at once and the lists appear when loading finishes.
            LoadAsync();
        }

        /// <summary>
        /// The session comes from the intent when the caller passed it, else from storage; the
        /// server's changes are fetched when there is a connection, and the local store answers in
        /// any case.
        /// </summary>
        private async void LoadAsync()
        {
            await GetValuesFromIntentOrPrefsAsync();
            // Null when there is no event info, in which case ShowLists skips the branding.
            customBranding = _currentEventInfo?.CustomBrandingTheme;
            if (Networking.IsNetworkAvailable(this))
            {
                // Offline this step is skipped, and the lists come from whatever the store already
                // holds.
                await CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, _eventId.ToString());
            }
            // A null from the store becomes an empty list, so the Any and Count checks work.
            folders = await CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCategoryFolders(_eventId) ?? new List<CategoryFolder>();
            items = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetTopLevelCustomCategoryListWithParticipantGroups(_eventId, _participantGroups);
            ShowLists();
            Menu_Open();
        }

        private void ShowLists()
        {
            if (customBranding != null)
            {
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                lblMainHeaderTitle.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
            }
            folderAdapter = new InformationFolderAdapter(_eventId, _participantGroups, customBranding);
            folderAdapter.ItemClick += FolderAdapter_ItemClick;
            folderRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            folderRecyclerView.SetAdapter(folderAdapter);
            folderAdapter.updateList(folders);

            itemsAdapter = new InformationItemsAdapter(customBranding);
            itemsAdapter.ItemClick += ItemsAdapter_ItemClick;
            itemsRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            itemsRecyclerView.SetAdapter(itemsAdapter);
            itemsAdapter.updateList(items);

            // For example, no folders and no items show the empty text, while one folder and no
            // items hide it.
            emptyList.Visibility = folders.Any() || items.Any() ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// The pager of top-level items opens at the tapped row; links carry their title and URL.
        /// </summary>
        private void ItemsAdapter_ItemClick(object sender, int position)
        {
            // Ignores positions outside the list, such as a tap on a row that is being removed.
            if (position < 0 || position >= items.Count)
            {
                return;
            }
            var item = items[position];
            var intent = new Intent(this, typeof(InformationDetailsSlideActivity));
            Task.Run(() =>
            {
                // AddValueInIntent's extras are added first, then the item's own.
                AddValueInIntent(intent);
                intent.PutExtra("subId", item.Id);
                // The pager opens at the tapped row's index within the top-level items.
                intent.PutExtra("IndexId", position);
                intent.PutExtra("InfoTitle", item.Name);
                // The "Main" prefix marks a launch from the top-level list; the folder path uses
                // "Folder" with the same suffixes.
                if (item.ContentType == "ExternalUrl")
                {
                    intent.PutExtra("ActivityType", "MainExternalUrl");
                    intent.PutExtra("ExternalUrl", item.ContentUrl);
                }
                else
                {
                    intent.PutExtra("ActivityType", "MainNormal");
                }
                RunOnUiThread(() =>
                {
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                });
            });
        }

        /// <summary>
        /// A folder with exactly one item for this participant opens that item, as a pinned folder
        /// does; any other folder opens its list.
        /// </summary>
        private void FolderAdapter_ItemClick(object sender, int position)
        {
            if (position < 0 || position >= folders.Count)
            {
                return;
            }
            var folder = folders[position];
            // Queries the store on the UI thread, with the same group filter as the adapters.
            var folderItems = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(folder.Id, _eventId, _participantGroups);
            Intent intent;
            // A folder with one visible item opens the pager at index 0; a folder with zero or
            // several items opens the folder list.
            if (folderItems.Count == 1)
            {
                intent = new Intent(this, typeof(InformationDetailsSlideActivity));
                // subId holds the folder id here, not the item's.
                intent.PutExtra("subId", folder.Id);
                intent.PutExtra("IndexId", 0);
                intent.PutExtra("InfoTitle", folderItems[0].Name);
                if (folderItems[0].ContentType == "ExternalUrl")
                {
                    intent.PutExtra("ActivityType", "FolderExternalUrl");
                    intent.PutExtra("ExternalUrl", folderItems[0].ContentUrl);
                }
                else
                {
                    intent.PutExtra("ActivityType", "FolderNormal");
                }
            }
            else
            {
                intent = new Intent(this, typeof(InformationSpeakerActivity));
                // Here subId is passed as a string, while the pager branch passes an int.
                intent.PutExtra("subId", folder.Id.ToString());
                intent.PutExtra("FolderName", folder.Name);
            }
            Task.Run(() =>
            {
                AddValueInIntent(intent);
                RunOnUiThread(() =>
                {
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                });
            });
        }
    }
}
