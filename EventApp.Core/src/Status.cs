/*
 * Outcome of an operation: success, failure, or retry.
 */
namespace EventApp
{
    public enum Status
    {
        Success, 
        Fail, 
        Retry
    }
}
