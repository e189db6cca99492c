using System.Globalization;

namespace QCalendar;

/// <summary>
/// A calendar day in the Q calendar as an immutable value type.
///
/// Internally the date is a day index counted from the first day of Q year 1,
/// which is December 21 of Gregorian year -10000.
///
/// Computed directly over day numbers with a 400-year-cycle civil-calendar
/// conversion rather than <see cref="DateOnly"/>, whose floor (Gregorian
/// year 1) cannot hold Q year 1.
/// </summary>
public readonly struct QDate : IEquatable<QDate>, IComparable<QDate>, IComparable, IFormattable
{
    /// <summary>Lowest representable Q year.</summary>
    public const int MinYear = 1;

    /// <summary>Highest representable Q year; its last day is December 20, Gregorian year 9999.</summary>
    public const int MaxYear = QCalendarSystem.EpochOffset * 2 - 1;

    /// <summary>
    /// The day count from MinCivilDay. The default value, 0, is MinValue, the first day of Q year
    /// 1.
    /// </summary>
    private readonly int _dayIndex;

    /// <summary>
    /// The unused bool keeps this apart from the public constructors; callers must have
    /// range-checked dayIndex first.
    /// </summary>
    private QDate(int dayIndex, bool _)
    {
        _dayIndex = dayIndex;
    }

    /// <summary>Constructs a date from Q year, month and day-of-month.</summary>
    public QDate(int year, QMonth month, int day)
    {
        ValidateYear(year);
        // Enum casts accept any int, so a month outside 1 to 14 has to be rejected here.
        if (month < QMonth.March || month > QMonth.Intermission)
        {
            throw new ArgumentOutOfRangeException(nameof(month), month, "Not a Q month.");
        }

        // Intermission has 1 or 2 days depending on the year; every regular month has 28.
        int daysInMonth = QCalendarSystem.DaysInMonth(year, month);
        if (day < 1 || day > daysInMonth)
        {
            throw new ArgumentOutOfRangeException(
                nameof(day), day,
                $"{month} of Q {year} has {daysInMonth} day(s).");
        }

        int dayOfYear = QCalendarSystem.ToDayOfYear(month, day);
        // Day-of-year is 1-based, hence the - 1; subtracting MinCivilDay rebases on the first Q
        // day.
        _dayIndex = QCalendarSystem.StartDayNumber(year) + dayOfYear - 1 - MinCivilDay;
    }

    /// <summary>Constructs a date from its 1-based Q day-of-year.</summary>
    public QDate(int year, int dayOfYear)
    {
        ValidateYear(year);
        int daysInYear = QCalendarSystem.DaysInYear(year);
        if (dayOfYear < 1 || dayOfYear > daysInYear)
        {
            throw new ArgumentOutOfRangeException(
                nameof(dayOfYear), dayOfYear, $"Q {year} has {daysInYear} days.");
        }

        // The range check on dayOfYear already keeps the result within year's days.
        _dayIndex = QCalendarSystem.StartDayNumber(year) + dayOfYear - 1 - MinCivilDay;
    }

    private static void ValidateYear(int year)
    {
        // The limits match MinCivilDay and MaxCivilDay, so a valid year never gives a day count
        // outside MinValue to MaxValue.
        if (year < MinYear || year > MaxYear)
        {
            throw new ArgumentOutOfRangeException(
                nameof(year), year, $"Q year must be between {MinYear} and {MaxYear}.");
        }
    }

    /// <summary>Earliest representable date: the start of Q year 1.</summary>
    public static QDate MinValue => new(0, true);

    /// <summary>Latest representable date: December 20, Gregorian year 9999, the last day of Q year 19999.</summary>
    public static QDate MaxValue => new(MaxCivilDay - MinCivilDay, true);

    /// <summary>The current date in the local time zone. Recomputed on each read.</summary>
    public static QDate Today => FromDateTime(DateTime.Now);

    /// <summary>
    /// Calendar days from Q year 1's first day to this date: 0 for it, 364
    /// for its last day.
    /// </summary>
    public int DayNumber => _dayIndex;

    /// <summary>
    /// Day number counted from 1970-01-01, the base CivilDate works in.
    /// </summary>
    internal int CivilDayNumber => _dayIndex + MinCivilDay;

    /// <summary>Q year number.</summary>
    public int Year
    {
        get
        {
            // Every calendar property decodes again from the day count; nothing is cached in the
            // struct.
            Decompose(out int year, out _);
            return year;
        }
    }

    /// <summary>Q month.</summary>
    public QMonth Month
    {
        get
        {
            Decompose(out _, out int dayOfYear);
            QCalendarSystem.SplitDayOfYear(dayOfYear, out QMonth month, out _);
            return month;
        }
    }

    /// <summary>Day within the month.</summary>
    public int Day
    {
        get
        {
            Decompose(out _, out int dayOfYear);
            QCalendarSystem.SplitDayOfYear(dayOfYear, out _, out int day);
            return day;
        }
    }

    /// <summary>1-based day within the Q year. An intermission day 2 has day-of-year 366.</summary>
    public int DayOfYear
    {
        get
        {
            Decompose(out _, out int dayOfYear);
            return dayOfYear;
        }
    }

    /// <summary>
    /// Position within the week: Sunday is 1 through Saturday is 7, following
    /// the day-of-month; <see cref="QDayOfWeek.Intermission"/> on the
    /// intermission's days.
    /// </summary>
    public QDayOfWeek DayOfWeek
    {
        get
        {
            Decompose(out _, out int dayOfYear);
            QCalendarSystem.SplitDayOfYear(dayOfYear, out QMonth month, out int day);
            return QCalendarSystem.WeekDayOf(month, day);
        }
    }

    /// <summary>Whether this day is one of the December intermission's days.</summary>
    public bool IsIntermission => Month == QMonth.Intermission;

    /// <summary>Whether this date's Q year has 366 days.</summary>
    public bool IsLeapYear => QCalendarSystem.IsLeapYear(Year);

    /// <summary>
    /// Week within the month: 1 through 4 in the regular months, 0 on the
    /// intermission.
    /// </summary>
    public int WeekOfMonth
    {
        get
        {
            Decompose(out _, out int dayOfYear);
            QCalendarSystem.SplitDayOfYear(dayOfYear, out QMonth month, out int day);
            return month == QMonth.Intermission ? 0 : (day - 1) / QCalendarSystem.DaysPerWeek + 1;
        }
    }

    /// <summary>
    /// Gets the Q year from the Gregorian date: from December 21 on, the date is in the Q year that
    /// ends the next Gregorian year.
    /// </summary>
    private void Decompose(out int year, out int dayOfYear)
    {
        int civilDay = CivilDayNumber;
        CivilDate.FromDayNumber(civilDay, out int gregorianYear, out int gregorianMonth, out int gregorianDay);

        // December 21 or later starts the next Q year; December 25, 2025 is Q 12026, and December
        // 20, 2025 is still Q 12025.
        bool afterYearStart = gregorianMonth > QCalendarSystem.YearStartGregorianMonth
            || (gregorianMonth == QCalendarSystem.YearStartGregorianMonth
                && gregorianDay >= QCalendarSystem.YearStartGregorianDay);

        // Example: December 21, 2025 gives 2025 + 10000 + 1 = 12026 and day-of-year 1.
        year = gregorianYear + QCalendarSystem.EpochOffset + (afterYearStart ? 1 : 0);
        dayOfYear = civilDay - QCalendarSystem.StartDayNumber(year) + 1;
    }

    /// <summary>
    /// A date from a day count measured from Q year 1's first day: 0 for it,
    /// 364 for its last day, up to <see cref="MaxValue"/>.
    /// </summary>
    public static QDate FromDayNumber(int dayNumber)
    {
        // Checks the same span that AddDays and FromGregorian enforce, so MaxValue.DayNumber is
        // the largest accepted value.
        if (dayNumber < 0 || dayNumber > MaxCivilDay - MinCivilDay)
        {
            throw new ArgumentOutOfRangeException(
                nameof(dayNumber), dayNumber, "Outside the representable range.");
        }

        return new QDate(dayNumber, true);
    }

    /// <summary>
    /// The date this many calendar days away, forward or back. Throws when the
    /// result is outside the representable range.
    /// </summary>
    public QDate AddDays(int days)
    {
        // Adds in long so a large days argument cannot overflow int before the range check.
        long dayIndex = (long)_dayIndex + days;
        if (dayIndex < 0 || dayIndex > MaxCivilDay - MinCivilDay)
        {
            throw new ArgumentOutOfRangeException(nameof(days), days, "The result is outside the representable range.");
        }

        return new QDate((int)dayIndex, true);
    }

    /// <summary>The date this many weeks away: <c>AddDays(weeks * 7)</c>.</summary>
    public QDate AddWeeks(int weeks) => AddDays(weeks * QCalendarSystem.DaysPerWeek);

    /// <summary>
    /// The date this many months away, keeping the day-of-month. An
    /// intermission date moves by whole 28-day months instead. Throws outside
    /// the representable years.
    /// </summary>
    public QDate AddMonths(int months)
    {
        int year = Year;
        int dayOfYear = DayOfYear;
        QCalendarSystem.SplitDayOfYear(dayOfYear, out QMonth month, out int day);

        // Intermission has no matching day in regular months, so an intermission date moves by day
        // count instead.
        if (month == QMonth.Intermission)
        {
            // An intermission date moves in whole 28-day months.
            return AddDays(months * QCalendarSystem.DaysPerMonth);
        }

        // 0-based month index plus the offset; floor division carries into the years for negative
        // offsets too.
        int monthIndex = (int)month - 1 + months;
        // FloorDiv rather than / so that going back: March minus 1 month gives index -1, year -1,
        // month 12, Quenary.
        int yearDelta = FloorDiv(monthIndex, QCalendarSystem.MonthsPerYear);
        int newMonthIndex = monthIndex - yearDelta * QCalendarSystem.MonthsPerYear;
        // Regular months all have 28 days, so the day always exists; the constructor throws if the
        // year goes out of range.
        return new QDate(year + yearDelta, (QMonth)(newMonthIndex + 1), day);
    }

    /// <summary>
    /// The date this many whole Q years away, keeping the month and day: an
    /// intermission day 2 clamps to day 1 in a 365-day year. Throws outside
    /// the representable years.
    /// </summary>
    public QDate AddYears(int years)
    {
        // One decode gives both year and day-of-year, instead of separate Year, Month and Day
        // reads.
        Decompose(out int year, out int dayOfYear);
        QCalendarSystem.SplitDayOfYear(dayOfYear, out QMonth month, out int day);

        int newYear = year + years;
        // Checked before the clamp below, whose IntermissionDaysInYear needs a year in range.
        ValidateYear(newYear);

        if (month == QMonth.Intermission)
        {
            // Intermission day 2 only exists in a 366-day year; in a 365-day year it becomes day
            // 1.
            day = Math.Min(day, QCalendarSystem.IntermissionDaysInYear(newYear));
        }

        return new QDate(newYear, month, day);
    }

    /// <summary>
    /// The date with the same month and day-of-month as this one, in Q year
    /// <paramref name="year"/>. An intermission day 2 clamps to day 1 in the
    /// common 365-day year.
    /// </summary>
    public QDate AnniversaryIn(int year)
    {
        // Only the year is used; AddYears keeps the month and day, with the intermission clamp.
        Decompose(out int myYear, out _);
        return AddYears(year - myYear);
    }

    /// <summary>The first anniversary of this date that falls on or after <paramref name="date"/>.</summary>
    public QDate NextAnniversaryOnOrAfter(QDate date)
    {
        date.Decompose(out int dateYear, out _);
        // The anniversary in date's own year is tried first; if it is already past, the next
        // year's is the answer.
        QDate candidate = AnniversaryIn(dateYear);
        // A clamped intermission day 2 can give a candidate one day earlier than an exact match
        // would be.
        return candidate >= date ? candidate : AnniversaryIn(dateYear + 1);
    }

    /// <summary>
    /// The whole number of anniversaries of this date that have passed at
    /// <paramref name="date"/>: 1 from the first anniversary on, 0 the day
    /// before it.
    /// </summary>
    public int YearsUntil(QDate date)
    {
        Decompose(out int myYear, out _);
        date.Decompose(out int dateYear, out _);
        // Difference of year numbers only; the check below subtracts one when the anniversary in
        // dateYear has not come yet.
        int years = dateYear - myYear;

        // Adjust for anniversaries that already happened or did not happen
        // yet in the later date's year.
        if (years > 0 && AnniversaryIn(dateYear) > date)
        {
            years--;
        }
        else if (years < 0 && AnniversaryIn(dateYear) < date)
        {
            years++;
        }

        return years;
    }

    /// <summary>
    /// Integer division rounded toward negative infinity: FloorDiv(-1, 13) is -1, not the truncated
    /// 0.
    /// </summary>
    private static int FloorDiv(int value, int divisor)
    {
        int quotient = value / divisor;
        // Subtracts 1 only when there is a remainder and the signs differ, the case where
        // truncation rounds up.
        return value % divisor == 0 || (value < 0) == (divisor < 0) ? quotient : quotient - 1;
    }

    // The first Q day is the first day of Q year 1, December 21 of Gregorian year -10000.
    private static readonly int MinCivilDay = QCalendarSystem.StartDayNumber(MinYear);
    /// <summary>
    /// The day before Q year 20000 starts, which is December 20 of Gregorian 9999.
    /// </summary>
    private static readonly int MaxCivilDay = QCalendarSystem.StartDayNumber(MaxYear + 1) - 1;
    /// <summary>
    /// Number of digits in MaxYear, so the O form zero-pads every year to the same width.
    /// </summary>
    private static readonly int YearDigits = MaxYear.ToString(CultureInfo.InvariantCulture).Length;

    /// <summary>
    /// Converts a Gregorian date; the inverse of <see cref="ToDateTime"/>. Throws for December 21
    /// to 31 of Gregorian 9999, which are past <see cref="MaxValue"/>.
    /// </summary>
    public static QDate FromDateTime(DateTime value)
        => FromGregorian(value.Year, value.Month, value.Day);

    /// <summary>
    /// The corresponding <see cref="DateTime"/>. Throws for days outside
    /// Gregorian years 1 to 9999.
    /// </summary>
    public DateTime ToDateTime()
    {
        // Shares the range check with TryToDateTime, so both give the same answer.
        if (!TryToDateTime(out DateTime result))
        {
            throw new InvalidOperationException(
                $"Q {this:O} is outside the range System.DateTime can represent (Gregorian years 1 to 9999).");
        }

        return result;
    }

    /// <summary>
    /// Converts to the corresponding <see cref="DateTime"/> when one exists,
    /// returning <c>false</c> for days outside Gregorian years 1 to 9999.
    /// </summary>
    public bool TryToDateTime(out DateTime result)
    {
        // CivilDate handles the whole Q range, also the years before Gregorian 1 that DateTime
        // cannot hold.
        CivilDate.FromDayNumber(CivilDayNumber, out int gregorianYear, out int gregorianMonth, out int gregorianDay);
        // DateTime only holds years 1 to 9999; all Q years before 10002 are partly or fully before
        // Gregorian 1.
        if (gregorianYear is < 1 or > 9999)
        {
            result = DateTime.MinValue;
            return false;
        }

        // The kind is Unspecified, and the time is midnight.
        result = new DateTime(gregorianYear, gregorianMonth, gregorianDay);
        return true;
    }

    /// <summary>The proleptic Gregorian year, month and day this date falls on, also outside <see cref="DateTime"/>'s range.</summary>
    public void ToGregorian(out int year, out int month, out int day)
        => CivilDate.FromDayNumber(CivilDayNumber, out year, out month, out day);

    /// <summary>
    /// A date from a proleptic Gregorian year, month and day, also outside
    /// <see cref="DateTime"/>'s range. Throws outside the representable Q range.
    /// </summary>
    public static QDate FromGregorian(int year, int month, int day)
    {
        int civilDay = CivilDate.ToDayNumber(year, month, day);
        // ToDayNumber takes month and day as given; only the result has to fall in the Q range.
        if (civilDay < MinCivilDay || civilDay > MaxCivilDay)
        {
            throw new ArgumentOutOfRangeException(nameof(year), year, "Outside the representable Q range.");
        }

        return new QDate(civilDay - MinCivilDay, true);
    }

    /// <summary>Calendar days from <paramref name="right"/> to <paramref name="left"/>; negative when <paramref name="left"/> is earlier.</summary>
    public static int operator -(QDate left, QDate right) => left._dayIndex - right._dayIndex;
    /// <summary>Same as <see cref="AddDays"/>.</summary>
    public static QDate operator +(QDate date, int days) => date.AddDays(days);
    /// <summary>Same as <see cref="AddDays"/>.</summary>
    public static QDate operator -(QDate date, int days) => date.AddDays(-days);

    /// <summary>Value equality on the day count.</summary>
    public static bool operator ==(QDate left, QDate right) => left._dayIndex == right._dayIndex;
    /// <summary>Value inequality on the day count.</summary>
    public static bool operator !=(QDate left, QDate right) => left._dayIndex != right._dayIndex;
    /// <summary>Orders by day count, so by calendar position.</summary>
    public static bool operator <(QDate left, QDate right) => left._dayIndex < right._dayIndex;
    /// <inheritdoc cref="op_LessThan(QDate, QDate)"/>
    public static bool operator <=(QDate left, QDate right) => left._dayIndex <= right._dayIndex;
    /// <inheritdoc cref="op_LessThan(QDate, QDate)"/>
    public static bool operator >(QDate left, QDate right) => left._dayIndex > right._dayIndex;
    /// <inheritdoc cref="op_LessThan(QDate, QDate)"/>
    public static bool operator >=(QDate left, QDate right) => left._dayIndex >= right._dayIndex;

    /// <inheritdoc/>
    public bool Equals(QDate other) => _dayIndex == other._dayIndex;
    /// <inheritdoc/>
    public override bool Equals(object? obj) => obj is QDate other && Equals(other);
    /// <inheritdoc/>
    public override int GetHashCode() => _dayIndex;
    /// <inheritdoc/>
    public int CompareTo(QDate other) => _dayIndex.CompareTo(other._dayIndex);

    /// <inheritdoc/>
    public int CompareTo(object? obj)
    {
        // A null compares as smaller than any instance, as the IComparable convention asks.
        if (obj is null)
        {
            return 1;
        }

        return obj is QDate other
            ? CompareTo(other)
            : throw new ArgumentException("Object must be of type QDate.", nameof(obj));
    }

    /// <summary>
    /// The general format ("G").
    /// </summary>
    public override string ToString() => ToString("G", CultureInfo.InvariantCulture);

    /// <inheritdoc cref="ToString(string?, IFormatProvider?)"/>
    public string ToString(string? format) => ToString(format, CultureInfo.InvariantCulture);

    /// <summary>
    /// <c>G</c> (default) <c>Sunday, March 1, 12026</c>, without the weekday
    /// on the intermission; <c>O</c> or <c>o</c> <c>12026-01-01</c>;
    /// <c>D</c> or <c>d</c> <c>March 1, 12026</c>.
    /// </summary>
    public string ToString(string? format, IFormatProvider? formatProvider)
    {
        // The year, month and day are decoded once and every format uses them.
        Decompose(out int year, out int dayOfYear);
        QCalendarSystem.SplitDayOfYear(dayOfYear, out QMonth month, out int day);

        // A null or empty format means G, the same as ToString().
        switch (string.IsNullOrEmpty(format) ? "G" : format)
        {
            case "O" or "o":
                // Invariant culture keeps the digits ASCII whatever the current culture is, so
                // TryParse reads the output back.
                return string.Create(
                    CultureInfo.InvariantCulture,
                    $"{year.ToString(CultureInfo.InvariantCulture).PadLeft(YearDigits, '0')}-{(int)month:D2}-{day:D2}");
            case "D" or "d":
                // Enum names are in English and do not depend on formatProvider, which is not
                // read.
                return $"{month} {day}, {year}";
            case "G" or "g":
                // Intermission days have no weekday, so G leaves the weekday out for them.
                QDayOfWeek weekDay = QCalendarSystem.WeekDayOf(month, day);
                return weekDay != QDayOfWeek.Intermission
                    ? $"{weekDay}, {month} {day}, {year}"
                    : $"{month} {day}, {year}";
            default:
                throw new FormatException($"'{format}' is not a supported {nameof(QDate)} format specifier.");
        }
    }

    /// <summary>Parses the O form, as <see cref="TryParse"/> does. Throws rather than returning false.</summary>
    public static QDate Parse(string text)
    {
        // Same rules as TryParse; throws FormatException for any false it would give, null
        // included.
        if (!TryParse(text, out QDate result))
        {
            throw new FormatException($"'{text}' is not a valid Q date. Expected the form 12026-01-01.");
        }

        return result;
    }

    /// <summary>
    /// The O form, <c>12026-01-01</c>, with optional surrounding white space.
    /// No other form is accepted.
    /// </summary>
    public static bool TryParse(string? text, out QDate result)
    {
        result = default;
        if (text is null)
        {
            return false;
        }

        // Split on '-', so a leading minus sign gives an empty first part that NumberStyles.None
        // rejects.
        string[] parts = text.Trim().Split('-');
        // NumberStyles.None allows only digits: no sign, space or thousands separator in any part.
        if (parts.Length is not 3
            || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int year)
            || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int monthNumber)
            || !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out int day))
        {
            return false;
        }

        // Checked here too so that bad input gives false instead of an exception from the
        // constructor.
        if (year < MinYear || year > MaxYear
            || (QMonth)monthNumber is < QMonth.March or > QMonth.Intermission
            || day < 1 || day > QCalendarSystem.DaysInMonth(year, (QMonth)monthNumber))
        {
            return false;
        }

        // All three parts are already range-checked, so this constructor does not throw.
        result = new QDate(year, (QMonth)monthNumber, day);
        return true;
    }
}
