using OfficeSuite.Contacts.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Tests.Calendar;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// The contacts accounts' migration wizard as the Organizer's presentation registrations give it to the menu bar and
    /// the contact window: it is offered while a contacts account still has to move to an OAuth sign-in, and no longer
    /// once none has, the accounts being read again at each ask.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ContactsAccountMigrationTests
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
    }
}
