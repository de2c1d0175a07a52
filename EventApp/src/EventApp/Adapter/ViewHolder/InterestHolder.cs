/*
 * Binds one interest row: a check box whose label and checked state come from the item, with its
 * button tinted by one of two colour resources depending on Selected.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System;


namespace EventApp.Adapter.ViewHolder
{
    public class InterestHolder : RecyclerView.ViewHolder
    {
        public ConstraintLayout ContainerLayout { get; internal set; }
        public CheckBox CheckBox { get; internal set; }

        public InterestHolder(View itemview, Action<int> listener) : base(itemview)
        {
            ContainerLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.ContainerLayout);
            CheckBox = itemview.FindViewById<CheckBox>(Resource.Id.rundName);
            // A click anywhere on the container reports the position at click time; the holder
            // never writes Selected back to the item.
            ContainerLayout.Click += (sender, e) => listener(Position);

        }

        public void BindText(InterestBaseClass items)
        {
            CheckBox.Text = items.InterestsTitle;
            CheckBox.Checked = items.Selected;

            if (items.Selected == true)
            {
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.addBtnBGColor);
            }

            else
            {
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.PureGrayColor);
            }
        }
    }
}
