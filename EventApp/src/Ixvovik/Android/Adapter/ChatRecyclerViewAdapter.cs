/*
 * Carries the values for one chat list row: its view holder type, a date header, the author, the
 * message text, a timestamp string, a key and an ownership flag.
 */
namespace Ixvovik.Android.Adapter;

internal struct ChatRecyclerViewModel
{
    internal ChatViewHolderType Type;

    internal bool IsMine { get; set; }

    internal string DateHeader;

    internal string AuthorName { get; set; }

    internal string Text { get; set; }

    internal string Timestamp { get; set; }

    internal string Key { get; set; }
}
