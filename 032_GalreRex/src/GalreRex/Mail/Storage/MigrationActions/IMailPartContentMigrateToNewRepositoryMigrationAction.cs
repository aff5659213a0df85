/*
 * Declares a migration step that runs against an account's part content data context.
 */
using OfficeSuite.Mail.Storage.Data;

namespace OfficeSuite.Mail.Storage.MigrationActions;

public interface IMailPartContentMigrateToNewRepositoryMigrationAction
{
    void Execute(IMailAccountPartContentDbContext mailAccountPartContentDbContext);
}
