using System.Threading.Tasks;

namespace RenleDex.Standard.Interface.Chat
{
  /// <summary>
  /// What the chat's web page asks the app for (ChatWebActivity answers): colours, credential, font size.
  /// </summary>
  public interface IChatInformation
  {
    string GetApplicationColors();
    string GetClientCredential();
    int GetFontSize();
  }
}
