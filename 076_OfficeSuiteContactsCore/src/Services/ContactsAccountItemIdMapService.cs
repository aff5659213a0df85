/*
 * Looks up a stored contact by its local id and pairs that id with the contact's server-side id,
 * for callers that translate between the two.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsAccountItemIdMapService : IAccountRemoteItemIdMapProvider
{
    private readonly IContactsAccountDbContext dbContext;

    private static readonly IReadOnlyList<ContactColumn> readColumns = new List<ContactColumn>
    {
        ContactColumn.Id,
        ContactColumn.RemoteId
    };

    public ContactsAccountItemIdMapService(IContactsAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public RemoteItemIdMap GetRemoteItemIdMap(ulong id)
    {
        RemoteItemIdMap result = null;

        // Only the Id and RemoteId columns are loaded. An unknown id yields no row, and the method
        // then returns null.
        var contact = dbContext.Contacts.FindPartial(new List<ulong>() { id },
            readColumns).FirstOrDefault();

        if (contact != null)
        {
            result = new RemoteItemIdMap(contact.Id, contact.RemoteId);
        }

        return result;
    }
}
