/*
 * Binds one leaderboard row: a participant's name, company, title, formatted points, rank, and
 * either a profile photo or their initials. The constructor finds the views, sets fonts, caches
 * the localized points suffix and forwards taps on the main layout with the current position. Each
 * BindText call first runs SetColors with the event, so the initials badge and rank frame are
 * rebuilt in the branding colours. It then fills the text and picks photo or initials.
 */
using System;
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Core;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    public class GamificationViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ParticipantsImage { get; set; }
        public TextView ParticipantName { get; set; }
        public TextView ParticipantCompanyName { get; set; }
        public TextView ParticipantTitle { get; set; }
        public TextView ParticipantScore { get; set; }
        public TextView ParticipantRank { get; set; }
        public LinearLayout ParticipantRankLinearLayout { get; set; }
        public LinearLayout MainLayout { get; set; }
        public TextView InitialsView { get; set; }
        int _appId;
        /// <summary>
        /// Localized suffix appended after the score. It is read once in the constructor rather
        /// than on every bind.
        /// </summary>
        string _points = string.Empty;

        public GamificationViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            ParticipantsImage = itemView.FindViewById<ImageView>(Resource.Id.participantImage);
            ParticipantName = itemView.FindViewById<TextView>(Resource.Id.participantName);
            ParticipantCompanyName = itemView.FindViewById<TextView>(Resource.Id.participantCompanyName);
            ParticipantTitle = itemView.FindViewById<TextView>(Resource.Id.participantTitle);
            ParticipantScore = itemView.FindViewById<TextView>(Resource.Id.participantScore);
            ParticipantRank = itemView.FindViewById<TextView>(Resource.Id.participantRank);
            ParticipantRankLinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.participantRankLinearLayout);
            MainLayout = itemView.FindViewById<LinearLayout>(Resource.Id.mainLayout);
            InitialsView = itemView.FindViewById<TextView>(Resource.Id.initialsView_1);
            ParticipantName.SetTypeface(FontFactory.GetFontMedium(ItemView.Context), TypefaceStyle.Normal);
            ParticipantCompanyName.SetTypeface(FontFactory.GetFontRegular(ItemView.Context), TypefaceStyle.Normal);
            ParticipantTitle.SetTypeface(FontFactory.GetFontRegular(ItemView.Context), TypefaceStyle.Normal);
            ParticipantScore.SetTypeface(FontFactory.GetFontRegular(ItemView.Context), TypefaceStyle.Normal);
            InitialsView.SetTypeface(FontFactory.GetFontRegular(ItemView.Context), TypefaceStyle.Normal);
            _points = itemView.Context.GetString(Resource.String.points);
            MainLayout.Click += (sender, e) => listener(Position);
        }

        public void BindText(LeaderboardParticipant _list, AllEvents _eventInfo)
        {
            SetColors(_eventInfo);
            ParticipantName.Text = _list.FirstName + " " +_list.LastName;
            ParticipantCompanyName.Text = _list.Company;
            ParticipantTitle.Text = _list.Title;
            // The custom format "0,0" groups thousands with commas under the invariant culture and
            // forces at least two digits: 1234567 points gives "1,234,567" and 5 gives "05".
            ParticipantScore.Text = _list.Points.ToString("0,0", CultureInfo.InvariantCulture) + " " + _points;
            ParticipantRank.Text = _list.Rank.ToString();
            // Invisible, not Gone, hides whichever of photo and initials is unused, so it keeps
            // its space in the layout. Glide loads the photo circle-cropped, with the profile icon
            // as placeholder.
            if (_list.IconUrl.IsValidString())
            {
                InitialsView.Visibility = ViewStates.Invisible;
                ParticipantsImage.Visibility = ViewStates.Visible; 
                Glide.With(ItemView.Context).Load(_list.IconUrl).Placeholder(Resource.Drawable.ic_action_profile).Apply(RequestOptions.CircleCropTransform()).Into(ParticipantsImage);
            }
            else
            {
                InitialsView.Text = EventApp.Core.Utils.getUserFirstandLastChar(_list.FirstName, _list.LastName);
                InitialsView.Visibility = ViewStates.Visible;
                ParticipantsImage.Visibility = ViewStates.Invisible;
            }
        }

        public void SetColors(AllEvents _eventInfo)
        {
            try
            {
                // These three text colours are set to black on every call, whatever the event
                // branding.
                ParticipantScore.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.black));
                ParticipantCompanyName.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.black));
                ParticipantTitle.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.black));

                // Fresh drawables are made on each call: an oval for the initials badge and a
                // rectangle with a 100 corner radius for the rank frame. This way, colouring one
                // row does not change another row's drawables.
                GradientDrawable mBackgroundDrawable = new GradientDrawable();
                GradientDrawable mDrawable = new GradientDrawable();

                mBackgroundDrawable.SetShape(ShapeType.Oval);  
                mBackgroundDrawable.SetCornerRadius(100f);
                mDrawable.SetShape(ShapeType.Rectangle);
                mDrawable.SetCornerRadius(100f);
                
                // With no event, nothing further is coloured, and the badge and rank frame keep
                // whatever backgrounds the views already had.
                if (_eventInfo != null)
                {
                    // Defaults assume a dark primary background: font-coloured initials on a
                    // background-coloured oval, and a white rank frame with a 3-pixel stroke in
                    // the background colour.
                    InitialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    mBackgroundDrawable.SetColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    mBackgroundDrawable.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    mDrawable.SetColor(Color.White);
                    mDrawable.SetStroke(3, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    // For a light background the roles swap: the oval and both strokes take the
                    // font colour and the initials take the background colour. For example, white
                    // branding gives white initials on a font-coloured badge.
                    if (!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        mBackgroundDrawable.SetColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        mBackgroundDrawable.SetStroke(1, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        mDrawable.SetStroke(3, Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        InitialsView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    }
                    
                    InitialsView.SetBackgroundDrawable(mBackgroundDrawable);
                    ParticipantRankLinearLayout.SetBackgroundDrawable(mDrawable);
                }
            }
            catch (Exception exception)
            {
                // Errors such as a missing branding theme or an unparsable colour are written to
                // the console with their stack trace, and the row keeps the colours set so far.
                Console.WriteLine("Exception stackTrace: " + exception.StackTrace);
            }
        }
    }
}
