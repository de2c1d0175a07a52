/*
 * Declares fetching the list of all events for an auth token.
 */
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
  internal interface IEventClient
  {
    Task<List<AllEvents>> GetAllEvents(string auth);
  }
}
