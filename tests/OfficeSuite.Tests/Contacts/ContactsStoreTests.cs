using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// The contacts store of an account, on the files its migrations make, through the account
    /// context that the contacts storage registrations build.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class ContactsStoreTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(4, "9a1b2c3d-4e5f-4a6b-8c7d-000000000004");
        private readonly AccountSettingsDbContext settingsStore;
        private readonly List<OfficeSuite.DependencyInjection.IServiceProvider> accountProviders = new List<OfficeSuite.DependencyInjection.IServiceProvider>();

        public ContactsStoreTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.True(new ContactsAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().Single().IsSuccessful);
            new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            settingsStore = new AccountSettingsDbContext(new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore), "main"), DataConnectionOptions.Blocking, fixture.Logger);
        }

        public void Dispose()
        {
            accountProviders.ForEach(provider => provider.Teardown());
            settingsStore.Dispose();
            fixture.Dispose();
        }

        /// <summary>
        /// A context on the account's contacts store, as the account scope builds it; the store
        /// opened before is closed, as one file takes one context at a time.
        /// </summary>
        private IContactsAccountDbContext OpenStore()
        {
            accountProviders.ForEach(provider => provider.GetService<IContactsAccountDbContext>().Dispose());
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IStorageFileProvider>(fixture.FileProvider);
            scope.BuildServiceProvider();
            OfficeSuite.DependencyInjection.IServiceProvider provider = scope.CreateChildScope<IOrganizerAccount>(child =>
            {
                child.Services.AddSingleton(account);
                child.Services.AddSingleton<IAccountSettingsService>(new AccountSettingsService(fixture.Logger, settingsStore));
                child.AddContactsStorageOrganizerAccountServices();
            });
            accountProviders.Add(provider);
            return provider.GetService<IContactsAccountDbContext>();
        }

        private static Folder NewFolder(IContactsAccountDbContext store, string name)
        {
            var folder = new Folder { Name = name };
            store.Folders.Insert(folder);
            return folder;
        }

        private static Contact NewContact(ulong folderId, string displayName, params string[] emails)
        {
            var contact = new Contact { FolderId = folderId, DisplayName = displayName, FirstName = displayName.Split(' ')[0] };
            foreach (string email in emails)
            {
                contact.Emails.Add(new ContactEmail { Email = email, Purpose = "work", Preference = 1 });
            }
            return contact;
        }

        [Fact]
        public void ContactWithItsGroup_IsStoredReadBackUpdatedAndDeleted()
        {
            var store = OpenStore();
            Folder folder = NewFolder(store, "Address book");
            Contact contact = NewContact(folder.Id, "Ada Lovelace", "ada@example.org");
            contact.Telephones.Add(new ContactTelephone { Telephone = "+44 20 7946 0000", Purpose = "home" });
            store.Contacts.Insert(contact);
            var group = new Group { FolderId = folder.Id, Name = "Friends" };
            group.GroupContacts.Add(new GroupContact { Contact = contact, ContactDisplayName = contact.DisplayName });
            store.Groups.Insert(group);

            var reopened = OpenStore();
            Contact read = reopened.Contacts.Find(contact.Id);
            Assert.Equal("Ada Lovelace", read.DisplayName);
            Assert.Equal("ada@example.org", Assert.Single(read.Emails).Email);
            Assert.Equal("+44 20 7946 0000", Assert.Single(read.Telephones).Telephone);
            GroupContact member = Assert.Single(Assert.Single(reopened.Groups.FindGroupsByName("friends")).GroupContacts);
            Assert.Equal(contact.Id, member.ContactId);
            Assert.Equal("Ada Lovelace", member.Contact.DisplayName);

            read.DisplayName = "Ada King";
            read.Emails.Remove(read.Emails.Single());
            read.Emails.Add(new ContactEmail { Email = "countess@example.org", Purpose = "home", Preference = 2 });
            reopened.Contacts.Update(read);

            reopened = OpenStore();
            Contact updated = reopened.Contacts.Find(contact.Id);
            Assert.Equal("Ada King", updated.DisplayName);
            Assert.Equal("countess@example.org", Assert.Single(updated.Emails).Email);

            reopened.Contacts.Delete(updated);
            var afterDelete = OpenStore();
            Assert.Null(afterDelete.Contacts.Find(contact.Id));
            Assert.Empty(afterDelete.ContactEmails.Find(ContactEmailColumn.ContactId, contact.Id));
            Assert.Empty(Assert.Single(afterDelete.Groups.FindGroupsByName("Friends")).GroupContacts);
        }

        [Fact]
        public void InsertingAContactWithAStoredDetail_FailsAndStoresNothing()
        {
            var store = OpenStore();
            Folder folder = NewFolder(store, "Address book");
            Contact stored = NewContact(folder.Id, "Grace Hopper", "grace@example.org");
            store.Contacts.Insert(stored);

            Contact copy = NewContact(folder.Id, "Grace Copy");
            copy.Emails.Add(stored.Emails.Single());

            Assert.Throws<InvalidOperationException>(() => store.Contacts.Insert(copy));
            Assert.Single(OpenStore().Contacts.AsEnumerable());
        }

        [Fact]
        public void GetByEmail_IgnoresCaseAndGivesEachContactOnce()
        {
            var store = OpenStore();
            Folder folder = NewFolder(store, "Address book");
            store.Contacts.Insert(NewContact(folder.Id, "Alan Turing", "alan@example.org", "ALAN@example.org"));
            store.Contacts.Insert(NewContact(folder.Id, "Quote O'Brien", "o'brien@example.org"));

            Assert.Equal("Alan Turing", Assert.Single(store.Contacts.GetByEmail("Alan@Example.org")).DisplayName);
            Assert.Equal("Quote O'Brien", Assert.Single(store.Contacts.GetByEmail("o'brien@example.org")).DisplayName);
        }

        [Fact]
        public void GroupNamePrefix_MatchesWildcardsLiterally()
        {
            var store = OpenStore();
            Folder folder = NewFolder(store, "Address book");
            store.Groups.Insert(new Group { FolderId = folder.Id, Name = "Team_A" });
            store.Groups.Insert(new Group { FolderId = folder.Id, Name = "TeamBA" });

            Assert.Equal("Team_A", Assert.Single(store.Groups.FindGroupsByNameStartingWith("Team_")).Name);
            Assert.Equal(2, store.Groups.FindGroupsByNameStartingWith("team").Count);
        }

        [Fact]
        public void RemovingAFolder_DeletesItsContactsAndGroupsAndTellsWhichOnes()
        {
            var store = OpenStore();
            Folder kept = NewFolder(store, "Kept");
            Folder removed = NewFolder(store, "Removed");
            Contact keptContact = NewContact(kept.Id, "Kept Contact");
            Contact removedContact = NewContact(removed.Id, "Removed Contact");
            store.Contacts.Insert(new[] { keptContact, removedContact });
            var group = new Group { FolderId = removed.Id, Name = "Old group" };
            group.GroupContacts.Add(new GroupContact { Contact = removedContact });
            group.GroupContacts.Add(new GroupContact { ContactEmail = "someone@example.org" });
            store.Groups.Insert(group);
            IReadOnlyList<Contact> deletedContacts = null;
            IReadOnlyList<GroupMinData> deletedGroups = null;
            store.ContactsDeleted += (sender, contacts) => deletedContacts = contacts;
            store.GroupsDeleted += (sender, groups) => deletedGroups = groups;

            store.Folders.Delete(removed);

            Assert.Equal(removedContact.Id, Assert.Single(deletedContacts).Id);
            GroupMinData deletedGroup = Assert.Single(deletedGroups);
            Assert.Equal((group.Id, "Old group", 1ul), (deletedGroup.Id, deletedGroup.DisplayName, deletedGroup.ContactsCount));
            var reopened = OpenStore();
            Assert.Equal(keptContact.Id, Assert.Single(reopened.Contacts.AsEnumerable()).Id);
            Assert.Empty(reopened.Groups.AsEnumerable());
        }

        [Fact]
        public void MigrationSql_IsRefusedWhenAStatementIsMissing()
        {
            var store = OpenStore();

            Assert.Throws<ArgumentNullException>(() => store.ExecuteSqlWithPragma("PRAGMA foreign_keys=OFF;", "", "PRAGMA foreign_keys=ON;"));
            Assert.Throws<ArgumentNullException>(() => store.ExecuteSqlWithPragma(null, "SELECT 1;", "PRAGMA foreign_keys=ON;"));
        }
    }
}
