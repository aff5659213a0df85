/*
 * After a mail-account migration crosses version 24, dispatches on the migration result's schema
 * to move data into the new repository. The main schema runs the mail-data action against the mail
 * account context, and the part_content schema runs the part-content action against its own
 * context. Each action is timed under a PerformanceMonitor with the logger.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.MigrationActions;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions;

internal class MailNewRepositoryMigrationActionHandler : IAccountStoreMigrationActionHandler
{
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;
    private readonly IMailDataMigrateToNewRepositoryMigrationAction mailDataMigrateToNewRepositoryMigrationAction;
    private readonly IMailPartContentMigrateToNewRepositoryMigrationAction mailPartContentMigrateToNewRepositoryMigrationAction;
    private readonly ILogger logger;

    public MailNewRepositoryMigrationActionHandler(IMailAccountDbContext mailAccountDbContext,
        IMailAccountPartContentDbContext mailAccountPartContentDbContext,
        IMailDataMigrateToNewRepositoryMigrationAction mailDataMigrateToNewRepositoryMigrationAction,
        IMailPartContentMigrateToNewRepositoryMigrationAction mailPartContentMigrateToNewRepositoryMigrationAction,
        ILogger logger)
    {
        this.mailAccountDbContext = mailAccountDbContext;
        this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
        this.mailDataMigrateToNewRepositoryMigrationAction = mailDataMigrateToNewRepositoryMigrationAction;
        this.mailPartContentMigrateToNewRepositoryMigrationAction = mailPartContentMigrateToNewRepositoryMigrationAction;
        this.logger = logger;
    }

    public bool CanExecute(MigrationResult migrationResult)
    {
        // Schema is not checked here, so results for any schema of the mail account database pass;
        // the switch in Execute picks the work.
        return migrationResult.IsSuccessful && migrationResult.DatabaseType == DbContextType.MailAccountDbContext && migrationResult.OldVersion > 0 && migrationResult.OldVersion < 24 && migrationResult.NewVersion >= 24;
    }

    public void Execute(MigrationResult migrationResult)
    {
        // Any schema other than main and part_content matches no case and does nothing.
        switch (migrationResult.Schema)
        {
            case "main":
            {
                // The using block disposes the monitor when the action returns or throws;
                // exceptions from the action are not caught here and reach the caller.
                using (new PerformanceMonitor(logger, "Mail data newRepository migration action"))
                {
                    mailDataMigrateToNewRepositoryMigrationAction.Execute(mailAccountDbContext);
                }

                break;
            }
            case "part_content":
            {
                // Has its own label, distinct from the main-schema one.
                using (new PerformanceMonitor(logger, "Mail part content newRepository migration action"))
                {
                    mailPartContentMigrateToNewRepositoryMigrationAction.Execute(mailAccountPartContentDbContext);
                }

                break;
            }
        }
    }
}
