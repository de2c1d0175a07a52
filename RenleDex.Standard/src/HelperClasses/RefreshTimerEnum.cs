/*
 * All five members equal 15, so they compare equal, and a value of 15 cannot show which one was
 * meant.
 */
namespace RenleDex.Standard.HelperClasses
{
  public enum RefreshTimerEnum
  {
    _programsAutoRefreshTime = 15,
    _customCategoryAutoRefreshTime = 15,
    _dialoguesAutoRefreshTime = 15,
    _participantAutoRefreshTime = 15,
    _myextrainformationAutoRefreshTime = 15
  }
}
