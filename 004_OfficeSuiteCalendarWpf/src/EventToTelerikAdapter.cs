/*
 * Presents one CalendarEvent as Telerik appointment data. Start and end times and the four time
 * zone ids are fixed when the adapter is built, while every other property reads the event again
 * on each access. Times are treated as UTC and turned into local time when a zone id is set, and
 * are taken as stored when none is. The first constructor handles a standalone or root event; the
 * second handles a child of a recurring root and follows the root's zones and all-day state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Enums;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf
{
    public class EventToTelerikAdapter : ITelerikAppointmentData
    {
        private readonly CalendarEvent calendarEvent;

        internal EventToTelerikAdapter(CalendarEvent calendarEvent)
        {   
            this.calendarEvent = calendarEvent;
            this.IanaStartTimeZone = calendarEvent.StartDateTimeZoneId;
            this.IanaEndTimeZone = calendarEvent.EndDateTimeZoneId;
            this.OriginalIanaStartTimeZone = calendarEvent.StartDateTimeZoneId;
            this.OriginalIanaEndTimeZone = calendarEvent.EndDateTimeZoneId;

            // Both branches store this event's own IsAllDay, which reads calendarEvent, so the
            // field assignment above must come first.
            if (calendarEvent.RecurrenceId == 0)
            {
                this.IsMasterAppointmentAllDay = this.IsAllDay;
            }
            else
            {
                this.IsMasterAppointmentAllDay = this.IsAllDay;
            }

            // A null zone id marks floating times, kept as stored; otherwise the stored value is
            // UTC and is converted to local time, and the end time follows the same rule with its
            // own zone.
            this.StartDate = IanaStartTimeZone == null ? 
                calendarEvent.StartDateTime : 
                calendarEvent.StartDateTime.FromUtcToLocalTimeZone();

            this.EndDate = IanaEndTimeZone == null ? 
                calendarEvent.EndDateTime : 
                calendarEvent.EndDateTime.FromUtcToLocalTimeZone();
        }

        /// <summary>
        /// For a child, the conversion choice follows the root's zone ids while the Original ids
        /// keep the child's own. IsMasterAppointmentAllDay reports the root's all-day state.
        /// </summary>
        internal EventToTelerikAdapter(CalendarEvent calendarEvent, EventToTelerikAdapter root)
        {
            this.calendarEvent = calendarEvent;
            this.IanaStartTimeZone = root.IanaStartTimeZone;
            this.IanaEndTimeZone = root.IanaEndTimeZone;
            this.OriginalIanaStartTimeZone = calendarEvent.StartDateTimeZoneId;
            this.OriginalIanaEndTimeZone = calendarEvent.EndDateTimeZoneId;
            this.IsMasterAppointmentAllDay = root.IsAllDay;

            // When the all-day states differ, the zone ids are ignored: a timed child of an
            // all-day root is always converted from UTC, and an all-day child of a timed root is
            // always taken as stored.
            if (root.IsAllDay && !calendarEvent.IsAllDay)
            {
                // Positions for this calendar entries changed, we need to transfer calendar entries to DeviceTimezone
                StartDate = calendarEvent.StartDateTime.FromUtcToLocalTimeZone();
                EndDate = calendarEvent.EndDateTime.FromUtcToLocalTimeZone();
            }
            else if (!root.IsAllDay && calendarEvent.IsAllDay)
            {
                // Calendar entried were wrongly positioned, we need to reposition them
                StartDate = calendarEvent.StartDateTime;
                EndDate = calendarEvent.EndDateTime;
            }
            else
            {
                this.StartDate = IanaStartTimeZone == null ?
                    calendarEvent.StartDateTime : calendarEvent.StartDateTime.FromUtcToLocalTimeZone();

                this.EndDate = IanaEndTimeZone == null ?
                    calendarEvent.EndDateTime : calendarEvent.EndDateTime.FromUtcToLocalTimeZone();
            }
        }
        
        public string ComponentIdentifier => calendarEvent.ComponentIdentifier;

        public DateTime StartDate { get; }

        public DateTime EndDate { get; }

        public string Subject => calendarEvent.Summary;

        public string Body => calendarEvent.Description;

        public AppointmentShowAsType ShowAs => calendarEvent.Transparency.GetTransparency();

        public string Location => calendarEvent.Location;

        public bool IsAllDay => calendarEvent.IsAllDay;

        /// <summary>
        /// Always the machine's local zone, which matches the conversion of StartDate and EndDate
        /// to local time.
        /// </summary>
        public TimeZoneInfo StartTimeZone => TimeZoneInfo.Local;

        /// <summary>
        /// Null here; EventDatasetToTelerikAdapter overrides it to build a rule for recurring
        /// events.
        /// </summary>
        public virtual IRecurrenceRule RecurenceRule => null;
        
        public string ProtocolIdentifier => calendarEvent.RemoteId;

        /// <summary>
        /// True when the event has at least one attendee.
        /// </summary>
        public bool IsMeeting => calendarEvent.Attendees.Any();

        public ulong DatabaseIdentifier => calendarEvent.Id;
        /// <summary>
        /// The Iana ids decide conversion and may be inherited from a root, while the Original ids
        /// always hold the wrapped event's own values.
        /// </summary>
        public string IanaStartTimeZone { get; }
        public string IanaEndTimeZone { get; }
        public string OriginalIanaStartTimeZone { get; }
        public string OriginalIanaEndTimeZone { get; }

        /// <summary>
        /// Builds a new array on each read and leaves out reminders that have no trigger duration.
        /// </summary>
        public ICollection<ReminderModel> Reminders => calendarEvent.Reminders
            .Where(x =>
                x.TriggerDurationTimeSpan.HasValue)
            .Select(x => new ReminderModel
            {
                ReminderId = x.Id,
                Offset = x.TriggerDurationTimeSpan.Value
            }).ToArray();

        private AppointmentInviteeStateType ParticipationStatusToInviteeStateType(ParticipationStatus status) => 
            status.ToInviteeStateType();

        public IEnumerable<string> Categories => (SingleColumnStringCollection)calendarEvent.Categories;

        public ParticipationStatus EventStatus => calendarEvent.EventStatus;

        public DayOfWeek FirstDayOfWeek => calendarEvent.WeekStart;

        public long RecurrenceId => calendarEvent.RecurrenceId;

        public EventScheduleType ScheduleType => calendarEvent.ScheduleType;

        public long LastModified => calendarEvent.ComponentLastModified;

        public int Priority => calendarEvent.Priority;

        public string OnlineMeetingJoinUrl => calendarEvent.OnlineMeetingJoinUrl;

        public bool IsMasterAppointmentAllDay { get; }

        public bool IsWaitingForResponse { get; }
    }
}
