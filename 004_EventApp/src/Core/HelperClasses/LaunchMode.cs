namespace EventApp.Core.HelperClasses;

/// <summary>
/// How the app was opened. The default value 0 means Normal.
/// </summary>
public enum LaunchMode : byte
{
    Normal = 0x00,
    Push = 0x01,
    Reminder = 0x02,
    Deeplink = 0x03
}
