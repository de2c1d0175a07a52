/*
 * Carries the outcome of a send as a success flag and a reason string.
 */
namespace RenleDex.ChatLib
{
    class SendChatResult
    {
        public bool Success { get; set; }
        public string Reason { get; set; }
    }
}
