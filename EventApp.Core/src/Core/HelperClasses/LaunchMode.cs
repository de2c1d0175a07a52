namespace EventApp.Core.HelperClasses;

/// <summary>
/// How the app was opened. The default value 0 means Normal.
/// </summary>
public enum LaunchMode : byte
{
    Normal = 0x00,
    Push = 0x01,
    Reminder = 0x02,
    Deeplink = 0x03,
    // How the web chat (ChatWebActivity) reads COME_FROM: nothing or Normal opens the chat list, a
    // push (1) a channel, a program its chat, the live stream's chat (7) the group chat.
    Home = Normal,
    Chat = Push,
    ProgramChat = 0x04,
    Topics = 0x05,
    GroupChat = 0x07
}
