namespace EventApp.Core.HelperClasses.DialogueHelper;

/// <summary>
/// Whether an entity exists or belongs to another group.
/// </summary>
public enum EntityStatus
{
    Exists,
    NotExists,
    DifferentGroup,
    // Not in the local data yet: the dialogue fetches it from the server.
    Pending = NotExists
}
