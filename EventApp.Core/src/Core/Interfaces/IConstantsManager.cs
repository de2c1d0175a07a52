/*
 * App settings: app id, base URI, Firebase API key and base URL, and a participant flag.
 */
namespace EventApp.Core.Interfaces;

public interface IConstantsManager
{
    int GetAppId();
    string GetBaseUri();
    string GetFirebaseApiKey();
    string GetFirebaseBaseUrl();
    bool FromParticipant();
}
