/*
 * Holds the views of one chat-participant row and fills them from a ChatParticipantModel. The
 * constructor looks up the child views once and wires the row click. Bind is then called for each
 * model the row shows, and sets every text, the avatar and both typefaces on each call, so a
 * recycled row carries nothing over from its previous participant.
 */
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Annotations;
using Ixvovik.Android.Models.Chat;
using Android.Graphics;
using Bumptech.Glide;
using Android.Views;
using System;

namespace EventApp.Adapter.ViewHolder
{
    sealed internal class ChatParticipantItemViewHolder : RecyclerView.ViewHolder
    {
        ImageView _participantImageView;
        TextView _userNameTextView;
        TextView _lastMessageTimeTextView;
        TextView _latestMessageTextView;

        internal ChatParticipantItemViewHolder([NonNull] View itemView, Action<int> onClick) : base(itemView)
        {
            InitViews(itemView);
            SetupUI();            
            // The click reads BindingAdapterPosition when the row is tapped, not when it is built,
            // so it follows the row after a rebind. It is RecyclerView.NO_POSITION (-1) when the
            // row is not bound to an adapter item.
            itemView.Click += (_, __) =>
            {
                onClick?.Invoke(BindingAdapterPosition);
            };
        }

        /// <summary>
        /// The layout ids don't match the roles: the name goes to textview_city1, the last message
        /// to textview_startdate and its time to textview_speaker.
        /// </summary>
        void InitViews(View view)
        {
            _participantImageView = view.FindViewById<ImageView>(Resource.Id.imageview);
            _userNameTextView = view.FindViewById<TextView>(Resource.Id.textview_city1);
            _latestMessageTextView = view.FindViewById<TextView>(Resource.Id.textview_startdate);
            _lastMessageTimeTextView = view.FindViewById<TextView>(Resource.Id.textview_speaker);
        }

        void SetupUI()
        {
        }

        internal void Bind(ChatParticipantModel model)
        {
            _userNameTextView.Text = model.Name;
            // A null or empty ImageUrl shows the default drawable directly. Otherwise Glide loads
            // the URL circle-cropped, with the same drawable as placeholder while it loads.
            if (string.IsNullOrEmpty(model.ImageUrl))
                _participantImageView.SetImageResource(Resource.Drawable.user_default_image);
            else
                Glide.With(ItemView.Context).Load(model.ImageUrl).CircleCrop().Placeholder(Resource.Drawable.user_default_image).Into(_participantImageView);
            // A blocked participant shows a fixed notice instead of the last message, and the time
            // is cleared.
            if (model.Blocked)
            {
                _latestMessageTextView.Text = "User is blocked";
                _lastMessageTimeTextView.Text = string.Empty;
            }
            else
            {
                _latestMessageTextView.Text = model.LastMessage;
                _lastMessageTimeTextView.Text = model.LastMessageDateTimeString;
            }
            
            // Unread rows move each label one weight up: the name is bold and the message medium,
            // against medium and regular once read.
            if (model.HasUnreadMessage)
            {
                _userNameTextView.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
                _latestMessageTextView.SetTypeface(FontFactory.GetFontMedium(ItemView.Context), TypefaceStyle.Normal);
            }
            else
            {
                _userNameTextView.SetTypeface(FontFactory.GetFontMedium(ItemView.Context), TypefaceStyle.Normal);
                _latestMessageTextView.SetTypeface(FontFactory.GetFontRegular(ItemView.Context), TypefaceStyle.Normal);
            }
        }
    }
}
