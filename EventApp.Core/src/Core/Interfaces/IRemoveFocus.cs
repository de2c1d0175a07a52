/*
 * Reports whether accessibility is on, and opens the chat main page.
 */
namespace EventApp.Core.Interfaces
{
    public interface IRemoveFocus
    {
        bool isAccessibilityON();

        void OpenChatMainPage();
    }
}
