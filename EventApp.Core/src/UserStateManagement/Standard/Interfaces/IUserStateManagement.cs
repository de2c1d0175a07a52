using System.Threading.Tasks;

namespace UserStateManagement.Standard.Interfaces
{
    /// <summary>
    /// Each call answers false when the service could not be reached or refused the request.
    /// </summary>
    public interface IUserStateManagement
    {
        Task<bool> PostStateEntityToServer(string authToken, int eventId);
        Task<bool> GetStateEntityFromServer(string authToken, int eventId);
        Task<bool> ClearDataFromServer(string authToken, int eventId);
    }
}
