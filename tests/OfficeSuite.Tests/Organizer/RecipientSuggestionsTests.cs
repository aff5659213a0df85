using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Storage.Cache;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// What the compose window's address boxes suggest for the typed text (005's RecipientSuggestions, which their
    /// filtering behavior asks, on the Organizer's application object): every user account's sources are searched,
    /// the senders that the user hid (the application store's ignored addresses) are left out, an address found
    /// twice is suggested once, and the addresses that start with the text come first.
    /// </summary>
    public class RecipientSuggestionsTests : IDisposable
    {
        private sealed class OrganizerAccount(Account account) : IOrganizerAccount
        {
            public Account Account { get; } = account;
            public OfficeSuite.Organizer.Common.Enums.AccountType AccountType => default;
            public int AccountOrder { get; set; } = account.Id;
            public bool IsLocal => false;
            public bool IsTemp => false;
            public void Load() { }
            public void Run() { }
            public T GetAccount<T>() where T : class => null;
            public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults) { }
            public Task ShutdownAsync() => Task.CompletedTask;
            public Task DisconnectFromDatabaseAsync() => Task.CompletedTask;
            public Task DeleteAccountCredentialsAsync() => Task.CompletedTask;
            public Task StartLocalServicesAsync() => Task.CompletedTask;
            public Task StopLocalServicesAsync() => Task.CompletedTask;
            public Task GoOnlineAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task GoOfflineAsync(OfflineReason offlineReason, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public IEnumerator<IAccount> GetEnumerator() => Enumerable.Empty<IAccount>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// The addresses that an account's mail store holds, searched as the store's address search is: by a part of the address.
        /// </summary>
        private sealed class MailAddresses(Dictionary<int, string[]> byAccount) : IRecipientSource
        {
            public RecipientType RecipientSourceType => RecipientType.Email;

            public Task<IEnumerable<AccountRecipient>> SearchAsync(Account account, string text, CancellationToken cancellationToken) =>
                Task.FromResult(byAccount[account.Id].Where(address => address.Contains(text))
                    .Select(address => new AccountRecipient(account, 0, RecipientSource.Mail, address, address, RecipientType.Email)));
        }

        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task The_typed_text_is_searched_in_every_account_without_the_hidden_senders_and_prefix_matches_come_first()
        {
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            using var store = new AppStoreDbContext(new DataSource(fixture.FileProvider.GetApplicationStoreFileName(), "main"), DataConnectionOptions.Blocking, fixture.Logger);
            var application = new OrganizerApplication(fixture.Logger, null, null, null, account => new OrganizerAccount(account), null, store, null, null, null,
                new IgnoredEmailAddressesService(store, new DataCache<IIgnoredEmailAddresses>()));
            application.AddAccount(new Account(2, "first"));
            application.AddAccount(new Account(3, "second"));
            application.AddIgnoredEmailAddresses(new[] { new EmailAddress { Address = "anna.news@example.org" } });
            var source = new MailAddresses(new Dictionary<int, string[]>
            {
                [2] = new[] { "maria.anna@example.org", "anna@example.org", "anna.news@example.org", "bob@example.org" },
                [3] = new[] { "anna@example.org", "joanna@example.org" },
            });
            var suggestions = new RecipientSuggestions(fixture.Logger, application, new IRecipientSource[] { source }, new IRemoteRecipientSource[0], new AccountRecipientFilter());

            IEnumerable<AccountRecipient> found = await suggestions.SearchAsync("anna", RecipientType.All, CancellationToken.None);

            Assert.Equal(new[] { "anna@example.org", "joanna@example.org", "maria.anna@example.org" }, found.Select(r => r.Email));
        }

        /// <summary>
        /// Of the contacts found for one address, the one with a first and a last name is suggested, also when another
        /// contact's name is as long.
        /// </summary>
        [Fact]
        public void Of_the_contacts_with_one_address_the_one_with_a_full_name_is_suggested()
        {
            var account = new Account(2, "first");
            var group = new[]
            {
                new AccountRecipient(account, 1, RecipientSource.Contacts, "Ann Lee", "ann@example.org", RecipientType.Email),
                new AccountRecipient(account, 2, RecipientSource.Contacts, "Ann Ray", "ann@example.org", RecipientType.Email, "Ann", "Ray"),
            }.GroupBy(r => r.GetRecipientAddress()).Single();

            Assert.Equal("Ann Ray", new AccountRecipientFilter().FilterGroup(group).DisplayName);
        }
    }
}
