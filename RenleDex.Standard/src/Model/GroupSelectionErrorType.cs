namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Numbers follow declaration order, starting with AvailableTillDatePassed at 0.
    /// </summary>
    public enum GroupSelectionErrorType
    {
      AvailableTillDatePassed,
      NoSeatsLeft,
      NoGroupSelectionItemAvailable,
      // The Detail texts of the server's problem answers (the app compares with their names).
      seatpercategoryfull,
      validationfailed,
      optionnotfound
    }
}
