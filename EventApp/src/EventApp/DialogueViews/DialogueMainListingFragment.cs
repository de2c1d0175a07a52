/*
 * Shows an event's dialogue messages as two lists, top-level items and folders, each in its own
 * RecyclerView with an adapter, inside a host DialogActivity. On resume it either fetches from the
 * server or reuses the local database, depending on how long ago notifications were last requested
 * and whether the screen was opened from a push. Server fetches run on a background task and then
 * hop to the UI thread to reload both lists from the database. SetData applies the filter and sort
 * indices kept on the activity, and SetVisibility then shows or hides views. For a push launch,
 * SetVisibility then opens the notified item once. Taps replace the dialogue frame with folder or
 * detail fragments on the back stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Adapter.Common;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Models;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Notification = RenleDex.Standard.Model.Notification;

namespace EventApp.DialogueViews
{
    public class DialogueMainListingFragment : Fragment
    {
        ImageView imgAdvertise, FilterRedDot, TxtFilterIcon, img_refresh_content;
        LinearLayout linearLayoutbottom;
        ConstraintLayout RelativeTopNav;
        /// <summary>
        /// FolderCount is the folder total before the list is trimmed to two; GetValuesFromDataBase
        /// zeroes it so SetData recounts. dialogueId is the pushed notification's id and is cleared
        /// to 0 once handled.
        /// </summary>
        int appId, FolderCount = 0, dialogueId;
        /// <summary>
        /// Both lists are replaced on every reload, and filtered or sorted copies are assigned
        /// back, so click positions always index the same list the adapter shows.
        /// </summary>
        List<DialogueItemModel> DialogueTopLevelList = new List<DialogueItemModel>();
        List<DialogueItemModel> DialogueFolderList = new List<DialogueItemModel>();
        RecyclerView TopLevelItemRecycleView, FolderRecyclerView;
        TextView TxtSliderIcon, TxtHeading, TxtViewAllLevel, TxtFolderLevel, TxtShowFolderLevel, TxtTopLevel, TxtEmptyList, TxtClearFilter;
        SwipeRefreshLayout SwipeRefresher;
        FolderDialogueAdapter FolderListAdapter;
        TopLevelDialogueAdapter TopLevelListAdapter;
        /// <summary>
        /// Set only in OnAttach when the host is a DialogActivity; nearly every method dereferences
        /// it without a null check.
        /// </summary>
        DialogActivity Ctx;
        AndroidX.Fragment.App.Fragment fragment;
        /// <summary>
        /// pushEvent equal to "Push" together with a nonzero dialogueId makes the screen open that
        /// notification; _authToken is copied from Ctx in SetColors.
        /// </summary>
        string pushEvent = string.Empty, _authToken = string.Empty;
        /// <summary>
        /// isBottomSheetVisible stops a second filter sheet from opening, isRefresh makes the next
        /// SetData scroll to the top, and isComingFromBackground lets OnResume skip reloading after
        /// a plain pause.
        /// </summary>
        bool isBottomSheetVisible = false, isRefresh = false, isComingFromBackground = false;

		/// <summary>
		/// Leaves pushEvent empty and dialogueId 0, so no notification is opened automatically.
		/// </summary>
		public DialogueMainListingFragment()
        {

        }

        /// <summary>
        /// Used when the screen is opened for a specific notification, such as from a push.
        /// </summary>
        public DialogueMainListingFragment(string pushEvent, int dialogueId)
        {
            this.pushEvent = pushEvent;
            this.dialogueId = dialogueId;     
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // Any other host leaves Ctx null.
            if (context is DialogActivity)
                Ctx = (DialogActivity)context;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Clearing isComingFromBackground here means the OnResume that follows a fresh view,
        /// including a return from the back stack, reloads the data.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
            isComingFromBackground = false;
            var view = inflater.Inflate(Resource.Layout.dialogue_main_listing, container, false);
            InitViews(view);
            return view;

        }

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Looks up every view, sets the header glyph, advertisement and heading, then applies
        /// colours, attaches the adapters and wires handlers. Adapters must exist before any
        /// SetData call, which comes later from OnResume.
        /// </summary>
        private void InitViews(Android.Views.View view)
        {
            TxtSliderIcon = view.FindViewById<TextView>(Resource.Id.txt_left_img);
            TxtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            // Glyph drawn with the FontAwesome typeface; tapping it opens the activity's drawer.
            TxtSliderIcon.Text = "\uf0c9";

            TxtHeading = view.FindViewById<TextView>(Resource.Id.txt_header);

            TxtFilterIcon = view.FindViewById<ImageView>(Resource.Id.filter_img);
            img_refresh_content = view.FindViewById<ImageView>(Resource.Id.img_refresh_content);
            TxtEmptyList = view.FindViewById<TextView>(Resource.Id.txt_empty_list);

            TxtViewAllLevel = view.FindViewById<TextView>(Resource.Id.txt_veiw_all_level);
            TxtFolderLevel = view.FindViewById<TextView>(Resource.Id.txt_folder_level);
            TxtClearFilter = view.FindViewById<TextView>(Resource.Id.clear_filter);
            TxtShowFolderLevel = view.FindViewById<TextView>(Resource.Id.txt_show_folder_level);
            TxtTopLevel = view.FindViewById<TextView>(Resource.Id.txt_top_lvl);
            FilterRedDot = view.FindViewById<ImageView>(Resource.Id.filter_red);

            SwipeRefresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresher);
            TopLevelItemRecycleView = view.FindViewById<RecyclerView>(Resource.Id.rv_top_recyclerView);
            FolderRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.rv_rv_folder_recycler_view);

            imgAdvertise = view.FindViewById<ImageView>(Resource.Id.advertise_dialogue_item);
            linearLayoutbottom = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_dialogue_ad);
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.top_nav_layout);
            TxtSliderIcon.Click += delegate
            {
                Ctx.OpenDrawer();
            };
            var metrics = Resources.DisplayMetrics;
            // On tablets the advertisement image is fitted inside its bounds instead of using the
            // layout's scale type.
            if (Util.IsTablet(Ctx, metrics))
            {
                imgAdvertise.SetScaleType(ImageView.ScaleType.FitCenter);
            }
            Util.GenerateAdvertisement(Context, null, Ctx._eventId, imgAdvertise, linearLayoutbottom, _authToken);
            // Uses the event's custom menu name for the messages item when one exists, otherwise
            // the default dialogue string.
            TxtHeading.Text = Core.HelperClasses.EventHelper.GetBaseMenuName(Ctx._currentEventInfo?.CustomMenuItemTranslations, CustomMenuItemType.MoreMessages) ?? Resources.GetString(Resource.String.str_dialogue);
            SetColors();
            BindTopLevelViews();
            BindFolderViews();
            BindViews();
            // Closes the drawer in case it was left open when this screen was opened from it.
            Ctx.drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Copies appId and _authToken from the activity, then tints the header with the event's
        /// branding theme. A colour that fails to parse stops the remaining tints and is only
        /// logged.
        /// </summary>
        private void SetColors()
        {
            appId = Ctx._appId;
            _authToken = Ctx._authToken;
            try
            {
                if (Ctx._currentEventInfo != null)
                {
                    RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Ctx._currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    TxtSliderIcon.SetTextColor(Android.Graphics.Color.ParseColor(Ctx._currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    TxtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Ctx._currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    // SrcIn replaces the icon's colour with the theme font colour while keeping
                    // its shape.
                    TxtFilterIcon.SetColorFilter(new Android.Graphics.PorterDuffColorFilter(Android.Graphics.Color.ParseColor(Ctx._currentEventInfo.CustomBrandingTheme.PrimaryFontColor), Android.Graphics.PorterDuff.Mode.SrcIn));
                    img_refresh_content.SetColorFilter(new Android.Graphics.PorterDuffColorFilter(Android.Graphics.Color.ParseColor(Ctx._currentEventInfo.CustomBrandingTheme.PrimaryFontColor), Android.Graphics.PorterDuff.Mode.SrcIn));

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void BindViews()
        {
            // The flag stays true until onBottomSheetClosed runs, so repeated taps cannot stack
            // sheets.
            TxtFilterIcon.Click += delegate(object sender, EventArgs r)
            {
                if (!isBottomSheetVisible)
                {
                    var bottomSheetFragment = new BottomSheetFragment();
                    bottomSheetFragment.BottomSheetClosed += onBottomSheetClosed;
                    bottomSheetFragment.Show(FragmentManager, base.Tag);
                    isBottomSheetVisible = true;
                }
            };

            // Resets filter and sort on the activity to their defaults and rebuilds from the local
            // database without a server call.
            TxtClearFilter.Click += delegate(object sender, EventArgs r)
            {
                Ctx.FilterSelectedIndex = 0;
                Ctx.SortSelectedIndex = 0;
                GetValuesFromDataBase();
            };

            // Forces a server fetch behind the progress HUD.
            img_refresh_content.Click += delegate(object sender, EventArgs r)
            {
                AddValuesToDatabase();
            };

            SwipeRefresher.Refresh += HandleRefresh;
            TxtViewAllLevel.Click += OpenFolderListFragment;
        }

        /// <summary>
        /// Reloads from the database so the filter and sort indices held on Ctx are reapplied. The
        /// flag check ignores a close event when no sheet was recorded as open.
        /// </summary>
        private void onBottomSheetClosed(object sender, EventArgs e)
        {
            if (!isBottomSheetVisible) return;
            isBottomSheetVisible = false;
            GetValuesFromDataBase();
        }

        /// <summary>
        /// Reads the pushed notification from the local database, blocking on the result. If it has
        /// a group, it opens that folder: a matching visible folder opens its items. With more than
        /// two folders the match may have been trimmed away, so the full folder listing opens.
        /// Otherwise the group's items open by name. Ungrouped notifications go straight to their
        /// detail.
        /// </summary>
        private void NotificationClick()
        {
            var Item = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<Notification>(dialogueId, string.Empty).Result;
            if (Item != null)
            {                         
                if (Item.Group.IsValidString())
                {
                    var GetFolderItem = DialogueFolderList.Find(x => x.Title.Equals(Item.Group));
                    if (GetFolderItem != null)
                    {
                        if (GetFolderItem.Title.IsValidString())
                        {
                            Core.Utils.FolderName = GetFolderItem.Title;
                            fragment = new DialogFolderItemListingFragment(dialogueId, pushEvent);
                        }
                        else
                        {
                            fragment = new DialogFolderListingFragment(Item.Group, dialogueId, pushEvent);
                        }
                    }
                    else if (FolderCount > 2)
                    {                       
                        fragment = new DialogFolderListingFragment(Item.Group, dialogueId, pushEvent);
                    }
                    else
                    {
                        Core.Utils.FolderName = Item.Group;
                        fragment = new DialogFolderItemListingFragment(dialogueId, pushEvent);
                    }
                    NavigationFragment(fragment);
                }
                else
                {
                    NotificationProceed(Item);
                }         
                
                // Clearing both fields means later SetVisibility calls do not open the same
                // notification again.
                pushEvent = null;
                dialogueId = 0;
            }
        }

        /// <summary>
        /// Builds a DialogueItemModel from the stored notification. A missing publish date becomes
        /// the default DateTime, and the relative time and spoken text are only filled when a date
        /// exists.
        /// </summary>
        public void NotificationProceed(Notification item)
        {
            var dialogueItem = new DialogueItemModel()
            {
                DialogueItemId = item.Id,
                Title = item.Title,
                DialogueType = item.NotificationType,
                IsAnswered = item.IsAnswered,
                SubItemsCount = 0,
                ItemFolderName = item.Group,
                IsRead = item.IsRead,
                PublishedUTCDate = item.PublishedUTCDate.GetValueOrDefault(),
                Code = item.Code,
                ImageUrl = item.ImageUrl,
                ThumbnailUrl = item.ThumbnailUrl,
                Description = item.Description,
                EnableClientShowResults = item.EnableClientShowResults,
                EnableResponseAnonymously = item.EnableResponseAnonymously,
                IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                IsAllowNoResponse = item.IsAllowNoResponse,
                ParentQuestionnaireId = item.ParentQuestionnaireId,
                ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                NotificationCorrectOption = item.NotificationCorrectOption,
                UserEnteredText = item.TextAnswer,
            };

            if (item.PublishedUTCDate.HasValue)
            {
                var diffDateTime = DialogHelper.DiffDateTime(Ctx, item.PublishedUTCDate.Value);
                dialogueItem.PublishedTime = diffDateTime.Item1;
                dialogueItem.SpeakableText = diffDateTime.Item2;
            }

            // For a questionnaire, the instance already in the top-level list is preferred,
            // falling back to the one built here. Other types open a detail pager seeded with
            // every non-questionnaire top-level item.
            if (dialogueItem.DialogueType == "Questionnaire")
            {
                var getDialogueItem = DialogueTopLevelList.FirstOrDefault(x => x.DialogueItemId == dialogueItem.DialogueItemId);
                AnalyticsClient.Instance.TrackDialogueView(dialogueItem.DialogueItemId, _authToken, appId, "Dialogue");
                fragment = new DialogDetailBaseFragment(getDialogueItem ?? dialogueItem, Ctx._eventId, _authToken);
            }
            else
            {
                var getDialogueItemsList = DialogueTopLevelList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(dialogueItem.DialogueItemId, getDialogueItemsList, Ctx._eventId, _authToken);
            }

            NavigationFragment(fragment);
        }

        /// <summary>
        /// async void, so callers do not wait for it. Loads top-level items, then folders, from the
        /// activity and dismisses the HUD. Zeroing FolderCount makes SetData recount and retrim the
        /// folders.
        /// </summary>
        private async void GetValuesFromDataBase()
        {
            DialogueTopLevelList = await Ctx.GetTopLevelValuesFromDataBaseAsync();
            DialogueFolderList = await Ctx.LoadDialogueFoldersAsync();
            CustomAndHudDialog.Shared.Dismiss();
            FolderCount = 0;
            SetData();
        }

        /// <summary>
        /// Applies the activity's filter and sort to the lists and pushes them to the adapters.
        /// Index 0 shows everything including folders, 1 keeps answered items and 2 keeps
        /// unanswered ones.
        /// </summary>
        private void SetData()
        {
            if (Ctx.FilterSelectedIndex == 0)
            {
                TxtTopLevel.Text = Resources.GetString(Resource.String.str_top_level).ToUpper();
                TxtTopLevel.ContentDescription=GetString(Resource.String.str_top_level);

                TxtClearFilter.Visibility = ViewStates.Gone;

                if (Ctx.SortSelectedIndex == 1)
                {
                    // Sort index 1 orders folders newest first; the red dot marks any non-default
                    // filter or sort.
                    DialogueFolderList = DialogueFolderList.OrderByDescending(c => c.PublishedUTCDate).ToList();
                    FilterRedDot.Visibility = ViewStates.Visible;
                }
                else
                {
                    FilterRedDot.Visibility = ViewStates.Gone;
                }

                if (DialogueFolderList?.Any() == true)
                {
                    var twoMore = GetString(Resource.String.txt_two_more);
                    var levels = GetString(Resource.String.txt_levels);

                    // Counting only when FolderCount is 0 keeps the total from the first pass. A
                    // later SetData without a reload therefore keeps the already trimmed list and
                    // the original count.
                    if (FolderCount == 0)
                    {
                        FolderCount = DialogueFolderList.Count;
                        // Example: 5 folders and at least one top-level item gives FolderCount 5
                        // and shows the first 2. With no top-level items all 5 stay listed.
                        if (DialogueTopLevelList?.Any() == true && DialogueFolderList.Count > 2)
                        {
                            var item = DialogueFolderList.Take(2).ToList();
                            DialogueFolderList = item;
                        }

                    }

                    // Builds the label from the two localized strings, a literal 2 and the total,
                    // for example twoMore + " (2 " + levels + " 5)".
                    TxtShowFolderLevel.Text = twoMore + " (2 " + levels + " " + FolderCount + ")";

                }

                FolderListAdapter.updateList(DialogueFolderList);
            }
            else if (Ctx.FilterSelectedIndex == 1)
            {
                TxtClearFilter.Visibility = ViewStates.Visible;
                TxtTopLevel.Text = Resources.GetString(Resource.String.str_read);
                TxtTopLevel.ContentDescription=GetString(Resource.String.str_read);

                // The folder adapter is not updated under filters 1 and 2, and FolderCount stays 0
                // after a reload, so SetVisibility hides the folder views.
                DialogueTopLevelList = DialogueTopLevelList.Where(c => c.IsAnswered).ToList();
                FilterRedDot.Visibility = ViewStates.Visible;
            }

            else if (Ctx.FilterSelectedIndex == 2)
            {
                TxtClearFilter.Visibility = ViewStates.Visible;
                TxtTopLevel.Text = Resources.GetString(Resource.String.str_unread);
                TxtTopLevel.ContentDescription=GetString(Resource.String.str_unread);

                DialogueTopLevelList = DialogueTopLevelList.Where(c => !c.IsAnswered).ToList();
                FilterRedDot.Visibility = ViewStates.Visible;
            }

            if (Ctx.SortSelectedIndex == 1)
            {
                // Newest first by PublishedUTCDate, applied after filtering so it works with every
                // filter.
                DialogueTopLevelList = DialogueTopLevelList.OrderByDescending(c => c.PublishedUTCDate).ToList();
                FilterRedDot.Visibility = ViewStates.Visible;
            }
                  
            // The adapter gets the same list object that TopLevelListAdapter_ItemClick indexes.
            TopLevelListAdapter.updateList(DialogueTopLevelList);

            if (isRefresh)
            {
                // Only after a pull-to-refresh, so other reloads keep the scroll position.
                TopLevelItemRecycleView.ScrollToPosition(0);
                isRefresh = false;
            }
            SetVisibility();
        }

        /// <summary>
        /// Creates the adapter once per fragment instance and reattaches it when the view is
        /// recreated, so ItemClick is subscribed only once.
        /// </summary>
        private void BindTopLevelViews()
        {
            if (TopLevelListAdapter == null)
            {
                TopLevelListAdapter = new TopLevelDialogueAdapter(Ctx._currentEventInfo);
                TopLevelListAdapter.ItemClick += TopLevelListAdapter_ItemClick;
            }

            TopLevelItemRecycleView.SetAdapter(TopLevelListAdapter);
        }

        /// <summary>
        /// e is a position in DialogueTopLevelList, which matches the adapter's data because both
        /// come from the same SetData call.
        /// </summary>
        private void TopLevelListAdapter_ItemClick(object sender, int e)
        {
            DialogueItemModel dialogueItem = DialogueTopLevelList[e];
            // Questionnaires open alone and are tracked in analytics. Other items open in a detail
            // view that can move between all non-questionnaire top-level items.
            if (dialogueItem.DialogueType == "Questionnaire")
            {
                AnalyticsClient.Instance.TrackDialogueView(dialogueItem.DialogueItemId, _authToken, appId, "Dialogue");
                fragment = new DialogDetailBaseFragment(dialogueItem, Ctx._eventId, _authToken);
            }
            else
            {
                var getDialogueItemsList = DialogueTopLevelList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(dialogueItem.DialogueItemId, getDialogueItemsList, Ctx._eventId, _authToken);
            }
            NavigationFragment(fragment);
        }

        private void BindFolderViews()
        {
            if (FolderListAdapter == null)
            {
                FolderListAdapter = new FolderDialogueAdapter(Ctx._currentEventInfo);
                FolderListAdapter.ItemClick += FolderListAdapter_ItemClick;
            }

            FolderRecyclerView.SetAdapter(FolderListAdapter);
        }

        /// <summary>
        /// Stores the folder title in Core.Utils.FolderName for the next screen and passes the
        /// folder's DialogueItemId as its id.
        /// </summary>
        private void FolderListAdapter_ItemClick(object sender, int e)
        {
            var dialogueFolder = DialogueFolderList[e];
            Core.Utils.FolderName = dialogueFolder.Title;
            fragment = new DialogFolderItemListingFragment(dialogueFolder.DialogueItemId, pushEvent);
            NavigationFragment(fragment);
        }

        /// <summary>
        /// An empty group name is passed, unlike NotificationClick, which passes a specific group.
        /// </summary>
        private void OpenFolderListFragment(object sender, EventArgs e)
        {
            var fragment = new DialogFolderListingFragment("", dialogueId, pushEvent);
            NavigationFragment(fragment);
        }

        /// <summary>
        /// Slides the target in from the right and replaces the dialogue frame. Adding the
        /// transaction to the back stack lets Back return to this list, with reverse animations.
        /// </summary>
        private void NavigationFragment(AndroidX.Fragment.App.Fragment fragment)
        {
            var trans = Activity.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.enter_from_right, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_right);
            trans.Replace(Resource.Id.frame_dialogue_layout, fragment);
            trans.AddToBackStack(null);
            trans.Commit();
        }

        /// <summary>
        /// The swipe spinner is stopped at once because AddValuesToDatabase shows its own HUD while
        /// the fetch runs in the background.
        /// </summary>
        public void HandleRefresh(object sender, EventArgs e)
        {
            isRefresh = true;
            AddValuesToDatabase();
            SwipeRefresher.Refreshing = false;
        }
      
        /// <summary>
        /// Under the default filter the filter icon only appears when there is something to filter.
        /// Under an active filter it stays visible so the filter can be changed or cleared.
        /// </summary>
        public void SetVisibility()
        {
            if (Ctx.FilterSelectedIndex == 0)
            {
                TxtFilterIcon.Visibility = (DialogueTopLevelList.Count > 0 || FolderCount > 0) ? ViewStates.Visible : ViewStates.Gone;
                // Chooses NoMessages when no custom menu name exists and str_no_data when one
                // does.
                TxtEmptyList.Text = string.IsNullOrEmpty(Core.HelperClasses.EventHelper.GetBaseMenuName(Ctx._currentEventInfo?.CustomMenuItemTranslations, CustomMenuItemType.MoreMessages)) ? Resources.GetString(Resource.String.NoMessages) : Resources.GetString(Resource.String.str_no_data);
                TxtEmptyList.ContentDescription=TxtEmptyList.Text;
            }
            else
            {
                TxtFilterIcon.Visibility = ViewStates.Visible;
                TxtEmptyList.Text = Resources.GetString(Resource.String.NoMessages_Filter);
            }

            img_refresh_content.Visibility = ViewStates.Visible;
            // The section header stays visible under an active filter so its read or unread label
            // shows even when nothing matches.
            TxtTopLevel.Visibility = (DialogueTopLevelList.Count > 0 || Ctx.FilterSelectedIndex > 0) ? ViewStates.Visible : ViewStates.Gone;
            // Invisible rather than Gone, so the list keeps its place in the layout while empty.
            TopLevelItemRecycleView.Visibility = (DialogueTopLevelList.Count > 0) ? ViewStates.Visible : ViewStates.Invisible;
            TxtFolderLevel.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            FolderRecyclerView.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            TxtEmptyList.Visibility = (FolderCount > 0 || DialogueTopLevelList.Count > 0) ? ViewStates.Gone : ViewStates.Visible;
            TxtViewAllLevel.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            TxtShowFolderLevel.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;

            // With top-level items present only two folders are listed, so "view all" and the
            // count appear just when there are more than two. Without top-level items every folder
            // is already listed, so both are hidden.
            if (FolderCount > 0)
            {
                if (DialogueTopLevelList.Any())
                {
                    TxtViewAllLevel.Visibility = FolderCount > 2 ? ViewStates.Visible : ViewStates.Gone;
                    TxtShowFolderLevel.Visibility = FolderCount > 2 ? ViewStates.Visible : ViewStates.Gone;
                }
                else
                {
                    TxtViewAllLevel.Visibility = ViewStates.Gone;
                    TxtShowFolderLevel.Visibility = ViewStates.Gone;
                }
            }

            // Runs after the lists are bound so NotificationClick can match the pushed group
            // against DialogueFolderList.
            if (pushEvent.IsValidString() && pushEvent.Equals("Push") && dialogueId != 0)
            {
                NotificationClick();
            }
        }

        /// <summary>
        /// If either list already has data, the filter and sort are reapplied without I/O.
        /// Otherwise it checks synchronously whether the database holds any notification for this
        /// event. If so it loads from there; if not it fetches from the server.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            if (DialogueTopLevelList?.Any() == true || DialogueFolderList?.Any() == true)
            {
                SetData();
            }
            else
            {
                var notificationsList = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Notification>(x => x.eventId == Ctx._eventId, "").Result;
                if (notificationsList?.Any() == true)
                    GetValuesFromDataBase();
                else
                    AddValuesToDatabase();
            }
        }

        /// <summary>
        /// Shows a blocking HUD, then fetches notifications for this event on a pool thread when
        /// online. When offline it shows a non-cancelable retry dialog whose answer goes to
        /// HandleGetDialogues. Failures dismiss the HUD and are only logged.
        /// </summary>
        public void AddValuesToDatabase()
        {
            try
            {
                CustomAndHudDialog.Shared.Show(Context, "Please wait...", -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                if (Networking.IsNetworkAvailable(Context))
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            var dialogueList = await RenleDex.Standard.Api.DialogueAPI.GetInstance(Util.DBManagerParams).GetNotifications(_authToken, Convert.ToString(Ctx._eventId));
                            if ((dialogueList != null && dialogueList.Any()))
                            {
                                // Server state is synced only when at least one notification came
                                // back.
                                await APIClient.getInstance().SetStateFromServer(_authToken, Ctx._eventId);
                            }

                            // Reloading and dismissing the HUD must happen on the UI thread, since
                            // this code runs inside Task.Run.
                            Ctx.RunOnUiThread(() =>
                            {
                                GetValuesFromDataBase();
                                CustomAndHudDialog.Shared.Dismiss();
                            });
                        }
                        catch (Exception ex)
                        {
                            Ctx.RunOnUiThread(() => { CustomAndHudDialog.Shared.Dismiss(); });
                            Console.WriteLine(ex.Message);
                        }
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    var subTitle = Resources.GetString(Resource.String.str_no_dialogue_alert);
                    var leftbtn = Resources.GetString(Resource.String.alert_action_cancel);
                    Action<bool> navLambda = HandleGetDialogues;
                    var isCancelable = false;

                    DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.retry_button), leftbtn, subTitle, navLambda, isCancelable);
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Exception stackTrace3: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Chooses between a server fetch and local data when the screen resumes. With no stored
        /// request time, SqlLastTime stays DateTime.MinValue, so the elapsed time is huge and a
        /// fetch happens.
        /// </summary>
        private void RefreshIfGreaterThan15()
        {
            DateTime SqlLastTime = new DateTime();
            try
            {
                RequestedTimeUtility requestedTime = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(Ctx._eventId, "").Result;

                if (requestedTime != null)
                {
                    SqlLastTime = requestedTime.LastNotificationRequestTime;
                }
                Console.Error.WriteLine("DateTime.Now : " + DateTime.UtcNow.ToString());
                Console.Error.WriteLine("SqlLastTime : " + SqlLastTime.ToString());

                // Example: a last request 10 minutes ago gives 10, which is not over 15, so local
                // data is used; 16 minutes triggers a fetch. A push launch always fetches.
                if ((DateTime.UtcNow - SqlLastTime).TotalMinutes > 15 || (pushEvent.IsValidString() && pushEvent.Equals("Push") && dialogueId != 0))
                {
                    AddValuesToDatabase();
                }
                else
                {
                    SetValuesFromDatabase();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Callback of the retry dialog: true retries the fetch and false does nothing. Any
        /// exception is shown as a short toast.
        /// </summary>
        public void HandleGetDialogues(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    AddValuesToDatabase();
                }
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(Ctx, ex.Message, Android.Widget.ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Skips reloading when resuming after a pause with no new view, since the lists and views
        /// from before the pause are still in place.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (!isComingFromBackground)
            {
                RefreshIfGreaterThan15();
            }


        }

        /// <summary>
        /// Marks the pause so the next OnResume only reloads if OnCreateView runs first.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            isComingFromBackground = true;
        }
    }
}
