/*
 * Keeps stored contacts in step with incoming contact data and tells subscribers about each
 * change. Every write runs inside a transaction from the account database context. An Add, Update
 * or Delete event goes to the contacts observer only after the transaction block has been left on
 * the commit path. Subclasses decide, through four abstract hooks that the public methods call
 * inside those transactions, how a contact is prepared for insert or update and how one or many
 * contacts are deleted. An update merges the incoming contact into the stored entity instead of
 * replacing it: scalar values first, then card and image field by field, then each child list by
 * position.
 */
using QuareFen.Reactive;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandExecutor;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Data.Enums;
using OfficeSuite.Contacts.Core.Extensions;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Contacts.Core.Sync.Services
{
    /// <summary>
    /// A subclass must implement the four hooks. Its constructor must pass a working observer,
    /// provider and db context, because the public write methods use them without null checks.
    /// </summary>
    public abstract class ContactsDataService : IContactsDataService
    {
        /// <summary>
        /// Called inside the Insert transaction just before the row is written, so any change it
        /// makes to the contact is stored with it.
        /// </summary>
        protected abstract void PrepareContactInsert(Contact contact);

        /// <summary>
        /// Called during an update after the incoming values have been copied onto the stored
        /// contact. It runs before the card, image and child lists are merged and before the row is
        /// written.
        /// </summary>
        protected abstract void PrepareContactUpdate(Contact originalContact);

        /// <summary>
        /// Called by Delete(Contact) inside its transaction after the existence check. The event
        /// that follows carries the same contact object.
        /// </summary>
        protected abstract void DeleteContact(Contact contact);

        /// <summary>
        /// Called by both DeleteByFolder and Delete(ids) with the contacts they found, inside the
        /// transaction. Each of those contacts then gets its own Delete event.
        /// </summary>
        protected abstract void DeleteContacts(IEnumerable<Contact> contacts);

        protected ContactsDataService(
            IObserver<ContactEventArgs> contactsObserver,
            IContactsProvider contactsProvider,
            ILogger logger,
            IContactsAccountDbContext dbContext)
        {
            this.ContactsObserver = contactsObserver;
            this.ContactsProvider = contactsProvider;
            this.Logger = logger;
            this.DbContext = dbContext;
        }

        protected ILogger Logger { get; }

        protected IContactsAccountDbContext DbContext { get; }

        protected IObserver<ContactEventArgs> ContactsObserver { get; }

        protected IContactsProvider ContactsProvider { get; }

        /// <summary>
        /// Wraps the single identifier in a one-element array for the bulk lookup and reports true
        /// when at least one stored contact matches. Insert and Delete call it inside their own
        /// transactions, so the check and the write share one transaction.
        /// </summary>
        public bool ContactExists(string uniqueIdentifier)
        {
            var contacts = this.DbContext.Contacts.FindContactsByUniqueIdentifiers(new[] {
                uniqueIdentifier
            });

            return contacts
                .Count() > 0;
        }

        /// <summary>
        /// Runs inside the transaction opened by Insert. The order puts the subclass hook before
        /// the row is written and the child-entity step after the contact row exists.
        /// </summary>
        private void InsertContact(Contact contact)
        {
            this.PrepareContactInsert(contact);
            this.DbContext.Contacts.Insert(new[] { contact });
            this.InsertContactChildEntities(contact);
        }


        private void InsertContactChildEntities(Contact contact)
        {
        }

        /// <summary>
        /// Returns false without inserting or raising an event when a contact with the same unique
        /// identifier is already stored. A null contact throws before any transaction is opened.
        /// </summary>
        public bool Insert(Contact contact)
        {
            if (contact == null)
            {
                throw new ArgumentNullException(nameof(contact));
            }

            using (var t = this.DbContext.BeginTransaction())
            {
                if (this.ContactExists(contact.UniqueIdentifier))
                {
                    // Returning here leaves the using block without Commit, so nothing is
                    // committed and no Add event is raised.
                    return false;
                }

                this.InsertContact(contact);

                t.Commit();
            }

            // Raised after the transaction is disposed, so subscribers hear of the contact only
            // once the insert is committed. If Commit throws, no event is sent.
            this.ContactsObserver.OnNext(new ContactEventArgs()
            {
                Type = DatasetArgsType.Add,
                Contact = contact
            });

            return true;
        }

        /// <summary>
        /// Mutates originalContact, the stored entity, and also updatedContact: child items beyond
        /// the stored count are moved out of updatedContact into originalContact. The single Update
        /// call at the end writes the merged entity.
        /// </summary>
        private void UpdateContact(
            Contact originalContact,
            Contact updatedContact)
        {
            // Copies the incoming values onto the stored entity first, so the PrepareContactUpdate
            // hook and the final database Update both see the merged state.
            updatedContact.CopyTo(originalContact);
            this.PrepareContactUpdate(originalContact);
            // Card and image get their own handling before the child lists are merged, for the
            // reason noted inside those methods.
            this.UpdateContactCard(originalContact, updatedContact);
            this.UpdateContactImage(originalContact, updatedContact);
            this.UpdateEmails(originalContact, updatedContact);
            this.UpdateAddresses(originalContact, updatedContact);
            this.UpdateTelephones(originalContact, updatedContact);
            this.UpdateUrls(originalContact, updatedContact);
            this.UpdateCustomExtensions(originalContact, updatedContact);
            this.UpdateInstantMessengers(originalContact, updatedContact);
            this.DbContext.Contacts.Update(new[] { originalContact });
        }

        /// <summary>
        /// Looks up the stored contact by the incoming UniqueIdentifier and lets canUpdateContact
        /// veto the change. On success it returns true, with result set to a snapshot of the
        /// contact as it was before the merge. If no stored contact matches or the predicate
        /// returns false, nothing is committed, result stays null and no event is raised.
        /// </summary>
        protected bool Update(
            Contact updatedContact,
            Predicate<Contact> canUpdateContact,
            out Contact result)
        {
            result = null;
            var success = false;
            Contact contact;
            Contact originalContactClone = null;

            using (var t = this.DbContext.BeginTransaction())
            {
                contact = this.ContactsProvider.GetByUniqueIdentifier(updatedContact.UniqueIdentifier);

                if (contact != null && canUpdateContact(contact))
                {
                    // Cloned before UpdateContact runs, because the merge overwrites the fetched
                    // entity in place. The clone is what result and the event's OriginalContact
                    // carry.
                    originalContactClone = (Contact)contact.Clone();
                    success = true;
                    this.UpdateContact(contact, updatedContact);
                    result = originalContactClone;
                    t.Commit();
                }
            }

            if (success)
            {
                // Contact is the merged stored entity and OriginalContact is the pre-merge clone,
                // so subscribers can compare old and new values.
                this.ContactsObserver.OnNext(new ContactEventArgs()
                {
                    Type = DatasetArgsType.Update,
                    Contact = contact,
                    OriginalContact = originalContactClone
                });
            }

            return success;
        }

        /// <summary>
        /// Deletes every contact whose folder column equals folderId. A folder with no contacts
        /// still opens and commits a transaction but raises no events.
        /// </summary>
        public void DeleteByFolder(int folderId)
        {
            IEnumerable<Contact> contacts;

            using (var t = this.DbContext.BeginTransaction())
            {
                contacts = this.DbContext
                    .Contacts
                    .Find(ContactColumn.ContactFolderId, folderId);
                this.DeleteContacts(contacts);
                t.Commit();
            }

            // One Delete event per contact found, sent only after the commit.
            foreach (var contact in contacts)
            {
                this.ContactsObserver.OnNext(new ContactEventArgs()
                {
                    Type = DatasetArgsType.Delete,
                    Contact = contact
                });
            }
        }

        /// <summary>
        /// Returns false with no event when no stored contact has the given contact's unique
        /// identifier. Otherwise the subclass deletes it, and a Delete event carrying the passed-in
        /// object follows the commit.
        /// </summary>
        public bool Delete(Contact contact)
        {
            using (var t = this.DbContext.BeginTransaction())
            {
                if (!this.ContactExists(contact.UniqueIdentifier))
                {
                    return false;
                }

                this.DeleteContact(
                    contact);

                t.Commit();
            }

            this.ContactsObserver.OnNext(new ContactEventArgs()
            {
                Type = DatasetArgsType.Delete,
                Contact = contact
            });

            return true;
        }

        /// <summary>
        /// Loads the contacts for the given ids through the provider and hands them to
        /// DeleteContacts. After the commit it raises one Delete event per loaded contact.
        /// </summary>
        public void Delete(IReadOnlyList<ulong> contactsIds)
        {
            // A null list gives null != true and an empty list gives false != true, so both return
            // here without opening a transaction.
            if (contactsIds?.Any() != true)
            {
                return;
            }

            IEnumerable<Contact> contactsToBeDeleted;

            using (var t = this.DbContext.BeginTransaction())
            {
                contactsToBeDeleted = this.ContactsProvider.GetByIds(contactsIds);
                this.DeleteContacts(contactsToBeDeleted);
                t.Commit();
            }

            foreach (var contact in contactsToBeDeleted)
            {
                this.ContactsObserver.OnNext(new ContactEventArgs()
                {
                    Type = DatasetArgsType.Delete,
                    Contact = contact
                });
            }
        }

        /// <summary>
        /// Public form of Update whose predicate accepts every stored contact, so only a missing
        /// unique identifier makes it return false.
        /// </summary>
        public bool Update(Contact updatedContact, out Contact result)
        {
            return this.Update(updatedContact, _ => true, out result);
        }

        /// <summary>
        /// Three cases. A missing stored card with a present incoming card creates a new card from
        /// the incoming content and version. A missing incoming card clears the stored card,
        /// whatever it held. When both are present, content and version are copied onto the
        /// existing stored card object.
        /// </summary>
        private void UpdateContactCard(
            Contact originalContact,
            Contact updatedContact)
        {
            // we can't use the extension method CopyTo due to the lazy loading implementation of the ContactCard property
            if (originalContact.ContactCard == null
                && updatedContact.ContactCard != null)
            {
                originalContact.ContactCard = new ContactCard()
                {
                    Content = updatedContact.ContactCard.Content,
                    Version = updatedContact.ContactCard.Version
                };
            }
            else if (updatedContact.ContactCard == null)
            {
                originalContact.ContactCard = null;
            }
            else
            {
                originalContact.ContactCard.Content = updatedContact.ContactCard.Content;
                originalContact.ContactCard.Version = updatedContact.ContactCard.Version;
            }
        }

        /// <summary>
        /// Same three cases as UpdateContactCard, for the image's content, extension and embedded
        /// flag. A new ContactImage is built only when the stored contact has none.
        /// </summary>
        private void UpdateContactImage(
            Contact originalContact, 
            Contact updatedContact)
        {
            // we can't use the extension method CopyTo due to the lazy loading implementation of the Image property
            if (originalContact.Image == null && updatedContact.Image != null)
            {
                originalContact.Image = new ContactImage()
                {
                    Content = updatedContact.Image.Content,
                    Extension = updatedContact.Image.Extension,
                    IsEmbedded = updatedContact.Image.IsEmbedded
                };
            }
            else if (updatedContact.Image == null)
            {
                originalContact.Image = null;
            }
            else
            {
                originalContact.Image.Content = updatedContact.Image.Content;
                originalContact.Image.Extension = updatedContact.Image.Extension;
                originalContact.Image.IsEmbedded = updatedContact.Image.IsEmbedded;
            }
        }

        /// <summary>
        /// <para><paramref name="originalContact"/> - The original contact which is first updated from bd with data from dav overwriten and then back to bd</para>
        /// <para><paramref name="updatedContact"/> - The contact with all parsed data from dav (card and metadata)</para>
        /// </summary>
        private void UpdateEmails(Contact originalContact, Contact updatedContact)
        {
            // The ToList snapshots fix the positions used below. They also let the loops remove
            // from and add to the live collections without changing the lists being iterated.
            var originalContactEmails = originalContact
               .Emails
               .ToList();

            var updatedContactEmails = updatedContact
                .Emails
                .ToList();

            // Items are matched by position only. With stored emails [a, b, c] and incoming [x],
            // x's values are copied into a, then b and c are removed, leaving one stored email.
            // With stored [a] and incoming [x, y, z], x is copied into a, and y and z are moved
            // out of the incoming contact into the stored one.
            var minEmailsCount = Math.Min(originalContactEmails.Count, updatedContactEmails.Count);

            for (int i = 0; i < minEmailsCount; i++)
            {
                // Copying into the existing stored item, rather than swapping in the incoming one,
                // keeps the stored object at each matched position.
                updatedContactEmails[i].CopyTo(originalContactEmails[i]);
            }

            if (originalContactEmails.Count > updatedContactEmails.Count)
            {
                foreach (var email in originalContactEmails.Skip(minEmailsCount).ToList())
                {
                    originalContact.Emails.Remove(email);
                }
            }
            else if (updatedContactEmails.Count > originalContactEmails.Count)
            {
                // The surplus items are moved, not copied: each leaves updatedContact's collection
                // before joining originalContact's. Afterwards updatedContact holds only its first
                // minEmailsCount emails.
                foreach (var email in updatedContactEmails.Skip(minEmailsCount).ToList())
                {
                    updatedContact.Emails.Remove(email);
                    originalContact.Emails.Add(email);
                }
            }
        }

        /// <summary>
        /// <para><paramref name="originalContact"/> - The original contact which is first updated from bd with data from dav overwriten and then back to bd</para>
        /// <para><paramref name="updatedContact"/> - The contact with all parsed data from dav (card and metadata)</para>
        /// </summary>
        private void UpdateAddresses(Contact originalContact, Contact updatedContact)
        {
            // Same positional merge as UpdateEmails, applied to addresses: matched positions are
            // copied in place, stored surplus is removed and incoming surplus is moved across.
            var originalContactAddresses = originalContact
                .Addresses
                .ToList();

            var updatedContactAddresses = updatedContact
                .Addresses
                .ToList();

            var minAddressesCount = Math.Min(originalContactAddresses.Count, updatedContactAddresses.Count);

            for (int i = 0; i < minAddressesCount; i++)
            {
                updatedContactAddresses[i].CopyTo(originalContactAddresses[i]);
            }

            if (originalContactAddresses.Count > updatedContactAddresses.Count)
            {
                foreach (var address in originalContactAddresses.Skip(minAddressesCount).ToList())
                {
                    originalContact.Addresses.Remove(address);
                }
            }
            else if (updatedContactAddresses.Count > originalContactAddresses.Count)
            {
                foreach (var address in updatedContactAddresses.Skip(minAddressesCount).ToList())
                {
                    updatedContact.Addresses.Remove(address);
                    originalContact.Addresses.Add(address);
                }
            }
        }

        /// <summary>
        /// <para><paramref name="originalContact"/> - The original contact which is first updated from bd with data from dav overwriten and then back to bd</para>
        /// <para><paramref name="updatedContact"/> - The contact with all parsed data from dav (card and metadata)</para>
        /// </summary>
        private void UpdateUrls(Contact originalContact, Contact updatedContact)
        {
            // Same positional merge for URLs. The loop variables are named address but hold URL
            // items.
            var originalContactUrl = originalContact
                .Urls
                .ToList();

            var updatedContactUrl = updatedContact
                .Urls
                .ToList();

            var minUrlCount = Math.Min(originalContactUrl.Count, updatedContactUrl.Count);

            for (int i = 0; i < minUrlCount; i++)
            {
                updatedContactUrl[i].CopyTo(originalContactUrl[i]);
            }

            if (originalContactUrl.Count > updatedContactUrl.Count)
            {
                foreach (var address in originalContactUrl.Skip(minUrlCount).ToList())
                {
                    originalContact.Urls.Remove(address);
                }
            }
            else if (updatedContactUrl.Count > originalContactUrl.Count)
            {
                foreach (var address in updatedContactUrl.Skip(minUrlCount).ToList())
                {
                    updatedContact.Urls.Remove(address);
                    originalContact.Urls.Add(address);
                }
            }
        }

        /// <summary>
        /// <para><paramref name="originalContact"/> - The original contact which is first updated from bd with data from dav overwriten and then back to bd</para>
        /// <para><paramref name="updatedContact"/> - The contact with all parsed data from dav (card and metadata)</para>
        /// </summary>
        private void UpdateCustomExtensions(Contact originalContact, Contact updatedContact)
        {
            // Same positional merge for custom extensions, so the order of the incoming list
            // decides which stored extension each one overwrites.
            var originalCustomExtensions = originalContact
                .CustomExtensions
                .ToList();

            var updatedCustomExtensions = updatedContact
                .CustomExtensions
                .ToList();

            var minCustomExtensionCount = Math.Min(originalCustomExtensions.Count, updatedCustomExtensions.Count);

            for (int i = 0; i < minCustomExtensionCount; i++)
            {
                updatedCustomExtensions[i].CopyTo(originalCustomExtensions[i]);
            }

            if (originalCustomExtensions.Count > updatedCustomExtensions.Count)
            {
                foreach (var address in originalCustomExtensions.Skip(minCustomExtensionCount).ToList())
                {
                    originalContact.CustomExtensions.Remove(address);
                }
            }
            else if (updatedCustomExtensions.Count > originalCustomExtensions.Count)
            {
                foreach (var address in updatedCustomExtensions.Skip(minCustomExtensionCount).ToList())
                {
                    updatedContact.CustomExtensions.Remove(address);
                    originalContact.CustomExtensions.Add(address);
                }
            }
        }

        /// <summary>
        /// <para><paramref name="originalContact"/> - The original contact which is first updated from bd with data from dav overwriten and then back to bd</para>
        /// <para><paramref name="updatedContact"/> - The contact with all parsed data from dav (card and metadata)</para>
        /// </summary>
        private void UpdateTelephones(Contact originalContact, Contact updatedContact)
        {
            // Same positional merge for telephones. If the incoming list is reordered, the stored
            // items keep their positions and just take new values.
            var originalContactTelephones = originalContact
                .Telephones
                .ToList();

            var updatedContactTelephones = updatedContact
                .Telephones
                .ToList();

            var minTelephonesCount = Math.Min(originalContactTelephones.Count, updatedContactTelephones.Count);

            for (int i = 0; i < minTelephonesCount; i++)
            {
                updatedContactTelephones[i].CopyTo(originalContactTelephones[i]);
            }

            if (originalContactTelephones.Count > updatedContactTelephones.Count)
            {
                foreach (var telephone in originalContactTelephones.Skip(minTelephonesCount).ToList())
                {
                    originalContact.Telephones.Remove(telephone);
                }
            }
            else if (updatedContactTelephones.Count > originalContactTelephones.Count)
            {
                foreach (var telephone in updatedContactTelephones.Skip(minTelephonesCount).ToList())
                {
                    updatedContact.Telephones.Remove(telephone);
                    originalContact.Telephones.Add(telephone);
                }
            }
        }

        /// <summary>
        /// Same positional merge for instant messengers. When both lists are empty, nothing
        /// changes.
        /// </summary>
        private void UpdateInstantMessengers(Contact originalContact, Contact updatedContact)
        {
            var originalContactIms = originalContact
                .InstantMessengers
                .ToList();

            var updatedContactIms = updatedContact
                .InstantMessengers
                .ToList();

            var minImsCount = Math.Min(originalContactIms.Count, updatedContactIms.Count);

            for (int i = 0; i < minImsCount; i++)
            {
                updatedContactIms[i].CopyTo(originalContactIms[i]);
            }

            if (originalContactIms.Count > updatedContactIms.Count)
            {
                foreach (var im in originalContactIms.Skip(minImsCount).ToList())
                {
                    originalContact.InstantMessengers.Remove(im);
                }
            }
            else if (updatedContactIms.Count > originalContactIms.Count)
            {
                foreach (var im in updatedContactIms.Skip(minImsCount).ToList())
                {
                    updatedContact.InstantMessengers.Remove(im);
                    originalContact.InstantMessengers.Add(im);
                }
            }
        }
    }
}
