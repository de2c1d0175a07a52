/*
 * Chat lifecycle contract: initialize and refresh the chat and its Firebase token, read the auth
 * token, last key and client guid, and read or set the flags for initializing, initialized, init
 * approval and arrival from a push.
 */
using System.Threading.Tasks;

namespace EventApp.Core.Interfaces
{
    public interface IChatHelper 
    {
		Task InitializeChat();
		string getAuthToken();
		string getLastKey();
        bool getIsChatInitializing();
        bool getIsChatInitialized();
        bool getIsComeFromAPNPush();
        void setIsComeFromAPNPush(bool isComeFromAPNPush);
        void setIsInitApproved(bool approved);
        Task RefreshChat();
        Task RefreshFirebaseToken();
        string getClientGuid();
	}
}
