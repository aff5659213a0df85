/*
 * Client-side dataset store that adds two edits to one occurrence, addressed by unique identifier
 * and recurrence id. One sets an attendee's participation status, with optional email; the other
 * moves start and end times.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.ClientToServer
{
    using System;
    using System.Collections.Generic;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Core.Interfaces;

    public interface IClientDatasetService : IDatasetService
    {
        bool UpdateAttendeeStatus(string uniqueIdentifier, long recurrenceId, string attendeeEmailAddress, ParticipationStatus participationStatus, bool sendEmail);

        bool UpdateEventTime(string uniqueIdentifier, long recurrenceId, DateTime newStartDate, DateTime newEndDate, IEnumerable<IAttendee> attendees);
    }
}
