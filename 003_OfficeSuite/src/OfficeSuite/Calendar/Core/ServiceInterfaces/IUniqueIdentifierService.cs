/*
 * Builds a unique identifier string from a component id and a folder.
 */
namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    using OfficeSuite.Calendar.Storage.Entities;

    public interface IUniqueIdentifierService
    {
        string GenerateUniqueIdentifier(string componentId, Folder folder);
    }
}
