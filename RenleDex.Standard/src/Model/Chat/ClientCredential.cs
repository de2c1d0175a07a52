/*
 * Bundles a chat user's id, token and team with the event's id and name.
 */
namespace RenleDex.Standard.Model.Chat
{
  public struct ClientCredential
  {
    public string UserId;
    public string UserToken;
    public string TeamId;
    public int EventId;
    public string EventName;
  }
}
