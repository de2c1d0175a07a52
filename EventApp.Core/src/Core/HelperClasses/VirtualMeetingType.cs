/*
 * Virtual meeting and streaming platforms, numbered from one, so the default value of zero matches
 * no member.
 */
namespace EventApp.Core.HelperClasses;

public enum VirtualMeetingType
{
    MicrosoftTeams = 0x01,
    Zoom = 0x02,
    GoToMeeting = 0x03,
    GoToWebinar = 0x04,
    Youtube = 0x05,
    HLS = 0x06,
    Others = 0x07,
    Vimeo = 0x08,
    Vonage = 0x09,
    Mux = 0x0A,
    RTMP = 0x0B
}
