/*
 * Contacts data service for local client accounts. Deletions go straight to the database, display
 * names are generated on insert, and the synchronization-tracking members of
 * IClientContactsDataService either do nothing or throw.
 */
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Sync.Services.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;

namespace OfficeSuite.Contacts.Core.Sync.Services.ClientToServer;

internal class LocalClientContactsDataService : ContactsDataService, IClientContactsDataService
{
    public LocalClientContactsDataService(IObserver<ContactEventArgs> contactsObserver, IContactsProvider contactsProvider,
        ILogger logger, IContactsAccountDbContext dbContext)
        : base(contactsObserver, contactsProvider, logger, dbContext)
    {
    }

    /// <summary>
    /// The display name is always regenerated from the contact's own fields, so any DisplayName set
    /// by the caller is overwritten.
    /// </summary>
    protected override void PrepareContactInsert(Contact contact)
    {
        contact.DisplayName = contact.GenerateDisplayName();
    }

    /// <summary>
    /// Removes the row from DbContext.Contacts directly. It does not mark the contact for a later
    /// server deletion.
    /// </summary>
    protected override void DeleteContact(Contact contact)
    {
        DbContext.Contacts.Delete(contact);
    }
    protected override void DeleteContacts(IEnumerable<Contact> contacts)
    {
        // ToArray fully enumerates the sequence before Delete is called. A lazy query is therefore
        // read only once.
        DbContext.Contacts.Delete(contacts.ToArray());
    }

    /// <summary>
    /// Intentionally empty: updates need no extra preparation for local contacts.
    /// </summary>
    protected override void PrepareContactUpdate(Contact originalContact)
    {
    }

    public IReadOnlyList<Contact> GetUnsynchronizedContacts()
    {
        // Callers must not ask a local account for unsynchronized contacts, because this always
        // throws NotSupportedException.
        throw new NotSupportedException();
    }

    /// <summary>
    /// A no-op. Because deletions above remove rows outright, there is no removed flag to clear.
    /// </summary>
    public void ClearRemovedFlag(IReadOnlyList<Contact> contacts)
    {
    }
    public override bool Update(Contact updatedContact, out Contact result)
    {
        // Passes a predicate that accepts every contact and false as the last argument. No update
        // is ever rejected by the predicate here.
        return Update(updatedContact, _ => true, out result, false);
    }
}
