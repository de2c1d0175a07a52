/*
 * Single-method hook that starts the chat service.
 */
namespace EventApp.Core.Interfaces;

public interface IServiceHelper
{
    void StartChatService();
}
