/*
 * Maps three organizer WPF settings to local-storage keys in one category and adds typed read,
 * write and change-notification helpers to ISettingsRepository. A private settings class reads and
 * writes each property by name through GetProperty/SetProperty, while static tables turn property
 * names into keys and key names back into property names. A private factory creates that class,
 * and every public helper passes the one shared factory to the repository, which does the actual
 * loading and storing. Change notifications come in as key names for the category; they are
 * filtered to the keys declared here and turned into property names before the callback runs.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public static class IOrganizerWpfSettingsExtensions
    {
        private class IOrganizerWpfSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IOrganizerWpfSettings, ISettings
        {
            /// <summary>
            /// Used both as the category of every key created here and as the category watched for
            /// change notifications.
            /// </summary>
            public static string CategoryName = "IOrganizerWpfSettings";

            private static QuareFen.LocalStorage.Key CreateNewKey(string name) => new QuareFen.LocalStorage.Key(name, CategoryName);

            /// <summary>
            /// Empty, so GetDefaultValue always falls back to default(T): null for
            /// CalendarGridViewColumns, 0 for TranslatedSymbolsPerUser and false for the analytics
            /// flag.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>()
            {
            };

            [Setting]
            public string CalendarGridViewColumns { get => GetProperty<string>(nameof(CalendarGridViewColumns)); set => SetProperty(value, nameof(CalendarGridViewColumns)); }

            [Setting]
            public int TranslatedSymbolsPerUser { get => GetProperty<int>(nameof(TranslatedSymbolsPerUser)); set => SetProperty(value, nameof(TranslatedSymbolsPerUser)); }

            [Setting]
            public bool MaxTranslatedSymbolsPerUserReachedAnalyticsSent { get => GetProperty<bool>(nameof(MaxTranslatedSymbolsPerUserReachedAnalyticsSent)); set => SetProperty(value, nameof(MaxTranslatedSymbolsPerUserReachedAnalyticsSent)); }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    // The cast throws InvalidCastException if a stored default's type does not
                    // match T.
                    return (T)value;
                }
                return default;
            }

            /// <summary>
            /// The static constructor replaces this empty dictionary, because field initializers
            /// run before the static constructor body.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// Each key's name is the property name itself, in category CategoryName.
            /// </summary>
            private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>()
            {
                { nameof(CalendarGridViewColumns), CreateNewKey(nameof(CalendarGridViewColumns)) },
                { nameof(TranslatedSymbolsPerUser), CreateNewKey(nameof(TranslatedSymbolsPerUser)) },
                { nameof(MaxTranslatedSymbolsPerUserReachedAnalyticsSent), CreateNewKey(nameof(MaxTranslatedSymbolsPerUserReachedAnalyticsSent)) },
            };

            /// <summary>
            /// Gives the base class the keys of all three settings.
            /// </summary>
            protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() => propertyNameToKey.Values;

            static IOrganizerWpfSettingsImpl()
            {
                // An identity map, because key names equal property names. It must list the same
                // names as propertyNameToKey, or notifications for a key would be dropped.
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    { nameof(CalendarGridViewColumns), nameof(CalendarGridViewColumns) },
                    { nameof(TranslatedSymbolsPerUser), nameof(TranslatedSymbolsPerUser) },
                    { nameof(MaxTranslatedSymbolsPerUserReachedAnalyticsSent), nameof(MaxTranslatedSymbolsPerUserReachedAnalyticsSent) },
                };
            }

            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            public static string GetPropertyName(string keyName)
            {
                // Throws KeyNotFoundException for an undeclared name, so callers check DeclaresKey
                // first.
                return keyNameToPropertyName[keyName];
            }

            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                // Throws KeyNotFoundException for a property name not in the table.
                return propertyNameToKey[propertyName];
            }
        }

        private class IOrganizerWpfSettingsFactoryImpl : ISettingsFactory<IOrganizerWpfSettings>
        {
            public IOrganizerWpfSettings CreateSettings()
            {
                return new IOrganizerWpfSettingsImpl();
            }
        }

        /// <summary>
        /// One factory instance is shared by every extension method.
        /// </summary>
        private static ISettingsFactory<IOrganizerWpfSettings> settingsFactory = new IOrganizerWpfSettingsFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository) where T : class, IOrganizerWpfSettings
        {
            // Returns null instead of throwing if the loaded object is not a T.
            return repository.Load(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IOrganizerWpfSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext? observeOnSynchronizationContext = null) where T : class, IOrganizerWpfSettings
        {
            IDisposable disposable = repository.SubscribeForValueChanges(IOrganizerWpfSettingsImpl.CategoryName, changedKeyNames =>
            {
                // For example, changes to "TranslatedSymbolsPerUser" and to a key with another
                // name give ["TranslatedSymbolsPerUser"]. The Where runs before the Select, so
                // GetPropertyName never sees an unknown key.
                var changedPropertyNames = changedKeyNames.Where(IOrganizerWpfSettingsImpl.DeclaresKey).Select(IOrganizerWpfSettingsImpl.GetPropertyName).ToList();
                // The callback is skipped when no declared key changed.
                if (changedPropertyNames.Count > 0)
                {
                    action.Invoke(changedPropertyNames);
                }
            }, observeOnSynchronizationContext);

            return disposable;
        }

        public static void Write(this ISettingsRepository repository, IOrganizerWpfSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<IOrganizerWpfSettings> action, DataLoadingMode dataLoadingMode)
        {
            // Loads the settings, passes them to the action and stores them, with the given
            // loading mode.
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IOrganizerWpfSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IOrganizerWpfSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
