/*
 * Evaluation question kinds: Text is 0 and Grade is 1.
 */
namespace RenleDex.Standard.Model
{
    public enum EvaluationQuestionType
    {
        Text = 0,
        Grade = 1
    }
}
