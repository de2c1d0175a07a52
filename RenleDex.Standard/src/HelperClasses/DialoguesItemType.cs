/*
 * Numbers the dialogue item kinds as bytes from 0 to 9. The later names are aliases that share
 * those values: OpinionScale and SurveyOptions are both 1, for example, and ToString on such a
 * value may return any of its names. These numbers differ from NotificationType's, where
 * TextAction is 0 rather than 3, so casting between the two enums lands on different names.
 */
namespace RenleDex.Standard.HelperClasses
{
  public enum DialoguesItemType: byte
  {
    NoAction = 0,
    ChoiceAction = 1,
    MultipleChoiceAction = 2,
    TextAction = 3,
    TextMultipleAnswersOption = 4,
    CorrectAnswerChoice = 5,
    RankingAction = 6,
    ScalingAction = 7,
    Folder = 8,
    Questionnaire = 9,
    // The names the dialogue screens give the same types.
    SurveyOptions = ChoiceAction,
    SelectMultiple = MultipleChoiceAction,
    SurveyMultipleOptions = MultipleChoiceAction,
    TextDialogue = TextAction,
    PollDialogue = TextMultipleAnswersOption,
    PickCorrect = CorrectAnswerChoice,
    Poll = RankingAction,
    Scale = ScalingAction,
    OpinionScale = ChoiceAction,
    ItemFolder = Folder,
    ViewAllItem = Questionnaire
  }
}
