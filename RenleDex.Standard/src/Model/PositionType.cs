namespace RenleDex.Standard.Model
{
  /// <summary>
  /// Starts at 1, so the default value 0 is not a defined question type.
  /// </summary>
  public enum ProgramQuestionType
  {
    Text = 1,
    ChoiceAction = 2
  }

  /// <summary>
  /// Program is 0, so an unset entity type reads as Program.
  /// </summary>
  public enum EntityType
  {
    Program,
    Information,
    SurveyActivity,
    // The names a dialogue's linked items give the same kinds.
    Session = Program,
    Info = Information
  }
}
