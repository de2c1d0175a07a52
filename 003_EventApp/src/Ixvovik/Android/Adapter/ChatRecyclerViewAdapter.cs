namespace Ixvovik.Android.Adapter;

/// <summary>
/// Byte values distinguish the row types in the chat list.
/// </summary>
internal enum ChatViewHolderType : byte
{
    DateCell = 0,
    Mine = 1,
    Other = 2,
    FirstParticipant = 3,
}

/// <summary>
/// Only Type and DateHeader are fields; the rest are properties.
/// </summary>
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
