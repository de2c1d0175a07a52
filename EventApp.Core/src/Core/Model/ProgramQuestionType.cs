/*
 * Two program question kinds numbered from 1, so default(ProgramQuestionType), which is 0, matches
 * neither.
 */
namespace EventApp.Core.Model
{
    public enum ProgramQuestionType
    {
        Text = 1,
        ChoiceAction = 2
    }
}
