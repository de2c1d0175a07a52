/*
 * Participant calls to the server, each taking an auth token: self check-in, scanning either a
 * string value or a web access model, and fetching a participant's info for an event.
 */
using EventApp.Core.Model;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Net.Http;
using System.Threading.Tasks;

namespace EventApp.Core.Interfaces;

public interface IApiClient
{
    Task<SelfCheckInResponseModel> ParticipantSelfCheckIn(string AuthToken);
    /// <summary>
    /// The two scan overloads differ in argument order as well as type: this one takes the scanned
    /// value first and the token second, while the other takes the token first.
    /// </summary>
    Task<string> ParticipantScan(string value, string AuthToken);
    Task<string> ParticipantScan(string AuthToken, WebAccessModel webAccessModel);
    Task<Participant> GetParticipantInfo(string AuthToken, int EventId);
}
