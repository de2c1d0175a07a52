/*
 * Dialogue notification kinds numbered 0 to 8; the same names carry other numbers in
 * DialoguesItemType.
 */
namespace RenleDex.Standard.Model
{
  public enum NotificationType
  {
    TextAction = 0,
    TextMultipleAnswersOption = 1,
    ChoiceAction = 2,
    MultipleChoiceAction = 3,
    RankingAction = 4,
    ScalingAction = 5,
    NoAction = 6,
    CorrectAnswerChoice = 7,
    Questionnaire = 8
  }
}
