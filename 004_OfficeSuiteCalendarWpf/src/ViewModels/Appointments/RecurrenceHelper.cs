/*
 * Translates between a stored calendar event's recurrence rule and the editable recurrence view
 * model. CreateRecurrenceViewModel reads the event's interval, week start, end condition,
 * frequency and day selections into a new view model. GetRecurrencePattern turns the user's
 * choices back into RecurrencePattern rule parts, together with the UTC start and end from the
 * time view model. Localized day and month names are built once from the culture in the
 * constructor and passed to each view model created. Weekday checkboxes map to mask bits by
 * position, with bit i for item i.
 */
using System.Globalization;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Helpers;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

public class RecurrenceHelper
{
    private readonly ILocalizationService localization;
    /// <summary>
    /// Filled once in the constructor from the culture at that time, so a later culture change does
    /// not reach these lists.
    /// </summary>
    private List<string> monthNames;
    private List<string> dayOfWeekNames;

    public RecurrenceHelper(ILocalizationService localization)
    {
        this.localization = localization;
        InitializeDayOfWeekAndMonthNames();
    }

    public AppointmentRecurrenceViewModel CreateRecurrenceViewModel(CalendarEvent recurringEvent, DateTime startDate, bool isNew, RecurrencePattern pattern)
    {
        var viewModel = new AppointmentRecurrenceViewModel(localization, startDate, dayOfWeekNames, monthNames, pattern);

        if (recurringEvent.RecurrenceType == EventRecurrenceType.Recurring)
        {
            // A new event takes the culture's first weekday, while an existing one keeps the week
            // start stored on it.
            viewModel.FirstDayOfWeek = isNew ? localization.CultureInfo.DateTimeFormat.FirstDayOfWeek : recurringEvent.WeekStart;
            viewModel.EveryValue = recurringEvent.RecurrenceInterval;

            if (recurringEvent.GetRecursUntil() is { } recursUntil)
            {
                viewModel.SetEndsType(AppointmentRecurrenceEndsType.OnDate);
                viewModel.RecurrenceEndsDate = recursUntil;
            }
            
            // When both an until date and an occurrence count are present, this later branch runs
            // last and leaves EndsType set to After.
            if (recurringEvent.GetMaxOccurrences() is { } occurences)
            {
                viewModel.SetEndsType(AppointmentRecurrenceEndsType.After);
                viewModel.EndsAfterOccurences = occurences;
            }
            
            switch (recurringEvent.Frequency)
            {
                case RecurrenceFrequency.Daily:
                    viewModel.SetRecurrenceType(AppointmentRecurrenceType.Daily);
                    break;
                case RecurrenceFrequency.Weekly:
                    viewModel.SetRecurrenceType(AppointmentRecurrenceType.Weekly);
                    // Copies the event's weekday mask into the checkbox list by position.
                    ConvertWeeklyMask(viewModel.WeeklyRecurrence, recurringEvent.GetDaysOfWeekMask(startDate));
                    break;
                case RecurrenceFrequency.Monthly:
                    viewModel.SetRecurrenceType(AppointmentRecurrenceType.Monthly);
                    
                    // Item 0 is chosen when explicit days of the month exist and item 1 when the
                    // weekday ordinal is positive. The last item is chosen otherwise, which covers
                    // no ordinal or a non-positive one such as -1.
                    if (recurringEvent.GetDaysOfMonth() is { Length: > 0 })
                    {
                        viewModel.OccursMonthly = viewModel.OccursMonthlyItems[0];
                    }
                    else if (recurringEvent.GetDayOrdinal() is {} && recurringEvent.GetDayOrdinal() > 0)
                    {
                        viewModel.OccursMonthly = viewModel.OccursMonthlyItems[1];
                    }
                    else
                    {
                        viewModel.OccursMonthly = viewModel.OccursMonthlyItems[^1];
                    }

                    break;
                case RecurrenceFrequency.Yearly:
                    viewModel.SetRecurrenceType(AppointmentRecurrenceType.Yearly);

                    // Yearly events use the same selection rule as monthly ones, applied to the
                    // yearly items.
                    if (recurringEvent.GetDaysOfMonth() is { Length: > 0 })
                    {
                        viewModel.OccursYearly = viewModel.OccursYearlyItems[0];
                    }
                    else if (recurringEvent.GetDayOrdinal() is {} && recurringEvent.GetDayOrdinal() > 0)
                    {
                        viewModel.OccursYearly = viewModel.OccursYearlyItems[1];
                    }
                    else
                    {
                        viewModel.OccursYearly = viewModel.OccursYearlyItems[viewModel.OccursMonthlyItems.Count - 1];
                    }
                    
                    break;
            }
        }
        else
        {
            viewModel.SetRecurrenceType(AppointmentRecurrenceType.Never);
        }

        return viewModel;
    }

