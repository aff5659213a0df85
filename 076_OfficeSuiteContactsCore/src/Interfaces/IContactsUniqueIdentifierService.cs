/*
 * Builds a unique identifier string from a component id and a folder remote id.
 */
namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsUniqueIdentifierService
{
    string GenerateUniqueIdentifier(string componentId, string folderRemoteId);
}
