namespace EventApp
{
    /// <summary>
    /// Gamification rule ids of actions in the app (as RenleDex.Standard.Model.GamificationRule).
    /// </summary>
    public enum EventActionType
    {
        RENLEDEX_WELCOME = 9,
    }
}
