using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer
{
    /// <summary>
    /// Dataset storage for changes made by the user on this client.
    /// </summary>
    public interface IClientDatasetService : IDatasetService
    {
        /// <summary>
        /// Update client's own attendee status
        /// </summary>
        bool UpdateAttendeeStatus(string componentId, ulong folderId, long recurrenceId, string attendeeEmailAddress, ParticipationStatus participationStatus, bool sendEmail);

        /// <summary>
        /// Reschedules an attendee occurrence.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        /// <param name="folderId">The folder identifier.</param>
        /// <param name="recurrenceId">The recurrence id to be rescheduled.</param>
        /// <param name="newStartDate">The new start date.</param>
        /// <param name="newEndDate">The new end date.</param>
        /// <param name="attendees">The client's attendee list.</param>
        bool UpdateEventTime(
            string componentId,
            ulong folderId,
            long recurrenceId,
            DateTime newStartDate,
            DateTime newEndDate,
            IEnumerable<IAttendee> attendees);
    }
}
