/*
 * Holds a promotion process id and a tracking id under the "CustomPromotionNotification" category,
 * through extension methods on ISettingsRepository. This category string differs from the
 * interface name, so stored keys and change subscriptions both live under the shorter name. A
 * private Settings subclass maps the two property names to Keys in that category, and one static
 * factory supplies instances to every Read, Write and ReadWriteAtomic call. Incoming change
 * notifications are narrowed to the two declared key names and handed to the caller as property
 * names. The callback is skipped when none of them changed.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
    public static class ICustomPromotionNotificationSettingsExtensions
    {
        private class ICustomPromotionNotificationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ICustomPromotionNotificationSettings
        {
            /// <summary>
            /// Only the static constructor assigns it, before any Key is created from it.
            /// </summary>
            public static string CategoryName;

            /// <summary>
            /// Reads CategoryName at call time, so the category in each Key depends on when this
            /// runs.
            /// </summary>
            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            /// <summary>
            /// Never filled in this class, which makes every default come from default(T).
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Dictionary<string, Key> propertyNameToKey;

            /// <summary>
            /// The initializer's empty map is replaced in the static constructor, and each key name
            /// maps to an identical property name.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// The category is assigned before propertyNameToKey is built; reversing the two steps
            /// would give both Keys a null category.
            /// </summary>
            static ICustomPromotionNotificationSettingsImpl()
            {
                CategoryName = "CustomPromotionNotification";
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    {
                        "CustomPromoProcessId",
                        "CustomPromoProcessId"
                    }
                    ,
                    {
                        "CustomPromoGA4TrackingId",
                        "CustomPromoGA4TrackingId"
                    }
                    
                };
                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {
                        "CustomPromoProcessId",
                        CreateNewKey(
                            "CustomPromoProcessId")

                    }
                    ,
                    {
                        "CustomPromoGA4TrackingId",
                        CreateNewKey(
                            "CustomPromoGA4TrackingId")

                    }
                    
                };
            }

            /// <summary>
            /// The default supplied for this property is 0, because no default entry exists.
            /// </summary>
            public int CustomPromoProcessId
            {
                get => GetProperty<int>(nameof(CustomPromoProcessId));
                set => SetProperty(value, nameof(CustomPromoProcessId));
            }
            /// <summary>
            /// The default supplied for this property is null, for the same reason.
            /// </summary>
            public string CustomPromoGA4TrackingId
            {
                get => GetProperty<string>(nameof(CustomPromoGA4TrackingId));
                set => SetProperty(value, nameof(CustomPromoGA4TrackingId));
            }

            /// <summary>
            /// Example: CustomPromoProcessId misses and yields 0, and CustomPromoGA4TrackingId
            /// misses and yields null.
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
            /// Yields the two Keys built in the static constructor.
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
            /// Throws KeyNotFoundException for names outside the two declared ones, which is why
            /// the subscription filter calls DeclaresKey before this.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// An unknown property name throws KeyNotFoundException; the properties pass nameof
            /// values that match this map.
            /// </summary>
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        private class ICustomPromotionNotificationSettingsFactoryImpl : ISettingsFactory<ICustomPromotionNotificationSettings>
        {
            public ICustomPromotionNotificationSettings CreateSettings()
            {
                return new ICustomPromotionNotificationSettingsImpl();
            }
        }

        /// <summary>
        /// A single factory instance backs every method below, and each CreateSettings call creates
        /// a new settings object.
        /// </summary>
        private static ISettingsFactory<ICustomPromotionNotificationSettings> settingsFactory = new ICustomPromotionNotificationSettingsFactoryImpl();

        /// <summary>
        /// The as cast gives null instead of throwing if the loaded object is not a T.
        /// </summary>
        public static T Read<T>(
            this ISettingsRepository repository)
            where T : class, ICustomPromotionNotificationSettings =>
            repository.Load(settingsFactory) as T;

        public static T Read<T>(
            this ISettingsRepository repository,
            DataLoadingMode dataLoadingMode)
            where T : class, ICustomPromotionNotificationSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;

        /// <summary>
        /// Subscribes under CategoryName, "CustomPromotionNotification", not under the interface
        /// name, and passes the optional synchronization context through unchanged.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository, 
            Action<IEnumerable<string>> action, 
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, ICustomPromotionNotificationSettings => 
            repository.SubscribeForValueChanges(
                ICustomPromotionNotificationSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    // Example: ["CustomPromoProcessId", "Unrelated", "CustomPromoGA4TrackingId"]
                    // becomes both property names in arrival order. Where has to run before
                    // Select, since GetPropertyName throws on "Unrelated".
                    var changedPropertyNames = changedKeyNames
                        .Where(ICustomPromotionNotificationSettingsImpl.DeclaresKey)
                        .Select(ICustomPromotionNotificationSettingsImpl.GetPropertyName)
                        .ToList();

                    // A batch with only foreign keys, or none at all, ends here with no callback.
                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext);


        /// <summary>
        /// Gives Store a ready settings object and the shared factory.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            ICustomPromotionNotificationSettings settings) =>
            repository.Store(settings, settingsFactory);

        /// <summary>
        /// Passes the edit action, factory and loading mode on to LoadAndStore.
        /// </summary>
        public static void Write(
            this ISettingsRepository repository,
            Action<ICustomPromotionNotificationSettings> action,
            DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

        /// <summary>
        /// Same as the overload above but without a loading mode argument.
        /// </summary>
        public static void Write(
                this ISettingsRepository repository,
                Action<ICustomPromotionNotificationSettings> action) =>
                repository.LoadAndStore(action, settingsFactory);

        /// <summary>
        /// Routes the edit action through LoadAndStoreAtomic instead of LoadAndStore.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ICustomPromotionNotificationSettings> action) => 
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
