/*
 * Exposes three settings with built-in defaults, a HardwareAccelerationSetting and two bool flags,
 * as extension methods on ISettingsRepository. A private implementation class keeps static tables
 * of defaults, property-name-to-Key entries in the IGeneralOfficeSettings category, and
 * key-name-to-property-name entries. The repository receives a shared factory for every read and
 * write. Change subscriptions are filtered through the reverse table, so callbacks receive
 * property names only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
namespace MiraLor.Settings
{
	public static class IGeneralOfficeSettingsExtensions
	{
		private class IGeneralOfficeSettingsFactoryImpl : ISettingsFactory<IGeneralOfficeSettings>
		{
			public IGeneralOfficeSettings CreateSettings()
			{
				return new IGeneralOfficeSettingsImpl();
			}
		}

		private class IGeneralOfficeSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IGeneralOfficeSettings, ISettings
		{
			public static string CategoryName;

			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			static IGeneralOfficeSettingsImpl()
			{
				// Must be set before the key table is built, since CreateNewKey reads it for each
				// of the three keys.
				CategoryName = "IGeneralOfficeSettings";
				// These values are what GetDefaultValue returns for unset properties. Each is
				// boxed as object, so the getters' type arguments must match exactly:
				// HardwareAccelerationSetting for the first entry and bool for the other two.
				defaultValues = new Dictionary<string, object>
				{
					{
						"IsHardwareAccelerationEnabled",
						HardwareAccelerationSetting.Auto
					},
					{ "ReceiveNotificationForDownloadedFiles", true },
					{ "ReceiveRemindersAboutUnfinishedFiles", true }
				};
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "IsHardwareAccelerationEnabled", "IsHardwareAccelerationEnabled" },
					{ "ReceiveNotificationForDownloadedFiles", "ReceiveNotificationForDownloadedFiles" },
					{ "ReceiveRemindersAboutUnfinishedFiles", "ReceiveRemindersAboutUnfinishedFiles" }
				};
				// All three property names need an entry here; a getter or setter whose name is
				// missing makes GetKey throw KeyNotFoundException.
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "IsHardwareAccelerationEnabled", CreateNewKey("IsHardwareAccelerationEnabled") },
					{ "ReceiveNotificationForDownloadedFiles", CreateNewKey("ReceiveNotificationForDownloadedFiles") },
					{ "ReceiveRemindersAboutUnfinishedFiles", CreateNewKey("ReceiveRemindersAboutUnfinishedFiles") }
				};
			}

			public HardwareAccelerationSetting IsHardwareAccelerationEnabled
			{
				get
				{
					// Reads through the key registered under this exact name; the name stays as
					// declared in the interface even though the type is an enum.
					return GetProperty<HardwareAccelerationSetting>("IsHardwareAccelerationEnabled");
				}
				set
				{
					SetProperty(value, "IsHardwareAccelerationEnabled");
				}
			}

			public bool ReceiveNotificationForDownloadedFiles
			{
				get
				{
					return GetProperty<bool>("ReceiveNotificationForDownloadedFiles");
				}
				set
				{
					SetProperty(value, "ReceiveNotificationForDownloadedFiles");
				}
			}

			public bool ReceiveRemindersAboutUnfinishedFiles
			{
				get
				{
					return GetProperty<bool>("ReceiveRemindersAboutUnfinishedFiles");
				}
				set
				{
					SetProperty(value, "ReceiveRemindersAboutUnfinishedFiles");
				}
			}

			/// <summary>
			/// Looks up the registered default and unboxes it to T, or returns default(T) when none
			/// exists. Example: for ReceiveRemindersAboutUnfinishedFiles with T = bool it finds a
			/// boxed true and returns true, not false. Asking for the HardwareAccelerationSetting
			/// entry as int would throw InvalidCastException, because unboxing needs the exact enum
			/// type.
			/// </summary>
			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out object value))
				{
					return (T)value;
				}
				return default(T);
			}

			protected override IReadOnlyCollection<Key> GetKeys()
			{
				return propertyNameToKey.Values;
			}

			public static bool DeclaresKey(string keyName)
			{
				// Used as the Where filter in SubscribeForNotifications, so key names outside this
				// table never reach GetPropertyName.
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				// Indexer lookup: an unknown key throws KeyNotFoundException instead of returning
				// null.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}

		/// <summary>
		/// One factory serves all calls below; each CreateSettings call still returns a new
		/// instance.
		/// </summary>
		private static ISettingsFactory<IGeneralOfficeSettings> settingsFactory = new IGeneralOfficeSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IGeneralOfficeSettings
		{
			// Null is returned instead of an exception when the loaded object is not a T.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IGeneralOfficeSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IGeneralOfficeSettings
		{
			return repository.SubscribeForValueChanges(IGeneralOfficeSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				// For changed names ReceiveNotificationForDownloadedFiles and X the action gets
				// only ReceiveNotificationForDownloadedFiles. If no declared key changed, the
				// action is skipped.
				List<string> changedProperties = changedKeyNames.Where(IGeneralOfficeSettingsImpl.DeclaresKey).Select(IGeneralOfficeSettingsImpl.GetPropertyName).ToList();
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IGeneralOfficeSettings settings)
		{
			// Passes the caller's settings object and the shared factory to Store.
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IGeneralOfficeSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IGeneralOfficeSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IGeneralOfficeSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
