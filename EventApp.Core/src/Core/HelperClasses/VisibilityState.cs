/*
 * Visible or invisible, held in one byte; Visible is zero and therefore the default.
 */
namespace EventApp.Core.HelperClasses
{
    public enum VisibilityState : byte
    {
        Visible=0x00,
        Invisible=0x01
    }
}
