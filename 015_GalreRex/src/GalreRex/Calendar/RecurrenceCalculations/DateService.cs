/*
 * Computes weekdays and zero-based day offsets within a month from lookup tables, so recurrence
 * rules can find targets such as the third Tuesday, the last weekday or the next selected day of a
 * week. Each weekday comes from the weekday of January 1 for the year's place in the 400-year
 * cycle plus the 1st-of-month offset from CalendarConstants, with Sunday as 0. The public offset
 * methods take a modifier: any negative value means the last match, and zero or more means the
 * zero-based nth. The result is the number of days to add to the 1st.
 */
using System.Linq;
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

public class DateService
{
    /// <summary>
    /// Zero-based day-of-year of the 1st of the month, read from the leap or common cumulative
    /// table; month must be 1 to 12.
    /// </summary>
    private int GetFirstDayOfMonthOffset(int year, int month)
    {
        return DateTime2.IsLeapYear(year) ? CalendarConstants.DaysToMonth366[month - 1] : CalendarConstants.DaysToMonth365[month - 1];
    }

    /// <summary>
    /// Days (0 to 6) from the 1st forward to the first wantedDayOfWeek, with Sunday as 0; e.g. a
    /// 1st on Wednesday (3) with wanted Monday (1) gives 7 - 2 = 5, the 6th.
    /// </summary>
    private int GetFirstDayOfWeekOffset(int year, int month, int wantedDayOfWeek)
    {
        var cycleOffset = (year - 1) % 400; // Cycles every 400 years
        var adjustment = 0;
        var newYearDayOfWeek = CalendarConstants.NewYearDayOfWeek[cycleOffset];
        var firstDayOfMonthOffset = GetFirstDayOfMonthOffset(year, month);
        var currentDayOfWeek = (newYearDayOfWeek + firstDayOfMonthOffset) % 7;
        if (currentDayOfWeek > wantedDayOfWeek)
        {
            adjustment = 7 - (currentDayOfWeek - wantedDayOfWeek);
        }
        else if (currentDayOfWeek < wantedDayOfWeek)
        {
            adjustment = wantedDayOfWeek - currentDayOfWeek;
        }
        return adjustment;
    }

    /// <summary>
    /// Position of dayOfWeek in a week starting on firstDayOfWeek, 0 to 6; adding 7 before the
    /// modulo keeps it non-negative, e.g. Sunday with Monday first gives (0 + 7 - 1) % 7 = 6.
    /// </summary>
    public int ToDayOfWeek(DayOfWeek dayOfWeek, DayOfWeek firstDayOfWeek)
    {
        return ((int)dayOfWeek + 7 - (int)firstDayOfWeek) % 7;
    }

