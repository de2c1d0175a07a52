/*
 * Reschedules reminders for the user's future program items after the device time or time zone
 * changes, or the exact-alarm permission state changes. OnReceive filters the broadcast, then
 * AddReminderToMyProgram walks every installed app in launcher mode, pointing the shared database
 * file at each app before RescheduleAppReminders reads that app's event and items, and finally
 * points it back at the current app.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System.Linq;
using AndroidX.Core.App;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using System;
using RenleDex.Standard.Model;
using AndroidX.Core.Content;
using EventApp.HelperClasses;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.DB;
using System.Collections.Generic;
using EventApp.Core.HelperClasses;
using EventApp.Core;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;

namespace EventApp
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[]
    {
        AlarmManager.ActionScheduleExactAlarmPermissionStateChanged,
        Intent.ActionTimeSet,
        Intent.ActionTimezoneChanged,
        Intent.ActionTimeTick
    })]

    public class TimeChangedReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;
            // Time-tick broadcasts pass the intent filter but are ignored here.
            if (action.Equals(Intent.ActionTimeSet) || action.Equals(Intent.ActionTimezoneChanged) || action.Equals(AlarmManager.ActionScheduleExactAlarmPermissionStateChanged))
            {
                AddReminderToMyProgram(context);
            }
        }
        
        public void AddReminderToMyProgram(Context ctx)
        {
            // Exceptions are swallowed, so a failure in one app also skips the apps after it.
            try
            {
                if (Core.Utils.IsLauncherApp())
                {
                    LauncherSQLClient LauncherSQLClient = LauncherSQLClient.GetInstance();
                    var myApps = LauncherSQLClient.GetMyAllApps();
                    if (myApps != null && myApps.Count > 0)
                    {
                        foreach (var item in myApps)
                        {
                            // The clients are disposed before db_file changes so the next
                            // instances open the selected app's database; app 7, for example, uses
                            // "EventApp_56_7.sqlite".
                            APIClient.DisposeInstance();
                            RenleDexSQLClient.Dispose();
                            SQLClient.DisposeSQLClient();

                            var appKey = System.Convert.ToInt32(item.EncryptedAppId);
                            DBFactory.db_file = $"EventApp_{56}_{appKey}.sqlite";
                            RescheduleAppReminders(appKey, ctx);

                        }
                        // After the loop the clients are reset again and the file is restored to
                        // the current app's database, which getInstance then reopens.
                        APIClient.DisposeInstance();
                        RenleDexSQLClient.Dispose();
                        SQLClient.DisposeSQLClient();

                        // .Result blocks the broadcast thread until the stored id is read.
                        int currentappid = SecureStorageWrapper.GetCurrentAppId().Result;
                        DBFactory.db_file = $"EventApp_{56}_{currentappid}.sqlite";
                        var SQLClientRef = SQLClient.getInstance();
                    }
                }
                else
                {
                    // Outside launcher mode the database already belongs to the current app, so no
                    // switch is needed.
                    int appid = SecureStorageWrapper.GetCurrentAppId().Result;
                    RescheduleAppReminders(appid, ctx);
                }

            }
            catch (System.Exception)
            {
            }

        }

        // Only items starting after DateTime.Now are rescheduled.
        private void RescheduleAppReminders(int appId, Context ctx)
        {
            int eventId = SecureStorageWrapper.GetEventId(appId).Result;
            var eventDetails = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            var myItems = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetMyProgramItems(eventId).Result;
            List<ProgramItems> remainingProgramList = new List<ProgramItems>();
            if (myItems != null && myItems.Count > 0)
            {
                remainingProgramList = myItems.Where(x => x.StartDate > DateTime.Now).ToList();
                if (remainingProgramList != null && remainingProgramList.Count > 0)
                {
                    foreach (ProgramItems item in remainingProgramList)
                    {
                        // The index passed is the item's position in the full list, not the
                        // filtered one: for [past A, future B], B gets 1.
                        RemindersHelperClass.AddReminder(ctx, myItems.FindIndex(x => x.Id == item.Id), item.StartDate, item.Title, item.Id, "MyProgramReminder");
                    }
                }
            }
        }

    }
}
