/*
 * Manages per-event group-selection questions and their answer options, recording which option was
 * picked and whether a question was skipped. Reads call the base GetRecords with a store name,
 * block on Result and sort by SortOrder. Writes fetch a question, change one field and write the
 * whole record back with InsertOrReplaceRecordWithChildren. All of it goes through the single
 * shared connection, and the instance is rebuilt whenever that connection is null.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.DB
{
    public class GroupSelectionSQLClient : RenleDexSQLClient
    {
        /// <summary>
        /// This is the single instance of this client. GetInstance replaces it when it is null or
        /// the shared connection has been closed.
        /// </summary>
        private static GroupSelectionSQLClient _groupSelectionInstance;
        private GroupSelectionSQLClient(DBManagerParams dParams) : base(dParams)
        {

        }
        public static GroupSelectionSQLClient GetInstance(DBManagerParams dbParams)
        {
            try
            {
                if (_groupSelectionInstance == null || conn == null)
                {
                    _groupSelectionInstance = new GroupSelectionSQLClient(dbParams);
                }
            }
            catch (Exception e)
            {
                e.Print();
            }

            return _groupSelectionInstance;
        }

        public List<GroupSelections> GetGroupSelectionQuestions(int eventId)
        {
            // Result returns at once, because the base GetRecords does its work synchronously and
            // returns a completed task.
            var groupSelectionQuestions = GetRecords<GroupSelections>(x => x.EventId == eventId, ConstantsHelper.GroupSelectionQuestionStoreName).Result;
            if (groupSelectionQuestions != null)
            {
                groupSelectionQuestions = groupSelectionQuestions.OrderBy(x => x.SortOrder).ToList();
            }
            return groupSelectionQuestions;

        }
        public List<GroupSelectionOptions> GetGroupSelectionOptions(int questionId)
        {
            // Options flagged IsDeleted are left out, so a deleted option never appears even if it
            // is still stored.
            var groupSelectionOptions = GetRecords<GroupSelectionOptions>(x => x.GroupSelectionId == questionId && x.IsDeleted == false, ConstantsHelper.GroupSelectionOptionStoreName).Result;
            if (groupSelectionOptions != null)
            {
                groupSelectionOptions = groupSelectionOptions.OrderBy(x => x.SortOrder).ToList();
            }
            return groupSelectionOptions;
        }
        public void UpdateIsOptionSelected(int questionId, int selectedOptionId)
        {
            var groupQuestion = GetRecord<GroupSelections>(x => x.Id == questionId, ConstantsHelper.GroupSelectionQuestionStoreName);
            if (groupQuestion != null)
            {
                // An AnswredOptionId of 0 means unanswered, both in the unanswered-question query
                // and in the skip logic below.
                groupQuestion.AnswredOptionId = selectedOptionId;
                // Replacing writes the whole question row and its children, not only the changed
                // field. An unknown questionId changes nothing.
                InsertOrReplaceRecordWithChildren<GroupSelections>(groupQuestion);
            }
        }
        public GroupSelectionOptions GetQuestionOption(int answredOptionId)
        {
            var groupQuestion = GetRecord<GroupSelectionOptions>(x => x.Id == answredOptionId, ConstantsHelper.GroupSelectionOptionStoreName);
            return groupQuestion;
        }
        public GroupSelections GetGroupSelectionQuestion(int eventId, int questionId)
        {
            var groupSelectionQuestion = GetRecord<GroupSelections>(x => x.Id == questionId && x.EventId == eventId, ConstantsHelper.GroupSelectionQuestionStoreName);
            return groupSelectionQuestion;
        }
        public List<GroupSelections> GetUnAnswredGroupSelectionQuestions(int eventId)
        {
            // A question counts as pending when it is not skipped, still has answer 0, and has
            // either no deadline or one strictly later than now. With AvailableTillUTC at 10:00
            // UTC it is included at 09:59 and excluded from 10:00 on.
            var groupSelectionQuestions = GetRecords<GroupSelections>(x => x.EventId == eventId && x.IsSkippedQuestion == false && (x.AvailableTillUTC == null || (x.AvailableTillUTC != null && x.AvailableTillUTC > DateTime.UtcNow)) && x.AnswredOptionId == 0, ConstantsHelper.GroupSelectionQuestionStoreName).Result;
            if (groupSelectionQuestions != null)
            {
                groupSelectionQuestions = groupSelectionQuestions.OrderBy(x => x.SortOrder).ToList();
            }
            return groupSelectionQuestions;

        }
        public void UpdateIsSkippedQuestion(int groupSelectionId)
        {
            var groupQuesstion = GetRecord<GroupSelections>(x => x.Id == groupSelectionId);
            if (groupQuesstion != null)
            {
                // For a required question the skip flag simply mirrors whether it is still
                // unanswered.
                if (groupQuesstion.IsRequired == true)
                {
                    if (groupQuesstion.AnswredOptionId != 0)
                    {
                        groupQuesstion.IsSkippedQuestion = false;
                    }
                    else
                    {
                        groupQuesstion.IsSkippedQuestion = true;
                    }
                }
                else
                {
                    // For an optional question the flag is set unless it was already skipped and
                    // has an answer. Skipped with answer 5 becomes false, not skipped with answer
                    // 5 becomes true, and any question with answer 0 becomes true.
                    if (groupQuesstion.IsSkippedQuestion == false || groupQuesstion.AnswredOptionId == 0)
                    {
                        groupQuesstion.IsSkippedQuestion = true;
                    }
                    else
                    {
                        groupQuesstion.IsSkippedQuestion = false;
                    }
                }
                // The write happens only when the question was found, so an unknown id leaves the
                // store untouched.
                InsertOrReplaceRecordWithChildren<GroupSelections>(groupQuesstion);
            }

        }
    }
}
