namespace OfficeSuite.Settings.Migrations;

/// <summary>
/// Migrates the application settings store, told apart from the other migrators by its type.
/// </summary>
public interface IApplicationSettingsMigrator : ISettingsMigrator
{
}
