namespace RenleDex.Standard.Model.Programs
{
  /// <summary>
  /// None is 0 and is the value of an unset status. VOD and VOD_ENDED are the states of a
  /// recorded video (before its start, after its end) that the information page tells apart.
  /// </summary>
  public enum VirtualMeetingItemStatus
  {
    None, NotStartedYet, Started, Ended, Deleted, VOD, VOD_ENDED
  }
}
