#if !WASM
using Firebase.Database.Streaming;
#endif
using RenleDex.Standard.Model;

using System;

namespace RenleDex.Standard.Firebase
{
    public class ChatMessageEventArgs : EventArgs
    {
        public FirebaseChatMessage Message;
        public string Key;
    }
}
