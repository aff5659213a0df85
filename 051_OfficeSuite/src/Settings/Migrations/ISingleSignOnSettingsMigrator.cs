namespace OfficeSuite.Settings.Migrations;

/// <summary>
/// Migrates the single sign-on settings store, told apart from the other migrators by its type.
/// </summary>
public interface ISingleSignOnSettingsMigrator : ISettingsMigrator
{
}
