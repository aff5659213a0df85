/*
 * Drives the dialog in which an attendee proposes a different time for an appointment, reusing the
 * scheduling-assistant base for time, recurrence and selection handling. The constructor copies
 * the current selection period and recurrence into the highlight values and reads from the
 * organizer's account whether all-day can be toggled. Committing sends a proposal through the
 * account given by Account, but only when the time was edited. It then shows a notification, sets
 * ProposeNewTimeResult and always continues with the base commit.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Settings;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using OfficeSuite.Calendar.Common.Enums;
    using OfficeSuite.Calendar.Core.Services;
    using OfficeSuite.Calendar.Wpf.Analytics;

    public class AppointmentProposeNewTimeViewModel : AppointmentSchedulingAssistantViewModel
    {
        private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;
        private readonly IOverlappingOccurrencesService overlappingOccurrencesService;

        public AppointmentProposeNewTimeViewModel(
            ILogger logger,
            ILocalizationService localization,
            ICalendarApplication calendarApplication,
            IEmailsFromAddressbookService emailsFromAddressbookService,
            IRecipientGroupExpander recipientGroupExpander,
            IApplicationSettingsRepository applicationSettingsRepository,
            AppointmentDataViewModel appointmentData,
            IFreeBusyAnalyticsService analytics,
            IEventToRecurrenceFactory eventToRecurrenceFactory,
            IOverlappingOccurrencesService overlappingOccurrencesService,
            RecurrenceHelper recurrenceHelper,IEventToRecurrenceFactory recurrenceFactory, Func<bool, AppointmentRecurrenceViewModel, AppointmentTimeViewModel, RecurrenceWindowViewModel> recurrenceWindowViewModelFactory) 
            : base(logger, localization, calendarApplication, emailsFromAddressbookService, recipientGroupExpander, applicationSettingsRepository, appointmentData, analytics, recurrenceHelper,recurrenceFactory,recurrenceWindowViewModelFactory)
        {
            // Takes the highlight values from the selection before any edit is made.
            this.HighlightPeriod = this.SelectionPeriod;
            this.highlightRecurrence = this.GetRecurrence();
            this.CurrentTimeCommand = new DelegateCommand(this.CurrentTime);
            
            this.eventToRecurrenceFactory = eventToRecurrenceFactory;
            this.overlappingOccurrencesService = overlappingOccurrencesService;
            // If the organizer's account cannot be resolved, CanToggleAllDay keeps the base
            // default.
            var account = calendarApplication.GetAccount<ICalendarAccount>(this.Organizer.Account);
            if (account != null)
            {
                this.CanToggleAllDay = account.Settings.ProposeNewTimeCanToggleAllDayProperty;
            }
        }

        public override bool CanToggleAllDay
        {
            get
            {
                return base.CanToggleAllDay;
            }
            set
            {
                base.CanToggleAllDay = value;
            }
        }

        /// <summary>
        /// Always editable, whatever the base would report.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool CanChangeSelection
        {
            // The selection can change only for a timed, non-recurring appointment; recurrence or
            // all-day locks it.
            get { return !this.RecurrenceViewModel.HasRecurrence && !this.TimeViewModel.IsAllDay; }
        }

        /// <summary>
        /// CommitChanges resolves the account from this property, not from the organizer, so it has
        /// to be set before committing.
        /// </summary>
        public Organizer.Common.Data.Account Account { get; set; }

        public string ComponentIdentifier { get; set; }

        public ulong FolderId { get; set; }

        public ICommand CurrentTimeCommand { get; }

        public ProposeNewTimeResult ProposeNewTimeResult { get; private set; }

        private void CurrentTime()
        {
            // Moves only the start to the current date and time; the end values are left as they
            // are.
            this.TimeViewModel.StartDate = DateTime.Now.Date;
            this.TimeViewModel.StartTime = DateTime.Now.TimeOfDay;
        }

        protected override async Task CommitChanges()
        {
            if (this.TimeViewModel.HasChanges)
            {
                // Nothing is proposed when the time is unchanged or the account cannot be found;
                // ProposeNewTimeResult then keeps its default, and the base commit still runs.
                var account = this.calendarApplication.GetAccount<ICalendarAccount>(this.Account);
                if (account != null)
                {
                    DateTime startTime, endTime;

                    if (this.TimeViewModel.IsAllDay)
                    {
                        // An all-day span runs from midnight of the start date to midnight after
                        // the end date, with no UTC conversion. For example, start and end on day
                        // D give D 00:00 to D+1 00:00.
                        startTime = this.TimeViewModel.StartDate.Value.Date;
                        endTime = this.TimeViewModel.EndDate.Value.Date.AddDays(1);

                        account.ProposeUpdate(this.ComponentIdentifier, this.FolderId, startTime, endTime, this.RecurrenceId);
                    }
                    else
                    {
                        // Date plus time of day is marked Unspecified and then converted with
                        // ToUtc; both ends use the start time zone's id, including the end.
                        var localStart = DateTime.SpecifyKind(this.TimeViewModel.StartDate.Value.Add(this.TimeViewModel.StartTime.Value), DateTimeKind.Unspecified);
                        var localEnd = DateTime.SpecifyKind(this.TimeViewModel.EndDate.Value.Add(this.TimeViewModel.EndTime.Value), DateTimeKind.Unspecified);
                        startTime = localStart.ToUtc(this.TimeViewModel.StartTimeZone.Id);
                        endTime = localEnd.ToUtc(this.TimeViewModel.StartTimeZone.Id);

                        account.ProposeUpdate(this.ComponentIdentifier, this.FolderId, startTime, endTime, this.RecurrenceId);
                    }

                    // The notification is awaited before the result is recorded as Proposed.
                    await ShowNotification(OfficeStrings.OSM_Propose_New_Time_Message_Title, OfficeStrings.OSM_Propose_New_Time_Message_Description);
                    this.ProposeNewTimeResult = ProposeNewTimeResult.Proposed;
                }
            }

            await base.CommitChanges();
        }

        /// <summary>
        /// Returns the RaiseAsync task so that CommitChanges can await it.
        /// </summary>
        private Task ShowNotification(string title, string message)
        {
            var notification = new Notification(title, message);

            return NotificationDialogInteraction.RaiseAsync(notification);
        }
    }
}
