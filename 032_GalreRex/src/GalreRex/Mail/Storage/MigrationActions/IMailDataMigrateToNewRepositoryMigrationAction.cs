/*
 * Declares a migration step that runs against a mail account data context.
 */
using OfficeSuite.Mail.Storage.Data;

namespace OfficeSuite.Mail.Storage.MigrationActions;

public interface IMailDataMigrateToNewRepositoryMigrationAction
{
    void Execute(IMailAccountDbContext mailAccountDbContext);
}
