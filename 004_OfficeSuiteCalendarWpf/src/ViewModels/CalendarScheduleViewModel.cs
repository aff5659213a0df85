/*
 * View model of the calendar schedule view, built on ScheduleViewModel. The constructor loads the
 * calendar settings and restores the last chosen view index from them. The day, work week, week
 * and month commands first move CurrentDate to the selected appointment or slot, then switch the
 * view and save the index back; the today and next-seven-days commands switch without saving. The
 * zoom commands forward to the zoom view model except in the month view, and VisibleRangeChanged
 * lets the view report its visible range.
 */
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Storage.Enums;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Windows.Input;
using QuareFen.Configuration;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Wpf.Collections;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.Settings;
using OfficeSuite.Calendar.Wpf.TelerikExtensions;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
    public class CalendarScheduleViewModel : ScheduleViewModel 
    {
        /// <summary>
        /// These interaction requests let the view show the dialogs and printing; they are
        /// read-only and created together with the view model.
        /// </summary>
        public InteractionRequest<Notification, RescheduleMeetingDialogResult> UpdateAppointmentConfirmationInteraction { get; } =
            new InteractionRequest<Notification, RescheduleMeetingDialogResult>();
        
        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();
        
        public InteractionRequest PrintInteractionRequest { get; } = new InteractionRequest();

        /// <summary>
        /// Holds one of the CalendarViewTypes values and is read and written through
        /// ActiveViewDefinitionIndex.
        /// </summary>
        protected int activeViewDefinitionIndex;
        
        protected readonly Account account;

        private readonly ICalendarApplicationSettings calendarSettings;
        private readonly CalendarZoomViewModel zoomViewModel;
        /// <summary>
        /// Backing field for OccurrencesCount, which is set through SetProperty.
        /// </summary>
        private int occurrencesCount;
        
        public CalendarScheduleViewModel(
            IApplication application,
            IScheduleViewDataSource<CalendarAppointment> eventDataSource,
            IScheduleViewCalendarActiveFolderContext activeAccountContext,
            IAppointmentDataCreatorService appointmentCreatorService,
            IAppointmentDataEditorService appointmentEditorService,
            IAppointmentDataRemoverService appointmentRemoverService,
            ITimeChangedService timeChangedService,
            ILocalizationService localizationService,
            ICalendarApplicationSettings calendarSettings,
            ILogger logger,
            IAppointmentSelectionScheduleViewViewModelFactory selectionViewModelFactory,
            IJsonSettings<IOrganizerSettings> jsonSettings,
            CalendarZoomViewModel zoomViewModel) : base(application, 
            eventDataSource,
            activeAccountContext,
            appointmentCreatorService,
            appointmentEditorService,
            appointmentRemoverService,
            timeChangedService,
            localizationService,
            logger,
            selectionViewModelFactory,
            jsonSettings)
        {
            // Keeps a typed reference to the data source, which is also handed to the base class.
            DataSource = eventDataSource;
            this.calendarSettings = calendarSettings;
            this.zoomViewModel = zoomViewModel;

            ((ILoadable)this.calendarSettings).Load();

            // Read after the settings Load above, so the saved view index is restored instead of a
            // default.
            ActiveViewDefinitionIndex = this.calendarSettings.ScheduleViewSelectionIndex;

            // The command runs only with a non-null parameter; see VisibleRangeExecuted.
            VisibleRangeChanged = new DelegateCommand(VisibleRangeExecuted, CanVisibleRangeCanExecuted);

            ZoomInCommand = new DelegateCommand(ZoomIn);
            ZoomOutCommand = new DelegateCommand(ZoomOut);
        }

        public IScheduleViewDataSource<CalendarAppointment> DataSource { get; }

        /// <summary>
        /// Hides the base property and yields null when the base context does not implement the
        /// calendar-specific interface.
        /// </summary>
        public new IScheduleViewCalendarActiveFolderContext AccountContext => base.AccountContext as IScheduleViewCalendarActiveFolderContext;
        
        public ICommand ZoomInCommand { get; }

        public ICommand ZoomOutCommand { get; }

        private void ZoomIn(object param)
        {
            // Zooming is ignored while the month view is active, and ZoomOut follows the same
            // rule.
            if (ActiveViewDefinitionIndex != CalendarViewTypes.MonthView)
            {
                zoomViewModel.ZoomIn();
            }
        }

        private void ZoomOut(object param)
        {
            if (ActiveViewDefinitionIndex != CalendarViewTypes.MonthView)
            {
                zoomViewModel.ZoomOut();
            }
        }

        public int ActiveViewDefinitionIndex
        {
            get { return activeViewDefinitionIndex; }
            set
            {
                SetProperty(ref activeViewDefinitionIndex, value);
            }
        }
              
        /// <summary>
        /// Computed from the local clock on each read.
        /// </summary>
        public DayOfWeek TodayWeekDay => DateTime.Now.Date.DayOfWeek;
        
        /// <summary>
        /// Gets or sets the command for visible range changed event.
        /// </summary>
        /// <value>The visible range changed.</value>
        public DelegateCommand VisibleRangeChanged { get; set; }

        /// <summary>
        /// Selects the slot from today's midnight to the next midnight and moves CurrentDate to
        /// today. In the work week view, if today falls outside the visible range (for example, a
        /// weekend day), the view switches to the week view. This switch is not saved to the
        /// settings.
        /// </summary>
        public void SetTodayViewCommandExecuted(object parameter)
        {
            DateTime todayDate = DateTime.Now.Date;
            SelectedSlot = new Telerik.Windows.Controls.ScheduleView.Slot(new Telerik.Windows.Controls.ScheduleView.DateSpan(todayDate, DateTime.Now.Date.AddDays(1)));
            CurrentDate = DateTime.Today;

            if (ActiveViewDefinitionIndex == CalendarViewTypes.WorkWeekView && !VisibleRange.Contains(CurrentDate))
            {
                ActiveViewDefinitionIndex = CalendarViewTypes.WeekView;
            }
        }

        public int OccurrencesCount
        {
            get { return occurrencesCount; }
            set
            {
                SetProperty(ref occurrencesCount, value);
            }
        }

        /// <summary>
        /// Unlike the day, work week, week and month commands, this view choice is not saved to the
        /// settings.
        /// </summary>
        public void SetNextSevenDaysViewCommandExecuted(object parameter)
        {
            CurrentDate = DateTime.Today;
            ActiveViewDefinitionIndex = CalendarViewTypes.NextSevenDaysView;
        }

        /// <summary>
        /// Handle the Switch View command event.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void SetDayViewCommandExecuted(object parameter)
        {
            // The date is fixed before switching, so the new view opens on the selected item's
            // day; the chosen index is then saved.
            this.SetCurrentDate();
            ActiveViewDefinitionIndex = CalendarViewTypes.DayView;
            calendarSettings.ScheduleViewSelectionIndex = ActiveViewDefinitionIndex;
            ((ISaveable)calendarSettings).Save();
        }

        /// <summary>
        /// Handle the Start Work Week View command event.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void SetWorkWeekViewCommandExecuted(object parameter)
        {
            this.SetCurrentDate();
            ActiveViewDefinitionIndex = CalendarViewTypes.WorkWeekView;
            calendarSettings.ScheduleViewSelectionIndex = ActiveViewDefinitionIndex;
            ((ISaveable)calendarSettings).Save();
        }

        /// <summary>
        /// Handle the Start Week View command event.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void SetWeekViewCommandExecuted(object parameter)
        {
            this.SetCurrentDate();
            ActiveViewDefinitionIndex = CalendarViewTypes.WeekView;
            calendarSettings.ScheduleViewSelectionIndex = ActiveViewDefinitionIndex;
            ((ISaveable)calendarSettings).Save();
        }

        /// <summary>
        /// Handle the Switch View command event.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void SetMonthViewCommandExecuted(object parameter)
        {
            this.SetCurrentDate();
            ActiveViewDefinitionIndex = CalendarViewTypes.MonthView;
            calendarSettings.ScheduleViewSelectionIndex = ActiveViewDefinitionIndex;
            ((ISaveable)calendarSettings).Save();
        }

        /// <summary>
        /// Picks the date for the next view. It uses the selected appointment's start day if that
        /// appointment intersects the visible range, otherwise the selected slot's start day if the
        /// slot does, otherwise the current date. For example, a slot on the 3rd and an appointment
        /// on the 5th, both visible, give the 5th.
        /// </summary>
        private void SetCurrentDate()
        {
            DateTime currentDate = CurrentDate;
            if (SelectedSlot != null && VisibleRange.IntersectsWith(SelectedSlot))
            {
                currentDate = SelectedSlot.Start.Date;
            }

            if (SelectedAppointment != null && VisibleRange.IntersectsWith(SelectedAppointment))
            {
                currentDate = SelectedAppointment.Start.Date;
            }

            CurrentDate = currentDate;
        }

        private void VisibleRangeExecuted(object param)
        {
            // A parameter that is not a DateSpan sets VisibleRange to null.
            VisibleRange = param as Telerik.Windows.Controls.ScheduleView.DateSpan;
        }

        private bool CanVisibleRangeCanExecuted(object param)
        {
            return param != null;
        }
    }
}
