/*
 * Keeps a client-side contact store in which inserts, updates and deletes mark each contact with a
 * sync flag, and deletes flag and rewrite rows rather than removing them.
 * GetUnsynchronizedContacts collects the flagged contacts for sending and skips those in folders
 * still flagged as new. ClearRemovedFlag then drops the Removed bit from contacts passed to it.
 * Transactions, existence checks and observer events come from the ContactsDataService base, which
 * calls the overrides here as hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Sync.Services.Data;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Core.Sync.Services.ClientToServer
{
    internal class ClientContactsDataService : ContactsDataService, IClientContactsDataService
    {
        public ClientContactsDataService(IContactsAccountDbContext dbContext, IObserver<ContactEventArgs> contactsObserver, IContactsProvider contactsProvider, ILogger logger) : base(contactsObserver, contactsProvider, logger, dbContext)
        {
        }

        /// <summary>
        /// Called by the base insert inside its transaction before the row is written, so the New
        /// flag and the generated display name are stored with the insert.
        /// </summary>
        protected override void PrepareContactInsert(Contact contact)
        {
            contact.UpdateIncrementally(SyncFlag.New);

            contact.DisplayName = contact.GenerateDisplayName();
        }

        /// <summary>
        /// Deletion is only a flag change: the row is updated, not removed, so the contact stays
        /// stored and marked Removed.
        /// </summary>
        protected override void DeleteContact(Contact contact)
        {
            contact.UpdateIncrementally(SyncFlag.Removed);
            DbContext.Contacts.Update(new[] { contact });
        }

        protected override void DeleteContacts(IEnumerable<Contact> contacts)
        {
            // Materialized once so the instances that get flagged are the same ones handed to
            // Update.
            var contactsToDelete = contacts.ToArray();
            foreach (var contactToDelete in contactsToDelete)
            {
                contactToDelete.UpdateIncrementally(SyncFlag.Removed);
            }
            DbContext.Contacts.Update(contactsToDelete);
        }

        protected override void PrepareContactUpdate(Contact originalContact)
        {
            originalContact.UpdateIncrementally(SyncFlag.Updated);
        }

        public IReadOnlyList<Contact> GetUnsynchronizedContacts()
        {
            var newFolderIds = new List<ulong>();

            var contacts = DbContext.Contacts.FindContactsBySyncFlag(SyncFlag.New | SyncFlag.Updated | SyncFlag.Removed);

            if (contacts.Count > 0)
            {
                var folderIds = contacts.Select(e => e.FolderId).Distinct().ToArray();
                newFolderIds = DbContext.Folders.FindByFolderFlags(folderIds, FolderFlags.New).Select(f => f.Id).ToList();
            }
            
            // With no flagged contacts, newFolderIds stays empty and the empty list passes
            // through. Example: flagged contacts in folders 3, 3 and 7, with folder 7 flagged New,
            // return only the two in folder 3.
            contacts = contacts.Where(e => !newFolderIds.Contains(e.FolderId)).ToList();
            
            return contacts;
        }

        public void ClearRemovedFlag(IReadOnlyList<Contact> contacts)
        {
            // Clears only the Removed bit and keeps the others, so New|Removed becomes New.
            contacts.ForEach(c => c.SyncFlag &= ~SyncFlag.Removed);
            DbContext.Contacts.Update(contacts);
        }

        public override bool Update(Contact updatedContact, out Contact? result)
        {
            // Any contact that is found may be updated, and protocol info is not copied from
            // updatedContact.
            return Update(updatedContact, _ => true, out result, false);
        }
    }
}
