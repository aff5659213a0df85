/*
 * Writes server-originated contact changes into the local store. Inserts and updates reset the
 * contact's sync status before saving, and deletions go straight to the contacts table. The public
 * helpers record a server RemoteId and ETag or clear sync flags, each inside its own transaction.
 * UpdateIfUnchanged passes the base Update a predicate that rejects the write when the stored
 * contact's LocalVersion no longer matches the caller's original copy.
 */
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Sync.Services.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;

internal class ServerContactsDataService : ContactsDataService, IServerContactsDataService
{
    public ServerContactsDataService(IObserver<ContactEventArgs> contactsObserver,
        IContactsProvider contactsProvider,
        ILogger logger,
        IContactsAccountDbContext dbContext) : base(contactsObserver, contactsProvider, logger, dbContext)
    {
    }


    /// <summary>
    /// Example: the original copy has LocalVersion 4 but the database row is now at 5. The row
    /// changed after the original was read, so the server change is logged and skipped. Equal
    /// versions allow the update.
    /// </summary>
    private bool CanUpdate(Contact originalContact, Contact latestDatabaseContact)
    {
        if (originalContact.LocalVersion != latestDatabaseContact.LocalVersion)
        {
            var logInfo = Logger;
            logInfo.LogInfo($"Contact {latestDatabaseContact.ComponentIdentifier} in folder {latestDatabaseContact.FolderId} with RemoteId {latestDatabaseContact.RemoteId} contains newer C2S updates. Skipping S2C changes.");
            return false;
        }

        return true;
    }

    protected override void DeleteContact(Contact contact)
    {
        DbContext.Contacts.Delete(contact);
    }

    protected override void DeleteContacts(IEnumerable<Contact> contacts)
    {
        DbContext.Contacts.Delete(contacts.ToArray());
    }

    /// <summary>
    /// This hook and PrepareContactUpdate both call ResetSyncStatus before the base class saves.
    /// Contacts written from server data are therefore stored with their sync status reset.
    /// </summary>
    protected override void PrepareContactInsert(Contact contact)
    {
        contact.ResetSyncStatus();
    }

    protected override void PrepareContactUpdate(Contact originalContact)
    {
        originalContact.ResetSyncStatus();
    }

    public bool UpdateIfUnchanged(Contact originalContact, Contact updatedContact, out Contact result)
    {
        // The base Update supplies the latest stored contact to the predicate, which defers to
        // CanUpdate.
        return Update(updatedContact, latestDataset => CanUpdate(originalContact, latestDataset), out result, true);
    }

    /// <summary>
    /// Returns true only when the RemoteId or the ETag differed and the row was saved. A missing
    /// contact, or values that already match, leave the transaction uncommitted and return false.
    /// </summary>
    public bool TrySetRemoteIdAndETag(string componentId, ulong folderId, string remoteId, string etag)
    {
        var result = false;

        using (var transaction = DbContext.BeginTransaction())
        {
            // FirstOrDefault takes the first match, so if several rows share the component id and
            // folder, only one of them is changed.
            var contact = DbContext.Contacts.FindContactsByComponentIdAndFolder(componentId, folderId).FirstOrDefault();
            if (contact != null)
            {
                var shouldChanged = false;

                if (contact.RemoteId != remoteId)
                {
                    contact.RemoteId = remoteId;
                    Logger.LogInfo($"ServerContactsDatasetService: Contact ID {componentId} in folder {folderId} has new RemoteId: {remoteId}");
                    shouldChanged = true;
                }

                if (contact.RemoteVersionId != etag)
                {
                    contact.RemoteVersionId = etag;
                    Logger.LogInfo($"ServerContactsDatasetService: Contact ID {componentId} in folder {folderId} has new ETag: {etag}");
                    shouldChanged = true;
                }

                if (shouldChanged)
                {
                    DbContext.Contacts.Update(contact);
                    result = true;
                }

                // The transaction is committed only when something was written; otherwise it is
                // disposed without a commit.
                if (result)
                {
                    transaction.Commit();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// HasFlag is true only if every bit of syncFlag is set on the contact. Passing a combined flag
    /// when just part of it is set changes nothing and returns false.
    /// </summary>
    public bool TryClearFlag(string componentId, ulong folderId, SyncFlag syncFlag)
    {
        bool result = false;

        using (var transaction = DbContext.BeginTransaction())
        {
            var contact = DbContext.Contacts.FindContactsByComponentIdAndFolder(componentId, folderId).FirstOrDefault();
            if (contact != null)
            {
                if (contact.SyncFlag.HasFlag(syncFlag))
                {
                    var oldSyncFlag = contact.SyncFlag;
                    contact.ClearSyncFlags(syncFlag);
                    Logger.LogInfo($"ServerContactsDatasetService: Changed SyncFlag. new: {contact.SyncFlag}, old: {oldSyncFlag} of Contact ID {componentId} in folder {folderId} with RemoteId: {contact.RemoteId}");
                    DbContext.Contacts.Update(contact);
                    result = true;
                }

                if (result)
                {
                    transaction.Commit();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Server updates through this overload are never blocked: the predicate accepts every stored
    /// version, unlike in UpdateIfUnchanged.
    /// </summary>
    public override bool Update(Contact updatedContact, out Contact result)
    {
        return Update(updatedContact, _ => true, out result, true);
    }
}
