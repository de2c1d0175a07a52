/*
 * Fills a list or grid with gallery entries, each row showing a thumbnail and a title from an
 * ImageGalleryBase. GetView reuses the recycled row when one is passed in. It loads the
 * URL-decoded thumbnail through Glide with a placeholder, and shows the app icon when the
 * thumbnail URL is null or empty.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using EventApp.Core.HelperClasses;

namespace EventApp
{
    public class GalleryAdapter : BaseAdapter<ImageGalleryBase>
    {
        private readonly List<ImageGalleryBase> items;
        readonly Activity context;

        public GalleryAdapter(Activity context, List<ImageGalleryBase> items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Item ids are simply positions, so they are not stable when the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        
        public override ImageGalleryBase this[int index] => items[index];

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ImageGalleryBase item = items[position];
            // A reused row keeps its old content until the lines below overwrite the image and
            // title; inflating with a null root means the parent's layout params are not applied
            // to the row root.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.gallery_row_item, null);

            ImageView gallery_img_item = view.FindViewById<ImageView>(Resource.Id.gallery_img_item);
            TextView txtItemName = view.FindViewById<TextView>(Resource.Id.txtGalleryItemName);

            if (string.IsNullOrEmpty(item.ThumbUrl) == true)
            {
                gallery_img_item.SetImageResource(Resource.Drawable.icon);
            }
            else
            {
                Glide.With(context)
                   .Load(System.Net.WebUtility.UrlDecode(item.ThumbUrl))
                   .Placeholder(Resource.Drawable.image_placeholder)
                   .Into(gallery_img_item);
            }

            txtItemName.SetTypeface(FontFactory.GetFontMedium(context), TypefaceStyle.Normal);
            txtItemName.Text = item.ImageTitle;
            return view;
        }
    }
}
