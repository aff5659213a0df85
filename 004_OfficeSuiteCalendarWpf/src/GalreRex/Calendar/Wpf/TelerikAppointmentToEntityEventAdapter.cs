/*
 * Builds a storage calendar event from a ScheduleView appointment, copying identifiers, text,
 * times, attendees and reminders in the constructor. All-day appointments keep their raw start and
 * true-end ticks with no time zone. Timed ones are converted from local time to UTC ticks and
 * tagged with the appointment's IANA zones, or with the machine's local zone mapped to an IANA ID.
 * Attendee addresses get a mailto prefix and invitee states become participation statuses. A null
 * invitee or reminder list becomes an empty array.
 */
using System;
using System.Linq;
using GalreRex.Calendar.Domain;
using GalreRex.Calendar.Storage.Entities;
using GalreRex.Calendar.Wpf.Models;
using GalreRex.Calendar.Wpf.ViewModels;
using Telerik.Windows.Controls.ScheduleView;

namespace GalreRex.Calendar.Wpf
{
    class TelerikAppointmentToEntityEventAdapter : CalendarEvent
    {
        #region Fields

        private readonly CalendarAppointment calendarAppointment;

        #endregion

        #region Constructors

        internal TelerikAppointmentToEntityEventAdapter(CalendarAppointment calendarAppointment, int folderId)
        {
            this.calendarAppointment = calendarAppointment;          

            ComponentIdentifier = calendarAppointment.ComponentIdentifier;
            UniqueIdentifier = calendarAppointment.ProtocolIdentifier;
            Id = calendarAppointment.DatabaseIdentifier;
            FolderId = folderId;
            Summary = calendarAppointment.Subject;
            Description = calendarAppointment.Body;
            Location = calendarAppointment.Location;

            if (calendarAppointment.IsAllDayEvent)
            {
                // All day events do not have a time zone
                StartDateTimeZoneId = null;
                EndDateTimeZoneId = null;

                StartDate = calendarAppointment.Start.Ticks;
                // The end comes from TrueEndDateTime here, while the timed branch below uses End.
                EndDate = calendarAppointment.TrueEndDateTime.Ticks;
            }
            else
            {
                // Start and end are stored as UTC ticks. Each zone ID falls back on its own to the
                // local Windows zone translated to IANA when the appointment gives none.
                StartDate = calendarAppointment.Start.FromLocalToUtcTimeZone().Ticks;
                EndDate = calendarAppointment.End.FromLocalToUtcTimeZone().Ticks;
                StartDateTimeZoneId = calendarAppointment.IanaStartTimeZone ?? TimeZoneInfo.Local.Id.GetIanaTimeZoneFromWindowsTimeZoneId(); 
                EndDateTimeZoneId = calendarAppointment.IanaEndTimeZone ?? TimeZoneInfo.Local.Id.GetIanaTimeZoneFromWindowsTimeZoneId();
            }

            // Every attendee is marked Rsvp true whatever its invitee state.
            Attendees = calendarAppointment.Invitees?
                .Select(x => new CalendarAttendee
                {
                    Address = FilterEmail(x.EmailAddress),
                    Rsvp = true,
                    ParticipationStatusEnum = InviteeStateTypeToParticipationStatus(x.State)                    
                }).ToArray() ?? new CalendarAttendee[] { };

            // Each reminder keeps its ID and offset and always becomes a DISPLAY action with an
            // empty description.
            Reminders = calendarAppointment.Reminders?
                .Select(x => new CalendarReminder
                {
                    Id = x.ReminderId,
                    TriggerDurationTimeSpan = x.Offset,
                    Action = "DISPLAY",
                    Description = string.Empty
                }).ToArray() ?? new CalendarReminder[] { };
        }

        #endregion

        #region Private Functions

        private ParticipationStatus InviteeStateTypeToParticipationStatus(Enums.AppointmentInviteeStateType state)
        {
            switch (state)
            {
                case Enums.AppointmentInviteeStateType.Accepted:
                    return ParticipationStatus.Accepted;
                case Enums.AppointmentInviteeStateType.Declined:
                    return ParticipationStatus.Declined;
                case Enums.AppointmentInviteeStateType.Tentative:
                    return ParticipationStatus.Tentative;
                // Any state other than the three above maps to NeedsAction.
                default:
                    return ParticipationStatus.NeedsAction;
            }
        }

        /// <summary>
        /// The prefix check ignores case. For example, "bob@host" becomes "mailto:bob@host", while
        /// "MAILTO:bob@host" is kept unchanged. A null address is returned as null.
        /// </summary>
        string FilterEmail(string email)
        {
            if (email != null && !email.ToLower().StartsWith("mailto:"))
            {
                return $"mailto:{email}";
            }
            return email;
        }

        #endregion
    }
}
