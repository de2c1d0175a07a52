/*
 * Fills a grid with one cell per title, each showing the title and, when its URL is non-empty, an
 * icon loaded through Glide. Titles and icon URLs are parallel lists indexed by the same position.
 * Recycled cells are reused, and the icon's visibility is set on every bind, so a reused cell
 * never keeps an earlier icon state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using static Android.Views.ViewGroup;

namespace EventApp.Adapter
{
    public class MediaFilesGridAdapter : BaseAdapter 
    {
        private Context ctx;
        private List<string> mListTitle;
        private List<string> mListIconUrl;
        private ImageView imageIcon;
        private TextView textView;

        public MediaFilesGridAdapter(Context ctx, List<string> mListTitle, List<string> mListIconUrl)
        {
            this.ctx = ctx;
            this.mListTitle = mListTitle;
            this.mListIconUrl = mListIconUrl;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            if (view == null) //no view to re-use, create new
                view = (LayoutInflater.From(ctx).Inflate(Resource.Layout.media_physical_resource_item, null));

            // The two view fields are looked up again on every call, so they only point at the
            // widgets of the most recently bound cell.
            imageIcon = view.FindViewById<ImageView>(Resource.Id.media_resourceImageIcon);
            textView = view.FindViewById<TextView>(Resource.Id.media_resourceFileName);
            textView.Text = mListTitle.ElementAt(position);
            // mListIconUrl must have at least Count entries, because it is indexed by the title
            // position. A null or empty URL hides the icon with Gone. Otherwise Glide loads the
            // URL and shows place_holder until the image arrives.
            if (!string.IsNullOrEmpty(mListIconUrl.ElementAt(position)))
            {
                imageIcon.Visibility = ViewStates.Visible;
                Glide.With(ctx).Load(mListIconUrl.ElementAt(position)).Placeholder(Resource.Drawable.place_holder).Into(imageIcon);
            }
            else
            {
                imageIcon.Visibility = ViewStates.Gone;
            }
            return view;
        }

        public override int Count
        {
            get
            {
                // A null title list gives an empty grid instead of throwing.
                if (mListTitle != null)
                    return mListTitle.Count;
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
            return 0; ;
        }
    }
}
