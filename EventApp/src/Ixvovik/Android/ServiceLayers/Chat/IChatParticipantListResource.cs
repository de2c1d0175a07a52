/*
 * Receives chat connection status changes and a participant model for each new participant
 * message; both members are internal.
 */
using Ixvovik.Android.Models.Chat;

namespace Ixvovik.Android.ServiceLayers.Chat;

interface IChatParticipantListResource
{
	internal void OnConnectionChange(ChatConnectionStatus status);

	internal void OnNewParticipantMessageReceived(ChatParticipantModel chatParticipantModel);
}
