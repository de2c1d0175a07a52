/*
 * Binds one dialogue list row for a RecyclerView. The constructor looks up the child views,
 * reports card taps to the listener with the holder's Position, gives the icon views the
 * FontAwesome typeface, and colours the type icon from the event's branding theme. BindText then
 * fills each recycled row from a DialogueItemModel: type glyph, title, time, folder name, item
 * count, and the answered and unread marks. Because the colours are set in the constructor, they
 * use the AllEvents passed when the holder was created, and a later bind never changes them.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using Android.Graphics;
using Bumptech.Glide.Request;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using Bumptech.Glide;

using EventApp.Models;

using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Single dialogue row (poll, quiz or folder) showing type icon, folder name, answered mark,
    /// unread dot and item count.
    /// </summary>
    public class DialogueHolder : RecyclerView.ViewHolder
    {

        public TextView Answered { get; internal set; }
        public ConstraintLayout ItemCountLayout { get; internal set; }
        public TextView TextArrow { get; internal set; }
        public TextView ItemCount { get; internal set; }
        public TextView Unreadicon { get; internal set; }
        public TextView FolderName { get; internal set; }
        public TextView TimeValue { get; internal set; }
        public TextView Title { get; internal set; }
        public TextView Icon { get; internal set; }
        public CardView CardView { get; internal set; }

        /// <summary>
        /// The _eventInfo argument is used only for colouring in this constructor and is not
        /// stored, so BindText has no access to the theme.
        /// </summary>
        public DialogueHolder(View itemview, Action<int> listener, AllEvents _eventInfo) : base(itemview)
        {
            CardView = itemview.FindViewById<CardView>(Resource.Id.cardView);
            Answered = itemview.FindViewById<TextView>(Resource.Id.answered);
            ItemCountLayout = itemview.FindViewById<ConstraintLayout>(Resource.Id.itemCount);
            TextArrow = itemview.FindViewById<TextView>(Resource.Id.TextArrow);
            Icon = itemview.FindViewById<TextView>(Resource.Id.DocumentImageView);
            Unreadicon = itemview.FindViewById<TextView>(Resource.Id.unreadicon);
            FolderName = itemview.FindViewById<TextView>(Resource.Id.FolderName);
            TimeValue = itemview.FindViewById<TextView>(Resource.Id.timeValue);
            Title = itemview.FindViewById<TextView>(Resource.Id.textview_topic_title);
            ItemCount = itemview.FindViewById<TextView>(Resource.Id.textviewitemscount);

            CardView.Click += (sender_, e_) => listener.Invoke(Position);
            // These three views show icon code points as text, so they need the FontAwesome
            // typeface to render as glyphs.
            Answered.SetTypeface(FontFactory.GetFontAwesome(itemview.Context), TypefaceStyle.Normal);
            Icon.SetTypeface(FontFactory.GetFontAwesome(itemview.Context), TypefaceStyle.Normal);
            TextArrow.SetTypeface(FontFactory.GetFontAwesome(itemview.Context), TypefaceStyle.Normal);
            // The layout's arrow glyph only shows because the FontAwesome typeface is set just
            // above.
            TextArrow.Text = "\uF105";

            // On a light brand background the colours swap: the font colour tints the icon
            // background and the background colour becomes the glyph colour. Color.ParseColor
            // throws on an unparsable theme string, and SetTint needs the layout to give Icon a
            // background drawable.
            if ((!Util.IsColorDark(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor))))
            {
                Icon.Background.SetTint(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                Icon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
            }
            else
            {
                Icon.Background.SetTint(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                Icon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));

            }
        }

        public void BindText(DialogueItemModel dialogueItemModel)
        {

            // DialogueType is a string, and GetFontAwesomeIcon maps it to a glyph; the folder
            // check below compares the same string against the enum name.
            Icon.Text = DialogueHelper.GetFontAwesomeIcon(dialogueItemModel.DialogueType);
            // The answered mark always uses the PickCorrect icon, whatever type the item is.
            Answered.Text = DialogueHelper.GetFontAwesomeIcon(DialoguesItemType.PickCorrect.ToString());
            Title.Text = dialogueItemModel.Title;
            TimeValue.Text = dialogueItemModel.PublishedTime;

            // SubItemNear is the plural label and SubItemsCountSing the singular one. Both are
            // looked up again on every bind.
            var SubItemNear = ItemView.Context.GetString(Resource.String.SubItemNear);

            var SubItemsCountSing = ItemView.Context.GetString(Resource.String.SubItemsCountSing);

            // The folder name appears only for items listed outside their folder.
            FolderName.Visibility = ViewStates.Gone;
            if (!dialogueItemModel.IsItemInsideFolder && !string.IsNullOrEmpty(dialogueItemModel.ItemFolderName))
            {
                FolderName.Visibility = ViewStates.Visible;
                FolderName.Text = dialogueItemModel.ItemFolderName;
            }
            // The count is hidden first so only Folder rows, compared as type strings, show it.
            ItemCountLayout.Visibility = ViewStates.Gone;
            if (dialogueItemModel.DialogueType == DialoguesItemType.Folder.ToString())
            {
                ItemCountLayout.Visibility = ViewStates.Visible;
                // Plural only above one: 2 -> plural string, 1 or 0 -> singular.
                ItemCount.Text = $"{dialogueItemModel.SubItemsCount} {((dialogueItemModel.SubItemsCount > 1) ? SubItemNear : SubItemsCountSing)}";
            }

            // Only read items set the title typeface; an unread item keeps whatever typeface the
            // view already has.
            if (dialogueItemModel.IsRead)
            {
                Title.SetTypeface(FontFactory.GetFontMedium(ItemView.Context), TypefaceStyle.Normal);
            }

            Answered.Visibility = dialogueItemModel.IsAnswered ? ViewStates.Visible : ViewStates.Gone;
            // The unread dot is the exact inverse of IsRead, so an item shows the dot or has it
            // hidden, never both states at once.
            Unreadicon.Visibility = dialogueItemModel.IsRead ? ViewStates.Gone : ViewStates.Visible;

            // For non-folder rows ItemCount.Text may still hold an earlier binding's count, which
            // is then spoken too.
            CardView.ContentDescription = dialogueItemModel.Title + "  " + ItemCount.Text + " " + dialogueItemModel.SpeakableText;
        }
    }
}
