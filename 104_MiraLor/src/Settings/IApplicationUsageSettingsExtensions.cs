/*
 * Stores a last-used module name and a startup count under one category, reached through extension
 * methods on ISettingsRepository. A private Settings subclass maps each property to a Key built
 * from the category name. A single shared factory creates instances of that subclass, and every
 * Read, Write and ReadWriteAtomic call hands this factory to the repository. Change notifications
 * come in as raw key names. They are filtered to the keys this class declares and mapped back to
 * property names before the caller's callback sees them.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
    public static class IApplicationUsageSettingsExtensions
    {
        private class IApplicationUsageSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IApplicationUsageSettings
        {
            /// <summary>
            /// Assigned only in the static constructor, before any key is built, because
            /// CreateNewKey reads it; SubscribeForNotifications also subscribes under this same
            /// string.
            /// </summary>
            public static string CategoryName;

            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            /// <summary>
            /// Nothing in this class ever adds an entry, so every lookup misses and GetDefaultValue
            /// falls back to default(T).
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Dictionary<string, Key> propertyNameToKey;

            /// <summary>
            /// The empty map from the initializer is replaced in the static constructor. Key names
            /// equal property names here, so this map serves as a membership test plus an identity
            /// lookup.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// CategoryName has to be set before propertyNameToKey is filled, since each
            /// CreateNewKey call reads it. Swapping these steps would build keys whose category is
            /// null.
            /// </summary>
            static IApplicationUsageSettingsImpl()
            {
                CategoryName = "IApplicationUsageSettings";
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    {
                        "LastUsedModule",
                        "LastUsedModule"
                    }
                    ,
                    {
                        "AppStartups",
                        "AppStartups"
                    }
                    
                };
                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {
                        "LastUsedModule",
                        CreateNewKey(
                            "LastUsedModule")

                    }
                    ,
                    {
                        "AppStartups",
                        CreateNewKey(
                            "AppStartups")

                    }
                    
                };
            }

            public string LastUsedModule
            {
                get => GetProperty<string>(nameof(LastUsedModule));
                set => SetProperty(value, nameof(LastUsedModule));
            }
            /// <summary>
            /// The default supplied for this property is 0, because no default entry exists for it.
            /// </summary>
            public Int32 AppStartups
            {
                get => GetProperty<Int32>(nameof(AppStartups));
                set => SetProperty(value, nameof(AppStartups));
            }

            /// <summary>
            /// Example: AppStartups misses the empty map and yields 0, while LastUsedModule yields
            /// null.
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
            /// Returns the map's live value collection, which holds one Key per declared property
            /// (two here).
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
            /// Throws KeyNotFoundException for an undeclared name, so it is only safe after
            /// DeclaresKey has returned true.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// An unknown property name throws KeyNotFoundException; the nameof arguments in the
            /// properties match the map's keys.
            /// </summary>
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        private class IApplicationUsageSettingsFactoryImpl : ISettingsFactory<IApplicationUsageSettings>
        {
            public IApplicationUsageSettings CreateSettings()
            {
                return new IApplicationUsageSettingsImpl();
            }
        }

        /// <summary>
        /// One factory instance serves every method below, and each CreateSettings call returns a
        /// new settings object.
        /// </summary>
        private static ISettingsFactory<IApplicationUsageSettings> settingsFactory = new IApplicationUsageSettingsFactoryImpl();

        /// <summary>
        /// The as cast yields null rather than throwing if the loaded object is not a T.
        /// </summary>
        public static T Read<T>(
            this ISettingsRepository repository)
            where T : class, IApplicationUsageSettings =>
            repository.Load(settingsFactory) as T;

        public static T Read<T>(
            this ISettingsRepository repository,
            DataLoadingMode dataLoadingMode)
            where T : class, IApplicationUsageSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;

        /// <summary>
        /// Returns whatever handle the repository gives for the subscription; the optional
        /// synchronization context is passed through unchanged.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository, 
            Action<IEnumerable<string>> action, 
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IApplicationUsageSettings => 
            repository.SubscribeForValueChanges(
                IApplicationUsageSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    // Where has to run before Select, because GetPropertyName throws on keys this
                    // class does not declare. Example: ["AppStartups", "Theme"] becomes
                    // ["AppStartups"].
                    var changedPropertyNames = changedKeyNames
                        .Where(IApplicationUsageSettingsImpl.DeclaresKey)
                        .Select(IApplicationUsageSettingsImpl.GetPropertyName)
                        .ToList();

                    // An empty batch, or one holding only foreign keys such as ["Theme"], leads to
                    // no callback.
                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext);


        /// <summary>
        /// Passes an existing settings object together with the shared factory to the repository's
        /// Store.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            IApplicationUsageSettings settings) =>
            repository.Store(settings, settingsFactory);

        /// <summary>
        /// Passes the caller's edit action, the factory and the chosen loading mode to
        /// LoadAndStore.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            Action<IApplicationUsageSettings> action,
            DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

        public static void Write(
                this ISettingsRepository repository,
                Action<IApplicationUsageSettings> action) =>
                repository.LoadAndStore(action, settingsFactory);

        /// <summary>
        /// Same inputs as the Write overloads, but routed through LoadAndStoreAtomic.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IApplicationUsageSettings> action) => 
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
