namespace QCalendar;

/// <summary>
/// Whole-calendar constants and the year-start rule.
///
/// Q year N starts on December 21 of Gregorian year N - 10001 and ends on
/// December 20 of Gregorian year N - 10000. Q year numbers are therefore
/// 10000 plus the Gregorian year in which the Q year ends: Q 12026 runs from
/// December 21, 2025, to December 20, 2026.
/// </summary>
public static class QCalendarSystem
{
    /// <summary>Number of regular months: March through Quenary.</summary>
    public const int MonthsPerYear = 13;

    /// <summary>Length of each regular month: four seven-day weeks.</summary>
    public const int DaysPerMonth = 28;

    /// <summary>Length of every regular week.</summary>
    public const int DaysPerWeek = 7;

    /// <summary>Weeks in a regular month.</summary>
    public const int WeeksPerMonth = 4;

    /// <summary>Days in the thirteen regular months together.</summary>
    public const int MonthDaysPerYear = MonthsPerYear * DaysPerMonth;

    /// <summary>Additive constant of the Q year numbering.</summary>
    public const int EpochOffset = 10000;

    /// <summary>The Gregorian month of a Q year's first day.</summary>
    public const int YearStartGregorianMonth = 12;

    /// <summary>The Gregorian day-of-month of a Q year's first day.</summary>
    public const int YearStartGregorianDay = 21;

    /// <summary>
    /// The Gregorian year in which Q year <paramref name="qYear"/> ends.
    /// </summary>
    public static int GregorianYearOfEnd(int qYear) => qYear - EpochOffset;

    /// <summary>
    /// The Gregorian year in which Q year <paramref name="qYear"/> starts,
    /// on December 21.
    /// </summary>
    public static int GregorianYearOfStart(int qYear) => qYear - EpochOffset - 1;

    /// <summary>
    /// Civil day number of the first day of Q year <paramref name="qYear"/>:
    /// December 21 of <see cref="GregorianYearOfStart"/>.
    /// </summary>
    internal static int StartDayNumber(int qYear)
        => CivilDate.ToDayNumber(
            GregorianYearOfStart(qYear),
            YearStartGregorianMonth,
            YearStartGregorianDay);

    /// <summary>Days in Q year <paramref name="qYear"/>, 365 or 366.</summary>
    public static int DaysInYear(int qYear)
        => StartDayNumber(qYear + 1) - StartDayNumber(qYear);

    /// <summary>
    /// Whether Q year <paramref name="qYear"/> has 366 days, which is when the
    /// Gregorian year it ends in is a leap year.
    /// </summary>
    public static bool IsLeapYear(int qYear)
        => CivilDate.IsGregorianLeapYear(GregorianYearOfEnd(qYear));

    /// <summary>
    /// Calendar days in the December intermission of Q year
    /// <paramref name="qYear"/>: 1 or 2.
    /// </summary>
    public static int IntermissionDaysInYear(int qYear)
        => DaysInYear(qYear) - MonthDaysPerYear;

    /// <summary>Calendar days in Q month <paramref name="month"/> of Q year <paramref name="qYear"/>.</summary>
    public static int DaysInMonth(int qYear, QMonth month)
        => month == QMonth.Intermission ? IntermissionDaysInYear(qYear) : DaysPerMonth;

    /// <summary>
    /// Splits a 1-based Q day-of-year into Q month and day-of-month. Days past
    /// the thirteen regular months fall in the intermission.
    /// </summary>
    internal static void SplitDayOfYear(int dayOfYear, out QMonth month, out int dayOfMonth)
    {
        // Day-of-year 365 and, in a 366-day year, 366 land here as intermission days 1 and 2; 364
        // stays in Quenary as day 28.
        if (dayOfYear > MonthDaysPerYear)
        {
            month = QMonth.Intermission;
            dayOfMonth = dayOfYear - MonthDaysPerYear;
            return;
        }

        // Shifting to 0-based before dividing keeps day 28 in its own month: (28 - 1) / 28 is 0,
        // so March, while day 29 gives 1, April day 1.
        int monthIndex = (dayOfYear - 1) / DaysPerMonth;
        month = (QMonth)(monthIndex + 1);
        // Day-of-month is the remainder after whole earlier months: day-of-year 30 gives month
        // index 1 and 30 - 28 = 2, April 2.
        dayOfMonth = dayOfYear - monthIndex * DaysPerMonth;
    }

    /// <summary>Inverse of <see cref="SplitDayOfYear"/>; does not check that the month and day agree.</summary>
    internal static int ToDayOfYear(QMonth month, int dayOfMonth)
        => month == QMonth.Intermission
            ? MonthDaysPerYear + dayOfMonth
            : ((int)month - 1) * DaysPerMonth + dayOfMonth;

    /// <summary>
    /// Position within the week of day-of-month <paramref name="dayOfMonth"/>
    /// in <paramref name="month"/>: days 1, 8, 15 and 22 of every regular month
    /// are Sundays, because 28 is divisible by 7. The intermission has no such
    /// position and is <see cref="QDayOfWeek.Intermission"/>.
    /// </summary>
    internal static QDayOfWeek WeekDayOf(QMonth month, int dayOfMonth)
        => month == QMonth.Intermission
            ? QDayOfWeek.Intermission
            : (QDayOfWeek)((dayOfMonth - 1) % DaysPerWeek + 1);
}
