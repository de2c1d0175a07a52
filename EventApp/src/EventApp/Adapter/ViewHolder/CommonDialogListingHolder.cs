/*
 * Renders one answer option of a dialogue item inside a card and reports card taps. The
 * constructor resolves the views and derives DialogueType once from the item, so a holder serves
 * one item's option list. BindText picks a radio button or a checkbox by that type and fills it
 * from the option at the given index. It then hands the visual state to OptionState: selected,
 * unselected or disabled. In the disabled state, when the item shows correct-answer feedback and
 * the user has answered, OptionState marks the chosen option and the option matching the feedback
 * hash.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Text;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using Bumptech.Glide.Request;
using Newtonsoft.Json;

using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

using Android.Webkit;
using System.Text;
using AlertDialog = Android.App.AlertDialog;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using Bumptech.Glide;
using AndroidX.CardView.Widget;

namespace EventApp.Adapter.ViewHolder
{
    public class CommonDialogListingHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Set by BindText and read by OptionState. Feedback marks appear only once the item has
        /// been answered.
        /// </summary>
        private bool IsAnswered;
        public DialoguesItemType DialogueType;
        private DialogueItemModel Dialogueitem;
        private List<NotificationOption> NotificationOptionList;
        private PickCorrectFeedbackUI Feedback;

        public RadioButton Option { get; internal set; }
        public CardView CardView { get; internal set; }
        public ConstraintLayout ConstraintLayoutCardView { get; internal set; }
        public CheckBox CheckBox { get; internal set; }
        public TextView ImageTextView { get; internal set; }

        public CommonDialogListingHolder(View itemView, List<NotificationOption> _list, DialogueItemModel Dialogueitem, Action<int> listener, PickCorrectFeedbackUI feedback) : base(itemView)
        {
            ConstraintLayoutCardView = itemView.FindViewById<ConstraintLayout>(Resource.Id.ConstraintLayoutCardView);
            CardView = itemView.FindViewById<CardView>(Resource.Id.cardView);
            Option = itemView.FindViewById<RadioButton>(Resource.Id.radioOption) as RadioButton;
            CheckBox = itemView.FindViewById<CheckBox>(Resource.Id.CheckboxOption) as CheckBox;
            ImageTextView = itemView.FindViewById<TextView>(Resource.Id.imageTextView) as TextView;
            Feedback = feedback;

            NotificationOptionList = _list;
            this.Dialogueitem = Dialogueitem;
            // DialogueType is fixed for this holder's lifetime; OpinionScale is passed to ToEnum
            // as the default.
            DialogueType = Dialogueitem.DialogueType.ToEnum<DialoguesItemType>(DialoguesItemType.OpinionScale);
            // The tap reports base.Position, read at tap time, rather than the private Position
            // field below.
            CardView.Click += (sender_, e_) => listener((int)base.Position);
        }
        /// <summary>
        /// Index into NotificationOptionList stored by BindText. OptionState reads it to look up
        /// the option, so it needs BindText to have run first; until then it holds -1.
        /// </summary>
        private int Position = -1;
        /// <summary>
        /// position must be a valid index into the option list, since every branch below reads
        /// NotificationOptionList[position].
        /// </summary>
        public void BindText(bool isCardEnabled, bool isAnswered, int position)
        {
            IsAnswered = isAnswered;
            this.Position = position;

            switch (DialogueType)
            {
                // OpinionScale and PickCorrect show the radio button, and SelectMultiple shows the
                // checkbox. A type with no case here changes no visibility.
                case DialoguesItemType.OpinionScale:

                    CheckBox.Visibility = ViewStates.Gone;
                    Option.Visibility = ViewStates.Visible;
                    ImageTextView.Visibility = ViewStates.Gone;
                    Option.Text = NotificationOptionList[position].Text;
                    Option.Checked = NotificationOptionList[position].IsSelected;
                    break;
                case DialoguesItemType.SelectMultiple:
                    Option.Visibility = ViewStates.Gone;
                    CheckBox.Visibility = ViewStates.Visible;
                    ImageTextView.Visibility = ViewStates.Gone;
                    CheckBox.Text = NotificationOptionList[position].Text;
                    CheckBox.Checked = NotificationOptionList[position].IsSelected;
                    break;
                case DialoguesItemType.PickCorrect:
                    CheckBox.Visibility = ViewStates.Gone;
                    Option.Visibility = ViewStates.Visible;
                    Option.Text = NotificationOptionList[position].Text;
                    Option.Checked = NotificationOptionList[position].IsSelected;
                    // PickCorrect keeps ImageTextView for the feedback icons OptionState may show,
                    // so its FontAwesome typeface is set here. Its visibility is left to
                    // OptionState, which hides it first.
                    ImageTextView.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);

                    break;
            }

            // An enabled card takes the Selected or UnSelected state from the option's IsSelected
            // flag. Its content description joins a localized prefix with the label of the visible
            // control, for example the selected prefix, a space and the checkbox text for
            // SelectMultiple.
            if (isCardEnabled)
            {
                CardView.Clickable = true;
                CardView.Enabled = true;
                if (NotificationOptionList[position].IsSelected)
                {
                    OptionState(ViewState.Selected);
                    var postDescription = ItemView.Context.GetString(Resource.String.post_description);
                    if (DialogueType == DialoguesItemType.SelectMultiple)
                    { CardView.ContentDescription = postDescription + " " + CheckBox.Text; }
                    else
                    { CardView.ContentDescription = postDescription + " " + Option.Text; }
                }
                else
                {
                    OptionState(ViewState.UnSelected);
                    var postunselected = ItemView.Context.GetString(Resource.String.post_unselectedDescription);
                    if (DialogueType == DialoguesItemType.SelectMultiple)
                    { CardView.ContentDescription = postunselected + " " + CheckBox.Text; }
                    else
                    { CardView.ContentDescription = postunselected + " " + Option.Text; }
                }
            }
            else
            {
                // A disabled card ignores taps and is drawn in the Disabled state, the only state
                // in which answer feedback appears.
                CardView.Clickable = false;
                CardView.Enabled = false;
                CardView.Elevation = 4f;
                OptionState(ViewState.Disabled);
            }
        }

        /// <summary>
        /// Each call first clears the card's Selected flag and hides the icon, so a new state never
        /// inherits the previous state's marks.
        /// </summary>
        public void OptionState(ViewState state)
        {
            ConstraintLayoutCardView.Selected = false;
            ImageTextView.Visibility = ViewStates.Gone;
            if (state == ViewState.Disabled)
            {
                Option.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.rdbUnSelectedColor);
                Option.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textUnSelectedColor));
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.rdbUnSelectedColor);
                CheckBox.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textUnSelectedColor));
                ConstraintLayoutCardView.Enabled = false;
         
                // Both marks can land on the same option, and the correct-answer block runs last.
                // If the user picked option 2 and the hash matches option 2, it ends up styled as
                // correct. If the hash matches option 3 instead, option 2 is styled as wrong and
                // option 3 as correct.
                if (Dialogueitem.ShowCorrectFeedbackToClients && IsAnswered)
                {
                    //if true it will show that user selected option and wrong answer
                    if (NotificationOptionList[Position].IsSelected)
                    {
                        ImageTextView.Text = "\uF057";
                        ConstraintLayoutCardView.Selected = true;
                        ImageTextView.Visibility = ViewStates.Visible;
                        Option.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.SelectColorfalse);
                        Option.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.SelectColorfalse));
                        ConstraintLayoutCardView.Activated = false;
                        ImageTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.SelectColorfalse));
                    }

                    //if correct option available show feedback
                    if (Feedback != null && Feedback.IsVisible)
                    {
                        // DialogueHelper.IsOptionCorrect compares this option's id with
                        // Feedback.CorrectOptionHash. A match marks the option as correct even
                        // when the user did not choose it.
                        if (DialogueHelper.IsOptionCorrect(NotificationOptionList[Position].Id, Feedback.CorrectOptionHash))
                        {
                            ConstraintLayoutCardView.Selected = true;
                            ImageTextView.Visibility = ViewStates.Visible;
                            ImageTextView.Text = "\uF058";
                            Option.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.SelectColortrue);
                            Option.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.SelectColortrue));
                            ConstraintLayoutCardView.Activated = true;
                            ImageTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.SelectColortrue));
                        }
                    }
                   
                }
            }
            else if (state == ViewState.Selected)
            {
                // The Selected and unselected states tint both controls, since only one of them is
                // visible for a given type.
                ConstraintLayoutCardView.Enabled = true;
                CheckBox.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.bluecolor));
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.bluecolor);
                Option.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.bluecolor);
                Option.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.bluecolor));
            }
            else
            {
                ConstraintLayoutCardView.Enabled = false;
                CheckBox.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textdefaultcolor);
                Option.ButtonTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textdefaultcolor);
                Option.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textdefaultOtherPollScreen));
                CheckBox.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.textdefaultOtherPollScreen));
            }
        }
        
    }
}
