/*
 * Pairs an int Participant with a FirebaseChatMessage list that stays null until assigned.
 */
using System.Collections.Generic;

namespace RenleDex.ChatLib
{
    public class Chat
    {
        public int Participant { get; set; }
        public List<FirebaseChatMessage> Messages { get; set; }
    }
}
