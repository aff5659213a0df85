using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
namespace MiraLor.Settings
{
	/// <summary>
	/// Extension methods for the upgrade offer's display record (when it was last shown and how often), in the form
	/// that GenerateSettingsRepositoryExtensionMethods gives the other settings groups here.
	/// </summary>
	public static class IGoPremiumDialogSettingsExtensions
	{
		private class IGoPremiumDialogSettingsFactoryImpl : ISettingsFactory<IGoPremiumDialogSettings>
		{
			public IGoPremiumDialogSettings CreateSettings()
			{
				return new IGoPremiumDialogSettingsImpl();
			}
		}

		private class IGoPremiumDialogSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IGoPremiumDialogSettings, ISettings
		{
			/// <summary>
			/// Keys and subscriptions are scoped by this name; changing it loses access to stored
			/// values.
			/// </summary>
			public static string CategoryName;

			private static Dictionary<string, object> defaultValues;

			private static Dictionary<string, Key> propertyNameToKey;

			private static Dictionary<string, string> keyNameToPropertyName;

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			static IGoPremiumDialogSettingsImpl()
			{
				// This is set first because CreateNewKey, used below, reads CategoryName.
				CategoryName = "IGoPremiumDialogSettings";
				// No defaults are declared: a first read gives no views, last shown at DateTime.MinValue.
				defaultValues = new Dictionary<string, object>();
				keyNameToPropertyName = new Dictionary<string, string>
				{
					{ "CountOfViews", "CountOfViews" },
					{ "LastTimeDisplay", "LastTimeDisplay" }
				};
				propertyNameToKey = new Dictionary<string, Key>
				{
					{ "CountOfViews", CreateNewKey("CountOfViews") },
					{ "LastTimeDisplay", CreateNewKey("LastTimeDisplay") }
				};
			}

			public int CountOfViews
			{
				get
				{
					return GetProperty<int>("CountOfViews");
				}
				set
				{
					SetProperty(value, "CountOfViews");
				}
			}

			public DateTime LastTimeDisplay
			{
				get
				{
					return GetProperty<DateTime>("LastTimeDisplay");
				}
				set
				{
					SetProperty(value, "LastTimeDisplay");
				}
			}

			/// <summary>
			/// Missing defaults resolve to default(T); a mistyped declared default would make the
			/// cast throw.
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
				// Throws for keys not declared here; notification code filters with DeclaresKey
				// beforehand.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}

		private static ISettingsFactory<IGoPremiumDialogSettings> settingsFactory = new IGoPremiumDialogSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IGoPremiumDialogSettings
		{
			// Returns null if the loaded instance is not a T.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IGoPremiumDialogSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IGoPremiumDialogSettings
		{
			return repository.SubscribeForValueChanges(IGoPremiumDialogSettingsImpl.CategoryName, delegate(IEnumerable<string> changedKeyNames)
			{
				// Undeclared keys are discarded and the rest are converted to property names.
				List<string> changedProperties = changedKeyNames.Where(IGoPremiumDialogSettingsImpl.DeclaresKey).Select(IGoPremiumDialogSettingsImpl.GetPropertyName).ToList();
				// An empty result means no callback is made.
				if (changedProperties.Count > 0)
				{
					action(changedProperties);
				}
			}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IGoPremiumDialogSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IGoPremiumDialogSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IGoPremiumDialogSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		/// <summary>
		/// Uses the atomic load-and-store, unlike the Write overloads.
		/// </summary>
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IGoPremiumDialogSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}
	}
}
