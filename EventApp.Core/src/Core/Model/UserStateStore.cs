/*
 * One row per event, keyed by eventid, holding a state id, a polling interval in seconds and a
 * last-modified value.
 */
using SQLite;

namespace EventApp.Core.Model
{
    public class UserStateStore
    {
        [PrimaryKey]
        public int eventid { get; set; }

        public string StateGuid { get; set; }

        public int StatePollingIntervalInSeconds { get; set; }

        public string LastModified { get; set; }


    }
}
