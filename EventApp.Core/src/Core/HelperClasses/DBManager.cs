/*
 * Looks up the signed-in participant: it reads the app id and then the participant id from secure
 * storage, blocking on each read, and returns null if either is missing.
 */
using EventApp.Core.Interfaces;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses;

public class DBManager : IDBManager
{
    public Participant GetMyInfo()
    {
        int? currentApplicationId = SecureStorageWrapper.GetCurrentAppId().Result;
        if (currentApplicationId == null)
        {
            return null;
        }

        int? participantId = SecureStorageWrapper.GetParticipantId(currentApplicationId.Value).Result;
        if (participantId == null)
        {
            return null;
        }

        // Loads the participant record through the SQL client, built with DBFactory's connection
        // parameters.
        return ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).GetParticipantInfo(participantId.Value);
    }
}
