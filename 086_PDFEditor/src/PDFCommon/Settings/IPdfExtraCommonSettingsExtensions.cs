/*
 * Keeps one DateTime setting, LastClosed, in local storage through a private Settings subclass,
 * and exposes it through extension methods on ISettingsRepository. Each Read, Write and
 * ReadWriteAtomic call passes the shared settingsFactory to the repository, which uses it to
 * create IPdfExtraCommonSettingsImpl. Inside that class, a property name becomes a storage Key
 * through propertyNameToKey. Change notifications go the other way, from key name back to property
 * name through keyNameToPropertyName, so a new property needs an entry in both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace PDFCommon.Settings
{
    public static class IPdfExtraCommonSettingsExtensions
    {
        #region Impl

        private class IPdfExtraCommonSettingsFactoryImpl : ISettingsFactory<IPdfExtraCommonSettings>
        {
            public IPdfExtraCommonSettings CreateSettings()
            {
                return new IPdfExtraCommonSettingsImpl();
            }
        }

        private class IPdfExtraCommonSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPdfExtraCommonSettings
        {
            /// <summary>
            /// Every Key is built with this category, and it is also the category handed to
            /// SubscribeForValueChanges. Static initializers run in text order, so it must stay
            /// above propertyNameToKey, or CreateNewKey would read null.
            /// </summary>
            public static string CategoryName = "IPdfExtraCommonSettings";

            public System.DateTime LastClosed
            {
                // The name string must match an entry in propertyNameToKey, because GetKey looks
                // it up with the dictionary indexer and throws KeyNotFoundException when it is
                // absent.
                get =>
                    GetProperty<System.DateTime>("LastClosed");
                set =>
                    SetProperty(value, "LastClosed");
            }

            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            /// <summary>
            /// Empty, so GetDefaultValue always falls through to default(T), which for LastClosed
            /// is DateTime.MinValue.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out var result))
                {
                    // This is an unboxing cast, so an entry whose boxed type is not exactly T
                    // throws InvalidCastException.
                    return (T)result;
                }

                return default(T);
            }

            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
            {
                { "LastClosed", CreateNewKey("LastClosed") }
            };

            /// <summary>
            /// The static constructor replaces this empty dictionary, and it runs after all field
            /// initializers.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            static IPdfExtraCommonSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    { "LastClosed", "LastClosed" }
                };
            }

            public static string GetPropertyName(string keyName)
            {
                // Throws KeyNotFoundException for a key name that has no entry in the map.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }

        #endregion

        private static ISettingsFactory<IPdfExtraCommonSettings> settingsFactory =
            new IPdfExtraCommonSettingsFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository) where T : class, IPdfExtraCommonSettings
        {
            var settings = repository.Load(settingsFactory);
            // Gives null rather than throwing when the loaded object is not a T.
            return settings as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IPdfExtraCommonSettings
        {
            var settings = repository.Load(settingsFactory, dataLoadingMode);
            return settings as T;
        }

        /// <summary>
        /// With synchronizationContext = null notifications will be executed in the thread where it was fired from
        /// </summary>
        public static IDisposable
            SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action,
                SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IPdfExtraCommonSettings
        {
            // Select is deferred, so each key name is turned into a property name only when action
            // enumerates the sequence. An unmapped name therefore throws inside action, not here.
            return repository.SubscribeForValueChanges(IPdfExtraCommonSettingsImpl.CategoryName,
                changedKeyNames =>
                    action(changedKeyNames.Select(keyName => IPdfExtraCommonSettingsImpl.GetPropertyName(keyName))),
                observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, IPdfExtraCommonSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<IPdfExtraCommonSettings> action,
            DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IPdfExtraCommonSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IPdfExtraCommonSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
