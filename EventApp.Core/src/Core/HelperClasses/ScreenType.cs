/*
 * Screens the app can show, stored one byte each; None is the last value, nine, and Event is zero.
 */
namespace EventApp.Core.HelperClasses;

public enum ScreenType : byte
{
    Event = 0x00,
    Brand = 0x01,
    AutoJoinEvent = 0x02,
    Information = 0x03,
    Social = 0x04,
    Menu = 0x05,
    Program = 0x06,
    Dialogue = 0x07,
    Other = 0x08,
    None = 0x09
}
