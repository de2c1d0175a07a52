/*
 * One row per eventid, holding a state guid, a polling interval in seconds and a last-modified
 * value kept as a string.
 */
using SQLite;

namespace RenleDex.Standard.Model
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
