/*
 * Stores a single timestamp, LastDisplayed, under its own local storage category, and wraps the
 * repository's load, store and subscribe calls as typed extension methods. A private factory
 * creates the private Settings subclass that the repository fills and saves. That subclass
 * resolves property names to Keys for reads and writes, and resolves stored key names back to
 * property names for change callbacks, so both dictionaries must list the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using PDFCommon.Settings;
using PDFEditor.Apps.Common.Settings;

namespace PDFEditor.Apps.Common.Settings
{
    public static class ILongTermFreeUserPromoNotificationSettingsExtensions
    {
        #region Impl

        private class ILongTermFreeUserPromoNotificationSettingsFactoryImpl : ISettingsFactory<ILongTermFreeUserPromoNotificationSettings>
        {
            public ILongTermFreeUserPromoNotificationSettings CreateSettings()
            {
                return new ILongTermFreeUserPromoNotificationSettingsImpl();
            }
        }

        private class ILongTermFreeUserPromoNotificationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ILongTermFreeUserPromoNotificationSettings
        {
            /// <summary>
            /// Used both to build every Key through CreateNewKey and to subscribe to changes. It is
            /// declared before propertyNameToKey so that it is already set when that initializer
            /// calls CreateNewKey.
            /// </summary>
            public static string CategoryName = "ILongTermFreeUserPromoNotificationSettings";

			// start of property code

			public System.DateTime LastDisplayed
			{
				// The literal is the lookup key for GetKey, which uses the dictionary indexer and
				// throws KeyNotFoundException for a name that is not registered.
				get => GetProperty<System.DateTime>("LastDisplayed");
				set => SetProperty(value, "LastDisplayed");
			}
			// end of property code

			private static Key CreateNewKey(string name)
			{
				return new Key(name, CategoryName);
			}

			/// <summary>
			/// No defaults are registered, so an unset LastDisplayed reads as default(DateTime),
			/// that is DateTime.MinValue.
			/// </summary>
			private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

			protected override T GetDefaultValue<T>(string propertyName)
			{
				if(defaultValues.TryGetValue(propertyName, out var result))
				{
					return (T)result;
				}

				return default(T);
			}

			private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
			{
				{ "LastDisplayed", CreateNewKey("LastDisplayed")}
			};

			/// <summary>
			/// Overwritten by the static constructor, which runs after this initializer.
			/// </summary>
			private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

			protected override IReadOnlyCollection<Key> GetKeys()
			{
				return propertyNameToKey.Values;
			}

			static ILongTermFreeUserPromoNotificationSettingsImpl()
			{
				keyNameToPropertyName = new Dictionary<string, string>()
				{
					{ "LastDisplayed", "LastDisplayed" },
				};
			}

			public static string GetPropertyName(string keyName)
			{
				// A key name outside the map throws KeyNotFoundException.
				return keyNameToPropertyName[keyName];
			}

			protected override Key GetKey(string propertyName)
			{
				return propertyNameToKey[propertyName];
			}

		}

		#endregion

		private static ISettingsFactory<ILongTermFreeUserPromoNotificationSettings> settingsFactory = new ILongTermFreeUserPromoNotificationSettingsFactoryImpl();

		public static T Read<T>(this ISettingsRepository repository)
			where T : class, ILongTermFreeUserPromoNotificationSettings
		{
			var settings = repository.Load(settingsFactory);
			// The as-cast yields null instead of throwing when the loaded instance is not a T.
			return settings as T;
		}

		public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
			where T : class, ILongTermFreeUserPromoNotificationSettings
		{
			var settings = repository.Load(settingsFactory, dataLoadingMode);
			return settings as T;
		}

		/// <summary>
		/// With synchronizationContext = null notifications will be executed in the thread where it was fired from
		/// </summary>
		public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action,  SynchronizationContext observeOnSynchronizationContext = null)
			where T : class, ILongTermFreeUserPromoNotificationSettings
		{
			// The key-to-property mapping runs lazily while action enumerates the names, so an
			// unknown key name fails inside action.
			return repository.SubscribeForValueChanges(ILongTermFreeUserPromoNotificationSettingsImpl.CategoryName, 
				changedKeyNames => action(changedKeyNames.Select(keyName => ILongTermFreeUserPromoNotificationSettingsImpl.GetPropertyName(keyName))), observeOnSynchronizationContext);
		}

        public static void Write(this ISettingsRepository repository, ILongTermFreeUserPromoNotificationSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<ILongTermFreeUserPromoNotificationSettings> action, DataLoadingMode dataLoadingMode)
        {
	        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<ILongTermFreeUserPromoNotificationSettings> action)
        {
	        repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ILongTermFreeUserPromoNotificationSettings> action)
        {
	        repository.LoadAndStoreAtomic(action, settingsFactory);
        }
        
    }
}
