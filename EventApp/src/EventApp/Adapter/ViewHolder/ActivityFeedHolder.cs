/*
 * Binds one activity-feed post into a recycled RecyclerView row. The constructor looks up the
 * row's child views once and attaches each tappable area to a caller callback that receives the
 * row's adapter position. BindText then refills every view from an ActivityFeedNewModel each time
 * the holder is reused. The event info given at construction supplies the brand colours for the
 * initials badge. Post text is parsed as HTML and linkified, and its URL spans are swapped for the
 * app's UrlsLinkSpan, whose shared URL dictionary is reset on every bind.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Core.Model;
using EventApp.Adapter;
using EventApp.HelperClasses;
using System;
using System.Linq;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager2.Widget;
using Java.Net;
using Uri = Android.Net.Uri;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Activity-feed post row: author avatar or initials, text with clickable links, optional
    /// image, and like and comment controls.
    /// </summary>
    public class ActivityFeedHolder : RecyclerView.ViewHolder
    {
        public ConstraintLayout itemLayout { get; internal set; }
        public ConstraintLayout UserDetailLayout { get; internal set; }
        public ConstraintLayout IconLayout { get; internal set; }
        /// <summary>
        /// Author avatar, loaded from ParticipantImage with a circular crop; hidden when the post
        /// has no participant image.
        /// </summary>
        public ImageView listimageView { get; internal set; }
        public TextView initialsView { get; internal set; }
        public TextView Name { get; internal set; }
        public TextView Company { get; internal set; }
        public TextView PostSign { get; internal set; }
        public TextView TimeValue { get; internal set; }
        public TextView Description { get; internal set; }
        /// <summary>
        /// Post picture, loaded from PostImage and shown only for posts with an image.
        /// </summary>
        public ImageView imageView { get; internal set; }
        public TextView Likes { get; internal set; }
        public TextView Comments { get; internal set; }
        public TextView LikeIcon { get; internal set; }
        public TextView LikeIconText { get; internal set; }
        public TextView CommentIcon { get; internal set; }
        int _appId;
        /// <summary>
        /// Supplies CustomBrandingTheme for the initials badge, so it must carry parseable colour
        /// strings whenever a post without a participant image is bound.
        /// </summary>
        AllEvents _eventInfo;

        /// <summary>
        /// Runs once per holder, not per bind, so the handlers are attached only once. listener
        /// takes taps on the whole row, onLikesClick taps on the like count, OnLikesIconClick taps
        /// on the like glyph or its label, and onPostClick taps on the post sign.
        /// </summary>
        public ActivityFeedHolder(View itemview, int appId,AllEvents EventInfo, System.Action<int> listener, System.Action<int> OnCommentsClick, System.Action<int> onLikesClick, System.Action<int> onPostClick, System.Action<int> OnIconClick, System.Action<int> OnUserDetailClick,System.Action<int> OnLikesIconClick) : base(itemview)
        {
            IconLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.UserIconLayout);
            itemLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.itemLayout);
            UserDetailLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.UserDetailLayout);
            listimageView = itemview.FindViewById<ImageView>(Resource.Id.listImageView);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.listImageInitialsView);
            Name = itemview.FindViewById<TextView>(Resource.Id.NameValue);
            Company = itemview.FindViewById<TextView>(Resource.Id.CompanyValue);
            PostSign = itemview.FindViewById<TextView>(Resource.Id.PostSign);
            TimeValue = itemview.FindViewById<TextView>(Resource.Id.TimeValue);
            Description = itemview.FindViewById<TextView>(Resource.Id.Description);
            imageView = itemview.FindViewById<ImageView>(Resource.Id.imageView);
            Likes = itemview.FindViewById<TextView>(Resource.Id.Likes);
            Comments = itemview.FindViewById<TextView>(Resource.Id.Comments);
            LikeIcon = itemview.FindViewById<TextView>(Resource.Id.LikeIcon);
            LikeIconText = itemview.FindViewById<TextView>(Resource.Id.LikeIconText);
            CommentIcon = itemview.FindViewById<TextView>(Resource.Id.CommentIcon);


            // Every handler reads the position at click time, so the callbacks stay right after
            // the row is recycled.
            UserDetailLayout.Click += (sender, e) => OnUserDetailClick(base.Position);
            IconLayout.Click += (sender, e) => OnIconClick(base.Position);
            // The glyph and its label share one callback, so tapping either does the same thing.
            LikeIcon.Click += (sender, e) => OnLikesIconClick(base.Position);
            LikeIconText.Click += (sender, e) => OnLikesIconClick(base.Position);
            CommentIcon.Click += (sender, e) => OnCommentsClick(base.Position);
            Likes.Click += (sender, e) => onLikesClick(base.Position);
            itemLayout.Click += (sender, e) => listener(base.Position);
            PostSign.Click += (sender, e) => onPostClick(base.Position);
            _appId = appId;
            _eventInfo = EventInfo;
        }

        /// <summary>
        /// A null model changes nothing, so a reused row keeps the content of the post it showed
        /// before.
        /// </summary>
        public void BindText(ActivityFeedNewModel activityModel)
        {
            if (activityModel != null)
            {
                // The typefaces are set on every bind; the glyph text set below depends on them to
                // render.
                PostSign.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                LikeIcon.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                CommentIcon.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                PostSign.Text = "\uf141";

                // Visibility is set on every bind because holders are reused across posts.
                PostSign.Visibility = activityModel.IsMyPost ? ViewStates.Visible : ViewStates.Gone;
                // initialsView and listimageView use opposite conditions, so exactly one of them
                // is visible.
                initialsView.Visibility = activityModel.HasNoParticipantImage ? ViewStates.Visible : ViewStates.Gone;
                imageView.Visibility = activityModel.IsPostWithImage ? ViewStates.Visible : ViewStates.Gone;
                listimageView.Visibility = activityModel.HasNoParticipantImage ? ViewStates.Gone : ViewStates.Visible;
                // Title and company are hidden when IsValidString rejects the value; the text is
                // still assigned below.
                Company.Visibility = RenleDex.Standard.HelperClasses.ExtensionHelper.IsValidString(activityModel.ParticipantTitleAndCompany) ? ViewStates.Visible : ViewStates.Gone;
                
                Name.Text = activityModel.ParticipantName;
                Name.ContentDescription = activityModel.ParticipantName;
                TimeValue.Text = activityModel.TimeSinceLastPost;
                TimeValue.ContentDescription = activityModel.TimeSinceLastPost;
                Company.Text = activityModel.ParticipantTitleAndCompany;
                Company.ContentDescription = activityModel.ParticipantTitleAndCompany;
                // The counts arrive as ready-made strings from the model and are shown without
                // formatting.
                Likes.Text = activityModel.LikesCount;
                Likes.ContentDescription = activityModel.LikesCount;
                Comments.Text = activityModel.CommentsCount;
                Comments.ContentDescription = activityModel.CommentsCount;
                // One glyph for a liked post and another for an unliked one.
                LikeIcon.Text = activityModel.IsLiked ? "\uf164" : "\uf087";
                CommentIcon.Text = "\uf075 " + ItemView.Context.GetString(Resource.String.ActivityFeedCommentText);
                CommentIcon.ContentDescription = "\uf075 " + ItemView.Context.GetString(Resource.String.ActivityFeedCommentText);

                // The like label is bold while the post is liked and regular otherwise, so the
                // label follows IsLiked on every rebind.
                if (activityModel.IsLiked)
                {
                    LikeIconText.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
                }
                else
                {
                    LikeIconText.SetTypeface(FontFactory.GetFontRegular(ItemView.Context), TypefaceStyle.Normal);
                }

                // With no post image the view stays Gone, so an image left over from an earlier
                // post is never seen.
                if (activityModel.IsPostWithImage)
                {
                    Glide.With(ItemView.Context)
                        .Load(activityModel.PostImage)
                        .Placeholder(Resource.Drawable.default_eventlist)
                        .Into(imageView);
                }

                if (activityModel.HasNoParticipantImage)
                {
                    initialsView.Text = activityModel.ParticipantInitials;
                    initialsView.ContentDescription = initialsView.Text;

                    // Initials use the event's brand colours; on a light background the colours
                    // swap so the text stays readable. Branding values must be colour strings
                    // Color.ParseColor accepts, or it throws.
                    initialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    // A new badge drawable is built on each bind, so colours from a previous post
                    // never carry over.
                    GradientDrawable background = new GradientDrawable();
                    background.SetShape(ShapeType.Oval);
                    // The large radius keeps the badge round even if the shape is drawn as a
                    // rectangle.
                    background.SetCornerRadius(100f);
                    background.SetColor((int)Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    background.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    // Example: with a background of "#FFFFFF" and a font colour of "#000000", if
                    // Util.IsColorDark reports the white as not dark, the badge is filled and
                    // outlined in black and the initials turn white.
                    if (!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        background.SetColor((int)Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        background.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        initialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));

                    }
                    initialsView.SetBackgroundDrawable(background);

                }
                else
                {
                    // The placeholder shows until Glide finishes loading the avatar.
                    Glide.With(ItemView.Context)
                        .Load(activityModel.ParticipantImage)
                        .Apply(RequestOptions.CircleCropTransform())
                        .Placeholder(Resource.Drawable.empty_profile_pic)
                        .Into(listimageView);
                }


                // ContentDescription keeps the raw PostText, including any HTML tags, even when
                // the formatted text replaces Text below.
                Description.Text = activityModel.PostText;
                Description.ContentDescription = activityModel.PostText;
                if (activityModel.PostText.IsValidString())
                {
                    // Newlines become <br> before HTML parsing, which would otherwise collapse
                    // them into spaces.
                    SpannableString s = new SpannableString(Html.FromHtml(activityModel.PostText.Replace("\n","<br>")));
                    // One link colour is resolved per bind and applied to every link in the post.
                    var color = Util.GetColorEx(ItemView.Context, Resource.Color.link_color);

                    // Applies all of Linkify's match kinds, on top of any anchors the HTML already
                    // produced.
                    Android.Text.Util.Linkify.AddLinks(s, Android.Text.Util.MatchOptions.All);
                    // The dictionary is shared and cleared on every bind, so it only holds the
                    // links of the post bound most recently.
                    EventApp.HelperClasses.UrlsLinkSpan.UrlDictionary.Clear();
                    // Covers both the HTML anchors and the Linkify matches, because both are
                    // URLSpan instances.
                    foreach (URLSpan span in s.GetSpans(0, s.Length(), Java.Lang.Class.FromType(typeof(URLSpan))))
                    {
                        int start = s.GetSpanStart(span);
                        int end = s.GetSpanEnd(span);
                        // Each link span is given the context, the target URL and the start offset
                        // of its text.
                        EventApp.HelperClasses.UrlsLinkSpan link = new EventApp.HelperClasses.UrlsLinkSpan(ItemView.Context, span.URL, start);
                        // Each plain URLSpan is swapped for the app's link span plus the link
                        // colour over the same range, and the original span is removed so a tap is
                        // handled only once.
                        s.SetSpan(link, start, end, SpanTypes.ExclusiveExclusive);
                        s.SetSpan(new ForegroundColorSpan(color), start, end, SpanTypes.ExclusiveExclusive);
                        s.RemoveSpan(span);
                    }
                    // Text set without links is replaced here by the formatted version.
                    Description.TextFormatted = s;
                }
            }
        }
    }
}
