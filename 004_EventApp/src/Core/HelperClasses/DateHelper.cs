using System;
using System.Globalization;

namespace EventApp.Core.HelperClasses;

/// <summary>
/// Dates that went through text on the device.
/// </summary>
public static class DateHelper
{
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
