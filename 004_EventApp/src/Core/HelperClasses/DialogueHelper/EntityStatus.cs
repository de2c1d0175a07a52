namespace EventApp.Core.HelperClasses.DialogueHelper;

/// <summary>
/// Whether an entity exists or belongs to another group.
/// </summary>
public enum EntityStatus
{
    Exists,
    NotExists,
    DifferentGroup
}
