/*
 * Drives the calendar's schedule view on top of the shared organizer schedule base. It owns one
 * view definition per layout: the one-day, work-week, week and next-7-days definitions share the
 * days view model, and the month definition uses the months view model. Commands switch
 * ViewDefinition, and each change of definition is written to the calendar settings, which the
 * constructor reads back to restore the last layout. Navigation is adjusted per layout: month
 * steps by calendar month, and work-week falls back to week on days without working hours. It also
 * rebuilds a placeholder occurrence for the active folder and loads occurrences for the shown
 * interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.ScheduleView.Data;
using OfficeSuite.Calendar.Wpf.ScheduleView.Services;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.Settings;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Controls.ScheduleView;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Mvvm;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;

public class ScheduleViewModel2 : OrganizerScheduleViewModel, IScheduleViewContext
{
    private const int loadBufferCountInDays = 0;

    private readonly OneDayViewDefinition oneDayViewDefinition;
    private readonly WorkWeekViewDefinition workWeekViewDefinition;
    private readonly WeekViewDefinition weekViewDefinition;
    private readonly Next7DaysViewDefinition next7DaysViewDefinition;
    private readonly MonthViewDefinition monthViewDefinition;
    private readonly IWorkShiftService workShiftService;
    private readonly ILocalizationService localizationService;
    private readonly ICalendarApplicationSettings calendarApplicationSettings;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;

    protected override void InitializeCommands()
    {
        // Base commands are created first. The commands added here only change the layout or
        // navigate, and the two date commands take nullable parameters, so an empty argument is
        // ignored.
        base.InitializeCommands();

        ShowOneDayViewCommand = new DelegateCommand(ShowOneDayView);
        ShowWorkWeekViewCommand = new DelegateCommand(ShowWorkWeekView);
        ShowWeekViewCommand = new DelegateCommand(ShowWeekView);
        ShowMonthViewCommand = new DelegateCommand(ShowMonthView);
        GoToTodayCommand = new DelegateCommand(GoToToday);
        GoToDateCommand = new DelegateCommand<DateTime?>(GoToDate);
        GoToNext7DaysCommand = new DelegateCommand(ShowNext7DaysView);
        GoToDateOneDayViewCommand = new DelegateCommand<DateOnly?>(GoToDateOneDayView);
    }

    public ICommand ShowOneDayViewCommand { get; private set; }

    public ICommand ShowWorkWeekViewCommand { get; private set; }

    public ICommand ShowWeekViewCommand { get; private set; }

    public ICommand ShowMonthViewCommand { get; private set; }

    public ICommand GoToTodayCommand { get; private set; }

    public ICommand GoToDateCommand { get; private set; }

    public ICommand GoToNext7DaysCommand { get; private set; }

    public ICommand GoToDateOneDayViewCommand { get; private set; }

    private void ShowOneDayView()
    {
        ViewDefinition = oneDayViewDefinition;
    }

    private void ShowWorkWeekView()
    {
        ViewDefinition = workWeekViewDefinition;
    }

    private void ShowWeekView()
    {
        ViewDefinition = weekViewDefinition;
    }

    private void ShowMonthView()
    {
        ViewDefinition = monthViewDefinition;
    }

    protected void ShowNext7DaysView()
    {
        // The selection is reset to today as a whole day before the layout changes, so the
        // next-7-days view opens from today, also when restored from settings.
        SelectedPeriod = new DateTimeSpan(DateTime.Today, DateTime.Today.AddDays(1));
        ViewDefinition = next7DaysViewDefinition;
    }

    protected override void GoToPreviousPeriodInternal()
    {
        // Month view steps by calendar month instead of using the base step and leaves a one-day
        // selection at the same time of day. AddMonths clamps the day, so a selection on the 31st
        // moving into a 30-day month lands on the 30th.
        if (ViewType is ScheduleViewType.Month)
        {
            DateTime newStartDateTime = SelectedPeriod.Start.AddMonths(-1);
            SelectedPeriod = new DateTimeSpan(newStartDateTime, newStartDateTime.AddDays(1));
            // GoToSelection is called after the selection is set, so the view moves to the new
            // selection.
            ViewDefinition.GoToSelection();
            return;
        }

        base.GoToPreviousPeriodInternal();
    }

    protected override void GoToNextPeriodInternal()
    {
        if (ViewType is ScheduleViewType.Month)
        {
            DateTime newStartDateTime = SelectedPeriod.Start.AddMonths(1);
            SelectedPeriod = new DateTimeSpan(newStartDateTime, newStartDateTime.AddDays(1));
            ViewDefinition.GoToSelection();
            return;
        }

        base.GoToNextPeriodInternal();
    }

    private void GoToToday()
    {
        GoToDateTime(DateTime.Today);
    }

    private void GoToDate(DateTime? date)
    {
        if (date == null)
        {
            return;
        }

        // A default DateTime argument is ignored just like null.
        if (date.Value != default)
        {
            GoToDateTime(date.Value);
        }
    }

    private void GoToDateOneDayView(DateOnly? dateParam)
    {
        if (dateParam == null)
        {
            return;
        }

        // The layout switches to one day before navigating, so the work-week fallback in
        // GoToDateTime cannot apply to this jump.
        ShowOneDayView();
        GoToDateTime(dateParam.Value.ToDateTime(TimeOnly.MinValue));
    }

    #region All accounts

    protected override async Task CreatingInlineOccurrence(CancellableData data)
    {
        // In a read-only folder the notification is awaited and Cancel then stops the inline
        // creation; in other folders the data is left as given.
        if (AccountContext.IsFolderReadOnly)
        {
            await NotificationDialogInteraction?.RaiseAsync(new QuareFen.Wpf.InteractionRequest.Notification(OfficeStrings.OSM_Calendar_ReadonlyCalendarTitle, OfficeStrings.OSM_Calendar_CannotCreateAppointmentInReadOnlyCalendarMessage));
            data.Cancel = true;
        }
    }
    #endregion

    public ScheduleViewModel2(
        IDaysViewModel daysViewModel,
        IMonthsViewModel monthsViewModel,
        IWorkShiftService workShiftService,
        ILogger logger,
        IApplication application,
        IDispatcher dispatcher,
        IAppointmentSelectionInfoFactory appointmentSelectionInfoFactory,
        IOccurrenceLoader occurrenceLoader,
        IScheduleViewCalendarActiveFolderContext activeAccountContext,
         IAppointmentDataCreatorService calendarEventCreatorService,
        IAppointmentDataEditorService calendarEventEditorService,
        ILocalizationService localizationService,
        IEventToRecurrenceFactory eventToRecurrenceFactory,
        IOverlappingOccurrencesService overlappingOccurrencesService,
        ICalendarApplicationSettings calendarApplicationSettings,
        IApplicationSettingsRepository applicationSettingsRepository,
        ICalendarDatasetEventListener calendarDatasetEventListener)
        : base(
            logger,
            application,
            dispatcher,
            occurrenceLoader,
            appointmentSelectionInfoFactory,
            activeAccountContext,
            calendarEventCreatorService,
            calendarEventEditorService,
            localizationService,
            eventToRecurrenceFactory,
            overlappingOccurrencesService,
            applicationSettingsRepository,
            calendarDatasetEventListener,
            loadBufferCountInDays)
    {
        this.workShiftService = workShiftService;
        this.localizationService = localizationService;
        this.calendarApplicationSettings = calendarApplicationSettings;
        this.applicationSettingsRepository = applicationSettingsRepository;

        DaysView = daysViewModel;
        MonthsView = monthsViewModel;

        // The definitions must exist before SetViewDefinition runs, because it assigns one of them
        // by reference.
        oneDayViewDefinition = new OneDayViewDefinition(daysViewModel, this, localizationService);
        workWeekViewDefinition = new WorkWeekViewDefinition(daysViewModel, this, workShiftService, localizationService);
        weekViewDefinition = new WeekViewDefinition(daysViewModel, this, localizationService);
        next7DaysViewDefinition = new Next7DaysViewDefinition(daysViewModel, this, localizationService);

        monthViewDefinition = new MonthViewDefinition(monthsViewModel, this, localizationService);

        // Settings are loaded before the saved layout is read from them.
        calendarApplicationSettings.Load();
        ScheduleViewViewDefinitionType scheduleViewViewDefinitionType = 
            calendarApplicationSettings.SelectedScheduleViewViewDefinitionType;
        SetViewDefinition(scheduleViewViewDefinitionType);

        LoadFromAllFolders = false;

        // Navigating to today comes after the layout is restored, so a restored work-week view on
        // a day without working hours becomes the week view.
        GoToToday();

        // The initial load is not awaited, so the constructor may return before occurrences
        // arrive.
        LoadFromView().Forget(logger);

        AppointmentSelectionViewModel = CreateAppointmentSelectionViewModel();

        // NewOccurrencePlaceholder stays null until the active folder first changes, since only
        // this handler sets it.
        activeAccountContext.ActiveFolderIdChanged += ActiveAccountContext_ActiveFolderIdChanged;
    }

    public IMonthsViewModel MonthsView { get; }

    protected override void OnViewDefinitionChanged()
    {
        base.OnViewDefinitionChanged();

        // Every layout change is saved at once; GetScheduleViewViewDefinitionType throws
        // NotSupportedException for any definition other than the five owned here.
        calendarApplicationSettings.SelectedScheduleViewViewDefinitionType = GetScheduleViewViewDefinitionType();
        calendarApplicationSettings.Save();

        // ViewType is computed from ViewDefinition, so its change has to be announced here.
        RaisePropertyChanged(nameof(ViewType));
    }

    private int itemsCount;

    public int ItemsCount
    {
        get => itemsCount;
        set => SetProperty(ref itemsCount, value);
    }

    /// <summary>
    /// Type patterns are tried in order, and any definition unmatched by the first four arms is
    /// reported as Day.
    /// </summary>
    public ScheduleViewType ViewType => ViewDefinition switch
    {
        OneDayViewDefinition => ScheduleViewType.Day,
        WorkWeekViewDefinition => ScheduleViewType.WorkWeek,
        WeekViewDefinition => ScheduleViewType.Week,
        MonthViewDefinition => ScheduleViewType.Month,
        _ => ScheduleViewType.Day,
    };
    
    protected override void GoToDateTime(DateTime date)
    {
        base.GoToDateTime(date);

        // After the base navigation, a work-week view whose target day has no working hours in the
        // current work shift switches to the full week view, for example on a day the shift leaves
        // free.
        if (ViewDefinition == workWeekViewDefinition)
        {
            DateOnly dateOnly = DateOnly.FromDateTime(date);
            if (!workShiftService.GetWorkingHours(WorkShiftDefinition, dateOnly).Any())
            {
                ViewDefinition = weekViewDefinition;
            }
        }
    }

    protected override void OnVisibleDaysChanged(
        IReadOnlyList<DateOnly> oldDays,
        IReadOnlyList<DateOnly> days)
    {
        base.OnVisibleDaysChanged(oldDays, days);
        // The selection is recomputed from the old and new day lists, so it either stays as it is
        // or keeps its position among the new days.
        SelectedPeriod = DaysView.GetUpdatedSelectionPeriod(SelectedPeriod, oldDays, days);
    }
    
    private ScheduleViewViewDefinitionType GetScheduleViewViewDefinitionType()
    {
        // Matching is by reference to the five owned instances, not by type.
        if (ViewDefinition == oneDayViewDefinition)
        {
            return ScheduleViewViewDefinitionType.OneDay;
        }

        if (ViewDefinition == workWeekViewDefinition)
        {
            return ScheduleViewViewDefinitionType.WorkWeek;
        }

        if (ViewDefinition == weekViewDefinition)
        {
            return ScheduleViewViewDefinitionType.Week;
        }

        if (ViewDefinition == monthViewDefinition)
        {
            return ScheduleViewViewDefinitionType.Month;
        }

        if (ViewDefinition == next7DaysViewDefinition)
        {
            return ScheduleViewViewDefinitionType.Next7Days;
        }

        // shouldn't happen, just to be safe
        throw new NotSupportedException();
    }

    private void SetViewDefinition(ScheduleViewViewDefinitionType scheduleViewViewDefinitionType)
    {
        // Next7Days goes through ShowNext7DaysView, which also resets the selection, and a value
        // matching no branch falls to the month view below.
        if (scheduleViewViewDefinitionType == ScheduleViewViewDefinitionType.OneDay)
        {
            ViewDefinition = oneDayViewDefinition;
            return;
        }

        if (scheduleViewViewDefinitionType == ScheduleViewViewDefinitionType.WorkWeek)
        {
            ViewDefinition = workWeekViewDefinition;
            return;
        }

        if (scheduleViewViewDefinitionType == ScheduleViewViewDefinitionType.Week)
        {
            ViewDefinition = weekViewDefinition;
            return;
        }

        if (scheduleViewViewDefinitionType == ScheduleViewViewDefinitionType.Month)
        {
            ViewDefinition = monthViewDefinition;
            return;
        }

        if (scheduleViewViewDefinitionType == ScheduleViewViewDefinitionType.Next7Days)
        {
            ShowNext7DaysView();
            return;
        }

        // shouldn't reach here
        ViewDefinition = monthViewDefinition;
    }

    private double scaleFactor;

    public double ScaleFactor
    {
        get => scaleFactor;
        set => SetProperty(ref scaleFactor, value);
    }

    private void ActiveAccountContext_ActiveFolderIdChanged(object sender, EventArgs e)
    {
        // Any change of active folder replaces the placeholder with a new one carrying that
        // folder's id and colour.
        NewOccurrencePlaceholder = CreateNewOccurrence();
    }

    private Occurrence? newOccurrencePlaceholder;

    public Occurrence? NewOccurrencePlaceholder
    {
        get => newOccurrencePlaceholder;
        private set => SetProperty(ref newOccurrencePlaceholder, value);
    }

    private Occurrence CreateNewOccurrence()
    {
        // The null-conditional lookups let a missing account or folder give folder id 0 and the
        // fixed default colour.
        var activeAccount = application.GetAccount<ICalendarAccount>(AccountContext.ActiveAccount);

        var activeFolder = activeAccount?.Folders.GetFolder(AccountContext.ActiveFolderId);

        // The placeholder has no account, zero ids and DateTimeSpan.Null as its time, so it
        // carries only the folder and the display defaults.
        var newOccurrence = new Occurrence
        {
            Id = new OccurrenceId(null, 0, 0),
            AllDayEvent = false,
            Name = string.Empty,
            OccurrenceType = OccurrenceType.Single,
            TimeSpan = DateTimeSpan.Null,
            Location = null!,
            OrganizerName = null!,
            OrganizerAddress = null!,
            IsReadOnly = false,
            FolderId = activeFolder?.Id ?? 0,
            Transparency = EventTransparency.Opaque,
            EventStatus = ParticipationStatus.None,
            AttendeeStatus = ParticipationStatusLight.Accepted,
            Color = activeFolder?.Color ?? "#b1d7f3",
            IsMeeting = false,
            ComponentId = string.Empty,
        };

        return newOccurrence;
    }

    protected override Task LoadFromView()
    {
        // Only the date parts of the view interval are passed on, so an interval ending at
        // midnight after the last shown day yields that next date as the end.
        DateOnly start = DateOnly.FromDateTime(ViewDefinition.Interval.Start);
        DateOnly end = DateOnly.FromDateTime(ViewDefinition.Interval.End);

        return LoadIfNeeded(start, end);
    }

    /// <summary>
    /// CalendarScheduleView subscribes to Raised and prints the schedule control when this request
    /// is raised.
    /// </summary>
    public QuareFen.Wpf.InteractionRequest.InteractionRequest PrintInteractionRequest { get; } = new();

    /// <summary>
    /// A selection of whole days (midnight to midnight) gives an all-day event.
    /// </summary>
    public bool GetIsAllDayBasedOnSelection()
        => SelectedPeriod.End > SelectedPeriod.Start && SelectedPeriod.Start == SelectedPeriod.Start.Date && SelectedPeriod.End == SelectedPeriod.End.Date;
}
