using System.Globalization;

namespace QCalendar;

/// <summary>
/// A Q calendar date and a time of day as an immutable value type. The time
/// of day counts ticks from midnight, as <see cref="DateTime.TimeOfDay"/> does.
/// </summary>
public readonly struct QDateTime : IEquatable<QDateTime>, IComparable<QDateTime>, IComparable, IFormattable
{
    /// <summary>
    /// Default is the first day of Q year 1 at midnight, so default equals MinValue.
    /// </summary>
    private readonly QDate _date;
    /// <summary>
    /// Ticks since midnight, kept in 0 to TicksPerDay - 1 by every constructor and by
    /// FromTotalTicks.
    /// </summary>
    private readonly long _timeTicks;

    /// <summary>
    /// The unused bool keeps this apart from the public constructors; timeTicks must already be in
    /// one day's range.
    /// </summary>
    private QDateTime(QDate date, long timeTicks, bool _)
    {
        _date = date;
        _timeTicks = timeTicks;
    }

    /// <summary>Midnight at the start of <paramref name="date"/>.</summary>
    public QDateTime(QDate date) : this(date, 0, true)
    {
    }

    /// <summary>
    /// A date and time of day. Throws if <paramref name="timeOfDay"/> is
    /// negative or at least 24 hours: past the end of a day, roll over into
    /// <see cref="Add(TimeSpan)"/> instead.
    /// </summary>
    public QDateTime(QDate date, TimeSpan timeOfDay)
    {
        // Exactly 24 hours is next day's midnight, so it is rejected here and not carried over.
        if (timeOfDay.Ticks < 0 || timeOfDay.Ticks >= TimeSpan.TicksPerDay)
        {
            throw new ArgumentOutOfRangeException(
                nameof(timeOfDay), timeOfDay, "Time of day must be at least zero and less than 24 hours.");
        }

        _date = date;
        _timeTicks = timeOfDay.Ticks;
    }

    /// <summary>Midnight on the given Q year, month and day.</summary>
    public QDateTime(int year, QMonth month, int day) : this(new QDate(year, month, day), 0, true)
    {
    }

    /// <summary>A year, month and day and a clock time. Throws outside <see cref="QDate"/>'s range or when a clock component is outside its own range.</summary>
    public QDateTime(int year, QMonth month, int day, int hour, int minute, int second)
        : this(year, month, day, hour, minute, second, 0)
    {
    }

    /// <inheritdoc cref="QDateTime(int, QMonth, int, int, int, int)"/>
    public QDateTime(int year, QMonth month, int day, int hour, int minute, int second, int millisecond)
    {
        // Each clock part is checked on its own, so e.g. a second of 60 throws instead of carrying
        // into the minute.
        if (hour is < 0 or > 23)
        {
            throw new ArgumentOutOfRangeException(nameof(hour), hour, "Hour must be 0 to 23.");
        }

        if (minute is < 0 or > 59)
        {
            throw new ArgumentOutOfRangeException(nameof(minute), minute, "Minute must be 0 to 59.");
        }

        if (second is < 0 or > 59)
        {
            throw new ArgumentOutOfRangeException(nameof(second), second, "Second must be 0 to 59.");
        }

        if (millisecond is < 0 or > 999)
        {
            throw new ArgumentOutOfRangeException(nameof(millisecond), millisecond, "Millisecond must be 0 to 999.");
        }

        _date = new QDate(year, month, day);
        // Each product is long because the Ticks constants are long: 23 hours is 828000000000
        // ticks, beyond int.
        _timeTicks = hour * TimeSpan.TicksPerHour + minute * TimeSpan.TicksPerMinute
            + second * TimeSpan.TicksPerSecond + millisecond * TimeSpan.TicksPerMillisecond;
    }

    /// <summary>Earliest representable value: the first tick of Q year 1.</summary>
    public static QDateTime MinValue => new(QDate.MinValue, 0, true);
    /// <summary>Latest representable value: the last tick of Q year 19999, December 20, Gregorian year 9999.</summary>
    public static QDateTime MaxValue => new(QDate.MaxValue, TimeSpan.TicksPerDay - 1, true);

    /// <summary>The current local date and time. Recomputed on each read.</summary>
    public static QDateTime Now => FromDateTime(DateTime.Now);
    /// <summary>Like <see cref="Now"/>, but in UTC.</summary>
    public static QDateTime UtcNow => FromDateTime(DateTime.UtcNow);

    /// <summary>Midnight at the start of today, in the local time zone.</summary>
    public static QDateTime Today => new(QDate.Today, 0, true);

    /// <summary>The calendar-day component: this value at midnight.</summary>
    public QDate Date => _date;

    /// <summary>The time-of-day component, from 00:00:00 to 23:59:59.9999999.</summary>
    public TimeSpan TimeOfDay => new(_timeTicks);

    /// <summary>Q year number. Also <see cref="Date"/>.<see cref="QDate.Year"/>.</summary>
    public int Year => _date.Year;
    /// <summary>Q month. Also <see cref="Date"/>.<see cref="QDate.Month"/>.</summary>
    public QMonth Month => _date.Month;
    /// <summary>Day within the month. Also <see cref="Date"/>.<see cref="QDate.Day"/>.</summary>
    public int Day => _date.Day;
    /// <summary>1-based day within the Q year. Also <see cref="Date"/>.<see cref="QDate.DayOfYear"/>.</summary>
    public int DayOfYear => _date.DayOfYear;
    /// <summary>Weekday: Sunday is 1 through Saturday is 7, following day-of-month's weekday everywhere except the December intermission, which is <see cref="QDayOfWeek.Intermission"/>. Also <see cref="Date"/>.<see cref="QDate.DayOfWeek"/>.</summary>
    public QDayOfWeek DayOfWeek => _date.DayOfWeek;
    /// <summary>Whether this day is one of the December intermission's days. Also <see cref="Date"/>.<see cref="QDate.IsIntermission"/>.</summary>
    public bool IsIntermission => _date.IsIntermission;
    /// <summary>Whether this value's Q year has 366 days. Also <see cref="Date"/>.<see cref="QDate.IsLeapYear"/>.</summary>
    public bool IsLeapYear => _date.IsLeapYear;

    /// <summary>Time-of-day component: hour 0 through 23.</summary>
    public int Hour => (int)(_timeTicks / TimeSpan.TicksPerHour);
    /// <summary>Time-of-day component: minute 0 through 59.</summary>
    public int Minute => (int)(_timeTicks / TimeSpan.TicksPerMinute % 60);
    /// <summary>Time-of-day component: second 0 through 59.</summary>
    public int Second => (int)(_timeTicks / TimeSpan.TicksPerSecond % 60);
    /// <summary>Time-of-day component: millisecond 0 through 999.</summary>
    public int Millisecond => (int)(_timeTicks / TimeSpan.TicksPerMillisecond % 1000);

    /// <summary>
    /// Ticks since the first tick of Q year 1; TicksPerDay is long, so the day-count product
    /// cannot overflow int.
    /// </summary>
    private long TotalTicks => _date.DayNumber * TimeSpan.TicksPerDay + _timeTicks;

    private static QDateTime FromTotalTicks(long totalTicks)
    {
        // Floor division so negative totals give a negative day and a non-negative time of day,
        // which the range check then rejects.
        long dayNumber = FloorDiv(totalTicks, TimeSpan.TicksPerDay);
        // Always between 0 and TicksPerDay - 1, because of the floor division.
        long timeTicks = totalTicks - dayNumber * TimeSpan.TicksPerDay;
        // The range check has to come before the int cast; a long day count could otherwise wrap.
        if (dayNumber < 0 || dayNumber > QDate.MaxValue.DayNumber)
        {
            throw new ArgumentOutOfRangeException(nameof(totalTicks), "The result is outside the representable range.");
        }

        return new QDateTime(QDate.FromDayNumber((int)dayNumber), timeTicks, true);
    }

    /// <summary>
    /// Same rule as QDate.FloorDiv, in long for tick counts.
    /// </summary>
    private static long FloorDiv(long value, long divisor)
    {
        long quotient = value / divisor;
        return value % divisor == 0 || (value < 0) == (divisor < 0) ? quotient : quotient - 1;
    }

    /// <summary>Moves by <paramref name="value"/>, forward or back, rolling over day boundaries. Throws past the ends of <see cref="MinValue"/> and <see cref="MaxValue"/>.</summary>
    public QDateTime Add(TimeSpan value) => FromTotalTicks(TotalTicks + value.Ticks);

    /// <inheritdoc cref="QDate.AddDays"/>
    public QDateTime AddDays(int days) => new(_date.AddDays(days), _timeTicks, true);

    /// <summary>The same moving by whole weeks: <c>AddDays(weeks * 7)</c>; the time of day is unchanged.</summary>
    public QDateTime AddWeeks(int weeks) => new(_date.AddWeeks(weeks), _timeTicks, true);

    /// <inheritdoc cref="QDate.AddMonths"/>
    public QDateTime AddMonths(int months) => new(_date.AddMonths(months), _timeTicks, true);

    /// <inheritdoc cref="QDate.AddYears"/>
    public QDateTime AddYears(int years) => new(_date.AddYears(years), _timeTicks, true);

    /// <summary>
    /// Moves by fractional <paramref name="hours"/>, forward or back, rolling
    /// over day boundaries.
    /// </summary>
    public QDateTime AddHours(double hours) => Add(TimeSpan.FromHours(hours));

    /// <inheritdoc cref="AddHours"/>
    public QDateTime AddMinutes(double minutes) => Add(TimeSpan.FromMinutes(minutes));

    /// <inheritdoc cref="AddHours"/>
    public QDateTime AddSeconds(double seconds) => Add(TimeSpan.FromSeconds(seconds));

    /// <inheritdoc cref="AddHours"/>
    public QDateTime AddMilliseconds(double milliseconds) => Add(TimeSpan.FromMilliseconds(milliseconds));

    /// <summary>Converts a Gregorian value, keeping its time of day.</summary>
    public static QDateTime FromDateTime(DateTime value)
        => new(QDate.FromDateTime(value), value.TimeOfDay.Ticks, true);

    /// <summary>The corresponding <see cref="DateTime"/> with the same time of day. Throws when <see cref="Date"/> is outside Gregorian years 1 to 9999.</summary>
    public DateTime ToDateTime() => _date.ToDateTime().Add(TimeOfDay);

    /// <summary>Converts to the corresponding <see cref="DateTime"/> when <see cref="Date"/> is representable, else <c>false</c>.</summary>
    public bool TryToDateTime(out DateTime result)
    {
        if (!_date.TryToDateTime(out DateTime date))
        {
            result = DateTime.MinValue;
            return false;
        }

        // The time is less than a day, so the sum stays on the same Gregorian date.
        result = date.Add(TimeOfDay);
        return true;
    }

    /// <summary>Elapsed time from <paramref name="right"/> to <paramref name="left"/>; negative when <paramref name="left"/> is earlier.</summary>
    public static TimeSpan operator -(QDateTime left, QDateTime right) => new(left.TotalTicks - right.TotalTicks);
    /// <inheritdoc cref="Add(TimeSpan)"/>
    public static QDateTime operator +(QDateTime dateTime, TimeSpan value) => dateTime.Add(value);
    /// <summary><c>dateTime.Add(-value)</c>.</summary>
    public static QDateTime operator -(QDateTime dateTime, TimeSpan value) => dateTime.Add(-value);

    /// <summary>Value equality across the full day count including ticks of day.</summary>
    public static bool operator ==(QDateTime left, QDateTime right) => left.TotalTicks == right.TotalTicks;
    /// <inheritdoc cref="op_Equality(QDateTime, QDateTime)"/>
    public static bool operator !=(QDateTime left, QDateTime right) => left.TotalTicks != right.TotalTicks;
    /// <summary>Orders across the full day count including ticks of day.</summary>
    public static bool operator <(QDateTime left, QDateTime right) => left.TotalTicks < right.TotalTicks;
    /// <inheritdoc cref="op_LessThan(QDateTime, QDateTime)"/>
    public static bool operator <=(QDateTime left, QDateTime right) => left.TotalTicks <= right.TotalTicks;
    /// <inheritdoc cref="op_LessThan(QDateTime, QDateTime)"/>
    public static bool operator >(QDateTime left, QDateTime right) => left.TotalTicks > right.TotalTicks;
    /// <inheritdoc cref="op_LessThan(QDateTime, QDateTime)"/>
    public static bool operator >=(QDateTime left, QDateTime right) => left.TotalTicks >= right.TotalTicks;

    /// <inheritdoc/>
    public bool Equals(QDateTime other) => TotalTicks == other.TotalTicks;
    /// <inheritdoc/>
    public override bool Equals(object? obj) => obj is QDateTime other && Equals(other);
    /// <inheritdoc/>
    public override int GetHashCode() => TotalTicks.GetHashCode();
    /// <inheritdoc/>
    public int CompareTo(QDateTime other) => TotalTicks.CompareTo(other.TotalTicks);

    /// <inheritdoc/>
    public int CompareTo(object? obj)
    {
        // A null compares as smaller than any instance, as the IComparable convention asks.
        if (obj is null)
        {
            return 1;
        }

        return obj is QDateTime other
            ? CompareTo(other)
            : throw new ArgumentException("Object must be of type QDateTime.", nameof(obj));
    }

    /// <summary>The general format ("G"): the date, then the time of day.</summary>
    public override string ToString() => ToString("G", CultureInfo.InvariantCulture);

    /// <inheritdoc cref="ToString(string?, IFormatProvider?)"/>
    public string ToString(string? format) => ToString(format, CultureInfo.InvariantCulture);

    /// <summary>
    /// <c>G</c> (default) the date in <see cref="QDate"/>'s <c>G</c> form then
    /// <c>14:05:09</c>,
    /// <c>O</c> or <c>o</c> <c>12026-01-01T14:05:09.1230000</c>,
    /// <c>D</c> or <c>d</c> the date with no time,
    /// <c>T</c> or <c>t</c> <c>14:05:09</c> with no date.
    /// </summary>
    public string ToString(string? format, IFormatProvider? formatProvider)
    {
        switch (string.IsNullOrEmpty(format) ? "G" : format)
        {
            case "O" or "o":
                // Seven fractional digits are the ticks within the second, so O keeps full tick
                // precision and TryParse reads it back.
                return string.Create(
                    CultureInfo.InvariantCulture,
                    $"{_date:O}T{Hour:D2}:{Minute:D2}:{Second:D2}.{_timeTicks % TimeSpan.TicksPerSecond:D7}");
            case "D" or "d":
                // D is the date's G form with weekday, not QDate's D form; formatProvider is not
                // used.
                return _date.ToString("G");
            // T drops the fraction of the second, so it does not round-trip.
            case "T" or "t":
                return string.Create(
                    CultureInfo.InvariantCulture,
                    $"{Hour:D2}:{Minute:D2}:{Second:D2}");
            // G also drops fractional seconds, so values that differ only under a second format
            // the same.
            case "G" or "g":
                return string.Create(
                    CultureInfo.InvariantCulture,
                    $"{_date.ToString("G")} {Hour:D2}:{Minute:D2}:{Second:D2}");
            default:
                throw new FormatException($"'{format}' is not a supported {nameof(QDateTime)} format specifier.");
        }
    }

    /// <summary>Parses the O form or a bare date, as <see cref="TryParse"/> does. Throws rather than returning false.</summary>
    public static QDateTime Parse(string text)
    {
        if (!TryParse(text, out QDateTime result))
        {
            throw new FormatException(
                $"'{text}' is not a valid Q date and time. Expected the form 12026-01-01T14:05:09.1230000.");
        }

        return result;
    }

    /// <summary>The O form, <c>12026-01-01T14:05:09.1230000</c>, or the date alone for midnight, with optional surrounding white space.</summary>
    public static bool TryParse(string? text, out QDateTime result)
    {
        result = default;
        if (text is null)
        {
            return false;
        }

        string trimmed = text.Trim();
        // The first 'T' splits date from time; a date alone gives midnight.
        int separatorIndex = trimmed.IndexOf('T');
        string datePart = separatorIndex < 0 ? trimmed : trimmed.Substring(0, separatorIndex);

        // The date part follows QDate.TryParse: O form only, year within MinYear and MaxYear.
        if (!QDate.TryParse(datePart, out QDate date))
        {
            return false;
        }

        if (separatorIndex < 0)
        {
            result = new QDateTime(date, 0, true);
            return true;
        }

        string timePart = trimmed.Substring(separatorIndex + 1);
        // TimeSpan parsing also accepts a day count, such as 1.00:00, so the range check turns
        // away anything not under one day.
        if (!TimeSpan.TryParse(timePart, CultureInfo.InvariantCulture, out TimeSpan time)
            || time.Ticks < 0 || time.Ticks >= TimeSpan.TicksPerDay)
        {
            return false;
        }

        result = new QDateTime(date, time.Ticks, true);
        return true;
    }
}
