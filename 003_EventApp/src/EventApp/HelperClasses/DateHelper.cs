using System;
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
    }
}
