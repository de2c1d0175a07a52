namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
  /// <summary>
  /// Marks the clients that store participants and chat participants; no member is called
  /// through it.
  /// </summary>
  public interface IParticipantClient
  {
  }
}
