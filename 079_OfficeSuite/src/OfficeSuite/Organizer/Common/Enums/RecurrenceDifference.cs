/*
 * Bit flags, one for each recurrence rule part, so several differences can be combined; for
 * example ByDay | Until is 8 | 8192 = 8200.
 */
using System;

namespace OfficeSuite.Organizer.Common.Enums
{
    [Flags]
    public enum RecurrenceDifference
    {
        None = 0,
        BySecond = 1 << 0,
        ByMinute = 1 << 1,
        ByHour = 1 << 2,
        ByDay = 1 << 3,
        ByMonth = 1 << 4,
        ByMonthDay = 1 << 5,
        BySetPosition = 1 << 6,
        ByWeekNo = 1 << 7,
        ByYearDay = 1 << 8,
        Count = 1 << 9,
        FirstDayOfWeek = 1 << 10,
        Frequency = 1 << 11,
        Interval = 1 << 12,
        Until = 1 << 13
    }
}
