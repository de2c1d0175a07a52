namespace RenleDex.ChatLib
{
    public class ChatSettings
    {
        public string FirebaseApiKey { get; set; }
        public int AppId { get; set; }
        /// <summary>
        /// There are two base addresses. FirebaseBaseUrl is for the Firebase backend and
        /// RenleDexBaseUrl is separate from it.
        /// </summary>
        public string FirebaseBaseUrl { get; set; }
        public string UserId { get; set; }
        public string RenleDexBaseUrl { get; set; }
        /// <summary>
        /// This carries credentials alongside FirebaseApiKey.
        /// </summary>
        public string RefreshToken { get; set; }
        public string ClientGuid { get; set; }
        public string FireBaseRefereshTokenUrl { get; set; }
        public string FirebaseTokenUrl { get; set; }
    }
}
