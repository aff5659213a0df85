/*
 * Builds a unique identifier string from a component id and a folder remote id.
 */
namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal
{
    public interface ICalDavUniqueIdentifierService
    {
        string GenerateUniqueIdentifier(string componentId, string folderRemoteId);
    }
}
