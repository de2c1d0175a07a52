/*
 * Reports whether a group intersection succeeded, together with the resulting group names.
 */
namespace RenleDex.Standard.HelperClasses
{
  public struct IntersectedGroupResult
  {
    public bool Success;
    public string[] Groups;
  }
}
