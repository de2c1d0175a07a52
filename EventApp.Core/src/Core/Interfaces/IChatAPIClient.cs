/*
 * Chat calls to the server, each taking an auth token: getting a Firebase token, posting a
 * message, blocking and unblocking a participant by id, and listing blocked participants.
 */
using System.Threading.Tasks;
using EventApp.Core.Model;

namespace EventApp.Core.Interfaces
{
    public interface IChatAPIClient
    {
        Task<FirebaseTokenResponseModel> GetUserFirebaseToken(string authToken);

        Task<BaseResponseModel> PostChatMessage(string authToken, ChatMessageDTO chatMessageDTO);

        Task<BaseResponseModel> BlockParticipant(string authToken, int participantId);

        Task<BaseResponseModel> UnblockParticipant(string authToken, int participantId);

        Task<ChatBlockedParticipantsResponse> ListBlockedParticipants(string authToken, int participantId);
    }
}
