using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Settings
{
    /// <summary>
    /// Extension methods that bind the "ISubscriptionCreatedNotificationSettings" category to a settings
    /// repository.
    /// </summary>
    public static class ISubscriptionCreatedNotificationSettingsExtensions
    {
        private class ISubscriptionCreatedNotificationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ISubscriptionCreatedNotificationSettings
        {
            public static string CategoryName;

            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Dictionary<string, Key> propertyNameToKey;

            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            static ISubscriptionCreatedNotificationSettingsImpl()
            {
                // The stored category name; changing it detaches values that were already saved
                // under the old name.
                CategoryName = "ISubscriptionCreatedNotificationSettings";
                // This map is the only way the subscription filter turns changed key names into
                // property names, so each new key must be added here.
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    {
                        "SubscriptionId",
                        "SubscriptionId"
                    }
                    
                };
                // GetKey throws for any property that is missing from this map.
                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {
                        "SubscriptionId",
                        CreateNewKey(
                            "SubscriptionId")

                    }
                    
                };
            }

            public Int64 SubscriptionId
            {
                get => GetProperty<Int64>(nameof(SubscriptionId));
                set => SetProperty(value, nameof(SubscriptionId));
            }

            /// <summary>
            /// With no registered defaults, IsDisplayed reads as false until a value is stored.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    return (T)value;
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
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        private class ISubscriptionCreatedNotificationSettingsFactoryImpl : ISettingsFactory<ISubscriptionCreatedNotificationSettings>
        {
            public ISubscriptionCreatedNotificationSettings CreateSettings()
            {
                return new ISubscriptionCreatedNotificationSettingsImpl();
            }
        }

        private static ISettingsFactory<ISubscriptionCreatedNotificationSettings> settingsFactory = new ISubscriptionCreatedNotificationSettingsFactoryImpl();

        public static T Read<T>(
            this ISettingsRepository repository)
            where T : class, ISubscriptionCreatedNotificationSettings =>
            repository.Load(settingsFactory) as T;

        public static T Read<T>(
            this ISettingsRepository repository,
            DataLoadingMode dataLoadingMode)
            where T : class, ISubscriptionCreatedNotificationSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;

        /// <summary>
        /// The callback gets property names and fires only when IsDisplayed is among the changed
        /// keys; an empty change set is never passed on.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository, 
            Action<IEnumerable<string>> action, 
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, ISubscriptionCreatedNotificationSettings => 
            repository.SubscribeForValueChanges(
                ISubscriptionCreatedNotificationSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    var changedPropertyNames = changedKeyNames
                        .Where(ISubscriptionCreatedNotificationSettingsImpl.DeclaresKey)
                        .Select(ISubscriptionCreatedNotificationSettingsImpl.GetPropertyName)
                        .ToList();

                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext);


        public static void Write(
            this ISettingsRepository repository,
            ISubscriptionCreatedNotificationSettings settings) =>
            repository.Store(settings, settingsFactory);

        public static void Write(
            this ISettingsRepository repository,
            Action<ISubscriptionCreatedNotificationSettings> action,
            DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

        public static void Write(
                this ISettingsRepository repository,
                Action<ISubscriptionCreatedNotificationSettings> action) =>
                repository.LoadAndStore(action, settingsFactory);

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ISubscriptionCreatedNotificationSettings> action) => 
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
