/*
 * Exposes a settings group with one string property, LastShownUTC, through extension methods on
 * ISettingsRepository. A private factory gives the repository new instances of the private
 * implementation class, whose static tables map the property name to a Key in this category and
 * map the key name back again. Reads and writes hand that shared factory to the repository.
 * Subscriptions narrow the repository's changed key names to the ones this category declares
 * before calling back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
namespace MiraLor.Settings
{
	public static class IEmailConsentCheckPeriodSettingsExtensions
	{
		private class IEmailConsentCheckPeriodSettingsFactoryImpl : ISettingsFactory<IEmailConsentCheckPeriodSettings>
		{
			public IEmailConsentCheckPeriodSettings CreateSettings()
			{
				return new IEmailConsentCheckPeriodSettingsImpl();
			}
		}

		private class IEmailConsentCheckPeriodSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IEmailConsentCheckPeriodSettings, ISettings
		{
			/// <summary>
			/// Serves as the category of every Key built below and as the category passed to
			/// SubscribeForValueChanges, so stored keys and notifications refer to the same group.
			/// </summary>
			public static string CategoryName;

			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			static IEmailConsentCheckPeriodSettingsImpl()
			{
				// CategoryName is assigned first because CreateNewKey reads it; if it were set
				// after the key tables, each Key would be built with a null category.
				CategoryName = "IEmailConsentCheckPeriodSettings";
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "LastShownUTC", "LastShownUTC" }
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "LastShownUTC", CreateNewKey("LastShownUTC") }
				};
			}

			public string LastShownUTC
			{
				get
				{
					// The name passed here must be a key of propertyNameToKey, since GetKey uses
					// the dictionary indexer and throws KeyNotFoundException for any other string.
					return GetProperty<string>("LastShownUTC");
				}
				set
				{
					SetProperty(value, "LastShownUTC");
				}
			}

			/// <summary>
			/// Looks the name up in defaultValues and casts the stored object to T, or falls back
			/// to default(T). With this empty table every lookup falls back, so LastShownUTC gets
			/// null.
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
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				// Throws KeyNotFoundException for an undeclared name, so callers filter with
				// DeclaresKey first.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}

		private static ISettingsFactory<IEmailConsentCheckPeriodSettings> settingsFactory = new IEmailConsentCheckPeriodSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IEmailConsentCheckPeriodSettings
		{
			// The as cast gives null instead of throwing when the loaded object is not a T.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IEmailConsentCheckPeriodSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IEmailConsentCheckPeriodSettings
		{
			return repository.SubscribeForValueChanges(IEmailConsentCheckPeriodSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				// For changed names LastShownUTC and Other the list is [LastShownUTC]; for Other
				// alone it is empty and the action is not called.
				List<string> changedProperties = changedKeyNames.Where(IEmailConsentCheckPeriodSettingsImpl.DeclaresKey).Select(IEmailConsentCheckPeriodSettingsImpl.GetPropertyName).ToList();
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IEmailConsentCheckPeriodSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IEmailConsentCheckPeriodSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IEmailConsentCheckPeriodSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IEmailConsentCheckPeriodSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
