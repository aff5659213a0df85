/*
 * Persists a recent-document-positions string and a nullable support flag under the
 * "Settings.IDocumentPositionsSettings" category, through extension methods on
 * ISettingsRepository. A private Settings subclass maps both property names to Keys stamped with
 * that category. One static factory creates instances for every repository load, store and atomic
 * update. Change notifications for the category are filtered to the two declared key names,
 * converted to property names, and passed on only when at least one matched.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
    public static class IDocumentPositionsSettingsExtensions
    {
        private class IDocumentPositionsSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IDocumentPositionsSettings
        {
            /// <summary>
            /// Holds the prefixed string "Settings.IDocumentPositionsSettings", used both in every
            /// Key and as the subscription category.
            /// </summary>
            public static string CategoryName;

            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            /// <summary>
            /// Empty and never written, so every property falls back to default(T).
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Dictionary<string, Key> propertyNameToKey;

            /// <summary>
            /// Replaced in the static constructor; each key name maps to the identical property
            /// name.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// CategoryName is assigned first because both CreateNewKey calls below read it; if it
            /// were assigned later, the Keys would carry a null category.
            /// </summary>
            static IDocumentPositionsSettingsImpl()
            {
                CategoryName = "Settings.IDocumentPositionsSettings";
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    {
                        "RecentDocumentPositions",
                        "RecentDocumentPositions"
                    }
                    ,
                    {
                        "SupportRecentDocPositions",
                        "SupportRecentDocPositions"
                    }
                    
                };
                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {
                        "RecentDocumentPositions",
                        CreateNewKey(
                            "RecentDocumentPositions")

                    }
                    ,
                    {
                        "SupportRecentDocPositions",
                        CreateNewKey(
                            "SupportRecentDocPositions")

                    }
                    
                };
            }

            /// <summary>
            /// The default supplied for this property is null.
            /// </summary>
            public string RecentDocumentPositions
            {
                get => GetProperty<string>(nameof(RecentDocumentPositions));
                set => SetProperty(value, nameof(RecentDocumentPositions));
            }
            /// <summary>
            /// The default supplied here is null rather than false, because default(bool?) is null
            /// and no default entry exists.
            /// </summary>
            public bool? SupportRecentDocPositions
            {
                get => GetProperty<bool?>(nameof(SupportRecentDocPositions));
                set => SetProperty(value, nameof(SupportRecentDocPositions));
            }

            /// <summary>
            /// Example: RecentDocumentPositions misses and yields null, and
            /// SupportRecentDocPositions misses and yields a null bool?.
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
            /// Yields the two Keys created in the static constructor.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// Throws KeyNotFoundException for undeclared names; the subscription checks
            /// DeclaresKey first.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// An unknown property name throws KeyNotFoundException; the nameof arguments above
            /// keep the names matching.
            /// </summary>
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        private class IDocumentPositionsSettingsFactoryImpl : ISettingsFactory<IDocumentPositionsSettings>
        {
            public IDocumentPositionsSettings CreateSettings()
            {
                return new IDocumentPositionsSettingsImpl();
            }
        }

        /// <summary>
        /// A single factory instance shared by all extension methods, creating a new settings
        /// object on each CreateSettings call.
        /// </summary>
        private static ISettingsFactory<IDocumentPositionsSettings> settingsFactory = new IDocumentPositionsSettingsFactoryImpl();

        public static T Read<T>(
            this ISettingsRepository repository)
            where T : class, IDocumentPositionsSettings =>
            repository.Load(settingsFactory) as T;

        /// <summary>
        /// The as cast gives null instead of throwing when the loaded object is not a T.
        /// </summary>
        public static T Read<T>(
            this ISettingsRepository repository,
            DataLoadingMode dataLoadingMode)
            where T : class, IDocumentPositionsSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;

        /// <summary>
        /// Listens under the prefixed category string; the optional synchronization context is
        /// forwarded unchanged.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository, 
            Action<IEnumerable<string>> action, 
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IDocumentPositionsSettings => 
            repository.SubscribeForValueChanges(
                IDocumentPositionsSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    // Example: ["SupportRecentDocPositions", "Zoom"] becomes
                    // ["SupportRecentDocPositions"]. Filtering has to precede mapping, because
                    // GetPropertyName throws on "Zoom".
                    var changedPropertyNames = changedKeyNames
                        .Where(IDocumentPositionsSettingsImpl.DeclaresKey)
                        .Select(IDocumentPositionsSettingsImpl.GetPropertyName)
                        .ToList();

                    // A batch with none of the two declared keys produces no callback.
                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext);


        /// <summary>
        /// Hands a prepared settings object and the factory to Store.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            IDocumentPositionsSettings settings) =>
            repository.Store(settings, settingsFactory);

        /// <summary>
        /// Forwards the edit action, factory and loading mode to LoadAndStore.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            Action<IDocumentPositionsSettings> action,
            DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

        /// <summary>
        /// Same as the overload above, minus the loading mode argument.
        /// </summary>
        public static void Write(
                this ISettingsRepository repository,
                Action<IDocumentPositionsSettings> action) =>
                repository.LoadAndStore(action, settingsFactory);

        /// <summary>
        /// Runs the caller's edit action through LoadAndStoreAtomic with the shared factory.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IDocumentPositionsSettings> action) => 
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
