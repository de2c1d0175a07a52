/*
 * Declares loading one event's ticket check-in data; here the event id is a string.
 */
using RenleDex.Standard.Model;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
  internal interface ITicketCheckinClient
  {
    Task<TicketCheckIn> GetAllTicketData(string eventId);
  }
}
