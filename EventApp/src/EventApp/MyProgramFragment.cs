/*
 * Shows the user's program items in a RecyclerView, or a placeholder when there are none. OnAttach
 * must capture the hosting ProgramListingActivity before OnCreateView reads the app, event and
 * event info from it. While the host's myFavouritepos is 0, InitAdapter attaches the expandable
 * adapter, scrolls near the first current or upcoming item and stores that index on the host.
 * ReloadData swaps in a new list once the view exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;
using RenleDex.Standard;
using RecyclerWithExpandableView.Model;


namespace EventApp
{
    public class MyProgramFragment : Fragment
    {
        RecyclerView recyclerView;
        private RecyclerWithExpandableView.CustomView.HeaderItemDecoration headerItemDecoration;
        List<ProgramItemVM> programItemVms;
        /// <summary>
        /// This stays null when the host is not a ProgramListingActivity, and OnCreateView then
        /// throws when it reads the ids.
        /// </summary>
        ProgramListingActivity ctx;
        TextView programAllPlaceholder;
        int _appId;
        int _eventId;
        /// <summary>
        /// With this constructor programItemVms stays null, which OnCreateView treats like an empty
        /// list, so it shows the placeholder.
        /// </summary>
        public MyProgramFragment()
        {
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ProgramListingActivity )
            {
                ctx = (ProgramListingActivity)context;
            }
        }
        
        public MyProgramFragment(List<ProgramItemVM> programItemVms)
        {
            this.programItemVms = programItemVms;
        }
        
       
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        RenleDex.Standard.Model.AllEvents _eventInfo;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
             Bundle savedInstanceState)
        {
            var view = inflater.Inflate(RenleDex.Standard.Resource.Layout.ProgramFragment, container, false);
            recyclerView = view.FindViewById<RecyclerView>(RenleDex.Standard.Resource.Id.rvProgram);
            programAllPlaceholder = view.FindViewById<TextView>(RenleDex.Standard.Resource.Id.emptyTextView);
            // The host's time zone bar is shown only when there is at least one item; nothing is
            // called when no handler is set.
            ProgramListingActivity.TimeZoneBarVisibility?.Invoke(programItemVms != null && programItemVms.Count > 0);


            _appId = ctx._appId;
            _eventId = ctx._eventId;
            _eventInfo = ctx._currentEventInfo;
            
            if (programItemVms?.Any() == true)
            {
                recyclerView.Visibility = ViewStates.Visible;
                programAllPlaceholder.Visibility = ViewStates.Gone;
                InitAdapter();
            }
            else{

                recyclerView.Visibility = ViewStates.Gone;
                programAllPlaceholder.Visibility = ViewStates.Visible;
                var title = Resources.GetString(Resource.String.empty_list_my_program);
                // When the Programs menu name check passes, a different first line is used for the
                // empty message.
                if (RenleDex.Standard.HelperClasses.ExtensionHelper.IsValidString(Core.HelperClasses.EventHelper.GetBaseMenuName(ctx._currentEventInfo.CustomMenuItemTranslations, RenleDex.Standard.Model.CustomMenuItemType.Programs)))
                {
                    title = Resources.GetString(Resource.String.empty_list_my_program_line3);
                }

                programAllPlaceholder.Text = title + "\n\n\n" + Resources.GetString(Resource.String.empty_list_my_program_line2);
                programAllPlaceholder.ContentDescription = programAllPlaceholder.Text;
                // With nothing to load, the shared progress dialog is dismissed here; in the list
                // branch it is left as it is.
                CustomAndHudDialog.Shared.Dismiss();
            }

           
            return view;
        }

        void InitAdapter()
        {

            var _authToken = ctx._authToken;
            // Result waits synchronously on the async storage read of the selected tags, blocking
            // the calling thread until the read completes.
            var selectedTags = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
            var itemListNew = new ExpandableRecyclerAdapter(ctx, programItemVms, _eventId, _appId, selectedTags, _authToken, ProgramItemVM.ProgramFragmentType.MyProgram, _eventInfo);
            recyclerView.SetAdapter(itemListNew);
            // The old decoration is removed first so that repeated InitAdapter calls do not stack
            // header drawing.
            if (headerItemDecoration != null) recyclerView.RemoveItemDecoration(headerItemDecoration);
            headerItemDecoration = new RecyclerWithExpandableView.CustomView.HeaderItemDecoration(itemListNew);
            recyclerView.AddItemDecoration(headerItemDecoration);
            var currentdate = DateTime.Now.ToString("dd MM yyyy");

            if (ctx.myFavouritepos == 0)
            {

                if (programItemVms.Count > 0)
                {
                    // Picks the first item that falls today and has not yet ended, or that starts
                    // after now; items without a programDate are skipped. Example: item 0 is
                    // yesterday, item 1 is today and already over, item 2 is today and still
                    // running, so the loop stops at 2.
                    for (int i = 0; i < programItemVms.Count; i++)
                    {
                        if (programItemVms[i].programDate != null)
                        {
                            var programdate = programItemVms[i].startDate.ToString("dd MM yyyy");

                            DateTime start = Convert.ToDateTime(programItemVms[i].startDate);


                            if (programdate.Equals(currentdate))
                            {
                                if (DateTime.Now < programItemVms[i].endDate)
                                {
                                    ctx.myFavouritepos = i;
                                    break;
                                }
                            }
                            else if (start > DateTime.Now)
                            {
                                ctx.myFavouritepos = i;
                                break;
                            }
                        }
                    }

                    // Stepping back one row leaves the previous item visible above the target, so
                    // 2 becomes 1. A match at 0, or no match at all, leaves 0, and the search then
                    // runs again on the next InitAdapter.
                    if (ctx.myFavouritepos > 0)
                    {
                        ctx.myFavouritepos = ctx.myFavouritepos - 1;
                    }
                    recyclerView.ScrollToPosition(ctx.myFavouritepos);
                }
            }
            else
            {
                // Once a position has been chosen, later builds restore the state that ReloadData
                // saved instead of searching again.
                recyclerView.GetLayoutManager()?.OnRestoreInstanceState(recyclerViewState);
            }
        }
        /// <summary>
        /// Static, so one saved scroll state is shared by every instance of this fragment.
        /// </summary>
        static IParcelable recyclerViewState;
        public void ReloadData(List<ProgramItemVM> mprogramItemVMs)
        {
            programItemVms = mprogramItemVMs;
            // The state is saved before the adapter is replaced and reapplied afterwards, which
            // also overrides any scroll that InitAdapter just made.
            recyclerViewState = recyclerView.GetLayoutManager()?.OnSaveInstanceState();
            InitAdapter();
            recyclerView.GetLayoutManager()?.OnRestoreInstanceState(recyclerViewState);

            if (programItemVms?.Any() == true)
            {
                recyclerView.Visibility = ViewStates.Visible;
                programAllPlaceholder.Visibility = ViewStates.Gone;

                
            }
            else
            {
                recyclerView.Visibility = ViewStates.Gone;
                programAllPlaceholder.Visibility = ViewStates.Visible;
                programAllPlaceholder.Text = Resources.GetString(Resource.String.empty_list_my_program) + "\n\n\n" + Resources.GetString(Resource.String.empty_list_my_program_line2);
            }





            CustomAndHudDialog.Shared.Dismiss();
        }

    }
}
