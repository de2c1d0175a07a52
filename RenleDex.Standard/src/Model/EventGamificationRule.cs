/*
 * Holds one gamification rule setting per row under a local autoincrement Id. Rule is a computed
 * view that casts RuleId; it is neither stored nor serialized, and it discards any value assigned
 * to it.
 */
using Newtonsoft.Json;
using SQLite;

namespace RenleDex.Standard.Model
{
    public class EventGamificationRule
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int Id { get; set; }
        public int RuleId { get; set; }
        public int EventId { get; set; }
        [Ignore, JsonIgnore]
        public GamificationRule Rule
        {
            get => (GamificationRule)RuleId;
            set { }
        }
        public string RuleName { get; set; }
        public int Points { get; set; }
        public string Frequency { get; set; }
    }
}
