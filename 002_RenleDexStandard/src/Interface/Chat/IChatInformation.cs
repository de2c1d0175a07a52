using System.Threading.Tasks;

namespace RenleDex.Standard.Interface.Chat
{
  /// <summary>
  /// GetFontSize is synchronous, while the other two calls return tasks.
  /// </summary>
  public interface IChatInformation
  {
    Task<string> GetApplicationColors();
    Task<string> GetClientCredential();
    int GetFontSize();
  }
}
