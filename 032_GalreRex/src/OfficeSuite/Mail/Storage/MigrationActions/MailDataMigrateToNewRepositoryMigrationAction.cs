using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Properties;
namespace OfficeSuite.Mail.Storage.MigrationActions;

class MailDataMigrateToNewRepositoryMigrationAction : IMailDataMigrateToNewRepositoryMigrationAction
{
    public void Execute(IMailAccountDbContext mailAccountDbContext)
	{
		// Foreign key checks are turned off around the migration script so that tables can be
		// moved between layouts, and they are turned back on afterwards.
		mailAccountDbContext.ExecuteSqlWithPragma("PRAGMA foreign_keys=OFF;",
			Resources.MailDataMigrateToNewRepositoryMigrationAction,
			"PRAGMA foreign_keys=ON;");
	}
}
