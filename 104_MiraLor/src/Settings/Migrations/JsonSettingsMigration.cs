/*
 * Base for settings migrations; adds nothing to SettingsMigrationBase.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings.Migrations
{
	public abstract class JsonSettingsMigration : SettingsMigrationBase
	{
	}
}
