/*
 * Gives the "IDialogSettings" category the same read, write, atomic-update and subscription
 * extension methods on ISettingsRepository as the other settings categories. Its private Settings
 * subclass declares no properties, so both of its maps are empty. The shared factory still creates
 * instances for the repository calls.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
    public static class IDialogSettingsExtensions
    {
        private class IDialogSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IDialogSettings
        {
            public static string CategoryName;

            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            /// <summary>
            /// Never filled, so any lookup returns default(T).
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Dictionary<string, Key> propertyNameToKey;

            /// <summary>
            /// Replaced in the static constructor by another empty map.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// Both maps are left empty, so no Key is ever created from CategoryName here.
            /// </summary>
            static IDialogSettingsImpl()
            {
                CategoryName = "IDialogSettings";
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                };
                propertyNameToKey = new Dictionary<string, Key>()
                {
                };
            }

            /// <summary>
            /// No property can reach this with a stored default, so the fallback default(T) is the
            /// only outcome.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    return (T)value;
                }
                return default;
            }

            /// <summary>
            /// Returns an empty collection, because no keys are declared.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            /// <summary>
            /// Returns false for every name, since the map has no entries.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// Throws KeyNotFoundException for any name, because the map is empty.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Throws KeyNotFoundException for any property name, because the map is empty.
            /// </summary>
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        private class IDialogSettingsFactoryImpl : ISettingsFactory<IDialogSettings>
        {
            public IDialogSettings CreateSettings()
            {
                return new IDialogSettingsImpl();
            }
        }

        /// <summary>
        /// The one factory instance shared by every extension method in this class.
        /// </summary>
        private static ISettingsFactory<IDialogSettings> settingsFactory = new IDialogSettingsFactoryImpl();

        /// <summary>
        /// The as cast yields null rather than throwing when the loaded object is not a T.
        /// </summary>
        public static T Read<T>(
            this ISettingsRepository repository)
            where T : class, IDialogSettings =>
            repository.Load(settingsFactory) as T;

        public static T Read<T>(
            this ISettingsRepository repository,
            DataLoadingMode dataLoadingMode)
            where T : class, IDialogSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;

        /// <summary>
        /// Returns the repository's handle for a subscription on the "IDialogSettings" category.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository, 
            Action<IEnumerable<string>> action, 
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IDialogSettings => 
            repository.SubscribeForValueChanges(
                IDialogSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    // DeclaresKey rejects every key, so this list is always empty. Example:
                    // ["Width"] becomes [].
                    var changedPropertyNames = changedKeyNames
                        .Where(IDialogSettingsImpl.DeclaresKey)
                        .Select(IDialogSettingsImpl.GetPropertyName)
                        .ToList();

                    // With the list always empty, the guard means the caller's action is never
                    // invoked from here.
                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext);


        /// <summary>
        /// Passes the settings object and the shared factory to Store.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            IDialogSettings settings) =>
            repository.Store(settings, settingsFactory);

        /// <summary>
        /// Hands the edit action, the factory and the loading mode to LoadAndStore.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            Action<IDialogSettings> action,
            DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

        public static void Write(
                this ISettingsRepository repository,
                Action<IDialogSettings> action) =>
                repository.LoadAndStore(action, settingsFactory);

        /// <summary>
        /// Uses LoadAndStoreAtomic in place of LoadAndStore for the caller's edit action.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IDialogSettings> action) => 
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
