/*
 * Exposes the DisplayCount and LastDisplayed settings as extension methods on ISettingsRepository,
 * backed by a private implementation class. Its static constructor builds one Key for each
 * property in the IGalleTraPromotionDialogSettings category and a reverse table from key name to
 * property name. Read and Write pass one shared factory to the repository, which uses it to create
 * instances. Change subscriptions pass on only the property names this category declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
namespace MiraLor.Settings
{
	public static class IGalleTraPromotionDialogSettingsExtensions
	{
		private class IGalleTraPromotionDialogSettingsFactoryImpl : ISettingsFactory<IGalleTraPromotionDialogSettings>
		{
			public IGalleTraPromotionDialogSettings CreateSettings()
			{
				return new IGalleTraPromotionDialogSettingsImpl();
			}
		}

		private class IGalleTraPromotionDialogSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IGalleTraPromotionDialogSettings, ISettings
		{
			public static string CategoryName;

			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			static IGalleTraPromotionDialogSettingsImpl()
			{
				// Keep this assignment ahead of the CreateNewKey calls below; each Key copies
				// CategoryName when it is created.
				CategoryName = "IGalleTraPromotionDialogSettings";
				// Empty, so both properties fall back to default(T) in GetDefaultValue.
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "DisplayCount", "DisplayCount" },
					{ "LastDisplayed", "LastDisplayed" }
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "DisplayCount", CreateNewKey("DisplayCount") },
					{ "LastDisplayed", CreateNewKey("LastDisplayed") }
				};
			}

			public int DisplayCount
			{
				get
				{
					// The literal must match the entry in propertyNameToKey; a misspelled name
					// makes GetKey throw KeyNotFoundException.
					return GetProperty<int>("DisplayCount");
				}
				set
				{
					SetProperty(value, "DisplayCount");
				}
			}

			public DateTime LastDisplayed
			{
				get
				{
					// With no registered default, GetDefaultValue yields default(DateTime), which
					// is DateTime.MinValue.
					return GetProperty<DateTime>("LastDisplayed");
				}
				set
				{
					SetProperty(value, "LastDisplayed");
				}
			}

			/// <summary>
			/// The cast to T requires the registered object to be of that type; a boxed value of
			/// another type throws InvalidCastException. Here no entry exists, so DisplayCount gets
			/// 0 and LastDisplayed gets DateTime.MinValue.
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
				// Dictionary.Values already implements IReadOnlyCollection, so it is returned as
				// is.
				return propertyNameToKey.Values;
			}

			public static bool DeclaresKey(string keyName)
			{
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				// Uses the indexer, so an unknown key name throws; SubscribeForNotifications only
				// passes names that DeclaresKey accepted.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}

		/// <summary>
		/// A single factory serves all extension methods; it holds no state, and CreateSettings
		/// builds a new object on each call.
		/// </summary>
		private static ISettingsFactory<IGalleTraPromotionDialogSettings> settingsFactory = new IGalleTraPromotionDialogSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IGalleTraPromotionDialogSettings
		{
			// Returns null instead of throwing when the loaded object cannot be cast to T.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IGalleTraPromotionDialogSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IGalleTraPromotionDialogSettings
		{
			return repository.SubscribeForValueChanges(IGalleTraPromotionDialogSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				// Changed names DisplayCount and Foo reach the action as [DisplayCount]. ToList
				// fixes the result, so the count check and the action see the same items.
				List<string> changedProperties = changedKeyNames.Where(IGalleTraPromotionDialogSettingsImpl.DeclaresKey).Select(IGalleTraPromotionDialogSettingsImpl.GetPropertyName).ToList();
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IGalleTraPromotionDialogSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IGalleTraPromotionDialogSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IGalleTraPromotionDialogSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		/// <summary>
		/// Passes the action and shared factory to LoadAndStoreAtomic; unlike the Write overloads,
		/// this one accepts no DataLoadingMode.
		/// </summary>
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IGalleTraPromotionDialogSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
