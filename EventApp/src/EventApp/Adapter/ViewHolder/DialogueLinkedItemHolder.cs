/*
 * Binds one linked item row inside a dialogue list. The constructor reads the current event's
 * custom branding from secure storage and the local event database, finds the row's views, colours
 * the glyph icon and sends card taps to the listener with the row position. BindText then fills
 * the row from a DialogueLinkedItemModel. It picks a Font Awesome glyph by entity type or a remote
 * circular image, and shows a date only for sessions.
 */
using System;
using System.Net;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    public class DialogueLinkedItemHolder : RecyclerView.ViewHolder
    {
        public TextView ItemTitle { get; internal set; }
        public TextView ItemDate { get; internal set; }
        public TextView Icon { get; internal set; }
        public CardView CardView { get; internal set; }
        public ImageView FeaturedImageIcon { get; internal set; }

        public DialogueLinkedItemHolder(View itemview, Action<int> listener) : base(itemview)
        {
            try
            {
								// The app id, the event id and then the event record are each
								// fetched by blocking on the async call, because the branding
								// colours below need the record before the constructor returns.
								var _eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
                var _eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;

                ItemTitle = itemview.FindViewById<TextView>(Resource.Id.activityListTitle);
                ItemDate = itemview.FindViewById<TextView>(Resource.Id.activityListDate);
                Icon = itemview.FindViewById<TextView>(Resource.Id.activityListIcon);
                FeaturedImageIcon = itemview.FindViewById<ImageView>(Resource.Id.featuredImageIcon);
                CardView = itemview.FindViewById<CardView>(Resource.Id.ItemCard);
                Icon.SetTypeface(FontFactory.GetFontAwesome(itemview.Context), TypefaceStyle.Normal);

                // Contrast rule: a light primary background tints the icon background with the
                // font colour and draws the glyph in the background colour, and a dark one swaps
                // the two.
                if (!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                {
                    Icon.Background.SetTint(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    Icon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                }
                else
                {
                    Icon.Background.SetTint(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    Icon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                }

                // Position is read at click time, so a reused holder reports the row it currently
                // shows.
                CardView.Click += (sender, e) => listener(Position);
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, whether from a lookup, a missing view or an
                // unparsable colour, so properties after the failing step stay null.
                ex.PrintWithDetails();
            }
        }

        public void BindText(DialogueLinkedItemModel model)
        {
            ItemTitle.Text = model.Title;
            ItemDate.Visibility = ViewStates.Gone;
            FeaturedImageIcon.Visibility = ViewStates.Gone;
            Icon.Visibility = ViewStates.Visible;

            if (model.EntityType == EntityType.Session)
            {
                Icon.Text = "\uf017";
							ItemDate.Visibility = ViewStates.Visible;
                if (model.StartDate.HasValue && model.EndDate.HasValue)
                {
                    // The text is rewritten only when both dates are set. DateHelper formats them
                    // in the model's IANA time zone, and the two returned strings are joined with
                    // a space, second one first.
                    var (_startDateString, _endDateString) = DateHelper.GetDateTime(model.StartDate.Value, model.EndDate.Value, model.HideEndTimeDuration, model.IanaTimeZone);
                    ItemDate.Text = $"{_endDateString} {_startDateString}";
                    }
            }
            else if (model.EntityType == EntityType.SurveyActivity)
            {
                Icon.Text = "\uf05a";
            }

            // A usable image URL replaces the glyph for any entity type. The URL is decoded before
            // Glide loads it, with the session icon as placeholder.
            if(model.ImageUrl.IsValidString())
            {
                Icon.Visibility = ViewStates.Gone;
                FeaturedImageIcon.Visibility = ViewStates.Visible;
                Glide.With(ItemView.Context).Load(WebUtility.UrlDecode(model.ImageUrl)).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.session_icon).Into(FeaturedImageIcon);
            }

            CardView.ContentDescription = ItemTitle.Text + "  " + ItemDate.Text; 
        }
    }
}
