using GalreRex.Mail.Storage.Data;

namespace GalreRex.Mail.Storage.MigrationActions;

/// <summary>
/// Step that moves part content into the new repositories of the part content database.
/// </summary>
public interface IMailPartContentMigrateToNewRepositoryMigrationAction
{
    void Execute(IMailAccountPartContentDbContext mailAccountPartContentDbContext);
}
