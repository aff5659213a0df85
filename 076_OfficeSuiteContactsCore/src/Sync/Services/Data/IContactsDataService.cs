/*
 * Base contact store for sync: insert, delete singly or by ids, and update, which returns a bool
 * and passes back the resulting contact through an out parameter.
 */
using System.Collections.Generic;

using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Sync.Services.Data;

public interface IContactsDataService
{
    bool Insert(Contact contact);

    bool Delete(Contact contact);

    void Delete(IReadOnlyList<ulong> contactIds);

    bool Update(Contact updatedContact, out Contact result);
}
