/*
 * Settings store with int and string getters and setters by name, plus accessors for check-in
 * status, the auth and refresh tokens, the event id and the app id. Check-in status is set as a
 * bool but read back as a string. Only the refresh token has a setter here.
 */
namespace EventApp.Core.Interfaces
{
    public interface IUserSettingsManager
    {
        string GetCheckInStatus();

        int GetInt(string name, int defaultValue = 0);
        
        void SetCheckInStatus(bool value);
        
        void SetInt(string name, int value);
        string GetMyAuthToken();
        
        string GetRefreshToken();

        int GetEventId();
        
        void SetRefreshToken(string token);
        void OpenChatMainPage();
        string GetAppID();
        string GetString(string name, string defaultValue = "");
        void SetString(string name, string value);
    }
}
