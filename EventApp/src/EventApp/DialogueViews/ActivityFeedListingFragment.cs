using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Adapter.Common;
using EventApp.CustomAndHud;
using static EventApp.CustomAndHud.CustomAndHudDialog;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using RenleDex.ChatLib;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using Fragment = AndroidX.Fragment.App.Fragment;
using MessagingCenter = Microsoft.Maui.Controls.MessagingCenter;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Feed screen hosted by ActivityFeedActivity. It lists posts, handles likes, comments, edits
    /// and deletes, shows post-upload progress and counts unseen interactions. Posts reach the
    /// adapter only through activityList.
    /// </summary>
    public class ActivityFeedListingFragment : Fragment
    {
        private ActivityFeedActivity Ctx;
        public bool isShrink, isNewPostAdded, isLoading;
        private string PostId = string.Empty;
        private AllEvents currentEventInfo;
        private ConstraintLayout RelativeTopNav, LikeLayout, PostLayout, ParentLayout, ProgressLayout;
        private ImageView TxtNotificationIcon;
        private TextView TxtSliderIcon, Txttitle, TxtPosting, TxtCancel, TxtHeading, TxtEmptyList, TxtCounter;
        private SwipeRefreshLayout SwipeRefresher;
        private RecyclerView recyclerView, LikerecyclerView;
        private ActivityFeedAdapter ActivityFeedAdapter;
        private LikesAdapter likesAdapter;

        private Participant participantInfo;

        private List<LikeCommentNewModel> likeList = new List<LikeCommentNewModel>();

        private List<ActivityFeedModel> activityModelList;
        private List<ActivityFeedNewModel> activityList;
        private List<RecentActivityModel> interactionsList = new();
        private FeedClient feedClient;

        private TextView ProfileButton, EditIcon;
        private LinearLayoutManager LayoutManager;

        private ChatFetchStatus viewChatFetchStatus;
        private ProgressBar progressLoading, progressPostLoading;
        private LinearLayout CounterLayout;
        private Fragment fragment;
        public bool isPostCancel;

        public ActivityFeedListingFragment()
        {

        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ActivityFeedActivity activityFeedActivity)
            {
                Ctx = activityFeedActivity;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            feedClient = FeedClient.getInstance();
            activityModelList = new List<ActivityFeedModel>();
            activityList = new List<ActivityFeedNewModel>();
        }



        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ActivityFeedListing, null, false);
            InitViews(view);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        private void InitViews(View view)
        {
            progressLoading = view.FindViewById<ProgressBar>(Resource.Id.progressLoading);
            progressPostLoading = view.FindViewById<ProgressBar>(Resource.Id.progressPostLoading);
            TxtPosting = view.FindViewById<TextView>(Resource.Id.txtPosting);

            ProfileButton = view.FindViewById<TextView>(Resource.Id.profileButton);
            EditIcon = view.FindViewById<TextView>(Resource.Id.editIcon);
            EditIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            EditIcon.Text = "\uF040";
            TxtSliderIcon = view.FindViewById<TextView>(Resource.Id.drawer_toggle);
            TxtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtSliderIcon.Text = "\uF0C9";
            TxtHeading = view.FindViewById<TextView>(Resource.Id.title);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView1);
            TxtNotificationIcon = view.FindViewById<ImageView>(Resource.Id.txtNotification);
            CounterLayout = view.FindViewById<LinearLayout>(Resource.Id.counterLayout);
            TxtCounter = view.FindViewById<TextView>(Resource.Id.txtCount);
            TxtEmptyList = view.FindViewById<TextView>(Resource.Id.txtEmptyList);
            SwipeRefresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresher);

            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.topNavigation);
            PostLayout = view.FindViewById<ConstraintLayout>(Resource.Id.postLayout);
            ParentLayout = view.FindViewById<ConstraintLayout>(Resource.Id.parentLayout);
            ProgressLayout = view.FindViewById<ConstraintLayout>(Resource.Id.progressLayout);



            LayoutManager = new LinearLayoutManager(Ctx, LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(LayoutManager);

            // The call blocks the UI thread on the database lookup to get the custom menu title
            // before the view is shown. The string resource is the fallback when no translation
            // exists.
            currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(Ctx._eventId).Result;
            if (currentEventInfo != null)
            {
                TxtHeading.Text = EventHelper.GetBaseMenuName(currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ActivityFeed) ?? Resources.GetString(Resource.String.activity_feed);
            }

            SwipeRefresher.Refresh += HandleRefresh;


            BindData();
            SetColors();
            BindViews();
            var scrollListener = new XamarinRecyclerViewOnScrollListener(LayoutManager);
            scrollListener.LoadMoreEvent += (sender, e) =>
            {
                if (!isLoading)
                {
                    LoadItems();
                }
            };
            scrollListener.ScrollEvent += (object sender, EventArgs e) =>
            {
                // Only users with a complete profile get the shrunken button, so the "create
                // profile" label stays readable for the rest.
                if (participantInfo != null && ExtensionHelper.IsValidString(participantInfo.FirstName) && ExtensionHelper.IsValidString(participantInfo.LastName) && !isShrink)
                {
                    ChangeButtonView();
                }
            };
            recyclerView.AddOnScrollListener(scrollListener);

            TxtHeading.ContentDescription = TxtHeading.Text;
            TxtEmptyList.ContentDescription = TxtEmptyList.Text;
        }

        /// <summary>
        /// Shrinks the post button to a round icon on first scroll. The sizes and margins are raw
        /// pixels, not dp. A constraint value of 0 is the parent id, which pins the button to the
        /// parent's bottom end corner. isShrink makes it run once, and SetButtonText reapplies it
        /// after the text is reset.
        /// </summary>
        private void ChangeButtonView()
        {
            ProfileButton.Visibility = ViewStates.Gone;
            var parms = new ConstraintLayout.LayoutParams(142, 140);
            parms.MarginEnd = 50;
            parms.BottomMargin = 80;
            parms.BottomToBottom = 0;
            parms.EndToEnd = 0;
            parms.CircleRadius = 75;
            PostLayout.LayoutParameters = parms;
            EditIcon.SetTextSize(ComplexUnitType.Sp, 22f);
            isShrink = true;
        }

        /// <summary>
        /// Applies the event's branding colors. Any missing theme or unparsable color is caught,
        /// leaving the layout defaults for the views not yet tinted.
        /// </summary>
        private void SetColors()
        {
            try
            {
                var applicationId = Ctx._appId;
                var eventId = Ctx._eventId;
                var eventInfo = Ctx._currentEventInfo;
                var themBackgtoundColor = eventInfo.CustomBrandingTheme.PrimaryBackgroundColor;
                var themFontColor = eventInfo.CustomBrandingTheme.PrimaryFontColor;
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(themBackgtoundColor));
                Ctx.Window.SetStatusBarColor(Color.ParseColor(themBackgtoundColor));
                TxtSliderIcon.SetTextColor(Color.ParseColor(themFontColor));
                TxtHeading.SetTextColor(Color.ParseColor(themFontColor));
                TxtNotificationIcon.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(themFontColor), PorterDuff.Mode.SrcIn));
                ProfileButton.SetTextColor(Color.ParseColor(eventInfo.CustomBrandingTheme.CTAFontColor));
                PostLayout.Background.SetTint((int)Color.ParseColor(eventInfo.CustomBrandingTheme.CTABackgroundColor));
                EditIcon.SetTextColor(Color.ParseColor(eventInfo.CustomBrandingTheme.CTAFontColor));


            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void BindViews()
        {
            TxtSliderIcon.Click += (sender, e) =>
            {
                Ctx.OpenDrawer();
            };
            // Only a participant with both names can post. Everyone else is sent to the profile
            // list, with needbackpress set so they can come back here.
            PostLayout.Click += (sender, r) =>
            {
                if ((participantInfo != null) && (!string.IsNullOrWhiteSpace(participantInfo.FirstName)) && (!string.IsNullOrWhiteSpace(participantInfo.LastName)))
                {
                    fragment = new AddPostFragment(null);
                    // The target fragment and request code send the result back to
                    // OnActivityResult as POST_ADDED.
                    fragment.SetTargetFragment(this, Ctx.POST_ADDED);
                    NavigationFragment(fragment);
                }
                else
                {
                    var profile = new Intent(Ctx, typeof(ProfileListActivity));
                    Ctx.AddValueInIntent(profile);
                    profile.PutExtra("needbackpress", true);
                    StartActivity(profile);
                }

            };
            TxtNotificationIcon.Click += (sender, r) =>
            {
                NavigationFragment(new RecentActivityFragment(interactionsList));
            };


        }

        /// <summary>
        /// Setting isNewPostAdded makes the list scroll to the top once the reload finishes.
        /// </summary>
        public void HandleRefresh(object sender, EventArgs e)
        {
            isNewPostAdded = true;
            GetFeeds();
        }

        /// <summary>
        /// Central UI refresh. It chooses the empty text, the button label and the list visibility
        /// from the network state, profile completeness and activityList, and pushes activityList
        /// to the adapter.
        /// </summary>
        private void SetButtonText()
        {
            // The cached profile is fetched again while it is missing a first or last name, so
            // finishing the profile elsewhere takes effect on resume.
            if ((participantInfo == null) || (!participantInfo.FirstName.IsValidString())
                || (!participantInfo.LastName.IsValidString()))
            {
                participantInfo = EventHelper.GetMyParticipantInfo();
            }
            if (Networking.IsNetworkAvailable(Context))
            {
                if ((participantInfo != null) && (participantInfo.FirstName.IsValidString()) && (participantInfo.LastName.IsValidString()))
                {
                    TxtEmptyList.Text = Resources.GetString(Resource.String.be_the_first_to_post);
                    EditIcon.Visibility = ViewStates.Visible;
                    ProfileButton.Text = Resources.GetString(Resource.String.CreatePost);
                    if (isShrink)
                    {
                        ChangeButtonView();
                    }

                }
                else
                {
                    EditIcon.Visibility = ViewStates.Gone;
                    TxtEmptyList.Text = Resources.GetString(Resource.String.activity_feed_not_participant);
                    // Visitors without a full profile are offered the attendee list when posts
                    // exist, and profile creation when the feed is empty.
                    if (activityList != null && activityList.Count != 0)
                    {
                        ProfileButton.Text = Resources.GetString(Resource.String.ViewAttendeeList);
                    }
                    else
                    {
                        ProfileButton.Text = Resources.GetString(Resource.String.CreateProfile);
                    }

                }
                PostLayout.Visibility = ViewStates.Visible;
                if (activityList != null && activityList.Count > 0)
                {
                    TxtEmptyList.Visibility = ViewStates.Gone;
                    recyclerView.Visibility = ViewStates.Visible;
                    ActivityFeedAdapter.updateList(activityList);
                    // Scroll to the top only after a refresh or a new post, then clear the flag so
                    // later updates keep the scroll position.
                    if (isNewPostAdded)
                    {
                        recyclerView.SmoothScrollToPosition(0);
                        isNewPostAdded = false;
                    }
                    ShowInteractionsCount();
                }
                else
                {
                    TxtEmptyList.Visibility = ViewStates.Visible;
                    recyclerView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                TxtEmptyList.Text = Resources.GetString(Resource.String.SomethingWentWrong);
                TxtEmptyList.Visibility = ViewStates.Visible;
                PostLayout.Visibility = ViewStates.Gone;
                recyclerView.Visibility = ViewStates.Gone;
            }
            ProfileButton.ContentDescription = ProfileButton.Text;
        }

        /// <summary>
        /// Appends the next batch from LoadActivityPosts(false) to activityList without clearing
        /// it. isLoading stops the scroll listener from starting a second batch until the UI thread
        /// resets it.
        /// </summary>
        public void LoadItems()
        {
            isLoading = true;
            progressLoading.Visibility = ViewStates.Visible;

            Task.Run(async () =>
            {
                var posts = new List<ActivityFeedNewModel>();
                try
                {
                await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetParticipants(Ctx._authToken, Ctx._eventId, Ctx._myParticipantInfo.Id);
                // The batch is built here and appended to activityList on the UI thread, so
                // scrolling adds posts instead of replacing them and no list is changed off it.
                var activityModels = feedClient.LoadActivityPosts(false) ?? new List<ActivityFeedModel>();
                if (activityModels.Count > 0)
                {
                    foreach (var activityModel in activityModels)
                    {
                        var participant = ChatSQLClient.getInstance().GetParticipant(activityModel.ParticipantId);
                        if (participant != null)
                        {
                            if ((activityModel.IsApproved) || activityModel.ParticipantId == participantInfo.Id)
                            {
                                posts.Add(new ActivityFeedNewModel()
                                {
                                    ParticipantName = ActivityFeedHelper.GetParticipantName(participant, activityModel, participantInfo),
                                    ParticipantTitleAndCompany = ActivityFeedHelper.GetTitleAndCompany(participant),
                                    HasParticipantTitleAndCompany = !ActivityFeedHelper.GetTitleAndCompany(participant).Equals(string.Empty),
                                    ParticipantImage = ActivityFeedHelper.GetProfileImage(participant, activityModel, participantInfo),
                                    ParticipantId = activityModel.ParticipantId,
                                    PostText = activityModel.Comment,
                                    IsPostApproved = activityModel.IsApproved,
                                    LikesCount = Ctx.GetLikesCountFormatted(activityModel.ActivityFeedLikeCounts),
                                    CommentsCount = Ctx.GetCommentsCountFormatted(activityModel.ActivityFeedCommentsCount),
                                    IsPostWithImage = ActivityFeedHelper.IsPostWithImage(activityModel.ActivityFeedPostTypeId),
                                    IsMyPost = activityModel.ParticipantId == participantInfo.Id,
                                    TimeSinceLastPost = Ctx.GetTimeSinceLastPost(activityModel.CreatedOn.ToLocalTime()),
                                    PostImage = activityModel.SmallImageUrl,
                                    Comments = activityModel.ActivityFeedCommentsDtos,
                                    LargeImage = activityModel.ImageUrl,
                                    FirebaseId = activityModel.FirebaseId,
                                    PostImageHeight = activityModel.Height,
                                    HasNoParticipantImage = string.IsNullOrEmpty(ActivityFeedHelper.GetProfileImage(participant, activityModel, participantInfo)) ? true : false,
                                    IsLiked = ActivityFeedHelper.GetIsLiked(activityModel, participantInfo),
                                    CommentList = ActivityFeedHelper.GetCommentVM(activityModel, participantInfo),
                                    LikeList = ActivityFeedHelper.GetLikeVM(activityModel, participantInfo),
                                    ImageRotationOrientation = activityModel.ImageRotationOrientation,
                                    ParticipantInitials = ActivityFeedHelper.GetParticipantNameInitials(participant, activityModel, participantInfo)
                                });
                            }

                        }
                    }
                }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                }
                Ctx.RunOnUiThread(() =>
                {
                    isLoading = false;
                    activityList.AddRange(posts);
                    progressLoading.Visibility = ViewStates.Gone;
                    SetButtonText();
                });
            });

        }
        /// <summary>
        /// Full reload of the feed. The raw list is cleared before the background fetch, and
        /// activityList is replaced on the UI thread, so the adapter gets new data only in
        /// SetButtonText.
        /// </summary>
        public void GetFeeds()
        {

            try
            {
                // During pull-to-refresh the swipe spinner already shows progress, so the blocking
                // HUD is shown only for other reloads.
                if (!SwipeRefresher.Refreshing)
                {
                    CustomAndHudDialog.Shared.Show(Context, "Please wait...", -1, MaskType.Black);
                }
                if (Networking.IsNetworkAvailable(Context))
                {
                    activityModelList.Clear();
                    Task.Run(async () =>
                    {
                        var posts = new List<ActivityFeedNewModel>();
                        try
                        {
                        // Participants are fetched first because each post is kept only if its
                        // author is found in the local chat store.
                        await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetParticipants(Ctx._authToken, Ctx._eventId, Ctx._myParticipantInfo.Id);
                        // A full reload passes true, while LoadItems passes false and appends to
                        // the current list.
                        var activityModelsList = feedClient.LoadActivityPosts(true);
                        if ((activityModelsList != null) && (activityModelsList.Count > 0))
                        {
                            activityModelList.AddRange(activityModelsList);

                        }
                        if (activityModelList.Count > 0)
                        {
                            foreach (var activityModel in activityModelList)
                            {
                                var participant = ChatSQLClient.getInstance().GetParticipant(activityModel.ParticipantId);
                                if (participant != null)
                                {
                                    // Unapproved posts appear only for their own author.
                                    if ((activityModel.IsApproved) || activityModel.ParticipantId == participantInfo.Id)
                                    {
                                        posts.Add(new ActivityFeedNewModel()
                                        {
                                            ParticipantName = ActivityFeedHelper.GetParticipantName(participant, activityModel, participantInfo),
                                            ParticipantTitleAndCompany = ActivityFeedHelper.GetTitleAndCompany(participant),
                                            HasParticipantTitleAndCompany = !ActivityFeedHelper.GetTitleAndCompany(participant).Equals(string.Empty),
                                            ParticipantImage = ActivityFeedHelper.GetProfileImage(participant, activityModel, participantInfo),
                                            ParticipantId = activityModel.ParticipantId,
                                            PostText = activityModel.Comment,
                                            IsPostApproved = activityModel.IsApproved,
                                            LikesCount = Ctx.GetLikesCountFormatted(activityModel.ActivityFeedLikeCounts),
                                            CommentsCount = Ctx.GetCommentsCountFormatted(activityModel.ActivityFeedCommentsCount),
                                            IsPostWithImage = ActivityFeedHelper.IsPostWithImage(activityModel.ActivityFeedPostTypeId),
                                            IsMyPost = activityModel.ParticipantId == participantInfo.Id,
                                            TimeSinceLastPost = Ctx.GetTimeSinceLastPost(activityModel.CreatedOn.ToLocalTime()),
                                            PostImage = activityModel.SmallImageUrl,
                                            Comments = activityModel.ActivityFeedCommentsDtos,
                                            LargeImage = activityModel.ImageUrl,
                                            FirebaseId = activityModel.FirebaseId,
                                            PostImageHeight = activityModel.Height,
                                            HasNoParticipantImage = string.IsNullOrEmpty(ActivityFeedHelper.GetProfileImage(participant, activityModel, participantInfo)) ? true : false,
                                            IsLiked = ActivityFeedHelper.GetIsLiked(activityModel, participantInfo),
                                            CommentList = ActivityFeedHelper.GetCommentVM(activityModel, participantInfo),
                                            LikeList = ActivityFeedHelper.GetLikeVM(activityModel, participantInfo),
                                            ImageRotationOrientation = activityModel.ImageRotationOrientation,
                                            ParticipantInitials = ActivityFeedHelper.GetParticipantNameInitials(participant, activityModel, participantInfo)
                                        });
                                    }
                                }
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                        }
                        // Both the HUD and the swipe spinner are cleared here, whichever one was
                        // shown.
                        Ctx.RunOnUiThread(() =>
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            SwipeRefresher.Refreshing = false;
                            activityList.Clear();
                            activityList.AddRange(posts);
                            SetButtonText();
                        });
                    });
                }
                else
                {
                    Ctx.RunOnUiThread(() =>
                    {
                        TxtEmptyList.Text = Resources.GetString(Resource.String.SomethingWentWrong);
                        TxtEmptyList.Visibility = ViewStates.Visible;
                        PostLayout.Visibility = ViewStates.Gone;
                        recyclerView.Visibility = ViewStates.Gone;
                        CustomAndHudDialog.Shared.Dismiss();
                        SwipeRefresher.Refreshing = false;
                    });
                }



            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace10: " + ex.StackTrace);
                CustomAndHudDialog.Shared.Dismiss();
                DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.something_went_wrong), ex.StackTrace + "          " + ex.Message, delegate { }, false);
            }

        }



        /// <summary>
        /// The adapter is created once with an empty list and filled later through updateList in
        /// SetButtonText.
        /// </summary>
        void BindData()
        {
            ActivityFeedAdapter = new ActivityFeedAdapter(Ctx._appId, Ctx._applicationInfo, Ctx._currentEventInfo, Ctx._eventId);
            ActivityFeedAdapter.UserDetailClick += ActivityFeedAdapter_UserDetailClickClick;
            ActivityFeedAdapter.ItemClick += ActivityFeedAdapter_ItemClick;
            ActivityFeedAdapter.IconClick += ActivityFeedAdapter_OnIconClick;
            ActivityFeedAdapter.CommentsIconClick += ActivityFeedAdapter_CommentsClick;
            ActivityFeedAdapter.LikesClick += ActivityFeedAdapter_LikesClick;
            ActivityFeedAdapter.LikesIconClick += ActivityFeedAdapter_LikesIconClick;
            ActivityFeedAdapter.PostClick += ActivityFeedAdapter_PostClick; ;
            recyclerView.SetAdapter(ActivityFeedAdapter);
        }

        private void ActivityFeedAdapter_LikesIconClick(object sender, int e)
        {
            if ((participantInfo != null) && ExtensionHelper.IsValidString(participantInfo.FirstName) && ExtensionHelper.IsValidString(participantInfo.LastName))
            {
                ActivityFeedNewModel activityFeedNewModel = activityList[e];
                // LikesCount holds formatted text whose first space-separated token is the count.
                // For example, "12 Likes" gives 12, which becomes 11 or 13 below. This parse
                // depends on the format GetLikesCountFormatted produces.
                string[] arrayLikesStr = activityFeedNewModel.LikesCount.Split(' ');
                
                // The local model is updated first and redrawn, so the heart and count change at
                // once. The server call runs afterwards in the background.
                if (activityFeedNewModel.IsLiked)
                {
                    activityFeedNewModel.IsLiked = false;
                    activityFeedNewModel.LikesCount = Ctx.GetLikesCountFormatted(int.Parse(arrayLikesStr[0].ToString()) - 1);
                    // Unliking removes this participant's entry from LikeList, so the likers
                    // dialog stays in step with the count.
                    int findPos = activityFeedNewModel.LikeList.FindIndex(x => x.ParticipantId == participantInfo.Id);
                    if (findPos >= 0)
                        activityFeedNewModel.LikeList.RemoveAt(findPos);
                }
                else
                {
                    var ProfileImageUrl = string.Empty;
                    if (!string.IsNullOrEmpty(participantInfo.IconUrl))
                    {
                        ProfileImageUrl = participantInfo.IconUrl;
                    }
                    // The entry is built from the local profile, so it can show in the likers list
                    // before the server answers. It is marked "Like" because OpenLikeList shows
                    // only entries of that type.
                    LikeCommentNewModel likeCommentNewModel = new LikeCommentNewModel()
                    {
                        Subtext = ActivityFeedHelper.GetTitleAndCompany(participantInfo),
                        ParticipantId = participantInfo.Id,
                        ParticipantName = participantInfo.FirstName + " " + participantInfo.LastName,
                        ParticipantImage = ProfileImageUrl,
                        Timestamp = DateTime.Now.ToLocalTime(),
                        CreatedOn = DateTime.Now,
                        CommentType = "Like",
                        ParticipantInitials = ActivityFeedHelper.GetParticipantNameInitials(null, null, participantInfo),
                        HasParticipantTitleAndCompany = !ActivityFeedHelper.GetTitleAndCompany(participantInfo).Equals(string.Empty),
                        HasNoParticipantImage = string.IsNullOrEmpty(participantInfo.IconUrl) ? true : false
                    };
                    activityFeedNewModel.IsLiked = true;
                    activityFeedNewModel.LikesCount = Ctx.GetLikesCountFormatted(int.Parse(arrayLikesStr[0].ToString()) + 1);

                    var LikesCommentList = new List<LikeCommentNewModel>();
                    LikesCommentList.Add(likeCommentNewModel);
                    activityFeedNewModel.LikeList.AddRange(LikesCommentList);
                }

                ActivityFeedAdapter.NotifyItemChanged(e);
                // IsLiked has already been flipped, so the call sends the new state: true to like,
                // false to unlike.
                Task.Run(() =>
                {
                    feedClient.LikeUnlikePost(activityFeedNewModel.FirebaseId, activityFeedNewModel.IsLiked);
                });
            }
        }

        private void ActivityFeedAdapter_UserDetailClickClick(object sender, int e)
        {
            if (activityList.Count > 0)
            {
                var selectedActivityModel1 = activityList[e];
                Ctx.OpenParticipant(selectedActivityModel1.ParticipantId);
            }
        }

        private void ActivityFeedAdapter_OnIconClick(object sender, int e)
        {
            if (activityList.Count > 0)
            {
                var selectedActivityModel1 = activityList[e];
                Ctx.OpenParticipant(selectedActivityModel1.ParticipantId);
            }
        }

        /// <summary>
        /// PostId is stored in a field because DeletePost and its retry path read it, not the
        /// tapped item.
        /// </summary>
        private async void ActivityFeedAdapter_PostClick(object sender, int e)
        {
            if (activityList.Count > 0)
            {
                ActivityFeedNewModel activityFeedNewModel = activityList[e];
                PostId = activityFeedNewModel.FirebaseId;
                string result;
                // Approved posts offer edit and delete. Pending posts offer only delete.
                if (activityFeedNewModel.IsPostApproved)
                {
                    result = await Ctx.DisplayCustomActionSheet(Resources.GetString(Resource.String.announcement), Resources.GetString(Resource.String.cancel), null, buttons: new string[] { Resources.GetString(Resource.String.edit), Resources.GetString(Resource.String.delete) });
                }
                else
                {
                    result = await Ctx.DisplayCustomActionSheet(Resources.GetString(Resource.String.announcement), Resources.GetString(Resource.String.cancel), null, buttons: new string[] { Resources.GetString(Resource.String.delete) });
                }


                if ((result.Equals(Resources.GetString(Resource.String.edit))))
                {
                    fragment = new AddPostFragment(activityFeedNewModel);
                    fragment.SetTargetFragment(this, Ctx.POST_UPDATE);
                    NavigationFragment(fragment);
                }
                else if (result.Equals(Resources.GetString(Resource.String.delete)))
                {
                    DeletePost();
                }
            }
        }

        private void ActivityFeedAdapter_LikesClick(object sender, int e)
        {
            if (activityList.Count > 0)
            {
                ActivityFeedNewModel activityFeedNewModel = activityList[e];
                if (activityFeedNewModel.LikeList != null)
                {
                    if (activityFeedNewModel.LikeList.Count > 0)
                    {
                        OpenLikeList(activityFeedNewModel);
                    }
                }
            }
        }

        private void ActivityFeedAdapter_CommentsClick(object sender, int e)
        {
            if ((participantInfo != null) && ExtensionHelper.IsValidString(participantInfo.FirstName) && ExtensionHelper.IsValidString(participantInfo.LastName))
            {
                if (activityList.Count > 0)
                {
                    ActivityFeedNewModel activityFeedNewModel = activityList[e];
                    fragment = new AddCommentFragment(activityFeedNewModel, 0);
                    fragment.SetTargetFragment(this, Ctx.COMMENT_UPDATE);
                    NavigationFragment(fragment);
                }
            }
        }

        /// <summary>
        /// All child screens report back here by request code. Each branch reads the data extras,
        /// so a result without data ends in the empty catch for that branch.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == Ctx.COMMENT_UPDATE)
            {
                try
                {
                    // After a comment the row is redrawn and the post details open, so the user
                    // sees the new comment in context.
                    Ctx.RunOnUiThread(() =>
                    {
                        string FeedId = data.GetStringExtra("FeedId");
                        // FindIndex returns -1 when the id is absent, and the indexer then throws
                        // into the empty catch.
                        int findPos = activityList.FindIndex(m => m.FirebaseId == FeedId);
                        var item = activityList[findPos];
                        ActivityFeedAdapter.NotifyItemChanged(findPos);
                        fragment = new PostDetailsFragment(item, false);
                        fragment.SetTargetFragment(this, Ctx.POST_DETAILS);
                        NavigationFragment(fragment);
                    });
                }
                catch (Exception ex)
                { }
            }
            else if (requestCode == Ctx.POST_UPDATE)
            {
                try
                {
                    string PostUpdate = data.GetStringExtra("PostUpdate");
                    string FeedId = data.GetStringExtra("FeedId");
                    int findPos = activityList.FindIndex(m => m.FirebaseId == FeedId);
                    var item = activityList[findPos];
                    ActivityFeedAdapter.NotifyItemChanged(findPos);
                }
                catch (Exception ex)
                { }
            }
            else if (requestCode == Ctx.POST_START)
            {
                try
                {
                    string PostStart = data.GetStringExtra("PostStart");
                    Ctx.RunOnUiThread(() =>
                    {
                        setProgressValue(3);
                    });

                }
                catch (Exception ex)
                { }

            }
            else if (requestCode == Ctx.POST_ADDED)
            {
                try
                {
                    string PostAdd = data.GetStringExtra("PostAdd");
                    Ctx.RunOnUiThread(() =>
                    {
                        // Completes the fake progress bar, hides it and reloads with the swipe
                        // spinner and scroll-to-top.
                        progressPostLoading.SetProgress(100, true);
                        ProgressLayout.Visibility = ViewStates.Gone;
                        SwipeRefresher.Refreshing = true;
                        isNewPostAdded = true;
                        GetFeeds();
                    });
                }
                catch (Exception ex)
                { }

            }
            else if (requestCode == Ctx.POST_CANCEL)
            {
                try
                {
                    string PostCancel = data.GetStringExtra("PostCancel");
                    // This flag is read by the running setProgressValue loop, which then hides the
                    // bar and resets the flag.
                    isPostCancel = true;
                    Ctx.RunOnUiThread(() =>
                    {
                        ProgressLayout.Visibility = ViewStates.Gone;
                        DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.something_went_wrong), "Error in posting, please retry.", delegate { }, false);
                    });
                }
                catch (Exception ex)
                { }

            }
            else if (requestCode == Ctx.POST_DETAILS)
            {
                try
                {
                    GetFeeds();
                }
                catch (Exception ex)
                { }

            }
            // Runs after every result so the unread badge reflects actions taken on child screens.
            ShowInteractionsCount();

        }

        /// <summary>
        /// Fakes upload progress after POST_START. Each call sets the bar, waits 100 ms, then calls
        /// itself with 3 more. Starting at 3, the calls run 3, 6, …, 99 and stop, because 99 is not
        /// below 99. That is 33 steps, or about 3.3 seconds. POST_ADDED later jumps the bar to 100
        /// and hides it.
        /// </summary>
        private void setProgressValue(int progress)
        {

            // A cancel ends the loop on its next tick. The flag is cleared there, so the next
            // upload starts with progress shown again.
            if (!isPostCancel)
            {
                ProgressLayout.Visibility = ViewStates.Visible;
                progressPostLoading.SetProgress(progress, true);
                var myRunnable = new MyRunnable(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    // The guard uses the value before the increment, so the last value shown is
                    // 99, never above.
                    if (progress < 99)
                    {
                        setProgressValue(progress + 3);
                    }
                });

                myRunnable.Run();
            }
            else
            {
                ProgressLayout.Visibility = ViewStates.Gone;
                isPostCancel = false;
            }
        }

        private void ActivityFeedAdapter_ItemClick(object sender, int e)
        {
            if (activityList.Count > 0)
            {
                var selectedActivityModel1 = activityList[e];
                fragment = new PostDetailsFragment(selectedActivityModel1, false);
                fragment.SetTargetFragment(this, Ctx.POST_DETAILS);
                NavigationFragment(fragment);
            }
        }

        /// <summary>
        /// Shows the likers of one post in a dialog. Only entries of type "Like" are copied into
        /// the shared likeList, so LikesAdapter_ItemClick indexes the same filtered list.
        /// </summary>
        void OpenLikeList(ActivityFeedNewModel activityFeedNewModel)
        {
            var builder = new AlertDialog.Builder(Ctx);
            var alert = builder.Create();
            // The dialog is shown before SetContentView so that its window exists when the custom
            // layout replaces the content.
            alert.Show();
            var view = ((LayoutInflater)Ctx.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.likelist, null);
            alert.Window.SetContentView(view);
            alert.SetCancelable(false);
            LikeLayout = (ConstraintLayout)view.FindViewById(Resource.Id.confirmation_RelativeLayout);
            Txttitle = (TextView)view.FindViewById(Resource.Id.txt_confirmation_titile);
            TxtCancel = (TextView)view.FindViewById(Resource.Id.btn_Cancel);
            LikerecyclerView = (RecyclerView)view.FindViewById(Resource.Id.recyclerView1);
            likeList.Clear();
            foreach (var likeItems in activityFeedNewModel.LikeList)
            {
                if (likeItems.CommentType.IsValidString() && likeItems.CommentType.Equals("Like"))
                {
                    likeList.Add(likeItems);
                }
            }
            BindLikesData();
            TxtCancel.Click += LinkFragmentActivity;

            void LinkFragmentActivity(object sender, EventArgs e)
            {
                alert.Dismiss();
            }

        }

        private void BindLikesData()
        {
            likesAdapter = new LikesAdapter(Ctx, likeList, Ctx._appId, Ctx._applicationInfo);
            likesAdapter.ItemClick += LikesAdapter_ItemClick;
            LikerecyclerView.SetAdapter(likesAdapter);
        }

        private void LikesAdapter_ItemClick(object sender, int e)
        {
            var selectedActivityModel1 = likeList[e];
            Ctx.OpenParticipant(selectedActivityModel1.ParticipantId);
        }

        /// <summary>
        /// Replaces this fragment in the activity's frame and adds it to the back stack, so Back
        /// returns to the feed and OnResume runs again.
        /// </summary>
        private void NavigationFragment(Fragment fragment)
        {
            Activity.SupportFragmentManager.BeginTransaction()
                     .SetCustomAnimations(Resource.Animation.enter_from_right,
                     Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_right)
                     .Replace(Resource.Id.frame, fragment)
                     .AddToBackStack(null)
                     .Commit();
        }

        /// <summary>
        /// Counts interactions by others newer than the stored marker. Your own interactions are
        /// removed first. With a stored Id of 40 and others' Ids 38 to 45, the badge shows 5. With
        /// no stored marker, every remaining interaction counts.
        /// </summary>
        private async void ShowInteractionsCount()
        {
            try
            {
                await Task.Run(async () =>
                {
                    int interactionsCount = 0;
                    // This replaces the list that the bell icon passes to RecentActivityFragment,
                    // so the fragment gets the filtered list.
                    interactionsList = await feedClient.GetFeedInteractions();
                    var countObj = ChatSQLClient.getInstance().GetInteractionsCount();
                    if (interactionsList != null && interactionsList.Count > 0)
                    {
                        interactionsList.RemoveAll(x => x.ParticipantId == participantInfo.Id);
                        if (interactionsList != null && interactionsList.Count > 0)
                        {
                            if (countObj != null)
                            {
                                interactionsCount = interactionsList.Count(x => x.Id > countObj.Id);
                            }
                            else
                            {
                                interactionsCount = interactionsList.Count;
                            }
                            // The badge changes only when the list is non-empty after filtering.
                            // Otherwise it keeps its previous state.
                            Ctx.RunOnUiThread(() =>
                            {
                                CounterLayout.Visibility  = interactionsCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                                TxtCounter.Text = interactionsCount.ToString();
                            });
                        }
                    }
                });
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Deletes the post whose id is in PostId. The HUD is shown before the network check, so
        /// each branch dismisses it. With no network, a retry dialog calls back through
        /// HandleDeletePost.
        /// </summary>
        private async void DeletePost()
        {
            try
            {
                CustomAndHudDialog.Shared.Show(Context, Resources.GetString(Resource.String.deleting_post), -1, MaskType.Black);

                if (Networking.IsNetworkAvailable(Ctx))
                {
                    await Task.Run(async () =>
                    {
                        // An empty PostId skips the call entirely.
                        if (PostId.IsValidString())
                        {
                            await feedClient.DeleteFeedPost(PostId.ToString()).ContinueWith(t2 =>
                            {
                                Ctx.RunOnUiThread(() =>
                                {
                                    try
                                    {
                                        if (t2.IsCompletedSuccessfully)
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // The row is removed only when the call finished and
                                            // the result reports no error. A finished call that
                                            // reports an error only dismisses the HUD.
                                            if (t2.Result != null && !t2.Result.ErrorOccured)
                                            {
                                                // The index is looked up again by Firebase id
                                                // because the list may have changed while the call
                                                // was running.
                                                int findPos = activityList.FindIndex(m => m.FirebaseId == PostId);
                                                ActivityFeedAdapter.NotifyItemRemoved(findPos);
                                                activityList.RemoveAt(findPos);
                                                SetButtonText();
                                                ShowInteractionsCount();
                                            }
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.something_went_wrong), Resources.GetString(Resource.String.error_posting_retry), delegate { }, false);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                    }

                                });

                            });
                        }
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.cannot_delete_post), new Action<bool>(HandleDeletePost));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace10: " + ex.StackTrace);

            }
        }

        public void HandleDeletePost(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    DeletePost();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Observers are registered on each resume and removed in OnStop, so the subscription is
        /// live only while visible.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            RegisterObservers();
            MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
            // If chat is neither ready nor starting, it is stopped and restarted with approval
            // set, so the participants data the feed needs gets loaded.
            if (!ChatHelperDroid.IsChatInitialized && !ChatHelperDroid.IsChatInitializing)
            {
                MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                ChatHelperDroid.isInitApproved = true;
                MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
            }
            SetButtonText();
            // The feed loads on resume only when empty. If chat is not ready, the HUD stays up and
            // the status is set to Failed, and the ParticipantsLoaded message then starts the
            // load.
            if (activityList.Count <= 0)
            {
                if (SwipeRefresher.Refreshing)
                {
                    SwipeRefresher.Refreshing = false;
                }
                if (ChatHelperDroid.IsChatInitialized)
                {
                    GetFeeds();
                    viewChatFetchStatus = ChatFetchStatus.Success;
                }
                else
                {
                    if (Networking.IsNetworkAvailable(Context))
                    {
                        CustomAndHudDialog.Shared.Show(Context, "Please wait...", -1, MaskType.Black);
                        viewChatFetchStatus = ChatFetchStatus.Failed;
                    }
                }
            }
        }

        void RegisterObservers()
        {
            // Fires GetFeeds only for a load that OnResume deferred. Switching to Success stops
            // repeated messages from reloading again.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ParticipantsLoaded", (message) =>
            {
                Ctx.RunOnUiThread(() =>
                {
                    if (viewChatFetchStatus == ChatFetchStatus.Failed)
                    {
                        GetFeeds();
                        viewChatFetchStatus = ChatFetchStatus.Success;
                    }
                });
            });
        }

        void UnregisterObservers()
        {
            MessagingCenter.Unsubscribe<ChatStartMessage>(this, "ParticipantsLoaded");
        }

        public override void OnStop()
        {
            base.OnStop();
            UnregisterObservers();
        }

        enum ChatFetchStatus
        {
            Failed,
            Success
        }
    }
}
