using RenleDex.Standard.Model.Chat;

namespace Ixvovik.Core.Interfaces.Chat
{
    /// <summary>
    /// What the chat's web page calls in the app (the JS-invoke target of its hybrid web view):
    /// loading state, the menu, navigation, the page to open, pushes, new messages and the language.
    /// </summary>
    public interface IChatNavigation
    {
        void OnFinishedLoading(bool isFinished);
        void ToggleMenu();
        void SlidingGesture(bool enable);
        void PushHandle(string ReceiverUserId);
        void NavigationHandle(bool enable);
        void PerformBackAction();
        string GetPlatformType();
        string GetPageType();
        void SendNewMessageUpdate(ChannelDataModel channelData);
        string GetLanguage();
    }
}
