/*
 * Describes one appointment as the schedule view reads it: its account and folder, identifiers,
 * time span, and recurrence and participation flags. It also extends
 * IEnumerable<IAppointmentData>, so an appointment can be enumerated as a sequence of
 * appointments.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Data {
    public interface IAppointmentData : IEnumerable<IAppointmentData> {
        Account Account { get; }
        /// <summary>
        /// Null when the appointment has no folder.
        /// </summary>
        ulong? FolderId { get; }

        /// <summary>
        /// The identifiers and Color can be set, and the other properties are read-only.
        /// </summary>
        string ComponentIdentifier { get; set; }

        string Color { get; set; }
        ulong DatabaseIdentifier { get; set; }

        long RecurrenceId { get; }

        void UpdateFrom(IAppointmentData appointmentData);

        DateTime Start { get; }

        DateTime End { get; }

        bool HasInvitees { get; }

        bool IsSingleOccurrence { get; }
        bool IsMeeting { get; }
        bool IsAllDayEvent { get; }

        DateTime ExceptionDate { get; }

        bool IsCurrentUserPrincipal { get; }

        bool IsRecurrence { get; }

        AppointmentInviteeStateType InviteeStatus { get; }

        ParticipationStatus EventStatus { get; }
    }
}