    /// <summary>
    /// Signed offset from the date to the closest selected day within the same firstDayOfWeek-based
    /// week, searching forward, or backward when reverse is set. The date itself counts only when
    /// includeDate is set, and an empty array throws ArgumentNullException.
    /// </summary>
    public int GetNearestDayOfWeekOffset(int year, int month, int day, DayOfWeek[] daysOfWeek, DayOfWeek firstDayOfWeek, bool includeDate, bool reverse = false)
    {
        if (daysOfWeek is not null && !daysOfWeek.Any())
        {
            throw new ArgumentNullException(nameof(daysOfWeek));
        }
        var adjustment = 0;
        var dayOfWeek = (DayOfWeek)DateToDayOfWeek(year, month, day);
        var currentDayOfWeek = ToDayOfWeek(dayOfWeek, firstDayOfWeek);
        if (includeDate && daysOfWeek.Contains(dayOfWeek))
        {
            adjustment = 0;
        }
        else
        {
            // Going forward, greatestAdjustment collects the earliest selected day after the date
            // and smallestAdjustment the earliest day before it; in reverse they hold the latest
            // day before and the latest day after. -1 marks none found.
            var greatestAdjustment = -1;
            var smallestAdjustment = -1;
            for (var i = 0; i < daysOfWeek.Length; i++)
            {
                var targetDayOfWeek = ToDayOfWeek(daysOfWeek[i], firstDayOfWeek);
                if (targetDayOfWeek != currentDayOfWeek)
                {
                    if (reverse ? targetDayOfWeek < currentDayOfWeek : targetDayOfWeek > currentDayOfWeek)
                    {
                        if (reverse)
                        {
                            if (greatestAdjustment < targetDayOfWeek || greatestAdjustment == -1)
                            {
                                greatestAdjustment = targetDayOfWeek;
                            }
                        }
                        else if (greatestAdjustment > targetDayOfWeek || greatestAdjustment == -1)
                        {
                            greatestAdjustment = targetDayOfWeek;
                        }
                    }
                    else
                    {
                        if (reverse)
                        {
                            if (smallestAdjustment < targetDayOfWeek || smallestAdjustment == -1)
                            {
                                smallestAdjustment = targetDayOfWeek;
                            }
                        }
                        else if (smallestAdjustment > targetDayOfWeek || smallestAdjustment == -1)
                        {
                            smallestAdjustment = targetDayOfWeek;
                        }
                    }
                }
            }
            // A day on the searched side wins; otherwise the result points to the other side of
            // the same week instead of wrapping, e.g. Monday-first, date Friday (4), days
            // {Tuesday, Wednesday} forward gives 1 - 4 = -3. If only the date's own weekday is
            // selected, 0 is returned.
            if (greatestAdjustment != -1)
            {
                adjustment = greatestAdjustment - currentDayOfWeek;
            }
            else if (smallestAdjustment != -1)
            {
                adjustment = smallestAdjustment - currentDayOfWeek;
            }
        }
        return adjustment;
    }

    /// <summary>
    /// Signed offset to the selected day farthest from the date on the searched side of the same
    /// week: the latest later day forward, the earliest earlier day in reverse, and 0 when there is
    /// none. The date's own weekday is never a candidate, and an empty array throws
    /// ArgumentNullException.
    /// </summary>
    public int GetFurthestDayOfWeekOffset(int year, int month, int day, DayOfWeek[] daysOfWeek, DayOfWeek firstDayOfWeek, bool reverse = false)
    {
        if (daysOfWeek is not null && !daysOfWeek.Any())
        {
            throw new ArgumentNullException(nameof(daysOfWeek));
        }
        var adjustment = 0;
        var dayOfWeek = (DayOfWeek)DateToDayOfWeek(year, month, day);
        var currentDayOfWeek = ToDayOfWeek(dayOfWeek, firstDayOfWeek);
        var greatestAdjustment = -1;
        for (var i = 0; i < daysOfWeek.Length; i++)
        {
            var targetDayOfWeek = ToDayOfWeek(daysOfWeek[i], firstDayOfWeek);
            if (targetDayOfWeek != currentDayOfWeek)
            {
                if (reverse ? targetDayOfWeek < currentDayOfWeek : targetDayOfWeek > currentDayOfWeek)
                {
                    if (reverse)
                    {
                        if (greatestAdjustment > targetDayOfWeek || greatestAdjustment == -1)
                        {
                            greatestAdjustment = targetDayOfWeek;
                        }
                    }
                    else if (greatestAdjustment < targetDayOfWeek || greatestAdjustment == -1)
                    {
                        greatestAdjustment = targetDayOfWeek;
                    }
                }
            }
        }
        if (greatestAdjustment != -1)
        {
            adjustment = greatestAdjustment - currentDayOfWeek;
        }
        return adjustment;
    }

    /// <summary>
    /// Weekday of a date with Sunday as 0: January 1's weekday plus the days elapsed since it,
    /// modulo 7.
    /// </summary>
    public int DateToDayOfWeek(int year, int month, int day)
    {
        // Weekdays repeat every 400 Gregorian years, so one table entry per cycle year suffices;
        // years below 1 give a negative index.
        var cycle = (year - 1) % 400;
        var newYearDayOfWeek = CalendarConstants.NewYearDayOfWeek[cycle];
        var firstDayOfMonthOffset = GetFirstDayOfMonthOffset(year, month);
        var result = (newYearDayOfWeek + firstDayOfMonthOffset + day - 1) % 7;
        return result;
    }

