/*
 * SQLite row that holds an activity count with its timestamp and a read flag.
 */
using SQLite;
using System;

namespace RenleDex.Standard.Model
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
