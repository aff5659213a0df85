/*
 * Holds one CalendarEvent together with the saver it was created with, and writes editor changes
 * onto that event object in place. ApplyState copies the title, times and zones, show-as,
 * location, online meeting details, recurrence (only when flagged as changed), attendees and
 * reminders onto the event. SaveState then passes the same event to the saver; ApplyState has to
 * run first for the edits to be part of what is saved. The factory in this document creates one
 * instance for each event it opens in the editor.
 */
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Domain.Adapters.ToStorage;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Extensions;

using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Extensions;


namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class AppointmentViewModelStateService : IAppointmentViewModelStateService
    {
        private readonly RecurrenceHelper recurrenceHelper;
        private readonly CalendarEvent calendarEvent;
        private readonly ICalendarEventStateSaver calendarEventStateSaver;

        public AppointmentViewModelStateService(RecurrenceHelper recurrenceHelper,
            CalendarEvent calendarEvent,
            ICalendarEventStateSaver calendarEventStateSaver)
        {
            this.recurrenceHelper = recurrenceHelper;
            this.calendarEvent = calendarEvent;
            this.calendarEventStateSaver = calendarEventStateSaver;
        }

        public void ApplyState(AppointmentGeneralViewModel generalViewModel, bool hasRecurrenceChanges,
            AppointmentRecurrenceViewModel recurrenceViewModel,
            IReadOnlyList<AppointmentInviteeViewModel> invitees, IReadOnlyList<AppointmentReminderViewModel> reminders,
            bool isRescheduling)
        {
            // Set before the time check below, so the title is applied even when the method
            // returns early.
            this.calendarEvent.Summary = generalViewModel.Title;

            var timeViewModel = generalViewModel.TimeViewModel;
            // If any of the four date and time parts is missing, only the title is written; times,
            // recurrence, attendees, reminders and all other fields are left as they were.
            if (!timeViewModel.StartDate.HasValue || !timeViewModel.EndDate.HasValue || !timeViewModel.StartTime.HasValue || !timeViewModel.EndTime.HasValue)
            {
                return;
            }

            var timeViewModelData = timeViewModel.GetTimeViewModelDataUtc();
            this.calendarEvent.StartDate = timeViewModelData.StartUtc;
            this.calendarEvent.EndDate = timeViewModelData.EndUtc;

            // All-day events carry no zone ids for either start or end.
            if (timeViewModelData.IsAllDay)
            {
                this.calendarEvent.StartDateTimeZoneId = null;
                this.calendarEvent.EndDateTimeZoneId = null;
            }
            else
            {
                // The stored id is replaced only when there is none or when the new id matches
                // neither the stored id nor its Windows equivalent. A stored Europe/Berlin is
                // therefore kept when the picker returns W. Europe Standard Time for the same
                // zone.
                if (this.calendarEvent.StartDateTimeZoneId == null || (
                    timeViewModelData.StartTimeZoneId != this.calendarEvent.StartDateTimeZoneId &&
                    timeViewModelData.StartTimeZoneId != this.calendarEvent.StartDateTimeZoneId.GetWindowsTimeZoneFromId().Id))
                {
                    this.calendarEvent.StartDateTimeZoneId = timeViewModelData.StartTimeZoneId;
                }

                if (this.calendarEvent.EndDateTimeZoneId == null || (
                    timeViewModelData.EndTimeZoneId != this.calendarEvent.EndDateTimeZoneId &&
                    timeViewModelData.EndTimeZoneId != this.calendarEvent.EndDateTimeZoneId.GetWindowsTimeZoneFromId().Id))
                {
                    this.calendarEvent.EndDateTimeZoneId = timeViewModelData.EndTimeZoneId;
                }
            }

            var transparency = generalViewModel.ShowAs.EnumValue.GetTransparency();
            this.calendarEvent.Transparency = transparency;
            // Both the current and the intended transparency are set to the chosen show-as value.
            this.calendarEvent.IntendedTransparency = transparency;

            this.calendarEvent.Location = generalViewModel.Location;
            this.calendarEvent.Description = generalViewModel.Description;
            this.calendarEvent.FolderId = generalViewModel.CurrentCalendar.FolderId;
            this.calendarEvent.Priority = generalViewModel.Priority;
            this.calendarEvent.OnlineMeetingJoinUrl = generalViewModel.OnlineMeetingUrl;
            this.calendarEvent.OnlineMeetingProperties = generalViewModel.OnlineMeetingProperties;
            this.calendarEvent.OnlineMeetingUpdateUrl = generalViewModel.OnlineMeetingUpdateUrl;
            this.calendarEvent.OnlineMeetingConfLink = generalViewModel.OnlineMeetingConfLink;

            // Without this flag, the event's recurrence pattern, type and duration are left
            // untouched.
            if (hasRecurrenceChanges)
            {
                var startTime = timeViewModel.StartDate!.Value;
                var startDateTime = timeViewModel.StartTime!.Value;
                var expandedStartTime = DateTime.SpecifyKind(startTime.Add(startDateTime), DateTimeKind.Unspecified);
                var expandedStartTimeInEventTimeZone = expandedStartTime.ToLocal(timeViewModel.StartTimeZone.Id);

                var recurrencePattern = this.recurrenceHelper.GetRecurrencePattern(
                    timeViewModel,
                    recurrenceViewModel);

                // Removing recurrence sets Duration to 0, and a Recurring event becomes Single.
                // Any other recurrence makes the event type Recurring, with Duration taken
                // as End minus Start using the dates just written.
                if (recurrenceViewModel.RecurrenceType.EnumValue == AppointmentRecurrenceType.Never)
                {

                    calendarEvent.Duration = 0;
                    if (calendarEvent.RecurrenceType == EventRecurrenceType.Recurring)
                    {
                        calendarEvent.RecurrenceType = EventRecurrenceType.Single;
                    }
                }
                else
                {
                    calendarEvent.Duration = calendarEvent.EndDate - calendarEvent.StartDate;
                    calendarEvent.RecurrenceType = EventRecurrenceType.Recurring;
                }

                // Applied after the type and duration are set, using a pattern built from the time
                // and recurrence view models.
                this.calendarEvent.ApplyRecurrencePattern(recurrencePattern);
            }

            // Rebuilt from the invitees in list order, with AttendeeOrder set to the index.
            // Delegation fields are reset to empty, and SentBy and SchedulingStatus to null, so
            // values held by earlier attendees are not carried over.
            var attendees = new List<CalendarAttendee>();
            if (invitees.Count > 0)
            {
                for (int i = 0; i < invitees.Count; i++)
                {
                    var invitee = invitees[i];
                    var attendeeModel = new CalendarAttendee
                    {
                        DisplayName = invitee.DisplayName,
                        Address = invitee.EmailAddress.Address.FilterEmail(),
                        ParticipationStatusEnum = invitee.State.ToParticipationStatus(),
                        RoleEnum = invitee.Role,
                        Rsvp = invitee.RequiresResponse,

                        DelegatedTo = string.Empty,
                        DelegatedFrom = string.Empty,
                        SentBy = null,
                        SchedulingStatus = null,
                        SchedulerTypeEnum = OfficeSuite.Calendar.Domain.AgentSchedulerType.None,
                        AttendeeOrder = i
                    };

                    attendees.Add(attendeeModel);
                }
            }

            // Replaces the whole list, including attendees flagged Removed; an empty invitee list
            // leaves the event with no attendees.
            this.calendarEvent.Attendees.Clear();
            this.calendarEvent.Attendees.AddRange(attendees);

            // Lazy: each reminder is converted using the all-day flag when AddRange enumerates it
            // after the Clear below.
            var reminderModels = reminders.Select(x => x.ToReminderModel(generalViewModel.TimeViewModel.IsAllDay));
            this.calendarEvent.Reminders.Clear();
            this.calendarEvent.Reminders.AddRange(reminderModels);

            if (isRescheduling)
            {
                // The flag is ORed in, and this method never clears it, so it stays set on this
                // event once any apply passes isRescheduling.
                this.calendarEvent.SyncFlag |= SyncFlag.Rescheduled;
            }
        }

        /// <summary>
        /// Saves the event as it stands; it does not call ApplyState itself.
        /// </summary>
        public void SaveState(Account account, SendEmailOptions sendEmailOptions)
        {
            this.calendarEventStateSaver.SaveState(account, this.calendarEvent, sendEmailOptions);
        }
    }
}
