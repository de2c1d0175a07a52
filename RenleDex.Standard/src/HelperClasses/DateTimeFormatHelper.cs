/*
 * Turns a date-time string into a DateTime using the current culture's conventions;
 * Convert.ToDateTime throws FormatException on text it cannot parse.
 */
using Microsoft.JSInterop;
using System;
using System.Globalization;

namespace RenleDex.Standard.HelperClasses
{
    public class DateTimeFormatHelper
    {
        public static DateTime CorrectRequestedDateTimeFormat(string requestedDateTimme, IJSRuntime runtime)
        {
            return Convert.ToDateTime(requestedDateTimme, CultureInfo.CurrentCulture.DateTimeFormat);
        }
    }
}
