/*
 * Lowercase route kinds; ToString yields text such as groupselections.
 */
namespace RenleDex.Standard.ViewModels.EventHub
{
  public enum EventHubRouteType
  {
    dialogue,
    program,
    survey,
    groupselections
  }
}
