/*
 * Reads participant data for one event from the database through the generic record helpers
 * inherited from RenleDexSQLClient, and hands out one shared instance through GetInstance.
 * Participant lists are built in two steps: ParticipantEventRelation rows give the participant ids
 * of the event, then participants with those ids and a non-empty first name are loaded. Lists are
 * usually sorted by first name, then last name. The synchronous methods lock the inherited conn
 * and block on the async helpers with Result.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.DB.IndexedDB;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using System.Linq.Expressions;
using Microsoft.IdentityModel.Tokens;
using System.Text;

namespace RenleDex.Standard.DB
{
    public class ParticipantSQLClient : RenleDexSQLClient, IParticipantClient
    {
        /// <summary>
        /// Cached instance that GetInstance returns. It is rebuilt whenever conn is null.
        /// </summary>
        private static ParticipantSQLClient _participantInstance;

        private ParticipantSQLClient(DBManagerParams dbParams)
         : base(dbParams)
        {
        }

        public static ParticipantSQLClient GetInstance(DBManagerParams dbParams)
        {
            try
            {
                // A new client is built when none exists or the inherited connection is null.
                // Otherwise the cached one is returned and dbParams is ignored.
                if (_participantInstance == null || conn == null)
                {
                    _participantInstance = new ParticipantSQLClient(dbParams);
                }
            }
            catch (Exception ex)
            {
                // A failed construction is only printed, and the previous instance, which may be
                // null, is returned.
                ex.Print();
            }
            return _participantInstance;
        }

        public async Task<List<Interest>> GetAllInterests(int eventId)
        {
            return await GetRecords<Interest>(x => x.EventId == eventId);
        }

        public async Task<List<ParticipantInterest>> GetParticipantInterests(int participantId, int eventId)
        {
            
           try
            {
                return await GetRecords<ParticipantInterest>(x => x.ParticipantId == participantId && x.EventId == eventId);
            }
            catch(Exception ex)
            {
                ex.Print();
                // A failed query yields an empty list instead of an exception.
                return new List<ParticipantInterest>();
            }
        }

        /// <summary>
        /// Filters Participant rows by their own EventId rather than by relation rows.
        /// Whitespace-only first names are removed after loading, and a null result is returned
        /// unchanged.
        /// </summary>
        public async Task<List<Participant>> GetParticipants_OLD(int eventId, bool isFavourite = false)
        {
            Expression<Func<Participant, bool>> query;
            if (isFavourite)
            {
                query = x => x.EventId == eventId && x.IsFavorite == true;
            }
            else
            {
                query = x => x.EventId == eventId;
            }
            List<Participant> participants = await GetRecords<Participant>(query);
            if (participants != null)
            {
                participants.RemoveAll(x => string.IsNullOrWhiteSpace(x.FirstName));
                return participants.OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ToList();
            }
            return participants;
        }

        public async Task<List<Participant>> GetParticipants(int eventId, bool isFavourite = false)
        {
            // Event membership comes from relation rows. With no such rows the result is an empty
            // list.
            var pEventRelData = await GetRecords<ParticipantEventRelation>(x => x.EventId == eventId);
            if (pEventRelData != null && pEventRelData.Count > 0)
            {
                List<int> allEventParticipantIds = pEventRelData.Select(x => x.ParticipantId).ToList();
                Expression<Func<Participant, bool>> query;
                if (isFavourite)
                {
                    // Null or empty first names are excluded inside the query. Unlike
                    // GetParticipants_OLD, whitespace-only names pass.
                    query = x => allEventParticipantIds.Contains(x.Id) && x.FirstName != null && x.FirstName != "" && x.IsFavorite == true;
                }
                else
                {
                    query = x => allEventParticipantIds.Contains(x.Id) && x.FirstName != null && x.FirstName != "";
                }
                var participants = await GetRecords<Participant>(query);
               return participants.OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ToList();
            }
            return new List<Participant>();
        }

        public List<Participant> GetParticipantsByInterests(int eventId, string interests)
        {
            lock (conn)
            {
                if (interests == null)
                {
                    interests = string.Empty;
                }
                // Input is comma-separated. A null input becomes an empty string, which splits
                // into one empty item.
                var allInterests = interests.Split(',').ToList();
                StringBuilder replacedInterests = new StringBuilder();

                for (int i = 0; i < allInterests.Count; i++)
                {
                    // An item of two or more characters is treated as wrapped in quotes, and
                    // apostrophes between its first and last character are doubled. For example,
                    // 'O'Neil' becomes 'O''Neil'. Items with no inner apostrophe are left as they
                    // are.
                    if (allInterests[i].Length >= 2 && allInterests[i].Substring(1, allInterests[i].Length - 2).Contains("'"))
                    {
                        allInterests[i] = ("'" + allInterests[i].Substring(1, allInterests[i].Length - 2).Replace("'", "''") + "'");
                    }
                }
                var formattedInterests = allInterests.ToList();
                // A comma is appended after every item whose text differs from the final item, so
                // the items are rejoined without a trailing comma.
                string lastInterest = formattedInterests.Last();
                foreach (var interest in formattedInterests)
                {
                    replacedInterests.Append(interest);
                    if (interest != lastInterest)
                    {
                        replacedInterests.Append(",");
                    }
                }
                interests = replacedInterests.ToString();

                var allEventParticipantInterests = GetAllParticipantInterests(eventId).Result;

                if (allEventParticipantInterests != null && allEventParticipantInterests.Any())
                {
                    // Matching is a substring test on the whole joined string, not a per-item
                    // comparison. A Title such as Art matches when the string holds 'Artificial'.
                    // Each participant id is kept once.
                    var filteredParticipantIds = allEventParticipantInterests.Where(i => interests.Contains(i.Title)).Select(x => x.ParticipantId).Distinct();
                    // Returns participants with matching ids and a non-empty first name, without
                    // sorting.
                    return GetRecords<Participant>(x => filteredParticipantIds.Contains(x.Id) && x.FirstName != string.Empty && x.FirstName != null).Result;
                }
                return new List<Participant>();
            }
        }

        public void UpdateParticipantInfo(Participant participant)
        {
            UpdateRecord(participant);
        }

        public List<Participant> GetParticipantsByChar(string character, int eventId)
        {
            lock (conn)
            {
                // Reuses GetParticipants, so every first name here is non-null and non-empty. The
                // prefix test ignores case, and the result is sorted again.
                var participants = GetParticipants(eventId).Result;
                if (participants != null && participants.Any())
                {
                    return participants.Where(x => x.FirstName.StartsWith(character, StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ToList();
                }
                return new List<Participant>();
            }
        }

        public Participant GetParticipantInfo(int participantId)
        {
            // Looks up one participant by Id.
            return GetRecord<Participant>(x => x.Id == participantId);
        }

        public async Task<List<ParticipantInterest>> GetAllParticipantInterests(int eventId)
        {
            return await GetRecords<ParticipantInterest>(x => x.EventId == eventId);
        }

        public async Task<string> GetParticipantGroupsString(int eventId, int participantId)
        {
            List<ParticipantGroup> groups = await GetRecords<ParticipantGroup>(x => x.EventId == eventId && x.ParticipantId == participantId);
            if (groups != null && groups.Any())
            {
                // Group names are joined with semicolons. An empty string is returned when the
                // participant has no groups in the event.
                return string.Join(";", groups.Select(x => x.Name));
            }
            return string.Empty;
        }

        public int GetFavoriteParticipantsCount(int eventId)
        {
            // Relation rows are read through GetRecordsWithOutChildren. The count uses the same
            // filter as the favourite branch of GetParticipants, and is 0 when the event has no
            // relation rows.
            var lstPEventRelData = GetRecordsWithOutChildren<ParticipantEventRelation>(x => x.EventId == eventId);

            if (lstPEventRelData != null && lstPEventRelData.Count > 0)
            {
                var allEventParticipantIds = lstPEventRelData.Select(x => x.ParticipantId);
                Expression<Func<Participant, bool>> query;
                query = x => allEventParticipantIds.Contains(x.Id) && x.FirstName != null && x.FirstName != "" && x.IsFavorite == true;
                return GetRecordsCount<Participant>(query);
            }
            return 0;
        }
    }
}
