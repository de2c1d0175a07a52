/*
 * Shows the dialogue items of one folder and opens a detail fragment for the chosen item. OnCreate
 * fetches the items from the host DialogActivity and may sort them newest first. OnCreateView
 * restores the push values from saved state, and InitViews copies app, event and auth data from
 * the activity before colouring, binding and filling the list. When the fragment is opened from a
 * push with a nonzero dialogueId, NotificationProceed jumps straight to that item's detail and
 * then clears the push values.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.Common;
using EventApp.Core;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using AndroidX.ConstraintLayout.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.DialogueViews
{
    public class DialogFolderItemListingFragment : Fragment
    {
        AndroidX.ConstraintLayout.Widget.ConstraintLayout RelativeTopNav;
        RecyclerView FolderItemRecycleView;
        TopLevelDialogueAdapter FolderListItemAdapter;
        List<DialogueItemModel> DialogueFolderItemList;
        TextView TxtViewTitle, TxtBackIcon;
        /// <summary>
        /// Host activity, set in OnAttach when the context is a DialogActivity. OnCreate,
        /// OnCreateView and InitViews all read from it, so they depend on attach having run first.
        /// </summary>
        public DialogActivity Ctx;
        Fragment fragment;
        int _eventId, appId, dialogueId;
        AllEvents _eventInfo;
        string pushEvent = string.Empty;
        string _authToken = string.Empty;
        const string DIALOG_ID = "dialogueId";
        const string PUSH_EVENT = "pushEvent";

        public DialogFolderItemListingFragment()
        {
            DialogueFolderItemList = new List<DialogueItemModel>();
        }

        /// <summary>
        /// Used for push navigation: a nonzero dialogueId together with pushEvent "Push" makes
        /// BindViews open that item at once.
        /// </summary>
        public DialogFolderItemListingFragment(int dialogueId, string pushEvent) : this()
        {
            this.dialogueId = dialogueId;
            this.pushEvent = pushEvent;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is DialogActivity)
            {
                Ctx = (DialogActivity)context;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // After NotificationProceed has run, these save "0" and null, so a recreated fragment
            // does not reopen the detail.
            outState.PutString(DIALOG_ID, dialogueId.ToString());
            outState.PutString(PUSH_EVENT, pushEvent);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Ctx.GetFolderValuesFromDataBase();
            DialogueFolderItemList = Ctx.GetFolderItemsFromDataBase();

            // Only filter 0 combined with sort 1 reorders the list, by PublishedUTCDate with the
            // newest first. For example, items published on the 3rd, 1st and 5th come out as 5th,
            // 3rd, 1st. Any other combination keeps the activity's order.
            if (Ctx.FilterSelectedIndex == 0 && Ctx.SortSelectedIndex == 1)
            {
                DialogueFolderItemList = DialogueFolderItemList.OrderByDescending(c => c.PublishedUTCDate).ToList();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_folder_items_fragment, container, false);
            // State is restored only when the bundle holds the dialogue id key. A stored "42"
            // becomes 42, and text that IsValidString rejects gives 0. A pushEvent saved as null
            // comes back as the empty default.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(DIALOG_ID))
            {
                var _dialogueId = savedInstanceState.GetString(DIALOG_ID, string.Empty);
                dialogueId = _dialogueId.IsValidString() ? Convert.ToInt32(_dialogueId) : 0;
                pushEvent = savedInstanceState.GetString(PUSH_EVENT, string.Empty);
            }
            InitViews(view);
            Ctx.fromLeftMenu = false;

            return view;
        }

        void InitViews(View view)
        {
            FolderItemRecycleView = view.FindViewById<RecyclerView>(Resource.Id.folderItemRecycleView);
            TxtViewTitle = view.FindViewById<TextView>(Resource.Id.txt_titlename);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.textViewBack);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            RelativeTopNav = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.topNavigationConstrainLayout);
            // Drawn with the FontAwesome typeface set above, so this character appears as an icon
            // glyph.
            TxtBackIcon.Text = "\uF104";

            // The folder list sets Utils.FolderName just before it creates this fragment.
            TxtViewTitle.Text = Utils.FolderName;
            TxtViewTitle.ContentDescription = Utils.FolderName;
            TxtBackIcon.Click += (sender, e) =>
            {
                // Pops the back-stack entry the folder list added, which returns to the folder
                // list.
                Activity.SupportFragmentManager.PopBackStack();
            };

            // These copies must be taken before SetColors and BindViews, which read _eventInfo,
            // _authToken, appId and _eventId.
            appId = Ctx._appId;
            _authToken = Ctx._authToken;
            _eventId = Ctx._eventId;
            _eventInfo = Ctx._currentEventInfo;
            SetColors();
            BindViews();
            GetValuesFromDataBase();
        }

        void SetColors()
        {
            // Color.ParseColor throws on a malformed colour string. The catch only logs the error,
            // so any colour calls after the failing one are skipped while earlier ones stay
            // applied.
            try
            {
                if (_eventInfo != null)
                {
                    Ctx.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    TxtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        void GetValuesFromDataBase()
        {
            // Runs after BindViews, so the adapter receives whatever list is current, including
            // one that NotificationProceed replaced.
            FolderListItemAdapter.updateList(DialogueFolderItemList);
        }

        void BindViews()
        {
            FolderListItemAdapter = new TopLevelDialogueAdapter(_eventInfo);
            FolderListItemAdapter.ItemClick += FolderListItemAdapter_ItemClick;
            FolderItemRecycleView.SetAdapter(FolderListItemAdapter);

            // Fires only when pushEvent is exactly "Push" and the id is nonzero. The adapter is
            // already set, so navigation happens while the view is still being built.
            if (pushEvent.IsValidString() && pushEvent.Equals("Push") && dialogueId != 0)
            {
                NotificationProceed();
            }
        }

        void FolderListItemAdapter_ItemClick(object sender, int e)
        {
            // e is the adapter position, and it indexes the same list that was passed to
            // updateList.
            DialogueItemModel itemModel = DialogueFolderItemList[e];
            // A Questionnaire item records a dialogue view and opens with its own model. Any other
            // type opens by id, and every non-Questionnaire item in the folder is passed along.
            if (itemModel.DialogueType == "Questionnaire")
            {
                AnalyticsClient.Instance.TrackDialogueView(itemModel.DialogueItemId, _authToken, appId, "Dialogue");
                fragment = new DialogDetailBaseFragment(itemModel, _eventId, _authToken);
            }
            else
            {
                List<DialogueItemModel> questionnaireModuleList = DialogueFolderItemList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(itemModel.DialogueItemId, questionnaireModuleList, _eventId, _authToken);
            }
            NavigationFragment(fragment);
        }

        public void NotificationProceed()
        {
            // Reloads the items, unsorted, from the activity. If no item matches dialogueId,
            // nothing opens and the push values stay set.
            DialogueFolderItemList = Ctx.GetFolderItemsFromDataBase();
            DialogueItemModel itemModel = DialogueFolderItemList.Find(x => x.DialogueItemId == dialogueId);
            if (itemModel == null)
            {
                return;
            }
            if (itemModel.DialogueType == "Questionnaire")
            {
                AnalyticsClient.Instance.TrackDialogueView(itemModel.DialogueItemId, _authToken, appId, "Dialogue");
                fragment = new DialogDetailBaseFragment(itemModel, _eventId, _authToken);
            }
            else
            {
                List<DialogueItemModel> questionnaireModuleList = DialogueFolderItemList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(itemModel.DialogueItemId, questionnaireModuleList, _eventId, _authToken);
            }
            NavigationFragment(fragment);
            // Clearing these stops the push from firing again on later saves or view rebuilds.
            pushEvent = null;
            dialogueId = 0;
        }

        void NavigationFragment(Fragment fragment)
        {
            // Replaces the dialog container and adds the change to the back stack, so going back
            // returns to this list.
            Activity.SupportFragmentManager.BeginTransaction()
                                            .SetCustomAnimations(Resource.Animation.left_to_right_animate_out, Resource.Animation.exit_to_left,
                                            Resource.Animation.entry_from_left, Resource.Animation.right_to_left_animate_out)
                                            .Replace(Resource.Id.dialogContainer, fragment)
                                            .AddToBackStack(null)
                                            .Commit();
        }
    }
}
