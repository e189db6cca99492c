namespace QCalendar;

/// <summary>Position of a day within its week; intermission days have none.</summary>
public enum QDayOfWeek
{
    /// <summary>A day of the intermission, outside every week.</summary>
    Intermission = 0,
    /// <summary>
    /// WeekDayOf maps day-of-month 1 to 1, so Sunday has to stay 1 and the order has to stay
    /// consecutive.
    /// </summary>
    Sunday = 1,
    Monday = 2,
    Tuesday = 3,
    Wednesday = 4,
    Thursday = 5,
    Friday = 6,
    Saturday = 7,
}
