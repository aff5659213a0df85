/*
 * Base for migrations that receive shared and module settings as dynamic objects.
 */
namespace MiraLor.Settings.Migrations
{
	public abstract class DynamicSettingsMigration : SettingsMigrationBase
	{
		public dynamic? DynamicSettings { get; set; }

		public dynamic? ModuleSettings { get; set; }
	}
}
