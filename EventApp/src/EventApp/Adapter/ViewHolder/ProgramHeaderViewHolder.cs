/*
 * Binds one section header row of the agenda list by putting the item's title into its single
 * header text view.
 */
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RecyclerWithExpandableView.Model;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Section header row in the agenda list; shows only the section title in bold.
    /// </summary>
    class ProgramHeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView headertxtView;
        public ProgramHeaderViewHolder(Android.Views.View view) : base(view)
        {
            headertxtView = view.FindViewById<TextView>(Resource.Id.idTxtViewHeader);
        }
        public void BindText(ProgramItemVM programItemVM)
        {
            // The bold typeface is set on every bind, not once in the constructor, so each title
            // is bold whatever the recycled row held before.
            headertxtView.SetTypeface(FontFactory.GetFontBold(this.ItemView.Context), TypefaceStyle.Normal);
            headertxtView.Text = programItemVM.title;
        }
    }
}
