/*
 * Holds the editable recurrence settings of an appointment for binding: repeat kind, interval,
 * weekday ticks for weekly repeats, the monthly and yearly rules offered for the current start
 * date, and how the series ends. The constructor builds the rule lists from the start date and the
 * two enums, creates seven weekday toggles, then selects the first entry of each list.
 * FillOccursItems rebuilds the monthly and yearly rules whenever the start date changes and keeps
 * the kind of the earlier choice. Clone copies the state, and ReschedulingPropertiesEqual and
 * Equals compare the fields that matter for the chosen type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Mvvm;
using QuareFen.Diagnostics;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

public class AppointmentRecurrenceViewModel : BindableBase, IEquatable<AppointmentRecurrenceViewModel>
{
    /// <summary>
    /// Passed to every MonthlyRecurrence and YearlyRecurrence built here, and supplies the culture
    /// for the weekday toggles.
    /// </summary>
    private readonly ILocalizationService localization;

    public AppointmentRecurrenceViewModel(ILocalizationService localization, DateTime startDate, List<string> dayOfWeekNames, List<string> monthNames, RecurrencePattern pattern)
    {
        this.localization = localization;

        DayOfWeekNames = dayOfWeekNames;
        MonthNames = monthNames;
        Pattern = pattern;

        // Runs first so lastStartDate is set before the RecurrenceType setter can read it, and so
        // the monthly list is filled before OccursMonthly is picked below.
        FillOccursItems(startDate);

        // The default end date counts UntilDays inclusively from the start, so with UntilDays 3 a
        // start on the 10th gives the 12th.
        RecurrenceEndsDate = startDate.AddDays(UntilDays - 1);
        InitRecurrenceTypes(localization);
        InitEndTypes(localization);

        // Must come before the RecurrenceType assignment, because choosing Weekly indexes
        // WeeklyRecurrence, which holds no toggles until this runs.
        InitializeWeeklyRecurrence();

        OccursMonthly = OccursMonthlyItems.FirstOrDefault();

        // Index 0 is the first enum value that has a non-empty description, and it becomes the
        // default type.
        RecurrenceType = RecurrenceTypes[0];
        EndsType = RecurrenceEndTypes[0];

        FirstOccurrenceStartDate = startDate;
    }

    /// <summary>
    /// Rebuilds the monthly and yearly rules for the new first date and keeps the earlier choice's
    /// kind; RecurrenceEndsDate and the weekday ticks stay as they are.
    /// </summary>
    public void UpdatePattern(RecurrencePattern pattern, DateTime firstOccurrenceStartDate)
    {
        Pattern = pattern;
        FillOccursItems(firstOccurrenceStartDate);
        FirstOccurrenceStartDate = firstOccurrenceStartDate;
    }

    public DateTime FirstOccurrenceStartDate { get; private set; }

    public ObservableCollection<MonthlyRecurrence> OccursMonthlyItems { get; } = [];

    /// <summary>
    /// The check is by reference, so assigning a freshly built item that has equal values still
    /// raises PropertyChanged.
    /// </summary>
    public MonthlyRecurrence OccursMonthly
    {
        get => occursMonthly;
        set
        {
            if (!ReferenceEquals(occursMonthly, value))
            {
                occursMonthly = value;
                RaisePropertyChanged(nameof(OccursMonthly));
            }
        }
    }

    public ObservableCollection<YearlyRecurrence> OccursYearlyItems { get; } = [];

    public YearlyRecurrence OccursYearly
    {
        get => occursYearly;
        set
        {
            if (!ReferenceEquals(occursYearly, value))
            {
                occursYearly = value;
                RaisePropertyChanged(nameof(OccursYearly));
            }
        }
    }

    public List<EnumDescriptionMapping<AppointmentRecurrenceType>> RecurrenceTypes { get; } = [];

    public EnumDescriptionMapping<AppointmentRecurrenceType> RecurrenceType
    {
        get => recurrenceType;
        set
        {
            if (!ReferenceEquals(recurrenceType, value))
            {
                recurrenceType = value;

                //Only on first choice of weekly
                if (recurrenceType.EnumValue == AppointmentRecurrenceType.Weekly && !isWeeklyChosenForFirstTime)
                {
                    isWeeklyChosenForFirstTime = true;
                    WeeklyRecurrence[(int) lastStartDate.DayOfWeek].IsSelected = true;
                }
                    
                RaisePropertyChanged(nameof(RecurrenceType));
                RaisePropertyChanged(nameof(HasRecurrence));
                // EveryUnit depends on the type, so it is re-raised here as well as from
                // EveryValue.
                RaisePropertyChanged(nameof(EveryUnit));
            }
        }
    }
    
    /// <summary>
    /// Uses the list's own mapping instance, so the setter's reference check and a bound selector
    /// see an item of RecurrenceTypes.
    /// </summary>
    public void SetRecurrenceType(AppointmentRecurrenceType value)
    {
        RecurrenceType = RecurrenceTypes.FirstOrDefault(type => type.EnumValue == value)!;
    }
    
    public void SetEndsType(AppointmentRecurrenceEndsType value)
    {
        EndsType = RecurrenceEndTypes.FirstOrDefault(type => type.EnumValue == value)!;
    }

    public int EveryValue
    {
        get => everyValue;
        set
        {
            if (everyValue != value)
            {
                everyValue = value;
                RaisePropertyChanged(nameof(EveryValue));
                RaisePropertyChanged(nameof(EveryUnit));
            }
        }
    }

    /// <summary>
    /// Gives the singular word only when EveryValue is 1: Weekly with 1 gives week and with 2 gives
    /// weeks. Any type not listed gives an empty string.
    /// </summary>
    public string EveryUnit
    {
        get
        {
            switch (RecurrenceType.EnumValue)
            {
                case AppointmentRecurrenceType.Daily:
                    return SingularOrPlural() ? OfficeStrings.OSM_Calendar_day : OfficeStrings.OSM_Calendar_days;
                case AppointmentRecurrenceType.Weekly:
                    return SingularOrPlural() ? OfficeStrings.OSM_Calendar_week : OfficeStrings.OSM_Calendar_weeks;
                case AppointmentRecurrenceType.Monthly:
                    return SingularOrPlural() ? OfficeStrings.OSM_Calendar_month : OfficeStrings.OSM_Calendar_months;
                case AppointmentRecurrenceType.Yearly:
                    return SingularOrPlural() ? OfficeStrings.OSM_Calendar_year : OfficeStrings.OSM_Calendar_years;
                default: 
                    return string.Empty;
            }
        }
    }

    private bool SingularOrPlural()
    {
        return EveryValue == 1;
    }

    public DateTime? RecurrenceEndsDate
    {
        get => recurrenceEndsDate;
        set
        {
            if (recurrenceEndsDate != value)
            {
                recurrenceEndsDate = value;
                RaisePropertyChanged(nameof(RecurrenceEndsDate));
            }
        }
    }

    public int EndsAfterOccurences
    {
        get => endsAfterOccurences;
        set
        {
            if (endsAfterOccurences != value)
            {
                endsAfterOccurences = value;
                RaisePropertyChanged(nameof(EndsAfterOccurences));
            }
        }
    }

    public void FillOccursItems(DateTime startDate)
    {
        //we need to remember if was chosen combobox value or not, because this method will be called 
        //everytime when in DatesWindow txtStartDate_SelectedDateChanged() event will be fired
        MonthlyRecurrence selectedMonthlyOccurs = OccursMonthly;
        YearlyRecurrence selectedYearlyOccurs = OccursYearly;

        // Kept for the Weekly pre-tick and for Clone.
        lastStartDate = startDate;

        // Both lists get new objects, so the old selections can't stay selected by reference; only
        // their kind is restored at the end.
        OccursMonthlyItems.Clear();
        OccursYearlyItems.Clear();

        //The variables for Day{0} are needed in order to get the proper text of: "Day {0} of every X months"

        #region Occurs monthly    
        MonthlyRecurrence monthlyRecurrence = new(localization, DayOfWeekNames) { RecurrenceType = MonthlyRecurrenceType.DayOfMonth, DayOfMonth = startDate.Day };

        OccursMonthlyItems.Add(monthlyRecurrence);
        #endregion

        #region Occurs yearly        
        YearlyRecurrence yearlyRecurrence = new(localization, DayOfWeekNames, MonthNames) { RecurrenceType = MonthlyRecurrenceType.DayOfMonth, DayOfMonth = startDate.Day, Month = startDate.Month };

        OccursYearlyItems.Add(yearlyRecurrence);
        #endregion

        #region Occurs monthly 2nd item

        //get week number of appointment date
        int weekNumber = GetWeekOfMonth(startDate);

        //get week number of next appointment date (NextDate = AppointmentDate + 7 days)
        //(e.g. AppointmentStartTime = 4.06.2011; NextStartDate = 4.06.2011 + 7 = 11.06.2011 -> we need UTF week number)
        int nextWeekNumber = GetWeekOfMonth(startDate.Add(new TimeSpan(7, 0, 0, 0)));

        //if we are in the 4-Th week of month and the next date is in another month
        //we need to set week number to 5, because it's the last week of current month
        //(e.g. AppointmentStartTime = 25/10/2012 (4) -> (25 + 7) = NextStartDate = 1/11/2012 (Not 5) -> NextStartDate = 1/11/2012 (5))

        MonthlyRecurrence monthlyRecurrence2 = new(localization, DayOfWeekNames) { RecurrenceType = MonthlyRecurrenceType.DayOfWeek, DayOfWeek = startDate.DayOfWeek, NumberOfWeek = weekNumber < 4 ? weekNumber : weekNumber == 4 && nextWeekNumber == 5 ? 4 : null };

        // NumberOfWeek is the weekday's occurrence number when it is below 4. It stays 4 when a
        // fifth occurrence follows in the same month. It is null when the date is the month's last
        // such weekday. In October 2012, Monday the 15th gives 3, Monday the 22nd gives 4 (the
        // 29th is a fifth), and Monday the 29th gives null.
        OccursMonthlyItems.Add(monthlyRecurrence2);
        #endregion

        #region Occurs yearly 2nd item
        // Copies the monthly weekday rule and adds the start month.
        YearlyRecurrence yearlyRecurrence2 = new(localization, DayOfWeekNames, MonthNames) { RecurrenceType = MonthlyRecurrenceType.DayOfWeek, DayOfWeek = monthlyRecurrence2.DayOfWeek, Month = startDate.Month, NumberOfWeek = monthlyRecurrence2.NumberOfWeek };

        OccursYearlyItems.Add(yearlyRecurrence2);
        #endregion

        #region Occurs monthly 3nd item
        // When a fourth weekday is also the month's last one (e.g. Friday 26 October 2012), an
        // explicit week 4 is inserted at index 1 of both lists, ahead of the null item, so the
        // user gets both choices.
        if (weekNumber == 4 && nextWeekNumber != 5)
        {
            MonthlyRecurrence monthlyRecurrence3 = new(localization, DayOfWeekNames) { RecurrenceType = MonthlyRecurrenceType.DayOfWeek, DayOfWeek = startDate.DayOfWeek, NumberOfWeek = 4 };

            OccursMonthlyItems.Insert(1, monthlyRecurrence3);

            YearlyRecurrence yearlyRecurrence3 = new(localization, DayOfWeekNames, MonthNames) { RecurrenceType = MonthlyRecurrenceType.DayOfWeek, DayOfWeek = startDate.DayOfWeek, Month = startDate.Month, NumberOfWeek = 4 };

            OccursYearlyItems.Insert(1, yearlyRecurrence3);
        }
        #endregion

        // An earlier weekday-based choice maps to index 1, which always exists because each list
        // holds at least two items; after the insert above, that index holds the explicit week-4
        // item. Any other case, including no earlier choice, falls back to the day-of-month item.
        if (selectedMonthlyOccurs?.RecurrenceType == MonthlyRecurrenceType.DayOfWeek &&
            OccursMonthlyItems.Count >= 1)
        {
            OccursMonthly = OccursMonthlyItems[1];
            RaisePropertyChanged(nameof(OccursMonthly));
        }
        else
        {
            OccursMonthly = OccursMonthlyItems.FirstOrDefault();
            RaisePropertyChanged(nameof(OccursMonthly));
        }

        if (selectedYearlyOccurs?.RecurrenceType == MonthlyRecurrenceType.DayOfWeek &&
            OccursYearlyItems.Count >= 1)
        {
            OccursYearly = OccursYearlyItems[1];
            RaisePropertyChanged(nameof(OccursYearly));
        }
        else
        {
            OccursYearly = OccursYearlyItems.FirstOrDefault();
            RaisePropertyChanged(nameof(OccursYearly));
        }
    }

    /// <summary>
    ///     return a value that represents how many weeks day{date} is from the beginning of the month
    /// </summary>
    /// <param name="date">day to retrieve the days</param>
    /// <returns>
    ///     the 1-based number of the occurrence of the date's weekday within its month, or -1 if not found
    /// </returns>
    public static int GetWeekOfMonth(DateTime date)
    {
        DayOfWeek dayOfWeek = date.DayOfWeek;
        DateTime weekStart = new DateTime(date.Year, date.Month, 1);
        int week = 1;
        // Walks from the 1st one day at a time to the first date with the same weekday, then jumps
        // a week at a time and counts, so results run from 1 to 5. For Monday 22 October 2012 the
        // walk hits the 1st, 8th, 15th and 22nd and returns 4.
        while (weekStart.Month == date.Month)
        {
            if (weekStart.DayOfWeek == dayOfWeek)
            {
                if(weekStart.Day == date.Day)
                {
                    return week;

                }
                // Move on to the same day in next week 
                weekStart += new TimeSpan(7, 0, 0, 0);
                week += 1;
            }
            else
            {
                // Move on to the next day
                weekStart += new TimeSpan(1, 0, 0, 0);
            }
        }

        return -1; //should not happen  
    }

    public EnumDescriptionMapping<AppointmentRecurrenceEndsType> EndsType
    {
        get => endsType;
        set
        {
            if (!ReferenceEquals(endsType, value))
            {
                endsType = value;
                RaisePropertyChanged(nameof(EndsType));
            }
        }
    }

    public List<EnumDescriptionMapping<AppointmentRecurrenceEndsType>> RecurrenceEndTypes { get; } = [];

    /// <summary>
    /// Keeps enum order and skips values whose description is empty, so SetRecurrenceType finds no
    /// mapping for those values.
    /// </summary>
    private void InitRecurrenceTypes(ILocalizationService localization)
    {
        foreach (AppointmentRecurrenceType value in Enum.GetValues(typeof(AppointmentRecurrenceType)))
        {
            string desc = value.ToDescription();

            if (!string.IsNullOrEmpty(desc))
            {
                EnumDescriptionMapping<AppointmentRecurrenceType> tt = new(value, desc);
                RecurrenceTypes.Add(tt);
            }
        }
    }
    
    /// <summary>
    /// Same filtering for end kinds; the first entry becomes the default EndsType.
    /// </summary>
    private void InitEndTypes(ILocalizationService localization)
    {
        foreach (AppointmentRecurrenceEndsType value in Enum.GetValues(typeof(AppointmentRecurrenceEndsType)))
        {
            string desc = value.ToDescription();

            if (!string.IsNullOrEmpty(desc))
            {
                EnumDescriptionMapping<AppointmentRecurrenceEndsType> tt = new(value, desc);
                RecurrenceEndTypes.Add(tt);
            }
        }
    }

    public List<string> DayOfWeekNames { get; }
    public List<string> MonthNames { get; }
    public RecurrencePattern Pattern { get; private set; }

    private void InitializeWeeklyRecurrence()
    {
        DateTimeFormatInfo dtfi = localization.CultureInfo.DateTimeFormat;
        string firstDayOfWeek = dtfi.GetDayName(dtfi.FirstDayOfWeek);
        // Position of the culture's first weekday in the Sunday-first DayNames array, e.g. 1 for
        // Monday.
        int firstDayOfWeekPos = Array.IndexOf(dtfi.DayNames, firstDayOfWeek);
        int howManyDays = 7 - firstDayOfWeekPos;

        for (int i = 0; i < 7; i++)
        {
            // The third argument is each day's place counted from the culture's first weekday.
            // With Monday first, Sunday gets 6, the count wraps to 0 at Monday and Saturday gets
            // 5. With Sunday first, 7 wraps at once and the days get 0 to 6.
            if (howManyDays >= 7)
            {
                howManyDays = 0;
            }
            // Slot i is Sunday-first day i and matches (int)DayOfWeek, which the RecurrenceType
            // setter relies on.
            WeeklyRecurrence[i] = new WeeklyRecurrenceViewModel(dtfi.AbbreviatedDayNames[i], dtfi.DayNames[i], howManyDays++);
            // A change to any tick re-raises WeeklyRecurrence, so bindings on the whole set
            // refresh.
            weeklyRecurrenceBindings[i] = WeeklyRecurrence[i].BindProperty(x => x.IsSelected).ToCommand(_ => RaisePropertyChanged(nameof(WeeklyRecurrence)));                
        }
    }

    /// <summary>
    /// Has no setter of its own, so the RecurrenceType setter raises its change.
    /// </summary>
    public bool HasRecurrence => RecurrenceType.EnumValue != AppointmentRecurrenceType.Never;

    public bool InitiallyHasRecurrence
    {
        get => initiallyHasRecurrence;
        set => SetProperty(ref initiallyHasRecurrence, value);
    }
    
    public AppointmentRecurrenceViewModel Clone()
    {
        // Built from lastStartDate, so the clone's rule lists match this instance's latest start
        // date. The selected monthly and yearly rules are new copies, not items of those lists.
        var clone = new AppointmentRecurrenceViewModel(this.localization, lastStartDate, DayOfWeekNames, MonthNames, this.Pattern)
        {
            EndsAfterOccurences = EndsAfterOccurences,
            EveryValue = EveryValue,
            OccursMonthly = new MonthlyRecurrence(localization, DayOfWeekNames)
            {
                RecurrenceType = OccursMonthly.RecurrenceType,
                DayOfWeek = OccursMonthly.DayOfWeek,
                DayOfMonth = OccursMonthly.DayOfMonth,
                NumberOfWeek = OccursMonthly.NumberOfWeek
            },
            OccursYearly = new YearlyRecurrence(localization, DayOfWeekNames, MonthNames)
            {
                RecurrenceType = OccursYearly.RecurrenceType,
                DayOfWeek = OccursYearly.DayOfWeek,
                DayOfMonth = OccursYearly.DayOfMonth,
                NumberOfWeek = OccursYearly.NumberOfWeek,
                Month = OccursYearly.Month
            },
            RecurrenceEndsDate = RecurrenceEndsDate
        };
        // Runs after the initializer: for Weekly it pre-ticks the start weekday, and the copy loop
        // below then overwrites that with this instance's ticks.
        clone.SetRecurrenceType(RecurrenceType.EnumValue);
        clone.InitiallyHasRecurrence = RecurrenceType.EnumValue != AppointmentRecurrenceType.Never;
        clone.SetEndsType(EndsType.EnumValue);
        
        for (int i = 0; i < WeeklyRecurrence.Count; i++)
        {
            clone.WeeklyRecurrence[i].IsSelected = WeeklyRecurrence[i].IsSelected;
        }

        return clone;
    }

    /// <summary>
    /// Compares only what moves occurrence dates: the type, the interval and the rule for that
    /// type. End settings are left to Equals, and a null other gives false.
    /// </summary>
    public bool ReschedulingPropertiesEqual (AppointmentRecurrenceViewModel other)
    {
        if (other == null
            || other.RecurrenceType.EnumValue != RecurrenceType.EnumValue
            || other.EveryValue != EveryValue)
        {
            return false;
        }

        switch (RecurrenceType.EnumValue)
        {
            case AppointmentRecurrenceType.Never:
            case AppointmentRecurrenceType.Daily:
                return true;
            case AppointmentRecurrenceType.Weekly:
            {
                // Compares the seven Sunday-first ticks in order.
                var otherSelectedDays = other.WeeklyRecurrence.Select(x => x.IsSelected);
                var selectedDays = WeeklyRecurrence.Select(x => x.IsSelected);
                return otherSelectedDays.SequenceEqual(selectedDays);
            }
            case AppointmentRecurrenceType.Monthly:
                return other.OccursMonthly.Equals(OccursMonthly);
            case AppointmentRecurrenceType.Yearly:
                return other.OccursYearly.Equals(OccursYearly);
        }

        return true;
    }

    /// <summary>
    /// Adds the end settings on top of ReschedulingPropertiesEqual. Only the field for the shared
    /// end kind is compared, so different end dates still count as equal when both instances end
    /// after a count. An end kind not listed in the switch leaves the result false.
    /// </summary>
    public bool Equals(AppointmentRecurrenceViewModel other)
    {
        var equal = false;
        // The short-circuit keeps a null other from being dereferenced.
        if (!ReschedulingPropertiesEqual(other)
            || other.EndsType.EnumValue != EndsType.EnumValue)
        {
            return false;
        }

        switch (EndsType.EnumValue)
        {
            case AppointmentRecurrenceEndsType.Never:
                equal = true;
                break;

            case AppointmentRecurrenceEndsType.After:
                equal = other.EndsAfterOccurences == EndsAfterOccurences;
                break;

            case AppointmentRecurrenceEndsType.OnDate:
                equal = other.RecurrenceEndsDate == RecurrenceEndsDate;
                break;
        }

        return equal;
    }

    #region Private Variables

    public const int UntilDays = 3;
    private DateTime lastStartDate;
    private MonthlyRecurrence occursMonthly;
    private YearlyRecurrence occursYearly;

    /// <summary>
    /// Seven slots indexed by (int)DayOfWeek, filled by InitializeWeeklyRecurrence.
    /// </summary>
    public IList<WeeklyRecurrenceViewModel> WeeklyRecurrence { get; } = new WeeklyRecurrenceViewModel[7];

    private readonly IBinding[] weeklyRecurrenceBindings = new IBinding[7];

    /// <summary>
    /// Set after the first Weekly choice has pre-ticked a day; nothing resets it.
    /// </summary>
    private bool isWeeklyChosenForFirstTime;

    public DayOfWeek? FirstDayOfWeek { get; set; }

    private int everyValue = 1;
    private EnumDescriptionMapping<AppointmentRecurrenceType> recurrenceType;
    private DateTime? recurrenceEndsDate;
    private int endsAfterOccurences = 3;
    private EnumDescriptionMapping<AppointmentRecurrenceEndsType> endsType;
    private bool initiallyHasRecurrence;

    #endregion
}
