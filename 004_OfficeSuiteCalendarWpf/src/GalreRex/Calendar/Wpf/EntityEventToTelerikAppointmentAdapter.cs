/*
 * Presents a stored CalendarEvent to the Telerik schedule view through ITelerikAppointmentData.
 * Most properties read straight through to the event, while Invitees and Reminders project its
 * attendees and reminders into new model arrays on every read. The two IANA zone ids decide
 * whether start and end are passed through FromUtcToLocalTimeZone. A root adapter takes them from
 * its own event, and adapters built from that root for other events reuse the root's ids instead
 * of their own.
 */
using System;
using GalreRex.Organizer.Common.Storage;
using GalreRex.Calendar.Domain;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Calendar.Storage.Entities;
using System.Linq;
using GalreRex.Calendar.Wpf.Models;
using GalreRex.Calendar.Wpf.Enums;
using Telerik.Windows.Controls.ScheduleView;

namespace GalreRex.Calendar.Wpf
{
    public class EntityEventToTelerikAppointmentAdapter : ITelerikAppointmentData
    {
        private readonly CalendarEvent calendarEvent;
        private string ianaStartDateTimeZoneId;
        private string ianaEndDateTimeZoneId;

        /// <summary>
        /// Root form: the zone ids come from the wrapped event itself. Being protected, it is
        /// reachable only from derived types.
        /// </summary>
        protected EntityEventToTelerikAppointmentAdapter (CalendarEvent calendarEvent)
        {
            this.calendarEvent = calendarEvent;
            this.ianaStartDateTimeZoneId = calendarEvent.StartDateTimeZoneId;
            this.ianaEndDateTimeZoneId = calendarEvent.EndDateTimeZoneId;
        }

        /// <summary>
        /// Copies the zone ids from root, so this event's StartDate and EndDate are converted
        /// exactly when the root's are, whatever ids this event carries.
        /// </summary>
        internal EntityEventToTelerikAppointmentAdapter (CalendarEvent calendarEvent, EntityEventToTelerikAppointmentAdapter root)
        {
            this.calendarEvent = calendarEvent;
            this.ianaStartDateTimeZoneId = root.IanaStartTimeZone;
            this.ianaEndDateTimeZoneId = root.IanaEndTimeZone;
        }

        public string ComponentIdentifier => this.calendarEvent.ComponentIdentifier;

        public System.DateTime StartDate
        {
            get
            {
                // A non-null start zone id sends the stored start through FromUtcToLocalTimeZone;
                // a null id returns the stored value unchanged.
                if (this.ianaStartDateTimeZoneId != null)
                {
                    return this.calendarEvent.StartDateTime.FromUtcToLocalTimeZone();
                }
                else
                {
                    return this.calendarEvent.StartDateTime;
                }
            }
        }

        public System.DateTime EndDate
        {
            get
            {
                // Same rule as StartDate, keyed on the end zone id alone, so start and end can be
                // handled differently.
                if (this.ianaEndDateTimeZoneId != null)
                {
                    return this.calendarEvent.EndDateTime.FromUtcToLocalTimeZone();
                }
                else
                {
                    return this.calendarEvent.EndDateTime;
                }
            }
        }

        public string Subject => this.calendarEvent.Summary;

        public string Body => this.calendarEvent.Description;

        public string Location => this.calendarEvent.Location;

        public bool IsAllDay => this.calendarEvent.IsAllDay;

        /// <summary>
        /// Always the machine's local zone; the IANA ids are exposed only as strings.
        /// </summary>
        public System.TimeZoneInfo StartTimeZone => System.TimeZoneInfo.Local;

        /// <summary>
        /// Returns no rule here; derived adapters can override it to supply one.
        /// </summary>
        public virtual IRecurrenceRule RecurenceRule => null;

        public string ProtocolIdentifier => this.calendarEvent.UniqueIdentifier;

        /// <summary>
        /// Built afresh on each read, so changes to the returned array do not reach the event.
        /// </summary>
        public System.Collections.Generic.ICollection<AppointmentInvitee> Invitees => this.calendarEvent.Attendees
                                                                                                                .Select(x => new AppointmentInvitee
                                                                                                                {
                                                                                                                    EmailAddress = FilterEmail(x.Address),
                                                                                                                    State = ParticipationStatusToInviteeStateType (x.ParticipationStatusEnum),
                                                                                                                })
                                                                                                                .ToArray();

        public int DatabaseIdentifier => this.calendarEvent.Id;

        public string IanaStartTimeZone => this.ianaStartDateTimeZoneId;

        public string IanaEndTimeZone => this.ianaEndDateTimeZoneId;

        /// <summary>
        /// Each reminder must carry a trigger duration, since Value is read from it; that duration
        /// becomes the offset as given.
        /// </summary>
        public System.Collections.Generic.ICollection<ReminderModel> Reminders =>
            this.calendarEvent.Reminders.Select(x => new ReminderModel {
                ReminderId = x.Id,
                Offset = x.TriggerDurationTimeSpan.Value
            }).ToArray();

        private AppointmentInviteeStateType ParticipationStatusToInviteeStateType(ParticipationStatus status)
        {
            switch (status)
            {
                case ParticipationStatus.Accepted:
                    return AppointmentInviteeStateType.Accepted;
                case ParticipationStatus.Declined:
                    return AppointmentInviteeStateType.Declined;
                case ParticipationStatus.Tentative:
                    return AppointmentInviteeStateType.Tentative;
                // Any status other than accepted, declined or tentative is reported as needing
                // action.
                default:
                    return AppointmentInviteeStateType.NeedsAction;
            }
        }

        private string FilterEmail(string email)
        {
            return email != null && email.ToLower().StartsWith("mailto:") ? email.Substring(7) : email;
        }
    }
}
