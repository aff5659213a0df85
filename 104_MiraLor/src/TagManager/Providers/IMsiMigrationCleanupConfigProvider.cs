/*
 * Contract returning the MSI migration cleanup configuration.
 */
using OfficeSuite.TagManager.MsiMigration;

namespace MiraLor.TagManager.Providers;

public interface IMsiMigrationCleanupConfigProvider
{
    MsiMigrationCleanupConfig GetMigrationCleanupConfig();
}
