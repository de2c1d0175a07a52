using System.Text.Json.Serialization;


namespace EventApp.Core.VirtualTableModels
{
    /// <summary>
    /// Explicit values starting at 1, so 0 is not a defined member.
    /// </summary>
    public enum DialogueType
    {
        ChoiceAction = 1,
        TextAction = 2,
        NoAction = 3,
        CorrectAnswerChoice = 4,
        // The names the full-text search's dialogue rows go by; a multiple choice and a survey are
        // kinds of their own.
        SINGLE_CHOICE = ChoiceAction,
        WRITTEN = TextAction,
        MULTIPLE_CHOICE = 5,
        SURVEY = 6
    }
}
