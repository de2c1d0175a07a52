/*
 * Byte result codes from 0 to 4; the default value, 0, is Success.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum ResponseStatus : byte
    {
        Success = 0,
        Retry = 1,
        Failed = 2,
        Unknown = 3,
        UnAuthorized = 4,
    }
}
