/*
 * Unit tests for pure helper rules: the cell state of a pick-the-correct-answer dialogue option,
 * finding and wrapping phone numbers as tel links, matching and converting times between zone
 * names, and formatting durations and dates. Two helpers named TimeZoneHelper live in different
 * namespaces, so aliases separate them: the event one formats stream times, and the standard one
 * compares and converts zones. The date-format tests run inside InCulture. It swaps the current
 * culture and clears the format helper's cached instance and Lang before each call, then restores
 * the culture.
 */
using System.Globalization;
using System.Reflection;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;
using Xunit;
using EventTimeZoneHelper = EventApp.Core.HelperClasses.TimeZoneHelper;
using StandardTimeZoneHelper = RenleDex.Standard.HelperClasses.TimeZoneHelper;

namespace EventApp.Tests;

public class DialogueRulesTests
{
    /// <summary>
    /// Correctness shows only in Freezed rows with feedback on. Option 5 matches the hash, giving
    /// SelectedCorrect or UnselectedCorrect; option 6 gives SelectedInCorrect or plain
    /// AnsweredUnselected. Without feedback, only selection is shown.
    /// </summary>
    [Theory]
    [InlineData(ViewState.UnFreezed, true, 5, false, PickCorrectCellState.Unanswered)]
    [InlineData(ViewState.UnFreezed, true, 5, true, PickCorrectCellState.UnansweredSelected)]
    [InlineData(ViewState.Freezed, true, 5, true, PickCorrectCellState.AnsweredSelectedCorrect)]
    [InlineData(ViewState.Freezed, true, 5, false, PickCorrectCellState.AnsweredUnselectedCorrect)]
    [InlineData(ViewState.Freezed, true, 6, true, PickCorrectCellState.AnsweredSelectedInCorrect)]
    [InlineData(ViewState.Freezed, true, 6, false, PickCorrectCellState.AnsweredUnselected)]
    [InlineData(ViewState.Freezed, false, 5, true, PickCorrectCellState.AnsweredSelected)]
    [InlineData(ViewState.Freezed, false, 5, false, PickCorrectCellState.AnsweredUnselected)]
    public void CellStateShowsCorrectnessOnlyWhenFrozenWithFeedback(ViewState viewState, bool feedback, int optionId, bool selected, PickCorrectCellState expected)
    {
        // Option 5 is the correct one; the hash carries its own random salt.
        var fields = new CorrectAnswerChoiceHelperModel
        {
            viewState = viewState,
            ShowCorrectFeedbackToClients = feedback,
            CorrectOptionHash = HashManager.ComputeHash("5", "SHA256", null)
        };

        // The option id goes in as an int while the hash was made from the text "5", so a correct
        // state for the id-5 rows shows the helper hashing that text form.
        Assert.Equal(expected, DialogueHelper.GetCellState(fields, optionId, selected));
    }
}

public class PhoneLinkTests
{
    [Fact]
    public void InternationalNumbersAreFoundAndATimeRangeIsNot()
    {
        // GatherTelLinks appends to a list the caller supplies instead of returning one, so the
        // result is read from this list afterwards.
        var links = new List<CheckPhoneNo.LinkSpec>();

        new CheckPhoneNo().GatherTelLinks(links, "Desk +47 10.00 - 12.00, phone +47 22 33 44 55 or +44 20 7946 0958.");

        // Start is inclusive and End exclusive: "+47 22 33 44 55" begins at index 30 and is 15
        // characters long, so it ends at 45. The URL keeps only the digits, and the dotted time
        // range "+47 10.00 - 12.00" yields no link.
        Assert.Equal(new[] { ("tel:4722334455", 30, 45), ("tel:442079460958", 49, 65) }, links.Select(l => (l.Url, l.Start, l.End)));
    }

    [Fact]
    public void EachSpanIsWrappedInATelLink()
    {
        var links = new List<CheckPhoneNo.LinkSpec>
        {
            new CheckPhoneNo.LinkSpec { Url = "tel:4722334455", Start = 5, End = 16 },
            new CheckPhoneNo.LinkSpec { Url = "tel:4755667788", Start = 20, End = 31 }
        };

        // Spans are given in ascending order with exclusive ends: 5..16 covers "22 33 44 55" and
        // 20..31 covers "55 66 77 88". Each is wrapped in an anchor with a single-quoted href.
        Assert.Equal("Call <a href='tel:4722334455'>22 33 44 55</a> or <a href='tel:4755667788'>55 66 77 88</a>.",
            new CheckPhoneNo().InsertHtmlTelATags(links, "Call 22 33 44 55 or 55 66 77 88."));
    }
}

public class TimeZoneRulesTests
{
    [Theory]
    [InlineData("Europe/Oslo", "europe/OSLO", true)]
    [InlineData("Europe/Oslo", "Europe/Berlin", false)]
    [InlineData("", "", false)]
    public void EventZoneMatchesTheLocalZoneIgnoringCaseButNeverWhenEmpty(string eventZone, string localZone, bool expected)
    {
        // Two empty names are equal strings yet must not match, so emptiness is checked apart from
        // the case-insensitive comparison.
        Assert.Equal(expected, StandardTimeZoneHelper.IsEqualsToLocalTimeZone(eventZone, localZone));
    }

