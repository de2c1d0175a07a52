/*
 * Which buttons show: left, right, both, middle, or none, stored in one byte.
 */
namespace EventApp.Core.HelperClasses;
public enum VisibleButtons : byte
{
    LeftButton = 0x00,
    RightButton = 0x01,
    LeftRightBothButtons = 0x02,
    MiddleButton = 0x03,
    NoButton = 0x04
}
