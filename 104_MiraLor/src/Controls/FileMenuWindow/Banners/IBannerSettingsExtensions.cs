/*
 * Typed accessor for banner settings kept in local storage under one category. A private settings
 * class maps the BannerClosedDateTime property to a storage key in that category, and a private
 * factory builds it. The public extension methods pass that factory to the settings repository to
 * read, write, update atomically or watch for changes. Change notifications arrive as key names
 * and are turned back into property names for the caller.
 */
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using LocalStorage = QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Controls.FileMenuWindow.Banners
{
    public static class IBannerSettingsExtensions
    {
        private sealed class IBannerSettingsFactoryImpl : ISettingsFactory<IBannerSettings>
        {
            public IBannerSettings CreateSettings()
            {
                return new IBannerSettingsImpl();
            }
        }

        private class IBannerSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IBannerSettings, ISettings
        {
            /// <summary>
            /// Category that scopes every key of these settings and identifies them when
            /// subscribing for changes.
            /// </summary>
            public static string CategoryName = "PdfExtra.IBannerSettings";

            /// <summary>
            /// Never filled here, so GetDefaultValue returns default(T) for every property, which
            /// for BannerClosedDateTime is DateTime.MinValue.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Maps property names to storage keys; GetKey and GetKeys read from it.
            /// </summary>
            private static Dictionary<string, LocalStorage.Key> propertyNameToKey;

            private static Dictionary<string, string> keyNameToPropertyName;

            private static LocalStorage.Key CreateNewKey(string name)
            {
                return new LocalStorage.Key(name, CategoryName);
            }

            /// <summary>
            /// Builds both lookup tables once, before the class is first used; key names currently
            /// equal property names.
            /// </summary>
            static IBannerSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary<string, string>();

                keyNameToPropertyName = new Dictionary<string, string>
    {
        { "BannerClosedDateTime", "BannerClosedDateTime" }
    };

                propertyNameToKey = new Dictionary<string, LocalStorage.Key>
    {
        { "BannerClosedDateTime", CreateNewKey("BannerClosedDateTime") }
    };
            }

            /// <summary>
            /// The string passed must match a key of propertyNameToKey, or GetKey throws
            /// KeyNotFoundException.
            /// </summary>
            public DateTime BannerClosedDateTime
            {
                get
                {
                    return GetProperty<DateTime>("BannerClosedDateTime");
                }
                set
                {
                    SetProperty(value, "BannerClosedDateTime");
                }
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out var value))
                {
                    return (T)value;
                }

                return default;
            }

            protected override IReadOnlyCollection<LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            /// <summary>
            /// Translates a changed storage key name back to a property name; throws
            /// KeyNotFoundException for a key not in the table.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            protected override LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }

        private static ISettingsFactory<IBannerSettings> settingsFactory = new IBannerSettingsFactoryImpl();

        /// <summary>
        /// The loaded object is cast with as, so a T that the settings object does not implement
        /// yields null rather than an exception.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository) where T : class, IBannerSettings
        {
            return repository.Load(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IBannerSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        /// <summary>
        /// Listens on the settings category and rewrites each changed key name to its property name
        /// before invoking action; the mapping is lazy and runs only as the caller enumerates.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IBannerSettings
        {
            return repository.SubscribeForValueChanges(IBannerSettingsImpl.CategoryName, delegate (IEnumerable<string> changedKeyNames)
            {
                action.Invoke(changedKeyNames.Select((string keyName) => IBannerSettingsImpl.GetPropertyName(keyName)));
            }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, IBannerSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<IBannerSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IBannerSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IBannerSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
