/*
 * Event data carrying one FirebaseChatMessage and its key as public fields.
 */
using System;

namespace RenleDex.ChatLib
{
    public class ChatMessageEventArgs : EventArgs
    {
        public FirebaseChatMessage Message;
        public string Key;
    }
}
