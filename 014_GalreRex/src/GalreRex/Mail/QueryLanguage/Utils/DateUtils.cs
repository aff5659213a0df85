/*
 * Date helpers that snap a date to the midnight that starts its week, and to a chosen weekday
 * within that week.
 */
using System;
using System.Globalization;
using OfficeSuite.Mail.QueryLanguage.Mail;

namespace OfficeSuite.Mail.QueryLanguage.Utils;

internal static class DateUtils
{
    public static DateTime DayOfWeek(
        DateTime dt,
        DayOfWeek dayOfWeek
    )
    {
        var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        var startOfWeek = StartOfWeek(dt, firstDayOfWeek);
        var destinationDayOfWeek = (7 + (int)dayOfWeek - (int)firstDayOfWeek) % 7;
        return startOfWeek.AddDays(destinationDayOfWeek);
    }

    public static DateTime StartOfWeek(
        DateTime dt,
        System.DayOfWeek startOfWeek
    )
    {
        // Gives the number of days back to the week start, from 0 to 6. For example, a Sunday with
        // a Monday start gives (7 + 0 - 1) % 7 = 6.
        var diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
        return dt.AddDays(-1 * diff).Date;
    }
}
