/*
 * Shows, inside ActivityFeedActivity, a list of recent interactions on feed posts, built from a
 * list of interaction records passed to the constructor. SetData removes records from participants
 * not stored in the local chat database and the current user's own records, then sorts what is
 * left. It collapses the remaining records into one row per post and comment type, naming the most
 * recent participant and counting the distinct ones. It then saves the total count, marked as
 * read, to the chat database. Tapping a row fetches that post from the feed API on a background
 * task, maps it to an ActivityFeedNewModel on the UI thread, and pushes a PostDetailsFragment onto
 * the back stack. Header colors come from the event's branding theme.
 */
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using EventApp.CustomAndHud;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.DialogueViews
{
    public class RecentActivityFragment : AndroidX.Fragment.App.Fragment
    {
        ActivityFeedActivity Ctx;
        AndroidX.ConstraintLayout.Widget.ConstraintLayout RelativeTopNav;
        Android.Widget.TextView TxtBackIcon;
        Android.Widget.TextView TxtHeading, TxtEmptyList;
        RecyclerView recycleView;
        Adapter.Common.RecentActivityFeedAdapter recentActivityFeedAdapter;
        /// <summary>
        /// Rows shown by the adapter; the adapter is built on this same list, so SetData fills it
        /// and then calls NotifyDataSetChanged.
        /// </summary>
        List<RecentActivityNewModel> recentList = new List<RecentActivityNewModel>();
        List<RecentActivityModel> interactionsList = new List<RecentActivityModel>();
        FeedClient feedClient;
        Participant participantInfo;
        public RecentActivityFragment()
        {

        }

        /// <summary>
        /// Copies the caller's items into this fragment's own list, so the removals and sort in
        /// SetData do not touch the caller's list; a null or empty argument leaves it empty.
        /// </summary>
        public RecentActivityFragment(List<RecentActivityModel> interactionsList)
        {
            if (interactionsList != null && interactionsList.Count > 0)
            {
                this.interactionsList.AddRange(interactionsList);
            }
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            if (context is ActivityFeedActivity)
            {
                Ctx = (ActivityFeedActivity)context;
            }
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            feedClient = FeedClient.getInstance();
            participantInfo = EventApp.Core.HelperClasses.EventHelper.GetMyParticipantInfo();
            base.OnCreate(savedInstanceState);
            // Keeps this instance, together with the interactions passed to the constructor, when
            // the host activity is recreated.
            RetainInstance = true;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.recentActivity, null);
            InitViews(view);
            Ctx.fromLeftMenu = false;
            return view;
        }

        private void InitViews(Android.Views.View view)
        {
            TxtBackIcon = view.FindViewById<Android.Widget.TextView>(Resource.Id.TxtBackIcon);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            TxtBackIcon.Text = "\uF104";

            TxtHeading = view.FindViewById<Android.Widget.TextView>(Resource.Id.TxtHeader);
            recycleView = view.FindViewById<RecyclerView>(Resource.Id.recycleView);
            TxtEmptyList = view.FindViewById<Android.Widget.TextView>(Resource.Id.TxtEmptyList);
            RelativeTopNav = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.RelativeTopNav);
            TxtHeading.Text = Resources.GetString(Resource.String.recent_activity);

            TxtBackIcon.Click += delegate
            {
                Activity.SupportFragmentManager.PopBackStack();
            };

            // Emptied first because OnCreateView can run again on the retained instance, and the
            // rows would otherwise be added twice.
            recentList.Clear();
            SetColors();
            // BindData must run before SetData, because SetData ends by notifying the adapter that
            // BindData creates.
            BindData();
            if (interactionsList != null && interactionsList.Count > 0)
            {
                SetData();
            }
            else
            {
                TxtEmptyList.Visibility = Android.Views.ViewStates.Visible;
                recycleView.Visibility = Android.Views.ViewStates.Gone;
            }
            // Copies the displayed text into the content descriptions so screen readers speak the
            // same words.
            TxtEmptyList.ContentDescription = TxtEmptyList.Text;
            TxtHeading.ContentDescription = TxtHeading.Text;

        }

        /// <summary>
        /// Applies the branding theme's background and font colors to the top bar, status bar, back
        /// icon and heading. A color string that fails to parse, or any other exception, is logged,
        /// and the layout colors stay.
        /// </summary>
        private void SetColors()
        {
            try
            {

                int eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result).Result;
                AllEvents eventDetails = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
                if (eventDetails != null)
                {
                    RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryBackgroundColor));
                    Ctx.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryBackgroundColor));
                    TxtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));
                    TxtHeading.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.PrimaryFontColor));

                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void SetData()
        {
            // Participant ids with no local record; for example, records from ids 5, 7 and 5 give
            // distinct ids 5 and 7, and if 7 is unknown, every record from 7 is removed.
            List<int> PartisipantIds = new List<int>();
            var participantId_unique = interactionsList.Select(x => x.ParticipantId).Distinct();

            foreach (var t in participantId_unique)
            {
                if (EventApp.Core.HelperClasses.ChatSQLClient.getInstance().GetParticipant(t) is null)
                {
                    PartisipantIds.Add(t);
                }
            }

            if (PartisipantIds.Count > 0)
            {
                foreach (int particiant in PartisipantIds)
                {
                    interactionsList.RemoveAll(x => x.ParticipantId == particiant);
                }
            }
            // The current user's own interactions are never listed.
            interactionsList.RemoveAll(x => x.ParticipantId == participantInfo.Id);
            // Whichever record the comparer puts first supplies the timestamp and id saved at the
            // end of this block.
            interactionsList.Sort(new EventApp.Core.HelperClasses.FeedInteractionComparer());

            if (interactionsList != null && interactionsList.Count > 0)
            {
                // One row per pair of post id and comment type; for example, likes and comments on
                // the same post give two rows.
                var distinctPostsAndInteractions = interactionsList.Select(x => new { x.ActivityFeedId, x.CommentTypeId }).Distinct().ToList();
                if (distinctPostsAndInteractions != null)
                {
                    foreach (var m in distinctPostsAndInteractions)
                    {
                        var sortedInteractions = interactionsList.Where(x => string.Equals(x.ActivityFeedId, m.ActivityFeedId) && x.CommentTypeId == m.CommentTypeId).ToList();
                        if (sortedInteractions != null && sortedInteractions.Count > 0)
                        {
                            // The latest record in the group names the row and supplies its time
                            // and post id.
                            var maxInteraction = sortedInteractions.OrderByDescending(x => x.TimeStamp).First();
                            // Counts distinct participants, not records; for example, X
                            // interacting twice and Y once gives 2, which GetFeedInteractionString
                            // combines with the latest participant's name.
                            var postInteractionCount = (sortedInteractions.Where(x => string.Equals(x.ActivityFeedId, m.ActivityFeedId) && x.CommentTypeId == m.CommentTypeId && x.ParticipantId != participantInfo.Id).Select(x => x.ParticipantId).Distinct()).Count();
                            var Participant = EventApp.Core.HelperClasses.ChatSQLClient.getInstance().GetParticipant(maxInteraction.ParticipantId);

                            // A group whose latest participant has no local record produces no
                            // row.
                            if (Participant != null)
                            {
                                string interaction = Ctx.GetFeedInteractionString(Participant.FirstName + " " + Participant.LastName, postInteractionCount, m.CommentTypeId);
                                recentList.Add(new RecentActivityNewModel()
                                {
                                    InteractionString = interaction,
                                    ParticipantImage = string.IsNullOrEmpty(Participant.IconUrl) ? string.Empty : Participant.IconUrl,
                                    TimeSinceLastPost = Ctx.GetTimeSinceLastPost(maxInteraction.TimeStamp.ToLocalTime()),
                                    PostId = maxInteraction.ActivityFeedId,
                                    HasNoParticipantImage = string.IsNullOrEmpty(Participant.IconUrl) ? true : false,
                                    ParticipantInitials = Core.Utils.GetNameInitials(Participant.FirstName, Participant.LastName),
                                });
                            }
                        }
                    }

                    // Saves the total number of remaining records, marked as read, with the first
                    // sorted record's timestamp and id; this is saved only when at least one
                    // record remains.
                    RecentActivityCount recentActivityCount = new RecentActivityCount
                    {
                        Count = interactionsList.Count,
                        IsRead = true,
                        TimeStamp = interactionsList[0].TimeStamp,
                        Id = interactionsList[0].Id
                    };
                    EventApp.Core.HelperClasses.ChatSQLClient.getInstance().SaveInteractionsCount(recentActivityCount);
                }
            }

            // Shows the empty-list text instead of the list when every group was skipped.
            if (recentList != null && recentList.Count > 0)
            {
                TxtEmptyList.Visibility = Android.Views.ViewStates.Gone;
                recycleView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                TxtEmptyList.Visibility = Android.Views.ViewStates.Visible;
                recycleView.Visibility = Android.Views.ViewStates.Gone;
            }
            recentActivityFeedAdapter.NotifyDataSetChanged();
        }

        private void BindData()
        {
            recentActivityFeedAdapter = new Adapter.Common.RecentActivityFeedAdapter(recentList, Ctx._appId, Ctx._applicationInfo);
            recentActivityFeedAdapter.ItemClick += RecentActivityFeedAdapter_ItemClick;
            recycleView.SetAdapter(recentActivityFeedAdapter);
        }

        /// <summary>
        /// e is the adapter position, used directly as an index into recentList.
        /// </summary>
        private void RecentActivityFeedAdapter_ItemClick(object sender, int e)
        {
            var activity = recentList[e];
            // Not awaited; the called method catches and logs its own exceptions.
            GetActivityDetailsFromApiAsync(activity.PostId);
        }

        /// <summary>
        /// Shows a progress dialog and, with no network, dismisses it and shows a connection
        /// message. Otherwise the post is fetched on a background task. The continuation switches
        /// to the UI thread because it touches dialogs and the fragment manager. A faulted or
        /// cancelled fetch shows a no-post-found message, and a successful fetch with a null result
        /// only dismisses the dialog.
        /// </summary>
        private async Task GetActivityDetailsFromApiAsync(string PostId)
        {
            try
            {
                CustomAndHudDialog.Shared.Show(Context, "Please wait...");
                if (HelperClasses.Networking.IsNetworkAvailable(Ctx))
                {
                    await Task.Run(async () =>
                    {
                        await feedClient.GetActivityFeed(PostId).ContinueWith((t2) =>
                        {
                            Ctx.RunOnUiThread(() =>
                            {
                                try
                                {
                                    if (t2.IsCompletedSuccessfully)
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        if (t2.Result != null)
                                        {
                                            ActivityDetail(t2.Result);
                                        }
                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.alert_title), Resources.GetString(Resource.String.no_post_found_msg), (_) => { }, false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    System.Console.WriteLine("Exception stackTrace9: " + ex.StackTrace);
                                }
                            });
                        });
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.alert_title), Resources.GetString(Resource.String.internet_connection_error_msg), (_) => { }, false);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace10: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Maps the fetched post and its local participant into the model PostDetailsFragment
        /// displays. Name, image, initials, likes and comments go through ActivityFeedHelper with
        /// the current user's info, and IsMyPost compares the post's participant with the current
        /// user.
        /// </summary>
        public void ActivityDetail(RenleDex.ChatLib.ActivityFeedModel activityModel)
        {
            if (activityModel != null)
            {
                ActivityFeedNewModel clickedPost = null;
                var participant = EventApp.Core.HelperClasses.ChatSQLClient.getInstance().GetParticipant(activityModel.ParticipantId);
                if (participant != null)
                {
                    clickedPost = new ActivityFeedNewModel()
                    {
                        ParticipantName = EventApp.Core.HelperClasses.ActivityFeedHelper.GetParticipantName(participant, activityModel, participantInfo),
                        ParticipantTitleAndCompany = EventApp.Core.HelperClasses.ActivityFeedHelper.GetTitleAndCompany(participant),
                        HasParticipantTitleAndCompany = !EventApp.Core.HelperClasses.ActivityFeedHelper.GetTitleAndCompany(participant).Equals(string.Empty),
                        ParticipantImage = EventApp.Core.HelperClasses.ActivityFeedHelper.GetProfileImage(participant, activityModel, participantInfo),
                        ParticipantId = activityModel.ParticipantId,
                        PostText = activityModel.Comment,
                        IsPostApproved = activityModel.IsApproved,
                        LikesCount = Ctx.GetLikesCountFormatted(activityModel.ActivityFeedLikeCounts),
                        CommentsCount = Ctx.GetCommentsCountFormatted(activityModel.ActivityFeedCommentsCount),
                        IsPostWithImage = EventApp.Core.HelperClasses.ActivityFeedHelper.IsPostWithImage(activityModel.ActivityFeedPostTypeId),
                        IsMyPost = activityModel.ParticipantId == participantInfo.Id,
                        TimeSinceLastPost = Ctx.GetTimeSinceLastPost(activityModel.CreatedOn.ToLocalTime()),
                        PostImage = activityModel.SmallImageUrl,
                        Comments = activityModel.ActivityFeedCommentsDtos,
                        LargeImage = activityModel.ImageUrl,
                        FirebaseId = activityModel.FirebaseId,
                        PostImageHeight = activityModel.Height,
                        HasNoParticipantImage = string.IsNullOrEmpty(EventApp.Core.HelperClasses.ActivityFeedHelper.GetProfileImage(participant, activityModel, participantInfo)) ? true : false,
                        IsLiked = EventApp.Core.HelperClasses.ActivityFeedHelper.GetIsLiked(activityModel, participantInfo),
                        CommentList = EventApp.Core.HelperClasses.ActivityFeedHelper.GetCommentVM(activityModel, participantInfo),
                        LikeList = EventApp.Core.HelperClasses.ActivityFeedHelper.GetLikeVM(activityModel, participantInfo),
                        ParticipantInitials = EventApp.Core.HelperClasses.ActivityFeedHelper.GetParticipantNameInitials(participant, activityModel, participantInfo),
                    };
                }
                // Replaces the contents of nav_host_fragment1 with slide animations for enter,
                // exit and pop. The transaction is added to the back stack, so popping it returns
                // to this list.
                var nextFragment = new PostDetailsFragment(clickedPost, true);
                Activity.SupportFragmentManager
                    .BeginTransaction()
                    .SetCustomAnimations(Resource.Animation.enter_from_right,Resource.Animation.exit_to_right,Resource.Animation.enter_from_left,Resource.Animation.exit_to_left)
                    .Replace(Resource.Id.nav_host_fragment1, nextFragment)
                    .AddToBackStack(null)
                    .Commit();
            }
        }
    }
}
