/*
 * Byte states of an option cell, running from unanswered through answered, selected, and correct
 * or incorrect.
 */
namespace RenleDex.Standard.HelperClasses
{
  public enum PickCorrectCellState: byte
  {
    Unanswered,
    UnansweredSelected,
    AnsweredSelected,
    AnsweredUnselected,
    AnsweredUnselectedCorrect,
    AnsweredSelectedCorrect,
    AnsweredSelectedInCorrect
  }
}