    private int GetLastDayOfWeekOffset(int year, int month, int wantedDayOfWeek)
    {
        // gets the offset of the first wanted week day of the month
        // and returns the last wanted week day of the month
        var firstDayOfWeekOffset = GetFirstDayOfWeekOffset(year, month, wantedDayOfWeek);
        // Whole weeks that still fit before month end; e.g. 31 days with the first match at offset
        // 5 gives (31 - 5 - 1) / 7 = 3, so offset 26, the 27th.
        var weekTodaysMultiplier = ((DateTime2.DaysInMonth(year, month) - firstDayOfWeekOffset) - 1) / 7;
        return 7 * weekTodaysMultiplier + firstDayOfWeekOffset;
    }

    /// <summary>
    /// Offset of the zero-based nth Monday-to-Friday day of the month; modifier must not be
    /// negative.
    /// </summary>
    private int GetNthWeekDayOffset(int year, int month, int modifier)
    {
        if (modifier < 0)
        {
            throw new ArgumentException("Negative modifiers are not supported");
        }
        var result = 0;
        var firstDayOfWeekOffset = GetFirstDayOfWeekOffset(year, month, 1);
        // Days to the first Monday less Saturday and Sunday is the count of weekdays before that
        // Monday; it is 0 when the month starts on Saturday, Sunday or Monday.
        var daysToMonday = Math.Max(firstDayOfWeekOffset - 2, 0);
        var remainingModifier = Math.Max((modifier + 1) - daysToMonday, 0);
        // When the nth weekday lies before the first Monday, weekdays run on from the 1st without
        // a gap, so the offset equals the modifier.
        if (remainingModifier == 0)
        {
            result = modifier;
        }
        else
        {
            // Otherwise the remaining weekdays are counted from the first Monday in weeks of five
            // plus a remainder, adding the weekend skipped before that Monday. E.g. with the 1st
            // on a Tuesday and modifier 4, four weekdays precede Monday and one remains: offset 0
            // + 2, result 4 + 2 + 1 - 1 = 6, Monday the 7th.
            var weeksTodaysMultipler = Math.Max(remainingModifier / 5, 0);
            var weekDaysToAdd = remainingModifier % 5;
            var offset = weeksTodaysMultipler * 7;
            if (firstDayOfWeekOffset != 0)
            {
                offset += Math.Min(2, firstDayOfWeekOffset);
            }
            // A remainder of 0 lands on the Friday ending a full week, so the two weekend days
            // counted into that week are taken back.
            if (weekDaysToAdd == 0)
            {
                offset -= 2;
            }
            result = daysToMonday + offset + weekDaysToAdd - 1;
        }
        return result;
    }

    /// <summary>
    /// Offset of the zero-based nth Saturday or Sunday, counted from the first Saturday: even
    /// modifiers land on Saturdays and odd ones on Sundays.
    /// </summary>
    private int GetNthWeekendDayOffset(int year, int month, int modifier)
    {
        var result = 0;
        var firstSaturdayOffset = GetFirstDayOfWeekOffset(year, month, (int)DayOfWeek.Saturday);
        // A first Saturday at offset 6 means the 1st is a Sunday, which then counts as weekend day
        // 0.
        if (firstSaturdayOffset != (int)DayOfWeek.Saturday)
        {
            var weeksModifier = modifier / 2;
            var saturdayOrSunday = modifier % 2;
            // E.g. with the 1st on a Wednesday the first Saturday is at 3: modifier 0 gives 3, 1
            // gives 4, 2 gives 10.
            result = firstSaturdayOffset + (weeksModifier * 7) + saturdayOrSunday;
        }
        else
        {
            var weeksModifier = (modifier + 1) / 2;
            var saturdayOrSunday = modifier % 2;
            // With the 1st on a Sunday, modifier 1 gives 7 - 1 = 6, the Saturday, and 2 gives 7,
            // the next Sunday.
            result = (weeksModifier * 7) - saturdayOrSunday;
        }
        return result;
    }

