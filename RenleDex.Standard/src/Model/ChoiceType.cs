/*
 * Separates single-choice answers from free-text ones; SingleChoice is 0, the default.
 */
namespace RenleDex.Standard.Model
{
  public enum ChoiceType
  {
    SingleChoice,
    FreeText
  }
}
