/*
 * Fills a grid with participant cells from a list of LinkedParticipantViewModel. Each cell shows
 * the full name, an optional company and title line, and either a circle-cropped photo or a round
 * badge with the person's initials. Recycled cells are reused. When event info is present, the
 * badge takes the event's branding colors, with fill and text swapped for backgrounds that are not
 * dark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using EventApp.Core;
using RenleDex.Standard.Model;
using Color = Android.Graphics.Color;

namespace EventApp.Adapter
{
    public class ParticipantGridViewAdapter : BaseAdapter 
    {
        private Context ctx;
        List<LinkedParticipantViewModel> listparticipants;
        private ImageView imageIcon;
        private TextView participantNameTxt;
        private TextView particiapantImageTxt;
        private TextView participantCompanyTitle;
        private AllEvents _eventInfo;

        public ParticipantGridViewAdapter(Context ctx, List<LinkedParticipantViewModel> listparticipants, AllEvents _currentEventInfo)
        {
            this.ctx = ctx;
            this.listparticipants = listparticipants;
            _eventInfo = _currentEventInfo;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            if (view == null) //no view to re-use, create new
                view = (LayoutInflater.From(ctx).Inflate(Resource.Layout.media_participant_item, null));

            // The view fields are looked up again for every cell, so they only hold the widgets of
            // the last bound one.
            imageIcon = view.FindViewById<ImageView>(Resource.Id.media_resourceImageIcon);
            participantNameTxt = view.FindViewById<TextView>(Resource.Id.media_participantName);
            particiapantImageTxt = view.FindViewById<TextView>(Resource.Id.media_participantImgTxt);
            participantCompanyTitle = view.FindViewById<TextView>(Resource.Id.media_resourceFileDate);
            LinkedParticipantViewModel participant = listparticipants.ElementAt(position);
            // The name is the first and last name joined by a space. A null part becomes empty
            // text in the concatenation.
            participantNameTxt.Text = participant.FirstName + " " + participant.LastName;
            // With a photo URL, the initials label is Invisible and Glide loads the photo
            // circle-cropped, showing place_holder until it arrives.
            if (!string.IsNullOrEmpty(participant.IconUrl))
            {
                imageIcon.Visibility = ViewStates.Visible;
                particiapantImageTxt.Visibility = ViewStates.Invisible;
                imageIcon.Visibility = ViewStates.Visible;
                Glide.With(ctx).Load(participant.IconUrl).CircleCrop().Placeholder(Resource.Drawable.place_holder).Into(imageIcon);
            }
            else
            {
                // Without a photo, the initials from Utils.GetNameInitials are shown in white with
                // the regular font. These settings stand unless the branding block below overrides
                // them.
                particiapantImageTxt.Visibility = ViewStates.Visible;
				particiapantImageTxt.SetTextColor(Util.GetColorEx((Android.App.Activity)ctx, Resource.Color.White));
				particiapantImageTxt.SetTypeface(FontFactory.GetFontRegular((Android.App.Activity)ctx), TypefaceStyle.Normal);
                particiapantImageTxt.Text = Utils.GetNameInitials(participant.FirstName, participant.LastName);
				// Branding applies only when event info is present, and its color strings must be
				// formats Color.ParseColor accepts. The badge becomes an oval filled and stroked
				// in the primary background color, with text in the primary font color, and the
				// photo view is made Invisible.
				if (_eventInfo != null)
                {
					particiapantImageTxt.SetBackgroundColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
					particiapantImageTxt.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
					GradientDrawable gd = new GradientDrawable();
					gd.SetShape(ShapeType.Oval);
					gd.SetCornerRadius(100f);
					gd.SetColor((int)Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
					gd.SetStroke(1, Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
					// When IsColorDark reports the primary background as not dark, the roles swap:
					// the oval takes the primary font color and the initials take the primary
					// background color. For example, a light background with a dark font color
					// gives a dark circle with light initials.
					if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
						gd.SetColor((int)Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
						gd.SetStroke(1, Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
						particiapantImageTxt.SetTextColor(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
					}
					// Assigning Background replaces the plain background color set above with the
					// oval.
					particiapantImageTxt.Background = gd;
					imageIcon.Visibility = ViewStates.Invisible;
				}
			}
				// A null or empty company and title collapses that line with Gone.
				if (!string.IsNullOrEmpty(participant.CompanyAndTitle))
            {
                participantCompanyTitle.Text = participant.CompanyAndTitle;
                participantCompanyTitle.Visibility = ViewStates.Visible;
            }
            else
            {
                participantCompanyTitle.Visibility = ViewStates.Gone;
            }
            return view;
        }

        public override int Count
        {
            get
            {
                // A null participant list gives an empty grid.
                if (listparticipants != null)
                    return listparticipants.Count;
                else
                    return 0;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }
    }

    /// <summary>
    /// Per-participant data that one grid cell is built from.
    /// </summary>
    public class LinkedParticipantViewModel
    {
        public int ParticipantId { get; set; }
        public string IconUrl { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyAndTitle { get; set; }
    }
}
