// Generated file

using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Configuration;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.Settings
{
    /// <summary>
    /// Extension methods that read, write and watch the cross-promo settings in an
    /// ISettingsRepository. Every call hands the repository the single static factory below, which
    /// is the only way outside this class to create the private settings class.
    /// </summary>
    public static class ICrossPromoSettingsExtensions
    {
        static private ISettingsFactory<ICrossPromoSettings> settingsFactory = new ICrossPromoSettingsFactoryImpl();
        private class ICrossPromoSettingsFactoryImpl : ISettingsFactory<ICrossPromoSettings>
        {
            public ICrossPromoSettings CreateSettings()
            {
                return new ICrossPromoSettingsImpl();
            }
        }
        /// <summary>
        /// Stores its two properties through the LocalStorageSettings base, under keys in the
        /// category held in CategoryName.
        /// </summary>
        private class ICrossPromoSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ICrossPromoSettings
        {
            public static string CategoryName = "ICrossPromoSettings";
            /// <summary>
            /// Left empty, so GetDefaultValue always falls through to default(T): false for
            /// GotItClicked and DateTime.MinValue for LastTimeAutoDisplayed.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Static initializers run in the order they are written, so CategoryName above must
            /// already be set when CreateNewKey builds these keys; if this were moved above it,
            /// each key would get a null category.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                { "GotItClicked", CreateNewKey("GotItClicked") }, 
                { "LastTimeAutoDisplayed", CreateNewKey("LastTimeAutoDisplayed") }, 
            };

            /// <summary>
            /// Maps stored key names back to property names for change notifications; here each key
            /// name equals its property name.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>()
            {
                { "GotItClicked", "GotItClicked" }, 
                { "LastTimeAutoDisplayed", "LastTimeAutoDisplayed" }, 
            };

            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            public bool GotItClicked
            {
                get => GetProperty<bool>("GotItClicked");
                set => SetProperty(value, "GotItClicked");
            }

            public DateTime LastTimeAutoDisplayed
            {
                get => GetProperty<DateTime>("LastTimeAutoDisplayed");
                set => SetProperty(value, "LastTimeAutoDisplayed");
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    return (T)value;
                }

                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            /// <summary>
            /// The indexer throws KeyNotFoundException for a key name that is not in the map.
            /// </summary>
            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        /// <summary>
        /// T is not used in the body beyond its constraint, and that constraint is what keeps this
        /// Read apart from the same-named extensions for other settings interfaces. The as operator
        /// yields null, not an exception, when the loaded object is not a T.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository) where T : class, ICrossPromoSettings
        {
            return repository.Load(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ICrossPromoSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, System.Threading.SynchronizationContext? observeOnSynchronizationContext = null) where T : class, ICrossPromoSettings
        {
            // The repository reports changes by key name within this category. Select maps them
            // lazily, so a failed lookup in GetPropertyName shows up only when the action
            // enumerates the names.
            return repository.SubscribeForValueChanges(ICrossPromoSettingsImpl.CategoryName, changedKeyNames =>
            {
                var changedPropertyNames = changedKeyNames.Select(keyName => ICrossPromoSettingsImpl.GetPropertyName(keyName));
                action(changedPropertyNames);
            }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, ICrossPromoSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<ICrossPromoSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<ICrossPromoSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ICrossPromoSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
