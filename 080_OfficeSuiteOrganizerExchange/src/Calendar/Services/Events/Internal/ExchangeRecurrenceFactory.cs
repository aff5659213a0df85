/*
 * Converts a stored calendar event's recurrence rule into an Exchange Web Services recurrence
 * pattern. Start and until are first reduced to local dates: timed events use the event's start
 * time zone, and all-day events become unspecified-kind dates. The rule's frequency then picks a
 * daily, weekly, monthly or yearly pattern. By-day, by-month-day and by-month values choose
 * between absolute and relative forms, and the start date is the fallback when they are empty. A
 * count, if set, bounds the series; otherwise a set until date becomes its end date. Other
 * frequencies throw NotSupportedException.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
    internal class ExchangeRecurrenceFactory : IExchangeRecurrenceFactory
    {
        public Recurrence Create(CalendarEvent calendarEvent)
        {
            DateTime localStart = calendarEvent.StartDateTime;
            // When Until is zero, the end value is not converted and stays as stored.
            DateTime localEnd = calendarEvent.UntilDateTime;

            if (!calendarEvent.IsAllDay)
            {
                // Timed starts are converted from UTC into the event's start time zone before the
                // date is taken, so a late-evening UTC start can fall on the next or previous
                // local day.
                localStart = localStart.FromUtc(calendarEvent.StartDateTimeZoneId).Date;

                if (calendarEvent.Until != 0)
                {
                    localEnd = localEnd.FromUtc(calendarEvent.StartDateTimeZoneId).Date;
                }
            }
            else
            {
                // All-day values are not shifted in time; only their kind changes to unspecified.
                localStart = DateTime.SpecifyKind(localStart.Date, DateTimeKind.Unspecified);

                if (calendarEvent.Until != 0)
                {
                    localEnd = DateTime.SpecifyKind(localEnd.Date, DateTimeKind.Unspecified);
                }
            }

            Recurrence? recurrence = null;

            switch (calendarEvent.Frequency)
            {
                case RecurrenceFrequency.Daily:
                    recurrence = new Recurrence.DailyPattern(localStart, calendarEvent.RecurrenceInterval);
                    break;

                case RecurrenceFrequency.Weekly:
                    {
                        // By-day entries become the pattern's weekdays. With none, the weekday of
                        // the local start date is used, so a rule starting on a Thursday repeats
                        // on Thursdays.
                        var byday = (SingleDayOfWeekCollection)calendarEvent.ByDay;
                        var daysOfWeek = new List<DayOfTheWeek>();

                        if (byday.Count > 0)
                        {
                            foreach (var day in byday)
                            {
                                // The cast keeps each day's numeric value, so both weekday enums
                                // must number Sunday through Saturday alike.
                                daysOfWeek.Add((DayOfTheWeek)day.DayOfWeek);
                            }
                        }
                        else
                        {
                            DateTime inTime = localStart;
                            daysOfWeek.Add((DayOfTheWeek)inTime.DayOfWeek);
                        }

                        recurrence = new Recurrence.WeeklyPattern(localStart, calendarEvent.RecurrenceInterval, daysOfWeek.ToArray())
                        {
                            FirstDayOfWeek = calendarEvent.WeekStart
                        };
                    }
                    break;

                case RecurrenceFrequency.Monthly:
                    {
                        var byday = (SingleDayOfWeekCollection)calendarEvent.ByDay;
                        var bymonthday = (SingleColumnIntCollection)calendarEvent.ByMonthDay;

                        // With by-day entries the rule becomes relative (the nth weekday of the
                        // month). Otherwise the first by-month-day value, or the start's day of
                        // month, makes it absolute.
                        if (byday.Count > 0)
                        {
                            var current = byday.First();
                            DayOfTheWeek firstDayOfWeek;
                            // The entry count stands for a day group: two entries map to weekend
                            // day, five to weekday and seven to any day, while other counts use
                            // the first entry's weekday alone.
                            switch (byday.Count)
                            {
                                case 2:
                                    firstDayOfWeek = DayOfTheWeek.WeekendDay;
                                    break;

                                case 5:
                                    firstDayOfWeek = DayOfTheWeek.Weekday;
                                    break;

                                case 7:
                                    firstDayOfWeek = DayOfTheWeek.Day;
                                    break;

                                default:
                                    firstDayOfWeek = (DayOfTheWeek)current.DayOfWeek;
                                    break;
                            }

                            DayOfTheWeek dayOfWeek = firstDayOfWeek;
                            // An offset of -1 means the last such day. Other offsets shift down by
                            // one, so offset 1 maps to First and offset 2 to Second.
                            DayOfTheWeekIndex dayOfTheWeekIndex = current.Offset == -1 ? DayOfTheWeekIndex.Last : (DayOfTheWeekIndex)(current.Offset - 1);

                            recurrence = new Recurrence.RelativeMonthlyPattern(
                                localStart,
                                calendarEvent.RecurrenceInterval,
                                dayOfWeek,
                                dayOfTheWeekIndex);
                        }
                        else if (bymonthday.Count > 0)
                        {
                            // Only the first by-month-day value is used; any further values are
                            // ignored.
                            int bymonthDayValue = bymonthday.First();
                            recurrence = new Recurrence.MonthlyPattern(localStart, calendarEvent.RecurrenceInterval, bymonthDayValue);
                        }
                        else
                        {
                            DateTime inTime = localStart;
                            recurrence = new Recurrence.MonthlyPattern(localStart, calendarEvent.RecurrenceInterval, inTime.Day);
                        }
                    }
                    break;

                case RecurrenceFrequency.Yearly:
                    {
                        var bymonth = (SingleColumnIntCollection)calendarEvent.ByMonth;
                        var bymonthday = (SingleColumnIntCollection)calendarEvent.ByMonthDay;
                        var byday = (SingleDayOfWeekCollection)calendarEvent.ByDay;

                        // Yearly rules read their month from the first month value, or from the
                        // start month when none is given.
                        Month month = bymonth.Count > 0 ? (Month)bymonth.First() : (Month)localStart.Month;

                        // Yearly rules follow the monthly ones: by-day gives a relative pattern in
                        // the chosen month, using the same day-group and offset mapping as above.
                        if (byday.Count > 0)
                        {
                            var temp = byday.First();

                            DayOfTheWeek firstDayOfWeek;
                            switch (byday.Count)
                            {
                                case 2:
                                    firstDayOfWeek = DayOfTheWeek.WeekendDay;
                                    break;

                                case 5:
                                    firstDayOfWeek = DayOfTheWeek.Weekday;
                                    break;

                                case 7:
                                    firstDayOfWeek = DayOfTheWeek.Day;
                                    break;

                                default:
                                    firstDayOfWeek = (DayOfTheWeek)temp.DayOfWeek;
                                    break;
                            }

                            DayOfTheWeek dayOfWeek = firstDayOfWeek;
                            DayOfTheWeekIndex dayOfTheWeekIndex = temp.Offset == -1 ? DayOfTheWeekIndex.Last : (DayOfTheWeekIndex)(temp.Offset - 1);

                            recurrence = new Recurrence.RelativeYearlyPattern(localStart, month, dayOfWeek, dayOfTheWeekIndex);
                        }
                        else if (bymonthday.Count > 0)
                        {
                            // The first by-month-day value is paired with the chosen month, which
                            // may come from by-month rather than from the start.
                            int day = bymonthday.First();
                            recurrence = new Recurrence.YearlyPattern(localStart, month, day);
                        }
                        else
                        {
                            DateTime inTime = localStart;
                            // With neither by-day nor by-month-day, the start's own month and day
                            // are used, and any by-month value is ignored.
                            recurrence = new Recurrence.YearlyPattern(localStart, (Month)inTime.Month, inTime.Day);
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }

            // A non-zero count takes priority, and the until date is applied only when no count is
            // set, so this method sets at most one of the two.
            if (calendarEvent.RecurrenceCount != 0)
            {
                recurrence.NumberOfOccurrences = calendarEvent.RecurrenceCount;
            }
            else if (calendarEvent.UntilDateTime != default)
            {
                recurrence.EndDate = localEnd;
            }

            return recurrence;
        }
    }
}
