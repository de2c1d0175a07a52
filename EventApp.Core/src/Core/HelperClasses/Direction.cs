/*
 * Horizontal placement of left, middle or right, held in one byte.
 */
namespace EventApp.Core.HelperClasses;

public enum Direction : byte
{
    Left = 0x00,
    Middle = 0x01,
    Right = 0x02
}
