namespace EventApp.Core.HelperClasses;

/// <summary>
/// Member names are compared as strings, so renaming a member changes matching.
/// </summary>
public enum ItemType
{
    poll,
    text,
    rank,
    scale,
    correct,
    // The name a text answer's item gives the same type.
    Text = text
}
