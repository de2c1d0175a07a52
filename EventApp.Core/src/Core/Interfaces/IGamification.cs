/*
 * Contract for saving points under a rule, event and item, and for asking whether gamification is
 * enabled or a threshold is reached for an event. Callers that omit the last two arguments sync
 * with the server and use a multiplier of 1.
 */
namespace EventApp.Core.Interfaces;

public interface IGamification
{
    public void SavePointsToDB(int ruleId, int eventId, string itemId, bool syncWithServer = true, int multiplierCount = 1);
    public bool GetIfGamificationEnabled(int eventId);
    public bool IsAThresHoldAchieved(int EventId);
}
