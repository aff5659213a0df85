/*
 * Backs the calendar settings page. LoadAsync reads ICalendarSettings from the settings repository
 * and wraps each of five values (first day of week, work start, work end, default event duration
 * and first-week-of-year rule) in a ChangeTracking. Each one is registered with a SourceUpdater
 * together with a callback that writes that single value back. The bound properties edit the
 * tracked values in place by reference, and UpdateSourceAsync hands the write-back to the
 * SourceUpdater. Validation always succeeds, activation and deactivation do nothing, and the fixed
 * arrays and collections supply the choices the view offers.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.Settings;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Settings;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings
{
    public class CalendarSettingsViewModel : BindableBase, ISettingsPageViewModel, IAsyncLoadable
    {
        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly ILocalizationService localizationService;

        /// <summary>
        /// Listed in the enum's own numeric order, from Sunday (0) to Saturday (6), which is the
        /// same int scale that FirstDayOfWeek stores.
        /// </summary>
        public DayOfWeek[] DaysOfWeek { get; } =
        {
            DayOfWeek.Sunday,
            DayOfWeek.Monday,
            DayOfWeek.Tuesday,
            DayOfWeek.Wednesday,
            DayOfWeek.Thursday,
            DayOfWeek.Friday,
            DayOfWeek.Saturday
        };

        public CalendarWeekRule[] FirstWeekOfYearValues { get; } =
        {
            CalendarWeekRule.FirstDay,
            CalendarWeekRule.FirstFourDayWeek,
            CalendarWeekRule.FirstFullWeek
        };

        /// <summary>
        /// The choices run in 15-minute steps from 15 minutes up to two hours.
        /// </summary>
        public ObservableCollection<TimeSpan> DefaultEventDurations { get; } = new ObservableCollection<TimeSpan>
        {
            TimeSpan.FromMinutes(15),
            TimeSpan.FromMinutes(30),
            TimeSpan.FromMinutes(45),
            TimeSpan.FromMinutes(60),
            TimeSpan.FromMinutes(75),
            TimeSpan.FromMinutes(90),
            TimeSpan.FromMinutes(105),
            TimeSpan.FromMinutes(120)
        };

        /// <summary>
        /// Time choices for the start and end of the work day. FillClockItems rebuilds them so that
        /// each list includes the loaded time.
        /// </summary>
        public ObservableCollection<TimeSpan> StartClockItems { get; } = new ObservableCollection<TimeSpan>();
        public ObservableCollection<TimeSpan> EndClockItems { get; } = new ObservableCollection<TimeSpan>();

        /// <summary>
        /// LoadAsync fills this with each tracked value and its writer, and UpdateSourceAsync runs
        /// those writers.
        /// </summary>
        private readonly SourceUpdater sourceUpdater = new SourceUpdater();

        /// <summary>
        /// These fields are null until LoadAsync runs, so the bound properties below can only be
        /// read after loading.
        /// </summary>
        private ChangeTracking<int> firstDayOfWeek;
        private ChangeTracking<TimeSpan> startTime;
        private ChangeTracking<TimeSpan> endTime;
        private ChangeTracking<TimeSpan> defaultEventDuration;
        private ChangeTracking<CalendarWeekRule> firstWeekOfYear;

        public CalendarSettingsViewModel(
            IApplicationSettingsRepository applicationSettingsRepository,
            ILocalizationService localizationService,
            ILogger logger)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.localizationService = localizationService;
            // Fills both lists with a plain quarter-hour grid from midnight, until LoadAsync
            // rebuilds them around the stored times.
            FillClockItems(StartClockItems, TimeSpan.Zero);
            FillClockItems(EndClockItems, TimeSpan.Zero);
        }

        public Task ActivateAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public Task DeactivateAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds one day of quarter-hour steps aligned to the given time. The first loop reduces
        /// the time to its offset within a 15-minute slot, and the second adds slots from there
        /// while the time is under one day. For 08:05 the result is 00:05, 00:20 … 23:50, which is
        /// 96 entries including 08:05. For zero it is 00:00 … 23:45.
        /// </summary>
        private static void FillClockItems(ICollection<TimeSpan> collection, TimeSpan timeSpan)
        {
            // Cleared first, so that repeated calls replace the list rather than extend it.
            collection.Clear();

            var time = timeSpan;

            while (time.TotalMinutes >= 15)
            {
                time = time.Subtract(new TimeSpan(0, 0, 15, 0));
            }

            while (time.TotalDays < 1)
            {
                collection.Add(time);
                time = time.Add(new TimeSpan(0, 0, 15, 0));
            }
        }

        public Task LoadAsync(CancellationToken cancellationToken)
        {
            var settings = applicationSettingsRepository
                .Read<ICalendarSettings>(DataLoadingMode.Lazy);

            var sourceFirstDayOfWeek = settings.FirstDayOfWeek;
            // A stored value of -1 means no day was saved, so the culture's first day of week from
            // the localization service is used instead, cast to its int enum value.
            if (sourceFirstDayOfWeek == -1)
            {
                sourceFirstDayOfWeek = (int)localizationService.CultureInfo.DateTimeFormat.FirstDayOfWeek;
            }

            // The times and the duration are stored as tick counts and are turned back into
            // TimeSpan values below.
            var sourceStartTimeInTicks = settings.WorkTimeStartTicks;
            var sourceEndTimeInTicks = settings.WorkTimeEndTicks;
            var sourceWeekSystemType = settings.FirstWeekOfYear;
            var sourceDefaultEventDurationInTicks = settings.DefaultEventDurationTicks;

            firstDayOfWeek = new ChangeTracking<int>(sourceFirstDayOfWeek);
            // Each tracked value is registered with the writer that stores only that one field.
            sourceUpdater.Add(firstDayOfWeek, UpdateFirstDyOfWeekSource);

            startTime = new ChangeTracking<TimeSpan>(new TimeSpan(sourceStartTimeInTicks));
            sourceUpdater.Add(startTime, UpdateStartTimeSource);
            // Rebuilt after the tracked value exists, so that the stored start time is one of the
            // offered items.
            FillClockItems(StartClockItems, startTime.Value);

            endTime = new ChangeTracking<TimeSpan>(new TimeSpan(sourceEndTimeInTicks));
            sourceUpdater.Add(endTime, UpdateEndTimeSource);
            FillClockItems(EndClockItems, endTime.Value);

            firstWeekOfYear = new ChangeTracking<CalendarWeekRule>(sourceWeekSystemType);
            sourceUpdater.Add(firstWeekOfYear, UpdateFirstWeekOfYearSource);

            defaultEventDuration = new ChangeTracking<TimeSpan>(new TimeSpan(sourceDefaultEventDurationInTicks));
            sourceUpdater.Add(defaultEventDuration, UpdateDefaultEventDuration);

            // The read is synchronous, and the completed task only satisfies the interface.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each Update callback writes the tracked value's current state, not the loaded one,
        /// through a repository Write lambda that sets a single property. The context and the token
        /// are not used.
        /// </summary>
        private Task UpdateDefaultEventDuration(object context, CancellationToken cancellationToken)
        {
            applicationSettingsRepository
                .Write<ICalendarSettings>(calendarSettings => { calendarSettings.DefaultEventDurationTicks = defaultEventDuration.Value.Ticks; });
            
            return Task.CompletedTask;
        }

        private Task UpdateFirstWeekOfYearSource(object context, CancellationToken cancellationToken)
        {
            applicationSettingsRepository
                .Write<ICalendarSettings>(calendarSettings => { calendarSettings.FirstWeekOfYear = firstWeekOfYear.Value; });

            return Task.CompletedTask;
        }

        private Task UpdateEndTimeSource(object context, CancellationToken cancellationToken)
        {
            applicationSettingsRepository
                .Write<ICalendarSettings>(calendarSettings => { calendarSettings.WorkTimeEndTicks = endTime.Value.Ticks; });

            return Task.CompletedTask;
        }

        private Task UpdateStartTimeSource(object context, CancellationToken cancellationToken)
        {
            applicationSettingsRepository
                .Write<ICalendarSettings>(calendarSettings => { calendarSettings.WorkTimeStartTicks = startTime.Value.Ticks; });

            return Task.CompletedTask;
        }

        private Task UpdateFirstDyOfWeekSource(object context, CancellationToken cancellationToken)
        {
            applicationSettingsRepository
                .Write<ICalendarSettings>(calendarSettings => { calendarSettings.FirstDayOfWeek = firstDayOfWeek.Value; });

            return Task.CompletedTask;
        }

        /// <summary>
        /// This page has no rules to check, so it never blocks a save.
        /// </summary>
        public Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs the writers registered in LoadAsync. ApplicationSettingsViewModel calls this only
        /// after every created page has validated.
        /// </summary>
        public Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            return sourceUpdater.UpdateSourceAsync(context, cancellationToken);
        }

        public int FirstDayOfWeek
        {
            get { return firstDayOfWeek.Value; }
            set
            {
                // The ChangeTracking field is passed by reference, so SetProperty updates the
                // tracked value in place and raises the notification when the value differs.
                SetProperty(ref firstDayOfWeek.Value, value);
            }
        }

        public TimeSpan StartTime
        {
            get { return startTime.Value; }
            set
            {
                SetProperty(ref startTime.Value, value);
            }

        }

        public TimeSpan EndTime
        {
            get { return endTime.Value; }
            set
            {
                SetProperty(ref endTime.Value, value);
            }

        }

        public TimeSpan DefaultEventDuration
        {
            get { return defaultEventDuration.Value; }
            set
            {
                SetProperty(ref defaultEventDuration.Value, value);
            }

        }

        public CalendarWeekRule FirstWeekOfYear
        {
            get { return firstWeekOfYear.Value; }
            set
            {
                SetProperty(ref firstWeekOfYear.Value, value);
            }
        }
    }
}
