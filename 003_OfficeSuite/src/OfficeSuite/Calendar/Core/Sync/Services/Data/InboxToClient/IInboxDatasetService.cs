using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data.InboxToClient
{
    /// <summary>
    /// Dataset storage for changes arriving through inbox invitations.
    /// </summary>
    public interface IInboxDatasetService: IDatasetService
    {
        /// <summary>
        /// Update client's own attendee status
        /// </summary>
        bool UpdateAttendeeStatus(string componentId, ulong folderId, long recurrenceId, string attendeeEmailAddress, ParticipationStatus status);

        /// <summary>
        /// Deletes single occurrence from dataset.
        /// </summary>
        void DeleteOccurrence(string componentId, ulong folderId, long recurrenceId);

        /// <summary>
        /// Updates entry without version check.
        /// Performs post-processing.
        /// </summary>
        bool ForceUpdate(EventDataset updatedDataset, UpdateOptions options);
    }
}
