/*
 * A chat block list, where each entry pairs a participant with a participant they blocked within
 * one application.
 */
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class ChatBlockedParticipantsResponse
    {
        public List<ParticipantBlockModel> ListOfChatBlocks { get; set; }
    }

    public class ParticipantBlockModel
    {
        public int ApplicationId { get; set; }

        public int ParticipantId { get; set; }

        public int BlockedParticipantId { get; set; }

        public int Id { get; set; }
    }
}
