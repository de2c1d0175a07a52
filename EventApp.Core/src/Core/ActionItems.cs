namespace EventApp.Core
{
    /// <summary>
    /// Where a screen was opened from, as the COME_FROM byte of its intent (the session detail opens
    /// the session's chat with Program).
    /// </summary>
    public enum ActionItems : sbyte
    {
        Program = 4
    }
}
