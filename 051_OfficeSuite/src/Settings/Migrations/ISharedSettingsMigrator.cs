namespace OfficeSuite.Settings.Migrations;

/// <summary>
/// Migrates the shared settings store, told apart from the other migrators by its type.
/// </summary>
public interface ISharedSettingsMigrator : ISettingsMigrator
{
}
