/*
 * Gives an ISettingsRepository typed load, store and change-notification access to the
 * "IConvertSettings" category, whose only value is the string Languages. Every method passes one
 * shared factory that creates a private Settings subclass. That subclass's static tables map the
 * property name to a Key in this category and map the key name back to the property name. Its
 * overrides supply keys and defaults to the base class, and notifications use the same tables to
 * turn changed key names into property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace OfficeSuite.Settings;

public static class IConvertSettingsExtensions 
{
    /// <summary>
    /// Shared by every method; each CreateSettings call builds a fresh IConvertSettingsImpl.
    /// </summary>
    private static ISettingsFactory<IConvertSettings> settingsFactory = new IConvertSettingsFactoryImpl();

    private class IConvertSettingsFactoryImpl : ISettingsFactory<IConvertSettings>
    {
        public IConvertSettings CreateSettings()
        {
            return new IConvertSettingsImpl();
        }
    }

    private class IConvertSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IConvertSettings
    {
        public static string CategoryName = "IConvertSettings";
        /// <summary>
        /// Never filled, so GetDefaultValue always falls back to default(T), which is null for
        /// Languages.
        /// </summary>
        private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

        private static Dictionary<string, Key> propertyNameToKey;

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();
        
        private static Key CreateNewKey(string name)
        {
            return new Key(name, CategoryName);
        }
        
        /// <summary>
        /// Both tables must list the same names: a property missing from propertyNameToKey makes
        /// GetKey throw KeyNotFoundException, and one missing from keyNameToPropertyName is dropped
        /// from notifications.
        /// </summary>
        static IConvertSettingsImpl()
         {
            keyNameToPropertyName = new Dictionary<string, string> { { "Languages", "Languages" } };
            propertyNameToKey = new Dictionary<string, Key> { { "Languages", CreateNewKey("Languages") } };
         }
        public string Languages { get => GetProperty<string>(); set => SetProperty(value); }
        protected override T GetDefaultValue<T>(string propertyName)
        {
            object value;
            if (defaultValues.TryGetValue(propertyName, out value))
                return (T)value;

            return default(T);
        }

        protected override IReadOnlyCollection<Key> GetKeys()
        {
            return propertyNameToKey.Values;
        }

        public static bool DeclaresKey(string keyName)
        {
            return keyNameToPropertyName.ContainsKey(keyName);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an undeclared name, so callers filter with DeclaresKey
        /// first, as the notification handler does.
        /// </summary>
        public static string GetPropertyName(string keyName)
        {
            return keyNameToPropertyName[keyName];
        }

        protected override Key GetKey(string propertyName)
        {
            return propertyNameToKey[propertyName];
        }
    }

    public static T Read<T>(this ISettingsRepository repository) where T : class, IConvertSettings
    {
        // Yields null when the loaded object is not a T, for example when T is an interface the
        // private class does not implement.
        return repository.Load(settingsFactory) as T;
    }

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IConvertSettings
    {
        return repository.Load(settingsFactory, dataLoadingMode) as T;
    }

    /// <summary>
    /// Subscribes on any change of values for the "IConvertSettings" category.
    /// </summary>
    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action,
        SynchronizationContext observeOnSynchronizationContext = null) where T : class, IConvertSettings
    {
        return repository.SubscribeForValueChanges(IConvertSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                // Example: changed keys "Languages" and "Width" give the list ["Languages"],
                // because undeclared names are filtered out before the lookup.
                var changedPropertyNames = changedKeyNames.Where(IConvertSettingsImpl.DeclaresKey).Select(IConvertSettingsImpl.GetPropertyName).ToList();
                // When no declared key changed, the callback is skipped instead of receiving an
                // empty list.
                if (changedPropertyNames.Count > 0)
                {
                    action(changedPropertyNames);
                }
            }, observeOnSynchronizationContext);
    }

    public static void Write(this ISettingsRepository repository, IConvertSettings settings)
    {
        repository.Store(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<IConvertSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IConvertSettings> action)
    {
        repository.LoadAndStore(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IConvertSettings> action)
    {
        repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
