/*
 * Repository contract for contact URL rows, built on the generic data repository.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces;

public interface IContactUrlRepository : IDataRepository<ContactUrl, ContactUrlColumn>
{
    /// <summary>
    /// Returns the URLs stored for one contact id.
    /// </summary>
    IReadOnlyList<ContactUrl> FindUrlsById(ulong contactId);
}
