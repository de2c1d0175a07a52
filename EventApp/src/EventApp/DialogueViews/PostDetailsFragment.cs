/*
 * Shows one activity-feed post in full: its author, text, image, like count and comments. It lets
 * the user like or unlike the post, edit or delete it, and edit or delete comments. The post
 * arrives as an ActivityFeedNewModel through the constructor. The host ActivityFeedActivity,
 * captured in OnAttach, supplies branding, the current participant, request codes and navigation
 * helpers. OnCreateView runs InitViews, which finds the views, creates the comments adapter,
 * colors the header, wires handlers and then fills everything from the model in ActivityDetail.
 * Edits open child fragments that report back through OnActivityResult; deletes call FeedClient
 * off the UI thread and apply the result back on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Android.OS;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using EventApp.Adapter.Common;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using EventApp.CustomAndHud;
using static EventApp.CustomAndHud.CustomAndHudDialog;
using EventApp.HelperClasses;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using AndroidX.ConstraintLayout.Widget;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using EventApp.Core.HelperClasses;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Graphics.Drawables;
using Fragment = AndroidX.Fragment.App.Fragment;
using Exception = System.Exception;
using Android.App;

namespace EventApp.DialogueViews
{
    public class PostDetailsFragment : Fragment
    {
        #region Private Variables  
        /// <summary>
        /// Host activity, set only in OnAttach when the context is an ActivityFeedActivity; nearly
        /// every method dereferences it, so the fragment depends on being hosted there.
        /// </summary>
        private ActivityFeedActivity Ctx;
        /// <summary>
        /// Holds the most recently created child fragment (add or edit comment, edit post) just
        /// before it is handed to NavigationFragment.
        /// </summary>
        private Fragment fragment;
        private ConstraintLayout RelativeTopNav;
        private ConstraintLayout LikeLayout;
        private ConstraintLayout IconLayout;
        private TextView TxtBackIcon, Txttitle, TxtCancel, TxtHeading;
        private TextView InitialsView, Name, Company, PostSign, TimeValue;
        private TextView Description, Likes, Comments;
        private TextView LikeIcon, LikeIconText, CommentIcon;
        private ImageView ListimageView;
        private RecyclerView recycleView, LikerecyclerView;
        private ImageView imageView;
        /// <summary>
        /// Only the entries of the post's CommentList whose CommentType is "Comment"; rebuilt in
        /// ActivityDetail and kept in step with the comments adapter, so adapter positions index
        /// into it.
        /// </summary>
        private List<LikeCommentNewModel> commentList = new List<LikeCommentNewModel>();
        /// <summary>
        /// Only the "Like" entries of the post's LikeList, rebuilt each time the likers dialog
        /// opens; LikesAdapter positions index into it.
        /// </summary>
        private List<LikeCommentNewModel> likeList = new List<LikeCommentNewModel>();
        private CommentsAdapter commentsAdapter;
        private LikesAdapter likesAdapter;
        private FeedClient feedClient;
        /// <summary>
        /// Id of the comment last tapped in the list; DeleteComment reads it later, including when
        /// the delete is retried after a network error.
        /// </summary>
        private int CommentId;
        #endregion

        #region Public Variables
        /// <summary>
        /// When true, a successful post delete pops two back-stack entries instead of one.
        /// </summary>
        public bool ComeFrom;
        public ActivityFeedNewModel activityFeedNewModeldata;
        #endregion

        #region Page Lifecycle and Init Methods
        /// <summary>
        /// Parameterless constructor for framework recreation; with it the post model stays null.
        /// </summary>
        public PostDetailsFragment()
        {

        }

        public PostDetailsFragment(ActivityFeedNewModel activityFeedNewModel, bool ComeFrom)
        {
            this.activityFeedNewModeldata = activityFeedNewModel;
            this.ComeFrom = ComeFrom;
        }

        /// <summary>
        /// Ctx is assigned only when the host is an ActivityFeedActivity; any other host leaves it
        /// null.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ActivityFeedActivity)
            {
                Ctx = (ActivityFeedActivity)context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps this instance across configuration changes, so the model passed to the
            // constructor is not lost when the activity is recreated.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, so the layout's root layout parameters are not resolved
            // against a parent.
            View view = inflater.Inflate(Resource.Layout.PostDetailLayout, null);
            InitViews(view);
            Ctx.fromLeftMenu = false;
            return view;
        }

        /// <summary>
        /// Order matters: BindData must create commentsAdapter before ActivityDetail calls
        /// updateList on it. BindViews can only hook handlers once every view has been found.
        /// </summary>
        private void InitViews(View view)
        {
            IconLayout = view.FindViewById<ConstraintLayout>(Resource.Id.IconLayout);
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.RelativeTopNav);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.TxtBackIcon);
            // The back control is a text glyph drawn with the FontAwesome typeface rather than an
            // image.
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtBackIcon.Text = "\uF104";
            TxtHeading = view.FindViewById<TextView>(Resource.Id.TxtHeading);
            ListimageView = view.FindViewById<ImageView>(Resource.Id.ListimageView);
            InitialsView = view.FindViewById<TextView>(Resource.Id.InitialsView);
            Name = view.FindViewById<TextView>(Resource.Id.Name);
            Company = view.FindViewById<TextView>(Resource.Id.Company);
            PostSign = view.FindViewById<TextView>(Resource.Id.PostSign);
            PostSign.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            PostSign.Text = "\uF141";
            TimeValue = view.FindViewById<TextView>(Resource.Id.TimeValue);
            Description = view.FindViewById<TextView>(Resource.Id.Description);
            Likes = view.FindViewById<TextView>(Resource.Id.Likes);
            Comments = view.FindViewById<TextView>(Resource.Id.Comments);
            LikeIcon = view.FindViewById<TextView>(Resource.Id.LikeIcon);
            LikeIconText = view.FindViewById<TextView>(Resource.Id.LikeIconText);
            CommentIcon = view.FindViewById<TextView>(Resource.Id.CommentIcon);
            recycleView = view.FindViewById<RecyclerView>(Resource.Id.RecyclerView);
            imageView = view.FindViewById<ImageView>(Resource.Id.imageView);

            TxtHeading.Text = Resources.GetString(Resource.String.lbl_Post);
            // Logs that this post was opened, using the host's auth token, event id and app id
            // with the post's FirebaseId.
            AnalyticsClient.Instance.TrackOpeningPost(Ctx._authToken.ToString(), Ctx._eventId, activityFeedNewModeldata.FirebaseId, Ctx._appId);
            feedClient = FeedClient.getInstance();
            Util.StatusBarColor(Ctx, Ctx.customBranding, true);
            BindData();
            SetColors();
            BindViews();           
            ActivityDetail();
        }
        /// <summary>
        /// Fills every view from activityFeedNewModeldata, and is safe to call again because
        /// commentList is cleared before it is refilled. Entries whose CommentType is empty or
        /// anything other than "Comment" are left out, so likes stored in CommentList do not appear
        /// as comments.
        /// </summary>
        public void ActivityDetail()
        {
            if (activityFeedNewModeldata != null)
            {
                commentList.Clear();
                if (activityFeedNewModeldata.CommentList != null && activityFeedNewModeldata.CommentList.Count > 0)
                {
                    foreach (var item in activityFeedNewModeldata.CommentList)
                    {
                        if (item.CommentType.IsValidString())
                        {
                            if (item.CommentType.Equals("Comment"))
                            {
                                commentList.Add(item);
                            }
                        }
                    }
                }
                commentsAdapter.updateList(commentList);
            }


            // The post image, the options glyph (own posts only) and either the initials badge or
            // the photo are shown or hidden from the model's flags before any content is loaded.
            imageView.Visibility = activityFeedNewModeldata.IsPostWithImage ? ViewStates.Visible : ViewStates.Gone;
            PostSign.Visibility = activityFeedNewModeldata.IsMyPost ? ViewStates.Visible : ViewStates.Gone;
            InitialsView.Visibility = activityFeedNewModeldata.HasNoParticipantImage ? ViewStates.Visible : ViewStates.Gone;
            ListimageView.Visibility = activityFeedNewModeldata.HasNoParticipantImage ? ViewStates.Gone : ViewStates.Visible;

            if (activityFeedNewModeldata.IsPostWithImage)
            {
                Glide.With(this.Context).Load(activityFeedNewModeldata.LargeImage).Placeholder(Resource.Drawable.PlaceholderPostImage).Into(imageView);
            }

            // With no participant photo, an oval badge with the initials uses the branding colors.
            // Normally the fill is PrimaryBackgroundColor and the text PrimaryFontColor. When
            // Util.IsColorDark says the background is light, the two are swapped so the initials
            // contrast with the header.
            if (activityFeedNewModeldata.HasNoParticipantImage)
            {
                InitialsView.Text = activityFeedNewModeldata.ParticipantInitials;
                InitialsView.ContentDescription = InitialsView.Text;
                InitialsView.SetTextColor(Color.ParseColor(Ctx.customBranding.PrimaryFontColor));
                GradientDrawable gd = new GradientDrawable();
                gd.SetShape(ShapeType.Oval);
                gd.SetCornerRadius(100);
                gd.SetColor((int)Color.ParseColor(Ctx.customBranding.PrimaryBackgroundColor));
                gd.SetStroke(1, Color.ParseColor(Ctx.customBranding.PrimaryBackgroundColor));

                if (!Util.IsColorDark(Color.ParseColor(Ctx.customBranding.PrimaryBackgroundColor)))
                {
                    gd.SetColor((int)Color.ParseColor(Ctx.customBranding.PrimaryFontColor));
                    gd.SetStroke(1, Color.ParseColor(Ctx.customBranding.PrimaryFontColor));
                    InitialsView.SetTextColor(Color.ParseColor(Ctx.customBranding.PrimaryBackgroundColor));
                }
                InitialsView.SetBackgroundDrawable(gd);
            }
            else Glide.With(Ctx).Load(activityFeedNewModeldata.ParticipantImage).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.ic_avatar).Into(ListimageView);

            Name.Text = activityFeedNewModeldata.ParticipantName;
            Company.Text = activityFeedNewModeldata.ParticipantTitleAndCompany;
            // The company line collapses entirely when the title-and-company string is not valid.
            Company.Visibility = activityFeedNewModeldata.ParticipantTitleAndCompany.IsValidString() ? ViewStates.Visible : ViewStates.Gone;
            Description.Text = activityFeedNewModeldata.PostText;

            TimeValue.Text = activityFeedNewModeldata.TimeSinceLastPost;
            PostSign.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            LikeIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            CommentIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            PostSign.Text = "\uF141";
            Comments.Text = activityFeedNewModeldata.CommentsCount;
            CommentIcon.Text = "\uF075" + " " + Context.GetString(Resource.String.lbl_Comment);
            // Like count, icon and weight are drawn by the same method used after each like
            // toggle, so both paths stay consistent.
            SetLikeData();

            // For non-empty text, the plain text set above is replaced by formatted text with
            // clickable links.
            if (activityFeedNewModeldata.PostText.IsValidString())
            {
                Description.Text = activityFeedNewModeldata.PostText;
                Description.ContentDescription = activityFeedNewModeldata.PostText;
                // Newlines become <br> before Html.FromHtml, because HTML parsing would otherwise
                // collapse them and the post would lose its line breaks.
                SpannableString text = new SpannableString(Html.FromHtml(activityFeedNewModeldata.PostText.Replace("\n", "<br>")));

                Color spancolor = Util.GetColorEx(Context, Resource.Color.linkColor);

                // Linkify marks web URLs, emails, phone numbers and map addresses in the text as
                // URLSpans.
                Linkify.AddLinks(text, MatchOptions.All);

                // The shared static dictionary on UrlsLinkSpan is cleared before this post's link
                // spans are created.
                EventApp.HelperClasses.UrlsLinkSpan.UrlDictionary.Clear();

                // Each URLSpan from Linkify is swapped for a UrlsLinkSpan carrying the host, the
                // URL and its start offset, plus a color span using linkColor over the same range.
                // The original span is then removed so only the custom span handles taps.
                foreach (URLSpan span in text.GetSpans(0, text.Length(), Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                {
                    int start_ = text.GetSpanStart(span);
                    int end_ = text.GetSpanEnd(span);
                    UrlsLinkSpan urlSpan = new UrlsLinkSpan(Ctx, span.URL, start_);
                    text.SetSpan(urlSpan, start_, end_, SpanTypes.ExclusiveExclusive);
                    text.SetSpan(new ForegroundColorSpan(spancolor), start_, end_, SpanTypes.ExclusiveExclusive);
                    text.RemoveSpan(span);
                }
                Description.TextFormatted = text;
                // LinkMovementMethod is needed for the spans in a TextView to receive clicks.
                Description.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            }
            // Accessibility descriptions are set last so they reflect the final text, including
            // the like and comment counts set above.
            TxtHeading.ContentDescription = TxtHeading.Text;
            Name.ContentDescription = Name.Text;
            Company.ContentDescription = Company.Text;
            Description.ContentDescription = Description.Text;
            Likes.ContentDescription = Likes.Text;
            Comments.ContentDescription = Comments.Text;
        }

        /// <summary>
        /// Bind data to RecyclerView and create objects
        /// </summary>
        private void BindData()
        {
            commentsAdapter = new CommentsAdapter(Ctx, Ctx._appId, Ctx._applicationInfo);
            commentsAdapter.ItemClick += CommentsAdapter_ItemClick;
            recycleView.SetAdapter(commentsAdapter);
        }

        /// <summary>
        /// The position e indexes commentList, which matches the adapter's data. The action sheet
        /// returns the chosen label, which is compared with the localized Edit and Delete strings;
        /// Cancel or anything else does nothing. Edit opens AddCommentFragment with the tapped
        /// comment's id.
        /// </summary>
        private async void CommentsAdapter_ItemClick(object sender, int e)
        {
            LikeCommentNewModel item = commentList[e];
            CommentId = item.CommentId;
            string actionName = await Ctx.DisplayCustomActionSheet(Resources.GetString(Resource.String.xTXT_OPTION), Resources.GetString(Resource.String.lbl_Cancel), null, Resources.GetString(Resource.String.lbl_Edit), Resources.GetString(Resource.String.lbl_Delete));
            if (actionName.Equals(Resources.GetString(Resource.String.lbl_Edit)))
            {
                fragment = new AddCommentFragment(activityFeedNewModeldata, CommentId);
                NavigationFragment(fragment);
            }
            else if (actionName.Equals(Resources.GetString(Resource.String.lbl_Delete)))
            {
                DeleteComment();
            }
        }

        /// <summary>
        /// Receives results from child fragments that were given this fragment as target.
        /// COMMENT_UPDATE replaces the comment count text with the "CommentsCount" extra.
        /// POST_UPDATE replaces the description with the "PostUpdate" extra as plain text, so the
        /// link spans built in ActivityDetail are dropped. Any exception, such as a null intent, is
        /// swallowed.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == Ctx.COMMENT_UPDATE)
            {
                try
                {
                    string commentsCount = data.GetStringExtra("CommentsCount");
                    Comments.Text = commentsCount;
                }
                catch (Exception)
                { }
            }
            else if (requestCode == Ctx.POST_UPDATE)
            {
                try
                {
                    var PostUpdatedata = data.GetStringExtra("PostUpdate");
                    Description.Text = PostUpdatedata;
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Color.ParseColor throws on a malformed branding color; that is caught and logged,
        /// leaving the header with its layout colors.
        /// </summary>
        private void SetColors()
        {
            try
            {
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Ctx.customBranding.PrimaryBackgroundColor));
                TxtBackIcon.SetTextColor(Color.ParseColor(Ctx.customBranding.PrimaryFontColor));
                TxtHeading.SetTextColor(Color.ParseColor(Ctx.customBranding.PrimaryFontColor));
            }
            catch (Exception exception)
            {
                System.Console.WriteLine("Exception stackTrace: " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Wires every tap on the screen. The avatar area and the name both open the author's
        /// participant page. Tapping the icon or the "like" text toggles the like.
        /// </summary>
        private void BindViews()
        {
            TxtBackIcon.Click += delegate
            {
                Activity.SupportFragmentManager.PopBackStack();
            };

            IconLayout.Click += delegate
            {
                Ctx.OpenParticipant(activityFeedNewModeldata.ParticipantId);
            };

            Name.Click += delegate
            {
                Ctx.OpenParticipant(activityFeedNewModeldata.ParticipantId);
            };
            // Approved posts offer both Edit Post and Delete Post; unapproved posts offer only
            // Delete Post. Edit targets this fragment with POST_UPDATE so the new text comes back
            // through OnActivityResult.
            PostSign.Click += async delegate
            {
                string actionName = string.Empty;
                if (activityFeedNewModeldata.IsPostApproved)
                {
                    actionName = await Ctx.DisplayCustomActionSheet(Resources.GetString(Resource.String.xTXT_OPTION), Resources.GetString(Resource.String.lbl_Cancel), null, Resources.GetString(Resource.String.lbl_EditPost), Resources.GetString(Resource.String.lbl_DeletePost));
                }
                else
                {
                    actionName = await Ctx.DisplayCustomActionSheet(Resources.GetString(Resource.String.xTXT_OPTION), Resources.GetString(Resource.String.lbl_Cancel), null, Resources.GetString(Resource.String.lbl_DeletePost));
                }
                if (actionName.Equals(Resources.GetString(Resource.String.lbl_EditPost)))
                {
                    fragment = new AddPostFragment(activityFeedNewModeldata);
                    fragment.SetTargetFragment(this, Ctx.POST_UPDATE);
                    NavigationFragment(fragment);
                }
                else if (actionName.Equals(Resources.GetString(Resource.String.lbl_DeletePost)))
                {
                    DeletePost();
                }

            };

            // Adding a comment requires the current participant to have both a first and last
            // name; otherwise the tap does nothing. Comment id 0 opens the add form, and
            // COMMENT_UPDATE routes the new count back here.
            CommentIcon.Click += delegate
            {
                if (Ctx._myParticipantInfo != null && Ctx._myParticipantInfo.FirstName.IsValidString() && Ctx._myParticipantInfo.LastName.IsValidString())
                {
                    fragment = new AddCommentFragment(activityFeedNewModeldata, 0);
                    fragment.SetTargetFragment(this, Ctx.COMMENT_UPDATE);
                    NavigationFragment(fragment);
                }
            };

            LikeIconText.Click += delegate
            {
                LikeUnlikeClick();
            };

            LikeIcon.Click += delegate
            {
                LikeUnlikeClick();
            };

            // The likers dialog opens only when LikeList has at least one entry.
            Likes.Click += delegate
            {
                if (activityFeedNewModeldata.LikeList != null && activityFeedNewModeldata.LikeList.Count > 0)
                {
                    OpenLikeList();
                }
            };

            // Opens the full-screen image viewer with thumbnail and large URLs, a title and the
            // rotation value, using a fade transition.
            imageView.Click += delegate
            {
                Intent intent = new Intent(Ctx, typeof(FeedImageDetailActivity));
                intent.PutExtra("ThumbUrl", activityFeedNewModeldata.PostImage);
                intent.PutExtra("OriginalUrl", activityFeedNewModeldata.LargeImage);
                intent.PutExtra("ImageTitle", Context.GetString(Resource.String.lbl_AddImage));
                intent.PutExtra("ImageOrientation", activityFeedNewModeldata.ImageRotationOrientation);
                Ctx.StartActivity(intent);
                Ctx.OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
            };
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Updates the model and UI at once, then sends the change to the server in the background
        /// without waiting for it. The count is read from the first space-separated token of
        /// LikesCount. For example, "3 Likes" gives 3, so unliking formats 2 and liking formats 4.
        /// int.Parse throws if that token is not a number. Like the comment button, this needs the
        /// current participant's first and last names.
        /// </summary>
        private void LikeUnlikeClick()
        {
            if (Ctx._myParticipantInfo != null && Ctx._myParticipantInfo.FirstName.IsValidString() && Ctx._myParticipantInfo.LastName.IsValidString())
            {
                var likesCount = activityFeedNewModeldata.LikesCount.Split(' ');
                if (activityFeedNewModeldata.IsLiked)
                {
                    activityFeedNewModeldata.IsLiked = false;
                    activityFeedNewModeldata.LikesCount = Ctx.GetLikesCountFormatted(int.Parse(likesCount[0].ToString()) - 1);
                    if (Ctx._myParticipantInfo != null)
                    {
                        // On unlike, the entry is found by Ctx.participantId and removed. If no
                        // entry matches, nothing is removed.
                        var myindex = activityFeedNewModeldata.LikeList?.FindIndex(x => x.ParticipantId == Ctx.participantId) ?? -1;
                        if (myindex >= 0)
                            activityFeedNewModeldata.LikeList.RemoveAt(myindex);
                    }
                }
                else
                {
                    // A local like entry is built from the current participant's profile so the
                    // likers dialog can show it without reloading; an empty IconUrl marks it as
                    // having no image.
                    var coment = new LikeCommentNewModel
                    {
                        Subtext = Core.HelperClasses.ActivityFeedHelper.GetTitleAndCompany(Ctx._myParticipantInfo),
                        ParticipantId = Ctx._myParticipantInfo.Id,
                        ParticipantName = Ctx._myParticipantInfo.FirstName + " " + Ctx._myParticipantInfo.LastName,
                        ParticipantImage = string.IsNullOrEmpty(Ctx._myParticipantInfo.IconUrl) ? string.Empty : Ctx._myParticipantInfo.IconUrl,
                        Timestamp = DateTime.Now.ToLocalTime(),
                        CreatedOn = DateTime.Now,
                        CommentType = "Like",
                        ParticipantInitials = Core.HelperClasses.ActivityFeedHelper.GetParticipantNameInitials(null, null, Ctx._myParticipantInfo),
                        HasParticipantTitleAndCompany = Core.HelperClasses.ActivityFeedHelper.GetTitleAndCompany(Ctx._myParticipantInfo).Equals(string.Empty) ? false : true,
                        HasNoParticipantImage = string.IsNullOrEmpty(Ctx._myParticipantInfo.IconUrl) ? true : false
                    };
                    activityFeedNewModeldata.IsLiked = true;
                    activityFeedNewModeldata.LikesCount = Ctx.GetLikesCountFormatted(int.Parse(likesCount[0].ToString()) + 1);
                    // With a null LikeList the count and flag still change, but no entry is added.
                    activityFeedNewModeldata.LikeList?.Add(coment);
                }
                SetLikeData();

                // The server call runs on a thread-pool task and is not awaited, so neither its
                // result nor its failure reaches the UI.
                Task.Run(async () =>
                {
                    feedClient.LikeUnlikePost(activityFeedNewModeldata.FirebaseId, activityFeedNewModeldata.IsLiked);
                });
            }
        }

        /// <summary>
        /// Redraws the like count and chooses between two FontAwesome glyphs based on IsLiked. The
        /// "like" label is bold while liked and regular otherwise.
        /// </summary>
        public void SetLikeData()
        {
            Likes.Text = activityFeedNewModeldata.LikesCount;
            LikeIcon.Text = activityFeedNewModeldata.IsLiked ? "\uF164" : "\uF087";
            if (activityFeedNewModeldata.IsLiked)
            {
                LikeIconText.SetTypeface(FontFactory.GetFontBold(Context), TypefaceStyle.Normal);
            }
            else
            {
                LikeIconText.SetTypeface(FontFactory.GetFontRegular(Context), TypefaceStyle.Normal);
            }
        }

        /// <summary>
        /// Builds a modal list of likers. The dialog is shown before its window content is
        /// replaced, because an AlertDialog installs its own layout when first shown and would
        /// overwrite a view set earlier. It is not cancelable, so only TxtCancel closes it. Entries
        /// are filtered to CommentType "Like"; the views and adapter are created anew each time it
        /// opens.
        /// </summary>
        private void OpenLikeList()
        {

            var builder = new Android.App.AlertDialog.Builder(Ctx);

            Android.App.AlertDialog alertDialog = builder.Create();
            alertDialog.Show();

            View view = (Ctx.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.LikerListlayout, null);

            alertDialog.Window.SetContentView(view);

            alertDialog.SetCancelable(false);

            LikeLayout = (ConstraintLayout)view.FindViewById(Resource.Id.LikeLayout);
            Txttitle = (TextView)view.FindViewById(Resource.Id.Txttitle);
            TxtCancel = (TextView)view.FindViewById(Resource.Id.TxtCancel);
            LikerecyclerView = (RecyclerView)view.FindViewById(Resource.Id.LikeRecyclerView);

            likeList.Clear();
            foreach (var item in activityFeedNewModeldata.LikeList)
            {
                if (item.CommentType.IsValidString())
                {
                    if (item.CommentType.Equals("Like"))
                    {
                        likeList.Add(item);
                    }
                }
            }
            BindLikesData();
            TxtCancel.Click += delegate
            {
                alertDialog.Dismiss();
            };
            Txttitle.ContentDescription = Txttitle.Text;
            TxtCancel.ContentDescription = TxtCancel.Text;
        }

        /// <summary>
        /// A new LikesAdapter over likeList is created each time the dialog opens, and its item
        /// taps are routed to LikesAdapter_ItemClick.
        /// </summary>
        private void BindLikesData()
        {
            likesAdapter = new LikesAdapter(Ctx, likeList,Ctx._appId,Ctx._applicationInfo);
            likesAdapter.ItemClick += LikesAdapter_ItemClick;
            LikerecyclerView.SetAdapter(likesAdapter);
        }

        /// <summary>
        /// Tapping a liker opens that participant's page; e indexes likeList.
        /// </summary>
        private void LikesAdapter_ItemClick(object sender, int e)
        {
            LikeCommentNewModel item = likeList[e];
            Ctx.OpenParticipant(item.ParticipantId);
        }

        /// <summary>
        /// Replaces the content of frameLayer with the given fragment and adds the transaction to
        /// the back stack, so back returns here. The four animations are enter, exit, pop-enter and
        /// pop-exit in that order.
        /// </summary>
        private void NavigationFragment(Fragment fragment)
        {
            Activity.SupportFragmentManager.BeginTransaction()
            .SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right)
           .Replace(Resource.Id.frameLayer, fragment)
           .AddToBackStack(null)
           .Commit();
        }

        /// <summary>
        /// Shows a blocking progress HUD, then deletes the comment in CommentId through FeedClient
        /// on a background task. The result is handled on the UI thread because the adapter and
        /// views may only be touched there. Offline, the HUD is dismissed and a retry dialog calls
        /// HandleDeleteComment.
        /// </summary>
        private async void DeleteComment()
        {
            try
            {
                CustomAndHudDialog.Shared.Show(this.Context, Resources.GetString(Resource.String.RemoveComment), -1, MaskType.Black);
                if (Networking.IsNetworkAvailable(Ctx))
                {
                    await Task.Run(async () =>
                    {
                        // A CommentId of 0 skips the server call entirely.
                        if (CommentId != 0)
                        {
                            await feedClient.DeleteComments(CommentId.ToString()).ContinueWith(t2 =>
                            {
                                Ctx.RunOnUiThread(() =>
                                {
                                    try
                                    {
                                        // A faulted or cancelled call shows the generic error
                                        // dialog. A completed call whose result is null or flags
                                        // ErrorOccured only dismisses the HUD.
                                        if (t2.IsCompletedSuccessfully)
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            if (t2.Result != null && !t2.Result.ErrorOccured)
                                            {
                                                // Removal order matters: the entry is read from
                                                // commentList[index] to remove it from the model's
                                                // CommentList before it is removed from commentList
                                                // itself.
                                                var index = commentList.FindIndex(m => m.CommentId == CommentId);
                                                commentsAdapter.NotifyItemRemoved(index);
                                                activityFeedNewModeldata.CommentList?.Remove(commentList[index]);
                                                commentList.RemoveAt(index);

                                                // The count is decremented from its leading number,
                                                // for example "5 Comments" gives 4, then reformatted
                                                // by the host and shown.
                                                var totalcomments = activityFeedNewModeldata.CommentsCount.Split(' ');
                                                activityFeedNewModeldata.CommentsCount = Ctx.GetCommentsCountFormatted(int.Parse(totalcomments[0]) - 1);
                                                commentsAdapter.updateList(commentList);
                                                Comments.Text = activityFeedNewModeldata.CommentsCount;
                                            }
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.lbl_Error), Resources.GetString(Resource.String.msg_dlg_Went_wrong), _ => { });
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        System.Console.WriteLine("Exception stackTrace9: " + exception.StackTrace);
                                    }
                                });
                            });
                        }
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.video_chat_retry), Resources.GetString(Resource.String.lbl_Cancel),
                      Resources.GetString(Resource.String.network_error_message), HandleDeleteComment);
                }
            }
            catch (Exception exception)
            {
                System.Console.WriteLine("Exception stackTrace10: " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Retry callback for the offline dialog: true runs DeleteComment again, which rechecks the
        /// network and may show the same dialog again.
        /// </summary>
        public void HandleDeleteComment(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    DeleteComment();
                }
            }
            catch (Exception exception)
            { }
        }

        /// <summary>
        /// Same flow as DeleteComment but for the whole post, keyed by FirebaseId. Nothing is sent
        /// when FirebaseId is not a valid string. On success the target fragment is told through
        /// OnActivityResult and this screen is closed.
        /// </summary>
        private async void DeletePost()
        {
            try
            {
                CustomAndHudDialog.Shared.Show(this.Context, Resources.GetString(Resource.String.RemoveComment), -1, MaskType.Black);
                if (Networking.IsNetworkAvailable(Ctx))
                {
                    await Task.Run(async () =>
                    {
                        if (activityFeedNewModeldata.FirebaseId.IsValidString())
                        {
                            await feedClient.DeleteFeedPost(activityFeedNewModeldata.FirebaseId).ContinueWith(t2 =>
                            {
                                Ctx.RunOnUiThread(() =>
                                {
                                    try
                                    {
                                        if (t2.IsCompletedSuccessfully)
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            if (t2.Result != null && !t2.Result.ErrorOccured)
                                            {
                                                // The target fragment receives request code
                                                // POST_DETAILS, result code 1 and the deleted post's
                                                // FirebaseId under "PostDetail".
                                                var data = new Intent(Ctx, typeof(PostDetailsFragment));
                                                data.PutExtra("PostDetail", activityFeedNewModeldata.FirebaseId);
                                                TargetFragment.OnActivityResult(Ctx.POST_DETAILS, 1, data);

                                                // With ComeFrom set, the entry beneath this fragment
                                                // is popped as well as this one.
                                                if (ComeFrom)
                                                {
                                                    Activity.SupportFragmentManager.PopBackStack();
                                                    Activity.SupportFragmentManager.PopBackStack();
                                                }
                                                else
                                                {
                                                    Activity.SupportFragmentManager.PopBackStack();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.lbl_Error), Resources.GetString(Resource.String.msg_dlg_Went_wrong), _ => { });
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        System.Console.WriteLine("Exception stackTrace9: " + exception.StackTrace);
                                    }
                                });
                            });
                        }
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.video_chat_retry), Resources.GetString(Resource.String.lbl_Cancel),
                      Resources.GetString(Resource.String.network_error_message), HandleDeletePost);
                }
            }
            catch (Exception exception)
            {
                System.Console.WriteLine("Exception stackTrace10: " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Retry callback for the offline dialog on post delete: true runs DeletePost again; false
        /// does nothing.
        /// </summary>
        public void HandleDeletePost(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    DeletePost();
                }
            }
            catch (Exception exception)
            { }
        }
        #endregion
    }
}
