/*
 * Filters group selection questions down to those a participant can still answer: not expired, not
 * answered, and with at least one option that still has seats. The first method also changes the
 * items it receives, flagging fully booked questions and trimming milliseconds from their update
 * times before filtering.
 */
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public class GroupSelectionHelper
    {
        /// <summary>
        /// This funciont returns all available GroupSelection Questions
        /// </summary>
        /// <param name="response">List Of GroupSelections</param>
        /// <param name="groupSelectionLastModifiedDate">DateTime?</param>
        /// <returns>List Of GroupSelections</returns>
        public static List<GroupSelections> GetAvailableGroupSelectionQuestions(List<GroupSelections> response, DateTime? groupSelectionLastModifiedDate)
        {
            foreach (var item in response)
            {
                if (item.GroupSelectionOptions?.Any() == true)
                {
                    // A question is disabled only when every option is seat-limited with no seats
                    // left; a null or empty option list skips this block, so such a question stays
                    // enabled.
                    if (item.GroupSelectionOptions.Where(x => x.IsLimitSeat && x.SeatsLeft <= 0).ToList().Count == item.GroupSelectionOptions.Count)
                    {
                        item.AllOptionsIsDisable = true;
                    }

                    if (item.LastUpdatedUTC != null)
                    {
                        // Drops the millisecond part so the update time compares with
                        // groupSelectionLastModifiedDate at whole-second resolution; example:
                        // 10:15:30.250 becomes 10:15:30.000.
                        double milliseconds = item.LastUpdatedUTC?.Millisecond ?? 0;
                        item.LastUpdatedUTC = item.LastUpdatedUTC?.AddMilliseconds(-milliseconds) ?? null;
                    }
                }
            }

            if (groupSelectionLastModifiedDate != null)
            {
                // With a last-modified date only questions updated strictly after it are returned,
                // and the skipped flag is not checked here, unlike the branch below.
                return response.Where(x => x.LastUpdatedUTC > groupSelectionLastModifiedDate && !x.AllOptionsIsDisable && x.AnswredOptionId == 0 && (x.AvailableTillUTC == null || x.AvailableTillUTC > DateTime.UtcNow))?.ToList();
            }

            return response.Where(x => !x.AllOptionsIsDisable && !x.IsSkippedQuestion && x.AnswredOptionId == 0 && (x.AvailableTillUTC == null || x.AvailableTillUTC > DateTime.UtcNow)).ToList();
        }


        public static List<GroupSelections> GetAvailableGroupSelectionsQuestions(List<GroupSelections> response, AuthDetails authDetails)
        {
            // Null or empty input returns null rather than an empty list, so callers must check
            // for null.
            if (response != null && response.Count() > 0)
            {
                // The newest LastUpdatedUTC across all questions bounds the update window in the
                // filter below. A question whose option list is empty is excluded, because All
                // over no options is true.
                DateTime? lastUpdatedUtcGroups =
                    response.OrderByDescending(g => g.LastUpdatedUTC).FirstOrDefault().LastUpdatedUTC;
                // Question is available when the last updated utc updated time stamp From backend is greater than local updated time stamp
                // Or the question has not been visited by the user
                // Question consists of atleast one option that has not been selected by any participant
                return response.Where(x => (x.AvailableTillUTC == null || x.AvailableTillUTC > DateTime.UtcNow) &&
                   (authDetails.GroupSelectionsLastUpdatedUtc == null ||
                   (x.LastUpdatedUTC > authDetails.GroupSelectionsLastUpdatedUtc &&
                   x.LastUpdatedUTC <= lastUpdatedUtcGroups) || !x.IsQuestionVisited) && x.AnswredOptionId == 0 &&
                   (x.GroupSelectionOptions.All(option => option.SeatsLeft == 0 && option.IsLimitSeat) == false)).ToList();
            }

            return null;
        }
    }
}
