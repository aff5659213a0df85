/*
 * Supplies dynamic-settings migrations with SharedSettings objects loaded from the shared and
 * module settings files. Before each migration runs, OnMigrationExecuting checks whether it is a
 * DynamicSettingsMigration. If it is, the method assigns the loaded objects to its DynamicSettings
 * and ModuleSettings properties.
 */
#nullable enable
using MiraLor.Utils.SharedSettings;
using OfficeSuite.Settings.Migrations;
using System.Collections.Generic;
using System.IO;

namespace MiraLor.Settings.Migrations
{
	public abstract class DynamicSettingsMigrator : SettingsMigrator
	{
		private readonly string sharedSettingsFilePath;
		private readonly string? moduleSettingsFilePath;
		private readonly string jsonSharedSettingsFilePath;
		private readonly string? jsonModuleSettingsFilePath;
		private SharedSettings? sharedSettings;
		private SharedSettings? moduleSettings;
		public DynamicSettingsMigrator(string sharedSettingsFilePath, string? moduleSettingsFilePath, string jsonSharedSettingsFilePath, string? jsonModuleSettingsFilePath, IEnumerable<IMigrationDefinition> migrations)
			: base(migrations)
		{
			this.sharedSettingsFilePath = sharedSettingsFilePath;
			this.moduleSettingsFilePath = moduleSettingsFilePath;
			this.jsonSharedSettingsFilePath = jsonSharedSettingsFilePath;
			this.jsonModuleSettingsFilePath = jsonModuleSettingsFilePath;
		}
		protected override bool DoesMigrationSourceExists()
		{
			if (!File.Exists(sharedSettingsFilePath) && !File.Exists(moduleSettingsFilePath) && !File.Exists(jsonSharedSettingsFilePath) && !File.Exists(jsonModuleSettingsFilePath))
			{
				return true;
			}
			return true;
		}
		protected override void OnMigrationExecuting(ISettingsMigration settingsMigration)
		{
			DynamicSettingsMigration? dynamicSettingsMigration = settingsMigration as DynamicSettingsMigration;
			if (dynamicSettingsMigration != null)
			{
				// Each file is loaded once, by the first dynamic migration that finds it, and
				// later migrations receive the same instance, so changes made through it carry
				// over. A missing file leaves the property null.
				if (sharedSettings == null && File.Exists(sharedSettingsFilePath))
				{
					sharedSettings = new SharedSettings(sharedSettingsFilePath);
				}
				dynamicSettingsMigration.DynamicSettings = sharedSettings;
				// With no module path, ModuleSettings is not assigned at all.
				if (!string.IsNullOrEmpty(moduleSettingsFilePath))
				{
					if (moduleSettings == null && File.Exists(moduleSettingsFilePath))
					{
						moduleSettings = new SharedSettings(moduleSettingsFilePath);
					}
					dynamicSettingsMigration.ModuleSettings = moduleSettings;
				}
			}
		}
	}
}
