namespace OfficeSuite.Settings.Migrations;

/// <summary>
/// Migrates the dialog settings store, told apart from the other migrators by its type.
/// </summary>
public interface IDialogSettingsMigrator : ISettingsMigrator
{
}
