using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The Organizer's application object as the program asks for it (IMailApplication): the accounts it
    /// keeps, the default account and the shutdown.
    /// </summary>
    public class OrganizerApplicationTests
    {
        private sealed class OrganizerAccount : IOrganizerAccount
        {
            public OrganizerAccount(Account account, int order, bool isLocal = false)
            {
                Account = account;
                AccountOrder = order;
                IsLocal = isLocal;
            }

            public Account Account { get; }
            public OfficeSuite.Organizer.Common.Enums.AccountType AccountType => default;
            public int AccountOrder { get; set; }
            public bool IsLocal { get; }
            public bool IsTemp => false;
            public int Shutdowns { get; private set; }
            public void Load() { }
            public void Run() { }
            public T GetAccount<T>() where T : class => null;
            public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults) { }
            public Task ShutdownAsync() { Shutdowns++; return Task.CompletedTask; }
            public Task DisconnectFromDatabaseAsync() => Task.CompletedTask;
            public Task DeleteAccountCredentialsAsync() => Task.CompletedTask;
            public Task StartLocalServicesAsync() => Task.CompletedTask;
            public Task StopLocalServicesAsync() => Task.CompletedTask;
            public Task GoOnlineAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task GoOfflineAsync(OfflineReason offlineReason, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public IEnumerator<IAccount> GetEnumerator() => Enumerable.Empty<IAccount>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private readonly Dictionary<Account, OrganizerAccount> made = new Dictionary<Account, OrganizerAccount>();
        private readonly Account local = new Account(1, "local");
        private readonly Account first = new Account(2, "first");
        private readonly Account second = new Account(3, "second");

        private IMailApplication Start(IApplicationSettingsService settings = null) =>
            new OrganizerApplication(new StorageFixture.RecordingLogger(), null, null, null,
                account => made[account] = new OrganizerAccount(account, account.Id == 1 ? 100 : 10 - account.Id, account.Id == 1), settings, null, null, null, null, null);

        [Fact]
        public async Task Accounts_keep_their_order_and_the_default_moves_on_when_it_is_removed()
        {
            IMailApplication application = Start();
            var defaults = new List<Account>();
            application.DefaultAccountChanged += (s, e) => defaults.Add(e.Account);

            application.AddAccount(local);
            application.AddAccount(first);
            application.AddAccount(second);
            application.AddAccount(first);

            Assert.Equal(new[] { second, first, local }, application.AllAccounts);
            Assert.Equal(new[] { second, first }, application.UserAccounts);
            Assert.Same(first, application.DefaultAccount);

            await application.RemoveAccountAsync(first);

            Assert.Same(second, application.DefaultAccount);
            Assert.Equal(new[] { first, second }, defaults);
            Assert.Equal(1, made[first].Shutdowns);
            Assert.Equal(new[] { second, local }, application.GetAccounts());
        }

        [Fact]
        public void The_stored_default_account_becomes_the_default_when_it_comes_and_a_new_default_is_stored()
        {
            var settings = new OrganizerAccountTests.Settings();
            settings.SetValue(ApplicationSettingsDefinitions.DefaultAccountGuid, "second");
            IMailApplication application = Start(settings);

            application.AddAccount(first);
            Assert.Same(first, application.DefaultAccount);
            Assert.Equal("second", settings.GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid));

            application.AddAccount(second);
            Assert.Same(second, application.DefaultAccount);

            application.DefaultAccount = first;
            Assert.Equal("first", settings.GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid));
        }

        [Fact]
        public async Task Shutdown_starts_once_and_shuts_every_account_down()
        {
            IMailApplication application = Start();
            application.AddAccount(local);
            application.AddAccount(first);
            int starting = 0;
            application.ShutdownStarting += (s, e) => starting++;

            await application.ShutdownAsync();
            await application.ShutdownAsync();

            Assert.True(application.HasShutdownStarted);
            Assert.Equal(1, starting);
            Assert.Equal(1, made[local].Shutdowns);
            Assert.Equal(1, made[first].Shutdowns);
        }
    }
}
