/*
 * Weekday bit flags from Sunday at 1 to Saturday at 64; EveryDay is 127, WeekDays is 62 and
 * WeekendDays is 65.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.Enums;

[Flags]
public enum RecurrenceDays
{
    None = 0,
    Sunday = 1 << 0,
    Monday = 1 << 1,
    Tuesday = 1 << 2,
    Wednesday = 1 << 3,
    Thursday = 1 << 4,
    Friday = 1 << 5,
    Saturday = 1 << 6,

    EveryDay = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday,
    WeekDays = Monday | Tuesday | Wednesday | Thursday | Friday,
    WeekendDays = Sunday | Saturday
}
