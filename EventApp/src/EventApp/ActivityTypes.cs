namespace EventApp
{
    /// <summary>
    /// Which list a session detail pages through (the ActivityType extra): the whole agenda's
    /// sessions without a track, one track's sessions of a day, My Program, or the tag-filtered list.
    /// </summary>
    public enum ActivityTypes
    {
        ProgramMain,
        ProgramTrack,
        MyProgram,
        ProgramFiltered
    }
}
