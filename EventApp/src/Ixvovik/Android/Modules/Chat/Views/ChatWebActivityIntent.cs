namespace Ixvovik.Android.Modules.Chat.Views;

/// <summary>
/// Contains the constants that are used to pass the information to the <see cref="ChatActivity"/> activity.
/// </summary>
internal readonly struct ChatWebActivityIntent
{   /// <summary>
    /// The key to pass the <see cref="ChatLaunchMode"/> value to the <see cref="ChatActivity"/> activity.
    /// </summary>
    internal const string LaunchModeKey = "launchMode";
}
