namespace EventApp.Core.Gamification
{
    /// <summary>
    /// The actions the session screens award points for, by the gamification rule's id.
    /// </summary>
    public enum ActionSequence
    {
        EvaluationQuestion = Model.GamificationRule.AnswerEvaluationQuestion
    }
}
