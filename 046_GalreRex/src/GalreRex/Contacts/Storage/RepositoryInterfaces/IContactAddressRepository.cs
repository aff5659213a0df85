/*
 * Address repository with one extra lookup that returns every address row of a given contact id.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces
{
    public interface IContactAddressRepository : IDataRepository<ContactAddress, ContactAddressColumn>
    {
        IReadOnlyList<ContactAddress> FindAddressesById(ulong contactId);
    }
}
