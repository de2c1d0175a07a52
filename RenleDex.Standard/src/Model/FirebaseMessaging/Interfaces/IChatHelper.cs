/*
 * Declares chat initialisation and refresh, getters for the auth token, last key and
 * initialisation flags, and a settable APN push flag.
 */
using System.Threading.Tasks;

namespace RenleDex.Standard.Model.FirebaseMessaging.Interfaces
{
    public interface IChatHelper
    {
        Task InitializeChat();
        string GetAuthToken();
        string GetLastKey();
        bool GetIsChatInitializing();
        bool GetIsChatInitialized();
        bool GetIsComeFromAPNPush();

        void SetIsComeFromAPNPush(bool isComeFromAPNPush);

        Task RefreshChat();
    }
}
