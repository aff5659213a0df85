using System;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

/// <summary>
/// Gregorian calendar figures used by the date arithmetic of the recurrence calculations.
/// The calendar repeats every 400 years, so the per-year tables hold one cycle.
/// </summary>
public static class CalendarConstants
{
    public const long TicksPerMillisecond = TimeSpan.TicksPerMillisecond;
    public const long TicksPerSecond = TimeSpan.TicksPerSecond;
    public const long TicksPerMinute = TimeSpan.TicksPerMinute;
    public const long TicksPerHour = TimeSpan.TicksPerHour;
    public const long TicksPerDay = TimeSpan.TicksPerDay;

    /// <summary>Days in one 400-year cycle (146097) in ticks.</summary>
    public const long TicksPer400Years = 146097 * TicksPerDay;

    /// <summary>Days before the first of each month (index 0 to 11), and the days of the year at index 12.</summary>
    public static readonly int[] DaysToMonth365 = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };

    public static readonly int[] DaysToMonth366 = { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 };

    /// <summary>Ticks from the start of the cycle to January 1 of its year n + 1 (n = 0..399).</summary>
    public static readonly long[] NewYearTicks = new long[400];

    /// <summary>Day of week (0 = Sunday) of January 1 of the cycle's year n + 1; year 1 starts on a Monday.</summary>
    public static readonly int[] NewYearDayOfWeek = new int[400];

    static CalendarConstants()
    {
        long days = 0;
        for (var n = 0; n < 400; n++)
        {
            NewYearTicks[n] = days * TicksPerDay;
            NewYearDayOfWeek[n] = (int)((days + 1) % 7);
            days += DateTime.IsLeapYear(n + 1) ? 366 : 365;
        }
    }
}
