using GalreRex.Mail.Storage.Data;

namespace GalreRex.Mail.Storage.MigrationActions;

/// <summary>
/// Step that moves account data into the new repositories.
/// </summary>
public interface IMailDataMigrateToNewRepositoryMigrationAction
{
    void Execute(IMailAccountDbContext mailAccountDbContext);
}