    public RecurrencePattern GetRecurrencePattern(AppointmentTimeViewModel timeViewModel, AppointmentRecurrenceViewModel viewModel)
    {
        // These rule parts stay null unless the chosen type fills them, and bySetPos is never
        // filled here.
        List<WeekDay> byDay = default(List<WeekDay>);
        List<int> byMonth = default(List<int>);
        List<int> byMonthDay = default(List<int>);
        List<int> bySetPos = default(List<int>);

        var frequency = RecurrenceFrequency.None;
        var interval = 0;
        var weekStart = DayOfWeek.Sunday;
        var count = 0;
        long untilUtcTicks = 0;

        // With type Never all rule parts stay at their defaults: None, interval 0, no count and
        // until 0.
        if (viewModel.RecurrenceType.EnumValue != AppointmentRecurrenceType.Never)
        {
            frequency = ConvertFrequency(viewModel.RecurrenceType.EnumValue);
            interval = viewModel.EveryValue;
            // Falls back to the culture's first weekday when the view model has none.
            weekStart = viewModel.FirstDayOfWeek ?? localization.CultureInfo.DateTimeFormat.FirstDayOfWeek;


            if (viewModel.EndsType.EnumValue == AppointmentRecurrenceEndsType.After)
            {
                count = viewModel.EndsAfterOccurences;
            }
            else if (viewModel.EndsType.EnumValue == AppointmentRecurrenceEndsType.OnDate)
            {
                // An until date and a count do not combine, so the count is reset to 0 and only
                // the until ticks apply.
                count = 0;

                // Without an end date, untilUtcTicks stays 0.
                if (viewModel.RecurrenceEndsDate != null)
                {
                    var endsDateTime = viewModel.RecurrenceEndsDate.Value;

                    if (timeViewModel.IsAllDay)
                    {
                        // For an all-day event, midnight of the end date is marked UTC, so
                        // ToUniversalTime leaves it unchanged and the ticks are that midnight in
                        // UTC.
                        untilUtcTicks = DateTime.SpecifyKind(endsDateTime.Date, DateTimeKind.Utc).ToUniversalTime().Ticks;
                    }
                    else
                    {
                        // For a timed event, the end date is joined with the start's time of day
                        // in the start time zone. For example, a 09:30 start gives the end date at
                        // 09:30, which ToUniversalTime then converts.
                        var startDateTimeLocal = DateTime.SpecifyKind(timeViewModel.StartDate.Value.Add(timeViewModel.StartTime.Value), DateTimeKind.Unspecified).ToLocal(timeViewModel.StartTimeZone.Id);
                        endsDateTime = viewModel.RecurrenceEndsDate.Value.Date.Add(startDateTimeLocal.TimeOfDay);
                        untilUtcTicks = endsDateTime.ToUniversalTime().Ticks;
                    }
                }
            }
            else
            {
                count = 0;
            }

            // This is always 0 here, so every GetByDayValue call below receives the same zero
            // offset.
            var weekDayTimeZoneOffset = 0;
            
            if (viewModel.RecurrenceType.EnumValue == AppointmentRecurrenceType.Weekly)
            {
                // For example, checkboxes 1 and 3 give mask 2 | 8 = 10, which becomes one WeekDay
                // per set day, each with ordinal 0 because no ordinal is passed.
                var days = ConvertDaysOfWeekMask(viewModel);
                byDay = GetByDayValue(days, null, frequency, weekDayTimeZoneOffset);
            }

            if (viewModel.RecurrenceType.EnumValue == AppointmentRecurrenceType.Monthly)
            {
                var recurrency = viewModel.OccursMonthly;

                if (recurrency.RecurrenceType == MonthlyRecurrenceType.DayOfMonth)
                {
                    // A day-of-month choice sets only the month-day part, and byDay stays null.
                    byMonthDay = new List<int> { recurrency.DayOfMonth };
                }
                else
                {
                    var days = ConvertDayOfWeekToMask(recurrency.DayOfWeek);
                    // A null week number means the last week and is written as ordinal -1. For
                    // example, "last Friday" becomes a single WeekDay for Friday with ordinal -1.
                    byDay = GetByDayValue(days, recurrency.NumberOfWeek ?? -1, frequency, weekDayTimeZoneOffset);
                }
            }

            if (viewModel.RecurrenceType.EnumValue == AppointmentRecurrenceType.Yearly)
            {
                var recurrency = viewModel.OccursYearly;

                // Yearly rules always pin the month, then add either a month day or an ordinal
                // weekday in the same way as the monthly case.
                byMonth = new List<int> { recurrency.Month };

                if (recurrency.RecurrenceType == MonthlyRecurrenceType.DayOfMonth)
                {
                    byMonthDay = new List<int>
                    {
                        recurrency.DayOfMonth
                    };
                }
                else
                {
                    var days = ConvertDayOfWeekToMask(recurrency.DayOfWeek);
                    byDay = GetByDayValue(days, recurrency.NumberOfWeek ?? -1, frequency, weekDayTimeZoneOffset);
                }
            }
        }

        // Start and end come from the time view model in UTC for every recurrence type, and the
        // list passed last is always empty.
        TimeViewModelData timeViewModelData = timeViewModel.GetTimeViewModelDataUtc();

        return new RecurrencePattern(new DateTime(timeViewModelData.StartUtc, DateTimeKind.Utc),
            new DateTime(timeViewModelData.EndUtc, DateTimeKind.Utc), timeViewModelData.StartTimeZoneId, 
            timeViewModelData.EndTimeZoneId, frequency,
            byDay, weekStart, byMonthDay, byMonth, bySetPos, interval, untilUtcTicks, count,
            new List<long>());
    }

