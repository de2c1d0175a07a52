/*
 * Binds one comment row of an activity feed from a LikeCommentNewModel. The constructor looks up
 * the child views and stores the event, whose CustomBrandingTheme supplies colours, and the
 * ActivityFeedActivity, which formats times. It also routes taps on the post-sign view to the
 * listener with the row position. BindText then shows either a Glide-loaded photo or an initials
 * circle in the branding colours, and shows the post-sign view only for the user's own comments.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Bumptech.Glide.Request;
using AndroidX.RecyclerView.Widget;
using AlertDialog = Android.App.AlertDialog;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using Bumptech.Glide;

using EventApp.Core.Model;



using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;
namespace EventApp.Adapter.ViewHolder
{
    public class CommentsHolder : RecyclerView.ViewHolder
    {
        private int _appId;
        private AllEvents _eventInfo;
        private ActivityFeedActivity ctx;
        public ConstraintLayout TopLayout { get; internal set; }
        public ImageView listimageView { get; internal set; }
        public TextView initialsView { get; internal set; }
        public TextView Name { get; internal set; }
        public TextView Company { get; internal set; }
        public TextView postSign { get; internal set; }
        public TextView timeValue { get; internal set; }

        public CommentsHolder(View itemview, int appId, AllEvents EventInfo, Action<int> listener, ActivityFeedActivity ctx) : base(itemview)
        {
            TopLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.TopLayoutActivityFeed);
            listimageView = itemview.FindViewById<ImageView>(Resource.Id.listimageView);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.initialsView);
            Name = itemview.FindViewById<TextView>(Resource.Id.Name);
            Company = itemview.FindViewById<TextView>(Resource.Id.Company);
            postSign = itemview.FindViewById<TextView>(Resource.Id.postSign);
            timeValue = itemview.FindViewById<TextView>(Resource.Id.timeValue);
            // The position is read when the view is tapped, so it stays correct after the row is
            // rebound to another item.
            postSign.Click += (sender_, e_) => listener((int)Position);
            this.ctx = ctx;
            _appId = appId;
            _eventInfo = EventInfo;
        }

        public void BindText(LikeCommentNewModel activityModel)
        {
            // A null model leaves every view as it was, including whatever an earlier bind put
            // there.
            if (activityModel != null)
            {
                // The code point only renders as an icon because the FontAwesome typeface is set
                // first.
                postSign.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                postSign.Text = "\uF141";

                // The photo and initials views are exclusive: HasNoParticipantImage shows one of
                // them and hides the other.
                postSign.Visibility = activityModel.IsMyComment ? ViewStates.Visible : ViewStates.Gone;
                initialsView.Visibility = activityModel.HasNoParticipantImage ? ViewStates.Visible : ViewStates.Gone;
                listimageView.Visibility = activityModel.HasNoParticipantImage ? ViewStates.Gone : ViewStates.Visible;

                Name.Text = activityModel.ParticipantName;
                Name.ContentDescription = activityModel.ParticipantName;

                // The timestamp is converted to local time before the activity formats it as time
                // since the post.
                timeValue.Text = ctx.GetTimeSinceLastPost(activityModel.Timestamp.ToLocalTime());
                timeValue.ContentDescription = ctx.GetTimeSinceLastPost(activityModel.Timestamp.ToLocalTime());

                Company.Text = activityModel.Subtext;
                Company.ContentDescription = activityModel.Subtext;

                if (activityModel.HasNoParticipantImage)
                {
                    initialsView.Text = activityModel.ParticipantInitials;
                    initialsView.ContentDescription = activityModel.ParticipantInitials;

                    // Default look: initials in PrimaryFontColor on an oval filled and outlined in
                    // PrimaryBackgroundColor. Both colour strings go through Color.ParseColor,
                    // which throws on a string it cannot parse.
                    initialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    var gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetShape(ShapeType.Oval);
                    gradientDrawable.SetCornerRadius(100f);
                    gradientDrawable.SetColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    gradientDrawable.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));


                    // On a light background the fill and text colours swap, so the circle takes
                    // PrimaryFontColor and the initials take PrimaryBackgroundColor. The 1-pixel
                    // outline stays PrimaryBackgroundColor in both cases.
                    if (!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        gradientDrawable.SetColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        gradientDrawable.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                        initialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    }

                    initialsView.SetBackgroundDrawable(gradientDrawable);
                }
                else
                {
                    // Glide loads the photo circle-cropped and shows the default user drawable
                    // until the image arrives.
                    Glide.With(ItemView.Context)
                        .Load(activityModel.ParticipantImage)
                        .Apply(RequestOptions.CircleCropTransform())
                        .Placeholder(Resource.Drawable.user_default_image)
                        .Into(listimageView);
                }
            }
        }
    }
}
