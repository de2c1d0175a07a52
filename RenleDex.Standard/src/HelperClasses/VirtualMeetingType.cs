namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// MicrosoftTeams is 1 and the rest count upward, so Zoom is 2 and RTMP is 11; 0 is undefined.
    /// </summary>
    public enum VirtualMeetingType : byte
    {
        MicrosoftTeams = 1,
        Zoom,
        GoToMeeting,
        GoToWebinar,
        Youtube,
        HLS,
        Others,
        Vimeo,
        Vonage,
        Mux,
        RTMP,
        // Further kinds the session detail tells apart, and the spellings it uses for the ones above.
        Vhall,
        Webex,
        Disable,
        YouTube = Youtube,
        MicrosoftTeam = MicrosoftTeams,
        MuxRTMPCast = RTMP,
        // The meeting helper's spellings, and the kind it gives any other meeting service.
        MicrsoftTeams = MicrosoftTeams,
        GotoMeeting = GoToMeeting,
        GotoWebinar = GoToWebinar,
        Unknown = Disable + 1
    }
}
