/*
 * Dataset store for inbox-to-client sync. It adds attendee status updates and occurrence deletion,
 * both addressed by unique identifier and recurrence id, plus a ForceUpdate alongside the ordinary
 * Update.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.InboxToClient
{
    using OfficeSuite.Calendar.Core.Sync.Services.Options;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Organizer.Common.Enums;

    public interface IInboxDatasetService : IDatasetService
    {
        bool UpdateAttendeeStatus(string uniqueIdentifier, long recurrenceId, string attendeeEmailAddress, ParticipationStatus status);

        void DeleteOccurrence(string uniqueIdentifier, long recurrenceId);

        bool ForceUpdate(EventDataset updatedDataset, UpdateOptions options);
    }
}
