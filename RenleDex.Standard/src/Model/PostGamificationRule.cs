/*
 * A request body naming a rule and an item as strings; the constructor's ruleId fills
 * gamificationRuleId.
 */
namespace RenleDex.Standard.Model
{
    public class PostGamificationRule
    {
        public string gamificationRuleId { get; set; }
        public string itemId { get; set; }

        public PostGamificationRule(string ruleId, string itemId)
        {
            gamificationRuleId = ruleId;
            this.itemId = itemId;
        }
    }
}
