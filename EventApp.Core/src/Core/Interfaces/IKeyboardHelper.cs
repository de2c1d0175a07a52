/*
 * Platform hook that hides, opens and closes the soft keyboard, and adds or removes keyboard
 * notifications.
 */
namespace EventApp.Core.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
        void OpenKeyboard();
        void CloseKeyboard();
        void AddKeyboardNotification();
        void RemoveKeyboardNotification();
    }
}
