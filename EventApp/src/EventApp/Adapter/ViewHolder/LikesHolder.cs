/*
 * Binds one row of a likes list: the participant's name, a subtext line, the time since the post,
 * and either a photo or branded initials. On every call, BindText reads the stored event id for
 * the app, loads that event and waits on both tasks. It then uses the event's CustomBrandingTheme
 * to colour the initials badge. The relative time text comes from the ActivityFeedActivity passed
 * in, which the holder keeps for this purpose.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;


namespace EventApp.Adapter.ViewHolder
{
    public class LikesHolder : RecyclerView.ViewHolder
    {
        public ConstraintLayout titleLayout { get; internal set; }

        public ImageView listimageView { get; internal set; }

        public TextView initialsView { get; internal set; }

        public TextView Name { get; internal set; }

        public TextView Company { get; internal set; }
        public TextView timeValue { get; internal set; }

        /// <summary>
        /// Selects which stored event id BindText reads.
        /// </summary>
        int _appId;
        ActivityFeedActivity ctx;
        public LikesHolder(View itemview, int appId, ApplicationInformation applicationInfo, Action<int> listener, ActivityFeedActivity ctx) : base(itemview)
        {
            titleLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.ll_title);
            listimageView = itemview.FindViewById<ImageView>(Resource.Id.listimageView);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.initialsTxtView);
            Name = itemview.FindViewById<TextView>(Resource.Id.nameTxtView);
            Company = itemview.FindViewById<TextView>(Resource.Id.companyTxtView);
            timeValue = itemview.FindViewById<TextView>(Resource.Id.timeValuetxtView);

            // The position is read at click time, so it follows the holder as rows are recycled.
            titleLayout.Click += (sender, e) => listener(Position);
            this.ctx = ctx;
            this._appId = appId;
        }

        public void BindText(EventApp.Core.Model.LikeCommentNewModel activityModel)
        {
            // Both lookups run before the null check, so they happen even when activityModel is
            // null, and each Result call blocks until its task finishes.
            var eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;
            //get the data with passing app Id and EventId
            AllEvents eventItem = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            // A null model leaves every view unchanged, which on a recycled holder means it keeps
            // the previous row's content.
            if (activityModel != null)
            {
                initialsView.Visibility = activityModel.HasNoParticipantImage ? ViewStates.Visible : ViewStates.Gone;
                listimageView.Visibility = activityModel.HasNoParticipantImage ? ViewStates.Gone : ViewStates.Visible;
                Name.Text = activityModel.ParticipantName;
                Name.ContentDescription = activityModel.ParticipantName;
                // Timestamp is converted to local time before formatting, and the same text is
                // computed once for display and once for accessibility.
                timeValue.Text = ctx.GetTimeSinceLastPost(activityModel.Timestamp.ToLocalTime());
                timeValue.ContentDescription = ctx.GetTimeSinceLastPost(activityModel.Timestamp.ToLocalTime());
                Company.Text = activityModel.Subtext;
                Company.ContentDescription = activityModel.Subtext;

                if (activityModel.HasNoParticipantImage)
                {
                    // Without an event, the initials view is still made visible above but gets no
                    // text or colours in this bind.
                    if (eventItem != null)
                    {
                        initialsView.Text = activityModel.ParticipantInitials;
                        initialsView.ContentDescription = activityModel.ParticipantInitials;
                        initialsView.SetTextColor(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryFontColor));
                        GradientDrawable gd = new GradientDrawable();
                        gd.SetShape(ShapeType.Oval);
                        gd.SetCornerRadius(100);
                        gd.SetColor(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor));
                        gd.SetStroke(1, Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor));
                        // When Util.IsColorDark rejects the background colour, the badge fill and
                        // the initials text colour swap.
                        if (!Util.IsColorDark(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor)))
                        {
                            gd.SetColor(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryFontColor));
                            gd.SetStroke(1, Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryFontColor));
                            initialsView.SetTextColor(Color.ParseColor(eventItem.CustomBrandingTheme.PrimaryBackgroundColor));
                        }
                        initialsView.SetBackgroundDrawable(gd);
                    }
                }
                else
                {
                    // Photos load through Glide, cropped to a circle, with the profile drawable
                    // shown until the load completes.
                    Glide.With(ItemView.Context).Load(activityModel.ParticipantImage).
                        Apply(RequestOptions.CircleCropTransform()).
                        Placeholder(Resource.Drawable.profile).Into(listimageView);
                }
            }
        }
    }
}
