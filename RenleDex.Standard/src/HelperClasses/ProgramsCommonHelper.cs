/*
 * Static helpers for the program screens. Two methods load question records for an event from an
 * IProgramClient store and narrow them to a caller-supplied list of IDs. FormatTags squeezes a tag
 * list into a short label, and three date helpers build display strings from a start and end time.
 * No state is shared between calls. The query and tag methods catch any exception, log it to the
 * console and return what they had built, so a failed question load yields an empty list.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.DBInterface;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.HelperClasses
{
    public class ProgramsCommonHelper
    {
        /// <summary>
        /// Loads every participant question for the event, then keeps those whose id, as a string,
        /// appears in PQIDsList. IDs with no matching record are left out, and null or empty input
        /// returns an empty list.
        /// </summary>
        public static async Task<List<ParticipantQuestions>> GetProgramQuestionsForProgram(
           List<String> PQIDsList, int eventId, IProgramClient DBCLient)
        {
           var programQuestionsList = new List<ParticipantQuestions>();
            try
            {
                if (PQIDsList != null && PQIDsList.Count > 0)
                {
                    var programQuestionsData = (await DBCLient.GetRecords<ParticipantQuestions>((x) => x.EventId == eventId,
                    ConstantsHelper.ParticipantQuestionsStoreName)).Where<ParticipantQuestions>(ques =>
                    {
                        return PQIDsList.Contains(ques.id.ToString());
                    });
                    // If any entry is not a valid integer, int.Parse throws FormatException before
                    // programQuestionsList is filled, so the catch returns an empty list.
                    List<int> PQIDsListInts = PQIDsList.Select(int.Parse).ToList();
                   programQuestionsList = programQuestionsData.ToList();
                   // Sorts by position in the caller's list, not by id: with PQIDsList ["7","3"],
                   // question 7 comes before question 3. IndexOf finds only the first copy, so a
                   // duplicated ID takes its earliest position.
                   programQuestionsList = programQuestionsList.OrderBy(p => PQIDsListInts.IndexOf(p.id)).ToList();
                }
               
            }
            catch (Exception ex)
            {

                Console.WriteLine("Error in ProgramsCommonHelper,GetProgramQuestionsForProgram: " + ex.Message);
            }
            return programQuestionsList;
        }

        /// <summary>
        /// Loads and filters evaluation questions like GetProgramQuestionsForProgram, including the
        /// empty result on null, empty or unparsable input.
        /// </summary>
        public static async Task<List<EvaluationQuestions>> GetEvaluationQuestionnsForProgram(List<string> evaluationIds,
             int eventId, IProgramClient DBCLient)
        {
            var evaluationQuestionsList = new List<EvaluationQuestions>();
            try
            {
                if (evaluationIds != null && evaluationIds.Count > 0)
                {
                    var evaluationQuestionsData = (await DBCLient.GetRecords<EvaluationQuestions>((x) => x.EventId == eventId,
                 ConstantsHelper.EvaluationQuestionsStoreName)).Where<EvaluationQuestions>(ques =>
                 {
                     return evaluationIds.Contains(ques.Id.ToString());
                 });
                    var EvaluationQuestionsListInts = evaluationIds.Select(int.Parse).ToList();
                    evaluationQuestionsList = evaluationQuestionsData.ToList();
                    // Unlike program questions, these are ordered by their stored SortOrder, not
                    // by their position in evaluationIds.
                    evaluationQuestionsList = evaluationQuestionsList.OrderBy(x => x.SortOrder).ToList();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in ProgramsCommonHelper,GetEvaluationQuestionnsForProgram: " + ex.Message);
            }
            return evaluationQuestionsList;
        }

        /// <summary>
        /// Adds tags while their combined length stays under 12 characters, then appends "+ N" for
        /// the tags left over. Null or empty input returns an empty string. If a tag throws,
        /// whatever was built so far is returned.
        /// </summary>
        public static string FormatTags(List<string> tags)
        {
            string formattedTags = string.Empty;
            int tagsLength = 0;
            int tagsCount = 0;
            try
            {
                if (tags != null && tags.Any())
                {
                    var totalcount = tags.Count;
                    foreach (var thisTag in tags)
                    {
                        if (tagsLength + thisTag.Length < 12)
                        {
                            tagsLength += thisTag.Length;

                            formattedTags += thisTag + ", ";
                        }
                        else
                        {
                            // A first tag longer than 12 characters becomes its first 8 characters
                            // plus "...". A lone tag of exactly 12 characters is truncated the
                            // same way by the next branch.
                            if (thisTag.Length > 12 && tagsLength == 0)
                            {
                                formattedTags = (thisTag.Substring(0, 8) + "...");
                                tagsLength += formattedTags.Length;
                            }
                            else
                          if (totalcount == 1 && thisTag.Length > 11)
                            {
                                formattedTags = (thisTag.Substring(0, 8) + "...");
                                tagsLength += formattedTags.Length;
                            }

                            else if (formattedTags.IndexOf("+") < 0)
                            {

                                // Example with ["art","music","science"]: art (3) and music
                                // (3+5=8) fit, science pushes the total to 15, so "+ " and 3−2=1
                                // are appended and the loop stops.
                                formattedTags = (formattedTags +
                                    "+ " + (totalcount - tagsCount));
                                break;
                            }
                        }
                        tagsCount++;
                    }
                    // Removes only the last comma and keeps the space after it, so the example
                    // above ends as "art, music + 1".
                    tagsCount = formattedTags.LastIndexOf(',');
                    if (tagsCount > 0)
                    {
                        formattedTags = formattedTags.Substring(0, tagsCount) + formattedTags.Substring(tagsCount + 1);

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in ProgramsCommonHelper,FormatTags: " + ex.Message);
            }
            return formattedTags;
        }

        /// <summary>
        /// Skips the first two tags and joins the rest with " , ". With fewer than two tags the
        /// count passed to GetRange is negative, and it throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetAdditionalTagsString(List<string> tags)
        {
           return string.Join(" , ", tags.GetRange(2, tags.Count - 2));
        }

        public static string GetFormattedProgramDetailDate(DateTime startDate, DateTime endDate, bool hideEndTimeDuration)
        {
            if (string.IsNullOrEmpty(endDate.ToString()))
                endDate = DateTime.MinValue;

            string h = "";
            string endDayName = "";
            string endMonth = "";

            DateTime sDate = Convert.ToDateTime(startDate, CultureInfo.InvariantCulture);
            DateTime eDate = Convert.ToDateTime(endDate, CultureInfo.InvariantCulture);

            string startDayName = sDate.ToString("dddd");
            string startMonth = sDate.ToString("MMMM");

            endDayName = eDate.ToString("dddd");
            endMonth = eDate.ToString("MMMM");

            // An end date in year 1, such as DateTime.MinValue, means there is no end. Only then
            // is the start time put before the day name, month and "dd, yyyy". In every other case
            // the same date-only string is produced, whatever hideEndTimeDuration is.
            if(eDate.Year == 1)
            {
                //Show only start day time and start date.
                h = sDate.ToShortTimeString() + " " + startDayName + ", " + startMonth + " " + sDate.ToString("dd, yyyy");
            }
            else if (hideEndTimeDuration)
            {
                h = startDayName + ", " + startMonth + " " + sDate.ToString("dd, yyyy");
            }
            else
            {
                h = startDayName + ", " + startMonth + " " + sDate.ToString("dd, yyyy");
            }

            return h;
        }

        public static string GetFormattedProgramDetailTime(DateTime startDate, DateTime endDate, bool hideEndTimeDuration)
        {
            if (string.IsNullOrEmpty(endDate.ToString()))
                endDate = DateTime.MinValue;

            string h = "";
            string endDayName = "";
            string endMonth = "";

            DateTime sDate = Convert.ToDateTime(startDate, CultureInfo.InvariantCulture);
            DateTime eDate = Convert.ToDateTime(endDate, CultureInfo.InvariantCulture);

            string startDayName = sDate.ToString("dddd");
            string startMonth = sDate.ToString("MMMM");

            endDayName = eDate.ToString("dddd");
            endMonth = eDate.ToString("MMMM");

            // Without an end date this returns the full start time and date. With
            // hideEndTimeDuration set it returns only the start time, and otherwise a "start -
            // end" time range.
            if (eDate.Year == 1)
            {   

                    h = sDate.ToShortTimeString() + " " + startDayName + ", " + startMonth + " " + sDate.ToString("dd, yyyy");
            }
            else if (hideEndTimeDuration)
            {   
                    h = sDate.ToShortTimeString();
            }
            else
            {
                h = sDate.ToShortTimeString() + " - " + eDate.ToShortTimeString();
            }

            return h;
        }

        public static string GetFormattedStreamDateTime(DateTime startDate, DateTime endDate)
        {
            CultureInfo currentcultureinfo = CultureInfo.CurrentCulture;

            if (string.IsNullOrEmpty(endDate.ToString()))
                endDate = DateTime.MinValue;

            string formatteddate = "";
           
            DateTime sDate = Convert.ToDateTime(startDate, currentcultureinfo);
            DateTime eDate = Convert.ToDateTime(endDate, currentcultureinfo);

            
            // Without an end date, or when the event spans several days, this returns the start
            // date and time in current-culture short formats. When start and end fall on the same
            // calendar day it returns only the start time.
            if (eDate.Year == 1)
            {
                
                formatteddate =  sDate.ToShortDateString() + " " + sDate.ToShortTimeString();
            }           
            else if(sDate.Date == eDate.Date)
            { 
                formatteddate = sDate.ToShortTimeString();
            }
            else
            {
                formatteddate = sDate.ToShortDateString() + " "  + sDate.ToShortTimeString();
            }
            

            return formatteddate;
        }
    }
}
