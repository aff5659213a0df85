/*
 * Counts days since the week's start day, by default the current culture's first day of the week.
 */
using System;
using System.Globalization;

public static class DateExtensions 
{ 
    public static int DaysSinceStartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
    {
        // Adding 7 keeps the result non-negative: with a Monday start, a Sunday gives (7 + (0 -
        // 1)) % 7 = 6.
        return (7 + (dt.DayOfWeek - startOfWeek)) % 7;
    }

    public static int DaysSinceStartOfWeek(this DateTime dt)
    {
        return DaysSinceStartOfWeek(dt, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
    }
}
