/*
 * Maps each theme setting property to a local-storage key in one category, and a nested factory
 * gives the repository's load and store calls new instances of that mapping class. Two static
 * dictionaries hold the same pairs in opposite directions, so renaming a key means changing both.
 * The Obsolete properties read the older key names as byte arrays, while their current
 * counterparts read the keys ending in 2 as strings.
 */
namespace MiraLor.Controls.SideBars.ThemesSideBar
{
	public static partial class IThemeSettingsExtensions
	{
		private class IThemeSettingsFactoryImpl : QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IThemeSettings>
		{
			public IThemeSettings CreateSettings() => new IThemeSettingsImpl();
		}

		private class IThemeSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IThemeSettings
		{
			public static string CategoryName { get; } = "ThemesSideBar.IThemeSettings";

			private static System.Collections.Generic.Dictionary<string, object> defaultValues = new System.Collections.Generic.Dictionary<string, object>
			{
			};

			/// <summary>
			/// Used only by the static helpers below to turn changed key names from notifications
			/// back into property names; for example, SavedThemeColorSets2 yields
			/// SavedThemeColorSets.
			/// </summary>
			private static System.Collections.Generic.Dictionary<string, string> keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>
			{
				{ "CustomThemes", "CustomThemes" },
				{ "SavedThemeColorSets", "ObsoleteSavedThemeColorSets" },
				{ "SavedThemeColorSets2", "SavedThemeColorSets" },
				{ "SavedThemeFontsSets", "ObsoleteSavedThemeFontsSets" },
				{ "SavedThemeFontsSets2", "SavedThemeFontsSets" },
			};

			private static QuareFen.LocalStorage.Key CreateNewKey(string name) => new QuareFen.LocalStorage.Key(name, CategoryName);

			private static System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key>
			{
				{ "CustomThemes", CreateNewKey("CustomThemes") },
				{ "ObsoleteSavedThemeColorSets", CreateNewKey("SavedThemeColorSets") },
				{ "SavedThemeColorSets", CreateNewKey("SavedThemeColorSets2") },
				{ "ObsoleteSavedThemeFontsSets", CreateNewKey("SavedThemeFontsSets") },
				{ "SavedThemeFontsSets", CreateNewKey("SavedThemeFontsSets2") },
			};

			public string CustomThemes
			{
				get => GetProperty<string>(nameof(CustomThemes));
				set => SetProperty(value, nameof(CustomThemes));
			}

			public byte[] ObsoleteSavedThemeColorSets
			{
				get => GetProperty<byte[]>(nameof(ObsoleteSavedThemeColorSets));
				set => SetProperty(value, nameof(ObsoleteSavedThemeColorSets));
			}

			public string SavedThemeColorSets
			{
				get => GetProperty<string>(nameof(SavedThemeColorSets));
				set => SetProperty(value, nameof(SavedThemeColorSets));
			}

			public byte[] ObsoleteSavedThemeFontsSets
			{
				get => GetProperty<byte[]>(nameof(ObsoleteSavedThemeFontsSets));
				set => SetProperty(value, nameof(ObsoleteSavedThemeFontsSets));
			}

			public string SavedThemeFontsSets
			{
				get => GetProperty<string>(nameof(SavedThemeFontsSets));
				set => SetProperty(value, nameof(SavedThemeFontsSets));
			}

			protected override T GetDefaultValue<T>(string propertyName)
			{
				// The table is empty, so every lookup falls through and a missing value reads as
				// default(T), which is null for both string and byte[].
				if (defaultValues.TryGetValue(propertyName, out var defaultValue)) return (T)defaultValue;
				return default;
			}

			/// <summary>
			/// Returns all five keys, the older-named ones included.
			/// </summary>
			protected override global::System.Collections.Generic.IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() => propertyNameToKey.Values;

			public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

			/// <summary>
			/// Throws KeyNotFoundException for an undeclared key, so callers check DeclaresKey
			/// first, as the notification subscription does.
			/// </summary>
			public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

			protected override QuareFen.LocalStorage.Key GetKey(string propertyName) => propertyNameToKey[propertyName];
		}
	}
}
