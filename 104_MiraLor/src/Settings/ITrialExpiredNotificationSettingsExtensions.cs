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
    /// Extension methods that load, store and subscribe to the trial-expired notification settings
    /// in an ISettingsRepository. Each one passes the shared static factory, through which the
    /// repository gets the private settings class.
    /// </summary>
    public static class ITrialExpiredNotificationSettingsExtensions
    {
        /// <summary>
        /// Created once with the class and shared by every call; it holds no state and only builds
        /// new settings objects.
        /// </summary>
        static private ISettingsFactory<ITrialExpiredNotificationSettings> settingsFactory = new ITrialExpiredNotificationSettingsFactoryImpl();
        private class ITrialExpiredNotificationSettingsFactoryImpl : ISettingsFactory<ITrialExpiredNotificationSettings>
        {
            public ITrialExpiredNotificationSettings CreateSettings()
            {
                return new ITrialExpiredNotificationSettingsImpl();
            }
        }
        /// <summary>
        /// Holds one string, NotificationData, whose key lives in the
        /// ITrialExpiredNotificationSettings category.
        /// </summary>
        private class ITrialExpiredNotificationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ITrialExpiredNotificationSettings
        {
            /// <summary>
            /// Read by SubscribeForNotifications to choose whose changes to receive and by
            /// CreateNewKey to tag keys, so both use the same category.
            /// </summary>
            public static string CategoryName = "ITrialExpiredNotificationSettings";
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Must stay below CategoryName: static initializers run in the order written, and
            /// CreateNewKey would otherwise read a null category.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                { "NotificationData", CreateNewKey("NotificationData") }, 
            };

            /// <summary>
            /// Reverse lookup used only by GetPropertyName; because key and property names are
            /// equal, it maps NotificationData to itself.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>()
            {
                { "NotificationData", "NotificationData" }, 
            };

            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            public string NotificationData
            {
                get => GetProperty<string>("NotificationData");
                set => SetProperty(value, "NotificationData");
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                // The map is empty, so this never succeeds, and NotificationData defaults to null,
                // the default for string.
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    return (T)value;
                }

                return default;
            }

            /// <summary>
            /// Returns the live Values view of the dictionary, which holds one key here.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        public static T Read<T>(this ISettingsRepository repository) where T : class, ITrialExpiredNotificationSettings
        {
            return repository.Load(settingsFactory) as T;
        }

        /// <summary>
        /// Forwards the DataLoadingMode to Load; as yields null rather than throwing when the
        /// result is not a T.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ITrialExpiredNotificationSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, System.Threading.SynchronizationContext? observeOnSynchronizationContext = null) where T : class, ITrialExpiredNotificationSettings
        {
            return repository.SubscribeForValueChanges(ITrialExpiredNotificationSettingsImpl.CategoryName, changedKeyNames =>
            {
                // Because Select is deferred, a key name outside the map throws when the action
                // enumerates the sequence, not here.
                var changedPropertyNames = changedKeyNames.Select(keyName => ITrialExpiredNotificationSettingsImpl.GetPropertyName(keyName));
                action(changedPropertyNames);
            }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, ITrialExpiredNotificationSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<ITrialExpiredNotificationSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        /// <summary>
        /// Same as the overload above but without a DataLoadingMode, leaving the mode to
        /// LoadAndStore's own overload.
        /// </summary>
        public static void Write(this ISettingsRepository repository, Action<ITrialExpiredNotificationSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ITrialExpiredNotificationSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
