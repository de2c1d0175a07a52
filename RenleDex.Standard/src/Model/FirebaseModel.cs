/*
 * Plain data shapes for chat messaging. ChatMessage and ChatParticipant are SQLite rows keyed by a
 * message key string and a participant Id. The other classes carry settings, token results and
 * message payloads. FirebaseChatMessage holds the same message data as ChatMessage under shorter
 * names, plus a sender display field, and nothing here maps one onto the other.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.ComponentModel.Design;
using System.Text.Json.Serialization;

namespace RenleDex.Standard.Model
{
    public class ChatInit
    {
        /// <summary>
        /// Public fields rather than properties; both start as false.
        /// </summary>
        public bool isInitializing;
        public bool isInitilized;
    }

    public class ChatMessage
    {
        /// <summary>
        /// A string key, so rows are matched by message key rather than an autoincrement number;
        /// saving the same key twice targets the same row.
        /// </summary>
        [PrimaryKey] public string Key { get; set; }
        public int FromPId { get; set; }
        public int ToPId { get; set; }
        public string Body { get; set; }
        public DateTime Timestamp { get; set; }
        public int AppId { get; set; }
        public string ClientGuid { get; set; }
    }

    public class ChatParticipant
    {
        [PrimaryKey] public int Id { get; set; }
        public bool Blocked { get; set; }
        public DateTime LastMessageReceived { get; set; }
        public DateTime LastMessageRead { get; set; }
    }

    public class ChatSettings
    {
        public string FirebaseApiKey { get; set; }
        public int AppId { get; set; }
        public string FirebaseBaseUrl { get; set; }
        public string UserId { get; set; }
        public string RenleDexBaseUrl { get; set; }
        public string FireBaseRefereshTokenUrl { get; set; }
        public string FirebaseTokenUrl { get; set; }
    }

    public class ChatStartMessage
    {
    }

    public class ChatUserTokenResult
    {
        public bool Success { get; set; }
        public string Token { get; set; }
    }

    public class FirebaseAuthTokenResult
    {
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// A relative count, so turning it into an expiry moment needs the time at which the result
        /// was received.
        /// </summary>
        public int ExpiresIn { get; set; }
    }

    public class FirebaseChatMessage
    {
        public string Key { get; set; }
        public int ToPId { get; set; }

        public int FrPId { get; set; }

        public string FrPNameDen { get; set; }

        public string Msg { get; set; }

        public DateTime Time { get; set; }

        public int AppId { get; set; }

        public string ClientGuid { get; set; }
    }

    public class FirebaseMessagingConfiguration
    {
        public string FirebaseApiKey { get; set; }
        public string FirebaseBaseUrl { get; set; }
        public string FirbaseTokenUrl { get; set; }
        public string FirebaseRefereshTokenUrl { get; set; }
    }

    public class FireBaseMessagingToken
    {
        public SubscriptionOptions subscriptionOptions;
        public long createTime { get; set; }
        public string token { get; set; }
    }

    /// <summary>
    /// The names endpoint, auth and p256dh match the Web Push subscription fields, in lowercase as
    /// written.
    /// </summary>
    public class SubscriptionOptions
    {
        public string auth { get; set; }
        public string endpoint { get; set; }
        public string p256dh { get; set; }
        public string swScope { get; set; }
        public string vapidKey { get; set; }
    }

    public class FirebaseTokenFromRefereshTokenResponse
    {
        /// <summary>
        /// No naming attributes are applied, so these snake_case property names serve as the JSON
        /// keys as written.
        /// </summary>
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
    }

    public class SendChatResult
    {
        public bool Success { get; set; }
        public string Reason { get; set; }
    }
}
