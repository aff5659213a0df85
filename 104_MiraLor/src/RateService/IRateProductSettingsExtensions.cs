/*
 * Reads, writes and watches the "ProductRating" category of a settings repository. Every call
 * hands the repository the same factory, which creates the private settings class for it to fill
 * or persist. That class maps each of its six properties to a storage key in the category and
 * back. Change notifications use the reverse map to report property names instead of key names.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.RateService
{
	internal static class IRateProductSettingsExtensions
	{
		/// <summary>
		/// One factory instance is shared by every call.
		/// </summary>
		private static ISettingsFactory<IRateProductSettings> settingsFactory = new IRateProductSettingsFactoryImpl();

		/// <summary>
		/// The loaded object is cast with `as`, so a T it does not implement gives null rather than
		/// an exception.
		/// </summary>
		public static T Read<T>(this ISettingsRepository repository) where T : class, IRateProductSettings =>
			repository.Load<IRateProductSettings>(settingsFactory) as T;
		
		/// <summary>
		/// Same as above, with the loading mode passed through to the repository.
		/// </summary>
		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IRateProductSettings =>
			repository.Load<IRateProductSettings>(settingsFactory, dataLoadingMode) as T;
		
		/// <summary>
		/// Listens to every change in the category, keeps only key names this class declares and
		/// turns them into property names. For changed keys ["Version", "Other"] the action gets
		/// ["Version"]; for ["Other"] alone it is not called. Disposing the returned object is left
		/// to the repository's implementation.
		/// </summary>
		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IRateProductSettings
		{
			return repository.SubscribeForValueChanges(
				name: IRateProductSettingsImpl.CategoryName,
				observeOnSynchronizationContext: observeOnSynchronizationContext,
				keyNamesChangedAction: changedKeyNames =>
				{
					List<string> changedPropertyNames = changedKeyNames
						.Where(IRateProductSettingsImpl.DeclaresKey)
						.Select(IRateProductSettingsImpl.GetPropertyName).ToList();

					if (changedPropertyNames.Count > 0)
					{
						action(changedPropertyNames);
					}
				});
		}
		
		/// <summary>
		/// Stores the given object in full.
		/// </summary>
		public static void Write(this ISettingsRepository repository, IRateProductSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

		/// <summary>
		/// The repository loads an instance, lets the action change it, and stores it back.
		/// </summary>
		public static void Write(this ISettingsRepository repository, Action<IRateProductSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

		public static void Write(this ISettingsRepository repository, Action<IRateProductSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

		/// <summary>
		/// Delegates to the repository's atomic load-and-store, for read-then-write logic such as
		/// compare-and-set.
		/// </summary>
		public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IRateProductSettings> action)
		{
			repository.LoadAndStoreAtomic(action, settingsFactory);
		}

		/// <summary>
		/// Each property reads through GetProperty with its own name, which the base class resolves
		/// through GetKey below. Those names must therefore be present in propertyNameToKey.
		/// </summary>
		private class IRateProductSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IRateProductSettings
		{
			/// <summary>
			/// The category shared by all keys here and by the change subscription.
			/// </summary>
			public static string CategoryName = @"ProductRating";

			public int ProductLaunches
			{
				get => GetProperty<int>(nameof(ProductLaunches));
				set => SetProperty(value);
			}

			public long FirstLaunchDate
			{
				get => GetProperty<long>(nameof(FirstLaunchDate));
				set => SetProperty(value);
			}

			public int RateDialogDisplays
			{
				get => GetProperty<int>(nameof(RateDialogDisplays));
				set => SetProperty(value);
			}

			public DateTime LastDisplay
			{
				get => GetProperty<DateTime>(nameof(LastDisplay));
				set => SetProperty(value);
			}
		
			public string Version
			{
				get => GetProperty<string>(nameof(Version));
				set => SetProperty(value);
			}
			
			public bool VersionAlreadyRated
			{
				get => GetProperty<bool>(nameof(VersionAlreadyRated));
				set => SetProperty(value);
			}

			#region ISettings and Settings implementation details

			/// <summary>
			/// This table is empty, so GetDefaultValue always yields default(T): 0 launches, 0
			/// ticks, false, a null Version and DateTime.MinValue for LastDisplay.
			/// </summary>
			private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

			protected override T GetDefaultValue<T>(string propertyName)
			{
				if (defaultValues.TryGetValue(propertyName, out object value))
				{
					return (T)value;
				}
				else
				{
					return default;
				}
			}

			/// <summary>
			/// Each key pairs a property name with the common category.
			/// </summary>
			private static QuareFen.LocalStorage.Key CreateNewKey(string name)
			{
				return new QuareFen.LocalStorage.Key(name, CategoryName);
			}

            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

			/// <summary>
			/// Builds both lookup tables once. Key names equal property names here, so
			/// GetPropertyName returns its input for every declared key.
			/// </summary>
			static IRateProductSettingsImpl()
			{
				keyNameToPropertyName = new Dictionary<string, string>
				{
					[@"ProductLaunches"] = nameof(ProductLaunches),
					[@"FirstLaunchDate"] = nameof(FirstLaunchDate),
					[@"RateDialogDisplays"] = nameof(RateDialogDisplays),
					[@"LastDisplay"] = nameof(LastDisplay),
					[@"Version"] = nameof(Version),
					[@"VersionAlreadyRated"] = nameof(VersionAlreadyRated)
				};
				
				propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
				{
					[nameof(ProductLaunches)] = CreateNewKey(nameof(ProductLaunches)),
					[nameof(FirstLaunchDate)] = CreateNewKey(nameof(FirstLaunchDate)),
					[nameof(RateDialogDisplays)] = CreateNewKey(nameof(RateDialogDisplays)),
					[nameof(LastDisplay)] = CreateNewKey(nameof(LastDisplay)),
					[nameof(Version)] = CreateNewKey(nameof(Version)),
					[nameof(VersionAlreadyRated)] = CreateNewKey(nameof(VersionAlreadyRated)),
				};
			}

			/// <summary>
			/// Guards GetPropertyName, whose indexer throws KeyNotFoundException for an unknown
			/// key.
			/// </summary>
			public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

			public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

			private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;

			/// <summary>
			/// Throws KeyNotFoundException for a property name not in the table.
			/// </summary>
			protected override QuareFen.LocalStorage.Key GetKey(string propertyName) => propertyNameToKey[propertyName];

			protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() => propertyNameToKey.Values;

			#endregion
		}
		
		/// <summary>
		/// Returns a new, unloaded settings object on every call.
		/// </summary>
		private class IRateProductSettingsFactoryImpl : ISettingsFactory<IRateProductSettings>
		{
			public IRateProductSettings CreateSettings()
            {
                return new IRateProductSettingsImpl();
            }
		}
	}
}
