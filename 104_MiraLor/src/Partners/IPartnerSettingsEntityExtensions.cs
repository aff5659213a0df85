/*
 * Gives ISettingsRepository typed read, write, atomic-update and change-notification methods for
 * IPartnerSettingsEntity. Every call passes the repository one shared factory, whose product is a
 * private Settings subclass that maps the two properties to storage keys in the "IPartnerSettings"
 * category; property and key names are identical. Change notifications are narrowed to this
 * entity's declared keys and turned into property names before they reach the caller.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Partners
{
    // Extensions for ISettingsRepository
    internal static class IPartnerSettingsEntityExtensions
    {
        // Inner subclasses declarations
        private class IPartnerSettingsEntityFactoryImpl : ISettingsFactory<IPartnerSettingsEntity>
        {
            #region ISettingsFactory<T>

            public IPartnerSettingsEntity CreateSettings()
            {
                return new IPartnerSettingsEntityImpl();
            }

            #endregion ISettingsFactory<T>
        }

        private class IPartnerSettingsEntityImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPartnerSettingsEntity
        {
            public static string CategoryName = "IPartnerSettings";
            /// <summary>
            /// Nothing ever adds to this dictionary, so GetDefaultValue returns default(T): false
            /// for IsActivated and default(PartnerName) for PartnerName.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Each key is built from CategoryName, which works because static field initializers
            /// run in textual order and CategoryName is declared above.
            /// </summary>
            static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key> {
                { "PartnerName", CreateNewKey("PartnerName") },
                { "IsActivated", CreateNewKey("IsActivated") }
            };

            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName);
            }

            /// <summary>
            /// Maps stored key names back to property names for notifications, so a new property
            /// needs an entry here as well as in propertyNameToKey.
            /// </summary>
            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string> {
                { "PartnerName", "PartnerName" },
                { "IsActivated", "IsActivated" },
            };

            #region IPartnerSettings

            public PartnerName PartnerName
            {
                get
                {
                    return GetProperty<PartnerName>("PartnerName");

                }
                set
                {
                    SetProperty(value, "PartnerName");
                }
            }

            public bool IsActivated
            {
                get
                {
                    return GetProperty<bool>("IsActivated");

                }
                set
                {
                    SetProperty(value, "IsActivated");
                }
            }

            #endregion IPartnerSettings

            protected override T GetDefaultValue<T>(string propertyName)
            {
                object value;
                if (defaultValues.TryGetValue(propertyName, out value))
                {
                    // The cast would throw InvalidCastException if a stored default's type
                    // differed from T.
                    return (T)value;
                }
                return default(T);
            }

            protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey(string keyName)
            {
                // Used in SubscribeForNotifications to drop changed keys in the category that this
                // entity does not declare.
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            public static string GetPropertyName(string keyName)
            {
                // Indexes directly, so an undeclared key throws; callers filter with DeclaresKey
                // first.
                return keyNameToPropertyName[keyName];
            }

            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                // An unknown property name throws KeyNotFoundException rather than returning null.
                return propertyNameToKey[propertyName];
            }
        }

        /// <summary>
        /// One instance serves every extension method; it has no fields, so sharing it carries no
        /// state between calls.
        /// </summary>
        private static ISettingsFactory<IPartnerSettingsEntity> settingsFactory = new IPartnerSettingsEntityFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IPartnerSettingsEntity
        {
            // The result is cast with as, so a T that the loaded object does not implement yields
            // null instead of an exception.
            return repository.Load<IPartnerSettingsEntity>(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IPartnerSettingsEntity
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository,
            Action<IEnumerable<string>> action,
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IPartnerSettingsEntity
        {
            return repository.SubscribeForValueChanges(IPartnerSettingsEntityImpl.CategoryName,
                (IEnumerable<string> changedKeyNames) =>
                {
                    // Example: if PartnerName and an undeclared key Foo change, the list is
                    // [PartnerName]; if only Foo changes, the list is empty.
                    var changedKeyDeclaredNames = changedKeyNames
                        .Where(IPartnerSettingsEntityImpl.DeclaresKey)
                        .Select(IPartnerSettingsEntityImpl.GetPropertyName)
                        .ToList();

                    // The callback is skipped when no declared key changed, so action never
                    // receives an empty list.
                    if (changedKeyDeclaredNames.Count > 0)
                    {
                        action(changedKeyDeclaredNames);
                    }
                },
                observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, IPartnerSettingsEntity settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(
            this ISettingsRepository repository,
            Action<IPartnerSettingsEntity> action,
            DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IPartnerSettingsEntity> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IPartnerSettingsEntity> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
    }
}
