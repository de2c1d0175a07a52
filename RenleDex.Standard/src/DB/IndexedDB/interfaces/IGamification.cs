/*
 * Declares saving points for a rule, event and item, and event-level checks for whether
 * gamification is enabled and whether a threshold is reached.
 */
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
  public interface IGamification
  {
    Task SavePointsToDB(int ruleId,
      int eventId,
      string itemId, bool syncWithServer = true, int multiplierCount = 1);
    Task<bool> GetIfGamificationEnabled(int eventId);
    Task<bool> IsAThresHoldAchieved(int EventId);
  }
}
