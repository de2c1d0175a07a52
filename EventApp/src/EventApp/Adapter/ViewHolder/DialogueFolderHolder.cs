/*
 * Binds one dialogue folder card: an icon glyph, the title, the publish time and a sub-item count.
 * Card taps go to the listener with the row position. The constructor applies the icon's branding
 * colours once from the event's theme, and BindText fills the text for each item.
 */
using System;

using Android.Widget;
using Android.Views;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

using EventApp.Models;
using View = Android.Views.View;
namespace EventApp.Adapter.ViewHolder
{
    public class DialogueFolderHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; internal set; }
        public TextView FolderImageTextView { get; internal set; }
        public TextView ItemsCountTextView { get; internal set; }
        public TextView UnreadTextView { get; internal set; }
        public TextView TimeTextView { get; internal set; }
        public CardView CardView { get; internal set; }

        public DialogueFolderHolder(View itemview, Action<int> listener, AllEvents _eventInfo) : base(itemview)
        {

            CardView = itemview.FindViewById<CardView>(Resource.Id.cardView);
            FolderImageTextView = itemview.FindViewById<TextView>(Resource.Id.DocumentImageView);
            UnreadTextView = itemview.FindViewById<TextView>(Resource.Id.unreadCountTextView);
            TimeTextView = itemview.FindViewById<TextView>(Resource.Id.textview_speaker);
            ItemsCountTextView = itemview.FindViewById<TextView>(Resource.Id.textView_TopicsCount);
            Title = itemview.FindViewById<TextView>(Resource.Id.textview_city);

            CardView.Click += (sender_, e_) => listener.Invoke(Position);
            FolderImageTextView.SetTypeface(FontFactory.GetFontAwesome(itemview.Context), TypefaceStyle.Normal);
            // On a light PrimaryBackgroundColor the icon badge is tinted PrimaryFontColor and the
            // glyph drawn in the background colour. On a dark one the pair is reversed.
            if ((!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor))))
            {
                FolderImageTextView.Background.SetTint(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                FolderImageTextView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
            }
            else
            {
                FolderImageTextView.Background.SetTint(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                FolderImageTextView.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));

            }



        }

        public void BindText(DialogueItemModel dialogueItemModel)
        {
            // DialogueHelper.GetFontAwesomeIcon maps the dialogue type to a glyph, drawn with the
            // FontAwesome typeface set in the constructor.
            FolderImageTextView.Text = DialogueHelper.GetFontAwesomeIcon(dialogueItemModel.DialogueType);
            Title.Text = dialogueItemModel.Title;
            TimeTextView.Text = dialogueItemModel.PublishedTime;


            string SubItemNear = ItemView.Context.GetString(Resource.String.SubItemNear);
            string SubItemsCountSing = ItemView.Context.GetString(Resource.String.SubItemsCountSing);
            // The plural wording is used only for counts above one. A count of 3 gives "3 " plus
            // SubItemNear, while 1 and 0 both use SubItemsCountSing.
            ItemsCountTextView.Text = $"{dialogueItemModel.SubItemsCount} {((dialogueItemModel.SubItemsCount > 1) ? SubItemNear : SubItemsCountSing)}";


            // A read item hides the unread badge and sets the title in the medium font.
            if (dialogueItemModel.IsRead)
            {
                UnreadTextView.Visibility = ViewStates.Gone;
                Title.SetTypeface(FontFactory.GetFontMedium(ItemView.Context), TypefaceStyle.Normal);
            }

            // The card's description joins the title, the count text built above and the item's
            // SpeakableText.
            CardView.ContentDescription = dialogueItemModel.Title + "  " + ItemsCountTextView.Text + " " + dialogueItemModel.SpeakableText;
        }
    }
}
