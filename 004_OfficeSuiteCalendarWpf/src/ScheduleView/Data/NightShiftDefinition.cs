/*
 * Supplies work-shift patterns that tell, for any date, which shift applies or that the date is a
 * rest day. Three patterns go by weekday, one of them also turning listed dates into rest days.
 * Two patterns rotate over an eight-day cycle counted from a fixed start date. Each class exposes
 * a shared Default instance.
 */
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.Data;

internal class NightShiftDefinition : IWorkShiftDefinition
{
    public static NightShiftDefinition Default { get; } = new();

    public WorkShift GetWorkShift(DateOnly date)
    {
        if (!IsWorkDay(date))
            return WorkShift.RestDay;

        // Every day from Monday to Friday shares one shift that starts at 20:00 and lasts 8 hours.
        return workDay;
    }

    private bool IsWorkDay(DateOnly date)
    {
        // The range works because DayOfWeek numbers Sunday as 0 and Saturday as 6, so Monday to
        // Friday is 1 to 5.
        return date.DayOfWeek is >= DayOfWeek.Monday and <= DayOfWeek.Friday;
    }

    private static WorkShift workDay = new WorkShift(new TimeOnly(20, 00), TimeSpan.FromHours(8));
}

internal class Day2Night2Rest4ShiftDefinition : IWorkShiftDefinition
{
    public static Day2Night2Rest4ShiftDefinition Default { get; } = new Day2Night2Rest4ShiftDefinition();

    public DateOnly StartDate = new DateOnly(2000, 1, 1);

    private static WorkShift dayShift = new WorkShift(new TimeOnly(9, 00), TimeSpan.FromHours(8));
    private static WorkShift nightShift = new WorkShift(new TimeOnly(20, 00), TimeSpan.FromHours(8));

    public WorkShift GetWorkShift(DateOnly date)
    {
        // Takes the day offset from StartDate modulo 8. Adding 8 and taking the modulo again keeps
        // negative offsets in 0..7: an offset of -1 gives -1 % 8 = -1, then (-1 + 8) % 8 = 7, a
        // rest day. An offset of 9 gives 1, a day shift.
        var cycleDayIndex = ((date.DayNumber - StartDate.DayNumber) % (2 + 2 + 4) + (2 + 2 + 4)) % (2 + 2 + 4);

        // Indexes 0–1 are day shifts (9:00 for 8 hours), 2–3 are night shifts (20:00 for 8 hours)
        // and 4–7 are rest days.
        if (cycleDayIndex >= 4)
            return WorkShift.RestDay;

        if (cycleDayIndex < 2)
            return dayShift;

        return nightShift;
    }

}

internal class Night2Day2Rest4ShiftDefinition : IWorkShiftDefinition
{
    public static Night2Day2Rest4ShiftDefinition Default { get; } = new Night2Day2Rest4ShiftDefinition();

    public DateOnly StartDate = new DateOnly(2000, 1, 1);

    private static WorkShift dayShift = new WorkShift(new TimeOnly(9, 00), TimeSpan.FromHours(8));
    private static WorkShift nightShift = new WorkShift(new TimeOnly(20, 00), TimeSpan.FromHours(8));

    public WorkShift GetWorkShift(DateOnly date)
    {
        // Uses the same eight-day cycle as Day2Night2Rest4ShiftDefinition, but indexes 0–1 give
        // the night shift and 2–3 the day shift.
        var cycleDayIndex = ((date.DayNumber - StartDate.DayNumber) % (2 + 2 + 4) + (2 + 2 + 4)) % (2 + 2 + 4);

        if (cycleDayIndex >= 4)
            return WorkShift.RestDay;

        if (cycleDayIndex < 2)
            return nightShift;

        return dayShift;
    }
}

internal class FiveDaysAndAHalfShiftDefinition : IWorkShiftDefinition
{
    public static FiveDaysAndAHalfShiftDefinition Default { get; } = new FiveDaysAndAHalfShiftDefinition();

    private static WorkShift fullWorkDay = new WorkShift(new TimeOnly(9, 00), TimeSpan.FromHours(8));
    private static WorkShift halfWorkDay = new WorkShift(new TimeOnly(9, 00), TimeSpan.FromHours(4));

    public WorkShift GetWorkShift(DateOnly date)
    {
        if (!IsWorkDay(date))
            return WorkShift.RestDay;

        // Saturday passes IsWorkDay here and gets a 4-hour shift from 9:00, which leaves Sunday as
        // the only rest day.
        if (date.DayOfWeek == DayOfWeek.Saturday)
            return halfWorkDay;

        return fullWorkDay;
    }

    private bool IsWorkDay(DateOnly date)
    {
        return date.DayOfWeek is >= DayOfWeek.Monday and <= DayOfWeek.Saturday;
    }
}

internal class BG23HolidaysDemoShiftDefinition : IWorkShiftDefinition
{
    public static BG23HolidaysDemoShiftDefinition Default { get; } = new BG23HolidaysDemoShiftDefinition();

    public WorkShift GetWorkShift(DateOnly date)
    {
        if (!IsWorkDay(date))
            return WorkShift.RestDay;

        if (date.DayOfWeek == DayOfWeek.Saturday)
            return new WorkShift(new TimeOnly(9, 00), TimeSpan.FromHours(13));

        return new WorkShift(new TimeOnly(9, 00), TimeSpan.FromHours(8));
    }

    private bool IsWorkDay(DateOnly date)
    {
        // Weekdays become rest days on the listed day numbers of the listed months in every year,
        // since only Month and Day are compared. Weekends are rest days regardless.
        var isWorkDay = date.DayOfWeek is >= DayOfWeek.Monday and <= DayOfWeek.Friday;

        if (isWorkDay)
        {
            if (date.Month == 1)
            {
                isWorkDay = date.Day != 2;
            }

            if (date.Month == 3)
            {
                isWorkDay = date.Day != 3;
            }

            if (date.Month == 4)
            {
                isWorkDay = date.Day != 14 && date.Day != 17;
            }

            if (date.Month == 5)
            {
                isWorkDay = date.Day != 1 && date.Day != 8 && date.Day != 24;
            }

            if (date.Month == 9)
            {
                isWorkDay = date.Day != 6 && date.Day != 22;
            }

            if (date.Month == 12)
            {
                isWorkDay = date.Day != 25 && date.Day != 26 && date.Day != 27;
            }
        }

        return isWorkDay;
    }
}
