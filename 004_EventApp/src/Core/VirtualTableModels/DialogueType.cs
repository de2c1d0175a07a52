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
        CorrectAnswerChoice = 4
    }
}
