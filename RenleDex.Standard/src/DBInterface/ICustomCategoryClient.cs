/*
 * Extends the shared record store with one call that reads an event's custom category items for an
 * auth token.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DBInterface
{
    public interface ICustomCategoryClient: IRenleDexDBRepo
    {
        Task<List<CustomCategoryItem>> GetInformationItems(string auth, string eventId);
    }
}
