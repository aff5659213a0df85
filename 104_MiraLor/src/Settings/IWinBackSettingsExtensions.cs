/*
 * Adds ISettingsRepository extension methods that load, store, modify and watch IWinBackSettings
 * through a private factory, which always creates the nested IWinBackSettingsImpl. That class
 * exposes each property through the base Settings accessors. It maps each property to a storage
 * Key in the category named "IWinBackSettings", with the key name equal to the property name.
 * Change subscriptions translate the repository's changed key names back to property names, so
 * callers see only the keys this interface declares.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
	public static class IWinBackSettingsExtensions
	{
		private class IWinBackSettingsFactoryImpl : ISettingsFactory<IWinBackSettings>
		{
			public IWinBackSettings CreateSettings()
			{
				return new IWinBackSettingsImpl();
			}
		}
		private static ISettingsFactory<IWinBackSettings> settingsFactory = new IWinBackSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository) where T : class, IWinBackSettings
		{
			// The as-cast yields null when the loaded object is not a T; because the implementing
			// class is private, in practice only T = IWinBackSettings succeeds.
			return repository.Load(settingsFactory) as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IWinBackSettings
		{
			return repository.Load(settingsFactory, dataLoadingMode) as T;
		}

		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IWinBackSettings
		{
			return repository.SubscribeForValueChanges(IWinBackSettingsImpl.CategoryName,
					(IEnumerable<string> changedKeyNames) =>
					{
						// Keys in this category that the interface does not declare are dropped
						// before name mapping, because GetPropertyName throws on unknown keys.
						var changedProperties = changedKeyNames
							.Where(IWinBackSettingsImpl.DeclaresKey)
							.Select(IWinBackSettingsImpl.GetPropertyName)
							.ToList();

						// The callback is skipped when a notification touched no declared key, for
						// example when only an undeclared key changed.
						if (changedProperties.Count > 0)
						{
							action(changedProperties);
						}
					}, observeOnSynchronizationContext);
		}

		public static void Write(this ISettingsRepository repository, IWinBackSettings settings)
		{
			repository.Store(settings, settingsFactory);
		}

		public static void Write(this ISettingsRepository repository, Action<IWinBackSettings> action, DataLoadingMode dataLoadingMode)
		{
			repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
		}

		public static void Write(this ISettingsRepository repository, Action<IWinBackSettings> action)
		{
			repository.LoadAndStore(action, settingsFactory);
		}

		/// <summary>
		/// Hands the whole load, modify and store sequence to LoadAndStoreAtomic, unlike the Write
		/// overloads, which use LoadAndStore.
		/// </summary>
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IWinBackSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}

		#region IWinBackSettingsImpl
		private class IWinBackSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IWinBackSettings
		{
			/// <summary>
			/// Must stay declared before propertyNameToKey: static initializers run in textual
			/// order and CreateNewKey reads this field, so moving it later would build keys with a
			/// null category.
			/// </summary>
			public static string CategoryName = nameof(IWinBackSettings);
			/// <summary>
			/// Left empty, so GetDefaultValue falls back to default(T): 0 for the numbers, false
			/// for ShouldApplyRules and null for Period.
			/// </summary>
			private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
			private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>()
				{
					{ nameof(DisplayDay), CreateNewKey(nameof(DisplayDay)) },
					{ nameof(DisplayCountPerDay), CreateNewKey(nameof(DisplayCountPerDay)) },
					{ nameof(ExpirationTime), CreateNewKey(nameof(ExpirationTime)) },
					{ nameof(ShouldApplyRules), CreateNewKey(nameof(ShouldApplyRules)) },
					{ nameof(Period), CreateNewKey(nameof(Period)) },
				};
			/// <summary>
			/// Identity map; DeclaresKey and GetPropertyName use it to recognise incoming key names
			/// and translate them.
			/// </summary>
			private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>()
				{
					{ nameof(DisplayDay), nameof(DisplayDay) },
					{ nameof(DisplayCountPerDay), nameof(DisplayCountPerDay) },
					{ nameof(ExpirationTime), nameof(ExpirationTime) },
					{ nameof(ShouldApplyRules), nameof(ShouldApplyRules) },
					{ nameof(Period), nameof(Period) },
				};


			private static QuareFen.LocalStorage.Key CreateNewKey(string name)
			{
				return new QuareFen.LocalStorage.Key(name, CategoryName);
			}

			public int DisplayDay
			{
				get => GetProperty<int>();
				set => SetProperty(value);
			}	
			
			public int DisplayCountPerDay
			{
				get => GetProperty<int>();
				set => SetProperty(value);
			}

			public long ExpirationTime
			{
				get => GetProperty<long>();
				set => SetProperty(value);
			}

			public bool ShouldApplyRules
			{
				get => GetProperty<bool>();
				set => SetProperty(value);
			}

			public string Period
			{
				get => GetProperty<string>();
				set => SetProperty(value);
			}

			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out var value))
				{
					// The cast throws if a registered default does not match the requested type.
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
				// Throws KeyNotFoundException for a key name this class does not declare.
				return keyNameToPropertyName[keyName];
			}

			protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}
		}
		#endregion IWinBackSettingsImpl
	}
}

namespace MiraLor.Settings
{
	public partial interface IWinBackSettings
	{
	}
}
