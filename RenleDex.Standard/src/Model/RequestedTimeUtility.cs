/*
 * Per-event sync timestamps kept in SQLite-net, one row per eventid. Instanstiate gives the six
 * *Datetime and *DateTime fields the same fixed starting date that the three Last*RequestTime
 * fields get from their initializers, so a fresh record holds one date in all nine; eventid stays
 * 0 until set.
 */
using System;
using SQLite;
using System.ComponentModel.DataAnnotations;

namespace RenleDex.Standard.Model
{
    public class RequestedTimeUtility
    {
        /// <summary>
        /// With the plain constructor those six fields stay at DateTime.MinValue instead, while the
        /// three Last*RequestTime fields get the fixed date either way.
        /// </summary>
        public static RequestedTimeUtility Instanstiate()
        {
            return new RequestedTimeUtility()
            {
                ProgramDatetime = new DateTime(2000, 1, 1),
                CustomCategoryDatetime = new DateTime(2000, 1, 1),
                NotificationDatetime = new DateTime(2000, 1, 1),
                ParticipantDateTime = new DateTime(2000, 1, 1),
                GamificationDateTime = new DateTime(2000, 1, 1),
                EventExtraInformationDateTime = new DateTime(2000, 1, 1),
            };
        }

        [PrimaryKey,Key]
        public int eventid { get; set; }
        /// <summary>
        /// NotNull makes SQLite-net create the column as NOT NULL, and the initializer gives it a
        /// value even when Instanstiate is not used.
        /// </summary>
        [NotNull]
        public DateTime LastProgramRequestTime { get; set; } = new DateTime(2000, 1, 1);
        public DateTime ProgramDatetime { get; set; }
        [NotNull]
        public DateTime LastCustomCategoryRequestTime { get; set; } = new DateTime(2000, 1, 1);
        public DateTime CustomCategoryDatetime { get; set; }

        [NotNull]
        public DateTime LastNotificationRequestTime { get; set; } = new DateTime(2000, 1, 1);
        public DateTime NotificationDatetime { get; set; }

        public DateTime ParticipantDateTime { get; set; }

        public DateTime GamificationDateTime { get; set; }
        public DateTime EventExtraInformationDateTime { get; set; }
    }
}
