namespace QCalendar;

/// <summary>The thirteen regular Q months and the intermission that closes each year.</summary>
public enum QMonth
{
    /// <summary>
    /// The values are 1-based in year order; SplitDayOfYear and ToDayOfYear do arithmetic on them
    /// and depend on that order.
    /// </summary>
    March = 1,
    April = 2,
    May = 3,
    June = 4,
    July = 5,
    August = 6,
    September = 7,
    October = 8,
    November = 9,
    December = 10,
    January = 11,
    February = 12,
    /// <summary>
    /// Months 1 through 13 come to exactly 364 days, so every later day of the year is
    /// intermission.
    /// </summary>
    Quenary = 13,

    /// <summary>The one or two days after the regular months.</summary>
    Intermission = 14,
}
