/*
 * Base view model for a Telerik schedule view, exposing data source, account context, time-ruler
 * ticks, dates and selection for binding. The constructor builds recurring non-working-hour slots
 * from the calendar work-time settings and rebuilds them whenever the start or end setting
 * changes. Setting CurrentDate records the day offset and pushes the value to DisplayDate.
 * DisplayDate and VisibleRange both recompute a padded grid day count. A change to the single
 * selected occurrence or to the selection collection rebuilds AppointmentSelectionViewModel
 * through the factory. Quick-edit creations go to the creator service with the active account and
 * folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using OfficeSuite.Organizer.Configuration;
using System.Collections.ObjectModel;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Localization;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Rpc.Account.Client;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Views;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Mvvm;
using Telerik.Windows.Controls.ScheduleView;
using Model = OfficeSuite.Calendar.Domain.Model;
using ILocalizationService = OfficeSuite.Organizer.Wpf.ServiceInterfaces.ILocalizationService;
using Telerik.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Models;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Utils;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
    public abstract class ScheduleViewModel : BindableBase
    {
        /// <summary>
        /// Protected so subclasses can use them; writing these fields directly bypasses the
        /// setters' change notifications and the derived DaysInMonth and delta updates.
        /// </summary>
        protected DateSpan visibleRange;
        protected DateTime currentDate;
        protected DateTime displayDate;

        internal readonly IApplication application;
        private readonly IAppointmentDataEditorService appointmentEditorService;
        private readonly IAppointmentDataCreatorService appointmentCreatorService;
        private readonly IAppointmentDataRemoverService appointmentRemoverService;
        private readonly ILogger logger;
        private readonly IAppointmentSelectionScheduleViewViewModelFactory selectionViewModelFactory;
        /// <summary>
        /// Holds the settings and selection bindings created in the constructor so the view model
        /// keeps a reference to each.
        /// </summary>
        private readonly List<IBinding> bindings = new List<IBinding>();
        private GroupDescriptionCollection groupDescriptions;
        private Func<object, bool> groupFilter;
        private int delta;
        private IOccurrence selectedAppointment;
        private double minTimeRulerExtent;
        private ITickProvider minorTickLength;
        private ITickProvider majorTickLength;
        private readonly ITimeChangedService timeChangedService;
        private TimeSpan firstVisibleTime;
        private Slot selectedSlot;
        private FocusedAppointment focusedAppointment;

        public ObservableCollection<Slot> NonWorkingHours { get; set; } = new ObservableCollection<Slot>();

        protected ScheduleViewModel(
            IApplication application,
            IScheduleViewDataSource scheduleViewDataSource,
            IScheduleViewAccountContext activeAccountContext,
            IAppointmentDataCreatorService appointmentCreatorService,
            IAppointmentDataEditorService appointmentEditorService,
            IAppointmentDataRemoverService appointmentRemoverService,
            ITimeChangedService timeChangedService,
            ILocalizationService localizationService,
            ILogger logger,
            IAppointmentSelectionScheduleViewViewModelFactory selectionViewModelFactory,
            QuareFen.Configuration.IJsonSettings<IOrganizerSettings> jsonSettings)
        {
            this.application = application;
            this.appointmentCreatorService = appointmentCreatorService;
            this.appointmentEditorService = appointmentEditorService;
            this.appointmentRemoverService = appointmentRemoverService;
            this.timeChangedService = timeChangedService;
            this.logger = logger;
            this.selectionViewModelFactory = selectionViewModelFactory;
            LocalizationService = localizationService;
            DataSource = scheduleViewDataSource;
            AccountContext = activeAccountContext;

            // Major ticks every hour and minor ticks every 30 minutes on the time ruler.
            MajorTickLength = new FixedTickProvider(new DateTimeInterval(0, 1, 0, 0));
            MinorTickLength = new FixedTickProvider(new DateTimeInterval(30 /*m*/, 0, 0, 0, 0));
            MinTimeRulerExtent = 1200d;

            var settings = jsonSettings.ReadOnly;

            // Each callback re-reads both start and end from the current settings, so changing
            // either value rebuilds the slots from a consistent pair.
            var workingStartTimeBinding = settings.CalendarSettings.BindProperty(c => c.WorkTimeStartTicks).ToCommand(c =>
            {
                var s = jsonSettings.ReadOnly;
                SetWorkingHours(s.CalendarSettings.WorkTimeStartTicks, s.CalendarSettings.WorkTimeEndTicks);
            });

            var workingEndTimeBinding = settings.CalendarSettings.BindProperty(c => c.WorkTimeEndTicks).ToCommand(c =>
            {
                var s = jsonSettings.ReadOnly;
                SetWorkingHours(s.CalendarSettings.WorkTimeStartTicks, s.CalendarSettings.WorkTimeEndTicks);
            });

            // Initial build, done before any settings change can fire the bindings above.
            SetWorkingHours(settings.CalendarSettings.WorkTimeStartTicks, settings.CalendarSettings.WorkTimeEndTicks);

            bindings.Add(workingStartTimeBinding);
            bindings.Add(workingEndTimeBinding);

            // Fires when the SelectedAppointments collection changes, feeding the same path as the
            // SelectedAppointment setter.
            var selectionChangedBinding = this.BindCollection(vm => vm.SelectedAppointments).OnChange(_ =>
            {
                OnSelectionChanged();
            });

            bindings.Add(selectionChangedBinding);
        }

        public IScheduleViewDataSource DataSource { get; }
        public IScheduleViewAccountContext AccountContext { get; }

        /// <summary>
        /// A short time pattern containing lowercase h means a 12-hour clock. For 15:00, "h:mm tt"
        /// cultures show "3 PM" and "HH:mm" cultures show "15".
        /// </summary>
        public string DateTimeFormat => DateTimeFormatInfo.CurrentInfo.ShortTimePattern.Contains("h") ? "{0:%h tt}" : "{0:%H}";

        public double MinTimeRulerExtent
        {
            get => minTimeRulerExtent;
            set => SetProperty(ref minTimeRulerExtent, value);
        }

        public ITickProvider MinorTickLength
        {
            get => minorTickLength;
            set => SetProperty(ref minorTickLength, value);
        }

        public ITickProvider MajorTickLength
        {
            get => majorTickLength;
            set => SetProperty(ref majorTickLength, value);
        }

        public TimeSpan FirstVisibleTime
        {
            get => firstVisibleTime;
            set
            {
                SetProperty(ref firstVisibleTime, value);
                RaisePropertyChanged(nameof(FirstVisibleTime));
            }
        }

        /// <summary>
        /// Created on first read and cached, so every binding sees the same collection.
        /// </summary>
        public GroupDescriptionCollection GroupDescriptions => groupDescriptions ??= new GroupDescriptionCollection
        {
            //actually it is a grouping by days, because of the nature of Schedule View and the used Resource Providers
            new DateGroupDescription(),
        };

        public Func<object, bool> GroupFilter
        {
            get => groupFilter;
            set
            {
                SetProperty(ref groupFilter, value);
            }
        }

        public DateTime DisplayDate
        {
            get => displayDate;
            set
            {
                this.SetProperty(ref displayDate, value);
                DaysInMonth = GetDaysInMonth(value);
            }
        }

        public int PreviousPositionDelta
        {
            get => delta;
            set => this.SetProperty(ref delta, value);
        }

        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                // Years below 1000, such as a default DateTime, are ignored, leaving all dates and
                // the delta unchanged.
                if (value.Year < 1000)
                {
                    return;
                }

                // Must read CurrentDate before SetProperty overwrites it. Moving from March 1 to
                // March 8 gives 7, and moving back gives -7.
                PreviousPositionDelta = (int)(value - CurrentDate).TotalDays;
                DisplayDate = value;

                this.SetProperty(ref currentDate, value);
            }
        }

        public int DaysInMonth
        {
            get => 35;
            set => this.RaisePropertyChanged();
        }

        public DateSpan VisibleRange
        {
            get => visibleRange;
            set
            {
                SetProperty(ref visibleRange, value);
                // Uses the middle of the range so that leading days from the previous month do not
                // choose the month. A range of Feb 26 to Apr 8 spans 41 days, half is 20, and the
                // middle is Mar 17, so March is used.
                int totalRangeDays = (visibleRange.End - visibleRange.Start).Days;
                int halfRangeDays = totalRangeDays / 2;
                DateTime newDisplayDate = visibleRange.Start.AddDays(halfRangeDays);
                DaysInMonth = GetDaysInMonth(newDisplayDate);
            }
        }

        /// <summary>
        /// Rebuilds NonWorkingHours as recurring slots anchored on January 1 of year 1. Only the
        /// hours and minutes of each time are used, and FirstVisibleTime scrolls to the work start.
        /// </summary>
        private void SetWorkingHours(long startTicks, long endTicks)
        {
            NonWorkingHours.Clear();
            var st = TimeSpan.FromTicks(startTicks);
            var et = TimeSpan.FromTicks(endTicks);
            FirstVisibleTime = st;

            // Bit masks in which the bit index is the DayOfWeek value, so Sunday (0) gives 1 and
            // Wednesday (3) gives 8. Full weekend days go to notWorkdays, non-weekend and weekend
            // days go to workdays, and a day in any other state joins neither mask.
            RecurrenceDays workdays = 0, notWorkdays = 0;

            var days = Enum.GetValues(typeof(DayOfWeek));
            foreach (DayOfWeek day in days)
            {
                WeekendCultureInfoExtensions.WeekdayState state = LocalizationService.CultureInfo.IsWeekend(day);
                if (state == WeekendCultureInfoExtensions.WeekdayState.FullWeekend)
                {
                    notWorkdays |= (RecurrenceDays)((int)IntExtensions.Power(2, (short)day));
                }
                else if (state is WeekendCultureInfoExtensions.WeekdayState.NonWeekend or WeekendCultureInfoExtensions.WeekdayState.Weekend)
                {
                    workdays |= (RecurrenceDays)((int)IntExtensions.Power(2, (short)day));
                }
            }

            var dayStart = new DateTime(1, 1, 1, 0, 0, 0);

            // Start later than end means the working period crosses midnight. For example, start
            // 22:00 and end 06:00 gives one slot from 06:00 to 22:00 on workdays.
            if (st > et)
            {
                NonWorkingHours.Add(new Slot(dayStart.AddHours(et.Hours).AddMinutes(et.Minutes), dayStart.AddHours(st.Hours).AddMinutes(st.Minutes))
                {
                    RecurrencePattern = new RecurrencePattern(null, workdays, RecurrenceFrequency.Weekly, 1, null, null)
                });

                // AddDays(5) lands on January 6 of year 1, a Saturday. From the end time it runs
                // 24 hours and recurs on the full weekend days.
                var weekendNonWorkHourStart = dayStart.AddDays(5).AddHours(et.Hours).AddMinutes(et.Minutes);
                NonWorkingHours.Add(new Slot(weekendNonWorkHourStart, weekendNonWorkHourStart.AddDays(1))
                {
                    RecurrencePattern = new RecurrencePattern(null, notWorkdays, RecurrenceFrequency.Weekly, 1, null, null)
                });
            }
            else
            {
                // With work starting at midnight there is no early slot, which avoids an empty
                // 00:00–00:00 range.
                if (st.Ticks != 0)
                {
                    NonWorkingHours.Add(new Slot(dayStart, dayStart.AddHours(st.Hours).AddMinutes(st.Minutes))
                    {
                        RecurrencePattern = new RecurrencePattern(null, workdays, RecurrenceFrequency.Weekly, 1, null, null)
                    });
                }

                // For 09:00–17:00, this and the slot above give 00:00–09:00 and 17:00–24:00 on
                // each workday.
                NonWorkingHours.Add(new Slot(dayStart.AddHours(et.Hours).AddMinutes(et.Minutes), dayStart.AddDays(1))
                {
                    RecurrencePattern = new RecurrencePattern(null, workdays, RecurrenceFrequency.Weekly, 1, null, null)
                });

                // A whole-day slot that recurs on every full weekend day.
                NonWorkingHours.Add(new Slot(dayStart.AddDays(5), dayStart.AddDays(6))
                {
                    RecurrencePattern = new RecurrencePattern(null, notWorkdays, RecurrenceFrequency.Weekly, 1, null, null)
                });
            }
        }

        public void QuickEditAppointmentCreated(Telerik.Windows.Controls.AppointmentCreatedEventArgs args)
        {
            try
            {
                // The cast yields null when the created appointment is not an IAppointmentData,
                // and that null is passed to the service as-is.
                var appointment = args.CreatedAppointment as IAppointmentData;
                appointmentCreatorService.CreateQuickEdit(appointment, AccountContext.ActiveAccount, AccountContext.ActiveFolderId);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so a failed quick creation never propagates
                // out of the view's event.
                logger.LogException(e);
            }
        }

        /// <summary>
        /// The ScheduleView works with a custom grid that can display 6 weeks. Because of this, the day count must be calculated
        /// before being used in the ScheduleView.
        /// </summary>
        private int GetDaysInMonth(DateTime monthDate)
        {
            var daysInMonth = DateTime.DaysInMonth(monthDate.Year, monthDate.Month);
            // DaysSinceStartOfWeek is applied to the first day of the month, giving the number of
            // leading days from the previous month in the grid's first row.
            var daysSinceStart = monthDate.AddDays(1 - monthDate.Day).DaysSinceStartOfWeek();
            // For 3 leading days and a 31-day month, 34 % 7 = 6, so the result is 3 + 31 + 7 - 6 =
            // 35. For 0 leading days and 28 days the remainder is 0 and the result is 28.
            var tailingDays = (daysSinceStart + daysInMonth) % 7;

            if (tailingDays == 0)
            {
                return daysSinceStart + daysInMonth;
            }

            return daysSinceStart + daysInMonth + 7 - tailingDays;
        }

        public IOccurrence SelectedAppointment
        {
            get => selectedAppointment;
            set
            {
                SetProperty(ref selectedAppointment, value);
                // Raises the update even when the value is unchanged. The information is built
                // from the SelectedAppointments collection, not from this single occurrence.
                OnSelectionChanged();
            }
        }

        public FocusedAppointment FocusedAppointment
        {
            get => focusedAppointment;
            set => SetProperty(ref focusedAppointment, value);
        }

        private void OnSelectionChanged()
        {
            UpdateAppointmentSelectionInformation(SelectedAppointments);
        }

        public void UpdateAppointmentSelectionInformation(IList<IOccurrence> selectedAppointments)
        {
            // Replaces the whole selection view model on every call instead of updating the
            // existing one.
            AppointmentSelectionViewModel = selectionViewModelFactory.Create(selectedAppointments);
        }

        private ObservableCollection<IOccurrence> selectedAppointments;
        public ObservableCollection<IOccurrence> SelectedAppointments
        {
            get => selectedAppointments;
            set => SetProperty(ref selectedAppointments, value);
        }

        private AppointmentSelectionViewModel appointmentSelectionViewModel;
        public AppointmentSelectionViewModel AppointmentSelectionViewModel
        {
            get => appointmentSelectionViewModel;
            set => SetProperty(ref appointmentSelectionViewModel, value);
        }

        public Slot SelectedSlot
        {
            get => selectedSlot;
            set => SetProperty(ref selectedSlot, value);
        }

        protected ILocalizationService LocalizationService { get; }

        /// <summary>
        /// Each read returns a new instance, so callers never share or mutate a common
        /// notification.
        /// </summary>
        public CreateEventNotification NewMeetingNotification => new () { HasAttendees = true };
        public CreateEventNotification NewTeamsMeetingNotification => new () { HasAttendees = true, IsOnlineMeeting = true };
    }
}
