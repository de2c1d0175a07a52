/*
 * Drives a sectioned program list in a RecyclerView. The list has three kinds of row: section
 * headers, program rows and collapsible track rows, all held in one flat list of ProgramItemVM.
 * GetItemViewType maps each entry's programType to a view type, OnCreateViewHolder inflates the
 * matching layout and attaches click handlers once per holder, and OnBindViewHolder fills the row.
 * Tapping a track splices its sub-items into the flat list or cuts them out again, so the
 * positions after it shift. A favourite tap updates the row at once and hands reminder, database,
 * analytics and sync work to a background task, while the sticky-header methods find and bind the
 * section header for the current position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.HelperClasses;
using RenleDex.Standard;
using Newtonsoft.Json.Linq;
using RecyclerWithExpandableView.CustomView;
using RecyclerWithExpandableView.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using RenleDex.Standard.Model;
using RenleDex.Standard.DB;

namespace EventApp
{
    public class ExpandableRecyclerAdapter : RecyclerView.Adapter, HeaderItemDecoration.StickyHeaderInterface
    {
        /// <summary>
        /// These are the view type ids that GetItemViewType returns and that OnCreateViewHolder and
        /// OnBindViewHolder check. They are mutable statics, so the three values must stay distinct
        /// for the dispatch to work.
        /// </summary>
        public static int HEADER_VIEW = 0;
        public static int PROGRAM_VIEW = 1;
        public static int TRACK_VIEW = 2;
        private string authToken;
        /// <summary>
        /// A non-empty value marks the list as filtered, which makes program taps open details with
        /// the "ProgramFiltered" activity type.
        /// </summary>
        string findTagsCheck = String.Empty;
        /// <summary>
        /// This is the flat list the adapter shows. Expanding and collapsing tracks insert into it
        /// and remove from it in place, and the constructor keeps the caller's list rather than a
        /// copy.
        /// </summary>
        private List<ProgramItemVM> programItems;
        private int GlobalEventId;
        private int appId;
        ProgramListingActivity context;
        ProgramItemVM.ProgramFragmentType programFragmentType;
        /// <summary>
        /// Set in OnAttachedToRecyclerView and used to scroll when the last track expands; it stays
        /// null until the adapter is attached.
        /// </summary>
        RecyclerView recyclerView;

        /// <summary>
        /// Holds the program ids whose favourite toggle is still running on the background task. A
        /// second tap on the same program is ignored until the task's finally block removes the id.
        /// </summary>
        private readonly HashSet<int> inProgressSet = new();
        /// <summary>
        /// Only its CustomBrandingTheme is read, and it is passed to program rows; a null event
        /// passes a null theme.
        /// </summary>
        private RenleDex.Standard.Model.AllEvents _eventInfo;
        private Boolean isClickInProgress = false;

        public ExpandableRecyclerAdapter(ProgramListingActivity context, List<ProgramItemVM> items, int GlobalEventId, int appId, string findTagsCheck, string authToken, ProgramItemVM.ProgramFragmentType programFragmentType, RenleDex.Standard.Model.AllEvents _eventInfo)
        {
            this.context = context;
            this.programItems = items;
            this.GlobalEventId = GlobalEventId;
            this.findTagsCheck = findTagsCheck;
            this.programFragmentType = programFragmentType;
            this.authToken = authToken;
            this.appId = appId;
            this._eventInfo = _eventInfo;
        }

        /// <summary>
        /// Swaps the list reference without raising any change notification, so the caller must
        /// notify the adapter afterwards.
        /// </summary>
        public void SetData(List<ProgramItemVM> items)
        {
            programItems = items;
        }

        public override int ItemCount => programItems.Count;

        /// <summary>
        /// The holder was created for the view type that GetItemViewType gave this position, so
        /// each cast matches the entry's programType.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder.ItemViewType == HEADER_VIEW)
            {
                ((ProgramHeaderViewHolder)holder).BindText(programItems[position]);
            }
            else if (holder.ItemViewType == PROGRAM_VIEW)
            {
                ProgramItemViewHolder prgHolder = (ProgramItemViewHolder)holder;
                string[] tags = programItems[position].tags;
                prgHolder.BindText(programItems[position], tags, _eventInfo?.CustomBrandingTheme);
            }
            else if (holder.ItemViewType == TRACK_VIEW)
            {
                ((TrackViewHolder)holder).BindText(programItems[position]);
            }
        }

        /// <summary>
        /// Loads the program's tag ids and all tags of GlobalEventId, blocking on .Result for the
        /// latter, then keeps the event tags whose Id is in that set. Names come out in event tag
        /// order: event tags with ids 1, 2 and 3 and program ids 3 and 1 give the names of tags 1
        /// and 3.
        /// </summary>
        private string[] GetTagsList(int programId)
        {
            //Get the Tags associated with particular program
            var programAssociatedTagIdList = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramTagIds(programId, GlobalEventId);
            //Get all the tags of the current event
            var tagsListForEvent = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetTagsForEvent(GlobalEventId).Result;

            //Check if tag is available for the particular program
            var selectedTags = tagsListForEvent.Where(x => programAssociatedTagIdList.Contains(x.Id));

            return selectedTags.Select(x => x.TagName).ToArray();
        }

        /// <summary>
        /// Handlers are attached here, once per holder, rather than in OnBindViewHolder. Each one
        /// therefore looks up its entry through AdapterPosition at click time instead of capturing
        /// a bound item.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v;
            if (viewType == HEADER_VIEW)
            {
                v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.program_main_list_item, parent, false);
                return new ProgramHeaderViewHolder(v);
            }
            else if (viewType == PROGRAM_VIEW)
            {
                v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.program_recycler_view_itemnew, parent, false);
                ProgramItemViewHolder programItemViewHolder = new ProgramItemViewHolder(v);
                // Invisible keeps the icon's space in the row, so the row layout is the same
                // whether My Program is enabled or not.
                if (!Core.Utils.EnableMyProgram)
                {
                    programItemViewHolder.prgItemFavView.Visibility = ViewStates.Invisible;
                }

                // Only entries of type ProgramItem open the details screen. The activity type and
                // title extras depend first on whether the entry is a track child and otherwise on
                // the fragment type.
                programItemViewHolder.prgParentItemLayout.Click += (sender, e) =>
                {
                    string processType = "A";
                    if (!string.IsNullOrEmpty(findTagsCheck))
                    {
                        processType = "F";
                    }

                    // A holder being removed or not yet laid out has no adapter position, and
                    // indexing the list with it would fail.
                    if (programItemViewHolder.AdapterPosition == RecyclerView.NoPosition) return;
                    ProgramItemVM crntPrgmItem = programItems[programItemViewHolder.AdapterPosition];
                    if (crntPrgmItem != null && crntPrgmItem.programType == ProgramItemVM.ProgramType.ProgramItem)
                    {
                        Intent intent = new Intent(context, typeof(ProgramDetailsSlideActivity));
                        intent.PutExtra("ProgramId", crntPrgmItem.programId);
                        intent.PutExtra("StartDate", crntPrgmItem.startDate.ToString());
                        intent.PutExtra("IndexId", crntPrgmItem.Id);
                        if (crntPrgmItem.IsTrackSubItem)
                        {
                            // Stores the tapped row as a one-based position, so row 4 stores 5; My
                            // Program rows store it in myFavouritepos instead.
                            context.pos = programItemViewHolder.AdapterPosition + 1;
                            intent.PutExtra("ActivityType", "ProgramTrack");
                            intent.PutExtra("Title", crntPrgmItem.Track);
                        }
                        else if (programFragmentType == ProgramItemVM.ProgramFragmentType.ProgramMain)
                        {
                            context.pos = programItemViewHolder.AdapterPosition + 1;
                            intent.PutExtra("Title", crntPrgmItem.title);
                            if (processType == "F")
                            {
                                intent.PutExtra("ActivityType", "ProgramFiltered");
                            }
                            else
                            {
                                string activityType = "ProgramMain";
                                intent.PutExtra("ActivityType", activityType);
                            }
                        }
                        else if (programFragmentType == ProgramItemVM.ProgramFragmentType.MyProgram)
                        {
                            context.myFavouritepos = programItemViewHolder.AdapterPosition + 1;
                            intent.PutExtra("Title", crntPrgmItem.title);
                            string activityType = "MyProgram";
                            intent.PutExtra("ActivityType", activityType);
                        }
                        context.StartActivityForResult(intent, ProgramListingActivity.PROGRAMREQUESTCODE);
                    }

                    // Runs after every tap that has a position, including taps that start no
                    // activity.
                    context.OverridePendingTransition(Resource.Animation.SlideInFromRight, Resource.Animation.SlideOutToLeft);
                };

                //change fav icon on click
                programItemViewHolder.prgItemFavView.Click += (sender, e) =>
                {
                    int position = programItemViewHolder.AdapterPosition;
                    if (position == RecyclerView.NoPosition) return;

                    var crntPrgm = programItems[position];
                    // The in-progress guard is keyed by program id, so rows for the same program
                    // share it.
                    int programId = crntPrgm.programId;

                    // Prevent duplicate click execution
                    if (inProgressSet.Contains(programId))
                        return;

                    // Mark as in-progress
                    inProgressSet.Add(programId);

                    // The model and the row change before any background work, so the UI reflects
                    // the tap immediately. The task captures this flag, so later taps cannot
                    // change what it does.
                    bool isNowFavourite = !crntPrgm.IsFavourite;
                    crntPrgm.IsFavourite = isNowFavourite;

                    // Update UI
                    programItemViewHolder.prgItemFavView.SetTextColor(Util.GetColorEx(context, isNowFavourite ? Resource.Color.theme_primary : Resource.Color.gray_holo));
                    programItemViewHolder.prgItemFavView.Text = isNowFavourite
                        ? FontAwesomeCodeHelper.FAVOURITEFILLTAG
                        : FontAwesomeCodeHelper.FAVOURITEHOLOTAG;

                    // Announce only once
                    string announcement = isNowFavourite
                        ? context.Resources.GetString(Resource.String.added_to_my_program)
                        : context.Resources.GetString(Resource.String.removed_from_myprogram);
                    Util.AnnounceTheEvent(context, announcement);

                    // Reminder, database, analytics and sync work run off the UI thread, and UI
                    // changes go back through RunOnUiThread.
                    Task.Run(() =>
                    {
                        try
                        {
                            if (isNowFavourite)
                            {
                                // Adding schedules a reminder at the program's start date and
                                // marks the program in the local database; removing cancels the
                                // reminder and clears the mark.
                                RemindersHelperClass.AddReminder(context, crntPrgm.programId, crntPrgm.startDate, crntPrgm.title, crntPrgm.programId, "MyProgramReminder");
                                ProgramSQLClient.GetInstance(Util.DBManagerParams).MarkMyProgram(crntPrgm.programId, true, GlobalEventId);
                                // The analytics helpers start their own task and read the program
                                // id from the holder's AdapterPosition when that task runs.
                                AnalyticsForTrackAddToMyProgram(programItemViewHolder);
                            }
                            else
                            {
                                RemindersHelperClass.CancelReminder(context, crntPrgm.programId);
                                ProgramSQLClient.GetInstance(Util.DBManagerParams).MarkMyProgram(crntPrgm.programId, false, GlobalEventId);
                                AnalyticsForTrackRemoveFromMyProgram(programItemViewHolder);
                            }

                            context.RunOnUiThread(() =>
                            {
                                // The count method is called for both adding and removing. Inside
                                // My Program, a removal also reloads the fragment so the removed
                                // program leaves the list.
                                context.IncrementMyProgramCount();
                                if (programFragmentType == ProgramItemVM.ProgramFragmentType.MyProgram && !isNowFavourite)
                                {
                                    context.ReloadMyProgramFragment();
                                }
                            });

                            // The state sync only starts when a network is available, and its task
                            // is discarded, so this block neither waits for it nor sees its
                            // outcome.
                            if (HelperClasses.Networking.IsNetworkAvailable(context))
                            {
                                StateManager sm = new StateManager(new StateManagerParams(new UserStateLocalDB(), Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_KEY"));
                                _ = sm.PostStateEntityToServer(authToken, Convert.ToInt32(GlobalEventId));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are only logged; the model and the row keep the toggled
                            // value.
                            Android.Util.Log.Error("ProgramItemClick", $"Error updating favorite status: {ex}");
                        }
                        finally
                        {
                            // The finally block always clears the id, so a failed toggle does not
                            // block further taps on that program.
                            lock (inProgressSet)
                            {
                                inProgressSet.Remove(programId);
                            }
                        }
                    });

                };

                return programItemViewHolder;
            }
            else
            {
                v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.program_recycler_view_track, parent, false);
                TrackViewHolder trackViewHolder = new TrackViewHolder(v);
                // IsExpanded is read before the branch and flipped only at the end, so the branch
                // follows the state before the tap.
                trackViewHolder.programtrackcardView.Click += (sender, e) =>
                {
                    ProgramItemVM crntPrgmTrack = programItems[trackViewHolder.AdapterPosition];
                    if (!crntPrgmTrack.IsExpanded)
                    {
                        // Calculate last track title
                        string lastTrackTitle = programItems
                            .Where(x => x.programType == ProgramItemVM.ProgramType.ProgramTrack)
                            .ToList()
                            .Last()
                            .title;

                        // The tapped track counts as last when its title equals the title of the
                        // last track entry and of the final list entry, which holds for a
                        // collapsed last track. Titles are compared, not references.
                        bool isLast = lastTrackTitle.Equals(programItems.Last().title) &&
                                      lastTrackTitle.Equals(programItems[trackViewHolder.AdapterPosition].title);

                        // Expand track 
                        AddChildItems(crntPrgmTrack, trackViewHolder.AdapterPosition);

                        // Update labels and arrows
                        trackViewHolder.trackTxtShowMore.Text = context.GetString(Resource.String.show_less);
                        trackViewHolder.trackTxtToggleArrow.Text = FontAwesomeCodeHelper.ARROWDOWN;

                        // After expanding, this places the track 80 pixels from the top so its new
                        // children come into view below it.
                        if (isLast)
                        {
                            // Scroll to ensure last track is fully visible
                            ((LinearLayoutManager)recyclerView.GetLayoutManager())
                                .ScrollToPositionWithOffset(trackViewHolder.AdapterPosition, 80);
                        }
                    }
                    else
                    {
                        // Collapse track 
                        string textShowMore = context.GetString(Resource.String.show_more);
                        // Collapsing removes as many entries after the track as it has sub-items,
                        // then shows that count on the label, for example "(3)" for three.
                        RemoveChildItems(crntPrgmTrack, trackViewHolder.AdapterPosition);

                        // Update labels and arrows
                        trackViewHolder.trackTxtShowMore.Text = textShowMore + " (" + crntPrgmTrack.subProgramItems.Count.ToString() + ")";
                        trackViewHolder.trackTxtToggleArrow.Text = FontAwesomeCodeHelper.ARROWUP;
                    }

                    crntPrgmTrack.IsExpanded = !crntPrgmTrack.IsExpanded;
                };
                return trackViewHolder;
            }
        }

        /// <summary>
        /// Both analytics helpers send the program id with authToken and appId on a separate task.
        /// </summary>
        private void AnalyticsForTrackRemoveFromMyProgram(ProgramItemViewHolder itemViewHolder)
        {
            Task.Run(() =>
            {
                AnalyticsClient.Instance.TrackRemoveFromMyProgram(programItems[itemViewHolder.AdapterPosition].programId, authToken, appId);
            });
        }

        private void AnalyticsForTrackAddToMyProgram(ProgramItemViewHolder itemViewHolder)
        {
            Task.Run(() =>
            {
                AnalyticsClient.Instance.TrackAddToMyProgram(programItems[itemViewHolder.AdapterPosition].programId, authToken, appId);
            });
        }

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            this.recyclerView = recyclerView;
        }

        /// <summary>
        /// Removes subProgramItems.Count entries starting just after the track. This matches only
        /// while the children sit directly after the track and the count is unchanged since
        /// AddChildItems; a track at 4 with 3 children removes positions 5 to 7.
        /// </summary>
        private void RemoveChildItems(ProgramItemVM curItem, int position)
        {
            programItems.RemoveRange((position + 1), curItem.subProgramItems.Count);
            NotifyItemRangeRemoved((position + 1), curItem.subProgramItems.Count);
        }

        /// <summary>
        /// Inserts the sub-items right after the track and notifies that range. A track at 4 with 3
        /// children fills positions 5, 6 and 7 and shifts later rows down by 3.
        /// </summary>
        private void AddChildItems(ProgramItemVM curItem, int position)
        {
            programItems.InsertRange((position + 1), curItem.subProgramItems);
            NotifyItemRangeInserted((position + 1), curItem.subProgramItems.Count);
        }

        void ProgramTracktxtView_Click(object sender, EventArgs e)
        {
            Toast.MakeText(context, "Track is clicked", ToastLength.Long).Show();
        }

        /// <summary>
        /// Sections become headers and program items become program rows; every other programType
        /// is drawn as a track row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (programItems[position].programType == ProgramItemVM.ProgramType.ProgramSection)
            {
                return ExpandableRecyclerAdapter.HEADER_VIEW;
            }
            else if (programItems[position].programType == ProgramItemVM.ProgramType.ProgramItem)
            {
                return ExpandableRecyclerAdapter.PROGRAM_VIEW;
            }
            else
            {
                return ExpandableRecyclerAdapter.TRACK_VIEW;
            }
        }

        /// <summary>
        /// Walks back from itemPosition to the nearest section entry, checking itemPosition itself
        /// first. With entries Section, Item, Item, Section, Item, position 2 gives 0 and position
        /// 4 gives 3. When no section lies at or above the position, the method returns 0.
        /// </summary>
        public int getHeaderPositionForItem(int itemPosition)
        {
            int headerPosition = 0;
            do
            {
                if (this.isHeader(itemPosition))
                {
                    headerPosition = itemPosition;
                    break;
                }
                itemPosition -= 1;
            } while (itemPosition >= 0);
            return headerPosition;
        }

        /// <summary>
        /// Only section entries have a sticky header layout; -1 marks any other entry.
        /// </summary>
        public int getHeaderLayout(int headerPosition)
        {
            if (programItems[headerPosition].programType == ProgramItemVM.ProgramType.ProgramSection)
                return Resource.Layout.program_main_list_item;
            else
                return -1;
        }

        /// <summary>
        /// The header view is cast straight to TextView, so the header layout's root must be a
        /// TextView.
        /// </summary>
        public void bindHeaderData(View header, int headerPosition)
        {
            TextView moreInfoText = (TextView)header;
            moreInfoText.SetTypeface(FontFactory.GetFontBold(context), TypefaceStyle.Normal);
            moreInfoText.Text = programItems[headerPosition].title.ToString();
        }

        /// <summary>
        /// A position counts as a header exactly when its entry is a ProgramSection.
        /// </summary>
        public bool isHeader(int itemPosition)
        {
            if (programItems[itemPosition].programType == ProgramItemVM.ProgramType.ProgramSection)
                return true;
            else
                return false;
        }
    }
}
