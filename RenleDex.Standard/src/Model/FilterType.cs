/*
 * Answer filter choices with explicit values; All is 0 and therefore the default.
 */
namespace RenleDex.Standard.Model
{
    public enum FilterType
    {
        All = 0,
        Answered = 1,
        Unanswered = 2
    }
}
