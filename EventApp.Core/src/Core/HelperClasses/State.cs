/*
 * On or off state in one byte; Enable is zero, so it is the default value.
 */
namespace EventApp.Core.HelperClasses
{
    public enum State : byte
    {
        Enable = 0x00,
        Disable = 0x01
    }
}
