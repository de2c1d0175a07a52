/*
 * Shows one information folder as a list: the folder id and header title come from the intent, and
 * tapping a row opens InformationDetailsSlideActivity at that row's position. LoadAsync first
 * loads the session values. When online, it also fetches the server's category changes. It then
 * reads the folder's items from the local store, filtered by the participant's groups, and keeps
 * them in folderItems. The adapter rows are built from folderItems in the same order, so one list
 * position indexes both, and the click handler relies on that. InformationSpeakerAdapter draws
 * each row, with a circular icon when the item has an image URL and a font glyph otherwise.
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
using Bumptech.Glide;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The items of one information folder (subId, from the listing or a pinned folder in the
    /// drawer) that the participant's groups may see; a row opens the folder's pager at that item.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class InformationSpeakerActivity : DrawerBaseActivity
    {
        private TextView txtBackIcon, lblMainHeaderTitle, emptyList;
        private RelativeLayout RelativeTopNav;
        private ListView InformationListView;
        /// <summary>
        /// Parsed from the "subId" string extra; stays 0 when that extra is missing or is not a
        /// number.
        /// </summary>
        private int folderId;
        /// <summary>
        /// Filled by LoadAsync and empty until then; its order matches the adapter's rows, so a
        /// tapped position indexes it directly.
        /// </summary>
        private List<CustomCategoryItem> folderItems = new List<CustomCategoryItem>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.information_speaker);
            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
            emptyList = FindViewById<TextView>(Resource.Id.emptyList);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            InformationListView = FindViewById<ListView>(Resource.Id.InformationListView);
            // TryParse leaves folderId at 0 on failure, for example for "abc" or a missing extra,
            // and 0 is then the folder id passed to the store query.
            int.TryParse(Intent.GetStringExtra("subId"), out folderId);
            lblMainHeaderTitle.Text = Intent.GetStringExtra("FolderName");
            emptyList.Text = Resources.GetString(Resource.String.No_information);
            // Hidden until the items are known; LoadAsync shows it only when no row was built.
            emptyList.Visibility = ViewStates.Gone;
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // From the drawer the icon opens the menu; from the listing it goes back.
            if (Intent.GetBooleanExtra("FromLeftMenu", false))
            {
                txtBackIcon.Text = "\uF0C9";
                txtBackIcon.Click += delegate { OpenDrawer(); };
            }
            else
            {
                txtBackIcon.Text = "\uF104";
                txtBackIcon.Click += delegate { Finish(); };
            }
            InformationListView.ItemClick += InformationListView_ItemClick;

            // Not awaited: OnCreate returns while the session and items load, and the list is
            // filled when LoadAsync reaches the adapter step.
            LoadAsync();
        }

        /// <summary>
        /// The session comes from the intent when the caller passed it, else from storage; the
        /// folder's items come from the server's changes and the local store.
        /// </summary>
        private async void LoadAsync()
        {
            await GetValuesFromIntentOrPrefsAsync();
            // Read only after the session values are loaded, since _currentEventInfo is set there;
            // null when there is no event info, which skips the branding below.
            customBranding = _currentEventInfo?.CustomBrandingTheme;
            // As the listing: the server's changes first when there is a connection (a pinned
            // folder may be opened before the listing ever was).
            if (Networking.IsNetworkAvailable(this))
            {
                // The result is not used; the call is awaited so that the local read below runs
                // only after it finishes.
                await CustomCategoryAPI.GetInstance(Util.DBManagerParams).GetCustomCategories(_authToken, _eventId.ToString());
            }
            // Only items visible to the participant's groups come back, and folderItems is
            // replaced rather than appended to.
            folderItems = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(folderId, _eventId, _participantGroups);
            // srNo is the row's index in folderItems, so the third item gets 2.
            var rows = folderItems.Select((x, i) => new informationSpeakerBaseClass
            {
                Id = x.Id,
                srNo = i,
                InformationImage = x.IconUrl,
                InformationTitle = x.Name,
                ContentType = x.ContentType,
                ContentUrl = x.ContentUrl,
            }).ToList();
            if (customBranding != null)
            {
                // Color.ParseColor throws on a string it cannot read as a colour, so the branding
                // values must be valid colour strings.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                lblMainHeaderTitle.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
            }
            InformationListView.Adapter = new InformationSpeakerAdapter(this, rows);
            // The empty-list message shows only when the folder has no visible items.
            emptyList.Visibility = rows.Any() ? ViewStates.Gone : ViewStates.Visible;
            Menu_Open();
        }

        /// <summary>
        /// The folder's pager opens at the tapped row; links carry their title and URL.
        /// </summary>
        private void InformationListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position is valid for folderItems because the rows were built from it in the
            // same order.
            var item = folderItems[e.Position];
            var intent = new Intent(this, typeof(InformationDetailsSlideActivity));
            // The extras are filled off the UI thread, and starting the activity with its
            // transition goes back to the UI thread.
            Task.Run(() =>
            {
                AddValueInIntent(intent);
                intent.PutExtra("subId", folderId);
                // The pager opens at this index, which is the same position the item has in the
                // folder list.
                intent.PutExtra("IndexId", e.Position);
                intent.PutExtra("InfoTitle", item.Name);
                // This is an exact, case-sensitive match; any other content type, including null,
                // opens as a normal folder item.
                if (item.ContentType == "ExternalUrl")
                {
                    intent.PutExtra("ActivityType", "FolderExternalUrl");
                    intent.PutExtra("ExternalUrl", item.ContentUrl);
                }
                else
                {
                    intent.PutExtra("ActivityType", "FolderNormal");
                }
                RunOnUiThread(() =>
                {
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                });
            });
        }
    }

    /// <summary>
    /// Rows of a folder's items: the item's icon, or a glyph when it has none, its title and an
    /// arrow.
    /// </summary>
    public class InformationSpeakerAdapter : BaseAdapter<informationSpeakerBaseClass>
    {
        private readonly Activity context;
        private readonly List<informationSpeakerBaseClass> items;

        public InformationSpeakerAdapter(Activity context, List<informationSpeakerBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }

        public override informationSpeakerBaseClass this[int position] => items[position];
        public override int Count => items.Count;
        /// <summary>
        /// Row ids are the category items' Id values, not their positions.
        /// </summary>
        public override long GetItemId(int position) => items[position].Id;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            InformationSpeakerItemHolder holder;
            // A recycled view already carries its holder in Tag, so the view lookups run once per
            // inflated view.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.information_speaker_item, null);
                holder = new InformationSpeakerItemHolder
                {
                    LinListItemLayout = view.FindViewById<LinearLayout>(Resource.Id.LinListItemLayout),
                    LinTitleLayout = view.FindViewById<LinearLayout>(Resource.Id.LinTitleLayout),
                    imgInformation = view.FindViewById<ImageView>(Resource.Id.imgInformation),
                    lblInformationTitle = view.FindViewById<TextView>(Resource.Id.lblInformationTitle),
                    txtDetailArrow = view.FindViewById<TextView>(Resource.Id.txtDetailArrow),
                    lblInformationIcon = view.FindViewById<TextView>(Resource.Id.lblInformationIcon),
                };
                view.Tag = holder;
            }
            else
            {
                holder = (InformationSpeakerItemHolder)view.Tag;
            }
            var item = items[position];
            holder.lblInformationTitle.Text = item.InformationTitle;
            holder.txtDetailArrow.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            holder.txtDetailArrow.Text = "\uF105";
            // Both branches set the visibility of both views, because a recycled row may still be
            // showing the other state.
            if (item.InformationImage.IsValidString())
            {
                holder.imgInformation.Visibility = ViewStates.Visible;
                holder.lblInformationIcon.Visibility = ViewStates.Gone;
                // Glide loads the URL asynchronously and crops the image to a circle.
                Glide.With(context).Load(item.InformationImage).CircleCrop().Into(holder.imgInformation);
            }
            else
            {
                holder.imgInformation.Visibility = ViewStates.Gone;
                holder.lblInformationIcon.Visibility = ViewStates.Visible;
                holder.lblInformationIcon.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                holder.lblInformationIcon.Text = "\uF05A";
            }
            return view;
        }
    }
}
