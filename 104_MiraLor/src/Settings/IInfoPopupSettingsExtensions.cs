/*
 * Exposes one string setting, InfoPopups, as extension methods on ISettingsRepository. A private
 * factory creates the private implementation class, whose static tables map the property to a Key
 * in the IInfoPopupSettings category and map the key name back. Every read and write goes through
 * that factory. Change subscriptions forward only declared property names, and only when at least
 * one of them changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
namespace MiraLor.Settings
{
	public static class IInfoPopupSettingsExtensions
	{
		private class IInfoPopupSettingsFactoryImpl : ISettingsFactory<IInfoPopupSettings>
		{
			public IInfoPopupSettings CreateSettings()
			{
				return new IInfoPopupSettingsImpl();
			}
		}

		private class IInfoPopupSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IInfoPopupSettings, ISettings
		{
			public static string CategoryName;

			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			static IInfoPopupSettingsImpl()
			{
				// Assigned before the key table because CreateNewKey embeds this value in each Key
				// it builds.
				CategoryName = "IInfoPopupSettings";
				// With no entries here, GetDefaultValue returns null for InfoPopups.
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "InfoPopups", "InfoPopups" }
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "InfoPopups", CreateNewKey("InfoPopups") }
				};
			}

			public string InfoPopups
			{
				get
				{
					// This literal, the entry in propertyNameToKey, and the key name in
					// keyNameToPropertyName are all the same string; changing one alone breaks the
					// lookups.
					return GetProperty<string>("InfoPopups");
				}
				set
				{
					SetProperty(value, "InfoPopups");
				}
			}

			/// <summary>
			/// Unboxes a registered default to T, or returns default(T) when the name has no entry,
			/// which is every name in this class.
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

			/// <summary>
			/// Returns false for key names from this category that no property claims, so the
			/// subscription drops them.
			/// </summary>
			public static bool DeclaresKey(string keyName)
			{
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				// Throws KeyNotFoundException for undeclared names, so it is only safe after
				// DeclaresKey has accepted the name.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}

		private static ISettingsFactory<IInfoPopupSettings> settingsFactory = new IInfoPopupSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IInfoPopupSettings
		{
			// The as cast returns null instead of throwing when the loaded object is not a T.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IInfoPopupSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IInfoPopupSettings
		{
			return repository.SubscribeForValueChanges(IInfoPopupSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				// Example: [InfoPopups, Y] becomes [InfoPopups]; [Y] becomes an empty list, and
				// the callback is not called.
				List<string> changedProperties = changedKeyNames.Where(IInfoPopupSettingsImpl.DeclaresKey).Select(IInfoPopupSettingsImpl.GetPropertyName).ToList();
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IInfoPopupSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IInfoPopupSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IInfoPopupSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		/// <summary>
		/// Passes the action and factory to LoadAndStoreAtomic, with no DataLoadingMode argument.
		/// </summary>
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IInfoPopupSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
