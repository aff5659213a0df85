/*
 * Days use the DayOfWeek numbers 0 to 6; the values 7, 8 and 9 select groups that
 * WeekDayRecurrence.GetDayOffset sends to separate DateService lookups.
 */
using System;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
    [Flags]
    public enum WeekDay
    {
        Sunday = DayOfWeek.Sunday,
        Monday = DayOfWeek.Monday,
        Tuesday = DayOfWeek.Tuesday,
        Wednesday = DayOfWeek.Wednesday,
        Thursday = DayOfWeek.Thursday,
        Friday = DayOfWeek.Friday,
        Saturday = DayOfWeek.Saturday,

        Weekday = 7,
        WeekendDay = 8,
        Day = 9
    }
}
