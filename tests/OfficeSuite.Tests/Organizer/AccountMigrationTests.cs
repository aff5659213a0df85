using OfficeSuite.Contacts.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Setup;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Tests.Calendar;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The accounts' migration wizards as the Organizer's presentation registrations give them: the contacts accounts'
    /// (to the menu bar and the contact window) is offered while a contacts account still has to move to an OAuth
    /// sign-in, and no longer once none has, the accounts being read again at each ask; the mail accounts' (to the menu
    /// bar, the folder tree and the calendar's add popup) has its counters count again when an account comes or goes,
    /// and counts no account whose migration has not started.
    /// </summary>
    [Collection("ServiceLocator")]
    public class AccountMigrationTests
    {
        [Fact]
        public void The_migration_is_offered_only_while_a_contacts_account_needs_it()
        {
            bool gmailNeedsMigration = true;
            IContactsAccount Account(int id, System.Func<bool> needsMigration) => new CalendarDatasetEventListenerTests.Events<IContactsAccount>(
                call => call.MethodName == "get_NeedsOAuthMigration" ? (object)needsMigration() : new Account(id, "7b1e0c55-0000-4000-8000-00000000000" + id)).Object;
            var accounts = new[] { Account(1, () => false), Account(2, () => gmailNeedsMigration) };
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddOrganizerPresentationServices();
            scope.Services.AddSingleton<IApplication>(new CalendarDatasetEventListenerTests.Events<IApplication>(call => accounts).Object);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<IWindowsManager>(provider => null);
            var migration = scope.BuildContainer().ServiceProvider.GetService<IContactsAccountMigrationWindowService>();

            Assert.True(migration.ThereAreAccountsToMigrate());
            gmailNeedsMigration = false;
            Assert.False(migration.ThereAreAccountsToMigrate());
        }

        [Fact]
        public void The_mail_accounts_migration_is_counted_again_when_an_account_comes_or_goes()
        {
            var application = new CalendarDatasetEventListenerTests.Events<IMailApplication>(
                call => call.MethodName == "get_AccountsToMigrate" ? new[] { new Account(4, "7b1e0c55-0000-4000-8000-000000000004") } : null);
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddOrganizerPresentationServices();
            scope.Services.AddSingleton<IMailApplication>(application.Object);
            scope.Services.AddSingleton<IAccountHostDataProvider>(provider => null);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<IWindowsManager>(provider => null);
            var migration = scope.BuildContainer().ServiceProvider.GetService<IAccountMigrationWindowService>();
            int changes = 0;
            migration.ValidAccountsCountChanged += (sender, e) => changes++;

            application.Raise("AccountAdded", new AccountEventArgs());
            application.Raise("AccountRemoved", new AccountEventArgs());

            Assert.Equal(2, changes);
            Assert.Equal(0, migration.ValidAccountsCount);
        }
    }
}