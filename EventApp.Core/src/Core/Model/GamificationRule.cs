/*
 * Numbers the actions that gamification points can be saved for. The values are explicit, so
 * reordering the members leaves each rule's number unchanged. GamificationRuleForms repeats 6 and
 * 7 under the same names.
 */
namespace EventApp.Core.Model;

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
    QuizCompetition = 12
}
