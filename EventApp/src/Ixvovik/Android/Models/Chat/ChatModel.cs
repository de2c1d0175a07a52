/*
 * Plain chat data holders: a message value that keeps both a DateTime and a display string for its
 * time, and a participant record with blocked, unread and last-message details.
 */
namespace Ixvovik.Android.Models.Chat;

internal struct ChatMessageModel
{
    internal bool IsMine { get; set; }

    internal string AuthorName { get; set; }

    internal string Text { get; set; }

    internal DateTime Timestamp { get; set; }

    internal string TimestampString { get; set; }

    internal string Key { get; set; }
}

internal class ChatParticipantModel
{
    public int Id { get; set; }

    public bool Blocked { get; set; }

    public string ImageUrl { get; set; }

    public string Name { get; set; }

    public bool HasUnreadMessage { get; set; }

    public string LastMessage { get; set; }

    public string LastMessageDateTimeString { get; set; }

    public DateTime LastMessageDateTime { get; set; }
}
