/*
 * Checks whether more than 15 minutes have passed since data for a module was last requested,
 * using the per-event RequestedTimeUtility record read from the local SQL store. Each module type
 * has its own timestamp field. A missing record, or any other module type, returns false.
 */
using RenleDex.Standard.DB;
using System;

namespace RenleDex.Standard.HelperClasses
{
    public struct RefreshTimer
    {
        public static bool IsMinutesElapsed(int eventId, ModuleType moduleType,DBManagerParams dBManagerParams)
        {
            var retVal = RenleDexSQLClient.GetInstance(dBManagerParams).GetRecordById<Model.RequestedTimeUtility>(eventId).Result;
            if (retVal != null)
            {
                var currentDateTime = DateTime.UtcNow;
                if (moduleType == ModuleType.Information)
                {
                    // The elapsed span is cut to whole minutes before the comparison, so 15
                    // minutes 59 seconds gives 15 and still returns false. At least 16 full
                    // minutes are needed, measured against DateTime.UtcNow.
                    var minutesElapsed = (int)(currentDateTime - retVal.LastCustomCategoryRequestTime).TotalMinutes;
                    if (minutesElapsed > 15)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (moduleType == ModuleType.Program)
                {
                    var minutesElapsed = (int)(currentDateTime - retVal.LastProgramRequestTime).TotalMinutes;
                    if (minutesElapsed > 15)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (moduleType == ModuleType.Dialogue)
                {
                    var minutesElapsed = (int)(currentDateTime - retVal.LastNotificationRequestTime).TotalMinutes;
                    if (minutesElapsed > 15)
                    {

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }
    }
   

}
