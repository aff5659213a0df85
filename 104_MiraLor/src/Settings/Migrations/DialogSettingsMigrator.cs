/*
 * Runs the single dialog settings migration, numbered 1, against one file. The given path fills
 * the JSON shared-settings slot of DynamicSettingsMigrator, and every other path is null.
 */
#nullable enable
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;

namespace MiraLor.Settings.Migrations
{
	internal class DialogSettingsMigrator : DynamicSettingsMigrator, IDialogSettingsMigrator, ISettingsMigrator
	{
		private static readonly IMigrationDefinition[] migrations = new IMigrationDefinition[1]
		{
			new MigrationDefinition<DialogSettingsMigration_1>(1)
		};
		public DialogSettingsMigrator(string dialogSettingsFilePath)
			: base(null!, null, dialogSettingsFilePath, null, migrations)
		{
		}
	}
}
