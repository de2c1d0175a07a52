/*
 * Serves participant and interest data for an event from the local stores. Participant lists leave
 * out records with no usable first name and are sorted by name. A favourite flag is changed by
 * reading the record, setting the flag and writing the whole record back. The constructor uses the
 * same set-up pattern as the other DB clients.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System.Collections.Generic;

namespace RenleDex.Standard.DB
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class ParticipantDBClient : RenleDexDBRepo, IParticipantClient
    {        
        public ParticipantDBClient(DBManagerParams dbParams) : base(dbParams)
        {
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    var migration = new MigrationOperation(DBParams);
                    DbManager = migration.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }
        public async Task<List<Participant>> GetAllParticipants(int eventId)
        {
            // Records whose `FirstName` is null, empty or only whitespace are dropped before
            // sorting.
            var response = await GetRecords<Participant>(x => x.EventId == eventId && !string.IsNullOrWhiteSpace(x.FirstName), ConstantsHelper.ParticipantStoreName);

            // The default string comparer is used, which is culture-sensitive. Two participants
            // both named "Ann" are then ordered by `LastName`.
            return response.OrderBy(x => x.FirstName).ThenBy(x=>x.LastName).ToList();
        }

        public async Task MarkParticipantAsFavorite(int participantId, bool isFavourite)
        {
            var participant = await GetRecordById<Participant>(participantId, ConstantsHelper.ParticipantStoreName);
            // The whole record is written back, so any other fields read here are stored again as
            // they were.
            participant.IsFavorite = isFavourite;
            UpdateRecord(participant, ConstantsHelper.ParticipantStoreName);
        }
        
        public async Task<List<Interest>> GetInterests(int eventId)
        {
            return await GetRecords<Interest>(x => x.EventId == eventId, ConstantsHelper.InterestStoreName);
        }
        /// <summary>
        /// Returns the new, empty `Participant` if the lookup throws; otherwise it returns whatever
        /// the lookup gave.
        /// </summary>
        public async Task<Participant> GetMyParticipantInfo(int participantId)
        {
            Participant participant = new Participant();
            try
            {
                participant = await GetRecordById<Participant>(participantId,ConstantsHelper.ParticipantStoreName);
            }
            catch (Exception)
            {

            }
            return participant;
        }
    }
}
