namespace OfficeSuite.Settings.Migrations;

/// <summary>
/// Migrates the OfficeSuite settings store, told apart from the other migrators by its type.
/// </summary>
public interface IOfficeSuiteSettingsMigrator : ISettingsMigrator
{
}
