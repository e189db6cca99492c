/*
 * Tests QDateTime, a QDate joined to a time of day: construction and checks on each clock part,
 * tick arithmetic that rolls over midnight, calendar arithmetic that keeps the time, range ends,
 * conversion with DateTime, the O, G, D and T formats, parsing and ordering. YearEndEvening sits
 * half an hour before Q 12026 begins, so small clock steps cross a year boundary. Afternoon has a
 * millisecond part, so formats and round trips show the full fraction.
 */
namespace QCalendar.Tests;

/// <summary>The jobs of <see cref="QDateTime"/>, then the rules they rest on.</summary>
public class QDateTimeTests
{
    private static readonly QDate YearStart = new(12026, QMonth.March, 1);

    // Gregorian December 21, 2025, 14:05:09.123.
    private static readonly QDateTime Afternoon = new(12026, QMonth.March, 1, 14, 5, 9, 123);

    // Gregorian December 20, 2025, 23:30, half an hour before Q 12026 starts.
    private static readonly QDateTime YearEndEvening = new(12025, QMonth.Intermission, 1, 23, 30, 0);

    [Fact]
    public void ConstructorsJoinDateAndTime()
    {
        Assert.Equal(YearStart, Afternoon.Date);
        Assert.Equal(new TimeSpan(0, 14, 5, 9, 123), Afternoon.TimeOfDay);
        Assert.Equal((14, 5, 9, 123), (Afternoon.Hour, Afternoon.Minute, Afternoon.Second, Afternoon.Millisecond));
        // The TimeSpan parts here are days, hours, minutes, seconds and milliseconds, with zero
        // days.
        Assert.Equal(Afternoon, new QDateTime(YearStart, new TimeSpan(0, 14, 5, 9, 123)));
        // Constructors given only a date set the time to midnight.
        Assert.Equal(new QDateTime(YearStart), new QDateTime(12026, QMonth.March, 1));
        Assert.Equal(TimeSpan.Zero, new QDateTime(YearStart).TimeOfDay);
        Assert.Equal(new TimeSpan(23, 30, 0), YearEndEvening.TimeOfDay);
    }

