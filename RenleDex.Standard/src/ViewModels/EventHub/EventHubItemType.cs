/*
 * Member names are lowercase, so ToString yields lowercase text such as poll.
 */
namespace RenleDex.Standard.ViewModels.EventHub
{
  public enum EventHubItemType
  {
    poll,
    text,
    rank,
    scale,
    correct
  }
}
