using GalreRex.Organizer.Common.Data;
using GalreRex.Organizer.Data;
using GalreRex.Contacts.Storage.Entities;

namespace GalreRex.Contacts.Storage.RepositoryInterfaces
{
    /// <summary>
    /// Telephone numbers are child rows of a contact, linked through ContactId.
    /// </summary>
    public interface IContactTelephoneRepository : IDataRepository<ContactTelephone, ContactTelephoneColumn>
    {
        /// <summary>
        /// Filters one contact's numbers by the text stored in the Purpose column.
        /// </summary>
        IReadOnlyList<ContactTelephone> FindTelephonesByIdAndPurpose(ulong contactId, string purpose);
        IReadOnlyList<ContactTelephone> FindTelephonesById(ulong contactId);
    }
}
