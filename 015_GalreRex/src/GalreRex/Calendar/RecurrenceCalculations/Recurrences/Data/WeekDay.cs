/*
 * Day selectors numbered 0 to 9: the seven days starting with Sunday, then Weekday, WeekendDay and
 * Day.
 */
using System;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

[Flags]
public enum WeekDay
{
    Sunday = 0,
    Monday = 1,
    Tuesday = 2,
    Wednesday = 3,
    Thursday = 4,
    Friday = 5,
    Saturday = 6,
    Weekday = 7,
    WeekendDay = 8,
    Day = 9
}
