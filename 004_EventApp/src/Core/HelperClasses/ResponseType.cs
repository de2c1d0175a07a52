namespace EventApp.Core.HelperClasses;

/// <summary>
/// Kind of content that a response belongs to.
/// </summary>
public enum ResponseType
{
    dialogue,
    program,
    survey
}
