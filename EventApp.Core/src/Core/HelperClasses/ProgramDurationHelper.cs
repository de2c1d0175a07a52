/*
 * Turns the time between a start and an end into English text such as "2 hours" or "1 hour, 30
 * minutes", for showing how long a program lasts.
 */
using System;

namespace EventApp.Core.HelperClasses
{
    public class ProgramDurationHelper
    {
        private static DateTime xstartTime;
        private static DateTime xendTime;

        public static string DurationHelper(DateTime startTime, DateTime endTime)
        {
            xstartTime = startTime;
            xendTime = endTime;

            TimeSpan span = xendTime.Subtract(xstartTime);

            // An end equal to or before the start gives an empty string.
            if (span.Ticks <= 0)
            {
                return string.Empty;
            }

            // Only the Hours and Minutes components are read, so days and seconds are dropped. For
            // example, 2 h 0 min gives "2 hours", and 90 min gives Hours 1 and Minutes 30, hence
            // "1 hour, 30 minutes".
            if (span.Minutes == 0)
            {
                if (span.Hours > 1)
                {
                    return span.Hours.ToString() + " hours";
                }
                else
                {
                    return span.Hours.ToString() + " hour";
                }
            }

            if (span.Hours == 0)
            {
                return span.Minutes.ToString() + " minutes";
            }

            if (span.Hours > 1)
            {
                return span.Hours.ToString() + " hours, " + span.Minutes.ToString() + " minutes";
            }
            else
            {
                return span.Hours.ToString() + " hour, " + span.Minutes.ToString() + " minutes";
            }
        }
    }
}
