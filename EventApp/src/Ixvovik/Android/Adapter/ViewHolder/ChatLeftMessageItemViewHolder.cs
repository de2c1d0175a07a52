/*
 * Holds the message and time views of a left-side chat row, used for other participants' messages,
 * and fills both from plain strings.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Ixvovik.Android;

namespace Ixvovik.Android.Adapter.ViewHolder
{
    internal sealed class ChatLeftMessageItemViewHolder : RecyclerView.ViewHolder
    {
        private readonly global::Android.Widget.TextView _messageTextView;
        private readonly global::Android.Widget.TextView _messageTimeTextView;

        internal ChatLeftMessageItemViewHolder(View itemView) : base(itemView)
        {
            _messageTextView = itemView.FindViewById<global::Android.Widget.TextView>(Resource.Id.chat_message_text_view);
            _messageTimeTextView = itemView.FindViewById<global::Android.Widget.TextView>(Resource.Id.chat_message_time);
        }

        /// <summary>
        /// The content description mirrors the text so that screen readers announce both the
        /// message and its time.
        /// </summary>
        internal void Bind(string message, string time)
        {
            _messageTextView.Text = message;
            _messageTextView.ContentDescription = message;
            _messageTimeTextView.Text = time;
            _messageTimeTextView.ContentDescription = time;
        }
    }
}
