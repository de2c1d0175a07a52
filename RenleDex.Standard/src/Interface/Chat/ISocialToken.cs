/*
 * Declares reading and storing a chat token response, each keyed by app id.
 */
using RenleDex.Standard.Model.Chat;
using System.Threading.Tasks;

namespace RenleDex.Standard.Interface.Chat
{
  public interface ISocialToken
  {
    Task<string> GetToken(int appId);
    Task SetChatTokenResponse(ChatToken response, int appId);
  }
}
