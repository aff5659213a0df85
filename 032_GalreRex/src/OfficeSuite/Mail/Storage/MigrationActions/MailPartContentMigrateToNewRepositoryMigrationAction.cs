/*
 * Works like the mail data migration, but runs the part-content SQL against the part-content
 * database context, with foreign-key checks switched off around it.
 */
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Properties;
namespace OfficeSuite.Mail.Storage.MigrationActions;

class MailPartContentMigrateToNewRepositoryMigrationAction : IMailPartContentMigrateToNewRepositoryMigrationAction
{
    public void Execute(IMailAccountPartContentDbContext mailAccountPartContentDbContext)
    {
	    mailAccountPartContentDbContext.ExecuteSqlWithPragma("PRAGMA foreign_keys=OFF;",
		    Resources.MailPartContentMigrateToNewRepositoryMigrationAction,
		    "PRAGMA foreign_keys=ON;");
    }
}
