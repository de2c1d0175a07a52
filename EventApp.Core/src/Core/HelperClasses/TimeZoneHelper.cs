/*
 * Answers time-zone questions about events and converts times between zones. An event's IANA zone
 * name is read from its locally stored AllEvents record, and the id-based lookups treat a missing
 * record or an empty name as no zone. Conversions go through TimeZoneInfo. On any error, such as
 * an unknown zone id, they return the input time unchanged. GetFormattedStreamDateTime builds the
 * start-time label for a virtual meeting.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Microsoft.Maui.Storage;
using System;

namespace EventApp.Core.HelperClasses
{
    public class TimeZoneHelper
    {
        public static bool HasTimeZoneAssigned(int eventId)
        {
            AllEvents eventInfo = EventSQLClient.GetInstance(DBFactory.DBManagerParams).GetRecordById<AllEvents>(eventId).Result;
            if (eventInfo != null && !string.IsNullOrEmpty(eventInfo.IanaTimeZone))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the id overload, a whitespace-only name counts as unassigned here; eventInfo must
        /// not be null.
        /// </summary>
        public static bool HasTimeZoneAssigned(AllEvents eventInfo)
        {
            if (!string.IsNullOrWhiteSpace(eventInfo.IanaTimeZone))
            {
                return true;
            }

            return false;
        }

        public static bool IsEqualsToLocalTimeZone(int eventId)
        {
            AllEvents eventInfo = EventSQLClient.GetInstance(DBFactory.DBManagerParams).GetRecordById<AllEvents>(eventId).Result;
            string eventIanaTimeZone = string.Empty;
            if (eventInfo != null && !string.IsNullOrEmpty(eventInfo.IanaTimeZone))
            {
                eventIanaTimeZone = eventInfo.IanaTimeZone;
            }

            var local = TimeZoneInfo.Local;
            // Case-insensitive match against the device's zone id, true only when the event has a
            // zone name.
            if (!string.IsNullOrEmpty(eventIanaTimeZone) && eventIanaTimeZone.ToLower() == local.Id.ToLower())
            {
                return true;
            }
            return false;
        }

        public static string GetEventTimeIanaName(int eventId)
        {
            AllEvents eventInfo = EventSQLClient.GetInstance(DBFactory.DBManagerParams).GetRecordById<AllEvents>(eventId).Result;
            if (eventInfo != null && !string.IsNullOrEmpty(eventInfo.IanaTimeZone))
            {
                return eventInfo.IanaTimeZone;
            }
            return string.Empty;
        }

        public static DateTime GetLocalDateTime(DateTime dateTime, string eventTimeZoneIanaName)
        {
            try
            {
                // FindSystemTimeZoneById throws for an id the platform doesn't know; the catch
                // then returns the time unconverted.
                TimeZoneInfo eventTimeInfo = TimeZoneInfo.FindSystemTimeZoneById(eventTimeZoneIanaName);
                TimeZoneInfo localTimeZoneInfo = TimeZoneInfo.Local;

                // ConvertTime also throws when dateTime.Kind disagrees with the source zone, e.g.
                // a Utc value with a non-UTC event zone, which likewise leaves the time
                // unconverted.
                dateTime = TimeZoneInfo.ConvertTime(dateTime, eventTimeInfo, localTimeZoneInfo);
                return dateTime;
            }
            catch (Exception)
            {
                return dateTime;
            }
        }

        public static DateTime GetEventTimeZoneDateTime(DateTime dateTime, string sourceTimeZoneIanaName, string destinationTimeZoneIanaName)
        {
            try
            {
                // Dropping the Kind lets ConvertTime read the value as wall-clock time in the
                // source zone, whatever Kind it had. For example, 10:00 from Europe/Berlin to
                // America/New_York in January gives 04:00.
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);

                TimeZoneInfo Source = TimeZoneInfo.FindSystemTimeZoneById(sourceTimeZoneIanaName);
                TimeZoneInfo Destination = TimeZoneInfo.FindSystemTimeZoneById(destinationTimeZoneIanaName);

                dateTime = TimeZoneInfo.ConvertTime(dateTime, Source, Destination);
                return dateTime;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in TimeZoneHelper GetLocaDateTime :" +ex.Message);
                return dateTime;
            }
        }

        // converting virtual meeting time to formatted dateTime
        public static string GetFormattedStreamDateTime(DateTime startDate, DateTime endDate)
        {
            var Culture = System.Globalization.CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(endDate.ToString()))
                endDate = DateTime.MinValue;
            string lblStreamTime = "";
            var streamStartDate = Convert.ToDateTime(startDate, Culture);
            var streamEndDate = Convert.ToDateTime(endDate, Culture);
            // Year 1 marks an unset end (DateTime.MinValue), so the start date and time are shown.
            // Within one day only the start time is shown, e.g. "9:00 AM" under en-US; across days
            // the start date and time again. The end never appears in the label.
            if (streamEndDate.Year == 1)
            {
                lblStreamTime = streamStartDate.ToShortDateString() + " " + streamStartDate.ToShortTimeString();
            }
            else if (streamStartDate.Date == streamEndDate.Date)
            {
                lblStreamTime = streamStartDate.ToShortTimeString();
            }
            else
            {
                lblStreamTime = streamStartDate.ToShortDateString() + " " + streamStartDate.ToShortTimeString();
            }
            return lblStreamTime;
        }
    }
}