    /// <summary>Each clock part is checked on its own, and a time of day of 24 hours does not roll into the next day.</summary>
    [Fact]
    public void ConstructorsRejectClockPartsOutOfRange()
    {
        // Each value is one past its top, and a 24-hour or negative TimeSpan is rejected rather
        // than moved into a next or previous day.
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDateTime(12026, QMonth.March, 1, 24, 0, 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDateTime(12026, QMonth.March, 1, 0, 60, 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDateTime(12026, QMonth.March, 1, 0, 0, 60));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDateTime(12026, QMonth.March, 1, 0, 0, 0, 1000));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDateTime(YearStart, TimeSpan.FromHours(24)));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDateTime(YearStart, TimeSpan.FromTicks(-1)));
    }

    /// <summary>Clock arithmetic rolls over midnight into the next Q year; calendar arithmetic keeps the time of day.</summary>
    [Fact]
    public void ArithmeticRollsOverDaysAndKeepsTheTime()
    {
        // 23:30 plus 30 minutes is midnight of March 1, so the date moves from the close of 12025
        // into 12026.
        Assert.Equal(new QDateTime(12026, QMonth.March, 1), YearEndEvening.AddMinutes(30));
        Assert.Equal(new QDateTime(12026, QMonth.March, 1, 0, 30, 0), YearEndEvening.AddHours(1));
        Assert.Equal(new QDateTime(12025, QMonth.Intermission, 1, 23, 30, 1), YearEndEvening.AddSeconds(1));
        Assert.Equal(new QDateTime(12025, QMonth.Intermission, 1, 23, 29, 59, 999), YearEndEvening.AddMilliseconds(-1));
        Assert.Equal(YearEndEvening.AddHours(25), YearEndEvening.Add(TimeSpan.FromHours(25)));
        Assert.Equal(YearEndEvening.AddHours(2), YearEndEvening + TimeSpan.FromHours(2));
        Assert.Equal(YearEndEvening.AddHours(-2), YearEndEvening - TimeSpan.FromHours(2));
        // Subtracting two QDateTimes gives a TimeSpan, not a day count.
        Assert.Equal(TimeSpan.FromMinutes(30), new QDateTime(YearStart) - YearEndEvening);

        Assert.Equal(new QDateTime(12026, QMonth.March, 1, 23, 30, 0), YearEndEvening.AddDays(1));
        // Intermission 1 of 12025 is day 365; 7 days on is March 7 and 28 days on is March 28,
        // still at 23:30.
        Assert.Equal(new QDateTime(12026, QMonth.March, 7, 23, 30, 0), YearEndEvening.AddWeeks(1));
        Assert.Equal(new QDateTime(12026, QMonth.March, 28, 23, 30, 0), YearEndEvening.AddMonths(1));
        Assert.Equal(new QDateTime(12026, QMonth.Intermission, 1, 23, 30, 0), YearEndEvening.AddYears(1));
    }

    /// <summary>No tick before MinValue or after MaxValue can be reached.</summary>
    [Fact]
    public void RangeEndsHold()
    {
        // The range is checked to the tick, in both directions.
        Assert.Throws<ArgumentOutOfRangeException>(() => QDateTime.MaxValue.Add(TimeSpan.FromTicks(1)));
        Assert.Throws<ArgumentOutOfRangeException>(() => QDateTime.MinValue - TimeSpan.FromTicks(1));
        // DateTime.MaxValue falls on 9999-12-31, which is in Q year 20000.
        Assert.Throws<ArgumentOutOfRangeException>(() => QDateTime.FromDateTime(DateTime.MaxValue));
    }

    [Fact]
    public void ConvertsToAndFromDateTime()
    {
        DateTime gregorian = new(2025, 12, 21, 14, 5, 9, 123);
        Assert.Equal(Afternoon, QDateTime.FromDateTime(gregorian));
        Assert.Equal(gregorian, Afternoon.ToDateTime());
        Assert.True(Afternoon.TryToDateTime(out DateTime converted));
        Assert.Equal(gregorian, converted);
        // QDateTime.MinValue lies in Gregorian year -10000, before any DateTime.
        Assert.False(QDateTime.MinValue.TryToDateTime(out _));
        Assert.Throws<InvalidOperationException>(() => QDateTime.MinValue.ToDateTime());

        DateTime localBefore = DateTime.Now;
        DateTime utcBefore = DateTime.UtcNow;
        // Each clock is read before and after its call, so the range holds however the call is
        // timed.
        Assert.InRange(QDateTime.Now.ToDateTime(), localBefore, DateTime.Now);
        Assert.InRange(QDateTime.UtcNow.ToDateTime(), utcBefore, DateTime.UtcNow);
        DateTime todayBefore = DateTime.Today;
        Assert.InRange(QDateTime.Today.ToDateTime(), todayBefore, DateTime.Today);
    }

    [Fact]
    public void FormatsTheGODAndTForms()
    {
        // "O" writes seven fraction digits, whole ticks, while the default form stops at seconds.
        Assert.Equal("12026-01-01T14:05:09.1230000", Afternoon.ToString("O"));
        Assert.Equal("Sunday, March 1, 12026 14:05:09", Afternoon.ToString());
        Assert.Equal("Sunday, March 1, 12026", Afternoon.ToString("D"));
        Assert.Equal("14:05:09", Afternoon.ToString("T"));
        Assert.Throws<FormatException>(() => Afternoon.ToString("X"));
    }

    [Fact]
    public void ParsesTheOFormAndABareDate()
    {
        Assert.Equal(Afternoon, QDateTime.Parse("12026-01-01T14:05:09.1230000"));
        // A bare date parses as midnight, and surrounding whitespace is trimmed.
        Assert.Equal(new QDateTime(YearStart), QDateTime.Parse(" 12026-01-01 "));
        // 4567 ticks below the millisecond survive the round trip because "O" writes every tick.
        QDateTime precise = Afternoon.Add(TimeSpan.FromTicks(4567));
        Assert.True(QDateTime.TryParse(precise.ToString("O"), out QDateTime parsed));
        Assert.Equal(precise, parsed);
        Assert.Throws<FormatException>(() => QDateTime.Parse("12026-01-01 14:05"));
    }

    /// <summary>A bad date part, or a time part that is not under one day, gives false.</summary>
    [Fact]
    public void TryParseRejectsBadText()
    {
        // Rejected in turn: month 15, 24:00 (a full day), a leading day count, and a negative
        // time.
        string?[] texts = [null, "12026-15-01T00:00", "12026-01-01T24:00", "12026-01-01T1.00:00", "12026-01-01T-01:00"];
        foreach (string? text in texts)
        {
            Assert.False(QDateTime.TryParse(text, out _), text);
        }
    }

    [Fact]
    public void ComparesAndSortsDateTimes()
    {
        QDateTime later = Afternoon.AddMilliseconds(1);
        Assert.True(Afternoon < later && Afternoon <= later && later > Afternoon && later >= Afternoon && Afternoon != later);
        // A round trip through DateTime gives back an equal value.
        Assert.True(Afternoon == QDateTime.FromDateTime(Afternoon.ToDateTime()) && Afternoon.Equals((object)QDateTime.FromDateTime(Afternoon.ToDateTime())));
        Assert.False(Afternoon.Equals((object)Afternoon.Date));
        Assert.Equal(1, later.CompareTo(Afternoon));
        Assert.Equal(1, Afternoon.CompareTo(null));
        // A QDate is neither equal nor comparable to a QDateTime; comparing with one throws.
        Assert.Throws<ArgumentException>(() => Afternoon.CompareTo((object)Afternoon.Date));

        List<QDateTime> values = [later, QDateTime.MaxValue, Afternoon, QDateTime.MinValue];
        values.Sort();
        Assert.Equal([QDateTime.MinValue, Afternoon, later, QDateTime.MaxValue], values);
    }
}
