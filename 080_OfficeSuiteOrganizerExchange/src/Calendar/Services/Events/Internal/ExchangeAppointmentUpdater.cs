/*
 * Copies a locally stored calendar event onto an Exchange appointment through the EWS managed API.
 * When the current account is a non-organizing attendee, Update first may send or save a meeting
 * response and continue with the appointment that response returns, or bind the appointment again
 * from the server. It then copies times, time zones, recurrence, text fields, importance,
 * categories, attendees, sensitivity, free/busy status, reminder and iCal UID. Each value is
 * assigned only when the appointment's value is missing or differs. Small mapping helpers
 * translate local enums and numbers into Exchange values; Update assigns properties but does not
 * itself save the appointment.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Exchange.Helpers;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using Attendee = Microsoft.Exchange.WebServices.Data.Attendee;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Storage.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
    internal class ExchangeAppointmentUpdater : IExchangeAppointmentUpdater
    {
        /// <summary>
        /// Decides which attendees count as the same person when the attendee lists are reconciled
        /// in UpdateAttendees. Two attendees are equal only when Id, Address and Name all match;
        /// the hash uses the first non-null of Address, Id text or Name, so attendees that are
        /// equal always hash alike.
        /// </summary>
        private class AttendeeEqualityComparer : IEqualityComparer<Attendee>
        {
            public static AttendeeEqualityComparer Instance = new();

            public bool Equals(Attendee x, Attendee y)
            {
                return (Equals(x.Id, y.Id)
                        && Equals(x.Address, y.Address)
                        && Equals(x.Name, y.Name));
            }

            public int GetHashCode(Attendee obj)
            {
                return (obj.Address ?? obj.Id?.ToString() ?? obj.Name ?? "").GetHashCode();
            }
        }

        /// <summary>
        /// Read once in the constructor and used to find the account's own entry among the event's
        /// attendees.
        /// </summary>
        private readonly string accountEmailAddress;
        private readonly ExchangeService exchangeService;
        /// <summary>
        /// Used by CompareRecurrences to decide whether the appointment's recurrence must be
        /// replaced.
        /// </summary>
        private readonly IEqualityComparer<Recurrence> recurrenceComparer;
        private readonly ILogger logger;

        public ExchangeAppointmentUpdater(
            IAccountEmailAddressService emailAddressService,
            ExchangeService exchangeService,
            IEqualityComparer<Recurrence> recurrenceComparer,
            ILogger logger
        )
        {
            accountEmailAddress = emailAddressService.GetCurrentAccountEmailAddress();
            this.exchangeService = exchangeService;
            this.recurrenceComparer = recurrenceComparer;
            this.logger = logger;
        }

        /// <summary>
        /// The occurrence number and root are used only for an overridden occurrence of a recurring
        /// series: to bind that occurrence when no appointment is available, and to adjust the end
        /// date when comparing recurrences.
        /// </summary>
        public void Update(Appointment appointment, CalendarEvent calendarEvent, int occurentNumber, Recurrence recurrence, CalendarEvent? root)
        {
            // check for any calendar attendee changes
            var attendee = calendarEvent.Attendees.FirstOrDefault(a => a.EmailEquals(accountEmailAddress));
            // Responses are only sent when the account is an invitee; the organizer's own changes
            // go straight onto the appointment below.
            if (attendee is not null && attendee.RoleEnum != CalendarAttendeeRole.OrganizingAttendee)
            {
                bool isChanged = false;
                // For all-day events the stored StartDate and EndDate are tick values treated as
                // local midnight and converted to UTC before comparing; a new timed appointment is
                // never counted as changed.
                if (appointment.TryGetProperty(AppointmentSchema.IsAllDayEvent, out bool isAllDay) && isAllDay)
                {
                    var startDate = TimeZoneInfo.ConvertTimeToUtc(new DateTime(calendarEvent.StartDate, DateTimeKind.Local), TimeZoneInfo.Local);
                    var endDate = TimeZoneInfo.ConvertTimeToUtc(new DateTime(calendarEvent.EndDate, DateTimeKind.Local), TimeZoneInfo.Local);
                    isChanged = startDate != appointment.Start || endDate != appointment.End;
                } else if (!appointment.IsNew)
                {
                    isChanged = appointment.Start != calendarEvent.StartDateTime || appointment.End != calendarEvent.EndDateTime;
                }

                bool dateChange = false;

                // Only non-recurring events turn a time change into a new response with proposed
                // times; recurring series skip this.
                if ((calendarEvent.RecurrenceType != EventRecurrenceType.Recurring) && isChanged)
                    dateChange = true;

                CalendarResponseMessage<MeetingResponse>? responseMessage = null;
                // A response is created when the appointment is new, when the server's recorded
                // response differs from the local status, or when the dates changed. Any other
                // participation status creates no response.
                switch (attendee.ParticipationStatusEnum)
                {
                    case ParticipationStatus.Accepted:
                        if (appointment.IsNew || appointment.MyResponseType != MeetingResponseType.Accept || dateChange)
                        {
                            responseMessage = appointment.CreateAcceptMessage(false);
                        }
                        break;
                    case ParticipationStatus.Tentative:
                        if (appointment.IsNew || appointment.MyResponseType != MeetingResponseType.Tentative || dateChange)
                        {
                            responseMessage = appointment.CreateAcceptMessage(true);
                        }
                        break;
                    case ParticipationStatus.Declined:
                        if (appointment.IsNew || appointment.MyResponseType != MeetingResponseType.Decline || dateChange)
                        {
                            responseMessage = appointment.CreateDeclineMessage();
                        }
                        break;
                }

                // The proposed times carry the locally edited start and end back to the organizer,
                // using the same local-midnight conversion for all-day events.
                if (responseMessage is not null && dateChange)
                {
                    if (calendarEvent.IsAllDay)
                    {
                        var proposeStart = TimeZoneInfo.ConvertTimeToUtc(new DateTime(calendarEvent.StartDate, DateTimeKind.Local), TimeZoneInfo.Local);
                        var proposeEnd = TimeZoneInfo.ConvertTimeToUtc(new DateTime(calendarEvent.EndDate, DateTimeKind.Local), TimeZoneInfo.Local);

                        responseMessage.ProposedStart = proposeStart;
                        responseMessage.ProposedEnd = proposeEnd;
                    }
                    else
                    {
                        responseMessage.ProposedStart = calendarEvent.StartDateTime;
                        responseMessage.ProposedEnd = calendarEvent.EndDateTime;
                    }
                }

                if (responseMessage is not null)
                {
                    // The attendee's SendEmail flag chooses between mailing the response with a
                    // saved copy and only saving it; in both cases the appointment returned with
                    // the response replaces the one passed in.
                    if (attendee.SyncFlag.HasFlag(SyncFlag.SendEmail))
                    {
                        appointment = responseMessage.SendAndSaveCopy(CancellationToken.None).Appointment;
                    } else
                    {
                        appointment = responseMessage.Save(CancellationToken.None).Appointment;
                    }
                }

                // When no appointment is available here, it is bound again from the server. An
                // overridden occurrence of a recurring root is bound by the root's remote id and
                // the occurrence number; any other event is bound by its own remote id.
                if (appointment is null)
                {
                    if (calendarEvent.RecurrenceType == EventRecurrenceType.Overridden && root is not null && root.RecurrenceType == EventRecurrenceType.Recurring)
                    {
                        appointment = Appointment.BindToOccurrence(exchangeService, new ItemId(root.RemoteId), occurentNumber, ExchangeHelper.CalendarAppointmentPropertySet, CancellationToken.None);
                    } 
                    else if (calendarEvent.RemoteId is not null)
                    {
                        appointment = Appointment.Bind(exchangeService, new ItemId(calendarEvent.RemoteId), ExchangeHelper.CalendarAppointmentPropertySet, CancellationToken.None);
                    }
                }
            }

            // From here on each property is compared with the value read from the appointment and
            // assigned only on a difference or when it was not loaded, so unchanged values are not
            // marked as modified.
            if (!appointment.TryGetProperty(AppointmentSchema.IsAllDayEvent, out bool allDay) || allDay != calendarEvent.IsAllDay)
            {
                appointment.IsAllDayEvent = calendarEvent.IsAllDay;
            }

            // All-day events are pinned to the local time zone, and their start and end are local
            // midnights of the stored dates converted to UTC.
            if (calendarEvent.IsAllDay)
            {
                if (!appointment.TryGetProperty(AppointmentSchema.StartTimeZone, out TimeZoneInfo startTimezone) || startTimezone != TimeZoneInfo.Local)
                {
                    appointment.StartTimeZone = TimeZoneInfo.Local;
                }

                if (!appointment.TryGetProperty(AppointmentSchema.EndTimeZone, out TimeZoneInfo endTimezone) || endTimezone != TimeZoneInfo.Local)
                {
                    appointment.EndTimeZone = TimeZoneInfo.Local;
                }

                var startDate = TimeZoneInfo.ConvertTimeToUtc(new DateTime(calendarEvent.StartDate, DateTimeKind.Local), TimeZoneInfo.Local);
                var endDate = TimeZoneInfo.ConvertTimeToUtc(new DateTime(calendarEvent.EndDate, DateTimeKind.Local), TimeZoneInfo.Local);

                if (!appointment.TryGetProperty(AppointmentSchema.Start, out DateTime dateStart) || dateStart != startDate)
                {
                    appointment.Start = startDate;
                }

                if (!appointment.TryGetProperty(AppointmentSchema.End, out DateTime dateEnd) || dateEnd != endDate)
                {
                    appointment.End = endDate;
                }
            }
            else
            {
                // A missing start zone is compared as UTC. When the event's zone id differs, it is
                // mapped to a Windows time zone, and the appointment gets null if the lookup
                // fails.
                if (!appointment.TryGetProperty(AppointmentSchema.StartTimeZone, out TimeZoneInfo startTimezone) || (startTimezone ?? TimeZoneInfo.Utc).Id != calendarEvent.StartDateTimeZoneId)
                {
                    TimeZoneInfo? windowsStartTimeZone = default;
                    if (OfficeSuite.Organizer.Core.DateTimeExtensions.TryGetWindowsTimeZoneFromId(calendarEvent.StartDateTimeZoneId, out var startZone)) windowsStartTimeZone = startZone;
                    appointment.StartTimeZone = windowsStartTimeZone;
                }

                if (!appointment.TryGetProperty(AppointmentSchema.EndTimeZone, out TimeZoneInfo endTimezone) || (endTimezone ?? TimeZoneInfo.Utc).Id != calendarEvent.EndDateTimeZoneId)
                {
                    TimeZoneInfo? windowsEndTimeZone = default;
                    if (OfficeSuite.Organizer.Core.DateTimeExtensions.TryGetWindowsTimeZoneFromId(calendarEvent.EndDateTimeZoneId, out var endZone)) windowsEndTimeZone = endZone;
                    appointment.EndTimeZone = windowsEndTimeZone;
                }

                if (!appointment.TryGetProperty(AppointmentSchema.Start, out DateTime start) || start != calendarEvent.StartDateTime)
                {
                    appointment.Start = calendarEvent.StartDateTime;
                }

                if (!appointment.TryGetProperty(AppointmentSchema.End, out DateTime end) || end != calendarEvent.EndDateTime)
                {
                    appointment.End = calendarEvent.EndDateTime;
                }
            }

            // A recurring event gets the given recurrence when the appointment has none or
            // CompareRecurrences reports a difference. Any other event has its recurrence cleared
            // when the property was not loaded or holds a pattern.
            bool recurrenceExists = appointment.TryGetProperty(AppointmentSchema.Recurrence, out Recurrence? appointmentRecurrence);
            if (calendarEvent.RecurrenceType == EventRecurrenceType.Recurring)
            {
                if (!recurrenceExists || !CompareRecurrences(recurrence, appointmentRecurrence, root!))
                {
                    appointment.Recurrence = recurrence;
                }
            }
            else if (!recurrenceExists || appointmentRecurrence is not null)
            {
                appointment.Recurrence = null;
            }

            if (!appointment.TryGetProperty(ItemSchema.Subject, out string? subject) || subject != calendarEvent.Summary)
            {
                appointment.Subject = calendarEvent.Summary;
            }

            // The description is always written as an HTML body; a missing body counts as a
            // difference.
            if (!appointment.TryGetProperty(ItemSchema.Body, out MessageBody? body) || body is null || body.Text != calendarEvent.Description)
            {
                appointment.Body = new MessageBody(BodyType.HTML, calendarEvent.Description);
            }

            if (!appointment.TryGetProperty(AppointmentSchema.Location, out string? location) || location != calendarEvent.Location)
            {
                appointment.Location = calendarEvent.Location;
            }

            var importance = PriorityToImportance(calendarEvent.Priority);
            if (!appointment.TryGetProperty(ItemSchema.Importance, out Importance _importance) || _importance != importance)
            {
                appointment.Importance = importance;
            }

            // The comparison follows element order, so the same categories in another order still
            // cause an assignment.
            var categories = (SingleColumnStringCollection)calendarEvent.Categories;
            if (!appointment.TryGetProperty(ItemSchema.Categories, out StringList? _categories)
                || !categories.SequenceEqual(_categories))
            {
                appointment.Categories = new(categories);
            }

            var resources = new List<Attendee>();
            var optionalAttendees = new List<Attendee>();
            var requiredAttendees = new List<Attendee>();

            // Attendees flagged for deletion are left out, so UpdateAttendees removes them from
            // the appointment. Resource and room types go to Resources, the required role goes to
            // RequiredAttendees, and every other role goes to OptionalAttendees.
            foreach (var calendarEventAttendee in calendarEvent.Attendees.Where(x => !x.SyncFlag.HasFlag(SyncFlag.Delete)))
            {
                var exchangeAttendee = ToExchangeAttendee(calendarEventAttendee);
                if (exchangeAttendee is not null)
                {
                    if (calendarEventAttendee.TypeEnum == CalendarAttendeeType.Resource || calendarEventAttendee.TypeEnum == CalendarAttendeeType.Room)
                    {
                        resources.Add(exchangeAttendee);
                    }
                    else if (calendarEventAttendee.RoleEnum == CalendarAttendeeRole.RequiredAttendee)
                    {
                        requiredAttendees.Add(exchangeAttendee);
                    }
                    else
                    {
                        optionalAttendees.Add(exchangeAttendee);
                    }
                }
            }

            UpdateAttendees(appointment.Resources, resources);
            UpdateAttendees(appointment.OptionalAttendees, optionalAttendees);
            UpdateAttendees(appointment.RequiredAttendees, requiredAttendees);

            var sensitivity = ScheduleTypeToSensitivity(calendarEvent.ScheduleType);
            if (!appointment.TryGetProperty(ItemSchema.Sensitivity, out Sensitivity _sensitivity) || _sensitivity != sensitivity)
            {
                appointment.Sensitivity = sensitivity;
            }

            var busyStatus = EventTransparencyToBusyStatus(calendarEvent.Transparency);
            if (!appointment.TryGetProperty(AppointmentSchema.LegacyFreeBusyStatus, out LegacyFreeBusyStatus _busyStatus) || _busyStatus != busyStatus)
            {
                appointment.LegacyFreeBusyStatus = busyStatus;
            }

            // Only the first reminder not flagged for deletion is used; with none, the
            // appointment's reminder is switched off.
            var reminder = calendarEvent.Reminders.FirstOrDefault(x => !x.SyncFlag.HasFlag(SyncFlag.Delete));
            if (reminder is not null)
            {
                if (!appointment.TryGetProperty(ItemSchema.IsReminderSet, out bool isReminderSet) || !isReminderSet)
                {
                    appointment.IsReminderSet = true;
                }

                if (reminder.TriggerDuration is not null)
                {
                    // TriggerDuration is in seconds and negative for a reminder before the start,
                    // so it is negated: -900 becomes 15 minutes before start. Fractions of a
                    // minute are truncated.
                    var minutes = (int)TimeSpan.FromSeconds(-reminder.TriggerDuration.Value).TotalMinutes;
                    if (!appointment.TryGetProperty(ItemSchema.ReminderMinutesBeforeStart, out int _minutes) || _minutes != minutes)
                    {
                        appointment.ReminderMinutesBeforeStart = minutes;
                    }
                }
                else if (reminder.TriggerDate is not null)
                {
                    // An absolute trigger becomes its distance before the start, e.g. start 10:00
                    // and trigger 09:30 give 30 minutes. A reminder with neither trigger only
                    // turns the reminder on.
                    var minutes = (int)(calendarEvent.StartDateTime - reminder.TriggerDateTime!.Value).TotalMinutes;
                    if (!appointment.TryGetProperty(ItemSchema.ReminderMinutesBeforeStart, out int _minutes) || _minutes != minutes)
                    {
                        appointment.ReminderMinutesBeforeStart = minutes;
                    }
                }
            }
            else
            {
                if (!appointment.TryGetProperty(ItemSchema.IsReminderSet, out bool isReminderSet) || isReminderSet)
                {
                    appointment.IsReminderSet = false;
                }
            }

            // The iCal UID is written for series, single events and events without a root;
            // overridden occurrences that have a root keep the UID already on the appointment.
            if (calendarEvent.RecurrenceType == EventRecurrenceType.Recurring ||
                calendarEvent.RecurrenceType == EventRecurrenceType.Single ||
                root is null)
            {
                //handle the ICalUid in this case
                if (!appointment.TryGetProperty(AppointmentSchema.ICalUid, out string? uid) || uid != calendarEvent.ComponentIdentifier)
                {
                    appointment.ICalUid = calendarEvent.ComponentIdentifier;
                }
            }
        }

        /// <summary>
        /// Reconciles one attendee collection in place using AttendeeEqualityComparer. Entries
        /// missing from the wanted list are removed first, then wanted entries not yet present are
        /// added, and matching entries are left untouched.
        /// </summary>
        protected void UpdateAttendees(AttendeeCollection appointmentAttendees, IEnumerable<Attendee> calendarEventAttendees)
        {
            // ToArray takes a snapshot of the differences so the collection is not changed while
            // Except is still enumerating it.
            foreach (var appointmentAttendeeToDelete in appointmentAttendees.Except(calendarEventAttendees, AttendeeEqualityComparer.Instance).ToArray())
            {
                appointmentAttendees.Remove(appointmentAttendeeToDelete);
            }

            foreach (var calendarEventAttendeeToAdd in calendarEventAttendees.Except(appointmentAttendees, AttendeeEqualityComparer.Instance).ToArray())
            {
                appointmentAttendees.Add(calendarEventAttendeeToAdd);
            }
        }

        /// <summary>
        /// Builds an Exchange attendee from the display name and the email from GetEmail; no Id is
        /// set, which affects matching in AttendeeEqualityComparer.
        /// </summary>
        private Attendee? ToExchangeAttendee(CalendarAttendee attendee)
        {
            return new Attendee(attendee.DisplayName, attendee.GetEmail());
        }

        /// <summary>
        /// Public, Confidential and Private map to Normal, Confidential and Private; any other
        /// value returns the default of the Sensitivity enum.
        /// </summary>
        protected static Sensitivity ScheduleTypeToSensitivity(EventScheduleType scheduleType)
        {
            switch (scheduleType)
            {
                case EventScheduleType.Public:
                    return Sensitivity.Normal;
                case EventScheduleType.Confidential:
                    return Sensitivity.Confidential;
                case EventScheduleType.Private:
                    return Sensitivity.Private;
            }

            return default;
        }

        /// <summary>
        /// Free for Transparent, OOF for OutOfOffice, NoData for None, Busy for Opaque and
        /// Tentative for Tentative; any other value falls through to WorkingElsewhere.
        /// </summary>
        private LegacyFreeBusyStatus EventTransparencyToBusyStatus(EventTransparency transparency)
        {
            if (transparency == EventTransparency.Transparent)
            {
                return LegacyFreeBusyStatus.Free;
            }

            if (transparency == EventTransparency.OutOfOffice)
            {
                return LegacyFreeBusyStatus.OOF;
            }

            if (transparency == EventTransparency.None)
            {
                return LegacyFreeBusyStatus.NoData;
            }

            if (transparency == EventTransparency.Opaque)
            {
                return LegacyFreeBusyStatus.Busy;
            }

            if (transparency == EventTransparency.Tentative)
            {
                return LegacyFreeBusyStatus.Tentative;
            }

            return LegacyFreeBusyStatus.WorkingElsewhere;
        }

        /// <summary>
        /// Priority 1 to 4 gives High and anything above 5 gives Low. 5, 0 and negative values stay
        /// Normal: 3 gives High, 5 gives Normal, 9 gives Low.
        /// </summary>
        private Importance PriorityToImportance(int priority)
        {
            Importance importance = Importance.Normal;
            if (priority > 0 && priority < 5)
            {
                importance = Importance.High;
            }
            else if (priority > 5)
            {
                importance = Importance.Low;
            }

            return importance;
        }

        /// <summary>
        /// Compares the local recurrence with the one read from the appointment through the
        /// injected comparer. For a timed root with a non-zero Until, the local end date is swapped
        /// for the date part of Until in the root's start zone, converted back to UTC. The original
        /// end date is restored after the comparison, so the caller's recurrence is unchanged.
        /// </summary>
        private bool CompareRecurrences(Recurrence recurrence, Recurrence appointmentRecurrence, CalendarEvent root)
        {
            // Despite its name, this holds the local recurrence's own end date so it can be put
            // back after the comparison.
            DateTime? appointmentEndDate = default;
            if (root.Until != 0 && !root.IsAllDay)
            {
                appointmentEndDate = recurrence.EndDate;
                // Example: an Until that falls at 23:00 in the start zone is cut to that day's
                // 00:00 in the start zone, then converted to UTC for the comparison.
                var date = root.UntilDateTime.FromUtc(root.StartDateTimeZoneId);
                recurrence.EndDate = date.Date.ToUtc(root.StartDateTimeZoneId);
            }

            var result = recurrenceComparer.Equals(recurrence, appointmentRecurrence);
            if (appointmentEndDate.HasValue)
            {
                recurrence.EndDate = appointmentEndDate.Value;
            }

            return result;
        }
    }
}
