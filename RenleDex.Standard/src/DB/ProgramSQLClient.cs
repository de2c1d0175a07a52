/*
 * Reads and writes an event's program data in SQLite: program items, tracks, tags, media, custom
 * categories, participant questions, question responses and evaluation answers. One shared
 * instance comes from GetInstance and is rebuilt whenever it or the shared connection is missing.
 * Item lists keep one order (start date, then track, then title), and the participant-group
 * variants pass that sorted list through FilterGroupHelper. Those synchronous list methods lock on
 * the shared connection so they don't run at the same time as each other, and several of them
 * print any exception and return an empty list rather than throwing.
 */
using SQLite;
using SQLiteNetExtensions.Extensions;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.DBInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB
{
    public class ProgramSQLClient : RenleDexSQLClient, IProgramClient
    {
        #region Private Member Attributes    
        /// <summary>
        /// The single cached instance. GetInstance replaces it, rather than only creating it once.
        /// </summary>
        private static ProgramSQLClient _programSQLInstance;
        #endregion 

        #region Constructors
        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private ProgramSQLClient(DBManagerParams dParams) : base(dParams)
        {
        }

        public static ProgramSQLClient GetInstance(DBManagerParams dbParams)
        {

            try
            {
                // conn is used from a static method, so it is static shared state. A missing
                // connection forces a new client even when an instance already exists, so the base
                // constructor can set the connection up again.
                if ((_programSQLInstance == null) || (conn == null))
                {
                    _programSQLInstance = new ProgramSQLClient(dbParams);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception is printed and the previous instance, possibly null, is
                // returned.
                ex.Print(false);
            }
            return _programSQLInstance;
        }
        #endregion

        #region Public Methods
        public async Task<List<ProgramItems>> GetProgramItems(string auth, string eventId)
        {
            // Convert.ToInt32 returns 0 for a null id and throws FormatException for non-numeric
            // text; neither case is caught here.
            int eventid = Convert.ToInt32(eventId);
            var pItems = await GetRecords<ProgramItems>(x => x.EventId == eventid, ConstantsHelper.ProgramItemsStoreName);
            if (pItems != null)
            {
                // The sort runs only when the store returned a list, so a null result reaches the
                // caller unchanged.
                pItems = pItems?.OrderBy(x => x.StartDate).ThenBy(x => x.Track).ThenBy(x => x.Title).ToList();
            }
            return pItems;
        }


        public async Task MarkMyProgram(int programId, bool isMyProgram, int eventId)
        {
            var pItem = await GetRecordById<ProgramItems>(programId, ConstantsHelper.ProgramItemsStoreName);
            if (pItem != null)
            {
                pItem.MyProgram = isMyProgram;
                // The whole record, children included, is written back with only the MyProgram
                // flag changed.
                InsertOrReplaceRecordWithChildren<ProgramItems>(pItem);
            }
        }

        public async Task<List<ProgramItems>> GetMyProgramItems(string auth, int eventId)
        {
            var pItems = await GetRecords<ProgramItems>(x => x.EventId == eventId && x.MyProgram == true, ConstantsHelper.ProgramItemsStoreName);
            return pItems.OrderBy(x => x.StartDate).ThenBy(x => x.Track).ThenBy(x => x.Title).ToList();
        }

        public List<ProgramItems> GetProgramListWithParticipantGroups(int eventId, string participantGroups)
        {
            lock (conn)
            {
                try
                {
                    // Children are loaded so that the group filter and callers see related data;
                    // the list is sorted before filtering so the result keeps that order.
                    List<ProgramItems> pItems = GetRecordsWithChildren<ProgramItems>(x => x.EventId == eventId).OrderBy(x => x.StartDate).ThenBy(x => x.Track).ThenBy(x => x.Title).ToList();
                    return FilterGroupHelper.FilterListForParticipantGroups<ProgramItems>(pItems, participantGroups);
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                return new List<ProgramItems>();
            }
        }

        public List<ProgramItems> GetProgramListByTagsWithParticipantGroups(int eventId, string tagsId, string participantGroups)
        {
            lock (conn)
            {
                try
                {
                    // Accepts ids that may be quoted, e.g. "'3','7'" becomes [3, 7]. A non-numeric
                    // entry throws, and the catch below turns that into an empty list.
                    var tagIdList = tagsId.Split(',').Select(x => x.Replace("'", string.Empty)).Select(x => Convert.ToInt32(x)).ToList();
                    List<ProgramItems> pItems = new List<ProgramItems>();
                    // The event filter and sort run as a table query; the tag match runs in memory
                    // on the loaded list and keeps an item when any of its tag ids is one of the
                    // requested ids.
                    pItems = conn.Table<ProgramItems>().Where(x => x.EventId == eventId).OrderBy(x => x.StartDate).ThenBy(x => x.Track).ThenBy(x => x.Title).ToList().Where(x => tagIdList.Any(y => x.Tags.Contains(y))).ToList();
                    return FilterGroupHelper.FilterListForParticipantGroups<ProgramItems>(pItems, participantGroups);
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                return new List<ProgramItems>();
            }
        }

        public List<ProgramItems> GetMyProgramListWithParticipantGroups(int eventId, string participantGroups)
        {
            lock (conn)
            {
                try
                {
                    // Same as the full-list variant, but limited to items the user has marked as
                    // their own program.
                    List<ProgramItems> pItems = GetRecordsWithChildren<ProgramItems>(x => x.EventId == eventId && x.MyProgram == true).OrderBy(x => x.StartDate).ThenBy(x => x.Track).ThenBy(x => x.Title).ToList();
                    return FilterGroupHelper.FilterListForParticipantGroups<ProgramItems>(pItems, participantGroups);
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                return new List<ProgramItems>();
            }
        }

        public async Task<ParticipantQuestions> GetParticipantQuestion(int eventId, int programQuestionId)
        {
            // Only the first match is used when more than one question has the same event and id.
            var ppQuestion = await GetRecords<ParticipantQuestions>(x => x.EventId == eventId && x.id == programQuestionId);
            if (ppQuestion != null && ppQuestion.Count > 0)
            {
                var ppQ = ppQuestion[0];
                if (ppQ.Type == ProgramQuestionType.ChoiceAction)
                {
                    // For choice questions the options are re-sorted by SortOrder and written back
                    // into the same list instance. Code holding that list therefore sees the
                    // sorted order too.
                    var ppOptions = ppQ.programQuestionOptions.OrderBy(x => x.SortOrder).ToList();
                    ppQ.programQuestionOptions.Clear();
                    ppQ.programQuestionOptions.AddRange(ppOptions);
                }
                return ppQ;
            }
            return null;
        }
        public ProgramItems GetItemFromProgramList(int programItemId, int eventId)
        {
            // The lookup uses only the item id; eventId plays no part in the query.
            return GetRecord<ProgramItems>(x => x.Id == programItemId, ConstantsHelper.ProgramItemsStoreName);
        }
        public async Task<List<TrackInformations>> GetProgramTracksForEvent(int eventId)
        {
            return await GetRecords<TrackInformations>(x => x.EventId == eventId);
        }
        public async Task<List<ProgramItems>> GetMyProgramItems(int eventId)
        {
            return await GetRecords<ProgramItems>(x => x.EventId == eventId && x.MyProgram == true, ConstantsHelper.ProgramItemsStoreName);
        }
        public async Task<List<Tags>> GetTagsForEvent(int eventId)
        {
            // Tags come back in alphabetical order of TagName.
            return (await GetRecords<Tags>(x => x.EventId == eventId, ConstantsHelper.TagsStoreName)).OrderBy(x => x.TagName).ToList();
        }

        public async Task<List<ProgramMedia>> GetProgramMedia(int programId)
        {
            return await GetRecords<ProgramMedia>(x => x.ProgramId == programId);
        }
        public async Task<List<ProgramCustomCategories>> GetProgramCustomCategories(int programId)
        {
            return await GetRecords<ProgramCustomCategories>(x => x.programId == programId);
        }
        public ParticipantQuestions GetProgramQuestion(int eventId, int progQuestionId)
        {
            // Synchronous twin of GetParticipantQuestion: it loads children directly and applies
            // the same first-match and option-ordering rules.
            var ppQuestion = GetRecordsWithChildren<ParticipantQuestions>(x => x.EventId == eventId && x.id == progQuestionId);
            if (ppQuestion != null && ppQuestion.Count > 0)
            {
                var ppQ = ppQuestion[0];
                if (ppQ.Type == ProgramQuestionType.ChoiceAction)
                {
                    var ppOptions = ppQ.programQuestionOptions.OrderBy(x => x.SortOrder).ToList();
                    ppQ.programQuestionOptions.Clear();
                    ppQ.programQuestionOptions.AddRange(ppOptions);
                }
                return ppQ;
            }
            return null;
        }
        public void DeleteProgram(int programId)
        {
            DeleteRecordById<ProgramItems>(programId, ConstantsHelper.ProgramItemsStoreName);
        }
        public ProgramQuestionResponse GetProgramQuestionResponse(int programId, int programQuestionId)
        {
            // Returns null when no response exists for this program and question pair;
            // SaveProgramQuestionResponse relies on that to choose between insert and update.
            ProgramQuestionResponse progQuestion = GetRecord<ProgramQuestionResponse>(x => x.ProgramId == programId && x.ProgramQuestionId == programQuestionId);
            return progQuestion;
        }
        public async Task<List<ProgramQuestionResponse>> GetAllProgramQuestionResponses(int programId)
        {
            var progQuestionsList = await GetRecords<ProgramQuestionResponse>(x => x.ProgramId == programId);
            // Returns null rather than an empty list when nothing is found, so callers must check
            // for null.
            if (progQuestionsList != null && progQuestionsList.Count > 0)
            {
                return progQuestionsList;
            }
            return null;
        }

        public void SaveProgramQuestionResponse(ProgramQuestionResponse response)
        {
            ProgramQuestionResponse existingquestionResponse = GetProgramQuestionResponse(response.ProgramId, response.ProgramQuestionId);
            if (existingquestionResponse != null)
            {
                // An empty Text is taken as an option answer, so only OptionId is updated;
                // otherwise only Text is updated and the stored OptionId is kept.
                if (string.IsNullOrEmpty(response.Text))
                {
                    existingquestionResponse.OptionId = response.OptionId;
                }
                else
                {
                    existingquestionResponse.Text = response.Text;
                }
                UpdateRecord<ProgramQuestionResponse>(existingquestionResponse);
            }
            else
            {
                // A new response is stored as given, with both Text and OptionId.
                AddRecord(response);
            }
        }
        public int SaveEvaluationAnswer(ProgramEvaluationAnswers evaluationAnswer)
        {
            lock (conn)
            {
                // Blocks on the async lookup while holding the lock; the answer's programid is
                // used as the record key.
                if (GetRecordById<ProgramEvaluationAnswers>(evaluationAnswer.programid).Result != null)
                {
                    // The second argument makes the write recursive, so child records are inserted
                    // or replaced along with the answer.
                    conn.InsertOrReplaceWithChildren(evaluationAnswer, true);
                }
                else
                    conn.InsertWithChildren(evaluationAnswer, true);
                int rowCount = 0;
                return rowCount;
            }
        }
        public ProgramEvaluationAnswers GetEvaluationAnswersForProgram(int programId)
        {
            return GetRecord<ProgramEvaluationAnswers>(x => x.programid == programId);
        }

        public async Task<int> GetMyProgramTrackStatus(string track, int eventId)
        {
            // Counts the items on this track that the user marked for this event, e.g. two marked
            // sessions on "Main" give 2.
            var trackEvent = await GetRecords<ProgramItems>(x => x.Track == track && x.MyProgram == true && x.EventId == eventId, ConstantsHelper.ProgramItemsStoreName);
            if (trackEvent != null)
            {
                return trackEvent.Count;
            }
            // A null result from the store counts as 0.
            return 0;
        }

        public bool IsMyProgram(int programId, int eventId)
        {
            var programItem = GetRecord<ProgramItems>(x => x.Id == programId && x.EventId == eventId, ConstantsHelper.ProgramItemsStoreName);
            // A missing item counts as not marked.
            return programItem?.MyProgram ?? false;
        }
        public List<int> GetProgramTagIds(int programId, int eventId)
        {
            var programItem = GetRecord<ProgramItems>(x => x.Id == programId && x.EventId == eventId, ConstantsHelper.ProgramItemsStoreName);
            // Returns null when no item matches, not an empty list.
            return programItem?.Tags;
        }

        
        public List<ParticipantQuestions> GetProgramQuestions(int eventId)
        {
            // Children are loaded so that each question carries its options; unlike
            // GetProgramQuestion, the options are not re-sorted here.
            var progQuestionList = GetRecordsWithChildren<ParticipantQuestions>(x => x.EventId == eventId);
            return progQuestionList;
        }
        public List<EvaluationQuestions> GetEvaluationQuestions(string evaluationQuestionIds)
        {
            if (string.IsNullOrWhiteSpace(evaluationQuestionIds))
            {
                return new List<EvaluationQuestions>();
            }

            // Parses a comma-separated id string such as "4,9" into [4, 9]. A non-numeric entry
            // throws, because nothing here catches it.
            var evaluationQuestionIdList = evaluationQuestionIds
                .Split(",")
                .Select(x => Convert.ToInt32(x))
                .ToList();

            if (!evaluationQuestionIdList.Any())
            {
                return new List<EvaluationQuestions>();
            }

            // Only questions whose Id is in the parsed list are returned, ordered by SortOrder
            // rather than by the order of the input ids.
            var evaluationQuestions = conn.Table<EvaluationQuestions>().Where(x => evaluationQuestionIdList.Contains(x.Id))
                .OrderBy(x => x.SortOrder).ToList();

            return evaluationQuestions;
        }

        public List<ProgramItems> GetProgramListWithoutChildrenForParticipantGroups(int eventId, string participantGroups)
        {
            lock (conn)
            {
                // Loads every item without children and applies the event filter and the sort in
                // memory, which is cheaper per row but reads the whole table.
                return FilterGroupHelper
                    .FilterListForParticipantGroups<ProgramItems>(GetRecordsWithOutChildren<ProgramItems>()
                    .Where(x => x.EventId == eventId)
                    .OrderBy(x => x.StartDate)
                    .ThenBy(x => x.Track)
                    .ThenBy(x => x.Title).ToList(), participantGroups);
            }
        }

        public List<ProgramItems> GetMyProgramListWithoutChildrenForParticipantGroups(int eventId, string participantGroups)
        {
            lock (conn)
            {
                // Same as the list above, limited to items the user has marked, again filtered in
                // memory after a full load without children.
                return FilterGroupHelper
                    .FilterListForParticipantGroups<ProgramItems>(GetRecordsWithOutChildren<ProgramItems>().Where(x => x.EventId == eventId && x.MyProgram == true)
                    .OrderBy(x => x.StartDate)
                    .ThenBy(x => x.Track)
                    .ThenBy(x => x.Title).ToList(), participantGroups);
            }
        }
        #endregion 
    }
}
