using System.Globalization;

namespace QCalendar.Example;

/// <summary>
/// Prints the Q date, in the O and G forms, of each Gregorian date given as yyyy-mm-dd, or of
/// today when no date is given.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            // One clock read, so the Gregorian and Q dates printed are the same day at midnight too.
            DateTime today = DateTime.Today;
            Print(today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), QDate.FromDateTime(today));
            return 0;
        }

        int exitCode = 0;
        foreach (string arg in args)
        {
            // The invariant culture and the exact pattern accept only yyyy-mm-dd with a real month
            // and day, whatever the machine's culture is.
            if (!DateTime.TryParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime gregorian))
            {
                Console.Error.WriteLine($"'{arg}' is not a Gregorian date in the form yyyy-mm-dd.");
                exitCode = 1;
                continue;
            }

            try
            {
                Print(arg, QDate.FromDateTime(gregorian));
            }
            catch (ArgumentOutOfRangeException)
            {
                // December 21 to 31 of 9999 would fall in Q year 20000, past QDate.MaxValue.
                Console.Error.WriteLine($"'{arg}' is after the last Q date, {QDate.MaxValue:O}.");
                exitCode = 1;
            }
        }

        return exitCode;
    }

    private static void Print(string gregorian, QDate date)
        => Console.WriteLine($"{gregorian}: {date:O}, {date:G}");
}
