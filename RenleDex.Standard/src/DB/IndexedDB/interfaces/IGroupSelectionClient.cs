/*
 * Declares reading the group selection questions of one event, by numeric event id.
 */
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
  internal interface IGroupSelectionClient
  {
    Task<List<GroupSelections>> GetGroupSelectionQuestions(int eventId);
  }
}
