/*
 * Numbers gamification rules from 1 to 13. No member is 0, so a default-initialised value matches
 * no rule; for example, (int)GamificationRule.AnswerDialogue is 4.
 */
namespace RenleDex.Standard.Model
{
    public enum GamificationRule
    {
        UpdateParticipantProfile = 1,
        AddProfilePicture = 2,
        CompleteParticipantProfile = 3,
        AnswerDialogue = 4,
        AnswerSurvey = 5,
        PostingFeedTextonly = 6,
        PostingFeedWithImage = 7,
        AnswerEvaluationQuestion = 8,
        WelcomePoints = 9,
        BannerAdClick = 10,
        AddNotes = 11,
        QuizCompetition = 12,
        ReplyDialogue = 13
    }
}
