/*
 * Email repository with lookups of a contact's email rows.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces
{
    public interface IContactEmailRepository : IDataRepository<ContactEmail, ContactEmailColumn>
    {
        /// <summary>
        /// Narrows the lookup to rows whose int Preference equals the given value.
        /// </summary>
        IReadOnlyList<ContactEmail> FindEmailsByIdAndPreference(ulong contactId, int preference);
        IReadOnlyList<ContactEmail> FindEmailsById(ulong contactId);
    }
}
