/*
 * Looks up an event's program questions from a comma-separated id list and returns them in the
 * order of that list.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Linq;

namespace EventApp.Core.HelperClasses
{
    public struct ProgramQuestionsHelper
    {
        public static List<ParticipantQuestions> GetProgramQuestionsForProgram(string programQuestionsIds, int eventId)
        {
            if (string.IsNullOrWhiteSpace(programQuestionsIds))
            {
                return new List<ParticipantQuestions>();
            }

            // Each entry must be an integer: Convert.ToInt32 throws on any other text, though
            // spaces around a number are accepted.
            var PQIDsList = programQuestionsIds.Split(",").Select(x => System.Convert.ToInt32(x)).ToList<int>();

            // Ids with no stored question are dropped, and the results follow the id list: "7,3"
            // puts question 7 before question 3.
            return ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetProgramQuestions(eventId)
                .Where(x => PQIDsList.Contains(x.id)).OrderBy(p => PQIDsList.IndexOf(p.id)).ToList();
        }
    }
}
