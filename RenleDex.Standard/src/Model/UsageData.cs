/*
 * A usage event stored locally with an auto-increment id, plus a container that groups a list of
 * these events.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class UsageData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int AppId { get; set; }
        public string Type { get; set; }
        public string Action { get; set; }
        public string ItemId { get; set; }
        public string Auth { get; set; }
        public DateTime DateTimeUtc { get; set; }
    }

    public class UsageDataContainer
    {
        /// <summary>
        /// A public field rather than a property; Json.NET serializes public fields too.
        /// </summary>
        public List<UsageData> UsageData;
    }
}
