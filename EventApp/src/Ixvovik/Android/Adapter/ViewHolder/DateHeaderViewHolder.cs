/*
 * Holds the date header row of the chat list, set up once with no background and a bold font, then
 * filled with the date text and a matching content description.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Ixvovik.Android;

namespace Ixvovik.Android.Adapter.ViewHolder
{
    internal sealed class DateHeaderViewHolder : RecyclerView.ViewHolder
    {
        private global::Android.Widget.TextView headertxtView;

        internal DateHeaderViewHolder(View view) : base(view)
        {
            headertxtView = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.ChatDateHeader);
            headertxtView.Background = null;
            // The boldness comes from the font itself, so the style flag stays Normal.
            headertxtView.SetTypeface(EventApp.FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
        }

        internal void BindText(string text)
        {
            headertxtView.Text = text;
            headertxtView.ContentDescription = text;
        }
    }
}
