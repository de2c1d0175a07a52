using UserStateManagement.Standard.Interfaces;

namespace UserStateManagement.Standard.Model
{
    /// <summary>
    /// Where the state lives locally, the state service's base address and the key the app
    /// identifies itself with to that service.
    /// </summary>
    public class StateManagerParams
    {
        public StateManagerParams(IUserStateLocalDb localDb, string baseUrl, string apiKey)
        {
            LocalDb = localDb;
            BaseUrl = baseUrl;
            ApiKey = apiKey;
        }

        public IUserStateLocalDb LocalDb { get; }
        public string BaseUrl { get; }
        public string ApiKey { get; }
    }
}
