/*
 * Pairs a Success flag with a Token string; nothing keeps them consistent.
 */
namespace RenleDex.ChatLib
{
    public class ChatUserTokenResult
    {
        public bool Success { get; set; }
        public string Token { get; set; }
    }
}
