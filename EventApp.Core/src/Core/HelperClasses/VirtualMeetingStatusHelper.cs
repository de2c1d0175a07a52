/*
 * Tells whether a virtual meeting has not started, is running or has ended, by comparing the
 * current UTC time with its start and end.
 */
using System;

namespace EventApp.Core.HelperClasses
{
    public class VirtualMeetingStatusHelper
    {
        public static VirtualMeetingItemStatus GetVirtualMeetingItemStatus(DateTime? startTimeUTC, DateTime? currentUTC, DateTime? endTimeUTC)
        {
            // Both bounds are inclusive. Nullable.Compare ranks null below every value, so with a
            // null end a meeting that has begun reports Ended.
            if (Nullable.Compare(currentUTC, startTimeUTC) >= 0 && Nullable.Compare(currentUTC, endTimeUTC) <= 0)
            {
                return VirtualMeetingItemStatus.Started;
            }
            else if (Nullable.Compare(currentUTC, startTimeUTC) < 0)
            {
                return VirtualMeetingItemStatus.NotStartedYet;
            }
            else if (Nullable.Compare(currentUTC, endTimeUTC) > 0)
            {
                return VirtualMeetingItemStatus.Ended;
            }

            return VirtualMeetingItemStatus.None;
        }
    }
}
