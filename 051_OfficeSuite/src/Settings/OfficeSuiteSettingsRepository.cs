/*
 * Binds the settings interface to a local-storage repository that supports migrations, and adds
 * typed extension methods over any ISettingsRepository. Every read, write and subscription goes
 * through the private implementation class, which supplies the category name, the property-to-key
 * map and the default values. Reads load that implementation and hand it back as the requested
 * interface type. Writes cast or load it before storing, and change notifications are translated
 * from storage key names back to property names.
 */
namespace OfficeSuite.Settings
{
    using System;
    using OfficeSuite.Settings.Migrations;
    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.LocalStorage;
    using QuareFen.Windows.Threading;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Default implementation of <see cref="IOfficeSuiteSettingsRepository"/>
    /// </summary>
    public class OfficeSuiteSettingsRepository : SettingsRepositoryWithMigrations, IOfficeSuiteSettingsRepository
    {
        /// <summary>
        /// Forwards the file name, migrator and process registry to the base class unchanged.
        /// </summary>
        public OfficeSuiteSettingsRepository(string fileName, IOfficeSuiteSettingsMigrator settingsMigrator, IProcessRegistry processRegistry)
            : base(fileName, settingsMigrator, processRegistry)
        {
        }
    }

    internal static class IOfficeSuiteSettingsExtensions
    {
        /// <summary>
        /// Keys for every property live under the single category held in CategoryName, which is
        /// also the category that notifications subscribe to.
        /// </summary>
        private class IOfficeSuiteSettingsImpl : Settings, IOfficeSuiteSettings
        {
            public static string CategoryName = "OfficeSuiteSettings";

            private static Dictionary<string, object> defaultValues = new Dictionary<string,object>();

            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>();

            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            static IOfficeSuiteSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary<string, string>();
                propertyNameToKey = new Dictionary<string, Key>();
            }

            /// <summary>
            /// Returns the registered default when the property has one, otherwise default(T),
            /// which is null for reference types and 0 for numbers.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                    return (T)value;

                return default(T);
            }

            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            /// <summary>
            /// The dictionary indexer throws KeyNotFoundException for a key name that was never
            /// registered.
            /// </summary>
            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IOfficeSuiteSettings
        {
            // The as cast yields null when the loaded object does not implement T, rather than
            // throwing.
            return repository.Load<IOfficeSuiteSettingsImpl>() as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
           where T : class, IOfficeSuiteSettings
        {
            return repository.Load<IOfficeSuiteSettingsImpl>(dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IOfficeSuiteSettings
        {
            // Select is lazy, so each key name is mapped to a property name only when the callback
            // enumerates the sequence, and an unknown name throws at that point.
            return repository.SubscribeForValueChanges(IOfficeSuiteSettingsImpl.CategoryName,
                changedKeyNames => action(changedKeyNames.Select(keyName => IOfficeSuiteSettingsImpl.GetPropertyName(keyName))),
                observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, IOfficeSuiteSettings settings)
        {
            // The direct cast throws InvalidCastException for an IOfficeSuiteSettings instance
            // that did not come from one of these Read or Write methods.
            repository.Store((IOfficeSuiteSettingsImpl)settings);
        }

        public static void Write(this ISettingsRepository repository, Action<IOfficeSuiteSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore<IOfficeSuiteSettingsImpl>(action, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IOfficeSuiteSettings> action)
        {
            repository.LoadAndStore<IOfficeSuiteSettingsImpl>(action);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IOfficeSuiteSettings> action)
        {
            repository.LoadAndStoreAtomic<IOfficeSuiteSettingsImpl>(action);
        }
    }
}
