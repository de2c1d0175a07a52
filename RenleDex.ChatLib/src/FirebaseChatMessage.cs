/*
 * Plain data record for one chat message: text, time, two integer ids, a key, and app and client
 * strings, with no behavior.
 */
using System;

namespace RenleDex.ChatLib
{
    public class FirebaseChatMessage
    {
        public string Key { get; set; }
        public int ToPId { get; set; }
        public int FrPId { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
        public string AppId { get; set; }
        public string ClientGuid { get; set; }

    }
}
