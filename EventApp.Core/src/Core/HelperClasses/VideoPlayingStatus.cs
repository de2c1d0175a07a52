/*
 * Whether a video is playing; Playing is zero and is therefore the default value.
 */
namespace EventApp.Core.HelperClasses;

public enum VideoPlayingStatus
{
    Playing,
    NotPlaying
}
