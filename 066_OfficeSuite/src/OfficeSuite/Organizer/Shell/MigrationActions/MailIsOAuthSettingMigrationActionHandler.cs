/*
 * After an app-store migration crosses version 24, marks the account as OAuth when it has a stored
 * refresh token.
 */
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions;

internal class MailIsOAuthSettingMigrationActionHandler : IAccountStoreMigrationActionHandler
{
    private readonly IAccountSettingsService accountSettingsService;

    public MailIsOAuthSettingMigrationActionHandler(IAccountSettingsService accountSettingsService)
    {
        this.accountSettingsService = accountSettingsService;
    }

    public bool CanExecute(MigrationResult migrationResult)
    {
        // OldVersion > 0 excludes a start from version 0; an upgrade from 23 to 24 or later
        // qualifies, while one starting at 24 does not.
        return migrationResult.IsSuccessful && migrationResult.DatabaseType == DbContextType.AppStoreDbContext &&
               migrationResult.OldVersion > 0 && migrationResult.OldVersion < 24 && migrationResult.NewVersion >= 24;
    }

    public void Execute(MigrationResult migrationResult)
    {
        // A null or empty refresh token leaves IsOAuth untouched rather than setting it to false.
        if (!string.IsNullOrEmpty(accountSettingsService.GetValue<string>(AccountSettingsDefinitions.RefreshToken)))
            accountSettingsService.SetValue(AccountSettingsDefinitions.IsOAuth, true);
    }
}
