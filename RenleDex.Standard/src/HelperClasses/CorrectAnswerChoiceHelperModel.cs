/*
 * Carries an option's view state, the hash of the correct option, and whether correct-answer
 * feedback is shown.
 */
namespace RenleDex.Standard.HelperClasses
{
  public struct CorrectAnswerChoiceHelperModel
  {
    public ViewState viewState;
    public string CorrectOptionHash;
    public bool ShowCorrectFeedbackToClients;
  }
}