    private void InitializeDayOfWeekAndMonthNames()
    {
        var culture = localization.CultureInfo;
        dayOfWeekNames = GetNamesOfDays(culture);
        monthNames = GetNamesOfMonths(culture);
    }

    private List<string> GetNamesOfDays(CultureInfo culture)
    {
        var days = new List<string>();
        // Enum.GetValues returns Sunday through Saturday in value order, so index i holds the name
        // for (int)DayOfWeek i, which is the indexing MonthlyRecurrence relies on.
        var allDays = Enum.GetValues(typeof(DayOfWeek));

        foreach (DayOfWeek day in allDays)
        {
            days.Add(culture.DateTimeFormat.GetDayName(day));
        }

        return days;
    }

    private List<string> GetNamesOfMonths(CultureInfo culture)
    {
        var months = new List<string>();
        // The month count is read from the culture's calendar for the current year, because some
        // calendars, such as the Hebrew one, have 13 months in certain years.
        int year = culture.Calendar.GetYear(DateTime.Today);
        int numberOfMonths = culture.Calendar.GetMonthsInYear(year);

        for (int month = 1; month <= numberOfMonths; month++)
        {
            months.Add(culture.DateTimeFormat.GetMonthName(month));
        }

        return months;
    }

    private static void ConvertWeeklyMask(IList<WeeklyRecurrenceViewModel> recurrenceWeeklyRecurrence, RecurrenceDays patternDaysOfWeekMask)
    {
        for (int i = 0; i < recurrenceWeeklyRecurrence.Count; i++)
        {
            // Bit i of the mask selects item i. For example, mask 5, with bits 0 and 2 set,
            // selects items 0 and 2 and clears the rest.
            recurrenceWeeklyRecurrence[i].IsSelected = ((int)patternDaysOfWeekMask & (int)Math.Pow(2, i)) > 0;
        }
    }

