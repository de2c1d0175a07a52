namespace RenleDex.Standard.Model.Programs
{
  /// <summary>
  /// None is 0 and is the value of an unset status.
  /// </summary>
  public enum VirtualMeetingItemStatus
  {
    None, NotStartedYet, Started, Ended, Deleted
  }
}
