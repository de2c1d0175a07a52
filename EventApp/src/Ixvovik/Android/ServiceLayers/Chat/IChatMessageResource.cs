/*
 * Receives a chat message with sender id, text, timestamp and key.
 */
namespace Ixvovik.Android.ServiceLayers.Chat;

interface IChatMessageResource
{
	void OnMessageReceived(int fromPId, string message, DateTime timestamp, string key);
}
