/*
 * Provides typed print settings stored in a settings repository under the category IPrintSettings,
 * which holds a single key, LastUsedPrinterName. Every read and write goes through one shared
 * factory that creates the private settings class. That class's static tables map property names
 * to storage keys and back. Change subscriptions turn changed storage key names into property
 * names and drop keys this class does not declare.
 */
using System.Linq;

using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MiraLor.Controls.FileMenuWindow.Print
{
    internal static class IPrintSettingsExtensions
    {
        /// <summary>
        /// Because of the 'as' cast, this returns null rather than throwing when the loaded object
        /// is not a T.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IPrintSettings
        {
            return repository.Load<IPrintSettings>(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IPrintSettings
        {
            return repository.Load<IPrintSettings>(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IPrintSettings
        {
            // The callback runs only when at least one changed key belongs to this class. For
            // example, changes to LastUsedPrinterName and an unrelated key reach the action as the
            // single-item list LastUsedPrinterName.
            return repository.SubscribeForValueChanges(IPrintSettingsImpl.CategoryName, changedKeyNames =>
            {
                var changedPropertyNames = changedKeyNames.Where(IPrintSettingsImpl.DeclaresKey).Select(IPrintSettingsImpl.GetPropertyName).ToList();
                if (changedPropertyNames.Count > 0)
                    action(changedPropertyNames);
            }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, IPrintSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<IPrintSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IPrintSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IPrintSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        #region private

        /// <summary>
        /// One factory instance is shared by all the extension methods.
        /// </summary>
        private static ISettingsFactory<IPrintSettings> settingsFactory = new IPrintSettingsFactoryImpl();

        private class IPrintSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPrintSettings
        {
            #region ISettings

            public static string CategoryName = "IPrintSettings";

            /// <summary>
            /// No defaults are registered, so GetDefaultValue yields default(T), which is null for
            /// LastUsedPrinterName.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            
            private static Dictionary<string, Key> propertyNameToKey;
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();
            private static Key CreateNewKey(string name) { return new Key(name, CategoryName); }
            
            static IPrintSettingsImpl()
            {
                // Both tables must cover the same properties. A property missing from
                // propertyNameToKey makes GetKey throw KeyNotFoundException, and one missing from
                // keyNameToPropertyName never appears in change notifications.
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    { "LastUsedPrinterName", nameof(LastUsedPrinterName) },
                };

                propertyNameToKey = new Dictionary<string, Key>()
                {
                    { nameof(LastUsedPrinterName), CreateNewKey("LastUsedPrinterName") },
                };
            }

            public string LastUsedPrinterName
            {
                get => GetProperty<string>();
                set => SetProperty(value);
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                // A registered default of a type other than T would throw InvalidCastException
                // here.
                return defaultValues.TryGetValue(propertyName, out object result) ? (T)result : default;
            }

            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

            /// <summary>
            /// Throws KeyNotFoundException for an undeclared key, so callers filter with
            /// DeclaresKey first, as the subscription does.
            /// </summary>
            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];

            #endregion
        }

        private class IPrintSettingsFactoryImpl : ISettingsFactory<IPrintSettings>
        {
            public IPrintSettings CreateSettings() => new IPrintSettingsImpl();
        }

        #endregion
    }
}
