using System.Threading.Tasks;
using UserStateManagement.Standard.Model;

namespace UserStateManagement.Standard.Interfaces
{
    /// <summary>
    /// The app's local copy of the user's state, per event.
    /// </summary>
    public interface IUserStateLocalDb
    {
        Task<string> GetLastModifiedDate(int eventId);
        Task<int> GetPollingTimeInterval(int eventId);
        Task<EventUserStateActivityExtension> ReadUserStateFromDB(int eventId);
        Task UpdateUserStateGuid(string guid, int eventId);
        Task WriteUserStateToDB(EventUserStateResponse eventUserStateResponse, int eventId);
    }
}
