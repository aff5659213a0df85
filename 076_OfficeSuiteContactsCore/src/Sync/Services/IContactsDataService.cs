/*
 * Stores contacts: it inserts, updates and deletes single contacts, deletes many at once by id,
 * and hands back the updated contact through an out parameter.
 */
using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Sync.Services
{
    public interface IContactsDataService
    {
        bool Insert(Contact contact);

        bool Delete(Contact contact);

        void Delete(IReadOnlyList<ulong> contactIds);

        bool Update(Contact updatedContact, out Contact result);
    }
}
