/*
 * Read-only lookups of contacts through the account database context. Most methods check their
 * input first, and a null or empty id or id list returns null or an empty list without querying.
 * The folder listing and the whole-store listing leave out contacts whose sync flag is Deleted.
 * Lookups by id, remote id or component id apply no sync-flag filter of their own.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;

namespace OfficeSuite.Contacts.Core.DataProviders
{
    internal class ContactsProvider : IContactsProvider
    {
        private readonly ILogger logger;
        private readonly IContactsAccountDbContext dbContext;

        public ContactsProvider(ILogger logger, IContactsAccountDbContext dbContext)
        {
            this.logger = logger;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Returns null for a null or empty remoteId; if several rows share the id, it returns the
        /// first one the query yields.
        /// </summary>
        public Contact GetByRemoteId(string remoteId)
        {
            Contact contact = null;

            if (!string.IsNullOrEmpty(remoteId))
            {
                contact = dbContext.Contacts.GetByRemoteId(remoteId)
                    .FirstOrDefault();
            }

            return contact;
        }

        /// <summary>
        /// Matches only within the given folder, so the same component id in another folder is not
        /// found; a null or empty componentId gives null.
        /// </summary>
        public Contact GetByComponentIdAndFolder(string componentId, ulong folderId)
        {
            Contact contact = null;
            if (!string.IsNullOrEmpty(componentId))
            {
                contact = dbContext.Contacts.FindContactsByComponentIdAndFolder(componentId, folderId)
                    .FirstOrDefault();
            }
            return contact;
        }

        public Contact GetByContactId(ulong contactId)
        {
            return dbContext.Contacts.Find(contactId);
        }

        /// <summary>
        /// A null or empty list returns a fresh empty list instead of issuing a query with an empty
        /// IN set.
        /// </summary>
        public IReadOnlyList<Contact> GetByRemoteIds(IReadOnlyList<string> remoteIds)
        {
            IReadOnlyList<Contact> contacts = new List<Contact>();

            if (remoteIds != null && remoteIds.Any())
            {
                contacts = dbContext.Contacts.FindWhereIn(ContactColumn.RemoteId, remoteIds);
            }

            return contacts;
        }

        public IReadOnlyList<Contact> GetByComponentIdsAndFolder(IEnumerable<string> contactIdentifiers, ulong folderId)
        {
            IReadOnlyList<Contact> contacts = new List<Contact>();

            if (contactIdentifiers != null && contactIdentifiers.Any())
            {
                contacts = dbContext.Contacts.FindContactsByComponentIdsAndFolderId(contactIdentifiers, folderId);
            }

            return contacts;
        }

        /// <summary>
        /// Lists every contact in the folder except those whose sync flag is Deleted.
        /// </summary>
        public IReadOnlyList<Contact> GetByFolderId(ulong folderId)
        {
            IReadOnlyList<Contact> contacts = new List<Contact>();

            contacts = dbContext.Contacts.FindContactsByFolderIdAndNotSyncFlag(folderId, Organizer.Common.Enums.SyncFlag.Deleted);

            return contacts;
        }

        public IReadOnlyList<Contact> GetByIds(IReadOnlyList<ulong> ids)
        {
            IReadOnlyList<Contact> contacts = new List<Contact>();

            if (ids != null && ids.Any())
            {
                contacts = dbContext.Contacts.Find(ids);
            }

            return contacts;
        }

        public IReadOnlyList<Contact> GetAll()
        {
            IReadOnlyList<Contact> contacts = dbContext.Contacts.FindContactsByNotSyncFlag(Organizer.Common.Enums.SyncFlag.Deleted);
            return contacts;
        }

        public IReadOnlyList<Contact> GetContacts(IReadOnlyList<ulong> ids)
        {
            IReadOnlyList<Contact> contacts = new List<Contact>();
            if (ids != null && ids.Any())
            {
                contacts = dbContext.Contacts.Find(ids);
            }
            return contacts;
        }

        /// <summary>
        /// True when a lookup by primary id finds a row; it loads the entity rather than counting.
        /// </summary>
        public bool ContactExists(ulong contactId)
        {
            return dbContext.Contacts.Find(contactId) != null;
        }
    }
}
