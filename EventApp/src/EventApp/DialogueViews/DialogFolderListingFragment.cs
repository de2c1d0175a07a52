/*
 * Lists the dialogue folders of the host DialogActivity and opens the item list of the folder the
 * user taps. OnCreate loads the folders from the activity and may sort them newest first.
 * OnCreateView restores title, dialogueId and pushEvent, copies event data from the activity, then
 * colours, binds and fills the RecyclerView. Opening a folder writes its title to Utils.FolderName
 * for the item fragment to display, and forwards dialogueId and pushEvent so that a push reaches
 * an item two screens deep. Those push values are cleared once they have been forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using EventApp.Adapter.Common;
using EventApp.Core;
using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.DialogueViews
{
    public class DialogFolderListingFragment : Fragment
    {
        public TextView TxtBackIcon;
        public TextView TxtHeading;
        private ConstraintLayout RelativeTopNav;
        private AndroidX.RecyclerView.Widget.RecyclerView FolderRecyclerView;
        /// <summary>
        /// Set in OnAttach when the context is a DialogActivity. OnCreate reads from it, so attach
        /// must come first.
        /// </summary>
        public DialogActivity Ctx;
        private FolderDialogueAdapter FolderListAdapter;
        List<DialogueItemModel> DialogueFolderList;
        int dialogueId, _appId;
        AllEvents _eventInfo;
        public string title = string.Empty;
        public string pushEvent = string.Empty;
        const string DIALOG_ID = "dialogueId";
        const string PUSH_EVENT = "pushEvent";
        const string TITLE = "title";

        public DialogFolderListingFragment()
        {
            DialogueFolderList = new List<DialogueItemModel>();
        }

        /// <summary>
        /// With pushEvent "Push" and a nonzero dialogueId, BindViews opens the item list
        /// immediately instead of waiting for a tap.
        /// </summary>
        public DialogFolderListingFragment(string title, int dialogueId, string pushEvent) : this()
        {
            this.title = title;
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
            outState.PutString(DIALOG_ID, dialogueId.ToString());
            outState.PutString(PUSH_EVENT, pushEvent);
            // The title is saved so that a restored push can still label the item list it opens.
            outState.PutString(TITLE, title);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            DialogueFolderList.Clear();
            DialogueFolderList = Ctx.GetFolderValuesFromDataBase();

            // Filter 0 with sort 1 orders the folders by PublishedUTCDate, newest first. Other
            // settings keep the activity's order.
            if (Ctx.FilterSelectedIndex == 0 && Ctx.SortSelectedIndex == 1)
            {
                DialogueFolderList = DialogueFolderList.OrderByDescending(c => c.PublishedUTCDate).ToList();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_folder_fragment, container, false);

            // State is restored only when the dialogue id key is present. A stored "7" parses to
            // 7, rejected text gives 0, and a pushEvent saved as null comes back as the empty
            // default.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(DIALOG_ID))
            {
                var _dialogueId = savedInstanceState.GetString(DIALOG_ID, string.Empty);
                dialogueId = _dialogueId.IsValidString() ? Convert.ToInt32(_dialogueId) : 0;
                pushEvent = savedInstanceState.GetString(PUSH_EVENT, string.Empty);
                title = savedInstanceState.GetString(TITLE, string.Empty);
            }

            // Copied before InitViews because SetColor and the adapter read _eventInfo.
            _appId = Ctx._appId;
            _eventInfo = Ctx._currentEventInfo;
            InitViews(view);
            Ctx.fromLeftMenu = false;
            return view;
        }

        void InitViews(View view)
        {
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.textViewBack);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtHeading = view.FindViewById<TextView>(Resource.Id.txt_heading);
            FolderRecyclerView = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.folderRecyclerView);
            RelativeTopNav = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.topNavigationConstrainLayout);
            TxtBackIcon.Text = "\uF104";
            TxtHeading.Text = Utils.CapitalFirstLetterAndLowerOthers(TxtHeading.Text);

            TxtBackIcon.Click += (sender, e) =>
            {
                Activity.SupportFragmentManager.PopBackStack();
            };

            SetColor();
            BindViews();
            GetValuesFromDataBase();
        }

        void SetColor()
        {
            // A malformed colour string makes ParseColor throw. The catch logs the stack trace,
            // and the colour calls after the failing one are skipped.
            try
            {
                if (_eventInfo != null)
                {
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    Ctx.Window.SetStatusBarColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    TxtBackIcon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    TxtHeading.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        void GetValuesFromDataBase()
        {
            // Runs after BindViews, so even when a push has already navigated away, this list is
            // filled and ready for the back press.
            FolderListAdapter.updateList(DialogueFolderList);
        }

        void BindViews()
        {
            FolderListAdapter = new FolderDialogueAdapter(_eventInfo);
            FolderListAdapter.ItemClick += FolderListAdapter_ItemClick;
            FolderRecyclerView.SetAdapter(FolderListAdapter);

            // Fires only when pushEvent is exactly "Push" and dialogueId is nonzero.
            if (pushEvent.IsValidString() && pushEvent.Equals("Push") && dialogueId != 0)
            {
                OpenFolderItemList();
            }
        }

        void FolderListAdapter_ItemClick(object sender, int e)
        {
            // e is the tapped position in the list given to updateList. Only the title changes
            // here. The current dialogueId and pushEvent are forwarded, and once a push has been
            // handled they are 0 and null.
            DialogueItemModel itemModel = DialogueFolderList[e];
            title = itemModel.Title;
            OpenFolderItemList();
        }

        public void OpenFolderItemList()
        {
            // Must be set before the item fragment builds its view, where it becomes the title.
            Utils.FolderName = title;
            // The new fragment receives dialogueId and pushEvent before they are reset below, so
            // it gets the push values.
            DialogFolderItemListingFragment fragment = new DialogFolderItemListingFragment(dialogueId, pushEvent);
            // Replacing the dialog container and adding the change to the back stack lets the item
            // list's back icon pop back here.
            Activity.SupportFragmentManager.BeginTransaction()
                                            .SetCustomAnimations(Resource.Animation.left_to_right_animate_out, Resource.Animation.exit_to_left,
                                            Resource.Animation.entry_from_left, Resource.Animation.right_to_left_animate_out)
                                            .Replace(Resource.Id.dialogContainer, fragment)
                                            .AddToBackStack(null)
                                            .Commit();
            // Reset so that a later tap or a saved state does not reopen the pushed item.
            pushEvent = null;
            dialogueId = 0;
        }
    }
}
