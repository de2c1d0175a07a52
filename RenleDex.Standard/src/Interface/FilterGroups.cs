/*
 * Declares a single settable string property that holds participant groups.
 */
namespace RenleDex.Standard.Interface
{
  public interface FilterGroups
  {
    string ParticipantstringGroups { get; set; }
  }
}
