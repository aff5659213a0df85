/*
 * Exposes the ShowedVersion string setting as extension methods on ISettingsRepository. A private
 * implementation class maps that property to a Key in the IWhatIsNewSettings category and maps the
 * key name back to the property name. A shared factory lets the repository create instances for
 * reads and writes. Change notifications are narrowed to declared keys before reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
namespace MiraLor.Settings
{
	public static class IWhatIsNewSettingsExtensions
	{
		private class IWhatIsNewSettingsFactoryImpl : ISettingsFactory<IWhatIsNewSettings>
		{
			public IWhatIsNewSettings CreateSettings()
			{
				return new IWhatIsNewSettingsImpl();
			}
		}

		private class IWhatIsNewSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IWhatIsNewSettings, ISettings
		{
			public static string CategoryName;

			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			static IWhatIsNewSettingsImpl()
			{
				// Needs to come first in this constructor: CreateNewKey reads CategoryName when
				// the ShowedVersion key is built.
				CategoryName = "IWhatIsNewSettings";
				// Left empty, so ShowedVersion has no registered default and GetDefaultValue
				// returns null for it.
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "ShowedVersion", "ShowedVersion" }
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "ShowedVersion", CreateNewKey("ShowedVersion") }
				};
			}

			public string ShowedVersion
			{
				get
				{
					// A name missing from propertyNameToKey would make GetKey throw
					// KeyNotFoundException, so this literal must match the table entry.
					return GetProperty<string>("ShowedVersion");
				}
				set
				{
					SetProperty(value, "ShowedVersion");
				}
			}

			/// <summary>
			/// Casts the registered object to T if the name has one, or else returns default(T);
			/// for string that is null.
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
				// Returns the live Values view of the dictionary rather than a copy; it holds the
				// one ShowedVersion key.
				return propertyNameToKey.Values;
			}

			public static bool DeclaresKey(string keyName)
			{
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				// Uses the dictionary indexer, which throws for unknown key names, so callers
				// check DeclaresKey first.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}

		private static ISettingsFactory<IWhatIsNewSettings> settingsFactory = new IWhatIsNewSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IWhatIsNewSettings
		{
			// Gives null, not an exception, when the loaded object is not a T.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IWhatIsNewSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IWhatIsNewSettings
		{
			return repository.SubscribeForValueChanges(IWhatIsNewSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				// A change to ShowedVersion plus an unrelated key Z produces [ShowedVersion]; Z
				// alone produces an empty list and no callback.
				List<string> changedProperties = changedKeyNames.Where(IWhatIsNewSettingsImpl.DeclaresKey).Select(IWhatIsNewSettingsImpl.GetPropertyName).ToList();
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IWhatIsNewSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IWhatIsNewSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IWhatIsNewSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IWhatIsNewSettings> action)
		{
			// Passes the action and shared factory to LoadAndStoreAtomic rather than LoadAndStore,
			// which the Write overloads use.
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
