/*
 * Provides the same repository extension pattern for IStandaloneTrialSettings, whose single
 * nullable string property ConsumedInApps is stored under a key of that name in the category
 * "IStandaloneTrialSettings". Reads return the object built by the private factory. Writes hand
 * that factory to Store, LoadAndStore or LoadAndStoreAtomic. Subscriptions forward only changes to
 * declared keys. Nullable annotations mark that Read may return null and that the synchronization
 * context is optional.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings.StandaloneTrial
{
	public static class IStandaloneTrialSettingsExtensions
	{
		private class IStandaloneTrialSettingsFactoryImpl : ISettingsFactory<IStandaloneTrialSettings>
		{
			public IStandaloneTrialSettings CreateSettings()
			{
				return new IStandaloneTrialSettingsImpl();
			}
		}
		private static ISettingsFactory<IStandaloneTrialSettings> settingsFactory = new IStandaloneTrialSettingsFactoryImpl();

		public static T? Read<T>(this ISettingsRepository repository) where T : class, IStandaloneTrialSettings
		{
			// Null results when the loaded object is not a T; only T = IStandaloneTrialSettings
			// can match, because the implementing class is private.
			return repository.Load(settingsFactory) as T;
		}

		public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IStandaloneTrialSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext? observeOnSynchronizationContext = null) where T : class, IStandaloneTrialSettings
		{
			return repository.SubscribeForValueChanges(IStandaloneTrialSettingsImpl.CategoryName,
				(changedKeyNames) =>
				{
					// Filtering with DeclaresKey first keeps GetPropertyName from throwing on keys
					// this class does not know.
					var changedProperties = changedKeyNames
						.Where(IStandaloneTrialSettingsImpl.DeclaresKey)
						.Select(IStandaloneTrialSettingsImpl.GetPropertyName)
						.ToList();

					if (changedProperties.Count > 0)
					{
						action(changedProperties);
					}
				}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IStandaloneTrialSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IStandaloneTrialSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IStandaloneTrialSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IStandaloneTrialSettings> action)
		{
			// StandaloneTrialSettingsService uses this path for its read-modify-write of
			// ConsumedInApps.
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}

		#region IStandaloneTrialSettingsImpl
		private class IStandaloneTrialSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IStandaloneTrialSettings
		{
			/// <summary>
			/// Must precede propertyNameToKey, because static initializers run top to bottom and
			/// CreateNewKey reads this field.
			/// </summary>
			public static string CategoryName = nameof(IStandaloneTrialSettings);
			/// <summary>
			/// No defaults are registered, so an unset ConsumedInApps reads as null.
			/// </summary>
			private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
			private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>()
			{
				{ nameof(ConsumedInApps), CreateNewKey(nameof(ConsumedInApps)) },
			};
			private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>()
			{
				{ nameof(ConsumedInApps), nameof(ConsumedInApps) },
			};

			private static QuareFen.LocalStorage.Key CreateNewKey(string name)
			{
				return new QuareFen.LocalStorage.Key(name, CategoryName);
			}

			/// <summary>
			/// Holds the consumed in-app IDs as JSON text written by
			/// StandaloneTrialSettingsService; it is null when nothing has been stored.
			/// </summary>
			public string? ConsumedInApps
			{
				get => GetProperty<string?>();
				set => SetProperty(value);
			}

			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out var value))
				{
					return (T)value;
				}
				return default;
			}

			protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
			{
				return propertyNameToKey.Values;
			}

			public static bool DeclaresKey(string keyName)
			{
				return keyNameToPropertyName.ContainsKey(keyName);
			}

			public static string GetPropertyName(string keyName)
			{
				// Throws KeyNotFoundException for an undeclared key name.
				return keyNameToPropertyName[keyName];
			}

			protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
			{
				// Throws KeyNotFoundException for any property name other than ConsumedInApps.
				return propertyNameToKey[propertyName];
			}
		}
		#endregion IStandaloneTrialSettingsImpl
	}
}

namespace MiraLor.Settings.StandaloneTrial
{
	public partial interface IStandaloneTrialSettings
	{
	}
}
