/*
 * A three-way outcome; Success is 0 and therefore the default value.
 */
namespace RenleDex.Standard.Model
{
    public enum Status
    {
        Success,
        Fail,
        Retry
    }
}
