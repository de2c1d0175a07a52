/*
 * Binds one option in a group-selection question, showing its title, remaining seats and a tick
 * when chosen. BindText resets the row and the option's IsDisable flag, then handles limited-seat
 * and unlimited options in separate branches that each end early. Both branches honour the static
 * GroupSelectionFragment.isOptionDisable flag, which greys out every option. The disabled state is
 * written back into the GroupSelectionOptions object, and DisablelOption sets the layout states
 * that mark a row disabled. Taps on the outer layout go to the listener with the current position.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses;
using EventApp.DialogueViews;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    class GroupSelectionHolder : RecyclerView.ViewHolder
    {
        public TextView OptionTitle { get; internal set; }
        public TextView SeatsLeft { get; internal set; }
        public ImageView TickIcon { get; internal set; }
        public ConstraintLayout ItemConstraintLayout { get; internal set; }
        public ConstraintLayout ItemLayout { get; internal set; }

        public GroupSelectionHolder(View itemView, List<GroupSelectionOptions> _groupSelectionOptionList, System.Action<int> listener) : base(itemView)
        {
            ItemConstraintLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.constraintlayout_item_question_goup_selction);
            ItemLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.constraintlayout_item_goup_selection);
            OptionTitle = itemView.FindViewById<TextView>(Resource.Id.groupSelection_optionTitle);
            SeatsLeft = itemView.FindViewById<TextView>(Resource.Id.groupSelectiom_seatsleft);
            TickIcon = itemView.FindViewById<ImageView>(Resource.Id.imageView_groupselection);
            ItemConstraintLayout.Click += (sender, e) => listener(Position);
        }

        public void BindText(GroupSelectionOptions groupSelectionOptions)
        {
            if (groupSelectionOptions != null)
            {
                // Every bind starts from not selected, not enabled and not disabled, because
                // holders are reused and later steps only switch states on. Enabled ends up true
                // only for a selected row when isOptionDisable is false.
                ItemLayout.Selected = false;
                ItemLayout.Enabled = false;
                groupSelectionOptions.IsDisable = false;
                OptionTitle.Text = groupSelectionOptions.ResponseOptionTitle;
                ItemLayout.ContentDescription = OptionTitle.Text;
                OptionTitle.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.black));

                SeatsLeft.Visibility = ViewStates.Gone;
                TickIcon.Visibility = ViewStates.Gone;
                // Seat display: zero or fewer is sold out (red text, grey title, option disabled),
                // 1 to 10 shows a count in light red, and more than 10 hides the count. For
                // example, 7 gives "7 " followed by the seats_left string, and 1 uses seat_left.
                if (groupSelectionOptions.IsLimitSeat)
                {
                    SeatsLeft.Visibility = ViewStates.Visible;
                    if (groupSelectionOptions.SeatsLeft <= 0)
                    {
                        groupSelectionOptions.IsDisable = true;
                        SeatsLeft.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.bg_Cherry_red));
                        SeatsLeft.Text = ItemView.Context.GetString(Resource.String.sold_out);
                        OptionTitle.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.gray_both_color));
                    }
                    else if (groupSelectionOptions.SeatsLeft > 0 && groupSelectionOptions.SeatsLeft <= 10)
                    {
                        SeatsLeft.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.color_red_light));
                        if (groupSelectionOptions.SeatsLeft > 1)
                            SeatsLeft.Text = groupSelectionOptions.SeatsLeft.ToString() + " " + ItemView.Context.GetString(Resource.String.seats_left);
                        else
                            SeatsLeft.Text = groupSelectionOptions.SeatsLeft.ToString() + " " + ItemView.Context.GetString(Resource.String.seat_left);
                    }
                    else
                    {
                        SeatsLeft.Visibility = ViewStates.Gone;
                    }

                    // Set after the branches so it matches whichever text they wrote.
                    SeatsLeft.ContentDescription = SeatsLeft.Text;

                    // The global flag overrides seat state: every option is marked disabled and
                    // greyed, and a chosen one keeps a grey tick so the earlier choice stays
                    // visible.
                    if (GroupSelectionFragment.isOptionDisable)
                    {
                        groupSelectionOptions.IsDisable = true;
                        OptionTitle.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.gray_both_color));
                        if (groupSelectionOptions.IsSelected)
                        {
                            TickIcon.Visibility = ViewStates.Visible;
                            var myIcon = TickIcon.Drawable;
                            DrawableCompat.SetTint(myIcon, ContextCompat.GetColor(ItemView.Context, Resource.Color.gray_both_color));
                            TickIcon.SetImageDrawable(myIcon);
                        }
                        DisablelOption();
                        return;
                    }

                    // A chosen option stays enabled with its tick; if it has sold out, the tick
                    // turns grey and the disabled states are applied as well. An unchosen sold-out
                    // option only gets the disabled states.
                    if (groupSelectionOptions.IsSelected)
                    {
                        ItemLayout.Selected = false;
                        ItemLayout.Enabled = true;
                        TickIcon.Visibility = ViewStates.Visible;
                        if (groupSelectionOptions.SeatsLeft <= 0)
                        {
                            var myIcon = TickIcon.Drawable;
                            DrawableCompat.SetTint(myIcon, ContextCompat.GetColor(ItemView.Context, Resource.Color.gray_both_color));
                            TickIcon.SetImageDrawable(myIcon);
                            DisablelOption();
                        }
                    }
                    else if (groupSelectionOptions.SeatsLeft <= 0)
                    {
                        DisablelOption();
                    }
                    return;
                }

                // Options without a seat limit reach here and follow the same global disable rule
                // as above.
                if (GroupSelectionFragment.isOptionDisable)
                {
                    groupSelectionOptions.IsDisable = true;
                    OptionTitle.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.gray_both_color));
                    if (groupSelectionOptions.IsSelected)
                    {
                        TickIcon.Visibility = ViewStates.Visible;
                        var myIcon = TickIcon.Drawable;
                        DrawableCompat.SetTint(myIcon, ContextCompat.GetColor(ItemView.Context, Resource.Color.gray_both_color));
                        TickIcon.SetImageDrawable(myIcon);
                    }
                    DisablelOption();
                    return;
                }

                // Otherwise only a chosen unlimited option changes: it becomes enabled and shows
                // its tick.
                if (groupSelectionOptions.IsSelected)
                {
                    ItemLayout.Enabled = true;
                    TickIcon.Visibility = ViewStates.Visible;
                }

            }
        }
        /// <summary>
        /// The disabled look is expressed as Selected true with Activated false; how these states
        /// render depends on the row's background resources.
        /// </summary>
        void DisablelOption()
        {
            ItemLayout.Activated = false;
            ItemLayout.Selected = true;
        }
    }
}
