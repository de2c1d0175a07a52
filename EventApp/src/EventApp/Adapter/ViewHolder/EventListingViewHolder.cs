/*
 * Binds one row of the event listing: title, a date range, the city, status icons, and either a
 * circular logo or a branded calendar icon. The constructor finds the views and sends taps on the
 * item layout to the callback with the current position. SetApplicationColor colours the calendar
 * icon from the event's custom branding when present, otherwise from the app colour profile.
 * BindText fills the row from an AllEvents record, resetting each optional view first since
 * holders are reused.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Engine;
using EventApp.Core.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;

namespace EventApp.Adapter.ViewHolder
{
	public class EventListingViewHolder : RecyclerView.ViewHolder
	{
		public TextView EventTitle { get; internal set; }
		public TextView EventDate { get; internal set; }
		public TextView EventLocation { get; internal set; }
		public ImageView EventIcon { get; internal set; }
		public ImageView CheckInIcon { get; internal set; }
		public ImageView TicketedOrPrivateIcon { get; internal set; }
		public ImageView CalanderIcon { get; internal set; }
		public ConstraintLayout CalanderIconLayout { get; internal set; }
		public ConstraintLayout ItemConstraintLayout { get; internal set; }


		public EventListingViewHolder(View itemView, Action<int> onClick) : base(itemView)
		{
			ItemConstraintLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.itemConstraintLayout);
			CalanderIconLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.calendarIconConstraintLayout);
			EventTitle = itemView.FindViewById<TextView>(Resource.Id.conferenceListTitle);
			EventDate = itemView.FindViewById<TextView>(Resource.Id.conferenceListDate);
			EventLocation = itemView.FindViewById<TextView>(Resource.Id.conferenceListLocation);
			EventIcon = itemView.FindViewById<ImageView>(Resource.Id.eventListIcon);
			CheckInIcon = itemView.FindViewById<ImageView>(Resource.Id.checkinIcon);
			CalanderIcon = itemView.FindViewById<ImageView>(Resource.Id.calendarIcon);
			TicketedOrPrivateIcon =  itemView.FindViewById<ImageView>(Resource.Id.rightArrowImageView);
			ItemConstraintLayout.Click += (sender, e) => onClick(Position);
		}

		public void SetApplicationColor(ColorProfile colorProfile, CustomBranding customBrandingTheme)
		{
			if (customBrandingTheme != null)
			{
				// Contrast rule: a light background colour tints the icon frame with the font
				// colour and draws the icon in the background colour, and a dark one swaps them.
				// SrcIn makes the filter replace the icon's own colours while keeping its shape.
				if (!Util.IsColorDark(Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor)))
				{
					CalanderIconLayout.Background.SetTint(Color.ParseColor(customBrandingTheme.PrimaryFontColor));
					CalanderIcon.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor), PorterDuff.Mode.SrcIn));
				}
				else
				{
					CalanderIconLayout.Background.SetTint(Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor));
					CalanderIcon.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(customBrandingTheme.PrimaryFontColor), PorterDuff.Mode.SrcIn));
				}
			}
			else
			{
				// Without branding, the top navigation colours are used with the same light/dark
				// swap.
				if (!Util.IsColorDark(Color.ParseColor(colorProfile.TopNavBackgroundColor)))
				{
					CalanderIconLayout.Background.SetTint(Color.ParseColor(colorProfile.TopNavForegroundColor));
					CalanderIcon.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(colorProfile.TopNavBackgroundColor), PorterDuff.Mode.SrcIn));
				}
				else
				{
					CalanderIconLayout.Background.SetTint(Color.ParseColor(colorProfile.TopNavBackgroundColor));
					CalanderIcon.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(colorProfile.TopNavForegroundColor), PorterDuff.Mode.SrcIn));
				}
			}
		}

		public void BindText(AllEvents Event)
		{
			EventTitle.Text = Event.Name;
			// Both status icons are hidden before the checks so a reused holder does not keep
			// icons from an earlier event.
			TicketedOrPrivateIcon.Visibility = ViewStates.Gone;
			CheckInIcon.Visibility = ViewStates.Gone;
			if (Event.EnableParticipantSelfCheckIn)
			{
				CheckInIcon.SetImageDrawable(ContextCompat.GetDrawable(ItemView.Context, Resource.Drawable.key));
				CheckInIcon.Visibility = ViewStates.Visible;
			}
			// An event that requires an application code shows the lock even if it also has a
			// ticket; the ticket icon appears only otherwise.
			if (Event.RequiresApplicationCode)
            {
                TicketedOrPrivateIcon.SetImageDrawable(ContextCompat.GetDrawable(ItemView.Context, Resource.Drawable.lock_title));
                TicketedOrPrivateIcon.Visibility = ViewStates.Visible;
            }
			else if (Event.HasTicket)
			{
				TicketedOrPrivateIcon.SetImageDrawable(ContextCompat.GetDrawable(ItemView.Context, Resource.Drawable.ticket_image));
				TicketedOrPrivateIcon.Visibility = ViewStates.Visible;
			}

			// Only a URL containing "https:" is loaded as a logo; a null, empty or other URL falls
			// back to the calendar icon. The memory cache is skipped while the disk cache keeps
			// every variant.
			if (!string.IsNullOrEmpty(Event.ListLogoUrl) && Event.ListLogoUrl.Contains("https:"))
			{
				CalanderIconLayout.Visibility = ViewStates.Gone;
				EventIcon.Visibility = ViewStates.Visible;
				Glide.With(ItemView.Context).Load(Event.ListLogoUrl).CircleCrop().SkipMemoryCache(true).SetDiskCacheStrategy(DiskCacheStrategy.All).Placeholder(Resource.Drawable.session_icon).Into(EventIcon);
			}
			else
            {
				EventIcon.Visibility = ViewStates.Gone;
				CalanderIconLayout.Visibility = ViewStates.Visible;
			}

			if (Event.StartDate != null)
			{
				EventDate.Visibility = ViewStates.Visible;
				// With a start but no end date, the date view is hidden so no other row's date
				// is shown.
				if (Event.EndDate != null)
				{
					// Both nullable dates are cast only inside the checks that prove them set, so
					// neither cast can throw.
					EventDate.Text = DateTimeStandardFormatsHelper.Instance.GetEventListDateTime((DateTime)Event.StartDate, (DateTime)Event.EndDate);
				}
				else
				{
					EventDate.Visibility = ViewStates.Gone;
				}
			}
			else
            {
				EventDate.Visibility = ViewStates.Gone;
			}

			// A null or empty city hides the location line; otherwise the city name is shown as
			// is.
			if (!string.IsNullOrEmpty(Event.City))
			{
				EventLocation.Visibility = ViewStates.Visible;
				EventLocation.Text = Event.City;
			}
			else
			{
				EventLocation.Visibility = ViewStates.Gone;
			}
		}
	}
}
