/*
 * Extends the shared record store with a call that reads an event's dialogue items, typed as
 * Notification records.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DBInterface
{
    public interface IDialogueClient: IRenleDexDBRepo
    {
        Task<List<Notification>> GetDialogueItems(string auth, string eventId);
    }
}
