using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// The contact window's save, below its dialogs: the edited view model is copied into the stored contact
    /// (ContactExtensions.CopyTo) and takes the saved state as its new baseline (PersistChanges).
    /// </summary>
    public class ContactViewModelTests
    {
        private static readonly Account Account = new Account(4, "9a1b2c3d-4e5f-4a6b-8c7d-000000000004");

        /// <summary>
        /// The folders that the contact's window offers: the contact's own, writable, with room for two e-mail
        /// addresses, and another account's read-only one.
        /// </summary>
        internal sealed class Folders : IAggregateContactsService
        {
            public IEnumerable<FolderViewModelExtended> GetAllFoldersExtended() => new[]
            {
                new FolderViewModelExtended(3, Account, "Contacts", "Work", true, 2, 1, 2),
                new FolderViewModelExtended(3, new Account(5, "9a1b2c3d-4e5f-4a6b-8c7d-000000000005"), "Shared", "Other", false, 1, 1, 1),
            };

            public IAsyncEnumerable<IEnumerable<AddressbookEntryViewModel>> GetAllEntries() => throw new NotSupportedException();
            public ContactEntryViewModel GetContactEntry(ulong contactId, Account account) => throw new NotSupportedException();
            public GroupEntryViewModel GetGroupEntry(ulong groupId, Account account) => throw new NotSupportedException();
            public IEnumerable<FolderViewModel> GetAllFolders() => throw new NotSupportedException();
            public Contact GetContact(ulong contactId, Account account) => throw new NotSupportedException();
            public Group GetGroup(ulong groupId, Account account) => throw new NotSupportedException();
            public void SaveContact(Contact contact, Account account) => throw new NotSupportedException();
            public void SaveGroup(ref Group group, Account account) => throw new NotSupportedException();
            public void DeleteContact(ulong contactId, Account account) => throw new NotSupportedException();
            public void DeleteContacts(IReadOnlyList<ulong> contactIds, Account account) => throw new NotSupportedException();
            public void DeleteGroups(IReadOnlyList<ulong> groups, Account account) => throw new NotSupportedException();
            public void DeleteGroup(ulong groupId, Account account) => throw new NotSupportedException();
            public void DeleteEntries(IEnumerable<AddressbookEntryViewModel> entries) => throw new NotSupportedException();
            public void UpdateGroupContact(GroupContact groupContact, Account account) => throw new NotSupportedException();
            public bool ContactExists(ulong contactId, Account account) => throw new NotSupportedException();
            public IEnumerable<Contact> GetContacts(IReadOnlyList<ulong> ids, Account account) => throw new NotSupportedException();
        }

        [Fact]
        public void AContactEditedInItsViewModelIsCopiedToTheStoredContactAndBecomesTheSavedState()
        {
            var stored = new Contact { Id = 7, FolderId = 3, FirstName = "Anna", LastName = "Berg" };
            stored.Emails.Add(new ContactEmail { Email = "anna@example.org", Preference = 1 });
            var viewModel = new ContactViewModel(Account, stored, true, new NullLogger(), new Folders());
            Assert.Equal("Anna Berg", viewModel.FullName);
            Assert.Equal(new[] { Account }, viewModel.Folders.Select(f => f.Account));
            Assert.False(viewModel.HasChanges());

            viewModel.FullName = "Dr. Anna Maria Lind";
            viewModel.Emails.Insert(0, new ContactEmailViewModel("a.lind@example.org", "WORK"));
            viewModel.Emails.Add(new ContactEmailViewModel(" ", "HOME"));
            Assert.True(viewModel.HasChanges());

            viewModel.CopyTo(stored);
            viewModel.PersistChanges(stored.Id);

            Assert.Equal(("Dr.", "Anna", "Maria", "Lind"), (stored.Prefix, stored.FirstName, stored.MiddleName, stored.LastName));
            Assert.Equal("Dr. Anna Maria Lind", stored.DisplayName);
            Assert.Equal("Anna Maria Lind", stored.FileAs);
            Assert.Equal(new[] { ("a.lind@example.org", 1), ("anna@example.org", 0) }, stored.Emails.Select(e => (e.Email, e.Preference)));
            Assert.False(viewModel.HasChanges());
        }
    }
}
