/*
 * Time-zone helpers for events. Two methods read the event's IanaTimeZone from the events store
 * through IProgramClient. The conversion methods move a wall-clock time from one named zone to
 * another. A missing event or an empty zone name gives false or an empty string, not an exception.
 */
using RenleDex.Standard.DBInterface;
using RenleDex.Standard.Model;
using System;
using System.Threading.Tasks;

namespace RenleDex.Standard.HelperClasses
{
    public class TimeZoneHelper
    {
        public static async Task<bool> HasTimeZoneAssigned(IProgramClient dbClient, int eventid)
        {
            var eventItem = await dbClient.GetRecordById<AllEvents>(eventid, ConstantsHelper.EventsStoreName);
            if (eventItem != null && !String.IsNullOrEmpty(eventItem.IanaTimeZone))
            {
                return true;
            }
            return false;
        }

        public static bool IsEqualsToLocalTimeZone(string eventTimeZone, string localTimeZone)
        {
            // The comparison ignores case through ToLower. An empty event zone returns false. When
            // the event zone is set, localTimeZone must not be null or ToLower throws.
            if (!String.IsNullOrEmpty(eventTimeZone) && eventTimeZone.ToLower() == localTimeZone.ToLower())
            {
                return true;
            }
            return false;
        }

        public static async Task<string> GetEventTimeIanaName(IProgramClient dbClient, int eventId)
        {
            var eventDetails = await dbClient.GetRecordById<AllEvents>(eventId, ConstantsHelper.EventsStoreName);
            return eventDetails != null && !string.IsNullOrEmpty(eventDetails.IanaTimeZone)? eventDetails.IanaTimeZone : String.Empty;
        }


        public static DateTime GetLocalDateTime(DateTime dateTime, string eventTimeZoneIanaName, string localTimeZoneIanaName)
        {
            try
            {
               
                // Resetting the Kind to Unspecified makes ConvertTime treat the value as wall time
                // in the source zone. A Utc or Local Kind that does not match the source zone
                // would make ConvertTime throw ArgumentException.
                dateTime =  DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
                TimeZoneInfo eventTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(eventTimeZoneIanaName);
                TimeZoneInfo localTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(localTimeZoneIanaName);

                DateTime localDateTime =
                    TimeZoneInfo.ConvertTime(dateTime, eventTimeZoneInfo, localTimeZoneInfo);
                return localDateTime;
            }
            catch (Exception ex)
            {
                // An unknown zone name makes FindSystemTimeZoneById throw. The caught case returns
                // the input unchanged apart from its Kind, so callers cannot tell that no
                // conversion happened.
                Console.WriteLine("Error in TimeZoneHelper GetLocaDateTime :" + ex.Message);
                return dateTime;
            }
        }

        //To convert DateTime from one Region time to another(destination region)
        public static DateTime GetEventTimeZoneDateTime(DateTime dateTime, string sourceTimeZoneIanaName,
            string destinationTimeZoneIanaName)
        {
            try
            {

                // Same conversion and error handling as GetLocalDateTime, with only the parameter
                // names changed.
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
                TimeZoneInfo sourceTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(sourceTimeZoneIanaName);
                TimeZoneInfo destinationTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(destinationTimeZoneIanaName);

                DateTime destinationDateTime =
                    TimeZoneInfo.ConvertTime(dateTime, sourceTimeZoneInfo, destinationTimeZoneInfo);
                return destinationDateTime;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in TimeZoneHelper GetLocaDateTime :" + ex.Message);
                return dateTime;
            }
        }
    }
}
