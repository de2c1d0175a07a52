/*
 * Displays a recent-activity row with the interaction text, the time since the last post, and an
 * avatar. The avatar is either the participant's photo, loaded by Glide with a circle crop, or a
 * circle showing the participant's initials in the event's branding colours. The event record is
 * read once in the constructor and reused by every bind. Taps on the top layout call the listener
 * with the holder's current Position.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using System;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using RenleDex.Standard.DB;

namespace EventApp.Adapter.ViewHolder
{
    public class RecentActivityFeedHolder : RecyclerView.ViewHolder
    {
        public ConstraintLayout TopLayout { get; internal set; }
        public ImageView listimageView { get; internal set; }
        public TextView initialsView { get; internal set; }
        public TextView Title { get; internal set; }
        public TextView timeValue { get; internal set; }
        int _appId;
        AllEvents _eventInfo;

        public RecentActivityFeedHolder(View itemview, int appId, ApplicationInformation applicationInfo, Action<int> listener) : base(itemview)
        {
            TopLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.topLayout);
            listimageView = itemview.FindViewById<ImageView>(Resource.Id.listimageView);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.textViewOverlap);
            Title = itemview.FindViewById<TextView>(Resource.Id.title);
            timeValue = itemview.FindViewById<TextView>(Resource.Id.timeValue);

            // Position is read when the tap happens, not when the holder is built, so a recycled
            // holder reports the row it currently shows.
            TopLayout.Click += (sender, e) => listener(Position);
            _appId = appId;
            // Blocks on .Result for both the event id and the event record. A null record is
            // tolerated later, but it means no initials or colours are ever applied by this
            // holder.
            var eventId = SecureStorageWrapper.GetEventId(_appId).Result;
            _eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
        }

        public void BindText(RecentActivityNewModel recentActivityModel)
        {
            // A null model changes nothing, so a recycled view keeps the content from its previous
            // bind.
            if (recentActivityModel != null)
            {
                // Exactly one of the two avatar views is visible, decided by
                // HasNoParticipantImage.
                initialsView.Visibility = recentActivityModel.HasNoParticipantImage ? ViewStates.Visible : ViewStates.Gone;
                listimageView.Visibility = recentActivityModel.HasNoParticipantImage ? ViewStates.Gone : ViewStates.Visible;
                Title.Text = recentActivityModel.InteractionString;
                Title.ContentDescription = recentActivityModel.InteractionString;
                timeValue.Text = recentActivityModel.TimeSinceLastPost;
                timeValue.ContentDescription = recentActivityModel.TimeSinceLastPost;
                if (recentActivityModel.HasNoParticipantImage)
                {
                    // Without an event record the initials view is still shown, but its text and
                    // background keep whatever an earlier bind set.
                    if (_eventInfo != null)
                    {
                        initialsView.Text = recentActivityModel.ParticipantInitials;
                        initialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));

                        GradientDrawable drawable = new GradientDrawable();
                        drawable.SetShape(ShapeType.Oval);
                        drawable.SetCornerRadius(100);
                        drawable.SetColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                        drawable.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                        // For a light background colour the two colours swap, so the initials stay
                        // readable. With a white background and a navy font, the result is a navy
                        // circle with white initials. Color.ParseColor throws if either branding
                        // string is not a valid colour.
                        if (!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                        {
                            drawable.SetColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                            drawable.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                            initialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                        }
                        initialsView.SetBackgroundDrawable(drawable);
                    }
                }
                else
                {
                    // The placeholder shows until the image loads, and also stays if loading
                    // fails.
                    Glide.With(ItemView.Context).Load(recentActivityModel.ParticipantImage).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.user_placeholder_white).Into(listimageView);
                }
            }
        }
    }
}
