/*
 * Backs a scheduling assistant that shows an appointment's time and recurrence against the
 * free/busy periods of its attendees. The constructor seeds Accounts from the organizer and
 * attendees, moves the end time into the start time zone, loads working hours, and binds
 * TimeViewModel properties so that edits reach OnTimeChanged or SyncSelectionFromTimeViewModel,
 * which rebuild SelectionPeriod and the occurrence lists. Timeline edits flow the other way
 * through the SelectionPeriod setter, which writes TimeViewModel while changingSelectionPeriod
 * keeps the bindings from reacting to those writes. RefreshCommand runs OnRefresh, which cancels
 * any earlier query and fills TimelinePeriods from GetPeriods. CommitChangesCommand validates,
 * records whether anything differs from the constructor-time snapshot, and raises
 * CloseWindowEvent.
 */
namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using QuareFen.Wpf.Dialogs;
    using QuareFen.Wpf.InteractionRequest;
    using OfficeSuite.Calendar.Common;
    using OfficeSuite.Calendar.Controls.Timeline;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
    using OfficeSuite.Calendar.Core.Data;
    using OfficeSuite.Calendar.Domain;
    using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
    using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Enumeration;
    using OfficeSuite.Calendar.Wpf.DataInterfaces;
    using OfficeSuite.Calendar.Wpf.Analytics;
    using OfficeSuite.Controls.Wpf;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Bindings;
    using OfficeSuite.Localization.Resources;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
    using OfficeSuite.Organizer.Wpf.ViewModels;
    using OfficeSuite.Organizer.Wpf.ViewModels.Base;
    using OfficeSuite.Settings;
    using Prism.Commands;
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using OfficeSuite.Protocols.Http.Exceptions;
    using QuareFen.Core.Contracts.Interfaces;
    using TaskExtensions = global::TaskExtensions;

    /// <summary>
    /// Prism's BindableBase gives SetProperty, which stores a value and raises PropertyChanged only
    /// when the new value differs; members written through the field instead raise their
    /// notifications by hand.
    /// </summary>
    public class AppointmentSchedulingAssistantViewModel : BindableBase
    {
        protected readonly OfficeSuite.Framework.ILogger logger;
        protected readonly ILocalizationService localization;
        protected readonly ICalendarApplication calendarApplication;
        protected readonly IEmailsFromAddressbookService emailsFromAddressbookService;
        protected readonly IRecipientGroupExpander recipientGroupExpander;
        /// <summary>
        /// Holds every binding made in the constructor so they stay referenced; CommitChanges
        /// empties this list.
        /// </summary>
        protected readonly List<IBinding> bindings = new List<IBinding>();
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly IFreeBusyAnalyticsService analytics;
        private readonly RecurrenceHelper recurrenceHelper;
        private readonly IEventToRecurrenceFactory recurrenceFactory;
        private readonly Func<bool, AppointmentRecurrenceViewModel, AppointmentTimeViewModel, RecurrenceWindowViewModel> recurrenceWindowViewModelFactory;
        /// <summary>
        /// Snapshot of Accounts taken after the organizer and initial attendees are added;
        /// HasChanges compares the live list against it by count and e-mail.
        /// </summary>
        private readonly List<ITimelineAccount> initialAccounts;
        private readonly AppointmentRecurrenceViewModel initialRecurrenceViewModel;
        /// <summary>
        /// Source for the free/busy query in flight; each OnRefresh cancels and disposes the
        /// previous one before creating a new one.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Range of the last refresh; it stays null until OnRefresh first runs, and a refresh
        /// called with a null period reuses it.
        /// </summary>
        private DateTimePeriod lastPeriod;
        /// <summary>
        /// True only inside the SelectionPeriod setter while it writes TimeViewModel, so the start
        /// and end bindings skip OnTimeChanged for those writes.
        /// </summary>
        private bool changingSelectionPeriod = false;
        /// <summary>
        /// Read by CalculateOccurrences; when it is null, HighlightedOccurrences becomes null as
        /// well.
        /// </summary>
        protected IOccurrenceEnumerable<Occurrence2> highlightRecurrence;
        private bool isLoading;
        private bool isOffline;
        private AppointmentTimeViewModel timeViewModel;
        private AppointmentRecurrenceViewModel recurrenceViewModel;
        private IEnumerable<Occurrence2> occurrences;
        private IEnumerable<Occurrence2> highlightedOccurrences;
        private DateTimePeriod visibleRange;
        private Occurrence2 selectionPeriod;
        private Occurrence2 highlightPeriod;
        private System.TimeSpan dayStartTime;
        private System.TimeSpan dayEndTime;
        private bool includeWeekends;
        private IReadOnlyList<ITimelineAccountData> timelinePeriods;
        private DelegateCommand<DateTimePeriod> refreshCommand;
        private string userAccountDomain;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppointmentSchedulingAssistantViewModel"/> class.
        /// </summary>
        public AppointmentSchedulingAssistantViewModel(
            OfficeSuite.Framework.ILogger logger,
            ILocalizationService localization,
            ICalendarApplication calendarApplication,
            IEmailsFromAddressbookService emailsFromAddressbookService,
            IRecipientGroupExpander recipientGroupExpander,
            IApplicationSettingsRepository applicationSettingsRepository,
            AppointmentDataViewModel appointmentData,
            IFreeBusyAnalyticsService analytics,
            RecurrenceHelper recurrenceHelper,
            IEventToRecurrenceFactory recurrenceFactory,
            Func<bool, AppointmentRecurrenceViewModel, AppointmentTimeViewModel, RecurrenceWindowViewModel> recurrenceWindowViewModelFactory)
        {
            // At this point selectionPeriod is still null, since the field is first assigned
            // further down.
            RaisePropertyChanged(nameof(SelectionPeriod));

            // Organizers get a placeholder-backed collection, other users a plain one; the
            // attendee filters elsewhere use OfType<TimelineAccount>, so only TimelineAccount
            // items are queried and checked for duplicates.
            if (appointmentData.IsOrganizer)
            {
                Accounts = new PlaceholderObservableCollection<ITimelineAccount, TimelineAccountPlaceholder>(new TimelineAccountPlaceholder());
            }
            else
            {
                Accounts = new ObservableCollection<ITimelineAccount>();
            }

            if (appointmentData.Organizer != null)
            {
                // The organizer goes in first as a required attendee; because AddAttendees matches
                // on Email, an attendee entry with the same address is skipped later.
                Accounts.Add(new TimelineAccount(appointmentData.Organizer.Email, appointmentData.Organizer.DisplayName, CalendarAttendeeRole.RequiredAttendee));
            }

            this.logger = logger;
            this.localization = localization;
            this.calendarApplication = calendarApplication;
            this.emailsFromAddressbookService = emailsFromAddressbookService;
            this.recipientGroupExpander = recipientGroupExpander;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.analytics = analytics;
            this.recurrenceHelper = recurrenceHelper;
            this.recurrenceFactory = recurrenceFactory;
            this.recurrenceWindowViewModelFactory = recurrenceWindowViewModelFactory;

            this.Organizer = appointmentData.Organizer;
            IsOrganizer = appointmentData.IsOrganizer;
            IsReadOnly = !appointmentData.IsOrganizer;
            CanEditAttendees = appointmentData.CanEditAttendees;
            this.RecurrenceId = appointmentData.RecurrenceId;

            this.TimeViewModel = appointmentData.TimeViewModel;
            this.RecurrenceViewModel = appointmentData.RecurrenceViewModel;
            IncludeWeekends = false;

            // GetEndTimeInStartTimeZone reads EndDate and EndTime through .Value, so both must be
            // set. After the end is re-expressed in the start zone, both zones are made equal, so
            // start and end share one zone from here on.
            DateTime endTime = GetEndTimeInStartTimeZone();
            this.TimeViewModel.EndDate = endTime.Date;
            this.TimeViewModel.EndTime = endTime.TimeOfDay;
            this.TimeViewModel.EndTimeZone = this.TimeViewModel.StartTimeZone;

            this.TimeViewModel.SetInitialChangableProperties();

            // Passing the current SynchronizationContext hands it to the repository along with the
            // handler, which reloads working hours when either work-time setting changes; the Read
            // below gives the initial values.
            applicationSettingsRepository.SubscribeForNotifications<ICalendarSettings>(this.CalendarSettings_PropertiesChanged, SynchronizationContext.Current);
            ICalendarSettings settings = applicationSettingsRepository.Read<ICalendarSettings>();
            this.SetWorkingHours(settings.WorkTimeStartTicks, settings.WorkTimeEndTicks);

            // The field is set directly so that the setter doesn't write these values back into
            // TimeViewModel; SyncSelectionFromTimeViewModel near the end of the constructor
            // replaces it anyway.
            this.selectionPeriod = new Occurrence2
            {
                Start = this.timeViewModel.StartDateTime,
                Duration = this.timeViewModel.EndDateTime - this.timeViewModel.StartDateTime
            };

            // Existing attendees are loaded with useAnalytics false so no add-attendee analytic is
            // sent. RefreshCommand is still null here, so the ?. guard in AddAttendees skips the
            // refresh.
            var attendees = appointmentData.Attendees.Select(x => (x.EmailAddress, x.Role)).ToList();

            this.AddAttendees(attendees, false);

            // remember initial state for comparing later
            this.initialAccounts = new List<ITimelineAccount>(this.Accounts);
            // Only the reference is kept; HasRecurrenceChanges compares the current
            // RecurrenceViewModel with it through Equals, and ShowRecurrenceWindow swaps in a new
            // instance rather than editing this one.
            this.initialRecurrenceViewModel = this.RecurrenceViewModel;

            // A new start date only refills the recurrence's occurs items from the zoned start; it
            // doesn't call OnTimeChanged.
            IBinding startDateBinding = this.TimeViewModel.BindProperty(x => x.StartDate).ToCommand(x =>
            {
                if (this.RecurrenceViewModel != null && this.TimeViewModel.StartDate.HasValue)
                {
                    this.RecurrenceViewModel.FillOccursItems(this.TimeViewModel.StartDateTimeZoned.Value);
                }
            });
            IBinding startTimeBinding = this.TimeViewModel.BindProperty(x => x.StartTime).ToCommand(x =>
            {
                // The start time equals the selection's time of day when the change came from the
                // SelectionPeriod setter or a sync, so OnTimeChanged runs only for independent
                // edits.
                if (((DateTime)this.SelectionPeriod.Start).TimeOfDay != x && !this.changingSelectionPeriod)
                {
                    this.OnTimeChanged();
                }

                if (this.RecurrenceViewModel != null && this.TimeViewModel.StartDate.HasValue)
                {
                    this.RecurrenceViewModel.FillOccursItems(this.TimeViewModel.StartDateTimeZoned.Value);
                }
            });
            IBinding endDateBinding = this.TimeViewModel.BindProperty(x => x.EndDate).ToCommand(x =>
            {
                // SelectionPeriod.End is compared in a form that matches the new end date. For
                // all-day events the selection lasts one day past EndDate, so 3rd to 4th gives a
                // two-day duration, End at the 5th 00:00, and AddDays(-1) yields the 4th. The
                // timed branch compares the whole End value with the date, so any end that is not
                // at midnight counts as a change.
                if (!this.changingSelectionPeriod)
                {
                    if (this.SelectionPeriod != null)
                    {
                        DateTime selectionEnd = (DateTime)this.SelectionPeriod.End;

                        if (this.TimeViewModel.IsAllDay && selectionEnd.AddDays(-1) != x.Value)
                        {
                            this.OnTimeChanged();
                        }
                        else if (!this.TimeViewModel.IsAllDay && selectionEnd != x)
                        {
                            this.OnTimeChanged();
                        }
                    }
                    else
                    {
                        // With no selection there is nothing to compare against, so the times are
                        // always re-evaluated.
                        this.OnTimeChanged();
                    }
                }
            });
            IBinding endTimeBinding = this.TimeViewModel.BindProperty(x => x.EndTime).ToCommand(x =>
            {
                // Same test as for the start time, applied to the end of the selection.
                if (((DateTime)this.SelectionPeriod.End).TimeOfDay != x && !this.changingSelectionPeriod)
                {
                    this.OnTimeChanged();
                }
            });
            // Replacing the TimeViewModel or RecurrenceViewModel instance re-runs OnTimeChanged.
            // The property bindings above stay attached to the TimeViewModel instance present at
            // construction.
            IBinding timeBinding = this.BindProperty(x => x.TimeViewModel).ToCommand(x => this.OnTimeChanged());
            IBinding recurrenceBinding = this.BindProperty(x => x.RecurrenceViewModel).ToCommand(x => this.OnTimeChanged());
            // The selection duration is worked out differently for all-day and timed events, so
            // toggling IsAllDay rebuilds the selection instead of calling OnTimeChanged.
            IBinding isAllDayBinding = this.TimeViewModel.BindProperty(x => x.IsAllDay).ToCommand(x =>
            {
                SyncSelectionFromTimeViewModel();
                RaisePropertyChanged(nameof(HasChanges));
            });
            // Copying the zone into EndTimeZone also triggers the end-zone binding below whenever
            // that changes the value, so a start-zone change refreshes free/busy as well.
            IBinding startTimeZoneBinding = this.TimeViewModel.BindProperty(x => x.StartTimeZone).ToCommand(x =>
            {
                // if we change the StartTimeZone then we force the EndTimeZone to be aligned with it, because we don't want to support different schemes
                this.TimeViewModel.EndTimeZone = x;

                if (this.RecurrenceViewModel != null && this.TimeViewModel.StartDate.HasValue)
                {
                    this.RecurrenceViewModel.FillOccursItems(this.TimeViewModel.StartDateTimeZoned.Value);
                }
            });
            IBinding endTimeZoneBinding = TimeViewModel.BindProperty(x => x.EndTimeZone).ToCommand(x =>
            {
                // if we change the EndTimeZone then we toggle the refresh because this is the only place where the changes aren't synced
                TaskExtensions.Forget(OnRefresh(lastPeriod), this.logger);
                RaisePropertyChanged(nameof(HasChanges));
            });

            this.bindings.Add(startDateBinding);
            this.bindings.Add(startTimeBinding);
            this.bindings.Add(endDateBinding);
            this.bindings.Add(endTimeBinding);
            this.bindings.Add(timeBinding);
            this.bindings.Add(recurrenceBinding);
            this.bindings.Add(isAllDayBinding);
            this.bindings.Add(startTimeZoneBinding);
            this.bindings.Add(endTimeZoneBinding);

            // As the schedule's (CalendarShellViewModel): the zoom level is a percentage and the timeline's scale factor a
            // multiplier, 150 giving 1.5.
            this.bindings.Add(this.ZoomViewModel.BindProperty(z => z.ZoomLevel)
                .ToProperty(this, c => c.ScaleFactor)
                .Convert(z => z / 100));

            // Async handlers are passed to TaskExtensions.Forget together with the logger instead
            // of being awaited by the command.
            ShowRecurrenceWindowCommand = new DelegateCommand(() => TaskExtensions.Forget(ShowRecurrenceWindow(), logger));
            // IsOrganizer is get-only, so this command's can-execute state is fixed for the view
            // model's lifetime.
            AddAttendeesCommand = new DelegateCommand(this.AddAttendeesFromAddressBook, () => this.IsOrganizer);

            // A single picked recipient is added as an optional attendee, with analytics; a null
            // parameter disables the command.
            AddAttendeeCommand = new DelegateCommand<RecipientViewModel>(
                recipient => this.AddAttendees(new List<(RecipientViewModel recipient, CalendarAttendeeRole role)> { (recipient, CalendarAttendeeRole.OptionalAttendee) }, true),
                x => x != null);

            // RemoveAttendee neither refreshes free/busy nor raises HasChanges.
            RemoveAttendeeCommand = new DelegateCommand<TimelineAccount>(this.RemoveAttendee);
            ToggleShowOnlyWorkingDaysCommand = new DelegateCommand(this.ToggleShowOnlyWorkingDays);
            ToggleShowOnlyWorkingHoursCommand = new DelegateCommand(this.ToggleShowOnlyWorkingHours);
            ZoomInCommand = new DelegateCommand(this.ZoomIn);
            ZoomOutCommand = new DelegateCommand(this.ZoomOut);
            CommitChangesCommand = new DelegateCommand(() => TaskExtensions.Forget(this.ValidateAndCommitChanges(), logger));
            // Can execute once a period is passed in or an earlier refresh has stored lastPeriod;
            // Execute(null) then reuses lastPeriod.
            RefreshCommand = new DelegateCommand<DateTimePeriod>(
                period => TaskExtensions.Forget(OnRefresh(period), logger),
                this.OnRefreshCanExecute);

            // Replaces the initial selection, computes occurrences, and may widen the working
            // hours or turn on weekends so that the appointment is visible.
            this.SyncSelectionFromTimeViewModel();

            try
            {
                // Any exception here, including one from a null Organizer, is logged and leaves
                // UserAccountDomain unset.
                ICalendarAccount calendarAccount = this.calendarApplication.GetAccount<ICalendarAccount>(this.Organizer.Account);

                if (calendarAccount != null)
                {
                    string userAccountEmail = calendarAccount.Settings.GetCurrentAccountEmailAddress();
                    if (userAccountEmail?.Contains("@") == true)
                    {
                        this.UserAccountDomain = userAccountEmail.Split('@')[1];
                    }
                }
            }
            catch (Exception exc)
            {
                this.logger.LogError(exc);
            }
        }
        #region Events

        /// <summary>
        /// Raised by CommitChanges once the result properties are set.
        /// </summary>
        public event EventHandler CloseWindowEvent;

        #endregion Events

        #region Interactions

        public virtual bool CanToggleAllDay { get; set; } = true;

        /// <summary>
        /// Raised by Validate with the error notification from TimeViewModel.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        public InteractionRequest<Notification, MessageBoxResult> ConfirmationSaveInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// ShowRecurrenceWindow raises this with a freshly built dialog view model and waits for it
        /// to close.
        /// </summary>
        public InteractionRequest<RecurrenceWindowViewModel> ShowRecurrence { get; } = new InteractionRequest<RecurrenceWindowViewModel>();

        #endregion Interactions

        #region Settings

        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }

            set
            {
                this.SetProperty(ref this.isLoading, value);
            }
        }

        public bool IsOffline
        {
            get
            {
                return this.isOffline;
            }

            set
            {
                this.SetProperty(ref this.isOffline, value);
            }
        }

        public bool HasRecurrenceChanges => !this.RecurrenceViewModel.Equals(this.initialRecurrenceViewModel);

        /// <summary>
        /// Accounts count as changed when the counts differ or when any current e-mail is missing
        /// from the snapshot; removing one attendee and adding another keeps the count equal but
        /// still gives true through the second test.
        /// </summary>
        public bool HasChanges => this.TimeViewModel.HasChanges || this.HasRecurrenceChanges ||
                                  this.Accounts.Count != this.initialAccounts.Count || this.Accounts.Any(x => !this.initialAccounts.Any(y => x.Email == y.Email));

        /// <summary>
        /// Set only by CommitChanges.
        /// </summary>
        public bool ChangesAreSaved { get; private set; }

        /// <summary>
        /// Initialised before the constructor body runs, so the zoom binding made there can use it.
        /// </summary>
        public AssistantZoomViewModel ZoomViewModel { get; } = new AssistantZoomViewModel();

        /// <summary>
        /// Starts at 1, matching the initial ZoomLevel of 100 divided by 100.
        /// </summary>
        private double scaleFactor = 1;

        /// <summary>
        /// The timeline's scale factor, which follows ZoomViewModel's zoom level.
        /// </summary>
        public double ScaleFactor
        {
            get => this.scaleFactor;
            set => this.SetProperty(ref this.scaleFactor, value);
        }

        public ObservableCollection<ITimelineAccount> Accounts { get; }

        public bool IsOrganizer { get; }

        /// <summary>
        /// The constructor sets it to !IsOrganizer, so CanEdit equals IsOrganizer unless a derived
        /// class overrides this property.
        /// </summary>
        public virtual bool IsReadOnly { get; }

        /// <summary>
        /// SyncSelectionFromTimeViewModel re-raises this, since it depends on the recurrence and
        /// the all-day flag.
        /// </summary>
        public virtual bool CanChangeSelection => this.IsOrganizer && !this.RecurrenceViewModel.HasRecurrence && !this.TimeViewModel.IsAllDay;

        public long RecurrenceId { get; }

        /// <summary>
        /// True only when RecurrenceId is 0.
        /// </summary>
        public bool IsRecurrencyAllowed => this.RecurrenceId == 0;

        public AppointmentTimeViewModel TimeViewModel
        {
            get
            {
                return this.timeViewModel;
            }

            set
            {
                this.SetProperty(ref this.timeViewModel, value);
            }
        }

        public AppointmentRecurrenceViewModel RecurrenceViewModel
        {
            get
            {
                return this.recurrenceViewModel;
            }

            set
            {
                this.SetProperty(ref this.recurrenceViewModel, value);
            }
        }

        public bool CanEdit => this.IsOrganizer && !this.IsReadOnly;

        public bool CanEditAttendees { get; }

        /// <summary>
        /// A new sequence also raises HasChanges, so anything bound to it re-reads the change state
        /// whenever occurrences are recomputed.
        /// </summary>
        public IEnumerable<Occurrence2> Occurrences
        {
            get => this.occurrences;
            set
            {
                if (this.SetProperty(ref this.occurrences, value))
                {
                    this.RaisePropertyChanged(nameof(HasChanges));
                }
            }
        }

        public IEnumerable<Occurrence2> HighlightedOccurrences
        {
            get => this.highlightedOccurrences;
            set
            {
                this.SetProperty(ref this.highlightedOccurrences, value);
            }
        }

        /// <summary>
        /// Setting a different range recomputes Occurrences and HighlightedOccurrences; the
        /// property raises no notification of its own.
        /// </summary>
        public DateTimePeriod VisibleRange
        {
            get => this.visibleRange;
            set
            {
                if (this.visibleRange != value)
                {
                    this.visibleRange = value;
                    this.CalculateOccurrences();
                }
            }
        }

        /// <summary>
        /// Writes a timeline selection back into TimeViewModel; the flag stops the start and end
        /// bindings from turning those writes into OnTimeChanged calls.
        /// </summary>
        public Occurrence2 SelectionPeriod
        {
            get => this.selectionPeriod;
            set
            {
                if (this.selectionPeriod != value)
                {
                    this.changingSelectionPeriod = true;

                    if (value != null)
                    {
                        DateTime start = (DateTime)value.Start;
                        DateTime end = (DateTime)value.End;

                        // if the StartDateTime and the EndDateTime are in different time zone, then we need to convert the EndDateTime to the start date time zone
                        this.TimeViewModel.StartDate = start.Date;
                        this.TimeViewModel.StartTime = start.TimeOfDay;

                        // With equal zones the end's date and time are copied as they are;
                        // otherwise the end is treated as unspecified wall-clock time in the start
                        // zone, converted to UTC, and then expressed in the end zone.
                        if (this.TimeViewModel.StartTimeZone.Id == this.TimeViewModel.EndTimeZone.Id)
                        {
                            this.TimeViewModel.EndDate = end.Date;
                            this.TimeViewModel.EndTime = end.TimeOfDay;
                        }
                        else
                        {
                            DateTime convertedEnd = DateTime.SpecifyKind(end, DateTimeKind.Unspecified).ToUtc(this.TimeViewModel.StartTimeZone.Id).FromUtc(this.TimeViewModel.EndTimeZone.Id);
                            this.TimeViewModel.EndDate = convertedEnd.Date;
                            this.TimeViewModel.EndTime = convertedEnd.TimeOfDay;
                        }
                    }

                    // The field is stored only after TimeViewModel is updated, and the
                    // notifications are raised by hand because SetProperty isn't used.
                    this.selectionPeriod = value;
                    this.changingSelectionPeriod = false;

                    this.RaisePropertyChanged(nameof(SelectionPeriod));
                    this.RaisePropertyChanged(nameof(HasChanges));
                }
            }
        }

        public Occurrence2 HighlightPeriod
        {
            get => this.highlightPeriod;
            set
            {
                this.SetProperty(ref this.highlightPeriod, value);
            }
        }

        public System.TimeSpan DayStartTime
        {
            get => this.dayStartTime;
            set
            {
                this.SetProperty(ref this.dayStartTime, value);
            }
        }

        /// <summary>
        /// ShowOnlyWorkingHours depends on this value, so a change raises it as well.
        /// </summary>
        public System.TimeSpan DayEndTime
        {
            get => this.dayEndTime;
            set
            {
                if (this.SetProperty(ref this.dayEndTime, value))
                {
                    this.RaisePropertyChanged(nameof(ShowOnlyWorkingHours));
                }
            }
        }

        public bool IncludeWeekends
        {
            get => this.includeWeekends;
            set
            {
                if (this.SetProperty(ref this.includeWeekends, value))
                {
                    this.RaisePropertyChanged(nameof(ShowOnlyWorkingHours));
                }
            }
        }

        /// <summary>
        /// False only for the full-day span from 00:00 to 24:00; any other pair, including
        /// overnight hours, counts as restricted. SetWorkingHours and the toggle set the start
        /// before the end, whose setter raises this property when the end changes.
        /// </summary>
        public bool ShowOnlyWorkingHours => !((this.DayStartTime == TimeSpan.Zero) && (this.DayEndTime == TimeSpan.FromDays(1)));

        #endregion Settings

        #region Commands

        public ICommand ShowRecurrenceWindowCommand { get; }

        public ICommand AddAttendeesCommand { get; }

        public ICommand AddAttendeeCommand { get; }

        public ICommand RemoveAttendeeCommand { get; }

        public ICommand ToggleShowOnlyWorkingDaysCommand { get; }

        public ICommand ToggleShowOnlyWorkingHoursCommand { get; }

        public ICommand CommitChangesCommand { get; }

        public ICommand ZoomInCommand { get; }

        public ICommand ZoomOutCommand { get; }

        /// <summary>
        /// Assigned by OnRefresh from GetPeriods, one entry per account in Accounts.
        /// </summary>
        public IReadOnlyList<ITimelineAccountData> TimelinePeriods
        {
            get => this.timelinePeriods;
            set => this.SetProperty(ref this.timelinePeriods, value);
        }

        public DelegateCommand<DateTimePeriod> RefreshCommand
        {
            get => this.refreshCommand;
            set => this.SetProperty(ref this.refreshCommand, value);
        }

        #endregion Commands

        /// <summary>
        /// Set by CommitChanges to the value HasChanges had at commit time.
        /// </summary>
        public bool ShouldApplyChanges { get; private set; }

        public AppointmentOrganizerViewModel Organizer { get; }

        public string UserAccountDomain
        {
            get => this.userAccountDomain;
            set
            {
                this.SetProperty(ref this.userAccountDomain, value);
            }
        }
        
        /// <summary>
        /// Recomputes the selection after a time edit when start and end form a valid range;
        /// otherwise it collapses the selection so that the timeline shows the invalid state.
        /// </summary>
        private void OnTimeChanged()
        {
            /* To avoid incorrect occurrences, we invalidate if:
              * Normal appointment: StartDateTime >= EndDateTime
              * All Day + Different Day: StartDateTime > EndDateTime                
              * (All acceptable case is All Day + Same Day: StartDateTime == EndDateTime)
             */
            if (this.TimeViewModel.StartDateTime < this.TimeViewModel.EndDateTime ||
                (this.TimeViewModel.IsAllDay && this.TimeViewModel.StartDateTime == this.TimeViewModel.EndDateTime))
            {
                this.SyncSelectionFromTimeViewModel();
            }
            else
            {
                // Efectively invalidating Occurrences, HighlightedOccurrences, Selection Period & UI, and raising the Error Message
                long delta = this.TimeViewModel.EndDateTime.Ticks - TimeViewModel.StartDateTime.Ticks;
                // The field is replaced directly, bypassing the setter, so TimeViewModel keeps the
                // user's invalid values for validation; zones and RecurrenceId come from the
                // previous selection, which therefore must not be null.
                this.selectionPeriod = new Occurrence2()
                {
                    Start = this.TimeViewModel.StartDateTime,
                    StartTimeZone = this.selectionPeriod.StartTimeZone,
                    Duration = new TimeSpan(Math.Max(0, delta)),
                    EndTimeZone = this.selectionPeriod.EndTimeZone,
                    RecurrenceId = this.selectionPeriod.RecurrenceId,
                };
                this.RaisePropertyChanged(nameof(SelectionPeriod));
                this.RaisePropertyChanged(nameof(HasChanges));
            }
        }

        private async Task OnRefresh(DateTimePeriod period)
        {
            // The offline flag is cleared at the start of each attempt and set again below only if
            // this attempt finds the account offline.
            this.IsOffline = false;
            this.IsLoading = true;

            // AddAttendees calls Execute(null), which lands here and reuses the last range.
            if (period == null)
            {
                period = this.lastPeriod;
            }

            // The earlier query receives a cancelled token, so its OperationCanceledException is
            // swallowed below and it doesn't overwrite TimelinePeriods.
            if (this.cts != null)
            {
                this.cts.Cancel();
                this.cts.Dispose();
            }

            this.cts = new CancellationTokenSource();

            try
            {
                // TimelinePeriods is replaced only when the query completes; on any exception it
                // keeps its previous value.
                this.TimelinePeriods = await this.GetPeriods(period.Start, period.End, this.cts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            catch(ConnectionDisconnectedException)
            {
                // A dropped connection is shown as offline instead of being logged.
                this.IsOffline = true;
            }
            catch (Exception exc)
            {
                this.logger.LogError("FreeBusy failed with the following exception:", exc);
            }
            finally
            {
                this.IsLoading = false;
            }

            // The first refresh moves lastPeriod from null to a value, which turns
            // OnRefreshCanExecute(null) from false to true, so the change is announced once.
            bool raiseCanExecuteChanged = (this.lastPeriod == null);
            this.lastPeriod = period;

            if (raiseCanExecuteChanged)
            {
                RefreshCommand.RaiseCanExecuteChanged();
            }
        }

        private bool OnRefreshCanExecute(DateTimePeriod period)
        {
            return period != null || this.lastPeriod != null;
        }

        /// <summary>
        /// Builds one TimelineAccountData per account in Accounts. It returns an empty list when
        /// the organizer's account can't be resolved or is offline.
        /// </summary>
        private async Task<List<ITimelineAccountData>> GetPeriods(DateTime start, DateTime end, CancellationToken cancellationToken)
        {
            List<ITimelineAccountData> timelineAccountsData = new List<ITimelineAccountData>(this.Accounts.Count);

            ICalendarAccount calendarAccount = this.calendarApplication.GetAccount<ICalendarAccount>(this.Organizer.Account);

            if (calendarAccount != null)
            {
                if (calendarAccount.IsOnline)
                {
                    // Only TimelineAccount items without errors are sent in the query; all
                    // accounts are still walked below, so the rest end up with the no-information
                    // period.
                    var accountsToQuery = this.Accounts.OfType<TimelineAccount>().Where(x => !x.HasErrors).Select(x => x.Email).ToList();

                    List<string> successfulAccounts = new List<string>();
                    successfulAccounts.AddRange(accountsToQuery);

                    IEnumerable<FreeBusy> freeBusyResult = await calendarAccount.FreeBusy
                        .GetFreeBusy(this.Organizer.Email, successfulAccounts.ToArray(), start, end, cancellationToken);
                    // Flattened e-mails of all attendees in the response; the later Contains
                    // checks use exact, case-sensitive string matching.
                    var attendeesInResponse = freeBusyResult.SelectMany(x => x.Attendees).ToList();

                    foreach (ITimelineAccount account in this.Accounts)
                    {
                        TimelineAccountData timelineAccountData = new TimelineAccountData(account);

                        if (attendeesInResponse.Contains(account.Email))
                        {
                            // PostCondition: there is at least one response for this account
                            foreach (FreeBusyEntry freeBusyEntry in freeBusyResult.Where(x => x.Attendees.Contains(account.Email)).SelectMany(x => x.Entries))
                            {
                                TimelinePeriodType timelinePeriodType;

                                // Only the three busy kinds are mapped; every other status is
                                // shown as no information.
                                switch (freeBusyEntry.Status)
                                {
                                    case FreeBusyStatus.Busy:
                                        timelinePeriodType = TimelinePeriodType.Busy;
                                        break;
                                    case FreeBusyStatus.BusyUnavailable:
                                        timelinePeriodType = TimelinePeriodType.OutOfOffice;
                                        break;
                                    case FreeBusyStatus.BusyTentative:
                                        timelinePeriodType = TimelinePeriodType.Tentative;
                                        break;
                                    default:
                                        timelinePeriodType = TimelinePeriodType.NoInformation;
                                        break;
                                }

                                var startEntry = freeBusyEntry.StartDateTimeUtc;
                                var endEntry = freeBusyEntry.EndDateTimeUtc;
                                var timelineStartDateTimeZone = this.TimeViewModel.StartTimeZone.Id;

                                // Entries arrive in UTC and are expressed in the appointment's
                                // start zone, the same zone the selection uses.
                                startEntry = freeBusyEntry.StartDateTimeUtc.FromUtc(timelineStartDateTimeZone);
                                endEntry = freeBusyEntry.EndDateTimeUtc.FromUtc(timelineStartDateTimeZone);

                                timelineAccountData.TimelinePeriods.Add(new TimelinePeriod(startEntry, endEntry, timelinePeriodType));
                            }
                        }
                        else
                        {
                            // PostCondition: default, there wasn't any response for this account, so we will stop the animation
                            timelineAccountData.TimelinePeriods.Add(new TimelinePeriod(DateTime.MinValue, DateTime.MaxValue, TimelinePeriodType.NoInformation));
                        }

                        timelineAccountsData.Add(timelineAccountData);
                    }
                }
                else
                {
                    // The GetPeriods function is called before CommitChanges(),
                    // We need IsOffline here for view data bind (IsOffline == true) -> LayoutEvents (disable drag operation)
                    // In contravariant, CommitChanges doesn't call GetPeriods (IsOffline == false) -> Save offline changes
                    this.IsOffline = true;
                }
            }

            return timelineAccountsData;
        }

        /// <summary>
        /// The dialog gets this.CanEdit plus clones of both view models and is awaited; nothing is
        /// applied unless it allows editing and reports changes.
        /// </summary>
        private async Task ShowRecurrenceWindow()
        {
            try
            {
                // Clones go to the dialog so that cancelling it leaves this view model untouched.
                // Accepted times are copied into TimeViewModel; an accepted recurrence replaces
                // the instance here.
                RecurrenceWindowViewModel recurrenceWindowViewModel = recurrenceWindowViewModelFactory(
                    this.CanEdit,
                    this.RecurrenceViewModel.Clone(),
                    this.TimeViewModel.Clone());

                await this.ShowRecurrence.RaiseAsync(recurrenceWindowViewModel);

                if (recurrenceWindowViewModel.CanEdit && recurrenceWindowViewModel.ShouldApplyAnyChanges)
                {
                    if (recurrenceWindowViewModel.ShouldApplyTimeChanges)
                    {
                        // The accepted values are copied onto the current TimeViewModel instance,
                        // which the property bindings created in the constructor are attached to.
                        this.TimeViewModel.CopyFrom(recurrenceWindowViewModel.TimeViewModel);
                    }

                    if (recurrenceWindowViewModel.ShouldApplyRecurrenceChanges)
                    {
                        // Assigning a new instance triggers the recurrence binding, which runs
                        // OnTimeChanged before the explicit sync below.
                        this.RecurrenceViewModel = recurrenceWindowViewModel.RecurrenceViewModel;
                    }

                    // Reflecting time changes on timeline
                    this.SyncSelectionFromTimeViewModel();
                }
            }
            catch (Exception exc)
            {
                this.logger.LogError(exc);
            }
        }

        private void AddAttendeesFromAddressBook()
        {
            try
            {
                // Every recipient picked in the address book is added as optional; an empty pick
                // leaves AddAttendees with nothing to do.
                List<(RecipientViewModel recipient, CalendarAttendeeRole role)> attendees = this.emailsFromAddressbookService.ShowAddressbook()
                    .Select(x => (x, CalendarAttendeeRole.OptionalAttendee))
                    .ToList();

                this.AddAttendees(attendees, true);
            }
            catch (Exception exc)
            {
                this.logger.LogError(exc);
            }
        }

        private void AddAttendees(IReadOnlyList<(RecipientViewModel recipient, CalendarAttendeeRole role)> attendees, bool useAnalytics)
        {
            foreach (var (recipient, role) in attendees)
            {
                // Groups are expanded into their members, and members whose address is already a
                // TimelineAccount in Accounts are skipped.
                if (recipient.RecipientType == OfficeSuite.Organizer.Wpf.Enums.RecipientType.Group)
                {
                    // expand
                    List<IEmailAddress> expandedRecipientGroupEmails = this.recipientGroupExpander.ExpandRecipientGroup(recipient)
                        .Where(x => this.Accounts.OfType<TimelineAccount>().All(y => x.Address != y.Email))
                        .ToList();

                    foreach (IEmailAddress expandedRecipientGroupEmail in expandedRecipientGroupEmails)
                    {
                        this.Accounts.Add(new TimelineAccount(expandedRecipientGroupEmail.Address, expandedRecipientGroupEmail.Name, role));
                    }
                }
                else
                {
                    // A single recipient is added only when no TimelineAccount already has its
                    // address.
                    if (this.Accounts.OfType<TimelineAccount>().All(x => x.Email != recipient.Address))
                    {
                        this.Accounts.Add(new TimelineAccount(recipient.Address, recipient.Name, role));
                    }
                }
            }

            // The check is on the number of recipients passed in, not on how many were added, so a
            // list made only of duplicates still refreshes and sends the analytic.
            if (attendees.Count > 0)
            {
                // Before the first refresh CanExecute(null) is false, so nothing runs until a
                // range is known.
                if (this.RefreshCommand?.CanExecute(null) ?? false)
                {
                    this.RefreshCommand?.Execute(null);
                }

                this.RaisePropertyChanged(nameof(HasChanges));

                if (useAnalytics)
                {
                    this.analytics.TrySendFreeBusyAddAttendeeAnalytic(this.UserAccountDomain);
                }
            }
        }

        private void RemoveAttendee(TimelineAccount timelineAccount)
        {
            // Collection.Remove returns without changing anything when the item isn't in Accounts.
            this.Accounts.Remove(timelineAccount);
        }

        private void ToggleShowOnlyWorkingDays()
        {
            this.IncludeWeekends = !this.IncludeWeekends;
        }

        /// <summary>
        /// Switches between the full day and the working hours stored in the calendar settings,
        /// which are re-read at each call.
        /// </summary>
        private void ToggleShowOnlyWorkingHours()
        {
            if (this.ShowOnlyWorkingHours)
            {
                this.DayStartTime = TimeSpan.Zero;
                this.DayEndTime = TimeSpan.FromDays(1);
            }
            else
            {
                ICalendarSettings settings = this.applicationSettingsRepository.Read<ICalendarSettings>();
                this.SetWorkingHours(settings.WorkTimeStartTicks, settings.WorkTimeEndTicks);
            }
        }

        /// <summary>
        /// Returns null for a non-recurring appointment. Otherwise it builds a new recurrence from
        /// the current time and recurrence view models on every call, asking for occurrences to be
        /// generated even when the interval is zero.
        /// </summary>
        protected IOccurrenceEnumerable<Occurrence2> GetRecurrence()
        {
            if (this.RecurrenceViewModel.HasRecurrence)
            {
                RecurrencePattern recurrencePattern = this.recurrenceHelper.GetRecurrencePattern(this.TimeViewModel, this.RecurrenceViewModel);

                bool generateOccurrencesWhenIntervalIsZero = true;

                return this.recurrenceFactory.CreateRecurrence(recurrencePattern, generateOccurrencesWhenIntervalIsZero, null);
            }

            return null;
        }

        /// <summary>
        /// With no visible range both lists become null; otherwise each list is filled with
        /// occurrences inside the range, and a missing recurrence gives null.
        /// </summary>
        private void CalculateOccurrences()
        {
            if (this.VisibleRange != null)
            {
                this.Occurrences = this.GetRecurrence()?.GetOccurrences(this.VisibleRange.Start, this.VisibleRange.End);
                this.HighlightedOccurrences = this.highlightRecurrence?.GetOccurrences(this.VisibleRange.Start, this.VisibleRange.End);
            }
            else
            {
                this.Occurrences = null;
                this.HighlightedOccurrences = null;
            }
        }

        /// <summary>
        /// Rebuilds SelectionPeriod from TimeViewModel, then adjusts the view so the appointment is
        /// visible. StartDate and EndDate must be set, and in timed mode StartTime and EndTime as
        /// well.
        /// </summary>
        private void SyncSelectionFromTimeViewModel()
        {
            // Occurrences depend only on TimeViewModel and RecurrenceViewModel, so computing them
            // before the new selection is filled in is harmless.
            this.selectionPeriod = new Occurrence2();

            this.CalculateOccurrences();

            this.selectionPeriod.Start = this.TimeViewModel.StartDateTime;

            if (this.TimeViewModel.IsAllDay)
            {
                // All-day selections include the end day: a 3rd to 4th event gives 1 day plus 1,
                // that is 2 days.
                this.selectionPeriod.Duration = (this.TimeViewModel.EndDate.Value - this.TimeViewModel.StartDate.Value).Add(TimeSpan.FromDays(1));
            }
            else
            {
                // The timed start is rebuilt from date plus time with Unspecified kind, and the
                // duration uses the end moved into the start zone, so both ends share one zone.
                this.selectionPeriod.Start = DateTime.SpecifyKind(this.TimeViewModel.StartDate.Value.Add(this.TimeViewModel.StartTime.Value), DateTimeKind.Unspecified);

                DateTime endTimeInStartTimeZone = this.GetEndTimeInStartTimeZone();
                this.selectionPeriod.Duration = endTimeInStartTimeZone - (DateTime)this.selectionPeriod.Start;
            }

            // An end before the start gives a zero-length selection rather than a negative one.
            if (this.selectionPeriod.Duration.Ticks < 0)
            {
                this.selectionPeriod.Duration = TimeSpan.Zero;
            }

            // Start later than end means overnight working hours, for example 22:00 to 06:00; a
            // start falling in the gap, say 12:00 (at or after 06:00 and before 22:00), widens the
            // view.
            if (this.DayStartTime > this.DayEndTime)
            {
                if (this.TimeViewModel.StartTime >= this.DayEndTime && this.TimeViewModel.StartTime < this.DayStartTime)
                {
                    this.ToggleShowOnlyWorkingHours();
                }
            }
            else
            {
                // A start or end outside the working range triggers the toggle. Every time of day
                // lies inside 00:00 to 24:00, so here the toggle only ever switches restricted
                // hours to the full day.
                if (this.TimeViewModel.StartTime < this.DayStartTime || this.TimeViewModel.StartTime > this.DayEndTime)
                {
                    this.ToggleShowOnlyWorkingHours();
                }
                else if (this.TimeViewModel.EndTime < this.DayStartTime || this.TimeViewModel.EndTime > this.DayEndTime)
                {
                    this.ToggleShowOnlyWorkingHours();
                }
            }

            if (this.TimeViewModel.StartDate != null)
            {
                // A start or end on Saturday or Sunday turns weekends on; this method never turns
                // them back off.
                if (this.TimeViewModel.StartDate.Value.DayOfWeek == DayOfWeek.Saturday || this.TimeViewModel.StartDate.Value.DayOfWeek == DayOfWeek.Sunday)
                {
                    this.IncludeWeekends = true;
                }
            }

            if (this.TimeViewModel.EndDate != null)
            {
                if (this.TimeViewModel.EndDate.Value.DayOfWeek == DayOfWeek.Saturday || this.TimeViewModel.EndDate.Value.DayOfWeek == DayOfWeek.Sunday)
                {
                    this.IncludeWeekends = true;
                }
            }

            this.RaisePropertyChanged(nameof(SelectionPeriod));
            this.RaisePropertyChanged(nameof(CanChangeSelection));
            this.RaisePropertyChanged(nameof(HasChanges));
        }

        /// <summary>
        /// Reads the end date plus time as unspecified wall-clock time, converts it to UTC with the
        /// end zone's id, then expresses it in the start zone; EndDate and EndTime must both be
        /// set.
        /// </summary>
        private DateTime GetEndTimeInStartTimeZone()
        {
            return DateTime
                .SpecifyKind(this.TimeViewModel.EndDate.Value.Add(this.TimeViewModel.EndTime.Value), DateTimeKind.Unspecified)
                .ToUtc(this.TimeViewModel.EndTimeZone.Id)
                .FromUtc(this.TimeViewModel.StartTimeZone.Id);
        }

        /// <summary>
        /// Shows TimeViewModel's error notification and returns false when it has one; otherwise it
        /// returns true without a dialog.
        /// </summary>
        protected virtual async Task<bool> Validate()
        {
            bool isValid = false;

            Notification notification = this.TimeViewModel.GetErrorNotification();

            if (notification != null)
            {
                await this.NotificationDialogInteraction.RaiseAsync(notification);
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// CommitChanges runs only after validation passes, so an invalid range keeps the window
        /// open.
        /// </summary>
        private async Task ValidateAndCommitChanges()
        {
            if (await this.Validate())
            {
                await this.CommitChanges();
            }
        }

        /// <summary>
        /// Clears the bindings list first, then captures HasChanges into ShouldApplyChanges, marks
        /// the changes saved, and raises CloseWindowEvent.
        /// </summary>
        protected virtual Task CommitChanges()
        {
            this.bindings.Clear();

            this.ShouldApplyChanges = this.HasChanges;
            this.ChangesAreSaved = true;

            this.CloseWindowEvent?.Invoke(this, EventArgs.Empty);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Setting ticks become TimeSpans; the start is set before the end so that the end setter's
        /// ShowOnlyWorkingHours notification sees both new values.
        /// </summary>
        private void SetWorkingHours(long startTicks, long endTicks)
        {
            this.DayStartTime = TimeSpan.FromTicks(startTicks);
            this.DayEndTime = TimeSpan.FromTicks(endTicks);
        }

        private void ZoomIn()
        {
            this.ZoomViewModel.ZoomIn();
        }

        private void ZoomOut()
        {
            this.ZoomViewModel.ZoomOut();
        }

        /// <summary>
        /// Reacts only when a work-time tick property is among the changed names; other calendar
        /// settings are ignored.
        /// </summary>
        private void CalendarSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            if (propertyNames.Any(p => p == nameof(ICalendarSettings.WorkTimeStartTicks) || p == nameof(ICalendarSettings.WorkTimeEndTicks)))
            {
                ICalendarSettings settings = this.applicationSettingsRepository.Read<ICalendarSettings>();
                this.SetWorkingHours(settings.WorkTimeStartTicks, settings.WorkTimeEndTicks);
            }
        }

        /// <summary>
        /// Starts at ZoomLevel 100, which the constructor's zoom binding turns into a ScaleFactor
        /// of 1.
        /// </summary>
        public class AssistantZoomViewModel : ZoomViewModelBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="AssistantZoomViewModel"/> class.
            /// </summary>
            public AssistantZoomViewModel()
            {
                this.ZoomEnabled = true;
                this.ZoomMin = 0.75;
                this.ZoomMax = 5.0;
                this.ZoomLevel = 100.0;
                this.ZoomSteps = new double[] { 0.75, 1.0, 1.5, 2.0, 3.0, 4.0, 5.0 };
            }
        }

        /// <summary>
        /// Pairs one account with its free/busy periods; GetPeriods fills TimelinePeriods after
        /// construction.
        /// </summary>
        public class TimelineAccountData : ITimelineAccountData
        {
            public TimelineAccountData(ITimelineAccount account)
            {
                this.Account = account;
            }

            public ITimelineAccount Account { get; }

            public List<TimelinePeriod> TimelinePeriods { get; } = new();
        }
    }
}
