namespace EventApp.Core.Gamification
{
    /// <summary>
    /// The feed's gamification rules, by the rule's id: a post with text, a post with a photo.
    /// </summary>
    public enum RewardsEvent
    {
        Comment = Model.GamificationRule.PostingFeedTextonly,
        PostImage = Model.GamificationRule.PostingFeedWithImage
    }
}
