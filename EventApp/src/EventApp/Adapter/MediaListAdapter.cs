/*
 * Builds list rows for either plain media items or program entries from parallel lists indexed by
 * position: titles, icon URLs and, for programs, start times, end times and per-row end-time
 * flags. Each row's round Font Awesome placeholder is styled with the event's branding colors.
 * isProgram then picks the layout: media rows show the second title line, and program rows show a
 * formatted date and time range. A row with an icon URL loads the URL-decoded address through
 * Glide, and a row without one shows a placeholder glyph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using DateTimeStandardFormatsHelper = RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper;
using RenleDex.Standard.Model;
using Color = Android.Graphics.Color;

namespace EventApp.Adapter
{
    public class MediaListAdapter : BaseAdapter 
    {
        private List<string> mListTitle;
        private List<string> mListIconUrl;
        private List<bool> IsFullImage;
        private List<DateTime> mListDT;
        private List<DateTime> mListEndDT;
        private Context ctx;
        private TextView mTxtTitle;
        private TextView mTxtTitleTwo;
        private TextView mTxtDate;
        private TextView mTxtTime;
        private TextView lblPlaceholdeIcon;
        private ImageView mImgIcon;
        private bool isProgram;
        private LinearLayout mLinDateTime;
        private int eventId;
        private List<bool> HideEndTimeDuration;
        private AllEvents _eventInfo;

        /// <summary>
        /// Media-row constructor. It sets no date lists or end-time flags, so it works only with
        /// isProgram false. IsFullImage decides per row whether the image is loaded uncropped or
        /// circle-cropped.
        /// </summary>
        public MediaListAdapter(Context ctx, List<string> mListTitle, List<string> mListIconUrl, List<bool> IsFullImage, int eventId, AllEvents _eventInfo, bool isProgram = false)
        {
            this.ctx = ctx;
            this.mListTitle = mListTitle;
            this.mListIconUrl = mListIconUrl;
            this.isProgram = isProgram;
            this.eventId = eventId;
            this.IsFullImage = IsFullImage;
            this._eventInfo = _eventInfo;

        }

        /// <summary>
        /// Program-row constructor. mListDT, mListEndDT and hideEndTimeDuration each need an entry
        /// for every title position, because GetView indexes all of them by row position.
        /// IsFullImage stays unset, and only the media branch reads it.
        /// </summary>
        public MediaListAdapter(Context ctx, List<string> mListTitle, List<string> mListIconUrl, List<DateTime> mListDT, List<DateTime> mListEndDT, int eventId, List<bool> hideEndTimeDuration, AllEvents _eventInfo, bool isProgram = false)
        {
            this.ctx = ctx;
            this.mListTitle = mListTitle;
            this.mListIconUrl = mListIconUrl;
            this.mListDT = mListDT;
            this.isProgram = isProgram;
            this.eventId = eventId;
            this.mListEndDT = mListEndDT;
            this._eventInfo = _eventInfo;
            this.HideEndTimeDuration = hideEndTimeDuration;
        }


        public override int Count
        {
            get
            {
                if (mListTitle == null)
                    return 0;
                else
                    return mListTitle.Count;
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

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is ignored, so every call inflates a new row, and the view fields below
            // always refer to the row being built now.
            var view = LayoutInflater.From(ctx).Inflate(Resource.Layout.media_item_layout, null, false);
            mTxtTitle = view.FindViewById<TextView>(Resource.Id.media_txtTitle);
            mTxtTitleTwo = view.FindViewById<TextView>(Resource.Id.media_txtTitleTwo);
            mImgIcon = view.FindViewById<ImageView>(Resource.Id.media_imgIcon);
            mLinDateTime = view.FindViewById<LinearLayout>(Resource.Id.media_linDateTime);
            mTxtTime = view.FindViewById<TextView>(Resource.Id.media_txtTime);
            mTxtDate = view.FindViewById<TextView>(Resource.Id.media_txtDate);
            lblPlaceholdeIcon = view.FindViewById<TextView>(Resource.Id.media_lblPlaceholdeIcon);
            // The label uses the Font Awesome typeface so the escaped code point renders as an
            // icon. The glyph is set again further down once the row type is known.
            lblPlaceholdeIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
            lblPlaceholdeIcon.Text = "\uf017";

			// The oval drawable gives the placeholder a round, filled background in the branding's
			// primary background color.
			GradientDrawable gd = new GradientDrawable();
			gd.SetShape(ShapeType.Oval);
			gd.SetCornerRadius(100f);
			// Branding styling applies only when event info is present. CustomBrandingTheme must
			// then be non-null, and its color strings must be formats Color.ParseColor accepts,
			// since it throws on anything else.
			if (_eventInfo != null)
            {
				gd.SetColor((int)Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                gd.SetStroke(1, Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                // The plain background color is set first and then replaced by the oval drawable,
                // so the circle is what ends up visible.
                lblPlaceholdeIcon.SetBackgroundColor(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
				lblPlaceholdeIcon.SetTextColor(Android.Graphics.Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
				lblPlaceholdeIcon.SetBackgroundDrawable(gd);
            } 
			// Media rows hide the date and time block and show the title in mTxtTitleTwo. Program
			// rows do the reverse.
			if (!isProgram)
            {
                mLinDateTime.Visibility = ViewStates.Gone;
                mTxtTitleTwo.Visibility = ViewStates.Visible;
            }
            else
            {

                mLinDateTime.Visibility = ViewStates.Visible;
                // Each DateTime is turned into a string, passed through
                // DateHelper.CorrectEstonianDateInJava and parsed back with Convert.ToDateTime.
                // Both the formatting and the parsing use the current culture.
                DateTime start_dateTime = Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(mListDT.ElementAt(position).ToString()));
                DateTime end_dateTime = Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(mListEndDT.ElementAt(position).ToString()));

                // This needs _eventInfo; without event info the times are shown unconverted.
                if (Utils.ShowProgramsInLocalTimeZone && _eventInfo != null)
                {
                    start_dateTime = TimeZoneHelper.GetLocalDateTime(start_dateTime, _eventInfo.IanaTimeZone);
                    end_dateTime = TimeZoneHelper.GetLocalDateTime(end_dateTime, _eventInfo.IanaTimeZone);
                }

                // The time text comes from the start, the end and this row's HideEndTimeDuration
                // flag. The date header comes from the start alone. Both use the values after any
                // time-zone conversion above.
                mTxtTime.Text = DateTimeStandardFormatsHelper.Instance.GetProgramDetailEndDateTime(start_dateTime, end_dateTime,
                                        HideEndTimeDuration.ElementAt(position));
                mTxtDate.Text = DateTimeStandardFormatsHelper.Instance.GetProgramListDateHeader(start_dateTime);
                mTxtTitleTwo.Visibility = ViewStates.Gone;
            }

            // Both title views get the same text, capped at two lines with a trailing ellipsis.
            // The visibility set above decides which one the user sees.
            mTxtTitle.Text = mListTitle.ElementAt(position);
            mTxtTitle.SetMaxLines(2);
            mTxtTitle.Ellipsize = TextUtils.TruncateAt.End;

            mTxtTitleTwo.Text = mListTitle.ElementAt(position);
            mTxtTitleTwo.SetMaxLines(2);
            mTxtTitleTwo.Ellipsize = TextUtils.TruncateAt.End;

            // A non-empty URL shows the image view and hides the placeholder label. The URL is
            // URL-decoded before Glide loads it, and place_holder shows until the image arrives.
            if (!string.IsNullOrEmpty(mListIconUrl.ElementAt(position)))
            {
                mImgIcon.Visibility = ViewStates.Visible;
                lblPlaceholdeIcon.Visibility = ViewStates.Gone;
                if (!isProgram)
                {
                    // In media mode a load starts only when IsFullImage has entries. A true flag
                    // at this position loads the image uncropped, and false loads it
                    // circle-cropped. With a null or empty IsFullImage, no load is started.
                    if (IsFullImage?.Any() == true)
                    {
                        if (IsFullImage.ElementAt(position))
                        {
                            Glide.With(ctx).Load(WebUtility.UrlDecode(mListIconUrl.ElementAt(position))).Placeholder(Resource.Drawable.place_holder).Into(mImgIcon);
                        }
                        else
                        {
                            Glide.With(ctx).Load(WebUtility.UrlDecode(mListIconUrl.ElementAt(position)))
                                .Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.place_holder).Into(mImgIcon);
                        }

                    }
                }
                else
                {
                    // Program rows always load the icon circle-cropped.
                    Glide.With(ctx).Load(WebUtility.UrlDecode(mListIconUrl.ElementAt(position)))
                                .Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.place_holder).Into(mImgIcon);
                }
            }
            else
            {
                // Without a URL the image is Gone and the placeholder glyph shows, with one glyph
                // for program rows and another for media rows.
                mImgIcon.Visibility = ViewStates.Gone;
                lblPlaceholdeIcon.Visibility = ViewStates.Visible;
                if (isProgram)
                    lblPlaceholdeIcon.Text = "\uf017";
                else
                    lblPlaceholdeIcon.Text = "\uf05a";
            }
            return view;
        }

    }

}
