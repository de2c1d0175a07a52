/*
 * Shows a section header row in a list: one text view set to the bold app font and a fixed grey
 * colour once in the constructor, after which BindText only replaces its text.
 */
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace EventApp.Adapter.ViewHolder
{
    public class HeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView Text1 { get; set; }

        public HeaderViewHolder(View itemview) : base(itemview)
        {
            Text1 = itemview.FindViewById<TextView>(Resource.Id.headerText);
            Text1.SetTypeface(FontFactory.GetFontBold(itemview.Context), TypefaceStyle.Normal);
            Text1.SetTextColor(Color.ParseColor("#9F9F9F"));
        }

        public void BindText(string value)
        {
            Text1.Text = value;
        }
    }
}
