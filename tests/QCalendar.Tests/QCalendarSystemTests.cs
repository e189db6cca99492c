namespace QCalendar.Tests;

/// <summary>The year rules and the Gregorian arithmetic beneath every conversion.</summary>
public class QCalendarSystemTests
{
    [Fact]
    public void YearRulesFollowTheGregorianYearOfEnd()
    {
        Assert.Equal((366, true, 2), (QCalendarSystem.DaysInYear(12024), QCalendarSystem.IsLeapYear(12024), QCalendarSystem.IntermissionDaysInYear(12024)));
        Assert.Equal((365, false, 1), (QCalendarSystem.DaysInYear(12026), QCalendarSystem.IsLeapYear(12026), QCalendarSystem.IntermissionDaysInYear(12026)));
        Assert.Equal(2, QCalendarSystem.DaysInMonth(12024, QMonth.Intermission));
        Assert.Equal(28, QCalendarSystem.DaysInMonth(12024, QMonth.Quenary));
        Assert.Equal((2025, 2026), (QCalendarSystem.GregorianYearOfStart(12026), QCalendarSystem.GregorianYearOfEnd(12026)));
    }

    /// <summary>Century years leap only every 400 years, before year 0 too, where the eras count down.</summary>
    [Fact]
    public void GregorianArithmeticHandlesNegativeAndCenturyYears()
    {
        Assert.Equal(2, QDate.FromGregorian(2000, 3, 1) - QDate.FromGregorian(2000, 2, 28));
        Assert.Equal(1, QDate.FromGregorian(1900, 3, 1) - QDate.FromGregorian(1900, 2, 28));
        Assert.Equal(2, QDate.FromGregorian(-400, 3, 1) - QDate.FromGregorian(-400, 2, 28));
        Assert.Equal(1, QDate.FromGregorian(-100, 3, 1) - QDate.FromGregorian(-100, 2, 28));
        Assert.Equal(1, QDate.FromGregorian(0, 1, 1) - QDate.FromGregorian(-1, 12, 31));
        Assert.Equal((366, 365), (QCalendarSystem.DaysInYear(9600), QCalendarSystem.DaysInYear(9900)));

        (int, int, int)[] days = [(-9999, 1, 1), (-401, 3, 1), (-400, 2, 29), (-1, 12, 31), (0, 2, 29), (2000, 2, 29), (2100, 3, 1)];
        foreach ((int year, int month, int day) in days)
        {
            QDate.FromGregorian(year, month, day).ToGregorian(out int backYear, out int backMonth, out int backDay);
            Assert.Equal((year, month, day), (backYear, backMonth, backDay));
        }
    }

    /// <summary>December 20 closes a Q year and December 21 opens the next; January stays in the year begun in December.</summary>
    [Fact]
    public void YearTurnsBetweenDecemberTwentiethAndTwentyFirst()
    {
        QDate closing = QDate.FromGregorian(2025, 12, 20);
        Assert.Equal((12025, QMonth.Intermission, 1, 365), (closing.Year, closing.Month, closing.Day, closing.DayOfYear));
        QDate opening = QDate.FromGregorian(2024, 12, 21);
        Assert.Equal((12025, QMonth.March, 1, 1), (opening.Year, opening.Month, opening.Day, opening.DayOfYear));
        QDate january = QDate.FromGregorian(2026, 1, 1);
        Assert.Equal((12026, 12), (january.Year, january.DayOfYear));
    }

    /// <summary>Intermission day 2 is December 20 of a Gregorian leap year and exists in no other year.</summary>
    [Fact]
    public void IntermissionDayTwoOnlyInLeapYears()
    {
        Assert.Equal(new QDate(12024, QMonth.Intermission, 2), QDate.FromGregorian(2024, 12, 20));
        Assert.Throws<ArgumentOutOfRangeException>(() => new QDate(12026, QMonth.Intermission, 2));
    }
}
