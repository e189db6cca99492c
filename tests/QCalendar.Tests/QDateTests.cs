/*
 * Tests QDate's construction from year, month and day or from year and day of year, its fields,
 * its conversions with Gregorian dates, DateTime and day numbers, its range ends, its arithmetic,
 * anniversaries, formats, parsing and ordering. Several facts build on YearStart, the first day of
 * Q 12026, so their expected values can be traced from one known day. Each fact builds its own
 * values and asserts only on them.
 */
namespace QCalendar.Tests;

/// <summary>The jobs of <see cref="QDate"/>, then the rules they rest on.</summary>
public class QDateTests
{
    // Gregorian December 21, 2025: the first day of Q 12026.
    private static readonly QDate YearStart = new(12026, QMonth.March, 1);

    /// <summary>Both constructors give the same day; impossible parts are rejected.</summary>
    [Fact]
    public void ConstructorsMakeDatesAndRejectInvalidInput()
    {
        // The two-argument form takes a day of the year, so day 1 is March 1.
        Assert.Equal(YearStart, new QDate(12026, 1));
        // Day of year 29 is April 1 because March takes days 1 to 28.
        Assert.Equal(new QDate(12026, QMonth.April, 1), new QDate(12026, 29));
        // Years run from 1, the year of MinValue, to 19999, the year of MaxValue, so 0 and 20000
        // are both rejected.
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDate(0, QMonth.March, 1));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDate(20000, 1));
        // Month 14 is Intermission, as the parse of "12024-14-02" shows, so 15 is past the last
        // month.
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDate(12026, (QMonth)15, 1));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDate(12026, QMonth.March, 29));
        // 12026 is a 365-day year, so day 366 does not exist in it.
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDate(12026, 366));
    }

    /// <summary>Fields of a regular day, the last regular day and an intermission day.</summary>
    [Fact]
    public void FieldsDecodeTheDay()
    {
        // April 10 is day 28 + 10 = 38. Since March 1 is a Sunday, day 10 of any month is 9 days
        // later, a Tuesday, in week 2 (days 8 to 14).
        QDate date = new(12026, QMonth.April, 10);
        Assert.Equal(
            (12026, QMonth.April, 10, 38, QDayOfWeek.Tuesday, 2, false, false),
            (date.Year, date.Month, date.Day, date.DayOfYear, date.DayOfWeek, date.WeekOfMonth, date.IsIntermission, date.IsLeapYear));

        // Day 364 = 13 × 28 closes the thirteenth month, Quenary, on a Saturday in week 4.
        QDate lastRegular = new(12026, 364);
        Assert.Equal((QMonth.Quenary, 28, QDayOfWeek.Saturday, 4), (lastRegular.Month, lastRegular.Day, lastRegular.DayOfWeek, lastRegular.WeekOfMonth));

        // Intermission days stand outside the weekly cycle, so they report QDayOfWeek.Intermission
        // and week 0.
        QDate intermission = new(12024, QMonth.Intermission, 2);
        Assert.Equal(
            (366, QDayOfWeek.Intermission, 0, true, true),
            (intermission.DayOfYear, intermission.DayOfWeek, intermission.WeekOfMonth, intermission.IsIntermission, intermission.IsLeapYear));
    }

    [Fact]
    public void ConvertsBetweenGregorianAndQ()
    {
        Assert.Equal(YearStart, QDate.FromDateTime(new DateTime(2025, 12, 21)));
        Assert.Equal(YearStart, QDate.FromGregorian(2025, 12, 21));
        Assert.Equal(new DateTime(2025, 12, 21), YearStart.ToDateTime());
        Assert.True(YearStart.TryToDateTime(out DateTime converted));
        Assert.Equal(new DateTime(2025, 12, 21), converted);
        YearStart.ToGregorian(out int year, out int month, out int day);
        Assert.Equal((2025, 12, 21), (year, month, day));

        // Today is read before and after the call, so the check still holds if midnight passes
        // while it runs.
        DateTime before = DateTime.Today;
        Assert.InRange(QDate.Today.ToDateTime(), before, DateTime.Today);
    }

    /// <summary>Days before Gregorian year 1 have no DateTime.</summary>
    [Fact]
    public void ToDateTimeFailsBeforeGregorianYearOne()
    {
        // Gregorian 0-12-31 is the day before DateTime's first day, 1-1-1. TryToDateTime reports
        // this with false, while ToDateTime throws.
        QDate lastBeforeYearOne = QDate.FromGregorian(0, 12, 31);
        Assert.False(lastBeforeYearOne.TryToDateTime(out _));
        Assert.Throws<InvalidOperationException>(() => lastBeforeYearOne.ToDateTime());
        Assert.True(lastBeforeYearOne.AddDays(1).TryToDateTime(out DateTime first));
        Assert.Equal(new DateTime(1, 1, 1), first);
    }

    [Fact]
    public void DayNumbersCoverTheRange()
    {
        Assert.Equal(0, QDate.MinValue.DayNumber);
        Assert.Equal(QDate.MinValue, QDate.FromDayNumber(0));
        Assert.Equal(QDate.MaxValue, QDate.FromDayNumber(QDate.MaxValue.DayNumber));
        // Q year 1 has 365 days, numbered 0 to 364, so year 2 opens on day number 365.
        Assert.Equal(365, new QDate(2, 1).DayNumber);
        // Subtracting two dates gives a count of days: December 21 to January 1 is 11.
        Assert.Equal(11, QDate.FromGregorian(2026, 1, 1) - YearStart);
    }

    /// <summary>MinValue and MaxValue are the Gregorian days the calendar names, and nothing passes them.</summary>
    [Fact]
    public void RangeEndsHold()
    {
        // MinValue is Q 00001-01-01 on Gregorian -10000-12-21, and MaxValue is the Intermission of
        // 19999 on 9999-12-20.
        QDate.MinValue.ToGregorian(out int minYear, out int minMonth, out int minDay);
        Assert.Equal((-10000, 12, 21), (minYear, minMonth, minDay));
        QDate.MaxValue.ToGregorian(out int maxYear, out int maxMonth, out int maxDay);
        Assert.Equal((9999, 12, 20), (maxYear, maxMonth, maxDay));
        Assert.Equal((19999, QMonth.Intermission), (QDate.MaxValue.Year, QDate.MaxValue.Month));

        // Each entry point is checked against the range on its own: day numbers, AddDays, operator
        // +, both Gregorian sources, AddYears and AddMonths.
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.FromDayNumber(-1));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.FromDayNumber(QDate.MaxValue.DayNumber + 1));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.MinValue.AddDays(-1));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.MaxValue + 1);
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.FromGregorian(-10000, 12, 20));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.FromGregorian(9999, 12, 21));
        // 9999-12-25 is a valid DateTime but would fall in Q year 20000.
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.FromDateTime(new DateTime(9999, 12, 25)));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.MaxValue.AddYears(1));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDate.MinValue.AddMonths(-1));
    }

    [Fact]
    public void ArithmeticMovesByDaysWeeksMonthsAndYears()
    {
        Assert.Equal(new QDate(12026, QMonth.April, 1), YearStart.AddDays(28));
        Assert.Equal(new QDate(12026, QMonth.March, 8), YearStart.AddWeeks(1));
        // Months count 13 to a year with Intermission skipped, so 13 months from March 1 is the
        // next March 1.
        Assert.Equal(new QDate(12027, QMonth.March, 1), YearStart.AddMonths(13));
        Assert.Equal(new QDate(12028, QMonth.March, 1), YearStart.AddYears(2));
        Assert.Equal(new QDate(12026, QMonth.March, 2), YearStart + 1);
        // The day before YearStart is the single intermission day that closes 12025.
        Assert.Equal(new QDate(12025, QMonth.Intermission, 1), YearStart - 1);
    }

    /// <summary>Floor division carries negative month offsets into earlier years; intermission days move by 28 days.</summary>
    [Fact]
    public void AddMonthsGoesBackAcrossYears()
    {
        QDate march5 = new(12026, QMonth.March, 5);
        Assert.Equal(new QDate(12025, QMonth.Quenary, 5), march5.AddMonths(-1));
        // With March as month 0, -14 months floors to -2 years with 12 months left over, so the
        // result is Quenary of 12024. For -1 the same steps give -1 year, which is Quenary of
        // 12025.
        Assert.Equal(new QDate(12024, QMonth.Quenary, 5), march5.AddMonths(-14));
        // Intermission 1 of 12025 is day 365; 28 days on is day 28 of 12026, March 28.
        Assert.Equal(new QDate(12026, QMonth.March, 28), new QDate(12025, QMonth.Intermission, 1).AddMonths(1));
    }

    /// <summary>Intermission day 2 becomes day 1 in a 365-day year and stays day 2 in a 366-day one.</summary>
    [Fact]
    public void AddYearsClampsIntermissionDayTwo()
    {
        // Gregorian 2025 is not a leap year, so 12025 has one intermission day and day 2 clamps to
        // 1. 12028 ends in leap year 2028, so day 2 stays.
        QDate leapDay = new(12024, QMonth.Intermission, 2);
        Assert.Equal(new QDate(12025, QMonth.Intermission, 1), leapDay.AddYears(1));
        Assert.Equal(new QDate(12028, QMonth.Intermission, 2), leapDay.AddYears(4));
    }

    [Fact]
    public void AnniversariesFollowTheMonthAndDay()
    {
        QDate birth = new(12000, QMonth.May, 10);
        QDate anniversary = new(12026, QMonth.May, 10);
        Assert.Equal(anniversary, birth.AnniversaryIn(12026));
        Assert.Equal(anniversary, birth.NextAnniversaryOnOrAfter(anniversary));
        // One day after this year's anniversary, the next one falls in the following year.
        Assert.Equal(new QDate(12027, QMonth.May, 10), birth.NextAnniversaryOnOrAfter(anniversary + 1));
        Assert.Equal(26, birth.YearsUntil(anniversary));
    }

    /// <summary>An anniversary not yet reached does not count, going forward or back.</summary>
    [Fact]
    public void YearsUntilCountsOnlyPassedAnniversaries()
    {
        QDate birth = new(12000, QMonth.May, 10);
        QDate anniversary = new(12026, QMonth.May, 10);
        // The day before the 26th anniversary has passed only 25.
        Assert.Equal(25, birth.YearsUntil(anniversary - 1));
        Assert.Equal(-26, anniversary.YearsUntil(birth));
        // Going back from the 26th anniversary to the day after birth does not pass the birth
        // anniversary itself, so the count is -25, not -26.
        Assert.Equal(-25, anniversary.YearsUntil(birth + 1));
        Assert.Equal(0, birth.YearsUntil(birth));
    }

    [Fact]
    public void FormatsTheGOAndDForms()
    {
        // "O" writes a five-digit year, the month number and the day. ToString() and "" give the
        // weekday, month name, day and year, while "D" drops the weekday.
        Assert.Equal("12026-01-01", YearStart.ToString("O"));
        Assert.Equal("Sunday, March 1, 12026", YearStart.ToString());
        Assert.Equal("Sunday, March 1, 12026", YearStart.ToString(""));
        Assert.Equal("March 1, 12026", YearStart.ToString("D"));
        // The intermission day has no weekday, so its text starts with the month name.
        Assert.Equal("Intermission 1, 12025", (YearStart - 1).ToString("G"));
        Assert.Equal("00001-01-01", QDate.MinValue.ToString("O"));
        Assert.Throws<FormatException>(() => YearStart.ToString("X"));
    }

    [Fact]
    public void ParsesTheOForm()
    {
        Assert.Equal(YearStart, QDate.Parse("12026-01-01"));
        // Parse reads only the O form, with whitespace around it allowed.
        Assert.True(QDate.TryParse(" 12024-14-02 ", out QDate leapDay));
        Assert.Equal(new QDate(12024, QMonth.Intermission, 2), leapDay);
        Assert.Equal(QDate.MaxValue, QDate.Parse(QDate.MaxValue.ToString("O")));
        Assert.Throws<FormatException>(() => QDate.Parse("March 1, 12026"));
    }

    /// <summary>Every malformed or out-of-range text gives false rather than an exception.</summary>
    [Fact]
    public void TryParseRejectsBadText()
    {
        // Rejected in turn: a leading sign, a missing day, a signed month, month 15, day 29,
        // Intermission day 2 in the 365-day year 12026, and years 0 and 20000.
        string?[] texts = [null, "-12026-01-01", "12026-01", "12026-+1-01", "12026-15-01", "12026-01-29", "12026-14-02", "00000-01-01", "20000-01-01"];
        foreach (string? text in texts)
        {
            Assert.False(QDate.TryParse(text, out _), text);
        }
    }

    [Fact]
    public void ComparesAndSortsDates()
    {
        QDate later = YearStart + 1;
        Assert.True(YearStart < later && YearStart <= later && later > YearStart && later >= YearStart && YearStart != later);
        Assert.True(YearStart == new QDate(12026, 1) && YearStart.Equals((object)new QDate(12026, 1)));
        Assert.False(YearStart.Equals((object)YearStart.ToString()));
        Assert.Equal(-1, YearStart.CompareTo(later));
        // Null compares below every date, while an object of another type throws instead of
        // returning a value.
        Assert.Equal(1, YearStart.CompareTo(null));
        Assert.Throws<ArgumentException>(() => YearStart.CompareTo((object)YearStart.ToDateTime()));

        List<QDate> dates = [later, QDate.MaxValue, YearStart, QDate.MinValue];
        // Sort uses this same ordering, which is the order of the days.
        dates.Sort();
        Assert.Equal([QDate.MinValue, YearStart, later, QDate.MaxValue], dates);
    }
}
