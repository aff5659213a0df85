/*
 * Turns a calendar event's recurrence rule and its start and end times into readable text. The two
 * recurrence builders share one shape. First comes a frequency phrase from RecurrenceType and
 * Interval. For non-daily rules an "on" clause from ByDay, ByMonthDay and ByMonth follows, then an
 * end clause from RecurrsUntil or OccurrencesCount. GetRecurrenceDescriptionLocalized takes its
 * words from resource strings and its names from the localization service's culture, while
 * GetRecurrenceDescription writes fixed English with the en-US culture field. Two further methods
 * describe when an event happens, one from the event itself and one from bare start and end
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Services;

internal class CalendarEventDescriptor : ICalendarEventDescriptor
{
    /// <summary>
    /// Supplies the user's culture to the localized builder and to GetWhenDescriptionShort.
    /// </summary>
    private readonly ILocalizationService localizationService;
    /// <summary>
    /// Fixed en-US culture, set once in the constructor and read only by GetRecurrenceDescription
    /// for day names, month names and the until date, so that its text stays English whatever the
    /// user's culture.
    /// </summary>
    private CultureInfo culture;

    public CalendarEventDescriptor(ILocalizationService localizationService)
    {
        culture = new CultureInfo("en-US");
        this.localizationService = localizationService;
    }

    /// <summary>
    /// Lowercases only the first character so a phrase that starts with a capital can follow the
    /// "on" word mid-sentence; null, empty or already-lowercase input comes back unchanged.
    /// Example: "The last Monday" becomes "the last Monday".
    /// </summary>
    private static string ToLowerFirstChar(string input)
    {
        if (!string.IsNullOrEmpty(input) && char.IsUpper(input[0]))
        {
            char lowerFirst = char.ToLower(input[0]);
            input = lowerFirst + input[1..];
        }

        return input;
    }

    /// <summary>
    /// English ordinal suffix used by GetRecurrenceDescription: 1 gives "st", 2 "nd", 3 "rd", 0 an
    /// empty suffix and any other value "th", so 4 yields "4th".
    /// </summary>
    private string GetSuffix(int weekPosition)
    {
        string suffix = string.Empty;

        switch (weekPosition)
        {
            case 1:
                suffix = "st";
                break;
            case 2:
                suffix = "nd";
                break;
            case 3:
                suffix = "rd";
                break;
            case 0:
                break;
            default:
                suffix = "th";
                break;
        }

        return suffix;
    }

    /// <summary>
    /// Builds the recurrence text from localized resources, using the localization service's
    /// culture for day names, month names and the until date. A non-recurring event yields an empty
    /// string. Parts are appended in a fixed order: the frequency phrase, then the "on" clause for
    /// every type except Daily, then at most one end clause.
    /// </summary>
    public string GetRecurrenceDescriptionLocalized(ICalendarEvent calendarEvent)
    {
        string description = default;

        StringBuilder builder = new StringBuilder(42);

        if (calendarEvent.IsRecurring)
        {
            // An interval of 1 uses a single word such as the daily or weekly resource, while
            // larger intervals build "every N units" instead. A RecurrenceType outside the four
            // handled values leaves this part empty.
            if (calendarEvent.Interval == 1)
            {
                string? recurringLocalized = null;
                switch (calendarEvent.RecurrenceType)
                {
                    case RecurrenceType.Daily:
                        recurringLocalized = OfficeStrings.OSM_CalendarRecurrenceDaily;
                        break;
                    case RecurrenceType.Weekly:
                        recurringLocalized = OfficeStrings.OSM_CalendarRecurrenceWeekly;
                        break;
                    case RecurrenceType.Monthly:
                        recurringLocalized = OfficeStrings.OSM_CalendarRecurrenceMonthly;
                        break;
                    case RecurrenceType.Yearly:
                        recurringLocalized = OfficeStrings.OSM_CalendarRecurrenceYearly;
                        break;
                }

                if (recurringLocalized is { } recurrence)
                {
                    builder.Append(recurrence);
                }
            }
            else
            {
                string? intervalLocalized = null;
                switch (calendarEvent.RecurrenceType)
                {
                    case RecurrenceType.Daily:
                        intervalLocalized = OfficeStrings.OSM_Calendar_days;
                        break;
                    case RecurrenceType.Weekly:
                        intervalLocalized = OfficeStrings.OSM_Calendar_weeks;
                        break;
                    case RecurrenceType.Monthly:
                        intervalLocalized = OfficeStrings.OSM_Calendar_months;
                        break;
                    case RecurrenceType.Yearly:
                        intervalLocalized = OfficeStrings.OSM_Calendar_years;
                        break;
                }

                if (intervalLocalized is { } interval)
                {
                    // Example: Weekly with Interval 2 gives the "every" resource, then 2, then the
                    // weeks resource, joined by spaces.
                    string recurringLocalized = $"{OfficeStrings.OSM_Calendar_ScheduleView_Every} {calendarEvent.Interval} {interval}";
                    builder.Append(recurringLocalized);
                }
            }

            // Daily rules carry no "on" clause, so their text goes straight from the frequency
            // phrase to the end clause.
            if (calendarEvent.RecurrenceType != RecurrenceType.Daily)
            {
                DateTimeFormatInfo dateTimeFormat = localizationService.CultureInfo.DateTimeFormat;
                builder.Append($" {OfficeStrings.OSM_Calendar_AppointmentWindow_RecurrenceOn} ");

                switch (calendarEvent.RecurrenceType)
                {
                    case RecurrenceType.Weekly:
                        {
                            // Weekly rules list every ByDay entry by day name and ignore the
                            // position number in each tuple. An empty list falls back to the
                            // weekday of DtStart, which must then have a value.
                            List<(DayOfWeek, int)> byDay = calendarEvent.ByDay;
                            if (byDay.Count == 1)
                            {
                                string dayName = dateTimeFormat.GetDayName(byDay[0].Item1);
                                builder.Append(dayName);
                            }
                            else if (byDay.Count > 1)
                            {
                                List<string> dayNames = byDay
                                    .Select(wd => dateTimeFormat.GetDayName(wd.Item1))
                                    .ToList();

                                // All names but the last are comma-joined, and the last follows
                                // the localized "and". Example: Monday, Wednesday and Friday give
                                // "Monday, Wednesday" plus "and Friday", in the culture's day
                                // names.
                                string dayNamesGlued = string.Join(", ", dayNames.Take(dayNames.Count - 1));
                                string dayNamesLocalized = $"{dayNamesGlued} {OfficeStrings.OSM_Calendar_AppointmentWindow_RecurrenceAnd} {dayNames.Last()}";
                                builder.Append(dayNamesLocalized);
                            }
                            else
                            {
                                builder.Append(dateTimeFormat.GetDayName(calendarEvent.DtStart.Value.DayOfWeek));
                            }

                            break;
                        }
                    case RecurrenceType.Monthly:
                        {
                            // A ByDay rule takes precedence over ByMonthDay, and only its first
                            // entry is described.
                            if (calendarEvent.ByDay.Any())
                            {
                                var part = calendarEvent.ByDay.FirstOrDefault();
                                string dayName = dateTimeFormat.GetDayName(part.Item1);

                                // Positions -1 and 0 are both treated as the last such weekday of
                                // the month.
                                if (part.Item2 == -1 || part.Item2 == 0)
                                {
                                    string day = string.Format(OfficeStrings.OSM_CalendarDayOfWeekLastRecurrence, dayName);
                                    builder.Append(ToLowerFirstChar(day));
                                }
                                else if (part.Item2 > 0 && part.Item2 < 5)
                                {
                                    // Positions 1 to 4 each have their own resource, given the
                                    // number and the day name as format arguments. The switch
                                    // needs no other arm because the enclosing check already
                                    // limits the range. Positions of 5 or more, or below -1,
                                    // append nothing after the "on" word.
                                    description = part.Item2 switch
                                    {
                                        1 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek1Recurrence, 1, dayName),
                                        2 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek2Recurrence, 2, dayName),
                                        3 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek3Recurrence, 3, dayName),
                                        4 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek4Recurrence, 4, dayName),
                                    };

                                    builder.Append(ToLowerFirstChar(description));
                                }
                            }
                            else if (calendarEvent.ByMonthDay.Any())
                            {
                                // Only the first ByMonthDay value is shown, formatted into the
                                // day-of-month resource.
                                string day = string.Format(OfficeStrings.OSM_CalendarDayOfMonthRecurrence, calendarEvent.ByMonthDay.First());
                                builder.Append(day);
                            }

                            break;
                        }
                    case RecurrenceType.Yearly:
                        {
                            // Yearly rules need a month as well as a day. With no entry in ByMonth
                            // neither branch runs and nothing follows the "on" word.
                            if (calendarEvent.ByDay.Any() && calendarEvent.ByMonth.Any())
                            {
                                (DayOfWeek, int) part = calendarEvent.ByDay.FirstOrDefault();
                                string dayName = dateTimeFormat.GetDayName(part.Item1);

                                int monthValue = calendarEvent.ByMonth.FirstOrDefault();
                                // DateTimeFormatInfo.GetMonthName accepts month numbers 1 to 13
                                // and throws ArgumentOutOfRangeException outside that range, so
                                // the first ByMonth value must lie within it.
                                string monthName = dateTimeFormat.GetMonthName(monthValue);

                                // Same position rules as the monthly case, with the month name
                                // passed as an extra format argument.
                                if (part.Item2 == -1 || part.Item2 == 0)
                                {
                                    string day = string.Format(OfficeStrings.OSM_CalendarDayOfWeekLastYearlyRecurrence, dayName, monthName);
                                    builder.Append(ToLowerFirstChar(day));
                                }
                                else if (part.Item2 > 0 && part.Item2 < 5)
                                {
                                    description = part.Item2 switch
                                    {
                                        1 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek1YearlyRecurrence, 1, dayName, monthName),
                                        2 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek2YearlyRecurrence, 2, dayName, monthName),
                                        3 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek3YearlyRecurrence, 3, dayName, monthName),
                                        4 => string.Format(OfficeStrings.OSM_CalendarDayOfWeek4YearlyRecurrence, 4, dayName, monthName),
                                    };

                                    builder.Append(ToLowerFirstChar(description));
                                }
                            }
                            else if (calendarEvent.ByMonthDay.Any() && calendarEvent.ByMonth.Any())
                            {
                                // Only reached when ByMonth has an entry.
                                int monthValue = calendarEvent.ByMonth.FirstOrDefault();
                                string monthName = dateTimeFormat.GetMonthName(monthValue);
                                // Only the first ByMonthDay value and the first ByMonth value are
                                // used.
                                string day = string.Format(OfficeStrings.OSM_CalendarDayOfMonthYearlyRecurrence, calendarEvent.ByMonthDay.First(), monthName);
                                builder.Append(day);
                            }

                            break;
                        }
                }
            }

            // An until date wins over an occurrence count, and default(DateTime) means there is no
            // until date. The date is written as the full month name, the day without a leading
            // zero and a four-digit year, in the service's culture.
            if (calendarEvent.RecurrsUntil != default(DateTime))
            {
                string until = $" | {OfficeStrings.OSM_Calendar_AppointmentWindow_RecurrenceUntil} {calendarEvent.RecurrsUntil.ToString("MMMM d yyyy", localizationService.CultureInfo)}";
                builder.Append(until);
            }
            else if (calendarEvent.OccurrencesCount != 0 && calendarEvent.OccurrencesCount != int.MinValue)
            {
                // The count is shown only when it is neither 0 nor int.MinValue, both of which
                // count as unset. Either end clause is set off from the rest by " | ".
                string occurences = $" | {calendarEvent.OccurrencesCount} {OfficeStrings.OSM_CalendarOccurences}";
                builder.Append(occurences);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// English counterpart of the localized builder, taking the same branches in the same order but
    /// with literal English words and the en-US culture field. It differs in two places: the weekly
    /// fallback for an empty ByDay appends the DayOfWeek enum name, and ordinals are built from the
    /// number plus GetSuffix.
    /// </summary>
    public string GetRecurrenceDescription(ICalendarEvent calendarEvent)
    {
        StringBuilder builder = new StringBuilder(42);

        if (calendarEvent.IsRecurring)
        {
            if (calendarEvent.Interval == 1)
            {
                string? recurring = null;
                switch (calendarEvent.RecurrenceType)
                {
                    case RecurrenceType.Daily:
                        recurring = "Daily";
                        break;
                    case RecurrenceType.Weekly:
                        recurring = "Weekly";
                        break;
                    case RecurrenceType.Monthly:
                        recurring = "Monthly";
                        break;
                    case RecurrenceType.Yearly:
                        recurring = "Yearly";
                        break;
                }

                if (recurring is { } recurrence)
                {
                    builder.Append(recurrence);
                }
            }
            else
            {
                string? interval = null;
                switch (calendarEvent.RecurrenceType)
                {
                    case RecurrenceType.Daily:
                        interval = "days";
                        break;
                    case RecurrenceType.Weekly:
                        interval = "weeks";
                        break;
                    case RecurrenceType.Monthly:
                        interval = "months";
                        break;
                    case RecurrenceType.Yearly:
                        interval = "years";
                        break;
                }

                if (interval is { } intervalValue)
                {
                    // Example: Monthly with Interval 3 gives "Every 3 months".
                    string recurring = $"Every {calendarEvent.Interval} {intervalValue}";
                    builder.Append(recurring);
                }
            }

            if (calendarEvent.RecurrenceType != RecurrenceType.Daily)
            {
                // The en-US field, not the user's culture, supplies day and month names here.
                DateTimeFormatInfo dateTimeFormat = culture.DateTimeFormat;

                builder.Append(" on ");

                switch (calendarEvent.RecurrenceType)
                {
                    case RecurrenceType.Weekly:
                        {
                            List<(DayOfWeek, int)> byDay = calendarEvent.ByDay;
                            if (byDay.Count == 1)
                            {
                                string dayName = dateTimeFormat.GetDayName(byDay[0].Item1);
                                builder.Append(dayName);
                            }
                            else if (byDay.Count > 1)
                            {
                                List<string> dayNames = byDay
                                    .Select(wd => dateTimeFormat.GetDayName(wd.Item1))
                                    .ToList();

                                // Example: Monday, Wednesday and Friday give "Monday, Wednesday
                                // and Friday", and two days give "Monday and Friday".
                                string dayNamesLocalized = string.Join(", ", dayNames.Take(dayNames.Count - 1)) + " and " + dayNames.Last();
                                builder.Append(dayNamesLocalized);
                            }
                            else
                            {
                                // Appends the DayOfWeek enum's own name rather than a name from
                                // the culture; DtStart must have a value here.
                                builder.Append(calendarEvent.DtStart.Value.DayOfWeek);
                            }

                            break;
                        }
                    case RecurrenceType.Monthly:
                        {
                            if (calendarEvent.ByDay.Any())
                            {
                                var part = calendarEvent.ByDay.FirstOrDefault();
                                string dayName = dateTimeFormat.GetDayName(part.Item1);

                                if (part.Item2 == -1 || part.Item2 == 0)
                                {
                                    // Positions -1 and 0 read as "the last" weekday once
                                    // lowercased, e.g. "the last Monday".
                                    string day = string.Format("The last {0}", dayName);
                                    builder.Append(ToLowerFirstChar(day));
                                }
                                else if (part.Item2 < 5)
                                {
                                    // Example: position 2 with Tuesday gives "The 2nd Tuesday",
                                    // lowercased to "the 2nd Tuesday".
                                    string day = $"The {part.Item2}{this.GetSuffix(part.Item2)} {dayName}";
                                    builder.Append(ToLowerFirstChar(day));
                                }
                            }
                            else if (calendarEvent.ByMonthDay.Any())
                            {
                                // Example: a ByMonthDay list starting with 15 gives "Day 15".
                                string day = string.Format("Day {0}", calendarEvent.ByMonthDay.First());
                                builder.Append(day);
                            }

                            break;
                        }
                    case RecurrenceType.Yearly:
                        {
                            if (calendarEvent.ByDay.Any() && calendarEvent.ByMonth.Any())
                            {
                                (DayOfWeek, int) part = calendarEvent.ByDay.FirstOrDefault();
                                string dayName = dateTimeFormat.GetDayName(part.Item1);

                                int monthValue = calendarEvent.ByMonth.FirstOrDefault();
                                string monthName = dateTimeFormat.GetMonthName(monthValue);

                                if (part.Item2 == -1 || part.Item2 == 0)
                                {
                                    // Example: position -1, Friday and month 11 give "the last
                                    // Friday of November".
                                    string day = string.Format("The last {0} of {1}", dayName, monthName);
                                    builder.Append(ToLowerFirstChar(day));
                                }
                                else if (part.Item2 < 5)
                                {
                                    // Example: position 1, Sunday and month 5 give "the 1st Sunday
                                    // of May".
                                    string day = $"The {part.Item2}{this.GetSuffix(part.Item2)} {dayName} of {monthName}";
                                    builder.Append(ToLowerFirstChar(day));
                                }
                            }
                            else if (calendarEvent.ByMonthDay.Any() && calendarEvent.ByMonth.Any())
                            {
                                int monthValue = calendarEvent.ByMonth.FirstOrDefault();
                                string monthName = dateTimeFormat.GetMonthName(monthValue);
                                // The format puts the month first, so month 3 with day 14 gives
                                // "March 14".
                                string day = string.Format("{1} {0}", calendarEvent.ByMonthDay.First(), monthName);
                                builder.Append(day);
                            }

                            break;
                        }
                }
            }

            if (calendarEvent.RecurrsUntil != default(DateTime))
            {
                // The until date uses the same pattern as in the localized builder but with the
                // en-US field instead of the user's culture.
                string until = " | Until " + calendarEvent.RecurrsUntil.ToString("MMMM d yyyy", culture);
                builder.Append(until);
            }
            else if (calendarEvent.OccurrencesCount != 0 && calendarEvent.OccurrencesCount != int.MinValue)
            {
                string occurences = $" | {calendarEvent.OccurrencesCount} occurrences";
                builder.Append(occurences);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Describes an event's time span from DtStart and, when needed, DtEnd, which must have values
    /// when read. Long dates and short times follow the current thread culture because no culture
    /// is passed. All-day events show dates only, either one date or a "start - end" range.
    /// </summary>
    public string GetWhenDescription(ICalendarEvent calendarEvent)
    {
        string whenDescription = string.Empty;
        string longStartDateString = calendarEvent.DtStart.Value.ToLongDateString();
        if (calendarEvent.IsAllDay)
        {
            if (calendarEvent.DifferentStartEndDates)
            {
                string longEndDateString = calendarEvent.DtEnd.Value.ToLongDateString();
                whenDescription = longStartDateString + " - " + longEndDateString;
            }
            else
            {
                whenDescription = longStartDateString ?? "";
            }
        }
        else
        {
            // Timed events use one of four layouts, chosen by whether the time zones and the dates
            // differ. With the same zone on the same day, the layout is the long date, then both
            // short times joined by a bare hyphen, then the start zone.
            string shortStartTime = calendarEvent.DtStart.Value.ToShortTimeString();
            string shortEndTime = calendarEvent.DtEnd.Value.ToShortTimeString();
            string startTimeZone = calendarEvent.StartTimeZone;
            // When the zones differ, each time carries its own zone, and the end date appears only
            // if the dates differ too.
            if (calendarEvent.DifferentStartEndTimeZones)
            {
                string endTimeZone = calendarEvent.EndTimeZone;
                if (calendarEvent.DifferentStartEndDates)
                {
                    string longEndDateString = calendarEvent.DtEnd.Value.ToLongDateString();
                    whenDescription = $"{longStartDateString} {shortStartTime} {startTimeZone} - {longEndDateString} {shortEndTime} {endTimeZone}";
                }
                else
                {
                    whenDescription = $"{longStartDateString} {shortStartTime} {startTimeZone} - {shortEndTime} {endTimeZone}";
                }
            }
            else if (calendarEvent.DifferentStartEndDates)
            {
                string longEndDateString = calendarEvent.DtEnd.Value.ToLongDateString();
                // With one zone across different dates, the start zone is written once, at the
                // very end.
                whenDescription = $"{longStartDateString} {shortStartTime} - {longEndDateString} {shortEndTime} {startTimeZone}";
            }
            else
            {
                whenDescription = $"{longStartDateString} {shortStartTime}-{shortEndTime} {startTimeZone}";
            }
        }

        return whenDescription;
    }

    /// <summary>
    /// Formats a compact span in the localization service's culture. The start shows weekday,
    /// abbreviated month, two-digit day and year, plus " HH:mm" unless all-day. A null start gives
    /// an empty string, and a null end gives the start alone.
    /// </summary>
    public string GetWhenDescriptionShort(DateTime? startDateTime, DateTime? endDateTime, bool isAllDay, bool fixAllDay)
    {
        string timeFormat = isAllDay ? string.Empty : " HH:mm";

        string whenDescription = string.Empty;
        if (startDateTime.HasValue)
        {
            string start = startDateTime.Value.ToString("dddd, MMM dd, yyyy" + timeFormat, localizationService.CultureInfo);
            string end = string.Empty;

            if (endDateTime.HasValue)
            {
                var realEndDateTime = endDateTime.Value;

                // With fixAllDay, an all-day end is treated as exclusive and moved back one day.
                // Example: an all-day event from day D 00:00 to D+1 00:00 becomes D to D, equal to
                // the start, so no end part is added. D to D+2 becomes D to D+1 and prints both
                // dates.
                if (isAllDay && !startDateTime.Equals(endDateTime) && fixAllDay)
                {
                    realEndDateTime = realEndDateTime.AddDays(-1);
                }

                if (realEndDateTime != startDateTime.Value)
                {
                    // An end on the start's calendar date adds only " - HH:mm" for timed events
                    // and nothing for all-day ones. An end on another date repeats the full date
                    // format after " - ". Example: 09:00 to 10:30 on one day ends in "09:00 -
                    // 10:30".
                    end = startDateTime.Value.Date == realEndDateTime.Date
                        ? isAllDay
                            ? string.Empty
                            : realEndDateTime.ToString(" - HH:mm", localizationService.CultureInfo)
                        : realEndDateTime.ToString(" - dddd, MMM dd, yyyy" + timeFormat, localizationService.CultureInfo);
                }

                whenDescription = start + end;
            }
            else
            {
                whenDescription = start;
            }
        }

        return whenDescription;
    }
}
