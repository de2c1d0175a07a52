/*
 * Holds a chat token string together with a team identifier.
 */
namespace RenleDex.Standard.Model.Chat
{
  public struct ChatToken
  {
    public string Token;
    public string Team;
  }
}
