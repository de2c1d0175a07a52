/*
 * Builds the readable date and time strings for programme items. Weekday and month names come from
 * the app's string resources, and times follow the device's 12- or 24-hour setting. An end date in
 * year 1, which is what default(DateTime) holds, means the item has no end time. The public
 * methods pass a Context to the two private lookups, which turn a DateTime into a localized
 * weekday or month name. GetLocalization instead rewrites the unit words in an already formatted
 * duration text.
 */
using System;
using System.Globalization;
using System.Text;
using Android.Content;
using Android.Content.Res;
using Android.Text.Format;
using EventApp.Core.HelperClasses;
using static Android.OS.Environment;
namespace EventApp.HelperClasses
{
    public class ProgramDurationLocalization
    {
        /// <summary>
        /// Shared static context, overwritten at the start of GetLocalization and
        /// GetProgramDuration. The private lookups take their own context parameter instead of
        /// reading this field.
        /// </summary>
        static Context xcontext;
        public static string GetLocalization(Context context, string duration)
        {
            xcontext = context;
            StringBuilder stringBuilder = new StringBuilder(duration);
            // "hours" is tested first because "hour" is a substring of it. Because of the else, "2
            // hours 30 minutes" gets only "hours" and "minutes" swapped, and "hour" is replaced
            // only when the plural is absent, as in "1 hour".
            if (duration.Contains("hours"))
            {
                _ = stringBuilder.Replace("hours", xcontext.Resources.GetString(Resource.String.nhoursn));
            }
            else if (duration.Contains("hour"))
            {
                _ = stringBuilder.Replace("hour", xcontext.Resources.GetString(Resource.String.nhourn));
            }
            // This test is independent of the hour branch, so a text holding both units gets both
            // replaced. Both tests read the original duration string, not the builder.
            if (duration.Contains("minutes"))
            {
                _ = stringBuilder.Replace("minutes", xcontext.Resources.GetString(Resource.String.nminutesn));
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns a single line: the time or time range, then "Weekday, Month dd, yyyy". Setting
        /// hideEndTimeDuration drops the end time. For a span over several days, the end weekday,
        /// month and date are appended after " - " unless hidden.
        /// </summary>
        public static string GetProgramDuration(Context context, DateTime startDate, DateTime endDate, bool hideEndTimeDuration)
        {
            string duration = "";
            xcontext = context;
            DateTime dtStartDateTime = Convert.ToDateTime(startDate, CultureInfo.InvariantCulture);
            DateTime dateTimeEnd = Convert.ToDateTime(endDate, CultureInfo.InvariantCulture);

            // Both pairs of names are fetched up front; the end pair is used only in the multi-day
            // branches.
            string day = GetLocalizedDay(xcontext, dtStartDateTime);
            string month = GetLocalizedMonth(xcontext, dtStartDateTime);

            string endDay = GetLocalizedDay(xcontext, dateTimeEnd);
            string endMonth = GetLocalizedMonth(xcontext, dateTimeEnd);

            // An unset end date lands here, and only the start is shown, without a range, whatever
            // hideEndTimeDuration says.
            if (dateTimeEnd.Year == 1)
            {
                if (Android.Text.Format.DateFormat.Is24HourFormat(xcontext) == false)
                {
                    // Example: a start at 14:05 gives "02:05 PM" under an English culture,
                    // followed by the localized weekday and month and the start's "dd, yyyy". The
                    // AM/PM designator comes from the current culture.
                    duration = dtStartDateTime.ToString("hh:mm tt") + " " + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                }
                else
                {
                    // In 24-hour mode, 14:05 renders as "14:05" with no designator.
                    duration = dtStartDateTime.ToString("HH:mm ") + " " + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");

                }

            }
            else
            {

                // Same-day versus multi-day below is decided on the Date parts only. For example,
                // 09:00 to 17:30 on one day is single-day, while 23:00 to 01:00 spans two days.
                if (!Android.Text.Format.DateFormat.Is24HourFormat(xcontext))
                {
                    //12hrs format
                    if (dtStartDateTime.Date == dateTimeEnd.Date)
                    {

                        if (hideEndTimeDuration)
                        {
                            duration = dtStartDateTime.ToString("hh:mm tt") + " " + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                        }
                        else
                        {
                            // Example: 09:00 to 17:30 gives "09:00 AM - 05:30 PM", followed by the
                            // weekday, month and date once, since both ends share the day.
                            duration = dtStartDateTime.ToString("hh:mm tt") + " - " + dateTimeEnd.ToString("hh:mm tt") + " " + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                        }
                    }
                    else
                    {
                        if (hideEndTimeDuration)
                        {
                            duration = dtStartDateTime.ToString("hh:mm tt ") + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                        }
                        else
                        {
                            // The multi-day form repeats the full date for each end: start time,
                            // weekday, month and "dd, yyyy", then " - " and the same parts for the
                            // end.
                            duration = dtStartDateTime.ToString("hh:mm tt ") + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy") + " - " + dateTimeEnd.ToString("hh:mm tt ") + endDay + ", " + endMonth + " " + dateTimeEnd.ToString("dd, yyyy");

                        }

                    }
                }
                else
                {
                    //24hrs format
                    if (dtStartDateTime.Date == dateTimeEnd.Date)
                    {

                        if (hideEndTimeDuration)
                        {
                            //24hr format
                            duration = dtStartDateTime.ToString("HH:mm ") + " " + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                        }
                        else
                        {
                            duration = dtStartDateTime.ToString("HH:mm ") + " - " + dateTimeEnd.ToString("HH:mm") + " " + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                        }
                    }
                    else
                    {
                        if (hideEndTimeDuration)
                        {
                            duration = dtStartDateTime.ToString("HH:mm ") + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");
                        }
                        else
                        {
                            // Same multi-day layout as the 12-hour form with "HH:mm" times. For
                            // example, 22:00 to 02:00 the next day shows both dates.
                            duration = dtStartDateTime.ToString("HH:mm ") + day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy") + " - " + dateTimeEnd.ToString("HH:mm ") + endDay + ", " + endMonth + " " + dateTimeEnd.ToString("dd, yyyy");
                        }
                    }

                }

            }

            return duration;
        }

        /// <summary>
        /// Builds "Weekday, Month dd, yyyy" from the start date alone.
        /// </summary>
        public static string getProgramDate(Context context, DateTime startDate, DateTime endDate)
        {
            string date = "";
            DateTime dtStartDateTime = Convert.ToDateTime(startDate, CultureInfo.InvariantCulture);
            DateTime dateTimeEnd = Convert.ToDateTime(endDate, CultureInfo.InvariantCulture);

            string day = GetLocalizedDay(context, dtStartDateTime);
            string month = GetLocalizedMonth(context, dtStartDateTime);

            date = day + ", " + month + " " + dtStartDateTime.ToString("dd, yyyy");

            return date;
        }

        /// <summary>
        /// Time-only counterpart of GetProgramDuration. It returns the start time, or "start - end"
        /// when an end exists and hideEndTimeDuration is false. Across days the end time appears
        /// without its date, so 22:00 to 01:00 gives "22:00 - 01:00" in 24-hour mode.
        /// </summary>
        public static string getProgramTime(Context context, bool hideEndTimeDuration, DateTime startDate, DateTime endDate)
        {
            string time = "";
            DateTime dtStartDateTime = Convert.ToDateTime(startDate, CultureInfo.InvariantCulture);
            DateTime dateTimeEnd = Convert.ToDateTime(endDate, CultureInfo.InvariantCulture);


            // With an unset end date (year 1), only the start time is returned, regardless of
            // hideEndTimeDuration.
            if (dateTimeEnd.Year == 1)
            {
                if (!Android.Text.Format.DateFormat.Is24HourFormat(context))
                {
                    time = dtStartDateTime.ToString("hh:mm tt");
                }
                else
                {
                    time = dtStartDateTime.ToString("HH:mm");
                }

            }
            else
            {

                if (!Android.Text.Format.DateFormat.Is24HourFormat(context))
                {
                    //12hrs format
                    if (dtStartDateTime.Date == dateTimeEnd.Date)
                    {

                        if (hideEndTimeDuration)
                        {
                            time = dtStartDateTime.ToString("hh:mm tt");
                        }
                        else
                        {
                            time = dtStartDateTime.ToString("hh:mm tt") + " - " + dateTimeEnd.ToString("hh:mm tt");
                        }
                    }
                    else
                    {
                        if (hideEndTimeDuration)
                        {
                            time = dtStartDateTime.ToString("hh:mm tt");
                        }
                        else
                        {
                            time = dtStartDateTime.ToString("hh:mm tt") + " - " + dateTimeEnd.ToString("hh:mm tt");

                        }

                    }
                }
                else
                {
                    //24hrs format
                    if (dtStartDateTime.Date == dateTimeEnd.Date)
                    {

                        if (hideEndTimeDuration)
                        {
                            //24hr format
                            time = dtStartDateTime.ToString("HH:mm");
                        }
                        else
                        {
                            time = dtStartDateTime.ToString("HH:mm") + " - " + dateTimeEnd.ToString("HH:mm");
                        }
                    }
                    else
                    {
                        if (hideEndTimeDuration)
                        {
                            time = dtStartDateTime.ToString("HH:mm ");
                        }
                        else
                        {
                            time = dtStartDateTime.ToString("HH:mm") + " - " + dateTimeEnd.ToString("HH:mm");
                        }
                    }

                }

            }

            return time;
        }

        /// <summary>
        /// Maps the month number to its string resource; for example, month 3 selects nMarn. The
        /// date is first turned into text, passed through DateHelper.CorrectEstonianDateInJava, and
        /// parsed back with the current culture before the month is read.
        /// </summary>
        static string GetLocalizedMonth(Context xcontext, DateTime dateTime)
        {
            string month = "";
            DateTime dtStartDateTime = Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(dateTime.ToString()));
            switch (dtStartDateTime.Month.ToString())
            {
                case "1":
                case "01":
                    month = xcontext.Resources.GetString(Resource.String.nJann);
                    break;
                case "2":
                case "02":
                    month = xcontext.Resources.GetString(Resource.String.nFebn);
                    break;
                case "3":
                case "03":
                    month = xcontext.Resources.GetString(Resource.String.nMarn);
                    break;
                case "4":
                case "04":
                    month = xcontext.Resources.GetString(Resource.String.nAprn);
                    break;
                case "5":
                case "05":
                    month = xcontext.Resources.GetString(Resource.String.nMayn);
                    break;
                case "6":
                case "06":
                    month = xcontext.Resources.GetString(Resource.String.nJunn);
                    break;
                case "7":
                case "07":
                    month = xcontext.Resources.GetString(Resource.String.nJuln);
                    break;
                case "8":
                case "08":
                    month = xcontext.Resources.GetString(Resource.String.nAugn);
                    break;
                case "9":
                case "09":
                    month = xcontext.Resources.GetString(Resource.String.nSepn);
                    break;
                case "10":
                    month = xcontext.Resources.GetString(Resource.String.nOctn);
                    break;
                case "11":
                    month = xcontext.Resources.GetString(Resource.String.nNovn);
                    break;
                case "12":
                    month = xcontext.Resources.GetString(Resource.String.nDecn);
                    break;

            }

            return month;
        }

        /// <summary>
        /// Performs the same text round trip as the month lookup, then maps the DayOfWeek name to a
        /// weekday resource; a Wednesday selects nWednesdayn.
        /// </summary>
        static string GetLocalizedDay(Context context, DateTime dateTime)
        {
            string day = "";
            DateTime dtStartDateTime = Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(dateTime.ToString()));
            switch (dtStartDateTime.DayOfWeek.ToString())
            {
                case "Monday":
                case "Måndag":
                    day = context.Resources.GetString(Resource.String.nMondayn);
                    break;
                case "Tisdag":
                case "Tuesday":
                    day = context.Resources.GetString(Resource.String.nTuesdayn);
                    break;
                case "Onsdag":
                case "Wednesday":
                    day = context.Resources.GetString(Resource.String.nWednesdayn);
                    break;
                case "Torsdag":
                case "Thursday":
                    day = context.Resources.GetString(Resource.String.nThursdayn);
                    break;
                case "Friday":
                case "Fredag":
                    day = context.Resources.GetString(Resource.String.nFridayn);
                    break;
                case "Lördag":
                case "Saturday":
                    day = context.Resources.GetString(Resource.String.nSaturdayn);
                    break;
                case "Söndag":
                case "Sunday":
                    day = context.Resources.GetString(Resource.String.nSundayn);
                    break;
            }

            return day;
        }
    }
}
