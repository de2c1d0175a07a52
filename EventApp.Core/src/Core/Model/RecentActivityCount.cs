/*
 * One stored counter with a timestamp and read flag, keyed by a supplied Id.
 */
using System;
using SQLite;

namespace EventApp.Core.Model
{
    public class RecentActivityCount

    {
        [PrimaryKey]
        public int Id { get; set; }

        public int Count { get; set; }

        public DateTime TimeStamp { get; set; }

        public bool IsRead { get; set; }




    }
}
