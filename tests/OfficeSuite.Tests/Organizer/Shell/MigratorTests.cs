using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Shell
{
    public class MigratorTests
    {
        private static MigrationResult Result(DbContextType type, int oldVersion, int newVersion, bool ok = true) =>
            new MigrationResult(new Account(1, "guid"), type, "main", oldVersion, newVersion, ok);

        [Theory]
        [InlineData(3, 12, true, true)]
        [InlineData(0, 12, true, false)]
        [InlineData(3, 5, true, false)]
        [InlineData(3, 12, false, false)]
        public void Contacts_account_is_rebuilt_only_when_an_old_store_crosses_the_initial_migration(int from, int to, bool ok, bool expected)
        {
            var migrator = new ContactsAccountIntroductionMigrator(new StorageFixture.FolderSettings("unused"));

            Assert.Equal(expected, migrator.NeedsAccountRebuild(new[] { Result(DbContextType.Contacts, from, to, ok) }));
        }

        [Fact]
        public void Mail_is_resynchronized_when_a_fresh_mail_store_meets_existing_contacts()
        {
            var migrator = new MailAccountResynchronizationMigrator();

            Assert.True(migrator.NeedsResynchronization(new[] { Result(DbContextType.MailAccountStore, 0, 4), Result(DbContextType.Contacts, 2, 12) }));
        }

        [Fact]
        public void Mail_resynchronization_rules()
        {
            var migrator = new MailAccountResynchronizationMigrator();

            Assert.False(migrator.NeedsResynchronization(null));
            Assert.False(migrator.NeedsResynchronization(new[] { Result(DbContextType.MailAccountStore, 0, 4), Result(DbContextType.Contacts, 0, 12) }));
            Assert.True(migrator.NeedsResynchronization(new[] { Result(DbContextType.MailAccountStore, 0, 4) }));
            Assert.False(migrator.NeedsResynchronization(new[] { Result(DbContextType.MailAccountStore, 2, 4) }));
            Assert.False(migrator.NeedsResynchronization(new[] { Result(DbContextType.MailAccountStore, 0, 4, false) }));
        }
    }
}
