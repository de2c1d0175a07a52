/*
 * Indexed DB client for chat channel participants. When an app code is given, the constructor
 * stores the parameters and JS runtime, and it builds the latest database manager through a
 * migration operation only if no manager exists yet.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;

namespace RenleDex.Standard.DB.IndexedDB
{
    public class ChatChannelDBClient : RenleDexDBRepo, IParticipantClient
    {
        public ChatChannelDBClient(DBManagerParams dbParams) : base(dbParams)
        {
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    var dbChangeOperation = new MigrationOperation(DBParams);
                    DbManager = dbChangeOperation.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }
    }
}
