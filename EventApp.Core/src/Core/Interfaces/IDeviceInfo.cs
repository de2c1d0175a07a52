/*
 * Device queries: screen and keyboard sizes, a small-device check, showing a message, opening app
 * settings, post image height, iOS version, and flags for feed posting and open chat page.
 */
using System.Threading.Tasks;

namespace EventApp.Core.Interfaces;

public interface IDeviceInfo
{
    int GetHeight();

    int GetWidth();

    bool isSmallDevice();

    int GetKeyboardHeight();

    Task ShowMessage(string message);

    bool AreParticipantsLoaded();

    bool ActivityFeedPostingStatus { get; set; }

    bool ChatPageOpenStatus { get; set; }

    void OpenAppSettings(string message);

    uint GetPostImageHeight(string url);

    int iOSVersion();
}