    private int GetLastDayOffset(int year, int month)
    {
        var result = DateTime2.DaysInMonth(year, month) - 1;
        return result;
    }

    /// <summary>
    /// Finds the last Monday as GetLastDayOfWeekOffset does, then steps up to four days on toward
    /// Friday, stopping at month end; e.g. 30 days with the last Monday at 28 gives 28 + min(4, 1)
    /// = 29, a Tuesday.
    /// </summary>
    private int GetLastWeekDayOffset(int year, int month)
    {
        var firstDayOfWeekOffset = GetFirstDayOfWeekOffset(year, month, (int)DayOfWeek.Monday);
        var daysInMonth = DateTime2.DaysInMonth(year, month);
        var weekTodaysMultiplier = (daysInMonth - firstDayOfWeekOffset - 1) / 7;
        var lastMondayOffset = 7 * weekTodaysMultiplier + firstDayOfWeekOffset;
        var result = lastMondayOffset + Math.Min(4, daysInMonth - lastMondayOffset - 1);
        return result;
    }

    /// <summary>
    /// The last weekend day is the last Saturday, or the Sunday after it when the month runs one
    /// more day.
    /// </summary>
    private int GetLastWeekendDayOffset(int year, int month)
    {
        var firstSaturdayOffset = GetFirstDayOfWeekOffset(year, month, (int)DayOfWeek.Saturday);
        var daysInMonth = DateTime2.DaysInMonth(year, month);
        var weekTodaysMultiplier = (daysInMonth - firstSaturdayOffset - 1) / 7;
        var lastSaturdayOffset = 7 * weekTodaysMultiplier + firstSaturdayOffset;
        var result = lastSaturdayOffset + Math.Min(1, daysInMonth - lastSaturdayOffset - 1);
        return result;
    }

    /// <summary>
    /// A modifier below 0 selects the last weekend day; otherwise the zero-based nth.
    /// </summary>
    public int GetWeekendDayOffset(int year, int month, int modifier)
    {
        var result = 0;
        if (modifier < 0)
        {
            result = GetLastWeekendDayOffset(year, month);
        }
        else
        {
            result = GetNthWeekendDayOffset(year, month, modifier);
        }
        return result;
    }

    /// <summary>
    /// A modifier below 0 gives the last day; any other value is returned as it is, unchecked
    /// against month length.
    /// </summary>
    public int GetDayOffset(int year, int month, int modifier)
    {
        var result = 0;
        if (modifier < 0)
        {
            result = GetLastDayOffset(year, month);
        }
        else
        {
            result = modifier;
        }
        return result;
    }

    /// <summary>
    /// A modifier below 0 selects the last weekday, so GetNthWeekDayOffset never receives a
    /// negative value from here.
    /// </summary>
    public int GetWeekDayOffset(int year, int month, int modifier)
    {
        var result = 0;
        if (modifier < 0)
        {
            result = GetLastWeekDayOffset(year, month);
        }
        else
        {
            result = GetNthWeekDayOffset(year, month, modifier);
        }
        return result;
    }

    /// <summary>
    /// A modifier below 0 gives the last dayOfWeek (Sunday as 0) in the month; otherwise the first
    /// one plus whole weeks, unchecked against month length, so the third is modifier 2.
    /// </summary>
    public int GetDayOfWeekOffset(int year, int month, int dayOfWeek, int modifier)
    {
        int result = 0;
        if (modifier < 0)
        {
            result = GetLastDayOfWeekOffset(year, month, dayOfWeek);
        }
        else
        {
            result = GetFirstDayOfWeekOffset(year, month, dayOfWeek) + (modifier * 7);
        }
        return result;
    }
}
