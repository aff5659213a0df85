/*
 * Wraps each contact insert, update and delete in a database transaction and, after a commit,
 * reports the change to ContactsObserver. Subclasses decide how changes are marked and how deletes
 * are carried out through abstract hooks that run inside the transaction. An update loads the
 * stored contact by component identifier and folder and clones it for the event. It then copies
 * scalar fields from the incoming contact and merges the card, image and six child collections by
 * position before a single write. Failed checks return false without committing and without
 * raising events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Contacts.Core.Sync.Services.Data
{
    public abstract class ContactsDataService : IContactsDataService
    {
        protected ContactsDataService(
            IObserver<ContactEventArgs> contactsObserver,
            IContactsProvider contactsProvider,
            ILogger logger,
            IContactsAccountDbContext dbContext)
        {
            ContactsObserver = contactsObserver;
            ContactsProvider = contactsProvider;
            Logger = logger;
            DbContext = dbContext;
        }

        protected ILogger Logger { get; }

        protected IContactsAccountDbContext DbContext { get; }

        protected IObserver<ContactEventArgs> ContactsObserver { get; }

        protected IContactsProvider ContactsProvider { get; }

        public bool ContactExists(string componentId, ulong folderId)
        {
            // Matches on component identifier plus folder, so the same component identifier in
            // another folder does not count as existing.
            return DbContext.Contacts.FindContactsByComponentIdAndFolder(componentId, folderId).Count() > 0;
        }

        private void InsertContact(Contact contact)
        {
            PrepareContactInsert(contact);

            DbContext.Contacts.Insert(new Contact[] { contact });
        }

        public bool Insert(Contact contact)
        {
            // Checked before any transaction is opened, so a null contact throws without touching
            // storage.
            if (contact == null)
            {
                throw new ArgumentNullException(nameof(contact));
            }

            using (Transaction transaction = DbContext.BeginTransaction())
            {
                // The existence check and the insert share one transaction. Returning here
                // disposes the transaction without a commit and raises no Created event.
                if (ContactExists(contact.ComponentIdentifier, contact.FolderId))
                {
                    // Contact already exists
                    return false;
                }

                InsertContact(contact);
                transaction.Commit();
            }

            // Raised only after the using block has closed a committed transaction, so observers
            // never see an insert that was skipped.
            ContactsObserver.OnNext(new ContactEventArgs
            {
                Type = DatasetArgsType.Created,
                Contact = contact
            });

            return true;
        }

        protected abstract void PrepareContactInsert(Contact contact);

        /// <summary>
        /// originalContact is the tracked, stored instance. All changes land on it and are written
        /// once at the end.
        /// </summary>
        private void UpdateContact(Contact originalContact, Contact updatedContact, bool copyProtocolInfo)
        {
            updatedContact.CopyTo(originalContact, copyProtocolInfo);

            // Runs after CopyTo, so anything the hook sets on originalContact is not overwritten
            // by the scalar copy.
            PrepareContactUpdate(originalContact);
            UpdateContactCard(originalContact, updatedContact);
            UpdateContactImage(originalContact, updatedContact);
            UpdateEmails(originalContact, updatedContact);
            UpdateAddresses(originalContact, updatedContact);
            UpdateTelephones(originalContact, updatedContact);
            UpdateUrls(originalContact, updatedContact);
            UpdateCustomExtensions(originalContact, updatedContact);
            UpdateInstantMessengers(originalContact, updatedContact);
            DbContext.Contacts.Update(new Contact[] { originalContact });
        }

        /// <summary>
        /// result receives the pre-update clone, not the updated entity. It stays null when no
        /// stored contact matches or when canUpdateContact rejects it, and in both cases nothing is
        /// committed and no event is raised.
        /// </summary>
        protected bool Update(Contact updatedContact, Predicate<Contact> canUpdateContact, out Contact? result, bool updateProtocolInfo)
        {
            result = null;

            bool updated = false;
            Contact? originalContact;
            Contact? originalContactClone = null;

            using (Transaction transaction = DbContext.BeginTransaction())
            {
                originalContact = ContactsProvider.GetByComponentIdAndFolder(updatedContact.ComponentIdentifier, updatedContact.FolderId);

                if (originalContact != null && canUpdateContact(originalContact))
                {
                    // Cloned before UpdateContact changes the stored instance, so the event can
                    // carry both the before and after states.
                    originalContactClone = (Contact)originalContact.Clone();

                    updated = true;

                    UpdateContact(originalContact, updatedContact, updateProtocolInfo);

                    result = originalContactClone;

                    transaction.Commit();
                }
            }

            if (updated)
            {
                // Contact is the updated stored instance and OriginalContact is the clone, letting
                // observers compare the two.
                ContactsObserver.OnNext(new ContactEventArgs
                {
                    Type = DatasetArgsType.Updated,
                    Contact = originalContact,
                    OriginalContact = originalContactClone
                });
            }

            return updated;
        }

        protected abstract void PrepareContactUpdate(Contact originalContact);

        public abstract bool Update(Contact updatedContact, out Contact? result);

        public void DeleteByFolder(int folderId)
        {
            IEnumerable<Contact> deletedContacts;
            using (Transaction transaction = DbContext.BeginTransaction())
            {
                // The DeleteContacts hook decides what deleting means. For the client subclass,
                // the rows are flagged rather than removed.
                deletedContacts = DbContext.Contacts.Find(ContactColumn.FolderId, folderId);
                DeleteContacts(deletedContacts);
                transaction.Commit();
            }

            // One Deleted event per contact is raised after commit. An empty folder raises none.
            foreach (Contact contact in deletedContacts)
            {
                ContactsObserver.OnNext(new ContactEventArgs
                {
                    Type = DatasetArgsType.Deleted,
                    Contact = contact
                });
            }
        }

        public bool Delete(Contact contact)
        {
            using (Transaction transaction = DbContext.BeginTransaction())
            {
                // Existence is checked by component identifier and folder, but DeleteContact then
                // acts on the instance passed in, not on one reloaded from storage.
                if (!ContactExists(contact.ComponentIdentifier, contact.FolderId))
                {
                    // Contact doesn't exist
                    return false;
                }

                DeleteContact(contact);
                transaction.Commit();
            }

            ContactsObserver.OnNext(new ContactEventArgs
            {
                Type = DatasetArgsType.Deleted,
                Contact = contact
            });
            return true;
        }

        public void Delete(IReadOnlyList<ulong> contactsIds)
        {
            // A null or empty list returns before a transaction is opened, so no events are
            // raised.
            if (contactsIds == null || !contactsIds.Any())
            {
                return;
            }

            IEnumerable<Contact> deletedContacts;

            using (Transaction transaction = DbContext.BeginTransaction())
            {
                // The contacts are loaded inside the transaction, so the hook and the events
                // receive the loaded entities rather than bare ids.
                deletedContacts = ContactsProvider.GetByIds(contactsIds);

                DeleteContacts(deletedContacts);

                transaction.Commit();
            }

            foreach (Contact contact in deletedContacts)
            {
                ContactsObserver.OnNext(new ContactEventArgs
                {
                    Type = DatasetArgsType.Deleted,
                    Contact = contact
                });
            }
        }

        protected abstract void DeleteContact(Contact contact);

        protected abstract void DeleteContacts(IEnumerable<Contact> contacts);

        /// <summary>
        /// Three cases. If only the incoming contact has a card, a new card is built from its
        /// content and version. If the incoming contact has none, the stored card is cleared. If
        /// both have one, the stored card is overwritten in place.
        /// </summary>
        private void UpdateContactCard(Contact originalContact, Contact updatedContact)
        {
            if (originalContact.ContactCard == null && updatedContact.ContactCard != null)
            {
                originalContact.ContactCard = new ContactCard
                {
                    Content = updatedContact.ContactCard.Content,
                    Version = updatedContact.ContactCard.Version
                };
            }
            else if (updatedContact.ContactCard == null)
            {
                // Also reached when both cards are null, which leaves the null value unchanged.
                originalContact.ContactCard = null;
            }
            else
            {
                originalContact.ContactCard.Content = updatedContact.ContactCard.Content;
                originalContact.ContactCard.Version = updatedContact.ContactCard.Version;
            }
        }

        /// <summary>
        /// Follows the same three cases as the card: create when only the incoming contact has an
        /// image, clear when it has none, otherwise copy content, extension and embedded flag into
        /// the existing image.
        /// </summary>
        private void UpdateContactImage(Contact originalContact, Contact updatedContact)
        {
            if (originalContact.Image == null && updatedContact.Image != null)
            {
                originalContact.Image = new ContactImage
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
        /// Merges by position, not by matching values. Example: with 3 stored and 2 incoming
        /// emails, the first 2 are overwritten and the third is removed. With 1 stored and 3
        /// incoming, the first is overwritten and incoming items 2 and 3 move over.
        /// </summary>
        private void UpdateEmails(Contact originalContact, Contact updatedContact)
        {
            // Snapshot lists make the index pairing stable while the contacts' own collections are
            // changed below.
            List<ContactEmail> originalEmails = originalContact.Emails.ToList();
            List<ContactEmail> updatedEmails = updatedContact.Emails.ToList();
            int commonItemsCount = Math.Min(originalEmails.Count, updatedEmails.Count);

            // Update common items
            for (int i = 0; i < commonItemsCount; i++)
            {
                updatedEmails[i].CopyTo(originalEmails[i]);
            }

            if (originalEmails.Count > updatedEmails.Count)
            {
                // Remove non common originalEmails
                foreach (ContactEmail email in new List<ContactEmail>(originalEmails.Skip(commonItemsCount)))
                {
                    // Removes the email from the contact's collection, not from the snapshot.
                    originalContact.Emails.Remove(email);
                }
            }
            else if (updatedEmails.Count > originalEmails.Count)
            {
                // Copy not common updatedEmails
                foreach (ContactEmail email in new List<ContactEmail>(updatedEmails.Skip(commonItemsCount)))
                {
                    // The same email objects are moved, not copied, so updatedContact loses them
                    // and the caller's instance is changed.
                    updatedContact.Emails.Remove(email);
                    originalContact.Emails.Add(email);
                }
            }
        }

        /// <summary>
        /// Same positional merge as emails. Example: with 2 stored and 0 incoming addresses,
        /// nothing is copied and both stored addresses are removed.
        /// </summary>
        private void UpdateAddresses(Contact originalContact, Contact updatedContact)
        {
            List<ContactAddress> originalAddresses = originalContact.Addresses.ToList();
            List<ContactAddress> updatedAddresses = updatedContact.Addresses.ToList();
            int commonItemsCount = Math.Min(originalAddresses.Count, updatedAddresses.Count);

            // Update common items
            for (int i = 0; i < commonItemsCount; i++)
            {
                updatedAddresses[i].CopyTo(originalAddresses[i]);
            }

            if (originalAddresses.Count > updatedAddresses.Count)
            {
                // Remove non common originalAddresses
                foreach (ContactAddress address in new List<ContactAddress>(originalAddresses.Skip(commonItemsCount)))
                {
                    originalContact.Addresses.Remove(address);
                }
            }
            else if (updatedAddresses.Count > originalAddresses.Count)
            {
                // Copy not common updatedAddresses
                foreach (ContactAddress address in new List<ContactAddress>(updatedAddresses.Skip(commonItemsCount)))
                {
                    // Moves the address object out of updatedContact and into the stored contact.
                    updatedContact.Addresses.Remove(address);
                    originalContact.Addresses.Add(address);
                }
            }
        }

        /// <summary>
        /// Same positional merge. Example: with 0 stored and 2 incoming URLs, both incoming URL
        /// objects move to the stored contact.
        /// </summary>
        private void UpdateUrls(Contact originalContact, Contact updatedContact)
        {
            List<ContactUrl> originalUrls = originalContact.Urls.ToList();
            List<ContactUrl> updatedUrls = updatedContact.Urls.ToList();
            int commonItemsCount = Math.Min(originalUrls.Count, updatedUrls.Count);

            // Update common items
            for (int i = 0; i < commonItemsCount; i++)
            {
                updatedUrls[i].CopyTo(originalUrls[i]);
            }

            if (originalUrls.Count > updatedUrls.Count)
            {
                // Remove non common originalUrls
                foreach (ContactUrl url in new List<ContactUrl>(originalUrls.Skip(commonItemsCount)))
                {
                    originalContact.Urls.Remove(url);
                }
            }
            else if (updatedUrls.Count > originalUrls.Count)
            {
                // Copy not common updatedUrls
                foreach (ContactUrl url in new List<ContactUrl>(updatedUrls.Skip(commonItemsCount)))
                {
                    // updatedContact ends without these URLs after the move.
                    updatedContact.Urls.Remove(url);
                    originalContact.Urls.Add(url);
                }
            }
        }

        /// <summary>
        /// Custom extensions are paired by position too, so reordering the incoming list rewrites
        /// the stored items in that order.
        /// </summary>
        private void UpdateCustomExtensions(Contact originalContact, Contact updatedContact)
        {
            List<ContactCustomExtension> originalExtensions = originalContact.CustomExtensions.ToList();
            List<ContactCustomExtension> updatedExtensions = updatedContact.CustomExtensions.ToList();
            int commonItemsCount = Math.Min(originalExtensions.Count, updatedExtensions.Count);

            // Update common items
            for (int i = 0; i < commonItemsCount; i++)
            {
                updatedExtensions[i].CopyTo(originalExtensions[i]);
            }

            if (originalExtensions.Count > updatedExtensions.Count)
            {
                // Remove non common originalExtensions
                foreach (ContactCustomExtension extension in new List<ContactCustomExtension>(originalExtensions.Skip(commonItemsCount)))
                {
                    originalContact.CustomExtensions.Remove(extension);
                }
            }
            else if (updatedExtensions.Count > originalExtensions.Count)
            {
                // Copy not common updatedExtensions
                foreach (ContactCustomExtension extension in new List<ContactCustomExtension>(updatedExtensions.Skip(commonItemsCount)))
                {
                    // The extension objects themselves move to the stored contact and leave
                    // updatedContact.
                    updatedContact.CustomExtensions.Remove(extension);
                    originalContact.CustomExtensions.Add(extension);
                }
            }
        }

        /// <summary>
        /// Same positional merge. Equal counts only overwrite: 2 stored and 2 incoming telephones
        /// take both copy steps and neither branch below.
        /// </summary>
        private void UpdateTelephones(Contact originalContact, Contact updatedContact)
        {
            List<ContactTelephone> originalTelephones = originalContact.Telephones.ToList();
            List<ContactTelephone> updatedTelephones = updatedContact.Telephones.ToList();
            int commonItemsCount = Math.Min(originalTelephones.Count, updatedTelephones.Count);

            // Update common items
            for (int i = 0; i < commonItemsCount; i++)
            {
                updatedTelephones[i].CopyTo(originalTelephones[i]);
            }

            if (originalTelephones.Count > updatedTelephones.Count)
            {
                // Remove non common originalTelephones
                foreach (ContactTelephone telephone in new List<ContactTelephone>(originalTelephones.Skip(commonItemsCount)))
                {
                    originalContact.Telephones.Remove(telephone);
                }
            }
            else if (updatedTelephones.Count > originalTelephones.Count)
            {
                // Copy not common updatedTelephones
                foreach (ContactTelephone telephone in new List<ContactTelephone>(updatedTelephones.Skip(commonItemsCount)))
                {
                    // Moved objects become part of the stored contact written by UpdateContact.
                    updatedContact.Telephones.Remove(telephone);
                    originalContact.Telephones.Add(telephone);
                }
            }
        }

        /// <summary>
        /// Same positional merge, applied last before the single write in UpdateContact.
        /// </summary>
        private void UpdateInstantMessengers(Contact originalContact, Contact updatedContact)
        {
            List<ContactInstantMessenger> originalIms = originalContact.InstantMessengers.ToList();
            List<ContactInstantMessenger> updatedIms = updatedContact.InstantMessengers.ToList();
            int commonItemsCount = Math.Min(originalIms.Count, updatedIms.Count);

            // Update common items
            for (int i = 0; i < commonItemsCount; i++)
            {
                updatedIms[i].CopyTo(originalIms[i]);
            }

            if (originalIms.Count > updatedIms.Count)
            {
                // Remove non common originalIms
                foreach (ContactInstantMessenger ims in new List<ContactInstantMessenger>(originalIms.Skip(commonItemsCount)))
                {
                    originalContact.InstantMessengers.Remove(ims);
                }
            }
            else if (updatedIms.Count > originalIms.Count)
            {
                // Copy not common updatedIms
                foreach (ContactInstantMessenger ims in new List<ContactInstantMessenger>(updatedIms.Skip(commonItemsCount)))
                {
                    // updatedContact loses each moved messenger entry.
                    updatedContact.InstantMessengers.Remove(ims);
                    originalContact.InstantMessengers.Add(ims);
                }
            }
        }
    }
}