    [Theory]
    [InlineData("Asia/Kolkata", "2024-06-10T13:30:00")] // 10:00 in Oslo in summer (UTC+2) is 08:00 UTC, 13:30 in Kolkata
    [InlineData("Mars/Olympus", "2024-06-10T10:00:00")] // unknown zone: the input comes back
    public void EventWallClockTimeIsShownInTheLocalZone(string localZone, string expected)
    {
        // A UTC kind is still read as Oslo wall-clock time.
        var result = StandardTimeZoneHelper.GetLocalDateTime(new DateTime(2024, 6, 10, 10, 0, 0, DateTimeKind.Utc), "Europe/Oslo", localZone);

        // Kind is compared along with the value: the result is Unspecified both when converted and
        // when an unknown zone returns the input, even though the input was Utc.
        Assert.Equal((DateTime.Parse(expected), DateTimeKind.Unspecified), (result, result.Kind));
    }

    [Fact]
    public void DeviceTimeIsConvertedToTheEventZone()
    {
        // 09:00 in New York in winter (UTC-5) is 14:00 UTC, 19:30 in Kolkata; a Local kind is ignored.
        var deviceTime = new DateTime(2024, 1, 15, 9, 0, 0, DateTimeKind.Local);

        // The expected value has Unspecified kind, and DateTime equality ignores Kind, so only the
        // wall-clock value is checked here.
        Assert.Equal(new DateTime(2024, 1, 15, 19, 30, 0), StandardTimeZoneHelper.GetEventTimeZoneDateTime(deviceTime, "America/New_York", "Asia/Kolkata"));
    }
}

public class DateFormatTests
{
    /// <summary>
    /// Shared start with Unspecified kind: Monday 10 June 2024 at 10:00.
    /// </summary>
    private static readonly DateTime Start = new DateTime(2024, 6, 10, 10, 0, 0);

    /// <summary>
    /// Runs format under the named culture and returns its result; an empty name selects the
    /// invariant culture.
    /// </summary>
    private static T InCulture<T>(string name, Func<T> format)
    {
        var saved = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try
        {
            // The helper takes its patterns from the culture current when it is first used.
            typeof(DateTimeStandardFormatsHelper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Lang is cleared along with the instance, so neither cached value carries over from
            // the previous culture.
            DateTimeStandardFormatsHelper.Lang = null;
            return format();
        }
        finally
        {
            // Restored in finally, so a throwing format call still leaves later tests in their own
            // culture.
            CultureInfo.CurrentCulture = saved;
        }
    }

    /// <summary>
    /// A negative span gives an empty string. Whole hours drop the minutes, and under an hour drops
    /// the hours. Units are singular only at 1, so 90 gives "1 hour, 30 minutes".
    /// </summary>
    [Theory]
    [InlineData(-30, "")]
    [InlineData(60, "1 hour")]
    [InlineData(120, "2 hours")]
    [InlineData(45, "45 minutes")]
    [InlineData(90, "1 hour, 30 minutes")]
    [InlineData(135, "2 hours, 15 minutes")]
    public void DurationIsSpelledInHoursAndMinutes(int minutes, string expected)
    {
        Assert.Equal(expected, ProgramDurationHelper.DurationHelper(Start, Start.AddMinutes(minutes)));
    }

    [Theory]
    [InlineData(0, "06/10/2024 10:00")] // no end date
    [InlineData(2, "10:00")] // ends the same day
    [InlineData(26, "06/10/2024 10:00")] // ends on a later day
    public void StreamTimeShowsTheDateUnlessTheStreamEndsTheSameDay(int hoursToEnd, string expected)
    {
        // A zero offset means no end date and maps to default(DateTime). Two hours ends at 12:00
        // the same day, so only the time shows; 26 hours ends on 11 June, so the date returns.
        var end = hoursToEnd == 0 ? default : Start.AddHours(hoursToEnd);

        // The invariant culture's short date is MM/dd/yyyy, which gives 06/10/2024.
        Assert.Equal(expected, InCulture("", () => EventTimeZoneHelper.GetFormattedStreamDateTime(Start, end)));
    }

    /// <summary>
    /// en-US expects the culture's own long date, while the da-DK row expects the helper's override
    /// of that pattern rather than the culture's default.
    /// </summary>
    [Theory]
    [InlineData("en-US", "Monday, June 10, 2024")]
    [InlineData("da-DK", "mandag 10 juni 2024")]
    public void ProgramDateUsesTheCulturesLongDateOrItsOverride(string culture, string expected)
    {
        Assert.Equal(expected, InCulture(culture, () => DateTimeStandardFormatsHelper.Instance.GetProgramDetailStartDateTime(Start)));
    }

    [Fact]
    public void EventListDateDropsTheWeekdayAndShortensTheMonths()
    {
        // Two days apart in one year: each date shows a short month and the day, and the year is
        // written once at the end.
        Assert.Equal("Jun 10 - Jun 12, 2024", InCulture("en-US", () => DateTimeStandardFormatsHelper.Instance.GetEventListDateTime(Start, Start.AddDays(2))));
    }

    /// <summary>
    /// Start is read as UTC, and the offset is subtracted: 10:00 minus -120 minutes is 12:00 PM,
    /// shown as en-US long date plus short time.
    /// </summary>
    [Fact]
    public void DialogueDateSubtractsTheBrowserOffsetFromUtc()
    {
        // An offset of -120 minutes is a zone two hours ahead of UTC.
        Assert.Equal("Monday, June 10, 2024 12:00 PM", InCulture("en-US", () => DateTimeStandardFormatsHelper.Instance.GetDialogueDetailsDateHeader(Start, -120)));
    }
}
