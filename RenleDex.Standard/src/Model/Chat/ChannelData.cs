/*
 * Chat data shapes: per-channel summaries, channel and user records, and read state with unread
 * counts. They are plain classes and structs with no storage attributes, and serialization maps
 * their members by property name.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace RenleDex.Standard.Model.Chat
{
    /// <summary>
    /// A struct: assigning it copies every colour, and its default value has all strings null.
    /// </summary>
    public struct ApplicationColor
    {
        public string TopNavBackgroundColor { get; set; }
        public string TopNavForegroundColor { get; set; }
        public string CtaBackgroundColor { get; set; }
        public string CtaFontColor { get; set; }
        public string DarkColor { get; set; }
        public string Theme { get; set; }
    }


    public class ChannelDataModel
    {
        /// <summary>
        /// Kept as a string, so no date parsing happens when it is read or written.
        /// </summary>
        public string LastChannelUpdatedAt { get; set; }
        public string ChannelType { get; set; }
        public bool IsChannelActive { get; set; }
        public string ChannelId { get; set; }
        public string EntityId { get; set; }

    }

    public struct PushData
    {
        public string PushProvider { get; set; }
        public string DeviceId { get; set; }
    }


    /// <summary>
    /// created_at and the other DateTime members are not nullable, so a missing value becomes
    /// DateTime.MinValue.
    /// </summary>
    public class Channel
    {

        public string id { get; set; }
        public string type { get; set; }
        public string cid { get; set; }
        public DateTime last_message_at { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }


        public bool frozen { get; set; }
        public bool disabled { get; set; }
        public int member_count { get; set; }
        public string team { get; set; }
        public bool hidden { get; set; }
        public bool blocked { get; set; }
        public int eventId { get; set; }
        public string name { get; set; }
        public int appId { get; set; }
        public string details { get; set; }
    }

    public class ChannelDetails
    {
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string EntityType { get; set; }
        public int EntityId { get; set; }
    }
    /// <summary>
    /// One user's read state in a channel: when they last read it, the last message they read, and
    /// how many messages are unread.
    /// </summary>
    public class Read
    {

        public User user { get; set; }
        public DateTime last_read { get; set; }
        public int unread_messages { get; set; }
        public string last_read_message_id { get; set; }

    }

    public class User
    {

        public string id { get; set; }
        public string name { get; set; }
        public string language { get; set; }
        public string role { get; set; }
        public List<string> teams { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public bool banned { get; set; }
        public bool online { get; set; }
        public DateTime last_active { get; set; }
        public List<string> blocked_user_ids { get; set; }
        public int eventId { get; set; }
        public string photourl { get; set; }

    }

    /// <summary>
    /// Groups one channel with its messages and the read state of each member.
    /// </summary>
    public class Channels
    {

        public Channel channel { get; set; }
        public List<Message> messages { get; set; }
        public List<Read> read { get; set; }

    }

    /// <summary>
    /// Only the message id is carried.
    /// </summary>
    public class Message
    {
        public string id { get; set; }

    }

    /// <summary>
    /// Wraps the channel list for one EventId, with duration kept as a string.
    /// </summary>
    public class UnreadMessageData
    {
        public List<Channels> channels { get; set; }
        public string duration { get; set; }
        public int EventId { get; set; }
    }
}
