/*
 * Defines the data contract for one appointment: its account and folder, its identifiers, its time
 * span, and flags for read-only state and invitees. Implementations also enumerate further
 * appointment data and take their values from another instance through UpdateFrom.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Core.Data
{
    /// <summary>
    /// Each enumerated item is itself an IAppointmentData.
    /// </summary>
    public interface IAppointmentData : IEnumerable<IAppointmentData>
    {
        Account Account { get; }

        int? FolderId { get; }

        string UniqueIdentifier { get; }

        string ComponentIdentifier { get; set; }

        string Color { get; set; }

        int DatabaseIdentifier { get; set; }

        long RecurrenceId { get; }

        void UpdateFrom(IAppointmentData appointmentData);

        DateTime Start { get; }

        DateTime End { get; }

        bool IsReadOnly { get; }

        bool HasInvitees { get; }

        string AccountEmailAddress { get; }

        string OrganizerEmail { get; }
    }
}
