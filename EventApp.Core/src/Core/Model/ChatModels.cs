using System;

namespace EventApp.Core.Model
{
    /// <summary>
    /// Outcome of a messaging call; ErrorMessage carries the server's reason when there is one.
    /// </summary>
    public class BaseResponseModel
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Answer of the user token call: the token to sign in to the chat database with.
    /// </summary>
    public class FirebaseTokenResponseModel
    {
        public bool Success { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// Message body posted to the server, which writes it into the chat database.
    /// </summary>
    public class ChatMessageDTO
    {
        public int ToPId { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
        public string ClientGuid { get; set; }
    }

    /// <summary>
    /// Same shape as the shared model's list of chat blocks.
    /// </summary>
    public class ChatBlockedParticipantsResponse : RenleDex.Standard.Model.ChatBlockedParticipantsResponse
    {
    }
}
