/*
 * Classifies a virtual meeting as not started, started or ended by comparing UTC times.
 */
using RenleDex.Standard.Model.Programs;
using System;

namespace RenleDex.Standard.HelperClasses
{
    public class VirtualMeetingStatusHelper
    {
        public static VirtualMeetingItemStatus GetVirtualMeetingItemStatus(DateTime? startTimeUTC,
            DateTime? currentUTC, DateTime? endTimeUTC)
        {
           
                Console.WriteLine("CurrentUTC: " + currentUTC + ", StartUTC: " + startTimeUTC + ", EndUTC: " + endTimeUTC);

                // Both ends are inclusive: a current time equal to the end time counts as Started.
                // If any value is null, every lifted comparison is false and the result is None.
                if (currentUTC >= startTimeUTC && currentUTC <= endTimeUTC)
            {
                    return VirtualMeetingItemStatus.Started;
            }
                else if (currentUTC < startTimeUTC)
            {
                return VirtualMeetingItemStatus.NotStartedYet;
            }
            else if (currentUTC > endTimeUTC)
            {
                //Ended   
                return VirtualMeetingItemStatus.Ended;
            }
           return VirtualMeetingItemStatus.None;
        }
    }
}
