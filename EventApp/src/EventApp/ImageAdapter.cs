/*
 * Supplies bare ImageViews for a grid, one per thumbnail URL string in the array. New views are
 * 150 by 150 pixels and center-cropped, and recycled views are reused as they are. Each URL is
 * decoded and loaded with Glide, and a null or empty entry shows the app icon.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;

namespace EventApp
{
    public class ImageAdapter : BaseAdapter
    {
        private Context context;
        private string[] thumbIds;

        public ImageAdapter(Context c, string[] thumbIds)
        {
            context = c;
            this.thumbIds = thumbIds;
        }

        public override int Count
        {
            get { return thumbIds.Length; }
        }

        /// <summary>
        /// GetItem always returns null and GetItemId always returns 0, so callers must work from
        /// the position instead.
        /// </summary>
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
            ImageView imageView;

            if (convertView == null)
            {  // if it's not recycled, initialize some attributes
                imageView = new ImageView(context);
                // These layout params are in pixels, so the cell's physical size varies with
                // screen density.
                imageView.LayoutParameters = new AbsListView.LayoutParams(150, 150);
                imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                imageView.SetPadding(0, 0, 0, 0);
            }
            else
            {
                imageView = (ImageView)convertView;
            }
            if (string.IsNullOrEmpty(thumbIds[position]) == true)
            {
                imageView.SetImageResource(Resource.Drawable.icon);
            }
            else
            {
                Glide.With(context)
                   .Load(System.Net.WebUtility.UrlDecode(thumbIds[position]))
                   .Placeholder(Resource.Drawable.icon)
                   .Into(imageView);
            }

            return imageView;
        }            
    }
}
