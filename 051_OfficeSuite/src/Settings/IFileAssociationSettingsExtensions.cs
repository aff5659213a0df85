/*
 * Gives an ISettingsRepository typed load, store and change-notification access to the
 * "IFileAssociationSettings" category, which holds a bool SuppressFileAssociationsPrompt and an
 * int DefaultAppBanderolShownCount. All methods pass one shared factory that creates a private
 * Settings subclass. That subclass's static tables map each property name to a Key in this
 * category and map each key name back to its property name. The overrides feed those keys and
 * defaults to the base class, and the notification filter reuses the same tables to report changed
 * properties by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace OfficeSuite.Settings;

public static class IFileAssociationSettingsExtensions 
{
    /// <summary>
    /// Shared by every method; each CreateSettings call returns a new IFileAssociationSettingsImpl.
    /// </summary>
    private static ISettingsFactory<IFileAssociationSettings> settingsFactory = new IFileAssociationSettingsFactoryImpl();

    private class IFileAssociationSettingsFactoryImpl : ISettingsFactory<IFileAssociationSettings>
    {
        public IFileAssociationSettings CreateSettings()
        {
            return new IFileAssociationSettingsImpl();
        }
    }

    private class IFileAssociationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IFileAssociationSettings
    {
        public static string CategoryName = "IFileAssociationSettings";
        /// <summary>
        /// Never filled, so GetDefaultValue always returns default(T): false for
        /// SuppressFileAssociationsPrompt and 0 for DefaultAppBanderolShownCount.
        /// </summary>
        private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

        private static Dictionary<string, Key> propertyNameToKey;

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();
        
        private static Key CreateNewKey(string name)
        {
            return new Key(name, CategoryName);
        }
        
        /// <summary>
        /// A property added to the class needs entries in both tables; without one, GetKey throws
        /// KeyNotFoundException or its changes never reach subscribers.
        /// </summary>
        static IFileAssociationSettingsImpl()
         {
            keyNameToPropertyName = new Dictionary<string, string> { { "SuppressFileAssociationsPrompt", "SuppressFileAssociationsPrompt" }, { "DefaultAppBanderolShownCount", "DefaultAppBanderolShownCount" } };
            propertyNameToKey = new Dictionary<string, Key> { { "SuppressFileAssociationsPrompt", CreateNewKey("SuppressFileAssociationsPrompt") }, { "DefaultAppBanderolShownCount", CreateNewKey("DefaultAppBanderolShownCount") } };
         }
        public bool SuppressFileAssociationsPrompt { get => GetProperty<bool>(); set => SetProperty(value); }
        public int DefaultAppBanderolShownCount { get => GetProperty<int>(); set => SetProperty(value); }
        protected override T GetDefaultValue<T>(string propertyName)
        {
            object value;
            // The cast throws InvalidCastException if a stored default is not of type T.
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
        /// Throws KeyNotFoundException for an undeclared key name; the notification filter calls
        /// DeclaresKey first to avoid that.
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

    public static T Read<T>(this ISettingsRepository repository) where T : class, IFileAssociationSettings
    {
        // Returns null when the loaded object is not a T.
        return repository.Load(settingsFactory) as T;
    }

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IFileAssociationSettings
    {
        return repository.Load(settingsFactory, dataLoadingMode) as T;
    }

    /// <summary>
    /// Subscribes on any change of values for the "IFileAssociationSettings" category.
    /// </summary>
    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action,
        SynchronizationContext observeOnSynchronizationContext = null) where T : class, IFileAssociationSettings
    {
        return repository.SubscribeForValueChanges(IFileAssociationSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                // Example: changed keys "DefaultAppBanderolShownCount" and "Languages" give
                // ["DefaultAppBanderolShownCount"], since only names in keyNameToPropertyName
                // survive the filter.
                var changedPropertyNames = changedKeyNames.Where(IFileAssociationSettingsImpl.DeclaresKey).Select(IFileAssociationSettingsImpl.GetPropertyName).ToList();
                // A batch with no declared keys skips the callback rather than passing an empty
                // list.
                if (changedPropertyNames.Count > 0)
                {
                    action(changedPropertyNames);
                }
            }, observeOnSynchronizationContext);
    }

    public static void Write(this ISettingsRepository repository, IFileAssociationSettings settings)
    {
        repository.Store(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<IFileAssociationSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IFileAssociationSettings> action)
    {
        repository.LoadAndStore(action, settingsFactory);
    }

    /// <summary>
    /// Because of settings as T, the action receives null when the loaded object is not a T.
    /// </summary>
    public static void Write<T>(this ISettingsRepository repository, Action<T> action) where T : class, IFileAssociationSettings =>
        repository.LoadAndStore<IFileAssociationSettings>(settings => action(settings as T), settingsFactory);

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IFileAssociationSettings> action)
    {
        repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
