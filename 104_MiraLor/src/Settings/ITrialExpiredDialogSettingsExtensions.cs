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
    /// Extension methods that load, store and watch the trial-expired dialog settings in an
    /// ISettingsRepository. Each passes the one static factory below, so the repository can create
    /// the private settings class it cannot name.
    /// </summary>
    public static class ITrialExpiredDialogSettingsExtensions
    {
        static private ISettingsFactory<ITrialExpiredDialogSettings> settingsFactory = new ITrialExpiredDialogSettingsFactoryImpl();
        private class ITrialExpiredDialogSettingsFactoryImpl : ISettingsFactory<ITrialExpiredDialogSettings>
        {
            public ITrialExpiredDialogSettings CreateSettings()
            {
                return new ITrialExpiredDialogSettingsImpl();
            }
        }
        /// <summary>
        /// Keeps one string, DialogData, under a key in the category named by CategoryName.
        /// </summary>
        private class ITrialExpiredDialogSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ITrialExpiredDialogSettings
        {
            public static string CategoryName = "ITrialExpiredDialogSettings";
            /// <summary>
            /// Never filled, so GetDefaultValue returns default(T), which is null for DialogData.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Depends on CategoryName being initialized first; static fields initialize top to
            /// bottom, so this dictionary must stay below it or its key gets a null category.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                { "DialogData", CreateNewKey("DialogData") }, 
            };

            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>()
            {
                { "DialogData", "DialogData" }, 
            };

            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            public string DialogData
            {
                get => GetProperty<string>("DialogData");
                set => SetProperty(value, "DialogData");
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    // The cast would throw InvalidCastException for a stored default that is not a
                    // T; with the map empty, this branch is never taken.
                    return (T)value;
                }

                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            /// <summary>
            /// Throws KeyNotFoundException for any key name other than DialogData.
            /// </summary>
            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        public static T Read<T>(this ISettingsRepository repository) where T : class, ITrialExpiredDialogSettings
        {
            return repository.Load(settingsFactory) as T;
        }

        /// <summary>
        /// Same as the Read above, but forwards a DataLoadingMode to Load; as turns a result that
        /// is not a T into null.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ITrialExpiredDialogSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        /// <summary>
        /// Only the constraint uses T, and it selects this class's overload among the same-named
        /// extensions. The repository's key names are turned into property names lazily, when the
        /// action enumerates them.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, System.Threading.SynchronizationContext? observeOnSynchronizationContext = null) where T : class, ITrialExpiredDialogSettings
        {
            return repository.SubscribeForValueChanges(ITrialExpiredDialogSettingsImpl.CategoryName, changedKeyNames =>
            {
                var changedPropertyNames = changedKeyNames.Select(keyName => ITrialExpiredDialogSettingsImpl.GetPropertyName(keyName));
                action(changedPropertyNames);
            }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, ITrialExpiredDialogSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        /// <summary>
        /// Takes an action instead of a settings object and passes it, the factory and the
        /// DataLoadingMode on to LoadAndStore.
        /// </summary>
        public static void Write(this ISettingsRepository repository, Action<ITrialExpiredDialogSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<ITrialExpiredDialogSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ITrialExpiredDialogSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
