/*
 * Decides group visibility from semicolon-separated group strings: one method keeps list items
 * whose groups overlap a participant's groups, the other reports which groups two such strings
 * share. Group names are compared exactly, with no trimming or case folding.
 */
using RenleDex.Standard.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public class FilterGroupHelper
    {
        /// <summary>
        ///  This function filters out items based on participant's group
        ///  e.g Newsfeed items under some group.
        ///  Items under group are not visible to other participants who don't belong to any of the group.
        /// </summary>
        /// <param name="list">List</param>
        /// <param name="participantGroups">string</param>
        /// <returns>List</returns>
        public static List<T> FilterListForParticipantGroups<T>(List<T> list, string participantGroups)
        where T : FilterGroups
        {
            if (participantGroups == null)
            {
                participantGroups = string.Empty;
            }

            var groups = participantGroups.Split(';').ToList();
            // The empty group is always added, so items whose group string is empty, or has an
            // empty segment such as a trailing ';', stay visible to everyone; a null
            // participantGroups therefore sees only those items.
            if (!groups.Contains(string.Empty))
            {
                groups.Add(string.Empty);
            }

            // Example: participant "A;B" gives {"A","B",""}; an item with "" or "B;C" is kept, one
            // with "C" is dropped. Every item's ParticipantstringGroups must be non-null, since
            // Split is called on it.
            var returnList = list.Where(x => x.ParticipantstringGroups.Split(";").ToList().Intersect(groups)?.Any() == true).ToList();
            return returnList;
        }

        public static IntersectedGroupResult GetIntersectedGroups(string itemGroups, string myGroups)
        {
            IntersectedGroupResult result = new IntersectedGroupResult();
            if (string.IsNullOrEmpty(itemGroups) || string.IsNullOrEmpty(myGroups))
            {
                return result;
            }

            var itemGroupsArray = itemGroups.Split(";");
            if (itemGroupsArray.Length == 0)
            {
                return result;
            }

            var myGroupsArray = myGroups.Split(";");
            if (myGroupsArray.Length == 0)
            {
                return result;
            }

            // Example: "A;B" and "B;C" give Success true with Groups ["B"]; null or empty input,
            // or no shared name, returns the default result untouched.
            var intersectedGroups = itemGroupsArray.Intersect(myGroupsArray).ToArray();
            if (intersectedGroups.Length == 0)
            {
                return result;
            }

            result.Success = true;
            result.Groups = intersectedGroups;
            return result;
        }
    }
}
