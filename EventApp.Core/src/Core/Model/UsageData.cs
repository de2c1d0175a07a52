/*
 * Usage records kept in a local table and sent as JSON, with Id and Auth left out of the JSON. The
 * container holds records beside an array of ids, and both classes are internal.
 */
using System;
using EventApp.Core.HelperClasses;
using Newtonsoft.Json;
using SQLite;

namespace EventApp.Core.Model
{
    class UsageData
    {
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int Id { get; set; }

        public int AppId { get; set; }

        public string Type { get; set; }

        public string Action { get; set; }

        public string ItemId { get; set; }

        [JsonIgnore]
        public string Auth { get; set; }

        public DateTime DateTimeUtc { get; set; }
    }

    class UsageDataContainer
    {
        public UsageData[] UsageData;
        public int[] Ids;
    }
}
