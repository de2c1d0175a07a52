/*
 * Schedules and cancels per-programme reminder alarms with AlarmManager, each delivered as a
 * broadcast to AlarmReceiver, and keeps an in-memory flag per programme id. A reminder's
 * PendingIntent uses the programme item id as its request code, and each method builds its intent
 * for the same AlarmReceiver class. That is how the two cancel methods find the alarm AddReminder
 * set for an id. App and event ids come from secure storage, read by blocking on the returned
 * tasks.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.App;
using RenleDex.Standard.Model;

namespace EventApp.HelperClasses
{
    class RemindersHelperClass
    {
        /// <summary>
        /// Per-programme flag keyed by programme id. Ids that were never set read as false, and the
        /// flags live only in process memory.
        /// </summary>
        private static Dictionary<int, bool> mDictReminderInProgram = new Dictionary<int, bool>();
        /// <summary>
        /// Event id read by the latest AddReminder call and used for its time-zone checks.
        /// </summary>
        static int GlobleEventId;

        public static void AddReminder(Context ctx, int index, DateTime dateTime, string Title, int programItemId, string type)
        {
            // Any failure, whether from storage, resources or the alarm service, is caught and
            // dropped at the end. No alarm is set and the caller is not told.
            try
            {
                int appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                GlobleEventId = Core.HelperClasses.SecureStorageWrapper.GetEventId(appId).Result;
                // The notification id carried in the extras is one more than the caller's index;
                // index 0 gives id 1.
                int pendingId = index + 1;
                string title = ctx.Resources.GetString(Resource.String.nEventReminder);
                string message = ctx.Resources.GetString(Resource.String.nTheEvent) +
                            " " + Title +
                            " " + ctx.Resources.GetString(Resource.String.nIsAboutToStartn);

                Intent intent = new Intent(ctx, typeof(AlarmReceiver));
                intent.PutExtra("IndexId", pendingId);
                intent.PutExtra("ProgramId", programItemId);
                intent.PutExtra("ActivityType", "MyProgram");
                intent.PutExtra("Title", Title);
                intent.PutExtra("StartDate", dateTime.ToString());
                intent.PutExtra("message", message);
                intent.PutExtra("title", title);
                intent.PutExtra("id", pendingId);
                intent.PutExtra("type", type);
                intent.PutExtra("eventId", GlobleEventId);
                intent.PutExtra("appId", appId.ToString());

                //creating a pending intent, using the intent you create for sending a broadcast
                const PendingIntentFlags FLAG_IMMUTABLE = PendingIntentFlags.Immutable;
                const PendingIntentFlags FLAG_UPDATE_CURRENT = PendingIntentFlags.UpdateCurrent;
                const PendingIntentFlags RESULT_VALUE = FLAG_IMMUTABLE | FLAG_UPDATE_CURRENT;
                // Android matches PendingIntents by request code and intent, not by extras. A
                // second reminder for the same programme therefore replaces the first, and
                // UpdateCurrent refreshes its extras.
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(ctx, programItemId, intent, RESULT_VALUE);

                //Start timer for AlarmReceiver to be fired
                AlarmManager alarmManager = (AlarmManager)ctx.GetSystemService(Context.AlarmService);

                //Reminder time is 5 mint less then Event start time
                DateTime reminderDateTime = dateTime.AddMinutes(-5);
                // When programmes are not shown in local time and the event has a zone that
                // differs from the device's, the reminder time goes through GetLocalDateTime with
                // the event's IANA zone name.
                if (!Core.Utils.ShowProgramsInLocalTimeZone && Core.HelperClasses.TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId) && !Core.HelperClasses.TimeZoneHelper.IsEqualsToLocalTimeZone(GlobleEventId))
                    reminderDateTime = Core.HelperClasses.TimeZoneHelper.GetLocalDateTime(reminderDateTime,Core.HelperClasses.TimeZoneHelper.GetEventTimeIanaName(GlobleEventId));

                DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // AlarmManager takes milliseconds since the Unix epoch, so one second after the
                // epoch gives 1000. ToUniversalTime treats a DateTime of unspecified kind as local
                // time.
                TimeSpan javaTimeSpan = reminderDateTime.ToUniversalTime() - epochDateTime;
                long javaTimeStamp = (long)javaTimeSpan.TotalMilliseconds;

                //Wakeup Alarm Service Only If Reminder time is after curret time
                if (reminderDateTime > DateTime.Now)
                    alarmManager.Set(AlarmType.RtcWakeup, javaTimeStamp, pendingIntent);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds an equal PendingIntent, with the same receiver class and request code, so
        /// AlarmManager cancels the alarm AddReminder set for this programme.
        /// </summary>
        public static void CancelReminder(Context ctx, int ProgramItemId)
        {
            Intent intent1 = new Intent(ctx, typeof(AlarmReceiver));
            const PendingIntentFlags FLAG_IMMUTABLE = PendingIntentFlags.Immutable;
            const PendingIntentFlags FLAG_UPDATE_CURRENT = PendingIntentFlags.UpdateCurrent;
            const PendingIntentFlags RESULT_VALUE = FLAG_IMMUTABLE | FLAG_UPDATE_CURRENT;
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(ctx, ProgramItemId, intent1, RESULT_VALUE);
            AlarmManager alarmManager = (AlarmManager)ctx.GetSystemService(Context.AlarmService);
            alarmManager.Cancel(pendingIntent);
        }

        /// <summary>
        /// Cancels the alarm for every programme flagged MyProgram in the participant's
        /// group-filtered list. It uses the programme id as the request code, just as AddReminder
        /// does.
        /// </summary>
        public static void CancelAllReminder(Context ctx)
        {
            Intent intent1 = new Intent(ctx, typeof(AlarmReceiver));
            int appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            int eventId = Core.HelperClasses.SecureStorageWrapper.GetEventId(appId).Result;
            Participant participant = Core.HelperClasses.EventHelper.GetMyParticipantInfo();
            string groupsString = RenleDex.Standard.DB.ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantGroupsString( eventId,participant.Id).Result;
            var programs = RenleDex.Standard.DB.ProgramSQLClient.GetInstance(Util.DBManagerParams).GetMyProgramListWithParticipantGroups(eventId, groupsString);
            foreach (var p in programs)
            {
                if (p.MyProgram)
                {
                    PendingIntent pendingIntent = PendingIntent.GetBroadcast(ctx, p.Id, intent1, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
                    AlarmManager alarmManager = (AlarmManager)ctx.GetSystemService(Context.AlarmService);
                    alarmManager.Cancel(pendingIntent);
                }
            }
        }
        public static bool GetCameFromProgram(int ProgramId)
        {

            if (!mDictReminderInProgram.ContainsKey(ProgramId))
            {
                return false;
            }
            else
            {
                return mDictReminderInProgram[ProgramId];
            }
        }

        public static void SetCameFromReminder(int ProgramId, bool value)
        {
            if (mDictReminderInProgram.ContainsKey(ProgramId))
            {
                mDictReminderInProgram[ProgramId] = value;
            }
            else
            {
                mDictReminderInProgram.Add(ProgramId, value);

            }
        }
    }
}