    private static RecurrenceDays ConvertDayOfWeekToMask(DayOfWeek monthlyDayOfWeek)
    {
        // Sets one bit at the weekday's number. For example, Wednesday (3) gives 2^3 = 8.
        return (RecurrenceDays)Math.Pow(2, (int)monthlyDayOfWeek);
    }

    private static RecurrenceDays ConvertDaysOfWeekMask(AppointmentRecurrenceViewModel recurrency)
    {
        RecurrenceDays rule = RecurrenceDays.None;

        for (int i = 0; i < recurrency.WeeklyRecurrence.Count; i++)
        {
            if (recurrency.WeeklyRecurrence[i].IsSelected)
            {
                // This is the reverse of ConvertWeeklyMask: each selected item i adds bit 2^i. For
                // example, items 0 and 6 give 1 | 64 = 65.
                rule = rule | (RecurrenceDays)Math.Pow(2, i);
            }
        }

        return rule;
    }

    private static RecurrenceFrequency ConvertFrequency(AppointmentRecurrenceType recurrenceType)
    {
        return recurrenceType switch
        {
            AppointmentRecurrenceType.Daily   => RecurrenceFrequency.Daily,
            AppointmentRecurrenceType.Weekly  => RecurrenceFrequency.Weekly,
            AppointmentRecurrenceType.Monthly => RecurrenceFrequency.Monthly,
            AppointmentRecurrenceType.Yearly  => RecurrenceFrequency.Yearly,
            _                                 => RecurrenceFrequency.None
        };
    }

    private List<WeekDay> GetByDayValue(RecurrenceDays recurrenceDays, int? dayOrdinal, RecurrenceFrequency frequency, int weekDayTimeZoneOffset)
    {
        var byDay = new List<WeekDay>();

        // Daily rules never carry weekdays, and an empty mask gives an empty list rather than
        // null.
        if (recurrenceDays == RecurrenceDays.None || frequency == RecurrenceFrequency.Daily)
        {
            return byDay;
        }

        foreach (RecurrenceDays recurrenceDay in Enum.GetValues(typeof(RecurrenceDays)))
        {
            switch (recurrenceDay)
            {
                case RecurrenceDays.None:
                // These values combine several single-day flags and are skipped, so each day is
                // added only once, through its own flag.
                case RecurrenceDays.EveryDay:
                case RecurrenceDays.WeekDays:
                case RecurrenceDays.WeekendDays:
                    break;
                default:
                {
                    // HasFlag checks that every bit of this single-day value is set in the mask.
                    // Days are added in the order Enum.GetValues returns them, which is ascending
                    // by value.
                    if (recurrenceDays.HasFlag(recurrenceDay))
                    {
                        switch (recurrenceDay)
                        {
                            case RecurrenceDays.Sunday:
                                // A null ordinal is passed to WeekDay as 0.
                                byDay.Add(new WeekDay(DayOfWeek.Sunday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            case RecurrenceDays.Monday:
                                byDay.Add(new WeekDay(DayOfWeek.Monday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            case RecurrenceDays.Tuesday:
                                byDay.Add(new WeekDay(DayOfWeek.Tuesday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            case RecurrenceDays.Wednesday:
                                byDay.Add(new WeekDay(DayOfWeek.Wednesday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            case RecurrenceDays.Thursday:
                                byDay.Add(new WeekDay(DayOfWeek.Thursday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            case RecurrenceDays.Friday:
                                byDay.Add(new WeekDay(DayOfWeek.Friday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            case RecurrenceDays.Saturday:
                                byDay.Add(new WeekDay(DayOfWeek.Saturday.AddOffset(weekDayTimeZoneOffset), dayOrdinal ?? 0));
                                break;
                            default:
                                // Any other value that is not one of the skipped combinations has
                                // no weekday mapping and throws.
                                throw new ArgumentOutOfRangeException();
                        }
                    }

                    break;
                }
            }
        }

        return byDay;
    }
}
