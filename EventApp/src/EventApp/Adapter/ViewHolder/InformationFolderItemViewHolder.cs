/*
 * Binds one information-folder card in a RecyclerView: a bold title, the folder's own icon and a
 * preview strip of up to four slots built from the folder's items. The constructor looks up every
 * view once and wires the card click to report the holder's adapter position. BindText stores the
 * branding, fills the title and folder icon, then queries the folder's items for the event id and
 * participant groups given at construction, and fills the preview slots. Each slot shows either a
 * circular image loaded by Glide or a glyph on a branded oval. SetTextViewGradient draws that oval
 * from the branding BindText stores, so BindText has to store it before any slot is styled.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

using System;
using System.Collections.Generic;
using RenleDex.Standard.Model;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using Bumptech.Glide;
using Bumptech.Glide.Request;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// The holder is reused for different folders, so every bind sets each slot's visibility
    /// explicitly instead of relying on the layout's defaults.
    /// </summary>
    class InformationFolderItemViewHolder : RecyclerView.ViewHolder
    {

        //UI Element
        public CardView CardView { get; internal set; }
        public TextView FolderTitle { get; set; }
        /// <summary>
        /// The four image slots pair by number with a text view and a FrameLayout parent: within a
        /// slot either the image or the text shows, and the parent decides whether the slot appears
        /// at all.
        /// </summary>
        public ImageView imageViewOne { get; set; }
        public ImageView imageViewTwo { get; set; }
        public ImageView imageViewThree { get; set; }
        public ImageView imageViewFour { get; set; }
        public TextView imageTxtOne { get; set; }
        public TextView imageTxtTwo { get; set; }
        public TextView imageTxtThree { get; set; }
        public FrameLayout parentImageOne { get; set; }
        public FrameLayout parentImageTwo { get; set; }
        public FrameLayout parentImageThree { get; set; }
        public FrameLayout parentImageFour { get; set; }
        /// <summary>
        /// The folder's own icon; FolderImageText holds the glyph shown in its place when the
        /// folder has no usable icon URL.
        /// </summary>
        public ImageView FolderImage { get; set; }
        /// <summary>
        /// Text view of the fourth slot, which also carries the "+N" overflow count when a folder
        /// has more than four items.
        /// </summary>
        public TextView imagetxtViewFour { get; set; }
        public TextView FolderImageText { get; set; }

        /// <summary>
        /// Fixed for the life of the holder; together with _participantGroups it filters the item
        /// query in SetFolderInsideItemsImages.
        /// </summary>
        private int _eventId;
        /// <summary>
        /// Null until BindText runs, and while it is null SetTextViewGradient changes nothing.
        /// </summary>
        private CustomBranding customBranding;
        public string _participantGroups;

        /// <summary>
        /// Views are looked up once here; the event id and participant groups passed in are kept as
        /// they are and are not refreshed on later binds.
        /// </summary>
        public InformationFolderItemViewHolder(View itemView, int _eventId, string _participantGroups, Action<int> listener) : base(itemView)
        {

            CardView = itemView.FindViewById<CardView>(Resource.Id.folderCardView);
            FolderTitle = itemView.FindViewById<TextView>(Resource.Id.FolderTitleTxt);
            imageViewOne = itemView.FindViewById<ImageView>(Resource.Id.imageOne);
            imageViewTwo = itemView.FindViewById<ImageView>(Resource.Id.imageTwo);
            imageViewThree = itemView.FindViewById<ImageView>(Resource.Id.imageThree);
            imageViewFour = itemView.FindViewById<ImageView>(Resource.Id.imageFour);
            imagetxtViewFour = itemView.FindViewById<TextView>(Resource.Id.imagetxtFour);
            this.imageTxtOne = itemView.FindViewById<TextView>(Resource.Id.ICtxtOne);
            this.imageTxtTwo = itemView.FindViewById<TextView>(Resource.Id.ICtxtTwo);
            this.imageTxtThree = itemView.FindViewById<TextView>(Resource.Id.ICtxtThree);
            this.parentImageOne = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageOne);
            this.parentImageTwo = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageTwo);
            this.parentImageThree = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageThree);
            this.parentImageFour = itemView.FindViewById<FrameLayout>(Resource.Id.parentImageFour);
            FolderImage = itemView.FindViewById<ImageView>(Resource.Id.InformationItemFolderImage);
            FolderImageText = itemView.FindViewById<TextView>(Resource.Id.InformationItemFolderImageTxt);


            // Position is read when the click happens, so a recycled holder reports the row it
            // currently shows, not the row it was created for.
            CardView.Click += (sender, e) => listener(base.Position);

            this._eventId = _eventId;
            this._participantGroups = _participantGroups;

        }
        /// <summary>
        /// If customBranding is null, the glyph fallbacks are still made visible but get no text or
        /// colours, because SetTextViewGradient skips all of its work.
        /// </summary>
        public void BindText(CategoryFolder categoryFolder, CustomBranding customBranding)
        {
            this.customBranding = customBranding;

            FolderTitle.Text = categoryFolder.Name;
            FolderTitle.SetTypeface(FontFactory.GetFontBold(base.ItemView.Context), TypefaceStyle.Normal);
            string iconUrl = categoryFolder.IconUrl;
            // A folder with an icon URL that passes IsValidString shows that icon cropped to a
            // circle; otherwise its image view is hidden and a fixed glyph appears in
            // FolderImageText.
            if (ExtensionHelper.IsValidString(categoryFolder.IconUrl))
            {
                SetImageViewIconInsideFolders(FolderImage, FolderImageText, iconUrl);
            }
            else
            {
                SetImageViewTextInsideFolders(FolderImageText, FolderImage, "\uF07C");
            }

            // The item query inside is synchronous and runs again on every bind.
            SetFolderInsideItemsImages(categoryFolder);



        }

        /// <summary>
        /// Visibility switches at once; Glide loads the image asynchronously, so the picture
        /// arrives in the view when its load completes.
        /// </summary>
        private void SetImageViewIconInsideFolders(ImageView imageView, TextView imageTxt, string url)
        {
            Glide.With(base.ItemView.Context).Load(url).Apply(RequestOptions.CircleCropTransform()).Into(imageView);
            imageView.Visibility = Android.Views.ViewStates.Visible;
            imageTxt.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Preview layout by item count: with one to three items, that many slots are filled; with
        /// four, every slot is filled; with more than four, three icon slots are filled and the
        /// fourth shows "+N", where N = Count − 3. Only the first items of the list, in the order
        /// the query returns them, are previewed.
        /// </summary>
        private void SetFolderInsideItemsImages(CategoryFolder categoryFolder)
        {
            //get List on of Items in the Folders
            List<CustomCategoryItem> customCategoryItems = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(categoryFolder.Id, _eventId, _participantGroups);
            // Every slot is hidden first, so with zero items a recycled holder shows none of the
            // slots the previous folder showed.
            SetVisiblityForImageItems(false, false, false, false);
            if (customCategoryItems.Count > 0)
            {
                #region Show images,The total items should be 4 in the Folder overview
                switch (customCategoryItems.Count)
                {
                    // In each case, a slot whose item has no usable icon URL falls back to the
                    // same fixed glyph.
                    case 1:
                        string iconUrl1 = customCategoryItems[0].IconUrl;
                        if (ExtensionHelper.IsValidString(iconUrl1))
                        {
                            SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrl1);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtOne, imageViewOne, "\uF05A");
                        }

                        // Parent frames are shown after the slot contents are set, so only the
                        // first slot's frame appears.
                        SetVisiblityForImageItems(true, false, false, false);

                        break;

                    case 2:
                        string iconUrl1_2 = customCategoryItems[0].IconUrl;
                        string iconUrl2_2 = customCategoryItems[1].IconUrl;

                        if (ExtensionHelper.IsValidString(iconUrl1_2))
                        {
                            SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrl1_2);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtOne, imageViewOne, "\uF05A");
                        }

                        if (ExtensionHelper.IsValidString(iconUrl2_2))
                        {
                            SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrl2_2);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo, "\uF05A");
                        }

                        SetVisiblityForImageItems(true, true, false, false);

                        break;

                    case 3:
                        string iconUrl1_3 = customCategoryItems[0].IconUrl;
                        string iconUrl2_3 = customCategoryItems[1].IconUrl;
                        string iconUrl3_3 = customCategoryItems[2].IconUrl;

                        if (ExtensionHelper.IsValidString(iconUrl1_3))
                        {
                            SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrl1_3);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtOne, imageViewOne, "\uF05A");
                        }

                        if (ExtensionHelper.IsValidString(iconUrl2_3))
                        {
                            SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrl2_3);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo, "\uF05A");
                        }

                        if (ExtensionHelper.IsValidString(iconUrl3_3))
                        {
                            SetImageViewIconInsideFolders(imageViewThree, imageTxtThree, iconUrl3_3);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtThree, imageViewThree, "\uF05A");
                        }

                        SetVisiblityForImageItems(true, true, true, false);

                        break;

                    // Each of the four items gets its own slot; the fourth uses imagetxtViewFour
                    // for its glyph fallback.
                    case 4:
                        string iconUrl1_4 = customCategoryItems[0].IconUrl;
                        string iconUrl2_4 = customCategoryItems[1].IconUrl;

                        string iconUrl3_4 = customCategoryItems[2].IconUrl;

                        string iconUrl4_4 = customCategoryItems[3].IconUrl;

                        if (ExtensionHelper.IsValidString(iconUrl1_4))
                        {
                            SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrl1_4);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtOne, imageViewOne, "\uF05A");
                        }

                        if (ExtensionHelper.IsValidString(iconUrl2_4))
                        {
                            SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrl2_4);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo, "\uF05A");
                        }

                        if (ExtensionHelper.IsValidString(iconUrl3_4))
                        {
                            SetImageViewIconInsideFolders(imageViewThree, imageTxtThree, iconUrl3_4);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imageTxtThree, imageViewThree, "\uF05A");
                        }

                        if (ExtensionHelper.IsValidString(iconUrl4_4))
                        {
                            SetImageViewIconInsideFolders(imageViewFour, imagetxtViewFour, iconUrl4_4);
                            SetVisiblityForImageItems(true, true, true, true);
                        }
                        else
                        {
                            SetImageViewTextInsideFolders(imagetxtViewFour, imageViewFour, "\uF05A");
                            SetVisiblityForImageItems(true, true, true, true);
                        }


                        break;


                    // This branch is reached only with more than four items, because zero items
                    // skip the switch and one to four items have their own cases.
                    default:
                        if (customCategoryItems.Count > 4)
                        {
                            string iconUrl1_ = customCategoryItems[0].IconUrl;
                            string iconUrl2_ = customCategoryItems[1].IconUrl;
                            string iconUrl3_ = customCategoryItems[2].IconUrl;
                            // N counts every item that is not shown as an icon, the fourth item
                            // included: 5 items give "+2" and 9 items give "+6".
                            int CountTextView = customCategoryItems.Count - 3;

                            if (ExtensionHelper.IsValidString(iconUrl1_))
                            {
                                SetImageViewIconInsideFolders(imageViewOne, imageTxtOne, iconUrl1_);
                            }
                            else
                            {
                                SetImageViewTextInsideFolders(imageTxtOne, imageViewOne, "\uF05A");
                            }

                            if (ExtensionHelper.IsValidString(iconUrl2_))
                            {
                                SetImageViewIconInsideFolders(imageViewTwo, imageTxtTwo, iconUrl2_);
                            }
                            else
                            {
                                SetImageViewTextInsideFolders(imageTxtTwo, imageViewTwo, "\uF05A");
                            }

                            if (ExtensionHelper.IsValidString(iconUrl3_))
                            {
                                SetImageViewIconInsideFolders(imageViewThree, imageTxtThree, iconUrl3_);
                            }
                            else
                            {
                                SetImageViewTextInsideFolders(imageTxtThree, imageViewThree, "\uF05A");
                            }

                            // The fourth slot becomes a count badge: its image is hidden and its
                            // text shows "+N" in the bold font, drawn on the branded oval by
                            // SetTextViewGradient, which sets the typeface again.
                            imagetxtViewFour.SetTypeface(FontFactory.GetFontBold(base.ItemView.Context), TypefaceStyle.Normal);
                            var text1 = "+" + CountTextView.ToString();
                            Typeface typeface = FontFactory.GetFontBold(base.ItemView.Context);
                            imageViewFour.Visibility = Android.Views.ViewStates.Gone;
                            imagetxtViewFour.Visibility = Android.Views.ViewStates.Visible;
                            SetTextViewGradient(imagetxtViewFour, text1, typeface);

                            SetVisiblityForImageItems(true, true, true, true);
                        }
                        break;
                        #endregion
                }
            }
        }

        /// <summary>
        /// v1 to v4 control the parent frames of slots one to four, and Gone rather than Invisible
        /// is used so hidden frames take no layout space.
        /// </summary>
        void SetVisiblityForImageItems(bool v1, bool v2, bool v3, bool v4)
        {
            parentImageOne.Visibility = v1 ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            parentImageTwo.Visibility = v2 ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            parentImageThree.Visibility = v3 ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            parentImageFour.Visibility = v4 ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Shows a glyph instead of an image: the text uses the typeface returned by
        /// FontFactory.GetFontAwesome, and the paired image view is hidden.
        /// </summary>
        private void SetImageViewTextInsideFolders(TextView imageTextView, ImageView imageView, string text = "\uF05A")
        {

            Typeface typeface = FontFactory.GetFontAwesome(base.ItemView.Context);

            SetTextViewGradient(imageTextView, text, typeface);
            imageTextView.Visibility = ViewStates.Visible;
            imageView.Visibility = ViewStates.Gone;

        }
        /// <summary>
        /// Styles a text view as a filled oval in the branding colours, and sets its text and
        /// typeface inside the same check. When customBranding is null, the view keeps whatever
        /// text and look it already had.
        /// </summary>
        private void SetTextViewGradient(TextView imageTextView, string text, Typeface typeface)
        {
            if (customBranding != null)
            {
                Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetShape(Android.Graphics.Drawables.ShapeType.Oval);
                gd.SetCornerRadius(100);
                // Color.ParseColor throws on a colour string it cannot parse, which aborts the
                // bind at this point.
                gd.SetColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));

                gd.SetStroke(1, Color.ParseColor(customBranding.PrimaryBackgroundColor));
                imageTextView.Text = text;
                // This solid colour is replaced when gd is assigned as the background at the end.
                imageTextView.SetBackgroundColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                imageTextView.SetTextColor(Color.ParseColor(customBranding.PrimaryFontColor));
                imageTextView.SetTypeface(typeface, TypefaceStyle.Normal);
                // When Util.IsColorDark rejects the background colour, the colours swap: the oval
                // takes the font colour and the text takes the background colour.
                if (!Util.IsColorDark(Color.ParseColor(customBranding.PrimaryBackgroundColor)))
                {
                    gd.SetColor(Color.ParseColor(customBranding.PrimaryFontColor));
                    gd.SetStroke(1, Color.ParseColor(customBranding.PrimaryFontColor));
                    imageTextView.SetTextColor(Color.ParseColor(customBranding.PrimaryBackgroundColor));
                }

                imageTextView.Background = gd;
            }
        }
    }
}
