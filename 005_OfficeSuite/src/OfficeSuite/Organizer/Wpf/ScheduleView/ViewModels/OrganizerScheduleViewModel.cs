using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Core.Services;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Controls.ScheduleView;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels
{
    /// <summary>
    /// Base view model of the schedule view: the shown view definition and selected period, the
    /// occurrences loaded for the visible days and the selection among them.
    /// </summary>
    public abstract class OrganizerScheduleViewModel : BindableBase, IScheduleViewContext
    {
        protected readonly IApplication application;
        private readonly ILogger logger;
        private readonly IDispatcher dispatcher;
        private readonly IOccurrenceLoader occurrenceLoader;
        private readonly IAppointmentSelectionInfoFactory appointmentSelectionInfoFactory;
        private readonly IAppointmentDataEditorService appointmentDataEditorService;
        private readonly ILocalizationService localizationService;
        private readonly int loadBufferCountInDays;

        private IViewDefinition viewDefinition;
        private DateTimeSpan selectedPeriod;
        private IDaysViewModel daysView;
        private IReadOnlyList<DateOnly> visibleDays = Array.Empty<DateOnly>();
        private ObservableCollection<Occurrence> items = new ObservableCollection<Occurrence>();
        private OccurrenceId? scrollToOccurrence;
        private OfficeSuite.Organizer.Wpf.Controls.ScheduleView.FocusedAppointment focusedAppointment;
        private AppointmentSelectionInfo appointmentSelectionViewModel;
        private (DateOnly Start, DateOnly End)? loadedRange;
        private Task loadTask = Task.CompletedTask;

        protected OrganizerScheduleViewModel(
            ILogger logger,
            IApplication application,
            IDispatcher dispatcher,
            IOccurrenceLoader occurrenceLoader,
            IAppointmentSelectionInfoFactory appointmentSelectionInfoFactory,
            IScheduleViewAccountContext accountContext,
            IAppointmentDataCreatorService appointmentDataCreatorService,
            IAppointmentDataEditorService appointmentDataEditorService,
            ILocalizationService localizationService,
            IEventToRecurrenceFactory eventToRecurrenceFactory,
            IOverlappingOccurrencesService overlappingOccurrencesService,
            IApplicationSettingsRepository applicationSettingsRepository,
            ICalendarDatasetEventListener calendarDatasetEventListener,
            int loadBufferCountInDays)
        {
            this.logger = logger;
            this.application = application;
            this.dispatcher = dispatcher;
            this.occurrenceLoader = occurrenceLoader;
            this.appointmentSelectionInfoFactory = appointmentSelectionInfoFactory;
            this.appointmentDataEditorService = appointmentDataEditorService;
            this.localizationService = localizationService;
            this.loadBufferCountInDays = loadBufferCountInDays;
            AccountContext = accountContext;

            SelectedItems.CollectionChanged += (s, e) => AppointmentSelectionViewModel = CreateAppointmentSelectionViewModel();
            // Changes in the stored events come from the synchronisation threads; the loaded range
            // is read again on the UI thread.
            calendarDatasetEventListener.DatasetEvent += (s, actions) => dispatcher.InvokeAsync(() => ReloadAsync(actions).Forget(logger));

            InitializeCommands();
        }

        protected virtual void InitializeCommands()
        {
            GoToPreviousPeriodCommand = new DelegateCommand(GoToPreviousPeriodInternal);
            GoToNextPeriodCommand = new DelegateCommand(GoToNextPeriodInternal);
        }

        /// <summary>
        /// Saves an occurrence moved or resized in the schedule (no mail is sent); false when nothing was saved, so
        /// the schedule puts the occurrence back.
        /// </summary>
        public bool QuickEdit(Occurrence occurrence)
        {
            try
            {
                return appointmentDataEditorService.QuickEdit(occurrence);
            }
            catch (Exception e)
            {
                logger.LogException(e);
                return false;
            }
        }

        public ICommand GoToPreviousPeriodCommand { get; private set; }

        public ICommand GoToNextPeriodCommand { get; private set; }

        public IScheduleViewAccountContext AccountContext { get; }

        public InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> NotificationDialogInteraction { get; } = new();

        public IViewDefinition ViewDefinition
        {
            get => viewDefinition;
            set
            {
                if (SetProperty(ref viewDefinition, value))
                {
                    OnViewDefinitionChanged();
                }
            }
        }

        public DateTimeSpan SelectedPeriod
        {
            get => selectedPeriod;
            set
            {
                if (SetProperty(ref selectedPeriod, value))
                {
                    RaisePropertyChanged(nameof(SelectedPeriodFirstDay));
                }
            }
        }

        public DateOnly SelectedPeriodFirstDay => DateOnly.FromDateTime(SelectedPeriod.Start);

        public DayOfWeek FirstDayOfWeek => localizationService.CultureInfo.DateTimeFormat.FirstDayOfWeek;

        public IWorkShiftDefinition WorkShiftDefinition => SimpleWorkShiftDefinition.Default;

        public IDaysViewModel DaysView
        {
            get => daysView;
            protected set
            {
                if (daysView != null)
                {
                    daysView.PropertyChanged -= DaysView_PropertyChanged;
                }

                daysView = value;
                daysView.PropertyChanged += DaysView_PropertyChanged;
            }
        }

        public IReadOnlyList<DateOnly> VisibleDays
        {
            get => visibleDays;
            private set => SetProperty(ref visibleDays, value);
        }

        /// <summary>
        /// Loads the occurrences of every folder of the accounts instead of the active one only.
        /// </summary>
        public bool LoadFromAllFolders { get; protected set; }

        /// <summary>
        /// Loads every occurrence as read-only.
        /// </summary>
        public bool IsReadOnly { get; protected set; }

        public ObservableCollection<Occurrence> Items
        {
            get => items;
            private set => SetProperty(ref items, value);
        }

        public ObservableCollection<Occurrence> SelectedItems { get; } = new ObservableCollection<Occurrence>();

        public OccurrenceId? ScrollToOccurrence
        {
            get => scrollToOccurrence;
            set => SetProperty(ref scrollToOccurrence, value);
        }

        /// <summary>
        /// The occurrence to bring forward: setting it selects its day in the shown view, loads it, scrolls to it and,
        /// once loaded, selects it.
        /// </summary>
        public OfficeSuite.Organizer.Wpf.Controls.ScheduleView.FocusedAppointment FocusedAppointment
        {
            get => focusedAppointment;
            set
            {
                if (SetProperty(ref focusedAppointment, value) && value?.Occurrence is Occurrence occurrence)
                {
                    GoToDateTime(occurrence.TimeSpan.Start);
                    ScrollToOccurrence = occurrence.Id;
                    SelectFocusedAppointment();
                }
            }
        }

        public AppointmentSelectionInfo AppointmentSelectionViewModel
        {
            get => appointmentSelectionViewModel;
            set => SetProperty(ref appointmentSelectionViewModel, value);
        }

        protected AppointmentSelectionInfo CreateAppointmentSelectionViewModel()
        {
            return appointmentSelectionInfoFactory.CreateSelectionInfo(SelectedItems.ToList());
        }

        /// <summary>
        /// Asked before an occurrence is drawn in the view; setting data.Cancel stops it.
        /// </summary>
        protected abstract Task CreatingInlineOccurrence(CancellableData data);

        /// <summary>
        /// The view's InlineOccurrenceCreating: the schedule asks before an event typed into it is drawn.
        /// </summary>
        public Task OnInlineOccurrenceCreating(CancellableData data) => CreatingInlineOccurrence(data);

        protected abstract Task LoadFromView();

        /// <summary>
        /// Shows the selection in the new definition and loads what it shows.
        /// </summary>
        protected virtual void OnViewDefinitionChanged()
        {
            ShowSelection();
        }

        protected virtual void OnVisibleDaysChanged(IReadOnlyList<DateOnly> oldDays, IReadOnlyList<DateOnly> days)
        {
            LoadFromView().Forget(logger);
        }

        /// <summary>
        /// Called after each load with the dataset changes that caused it; empty when the view
        /// itself moved.
        /// </summary>
        protected virtual void OnLoadedFromView(IReadOnlyList<CalendarEventDatasetAction> triggerActions)
        {
        }

        /// <summary>
        /// Selects the day of the given date and shows it in the current definition.
        /// </summary>
        protected virtual void GoToDateTime(DateTime date)
        {
            SelectedPeriod = new DateTimeSpan(date.Date, date.Date.AddDays(1));
            ShowSelection();
        }

        /// <summary>
        /// Moves the selection back by the length of the shown period.
        /// </summary>
        protected virtual void GoToPreviousPeriodInternal()
        {
            MoveSelection(-ViewDefinition.PeriodDaysLength);
        }

        protected virtual void GoToNextPeriodInternal()
        {
            MoveSelection(ViewDefinition.PeriodDaysLength);
        }

        private void MoveSelection(int days)
        {
            SelectedPeriod = new DateTimeSpan(SelectedPeriod.Start.AddDays(days), SelectedPeriod.End.AddDays(days));
            ShowSelection();
        }

        /// <summary>
        /// Nothing is shown while no period is selected.
        /// </summary>
        private void ShowSelection()
        {
            if (ViewDefinition != null && SelectedPeriod != DateTimeSpan.Null)
            {
                ViewDefinition.GoToSelection();
                LoadFromView().Forget(logger);
            }
        }

        /// <summary>
        /// Loads the occurrences from start to end, both days included, widened by the load buffer,
        /// unless the range loaded last already holds them; then the task of that load is returned.
        /// </summary>
        protected Task LoadIfNeeded(DateOnly start, DateOnly end)
        {
            start = start.AddDays(-loadBufferCountInDays);
            end = end.AddDays(loadBufferCountInDays);
            if (loadedRange is { } loaded && loaded.Start.DayNumber <= start.DayNumber && end.DayNumber <= loaded.End.DayNumber)
            {
                return loadTask;
            }

            return loadTask = LoadAsync(start, end, Array.Empty<CalendarEventDatasetAction>());
        }

        private Task ReloadAsync(IReadOnlyList<CalendarEventDatasetAction> triggerActions)
        {
            return loadedRange is { } loaded ? loadTask = LoadAsync(loaded.Start, loaded.End, triggerActions) : Task.CompletedTask;
        }

        private async Task LoadAsync(DateOnly start, DateOnly end, IReadOnlyList<CalendarEventDatasetAction> triggerActions)
        {
            loadedRange = (start, end);
            IEnumerable<Occurrence> occurrences = await occurrenceLoader.LoadAsync(start, end, LoadFromAllFolders, IsReadOnly);

            // A later load has started meanwhile; its result wins.
            if (loadedRange != (start, end))
            {
                return;
            }

            Items = new ObservableCollection<Occurrence>(occurrences);
            SelectFocusedAppointment();
            OnLoadedFromView(triggerActions);
        }

        /// <summary>
        /// The focused occurrence becomes the selection once the loaded items hold it, once: later loads keep the user's
        /// selection.
        /// </summary>
        private void SelectFocusedAppointment()
        {
            var focusedId = (focusedAppointment?.Occurrence as Occurrence)?.Id;
            var loaded = Items.FirstOrDefault(item => item.Id == focusedId);
            if (loaded != null)
            {
                focusedAppointment = null;
                SelectedItems.Clear();
                SelectedItems.Add(loaded);
            }
        }

        private void DaysView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IDaysViewModel.Days))
            {
                IReadOnlyList<DateOnly> oldDays = VisibleDays;
                VisibleDays = daysView.Days;
                OnVisibleDaysChanged(oldDays, VisibleDays);
            }
        }
    }
}
