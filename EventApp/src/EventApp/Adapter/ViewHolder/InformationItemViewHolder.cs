/*
 * Binds one information item row: a bold title plus one of three icon presentations chosen for
 * each item, either a full-size image, a circular image or a fixed glyph on a branded oval. The
 * constructor looks up the views, keeps the branding passed in and wires the card click to the
 * adapter position at click time. BindText sets the visibility of all three icon views on every
 * call, so a recycled holder carries no visibility over from its previous item.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;

using System;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using static Android.Graphics.Color;
using EventApp.HelperClasses;

namespace EventApp.Adapter.ViewHolder
{
    class InformationItemViewHolder : RecyclerView.ViewHolder
    {
        //UI Element
        public CardView CardView { get; internal set; }
        public TextView InformationTitle { get; set; }
        public TextView txtInformationImage { get; set; }
        public ImageView InformationImage { get; set; }
        public ImageView FullImageView { get; internal set; }

        public CustomBranding customBranding;
        private readonly int _appId;

        public InformationItemViewHolder(View itemView, CustomBranding customBranding, Action<int> listener) : base(itemView)
        {
            // Waits on the task's Result, so the constructor blocks until the current app id is
            // available.
            _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            CardView = itemView.FindViewById<CardView>(Resource.Id.infoItemCardView);
            InformationTitle = itemView.FindViewById<TextView>(Resource.Id.informationitemtxtView);
            InformationImage = itemView.FindViewById<ImageView>(Resource.Id.infoImageView);
            txtInformationImage = itemView.FindViewById<TextView>(Resource.Id.infoImageText);
            FullImageView = itemView.FindViewById<ImageView>(Resource.Id.fullImageView);
            CardView.Click += (sender, e) => listener(base.Position);
            this.customBranding = customBranding;
        }

        /// <summary>
        /// The glyph text view is hidden first and made visible again only in the branch with no
        /// usable URL.
        /// </summary>
        public void BindText(CustomCategoryItem customCategoryItem)
        {
            txtInformationImage.SetTypeface(FontFactory.GetFontAwesome(base.ItemView.Context), TypefaceStyle.Normal);
            InformationTitle.SetTypeface(FontFactory.GetFontBold(base.ItemView.Context), TypefaceStyle.Normal);
            InformationTitle.Text = customCategoryItem.Name;
            txtInformationImage.Text = "\uF05A";
            txtInformationImage.Visibility = ViewStates.Gone;
            if (customCategoryItem.IconUrl.IsValidString())
            {
                // For full images the circular view is made Invisible rather than Gone, so it
                // keeps its layout space. Override(100, 100) makes Glide decode the image at 100
                // by 100 pixels, and DontAnimate turns off the transition.
                if (customCategoryItem.IsFullImage)
                {
                    FullImageView.Visibility = ViewStates.Visible;
                    InformationImage.Visibility = ViewStates.Invisible;
                    Glide.With(base.ItemView.Context).Load(customCategoryItem.IconUrl).Placeholder(Resource.Drawable.transperent).Override(100, 100).DontAnimate().Into(FullImageView);
                }
                else
                {
                    FullImageView.Visibility = ViewStates.Invisible;
                    InformationImage.Visibility = ViewStates.Visible;
                    // Circular icons show the profile drawable until Glide's load finishes.
                    Glide.With(base.ItemView.Context).Load(customCategoryItem.IconUrl).Apply(RequestOptions.CircleCropTransform()).Placeholder(Resource.Drawable.profile).Into(InformationImage);
                }
            }
            else
            {
                // With no usable URL, both image views are hidden and the glyph shows on an oval.
                // This branch reads customBranding, so customBranding must not be null for items
                // without an icon URL.
                FullImageView.Visibility = ViewStates.Invisible;
                InformationImage.Visibility = ViewStates.Invisible;
                txtInformationImage.Visibility = ViewStates.Visible;
                Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetShape(Android.Graphics.Drawables.ShapeType.Oval);
                gd.SetCornerRadius(100);
                gd.SetColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));

                gd.SetStroke(1, Color.ParseColor(customBranding.PrimaryBackgroundColor));
                //apptopnavforegroundcolor
                txtInformationImage.SetTextColor(Util.GetColorEx(this.ItemView.Context, Resource.Color.apptopnavforegroundcolor));
                txtInformationImage.SetBackgroundColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                txtInformationImage.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                // If Util.IsColorDark rejects the background colour, the oval and text colours
                // swap, so the glyph takes the background colour and the oval takes the font
                // colour.
                if (!Util.IsColorDark(Color.ParseColor(customBranding.PrimaryBackgroundColor)))
                {
                    gd.SetColor(Color.ParseColor(customBranding.PrimaryFontColor));
                    gd.SetStroke(1, Color.ParseColor(customBranding.PrimaryFontColor));
                    txtInformationImage.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                }

                txtInformationImage.Background = gd;

            }

        }
    }
}
