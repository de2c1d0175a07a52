using System;
using System.Globalization;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Date helpers of the app's screens.
    /// </summary>
    public static class DateHelper
    {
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
