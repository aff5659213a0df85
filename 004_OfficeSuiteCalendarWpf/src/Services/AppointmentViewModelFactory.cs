/*
 * Builds two kinds of appointment view model from a stored CalendarEvent: the full editor, and the
 * smaller view used to propose a new time to the organizer. The editor path wraps the event and
 * its saver in a state service, hands that to the injected view-model factory, then fills the
 * general fields, times, recurrence, invitees and reminders from the event. The propose path
 * builds its own time view model and only produces a result when the event has an organizer,
 * returning null otherwise. Both paths share the invitee mapping and the same time conversion:
 * timed events from UTC to local, all-day ends moved back one day. The default event duration is
 * read once at construction and refreshed through a settings subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Diagnostics;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Domain.Adapters.ToStorage;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Settings;
using AppointmentInviteeStateType = OfficeSuite.Organizer.Wpf.Enums.AppointmentInviteeStateType;


namespace OfficeSuite.Calendar.Wpf.Services
{
    /// <summary>
    /// Besides its injected dependencies, the only state held is the cached default duration, so
    /// one instance can build view models for any number of events.
    /// </summary>
    internal class AppointmentViewModelFactory : IAppointmentViewModelFactory, IAppointmentProposeNewTimeViewModelFactory
    {
        private readonly ICalendarApplication application;
        private readonly Func<IAppointmentViewModelStateService, AppointmentViewModel> viewModelFactory;
        private readonly IEventToRecurrenceFactory eventToRecurrenceFactory;
        private readonly Func<CalendarEvent, ICalendarEventStateSaver, IAppointmentViewModelStateService> appointmentViewModelStateServiceFactory;
        private readonly IEmailParserService emailParser;
        private readonly IInviteeViewModelStateManager inviteeViewModelStateManager;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly RecurrenceHelper recurrenceHelper;
        private readonly ILogger logger;
        private readonly Func<AppointmentDataViewModel, AppointmentProposeNewTimeViewModel> proposeNewTimeViewModelFactory;
        private readonly Func<AppointmentTimeViewModel> timeViewModelFactory;
        /// <summary>
        /// Not readonly because CalendarSettings_PropertiesChanged replaces it whenever that
        /// setting changes.
        /// </summary>
        private long defaultEventDurationTicks;

        public AppointmentViewModelFactory(ICalendarApplication application,
            Func<IAppointmentViewModelStateService, AppointmentViewModel> viewModelFactory,
            IEventToRecurrenceFactory eventToRecurrenceFactory,
            IEmailParserService emailParser,
            IInviteeViewModelStateManager inviteeViewModelStateManager,
            IApplicationSettingsRepository applicationSettingsRepository, 
            RecurrenceHelper recurrenceHelper,
            ILogger logger,
            Func<AppointmentDataViewModel, AppointmentProposeNewTimeViewModel> proposeNewTimeViewModelFactory,
            Func<AppointmentTimeViewModel> timeViewModelFactory,
            Func<CalendarEvent, ICalendarEventStateSaver, IAppointmentViewModelStateService> appointmentViewModelStateServiceFactory)
        {
            this.application = application;
            this.viewModelFactory = viewModelFactory;
            this.eventToRecurrenceFactory = eventToRecurrenceFactory;
            this.emailParser = emailParser;
            this.inviteeViewModelStateManager = inviteeViewModelStateManager;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.recurrenceHelper = recurrenceHelper;
            this.logger = logger;
            this.proposeNewTimeViewModelFactory = proposeNewTimeViewModelFactory;
            this.timeViewModelFactory = timeViewModelFactory;
            this.appointmentViewModelStateServiceFactory = appointmentViewModelStateServiceFactory;
            // The current value is read before subscribing, so the field holds a value even if no
            // change notification ever arrives.
            this.defaultEventDurationTicks = this.applicationSettingsRepository.Read<ICalendarSettings>().DefaultEventDurationTicks;
            // The synchronization context current at construction is passed with the subscription;
            // on a thread without one, SynchronizationContext.Current is null.
            this.applicationSettingsRepository.SubscribeForNotifications<ICalendarSettings>(this.CalendarSettings_PropertiesChanged, SynchronizationContext.Current);
        }

        /// <summary>
        /// An iterator, so the filtering runs each time the result is enumerated. The editor
        /// enumerates it once into Invitees, while the propose path passes the unevaluated sequence
        /// on, and it is read from the event's attendees at whatever time that consumer enumerates
        /// it.
        /// </summary>
        IEnumerable<AppointmentInviteeViewModel> MapInviteesToViewModel(CalendarEvent calendarEvent)
        {
            // Drops attendees flagged Removed and those without an email, then sorts by
            // AttendeeOrder, which ApplyState writes as each invitee's list index, so invitees
            // reload in the order they were saved.
            var invitees = calendarEvent.Attendees
                .Where(a => !a.SyncFlag.HasFlag(SyncFlag.Removed))
                .Where(i => !string.IsNullOrEmpty(i.GetEmail()))
                .OrderBy(i => i.AttendeeOrder);

            foreach (var invitee in invitees)
            {
                // The organizer state should always be something undefined in order to not show his state
                var inviteeStateType = invitee.ParticipationStatusEnum.ToInviteeStateType();
                // The comparison goes through OrganizerEmailEquals instead of plain string
                // equality with the attendee's email.
                if (calendarEvent.OrganizerEmailEquals(invitee.GetEmail()))
                {
                    inviteeStateType = AppointmentInviteeStateType.Unknown;
                }

                var recipent = new RecipientViewModel(invitee.GetEmail(), invitee.DisplayName);
                var inviteeModel = new AppointmentInviteeViewModel(recipent, inviteeStateType, invitee.RoleEnum,
                    invitee.DisplayName, invitee.Rsvp, emailParser, inviteeViewModelStateManager, application);
                yield return inviteeModel;
            }
        }

        /// <summary>
        /// The editor of one event: its general fields, times in local time, recurrence, invitees and reminders read
        /// from the event, saved back onto the same event through the given saver.
        /// </summary>
        public AppointmentViewModel Create(ICalendarEventStateSaver calendarEventStateSaver, Account account, EventDataset dataset,
            CalendarEvent calendarEvent, string accountEmailAddress, ulong folderId, IEnumerable<AccountRecipient> groupRecipients, bool isCreator = false)
        {
            // The state service is created first and receives this same calendarEvent instance and
            // saver, so edits made through the view model are applied to that event object and
            // saved through that saver.
            var viewModel = this.viewModelFactory(this.appointmentViewModelStateServiceFactory(calendarEvent, calendarEventStateSaver));
            viewModel.IsNew = isCreator;
            // New events carry no notification data. For existing ones, the EventId is the dataset
            // root's id when a dataset with a root is given, otherwise the event's own id, and
            // RecurrenceId is passed alongside it.
            viewModel.EventData = isCreator ? null : new OfficeSuite.Organizer.Wpf.Models.Notifications.EventNotificationData
            {
                Account = account, EventId = dataset?.Root?.Id ?? calendarEvent.Id, RecurrenceId = calendarEvent.RecurrenceId
            };
            var general = viewModel.GeneralViewModel;
            general.ChangeCurrentCalendar(new CalendarIdentifier(account.Id, folderId));
            // Falls back to the account's address when the event has no organizer email.
            general.Organizer = new AppointmentOrganizerViewModel(account, calendarEvent.GetOrganizerEmail() ?? accountEmailAddress, calendarEvent.OrganizerDisplayName);
            general.Title = calendarEvent.Summary;
            general.Location = calendarEvent.Location;
            general.Priority = calendarEvent.Priority;
            // Takes the first show-as value whose transparency matches the event; if none matches,
            // FirstOrDefault yields the enum's zero value.
            general.SetShowAs(Enum.GetValues(typeof(AppointmentShowAsType)).Cast<AppointmentShowAsType>()
                .FirstOrDefault(showAs => showAs.GetTransparency() == calendarEvent.Transparency));

            // Stored as the propose view above reads them: timed events in UTC shown in local time, all-day ends exclusive.
            var time = general.TimeViewModel;
            time.IsAllDay = calendarEvent.IsAllDay;
            // Example: an all-day event stored with start day 5 and exclusive end day 6 is shown
            // as starting and ending on day 5, while a timed event's UTC times are converted to
            // local.
            var start = calendarEvent.IsAllDay ? calendarEvent.StartDateTime : calendarEvent.StartDateTime.FromUtcToLocalTimeZone();
            var end = calendarEvent.IsAllDay ? calendarEvent.EndDateTime.AddDays(-1) : calendarEvent.EndDateTime.FromUtcToLocalTimeZone();
            time.SetStartDateTime(start, TimeZoneInfo.Local);
            time.SetEndDateTime(end, TimeZoneInfo.Local);

            // The recurrence view model is anchored on the local start date computed above, not on
            // the UTC value.
            viewModel.RecurrenceViewModel = this.recurrenceHelper.CreateRecurrenceViewModel(calendarEvent, start.Date, isCreator, calendarEvent.ToRecurrencePattern());
            foreach (var invitee in this.MapInviteesToViewModel(calendarEvent))
            {
                viewModel.Invitees.Add(invitee);
            }

            // The event's reminders, so that a save writes them back rather than an empty list.
            viewModel.Reminders.AddRange(calendarEvent.Reminders.Select(r => r.ToReminderViewModel(calendarEvent.IsAllDay)));

            // True when at least one invitee survived the filters in MapInviteesToViewModel, even
            // if that invitee is the organizer.
            viewModel.IsMeeting = viewModel.Invitees.Count > 0;
            // Editable when creating, when the event has no organizer email, or when the organizer
            // is this account's address; invitees of someone else's meeting get a read-only
            // editor.
            viewModel.CanEdit = isCreator || calendarEvent.GetOrganizerEmail() == null || calendarEvent.OrganizerEmailEquals(accountEmailAddress);
            general.SetInitialChangableProperties();
            return viewModel;
        }

        public AppointmentProposeNewTimeViewModel Create(Account account, CalendarEvent calendarEvent)
        {
            // A fresh time view model that is not attached to any editor, filled below with the
            // same conversions as the editor path.
            var timeViewModel = timeViewModelFactory();
            timeViewModel.IsAllDay = calendarEvent.IsAllDay;

            AssureIanaTimeZone(calendarEvent.StartDateTimeZoneId);
            AssureIanaTimeZone(calendarEvent.EndDateTimeZoneId);

            DateTime startDateTime = calendarEvent.StartDateTime;
            DateTime endDateTime = calendarEvent.EndDateTime;
            if (!calendarEvent.IsAllDay)
            {
                startDateTime = startDateTime.FromUtcToLocalTimeZone();
                endDateTime = endDateTime.FromUtcToLocalTimeZone();
            }
            else
            {
                endDateTime = endDateTime.AddDays(-1);
            }

            timeViewModel.SetStartDateTime(startDateTime, TimeZoneInfo.Local);
            timeViewModel.SetEndDateTime(endDateTime, TimeZoneInfo.Local);
            // Unlike the editor path, this view turns on time zone selection.
            timeViewModel.SetTimeZoneSelectionActive();
            AppointmentProposeNewTimeViewModel proposalViewModel = null;

            // At runtime a missing organizer is handled by the else branch below, which logs an
            // error and leaves the result null.
            DebugHelper.Assert(calendarEvent.GetOrganizerEmail() != null, "You can't propose without an organizer");

            if (calendarEvent.GetOrganizerEmail() != null)
            {
                // Cannot be null here because SetStartDateTime was called just above.
                var startDate = timeViewModel.StartDate!.Value;

                // For an Overridden occurrence, the recurrence view is anchored on the start of
                // the first recurrence computed from the event's pattern, converted from UTC to
                // local. When no recurrence is produced, the occurrence's own start date is kept.
                if (calendarEvent.RecurrenceType == EventRecurrenceType.Overridden)
                {
                    var recurrence =
                        eventToRecurrenceFactory.CreateRecurrence(calendarEvent.ToRecurrencePattern(), true).FirstOrDefault();
                    if (recurrence != null)
                    {
                        startDate = ((DateTime) recurrence.Start).FromUtcToLocalTimeZone();
                    }
                }

                var recurrenceViewModel =
                    recurrenceHelper.CreateRecurrenceViewModel(calendarEvent, startDate, false, calendarEvent.ToRecurrencePattern());

                var organizerViewModel =
                    new AppointmentOrganizerViewModel(account, calendarEvent.GetOrganizerEmail(), calendarEvent.OrganizerDisplayName);

                var inviteeViewModels = this.MapInviteesToViewModel(calendarEvent);

                var dataViewModel = new AppointmentDataViewModel(false, organizerViewModel, calendarEvent.RecurrenceId,
                    inviteeViewModels, timeViewModel, recurrenceViewModel, false);

                proposalViewModel = proposeNewTimeViewModelFactory(dataViewModel);
            }
            else
            {
                this.logger.LogError($"Attempted to propose new time for an event without an organizer! Event ID: {calendarEvent.ComponentIdentifier}; Folder: {calendarEvent.FolderId} Event Name: {calendarEvent.Summary}");
            }

            return proposalViewModel;
        }

        /// <summary>
        /// A null id yields the local zone; any other id is converted by GetWindowsTimeZoneFromId
        /// into a TimeZoneInfo.
        /// </summary>
        private TimeZoneInfo AssureIanaTimeZone(string ianaTimeZone)
        {
            if (ianaTimeZone == null)
                return TimeZoneInfo.Local;

            return ianaTimeZone.GetWindowsTimeZoneFromId();
        }

        /// <summary>
        /// Rounds minutes up to the next quarter hour and drops seconds; zero minutes stay as they
        /// are. Example: 10:07 gives 7/15=0, so (0+1)*15=15 and 10:15. 10:15 gives 1, so 30 and
        /// 10:30. 10:50 gives 3, so 60 and 11:00.
        /// </summary>
        private TimeSpan RoundTime(TimeSpan timeOfDay)
        {
            var roundedMinutes = timeOfDay.Minutes == 0
                ? 0
                : (timeOfDay.Minutes / 15 + 1) * 15;
            return new TimeSpan(0, timeOfDay.Hours, 0, 0).Add(TimeSpan.FromMinutes(roundedMinutes));
        }

        /// <summary>
        /// Rereads the setting only when its property name is among the changed ones; changes to
        /// any other calendar setting are ignored.
        /// </summary>
        private void CalendarSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            if (propertyNames.Any(p => p == nameof(ICalendarSettings.DefaultEventDurationTicks)))
            {
                this.defaultEventDurationTicks = this.applicationSettingsRepository.Read<ICalendarSettings>().DefaultEventDurationTicks;
            }
        }
    }
}
