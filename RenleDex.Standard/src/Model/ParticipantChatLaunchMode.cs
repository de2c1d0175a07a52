/*
 * Where a participant chat is opened from: chat, push, top notification, program or watch live.
 */
namespace RenleDex.Standard.Model
{
  public enum ParticipantChatLaunchMode
  {
    ParticipantChat,
    Push,
    ParticipantChatFromTopNotification,
    Program,
    Watchlive
  }
}
