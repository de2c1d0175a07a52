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
        /// Reads a date written with DateTime.ToString() under the device's culture. Under an
        /// Estonian locale the Java side writes the time with dots ("14.06.2030 9.30.00"), which the
        /// culture's own pattern does not read back, so that form is tried as well; the result is
        /// written again in the current culture for Convert.ToDateTime.
        /// </summary>
        public static string CorrectEstonianDateInJava(string date)
        {
            if (DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed)
                || DateTime.TryParse(date, new CultureInfo("et-EE"), DateTimeStyles.None, out parsed)
                || DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return parsed.ToString(CultureInfo.CurrentCulture);
            }
            return date;
        }
    }
}
