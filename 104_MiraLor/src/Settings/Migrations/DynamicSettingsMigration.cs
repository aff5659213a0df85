namespace MiraLor.Settings.Migrations
{
	public abstract class DynamicSettingsMigration : SettingsMigrationBase
	{
		public object? DynamicSettings { get; set; }

		public object? ModuleSettings { get; set; }
	}
}
