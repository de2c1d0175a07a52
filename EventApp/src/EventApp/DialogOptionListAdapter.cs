/*
 * Binds a list of option records to list rows. Each row is drawn either as a single-choice row
 * with a circle mark or as a multi-choice row with a check glyph and an image whose look depends
 * on selection. GetView reuses a recycled row when one is passed and fills it from the record at
 * that position. It also sets a spoken description made of a localized selected or not-selected
 * phrase plus the title. Rendering writes "false" into Selected for any Single or Multi record
 * whose value is not exactly "true", so the caller's list is changed as rows are drawn.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace EventApp
{
    /// <summary>
    /// DialogueType and Selected are matched as exact, case-sensitive strings: "Single" or "Multi",
    /// and "true". Any other value in Selected counts as not selected.
    /// </summary>
    public class DialogOptionBaseClass
    {
        public int Id { get; set; }
        public string OptionTitle { get; set; }
        public string DialogueType { get; set; }
        public string Selected { get; set; }
        public int NotificationItemGivenRank { get; set; }
        public int NotificationItemInitialRank { get; set; }
    }

    public class DialogOptionListAdapter : BaseAdapter<DialogOptionBaseClass>
    {
        readonly List<DialogOptionBaseClass> items;
        readonly Activity context;
        /// <summary>
        /// Stays false with the two-argument constructor, so every row then reports itself
        /// disabled. Only the three-argument constructor can enable rows.
        /// </summary>
        readonly bool isEnabled = false;
        public DialogOptionListAdapter(Activity context, List<DialogOptionBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }

        public DialogOptionListAdapter(Activity context, List<DialogOptionBaseClass> items, bool isEnabled)
        {
            this.context = context;
            this.items = items;
            this.isEnabled = isEnabled;
        }

        /// <summary>
        /// The answer ignores position, so rows are either all enabled or all disabled.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return isEnabled;
        }
        /// <summary>
        /// The row id is just the position, so ids shift when the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override DialogOptionBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            // Any exception while binding is swallowed, and the row is returned in whatever state
            // binding reached.
            try
            {
                DialogOptionBaseClass item = items[position];
                // A fresh row is inflated only when no recycled view is passed. A recycled row
                // keeps its earlier state, which is why text, colors and visibility are set again
                // below.
                row = row ??
                    context.LayoutInflater.Inflate(
                  Resource.Layout.row_dialogoption,
                  null
                 );
                RelativeLayout relativeLayoutSingle = row.FindViewById<RelativeLayout>(Resource.Id.relSingle);
                RelativeLayout relativeLayoutMulti = row.FindViewById<RelativeLayout>(Resource.Id.relMulti);
                ImageView imgStatus = row.FindViewById<ImageView>(Resource.Id.img_status);
                TextView txtCheckText = row.FindViewById<TextView>(Resource.Id.txt_checktext);
                TextView txtCheckNo;
                TextView txtCheck;
                TextView txtCheckShadow;
                txtCheckText.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
                txtCheckText.Text = item.OptionTitle;
                txtCheck = row.FindViewById<TextView>(Resource.Id.txt_check);
                txtCheckNo = row.FindViewById<TextView>(Resource.Id.txt_checkno);
                txtCheckShadow = row.FindViewById<TextView>(Resource.Id.txt_shadow);
                // The shadow view shows the same fixed glyph whatever the selection, drawn in the
                // icon font set just below.
                txtCheckShadow.Text = "\uf10c";

                txtCheckShadow.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                txtCheckNo.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                txtCheckText.SetTextColor(Android.Graphics.Color.ParseColor("#5d5d5d"));
                txtCheck.SetTextColor(Android.Graphics.Color.White);
                txtCheckNo.SetTextColor(Android.Graphics.Color.ParseColor("#858585"));
                // Stays empty when DialogueType is neither "Single" nor "Multi", so the
                // description below then starts with a single space before the title.
                string SelectionOpt = string.Empty;
                if (item.DialogueType == "Single")
                {
                    relativeLayoutSingle.Visibility = ViewStates.Visible;
                    relativeLayoutMulti.Visibility = ViewStates.Gone;
                    if (item.Selected == "true")
                    {
                        SelectionOpt = context.Resources.GetString(Resource.String.textToSpeechSelected);
                        txtCheckNo.Text = FontAwsomeIcons.fa_circle;
                    }
                    else
                    {
                        SelectionOpt = context.Resources.GetString(Resource.String.textToSpeechNotSelected);
                        txtCheckNo.Text = string.Empty;
                        // Writes back into the shared record, turning null or any value other than
                        // "true" into "false".
                        item.Selected = "false";
                    }
                }
                else if (item.DialogueType == "Multi")
                {
                    relativeLayoutSingle.Visibility = ViewStates.Gone;
                    relativeLayoutMulti.Visibility = ViewStates.Visible;
                    // LineCount is only known after layout, so the check is posted to run later. A
                    // title wrapping to three or more lines gets 15 pixels of top padding.
                    txtCheckText.Post(new Action(() =>
                          {
                              if (txtCheckText.LineCount > 2)
                              {
                                  txtCheckText.SetPadding(0, 15, 0, 0);
                              }
                          }));
                    if (item.Selected == "true")
                    {
                        SelectionOpt = context.Resources.GetString(Resource.String.textToSpeechSelected);
                        txtCheck.Text = FontAwsomeIcons.fa_check;
                        imgStatus.Alpha = 1f;
                        imgStatus.SetBackgroundColor(Android.Graphics.Color.ParseColor("#858585"));
                        imgStatus.SetImageResource(Resource.Drawable.Default_Speaker);
                    }
                    else
                    {
                        SelectionOpt = context.Resources.GetString(Resource.String.textToSpeechNotSelected);
                        imgStatus.Alpha = 0.3f;
                        imgStatus.SetBackgroundColor(Android.Graphics.Color.Transparent);
                        imgStatus.SetImageResource(Resource.Drawable.event_image_placeholder);
                        txtCheck.Text = string.Empty;
                        item.Selected = "false";
                    }
                }
                // Example: a selected item titled "Gold" reads as the selected phrase, then a
                // space, then "Gold".
                row.ContentDescription = SelectionOpt + " " + item.OptionTitle;
            }
            catch (Exception ex)
            {
            }


            return row;
        }
    }
}
