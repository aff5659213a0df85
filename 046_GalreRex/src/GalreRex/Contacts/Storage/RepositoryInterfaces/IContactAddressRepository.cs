using GalreRex.Organizer.Data;
using GalreRex.Contacts.Storage.Entities;

namespace GalreRex.Contacts.Storage.RepositoryInterfaces
{
    /// <summary>
    /// Postal addresses are child rows of a contact, linked through ContactAddressColumn.ContactId.
    /// </summary>
    public interface IContactAddressRepository : IDataRepository<ContactAddress, ContactAddressColumn>
    {
        /// <summary>
        /// Despite the name, the argument is the owning contact's id, not an address id.
        /// </summary>
        IReadOnlyList<ContactAddress> FindAddressesById(ulong contactId);
    }
}
