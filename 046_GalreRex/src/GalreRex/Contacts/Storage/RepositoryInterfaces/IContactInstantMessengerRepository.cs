/*
 * Instant-messenger repository whose extra lookup returns the messenger rows of one contact id.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces
{
    public interface IContactInstantMessengerRepository : IDataRepository<ContactInstantMessenger, ContactInstantMessengerColumn>
    {
        IReadOnlyList<ContactInstantMessenger> FindаInstantMessengersById(ulong contactId);
    }
}
