/*
 * Converts two theme settings, stored as binary-formatted lists, into JSON strings; subclasses
 * call these methods during a migration. Each method reads IThemeSettings and deserializes the
 * obsolete byte array. It copies every entry into the newer settings type and serializes the list
 * to JSON with the generated context. It then stores the JSON in the new property, clears the
 * obsolete one and writes the settings back.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using MiraLor.Controls.SideBars.ThemesSideBar;
using MiraLor.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Settings.Migrations
{
	public abstract class BinaryPropertiesToJsonSettingsMigration : SettingsMigrationBase
	{
		protected void MigrateSavedThemeColorSets(ISettingsRepository settingsRepository)
		{
			IThemeSettings themeSettings = settingsRepository.Read<IThemeSettings>();
			byte[] obsoleteSavedThemeColorSets = themeSettings.ObsoleteSavedThemeColorSets;
			// Null or empty data leaves the settings untouched and skips the write, so running the
			// step again after a successful run does nothing.
			if (obsoleteSavedThemeColorSets != null && obsoleteSavedThemeColorSets.Length != 0)
			{
				List<ThemeColorSetSettings2> obj = (from x in DeserializeFromBinary<List<ThemeColorSetSettings>>(obsoleteSavedThemeColorSets)
					select new ThemeColorSetSettings2
					{
						// The null-conditional access turns a null entry in the old list into an
						// entry with null Colors and ThemeSetName.
						Colors = x?.Colors,
						ThemeSetName = x?.ThemeSetName
					}).ToList();
				string savedThemeColorSets = ObjectSerializer.SerializeToJson(obj, JsonSourceGenerationContext.Default.ListThemeColorSetSettings2);
				themeSettings.SavedThemeColorSets = savedThemeColorSets;
				themeSettings.ObsoleteSavedThemeColorSets = null;
				settingsRepository.Write(themeSettings);
			}
		}
		protected void MigrateSavedThemeFontSets(ISettingsRepository settingsRepository)
		{
			IThemeSettings themeSettings = settingsRepository.Read<IThemeSettings>();
			byte[] obsoleteSavedThemeFontsSets = themeSettings.ObsoleteSavedThemeFontsSets;
			if (obsoleteSavedThemeFontsSets != null && obsoleteSavedThemeFontsSets.Length != 0)
			{
				List<ThemeFontSetSettings2> obj = (from x in DeserializeFromBinary<List<ThemeFontSetSettings>>(obsoleteSavedThemeFontsSets)
					select new ThemeFontSetSettings2
					{
						ComplexScript = x.ComplexScript,
						EastAsianScript = x.EastAsianScript,
						LatinScript = x.LatinScript,
						MajorFont = x.MajorFont,
						MinorFont = x.MinorFont,
						Name = x.Name
					}).ToList();
				string savedThemeFontsSets = ObjectSerializer.SerializeToJson(obj, JsonSourceGenerationContext.Default.ListThemeFontSetSettings2);
				themeSettings.SavedThemeFontsSets = savedThemeFontsSets;
				themeSettings.ObsoleteSavedThemeFontsSets = null;
				settingsRepository.Write(themeSettings);
			}
		}
	}
}
