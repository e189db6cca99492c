namespace QCalendar;

/// <summary>
/// Proleptic Gregorian dates as day numbers counted from 1970-01-01, computed
/// over 400-year cycles so that any year an <see cref="int"/> day number can
/// reach is covered.
/// </summary>
internal static class CivilDate
{
    /// <summary>Day number of 1970-01-01.</summary>
    internal const int UnixEpochDayNumber = 0;

    // Days from 0000-03-01 to 1970-01-01.
    private const int DaysFromEraStartToUnixEpoch = 719468;

    /// <summary>
    /// Days in 400 Gregorian years: 400 * 365 + 97 leap days = 146097, so every era has the same
    /// length and weekday pattern.
    /// </summary>
    private const int DaysPerEra = 146097;

    /// <summary>
    /// The Gregorian leap rule repeats exactly every 400 years, which is what lets each era be
    /// handled the same way.
    /// </summary>
    private const int YearsPerEra = 400;

    /// <summary>Day number of a proleptic Gregorian year, month and day.</summary>
    internal static int ToDayNumber(int year, int month, int day)
    {
        // Years are counted from March so that the leap day comes last.
        int marchYear = month <= 2 ? year - 1 : year;
        // Floor division for negative years: C# integer division truncates toward zero, so -1
        // would land in era 0 without subtracting 399 first.
        int era = (marchYear >= 0 ? marchYear : marchYear - (YearsPerEra - 1)) / YearsPerEra;
        int yearOfEra = marchYear - era * YearsPerEra;
        // March is 0 and February is 11, so a leap day is always the last day of its March-based
        // year and never shifts earlier months.
        int monthFromMarch = month > 2 ? month - 3 : month + 9;
        // (153 * m + 2) / 5 gives the days before month m counting from March: m = 1, April, gives
        // 31; m = 11, February, gives 337.
        int dayOfYear = (153 * monthFromMarch + 2) / 5 + day - 1;
        // A year-of-era up to 399 adds its leap days as /4 minus /100; the /400 term is not needed
        // inside one era.
        int dayOfEra = yearOfEra * 365 + yearOfEra / 4 - yearOfEra / 100 + dayOfYear;
        // Era 0 starts on 0000-03-01, 719468 days before 1970-01-01, so subtracting puts
        // 1970-01-01 at day number 0.
        return era * DaysPerEra + dayOfEra - DaysFromEraStartToUnixEpoch;
    }

    /// <summary>Proleptic Gregorian year, month and day of a day number.</summary>
    internal static void FromDayNumber(int dayNumber, out int year, out int month, out int day)
    {
        // Moves the count so 0 is 0000-03-01, the start of era 0, matching the shift used in
        // ToDayNumber.
        int shifted = dayNumber + DaysFromEraStartToUnixEpoch;
        // Same floor division as ToDayNumber, so days before 0000-03-01 fall in negative eras with
        // a non-negative day-of-era.
        int era = (shifted >= 0 ? shifted : shifted - (DaysPerEra - 1)) / DaysPerEra;
        int dayOfEra = shifted - era * DaysPerEra;
        // Takes out the extra leap days per 4, 100 and 400 years before dividing by 365; the last
        // term treats day 146096, the era's final leap day, as year 399 and not 400.
        int yearOfEra = (dayOfEra - dayOfEra / 1460 + dayOfEra / 36524 - dayOfEra / 146096) / 365;
        int marchYear = yearOfEra + era * YearsPerEra;
        int dayOfYear = dayOfEra - (365 * yearOfEra + yearOfEra / 4 - yearOfEra / 100);
        // Inverse of the month-length formula in ToDayNumber: dayOfYear 31 gives 157 / 153 = 1,
        // April.
        int monthFromMarch = (5 * dayOfYear + 2) / 153;
        day = dayOfYear - (153 * monthFromMarch + 2) / 5 + 1;
        month = monthFromMarch < 10 ? monthFromMarch + 3 : monthFromMarch - 9;
        // January and February belong to the March year before the calendar year, so they move on
        // one.
        year = marchYear + (month <= 2 ? 1 : 0);
    }

    /// <summary>Whether <paramref name="year"/> is a Gregorian leap year.</summary>
    internal static bool IsGregorianLeapYear(int year)
        => (year % 4 == 0 && year % 100 != 0) || year % 400 == 0;
}
