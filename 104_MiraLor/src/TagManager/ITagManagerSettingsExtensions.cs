/*
 * Adds typed read, write and change-notification helpers to ISettingsRepository for a settings
 * object with two values: TagManagerVersion and LastSynchronizationUtc. Every call hands the
 * repository the same static factory, which creates the private ITagManagerSettingsImpl. That
 * class maps property names to storage Keys in one category, and maps key names back to property
 * names. Notifications are filtered to the keys this class declares and translated into property
 * names before the caller's action runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using MiraLor.TagManager;

namespace MiraLor.TagManager
{
    internal static class ITagManagerSettingsExtensions
    {
        /// <summary>
        /// One shared factory serves every call, so all reads and writes create the same
        /// implementation type.
        /// </summary>
        private static ISettingsFactory<ITagManagerSettings> settingsFactory = new ITagManagerSettingsFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository)
            where T : class, ITagManagerSettings
        {
            // The as-cast yields null instead of throwing when the loaded object is not a T.
            return repository.Load(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, ITagManagerSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository,
            Action<IEnumerable<string>> action,
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, ITagManagerSettings
        {
            return repository.SubscribeForValueChanges(ITagManagerSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    // Example: changed keys TagManagerVersion and SomeOtherKey give the list
                    // containing only TagManagerVersion. Here key names and property names are the
                    // same strings.
                    var changedPropertyNames = changedKeyNames.Where(ITagManagerSettingsImpl.DeclaresKey)
                        .Select(ITagManagerSettingsImpl.GetPropertyName)
                        .ToList();

                    // The action is not called when none of the changed keys belong to these
                    // settings.
                    if (changedPropertyNames.Count > 0)
                    {
                        action.Invoke(changedPropertyNames);
                    }
                }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, ITagManagerSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<ITagManagerSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<ITagManagerSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// Passes the caller's action to the repository's atomic load-and-store, together with the
        /// shared factory.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ITagManagerSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        private class ITagManagerSettingsFactoryImpl : ISettingsFactory<ITagManagerSettings>
        {
            public ITagManagerSettings CreateSettings()
            {
                return new ITagManagerSettingsImpl();
            }
        }

        private class ITagManagerSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ITagManagerSettings
        {
            /// <summary>
            /// This name tags every Key created below and also selects the category for change
            /// subscriptions.
            /// </summary>
            public static string CategoryName = "ITagManagerSettings";
            /// <summary>
            /// Nothing is ever added, so GetDefaultValue returns default(T): 0 for
            /// TagManagerVersion and DateTime.MinValue for LastSynchronizationUtc.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            private static Dictionary<string, Key> propertyNameToKey;

            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();
            static ITagManagerSettingsImpl()
            {
                // Both maps are filled in the static constructor. A new property must be added to
                // both, or lookups for it throw.
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    {"TagManagerVersion", nameof(TagManagerVersion)},
                    {"LastSynchronizationUtc", nameof(LastSynchronizationUtc)}
                };

                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {nameof(TagManagerVersion), CreateNewKey("TagManagerVersion")}, 
                    {nameof(LastSynchronizationUtc), CreateNewKey("LastSynchronizationUtc")}
                };
            }


            public long TagManagerVersion
            {
                get => GetProperty<long>();
                set => SetProperty(value);
            }

            public System.DateTime LastSynchronizationUtc
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }


            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out var defValue))
                {
                    // The unboxing cast throws if a stored default is not exactly of type T.
                    return (T)defValue;
                }

                return default;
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
                // The indexer throws KeyNotFoundException for unknown keys, which is why the
                // subscription checks DeclaresKey first.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                // Throws KeyNotFoundException for any property name not listed in
                // propertyNameToKey.
                return propertyNameToKey[propertyName];
            }
        }
    }
}
