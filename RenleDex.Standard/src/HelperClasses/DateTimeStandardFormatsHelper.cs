/*
 * Shares one lazily built instance that captures date and time patterns on first access, from the
 * Lang culture or otherwise the current culture, and replaces the full, long and month-day
 * patterns for a few cultures. The formatting methods then build labels for programs, events,
 * chats and notes from those patterns. The patterns sit in static fields written only by the
 * constructor, so after changing Lang, call Dispose for the next Instance access to capture them
 * again. For the culture named exactly "nb", most date methods skip the patterns and join parts by
 * hand, using DayOfWeek enum names and month names from a culture-independent DateTimeFormatInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// To resolve - https://github.com/dotnet/corefx/issues/31782
    /// </summary>
    public class DateTimeStandardFormatsHelper
    {
        /// <summary>
        /// Replacement patterns for one culture. Short date and short time are not covered, so
        /// those always come from the culture itself.
        /// </summary>
        public class NetCore3DatePatternOverride
        {
            public string FullDateTimePattern { get; set; }
            public string LongDatePattern { get; set; }
            public string MonthDayPattern { get; set; }
        }

        /// <summary>
        /// This is the culture whose name selects both the override and the "nb" branches below.
        /// </summary>
        private CultureInfo currCult;
        private static string fullDateTimePattern;
        private static string longDatePattern;
        private static string monthDayPattern;
        private static string shortTimePattern;
        private static string shortDatePattern;
        private static DateTimeStandardFormatsHelper instance;

        private DateTimeStandardFormatsHelper()
        {
            // A null or empty Lang takes the current culture at the moment of first access. Any
            // other value goes to new CultureInfo, which throws CultureNotFoundException for a
            // name it does not know.
            currCult = string.IsNullOrEmpty(Lang) ? CultureInfo.CurrentCulture : new CultureInfo(Lang);
            // Keys are lower case because the lookup lowers currCult.Name, so "da-DK" finds
            // "da-dk".
            Dictionary<string, NetCore3DatePatternOverride> dateTimePatternOverrides = new Dictionary<string, NetCore3DatePatternOverride>
            {
                { "da-dk", new NetCore3DatePatternOverride { FullDateTimePattern = "dddd d MMMM yyyy HH.mm.ss", LongDatePattern = "dddd d MMMM yyyy", MonthDayPattern = "d MMMM" } },
                { "da", new NetCore3DatePatternOverride { FullDateTimePattern = "dddd d MMMM yyyy HH.mm.ss", LongDatePattern = "dddd d MMMM yyyy", MonthDayPattern = "d MMMM" } },
                { "en-in", new NetCore3DatePatternOverride { FullDateTimePattern = "dddd, d MMMM, yyyy h:mm:ss tt", LongDatePattern = "dddd, d MMMM, yyyy", MonthDayPattern = "d MMMM" } }
            };
            fullDateTimePattern = currCult.DateTimeFormat.FullDateTimePattern;
            longDatePattern = currCult.DateTimeFormat.LongDatePattern;
            monthDayPattern = currCult.DateTimeFormat.MonthDayPattern;
            shortTimePattern = currCult.DateTimeFormat.ShortTimePattern;
            shortDatePattern = currCult.DateTimeFormat.ShortDatePattern;
            // Only exact names match: "en-IN" and "da" do, while other English or Danish regional
            // names keep the culture's own patterns.
            if (dateTimePatternOverrides.ContainsKey(currCult.Name.ToLower()))
            {
                fullDateTimePattern = dateTimePatternOverrides[currCult.Name.ToLower()].FullDateTimePattern;
                longDatePattern = dateTimePatternOverrides[currCult.Name.ToLower()].LongDatePattern;
                monthDayPattern = dateTimePatternOverrides[currCult.Name.ToLower()].MonthDayPattern;
            }
        }

        /// <summary>
        /// The language whose formats a new instance takes; none means the current culture.
        /// </summary>
        public static string Lang { get; set; }

        /// <summary>
        /// Drops the instance, so the next access captures the formats again.
        /// </summary>
        public static void Dispose()
        {
            // The static pattern fields are not cleared here; the next constructor overwrites all
            // five of them.
            instance = null;
        }

        public static DateTimeStandardFormatsHelper Instance
        {
            get
            {
                // Builds the instance on the first access, and again on the first access after
                // Dispose.
                instance ??= new DateTimeStandardFormatsHelper();
                return instance;
            }
        }

        #region ProgramsRelatedDateTimeFormats

        /// <summary>
        /// Program detail top start date time
        /// </summary>
        public string GetProgramDetailStartDateTime(DateTime startTime)
        {
            // Only the exact name "nb" takes this branch; the result is the English weekday, day
            // number, full month name and year, separated by spaces.
            if (currCult.Name.ToLower().Equals("nb"))
            {
                return startTime.DayOfWeek.ToString() + " " + startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetMonthName(startTime.Month) + " " + startTime.Year.ToString();
            }
            else
            {
                return string.Format("{0}", startTime.ToString(longDatePattern));
            }
        }

        /// <summary>
        /// Returns the start time alone, or start and end joined by " - " when the end is shown,
        /// e.g. "09:00 - 10:30" under an "HH:mm" short time pattern.
        /// </summary>
        public string GetProgramDetailEndDateTime(DateTime startTime, DateTime endTime, bool hideProgramEndTimeDuration)
        {
            return string.Format("{0}{1}", startTime.ToString(shortTimePattern), (!hideProgramEndTimeDuration) ? " - " + endTime.ToString(shortTimePattern) : string.Empty);
        }

        /// <summary>
        /// Program list date header format
        /// </summary>
        public string GetProgramListDateHeader(DateTime startTime)
        {
            if (currCult.Name.ToLower().Equals("nb"))
            {
                return startTime.DayOfWeek.ToString() + " " + startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(startTime.Month) + " " + startTime.Year.ToString();
            }
            else
            {
                // Replacing MMMM with MMM abbreviates the month: the en-in pattern "dddd, d MMMM,
                // yyyy" becomes "dddd, d MMM, yyyy".
                return string.Format("{0}", startTime.ToString(longDatePattern.Replace("MMMM", "MMM")));
            }
        }

        /// <summary>
        /// When a dialogue was published, in the device's time and clock format, e.g. "Jun 10,
        /// 14:05" or "Jun 10, 2:05 PM".
        /// </summary>
        public string GetPublishDateTimeInDialog(bool is24HourFormat, DateTime publishedUTC)
        {
            // SpecifyKind marks the value as UTC whatever its incoming Kind, so ToLocalTime always
            // converts from UTC to the device zone.
            var local = DateTime.SpecifyKind(publishedUTC, DateTimeKind.Utc).ToLocalTime();
            return local.ToString("MMM d, " + (is24HourFormat ? "HH:mm" : "h:mm tt"), currCult);
        }

        public string GetDialogueDetailsDateHeader(DateTime startTimeUTC, int offset)
        {
            // Subtracts offset in minutes, so an offset of 120 moves the time two hours earlier.
            DateTime startTime = startTimeUTC.AddMinutes(-offset);
            if (currCult.Name.ToLower().Equals("nb"))
            {
                return startTime.DayOfWeek.ToString() + " " + startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(startTime.Month) + " " + startTime.Year.ToString();
            }
            else
            {
                // This fixed 12-hour pattern ignores the captured patterns. Because no culture is
                // passed, names follow CultureInfo.CurrentCulture rather than currCult.
                var formattedDateTime = startTime.ToString("dddd, MMMM d, yyyy hh:mm tt");
                return string.Format("{0}", formattedDateTime);
            }
        }

        /// <summary>
        /// Program list time format
        /// </summary>
        public string GetProgramListTime(DateTime startTime)
        {
            return string.Format("{0}", startTime.ToString(shortTimePattern));
        }
        #endregion ProgramsRelatedDateTimeFormats

        #region EventsRelatedDateTimeFormats
        /// <summary>
        /// Event list date format
        /// </summary>
        public string GetEventListDateTime(DateTime startTime, DateTime endTime)
        {
            if (currCult.Name.ToLower().Equals("nb"))
            {
                // Only the end date carries a year; the start shows just the day and the
                // abbreviated month.
                return startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(startTime.Month) + " - " + endTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(endTime.Month) + " " + endTime.Year.ToString();
            }
            else
            {
                // The start uses the month-day pattern, and the end uses the long date pattern
                // with the weekday removed and the month abbreviated. For en-in, "d MMMM" becomes
                // "d MMM", and "dddd, d MMMM, yyyy" becomes " d MMM, yyyy", whose leading space
                // Trim removes. The result has the form "d MMM - d MMM, yyyy".
                string formattedDateTime = startTime.ToString(monthDayPattern.Replace("MMMM", "MMM"));
                return string.Format("{0} - {1}", formattedDateTime, endTime.ToString(longDatePattern.Replace("dddd,", "").Replace("dddd", "").Replace("MMMM", "MMM")).Trim());
            }
        }

        /// <summary>
        /// Event details page date format
        /// </summary>
        public string GetEventDetailDateTime(DateTime startTime, DateTime endTime)
        {
            if (currCult.Name.ToLower().Equals("nb"))
            {
                return startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(startTime.Month) + " " + startTime.Year.ToString() + " - " + endTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(endTime.Month) + " " + endTime.Year.ToString();
            }
            else
            {
                // Both dates use the stripped long date pattern. For the start, Trim runs on the
                // pattern before formatting; for the end, it runs on the formatted text. Either
                // way the leading space left by removing "dddd" is dropped.
                return string.Format("{0} - {1}", startTime.ToString(longDatePattern.Replace("dddd,", "").Replace("dddd", "").Replace("MMMM", "MMM").Trim()), endTime.ToString(longDatePattern.Replace("dddd,", "").Replace("dddd", "").Replace("MMMM", "MMM")).Trim());
            }
        }

        /// <summary>
        /// Event menu page date format
        /// </summary>
        public string GetEventMenuMultiDayeDateTime(DateTime startTime, DateTime endTime)
        {
            // Builds the same text as GetEventListDateTime for both branches.
            if (currCult.Name.ToLower().Equals("nb"))
            {
                return startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(startTime.Month) + " - " + endTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(endTime.Month) + " " + endTime.Year.ToString();
            }
            else
            {
                string formattedDateTime = startTime.ToString(monthDayPattern.Replace("MMMM", "MMM"));
                return string.Format("{0} - {1}", formattedDateTime, endTime.ToString(longDatePattern.Replace("dddd,", "").Replace("dddd", "").Replace("MMMM", "MMM")).Trim());
            }
        }

        /// <summary>
        /// Event menu page date format
        /// </summary>
        public string GetEventMenuSameDayDateTime(DateTime startTime)
        {
            if (currCult.Name.ToLower().Equals("nb"))
            {
                // Shows a single date with no weekday, for an event that starts and ends on one
                // day.
                return startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetAbbreviatedMonthName(startTime.Month) + " " + startTime.Year.ToString();
            }
            else
            {
                return string.Format("{0}", startTime.ToString(longDatePattern.Replace("dddd,", "").Replace("dddd", "").Replace("MMMM", "MMM")).Trim());
            }
        }
        #endregion EventsRelatedDateTimeFormats

        #region ChatRelatedDateTimeFormats

        public string GetChatDateHeader(DateTime startTime)
        {
            if (currCult.Name.ToLower().Equals("nb"))
            {
                // Like the program detail header, the "nb" branch uses the full month name, while
                // other cultures abbreviate the month as the program list header does.
                return startTime.DayOfWeek.ToString() + " " + startTime.Day.ToString() + " " + new DateTimeFormatInfo().GetMonthName(startTime.Month) + " " + startTime.Year.ToString();
            }
            else
            {
                return string.Format("{0}", startTime.ToString(longDatePattern.Replace("MMMM", "MMM")));
            }
        }

        public string GetChatBubbleTime(DateTime startTime)
        {
            return string.Format("{0}", startTime.ToString(shortTimePattern));
        }

        public string GetChatMainItemDateTime(DateTime startTime)
        {
            // Joins the short date and the short time with one space.
            return string.Format("{0} {1}", startTime.ToString(shortDatePattern), startTime.ToString(shortTimePattern));
        }

        #endregion ChatRelatedDateTimeFormats

        #region NotesRelatedDateTimeFormats
        public string GetNotesListDate(DateTime startTime)
        {
            return string.Format("{0}", startTime.ToString(shortDatePattern));
        }

        public string GetNotesListTime(DateTime startTime)
        {
            return string.Format("{0}", startTime.ToString(shortTimePattern));
        }

        public string GetNotesDetailDateTime(DateTime startTime)
        {
            // Uses the long date, including any weekday it contains, followed by the short time.
            return string.Format("{0} {1}", startTime.ToString(longDatePattern), startTime.ToString(shortTimePattern));
        }

        #endregion NotesRelatedDateTimeFormats
    }
}
