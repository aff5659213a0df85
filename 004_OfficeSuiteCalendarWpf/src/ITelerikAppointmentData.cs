using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Organizer.Common.Enums;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf
{
    /// <summary>
    /// Defines the contract for the appointment data.
    /// </summary>
    public interface ITelerikAppointmentData
    {
        /// <summary>
        /// Gets the database identifier.
        /// </summary>
        ulong DatabaseIdentifier { get; }

        /// <summary>
        /// Gets an iCal UID style identifier.
        /// </summary>
        string ComponentIdentifier { get; }

        /// <summary>
        /// Gets the start date.
        /// </summary>
        DateTime StartDate { get; }

        /// <summary>
        /// Gets the end date.
        /// </summary>
        DateTime EndDate { get; }

        /// <summary>
        /// Gets the subject.
        /// </summary>
        string Subject { get; }

        /// <summary>
        /// Gets the body.
        /// </summary>
        string Body { get; }

        /// <summary>
        /// Gets the location.
        /// </summary>
        string Location { get; }

        /// <summary>
        /// Gets a value indicating whether this is an all day appointment.
        /// </summary>
        bool IsAllDay { get; }

        /// <summary>
        /// Gets the appointment time zone
        /// </summary>
        TimeZoneInfo StartTimeZone { get; }

        /// <summary>
        /// Gets the IANA standard string identification of the appointment's time zone.
        /// </summary>
        string IanaStartTimeZone { get; }

        /// <summary>
        /// Gets the IANA standard string identification of the appointment's end time zone.
        /// </summary>
        string IanaEndTimeZone { get; }

        /// <summary>
        /// Gets the IANA standard string identification of the original appointment's time zone.
        /// </summary>
        string OriginalIanaStartTimeZone { get; }

        /// <summary>
        /// Gets the IANA standard string identification of the original appointment's end time zone.
        /// </summary>
        string OriginalIanaEndTimeZone { get; }

        /// <summary>
        /// Gets the recurrence rule.
        /// </summary>
        IRecurrenceRule RecurenceRule { get; }

        /// <summary>
        /// Gets the source identifier.
        /// </summary>
        string ProtocolIdentifier { get; }

        /// <summary>
        /// Gets the show as style.
        /// </summary>
        AppointmentShowAsType ShowAs { get; }

        /// <summary>
        /// Gets the reminders.
        /// </summary>
        ICollection<ReminderModel> Reminders { get; }

        /// <summary>
        /// Gets the categories.
        /// </summary>
        IEnumerable<string> Categories { get; }

        /// <summary>
        /// Gets the event status.
        /// </summary>
        ParticipationStatus EventStatus { get; }

        /// <summary>
        /// The first day of the week for the week matching the StartDate of the appointment.
        /// </summary>
        DayOfWeek FirstDayOfWeek { get; }
        
        /// <summary>
        /// The identifier for the appointment from which this one was created.
        /// </summary>
        long RecurrenceId { get; }

        /// <summary>
        /// Gets the event schedule type.
        /// </summary>
        EventScheduleType ScheduleType { get; }

        /// <summary>
        /// The date of the last modification in UTC timestamp.
        /// </summary>
        long LastModified { get; }

        /// <summary>
        /// The priority of the appointment.
        /// </summary>
        int Priority { get; }
        
        /// <summary>
        /// Gets the online meetings join url for this event.
        /// </summary>
        string OnlineMeetingJoinUrl { get; }

        /// <summary>
        /// Gets a value indicating whether the master object is all day event.
        /// </summary>
        bool IsMasterAppointmentAllDay { get; }

        /// <summary>
        /// Gets a value indicating whether this appointment is waiting for the chair person approval.
        /// </summary>
        bool IsWaitingForResponse { get; }
    }
}
