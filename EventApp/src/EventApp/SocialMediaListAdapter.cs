/*
 * Feeds a ListView from SocialMediaBaseClass items, each row showing SocialMediaTitle in bold
 * above SocialMediaSource in regular type. Item ids are the feeds' FeedId values, and views handed
 * back by the list are refilled instead of being inflated again.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EventApp.Models;

namespace EventApp
{
    /// <summary>
    /// List adapter for the event's social-media feeds: each row shows the feed's name above its
    /// source.
    /// </summary>
    public class SocialMediaListAdapter : BaseAdapter<SocialMediaBaseClass>
    {
        private readonly List<SocialMediaBaseClass> items;
        readonly Activity context;

        public SocialMediaListAdapter(Activity context, List<SocialMediaBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            // This is the item's FeedId, so two entries with the same FeedId share an id.
            return items[position].FeedId;
        }

        public override SocialMediaBaseClass this[int index] => items[index];

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            // A recycled row keeps its view; both labels are set on every call, so the row shows
            // only this item's text.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.social_media_row, null);
            var lblTitle = view.FindViewById<TextView>(Resource.Id.lblSocialMediaTitle);
            var lblSource = view.FindViewById<TextView>(Resource.Id.lblSocialMediaSource);
            lblTitle.SetTypeface(FontFactory.GetFontBold(context), TypefaceStyle.Normal);
            lblSource.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
            lblTitle.Text = item.SocialMediaTitle;
            lblSource.Text = item.SocialMediaSource;
            return view;
        }
    }
}
