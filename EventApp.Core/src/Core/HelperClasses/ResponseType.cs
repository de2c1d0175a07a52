namespace EventApp.Core.HelperClasses;

/// <summary>
/// Kind of content that a response belongs to.
/// </summary>
public enum ResponseType
{
    dialogue,
    program,
    survey,
    // A response to a dialogue item (the route of a text answer).
    Response
}
