using System;
using System.Globalization;
using RenleDex.Standard.HelperClasses;

namespace EventApp
{
    /// <summary>
    /// Dates of sessions as the app's lists show them.
    /// </summary>
    public static partial class DateHelper
    {
        /// <summary>
        /// A session's start and end as shown in a list (the end as its time only when the session
        /// ends the same day, nothing when its duration is hidden).
        /// </summary>
        public static (string, string) GetDateTime(DateTime startDate, DateTime endDate, bool hideEndTimeDuration, string ianaTimeZone)
        {
            var formats = DateTimeStandardFormatsHelper.Instance;
            return (formats.GetProgramDetailStartDateTime(startDate), formats.GetProgramDetailEndDateTime(startDate, endDate, hideEndTimeDuration));
        }

        /// <summary>
        /// Reads back a date written with the device's culture. Some cultures (Estonian among them)
        /// write the time with dots, which the general parser does not take; those dots become colons.
        /// </summary>
        public static DateTime CorrectEstonianDateInJava(string date)
        {
            if (DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed))
            {
                return parsed;
            }
            var parts = date.Split(' ', 2);
            var time = parts.Length == 2 ? parts[0] + " " + parts[1].Replace('.', ':') : date;
            return DateTime.Parse(time, CultureInfo.CurrentCulture);
        }
    }
}
