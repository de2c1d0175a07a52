/*
 * Extends the shared record store with reading an event's program items and with marking or
 * unmarking a program as part of my program.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DBInterface
{
    public interface IProgramClient: IRenleDexDBRepo
    {
        Task<List<ProgramItems>> GetProgramItems(string auth, string eventId);
        Task MarkMyProgram(int programId, bool isMyProgram, int eventId);
    }
}
