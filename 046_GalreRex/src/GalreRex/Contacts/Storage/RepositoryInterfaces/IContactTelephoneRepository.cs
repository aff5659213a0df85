/*
 * Telephone repository with lookups of a contact's telephone rows.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces
{
    public interface IContactTelephoneRepository : IDataRepository<ContactTelephone, ContactTelephoneColumn>
    {
        /// <summary>
        /// Purpose is matched as a string, the type of the telephone row's Purpose column.
        /// </summary>
        IReadOnlyList<ContactTelephone> FindTelephonesByIdAndPurpose(ulong contactId, string purpose);
        IReadOnlyList<ContactTelephone> FindTelephonesById(ulong contactId);
    }
}
