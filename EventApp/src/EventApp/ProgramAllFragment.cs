/*
 * A fragment inside ProgramListingActivity that lists program items in a RecyclerView with an
 * expandable adapter and sticky header decoration. The list arrives through the constructor or
 * LoadDataWithLoadingState. App and event IDs, event info, auth token and the shared scroll index
 * pos are read from the host activity. InitAdapter builds a fresh adapter each time and, while pos
 * is 0, scrolls near the first upcoming item. ReloadAllProgramData and ReloadAllFilterProgramData
 * update favourites or swap the data while keeping the current scroll state. All public methods
 * need OnCreateView to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Model;
using RecyclerWithExpandableView;
using RecyclerWithExpandableView.CustomView;
using RecyclerWithExpandableView.Model;

namespace EventApp
{
    public class ProgramAllFragment : AndroidX.Fragment.App.Fragment
    {
        private RecyclerView recyclerView;
        private List<ProgramItemVM> programItemVms;
        TextView programAllPlaceholder;
        /// <summary>
        /// Set only in OnAttach when the host is a ProgramListingActivity; OnCreateView and
        /// InitAdapter read IDs, token, event info and pos from it, so any other host leaves it
        /// null.
        /// </summary>
        ProgramListingActivity ctx;
        ExpandableRecyclerAdapter expandableRecyclerAdapter;
        private HeaderItemDecoration headerItemDecoration;
        private int _appId;
        private int _eventId;
        private AllEvents _eventInfo;
        public ProgramAllFragment()
        {
          
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ProgramListingActivity)
            {
                ctx = (ProgramListingActivity)context;
            }
        }
        /// <summary>
        /// Supplies the list shown on first creation; the parameterless constructor leaves it null,
        /// which OnCreateView treats as empty.
        /// </summary>
        public ProgramAllFragment(List<ProgramItemVM> programItemVms)
        {
            this.programItemVms = programItemVms;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           View v = inflater.Inflate(Resource.Layout.ProgramFragment, container, false);
            recyclerView = v.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            programAllPlaceholder =  v.FindViewById<TextView>(Resource.Id.programPlaceholder);
            programAllPlaceholder.Visibility = ViewStates.Gone;
            // True only when the list is non-null and non-empty, since a null Count makes the
            // comparison false.
            ProgramListingActivity.TimeZoneBarVisibility?.Invoke(programItemVms?.Count > 0);
            _appId = ctx._appId;
            _eventId = ctx._eventId;
            _eventInfo = ctx._currentEventInfo;
            if(programItemVms?.Any() == true)
            {
                recyclerView.Visibility = ViewStates.Visible;
                programAllPlaceholder.Visibility = ViewStates.Gone;
                InitAdapter();
                CustomAndHudDialog.Shared.Dismiss();
            }
            else
            {
                recyclerView.Visibility = ViewStates.Gone;
                // In this branch the placeholder stays hidden though its text is prepared;
                // LoadDataWithLoadingState is the path that makes it visible.
                programAllPlaceholder.Visibility = ViewStates.Gone;
                programAllPlaceholder.SetTextColor(Color.Black);
                programAllPlaceholder.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                // An empty Program menu name selects the loading message, otherwise the
                // no-items-in-time-scope message.
                programAllPlaceholder.Text = string.IsNullOrEmpty(EventHelper.GetBaseMenuName(ctx._currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Program)) ? Resources.GetString(Resource.String.t362_informationAreLoading) : Resources.GetString(Resource.String.t455_noProgramItemForCurrentTimeScope);
                programAllPlaceholder.ContentDescription = programAllPlaceholder.Text;
            }
            return v;
        }
        /// <summary>
        /// Creates a new adapter each call, and replaces the previous HeaderItemDecoration with one
        /// for the new adapter.
        /// </summary>
        private void InitAdapter()
        {
            string authToken = ctx._authToken;
            // Blocks on .Result to read the selected tags stored under an app-specific key; they
            // are passed into the adapter.
            var SelectedTags = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags")).Result;
            expandableRecyclerAdapter = new ExpandableRecyclerAdapter(ctx, programItemVms, _eventId, _appId, SelectedTags, authToken, ProgramItemVM.ProgramFragmentType.ProgramMain,_eventInfo);
            recyclerView.SetAdapter(expandableRecyclerAdapter);
            // Without this removal each reload would stack another header decoration on the list.
            if (headerItemDecoration != null) recyclerView.RemoveItemDecoration(headerItemDecoration);
            headerItemDecoration = new HeaderItemDecoration(expandableRecyclerAdapter);
            recyclerView.AddItemDecoration(headerItemDecoration);

            // Dates are compared as formatted day-month-year strings, so this only checks for the
            // same calendar day.
            var currentDate = DateTime.Now.ToString("dd MM yyyy");
            // A pos of 0 means no position has been chosen yet, so the list searches for the first
            // item still to come; any other pos keeps the existing scroll instead.
            if (ctx.pos == 0)
            {
                if (programItemVms.Count > 0)
                {
                    for (int i = 0; i < programItemVms.Count; i++)
                    {
                        // Items with a programDate use their own start and end; others fall back
                        // to their first sub-item, and an item with neither is skipped.
                        if (programItemVms[i].programDate != null)
                        {
                            String date = programItemVms[i].startDate.ToString("dd MM yyyy");
                            DateTime dt = Convert.ToDateTime(programItemVms[i].startDate);

                            // An item starting today is chosen unless it has already ended; an
                            // item on another day is chosen only if it starts later than now.
                            if (date.Equals(currentDate))
                            {
                                if (DateTime.Now >= programItemVms[i].endDate)
                                {
                                    continue;
                                }

                                ctx.pos = i;
                                break;
                            }
                            else
                            {
                                if (dt > DateTime.Now)
                                {
                                    ctx.pos = i;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (programItemVms[i].subProgramItems != null && programItemVms[i].subProgramItems.Count > 0)
                            {
                                String date = programItemVms[i].subProgramItems[0].startDate.ToString("dd MM yyyy");
                                DateTime dt = Convert.ToDateTime(programItemVms[i].subProgramItems[0].startDate);

                                if (date.Equals(currentDate))
                                {
                                    if (DateTime.Now >= programItemVms[i].subProgramItems[0].endDate)
                                    {
                                        continue;
                                    }

                                    ctx.pos = i;
                                    break;
                                }
                                else
                                {
                                    if (dt > DateTime.Now)
                                    {
                                        ctx.pos = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Steps back one so the item before the chosen one is also in view. Example:
                    // items today 9:00–10:00 and 11:00–12:00 at 10:30 pick index 1, then pos 0.
                    // Yesterday, yesterday, tomorrow pick index 2, then pos 1. If nothing
                    // qualifies, pos stays 0 and the list shows its top.
                    if (ctx.pos > 0) ctx.pos = ctx.pos - 1;

                    recyclerView.ScrollToPosition(ctx.pos);
                }
            }
            else
            {
                // Saves the layout manager state on the new adapter and restores it at once.
                IParcelable state = recyclerView.GetLayoutManager()?.OnSaveInstanceState();
                recyclerView.GetLayoutManager()?.OnRestoreInstanceState(state);
            }

            CustomAndHudDialog.Shared.Dismiss();
        }

        /// <summary>
        /// Copies favourite flags from the given items onto the list already shown, then rebuilds
        /// the adapter.
        /// </summary>
        public void ReloadAllProgramData(List<ProgramItemVM> mprogramItemVMs)
        {

            foreach (ProgramItemVM item in mprogramItemVMs)
            {
                // Sub-items are looked up in the top-level list and in the sub-items of its tracks.
                var mainitem = programItemVms.Where(x => x.programId == item.programId).FirstOrDefault();
                if (mainitem != null)
                {
                    mainitem.IsFavourite = item.IsFavourite;
                }
                if (item.programType == ProgramItemVM.ProgramType.ProgramTrack)
                {
                    // A track's subProgramItems is enumerated without a null check, so tracks
                    // passed here need a non-null list.
                    foreach (var subitem in item.subProgramItems)
                    {
                        var subMainitem = programItemVms.Where(x => x.programId == subitem.programId).FirstOrDefault();
                        if (subMainitem != null)
                        {
                            subMainitem.IsFavourite = subitem.IsFavourite;
                        }
                        foreach (var track in programItemVms.Where(x => x.subProgramItems != null))
                        {
                            foreach (var s in track.subProgramItems.Where(x => x.programId == subitem.programId))
                            {
                                s.IsFavourite = subitem.IsFavourite;
                            }
                        }
                    }
                }
            }
            // State is saved before InitAdapter and restored after it, so the scroll position from
            // before the reload wins over any scroll InitAdapter does.
            Android.OS.IParcelable state = recyclerView.GetLayoutManager()?.OnSaveInstanceState();
            InitAdapter();
            recyclerView.GetLayoutManager()?.OnRestoreInstanceState(state);
        }

        public void LoadDataWithLoadingState(List<ProgramItemVM> mprogramItemVMs)
        {
            // The new list replaces the old one outright; recyclerView and the placeholder must
            // already exist from OnCreateView.
            programItemVms = mprogramItemVMs;
            if (programItemVms?.Any() == true)
            {
                recyclerView.Visibility = ViewStates.Visible;
                programAllPlaceholder.Visibility = ViewStates.Gone;
                InitAdapter();
            }
            else
            {
                recyclerView.Visibility = ViewStates.Gone;
                programAllPlaceholder.Visibility = ViewStates.Visible;
                programAllPlaceholder.SetTextColor(Color.Black);
                programAllPlaceholder.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                programAllPlaceholder.Text = string.IsNullOrEmpty(EventHelper.GetBaseMenuName(ctx._currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.Program)) ? Resources.GetString(Resource.String.t362_informationAreLoading) : Resources.GetString(Resource.String.t455_noProgramItemForCurrentTimeScope);
                programAllPlaceholder.ContentDescription = programAllPlaceholder.Text;
            }
            CustomAndHudDialog.Shared.Dismiss();
        }

        public void ReloadAllFilterProgramData(List<ProgramItemVM> mprogramItemVMs)
        {
            // Reuses the existing adapter and only swaps its data, so InitAdapter must have run
            // first; an empty list here does not bring back the placeholder.
            Android.OS.IParcelable state = recyclerView.GetLayoutManager()?.OnSaveInstanceState();
            programItemVms = mprogramItemVMs;
            expandableRecyclerAdapter.SetData(programItemVms);
            expandableRecyclerAdapter.NotifyDataSetChanged();
            recyclerView.GetLayoutManager()?.OnRestoreInstanceState(state);
            CustomAndHudDialog.Shared.Dismiss();
        }
    }
}
