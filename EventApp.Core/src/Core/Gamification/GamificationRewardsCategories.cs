namespace EventApp.Core.Gamification
{
    /// <summary>
    /// The gamification rules the app's screens award points for, by the rule's id.
    /// </summary>
    public enum GamificationRewardsCategories
    {
        Dialogues = Model.GamificationRule.AnswerDialogue
    }
}
