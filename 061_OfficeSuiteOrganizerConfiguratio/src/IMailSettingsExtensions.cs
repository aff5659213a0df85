/*
 * Gives typed access to a single mail preference, a delay stored as a double, through extension
 * methods on a settings repository that share one static factory. Reads return the factory-built
 * settings object cast to the caller's type. Writes either store a given object or load, apply an
 * action and store the result. Subscriptions forward the property names of changed keys in this
 * category, and the private implementation resolves its one key and default from static maps built
 * in its static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace OfficeSuite.Organizer.Configuration;

public static class IMailSettingsExtensions
{
    /// <summary>
    /// The as cast yields null instead of throwing when the loaded object is not a T.
    /// </summary>
    public static T Read<T>(this ISettingsRepository repository) where T : class, IMailSettings =>
        repository.Load<IMailSettings>(settingsFactory) as T;

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IMailSettings =>
        repository.Load<IMailSettings>(settingsFactory, dataLoadingMode) as T;

    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IMailSettings =>
        repository.SubscribeForValueChanges(IMailSettingsImpl.CategoryName, changedKeyNames =>
        {
            // GetPropertyName throws for unknown keys, so the DeclaresKey filter must run first.
            var changedPropertyNames = changedKeyNames.Where(IMailSettingsImpl.DeclaresKey).Select(IMailSettingsImpl.GetPropertyName).ToList();

            // A change touching no declared key does not invoke the callback.
            if (changedPropertyNames.Count > 0)
            {
                action(changedPropertyNames);
            }
        }, observeOnSynchronizationContext);

    public static void Write(this ISettingsRepository repository, IMailSettings settings) =>
        repository.Store(settings, settingsFactory);

    public static void Write(this ISettingsRepository repository, Action<IMailSettings> action, DataLoadingMode dataLoadingMode) =>
        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

    public static void Write(this ISettingsRepository repository, Action<IMailSettings> action) =>
        repository.LoadAndStore(action, settingsFactory);

    /// <summary>
    /// The action receives null when the loaded object is not a T, because of the as cast.
    /// </summary>
    public static void Write<T>(this ISettingsRepository repository, Action<T> action) where T : class, IMailSettings =>
        repository.LoadAndStore<IMailSettings>(settings => action(settings as T), settingsFactory);

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IMailSettings> action) =>
        repository.LoadAndStoreAtomic(action, settingsFactory);

    #region Static fields

    private static ISettingsFactory<IMailSettings> settingsFactory = new IMailSettingsFactoryImpl();

    #endregion

    #region Private classes definitions

    private class IMailSettingsFactoryImpl : ISettingsFactory<IMailSettings>
    {
        public IMailSettings CreateSettings() => new IMailSettingsImpl();
    }

    private class IMailSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IMailSettings
    {
        #region Private fields

        public static string CategoryName;

        private static Dictionary<string, object> defaultValues;
        private static Dictionary<string, Key> propertyNameToKey;
        private static Dictionary<string, string> keyNameToPropertyName;

        #endregion

        #region Private and protected methods

        private static Key CreateNewKey(string name) => new Key(name, CategoryName);

        #endregion

        #region IMailSettings implementation

        public double WaitBeforeSetUnseenDelay
        {
            get => GetProperty<double>(nameof(WaitBeforeSetUnseenDelay));
            set => SetProperty(value, nameof(WaitBeforeSetUnseenDelay));
        }

        /// <summary>
        /// Returns the registered default or default(T); the unbox requires the boxed value to be
        /// exactly of type T.
        /// </summary>
        protected override T GetDefaultValue<T>(string propertyName)
        {
            return defaultValues.TryGetValue(propertyName, out object value) ? (T) value : default;
        }

        protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

        public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

        public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

        protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];

        #endregion

        #region Static initializer

        static IMailSettingsImpl()
        {
            // Assigned first because CreateNewKey reads it when the key map is built below.
            CategoryName = "IMailSettings";

            // The (double) cast boxes a double; a bare 0 would box an int, and unboxing that as
            // double in GetDefaultValue would throw InvalidCastException.
            defaultValues = new Dictionary<string, object>
            {
                [nameof(WaitBeforeSetUnseenDelay)] = (double) 0,
            };

            keyNameToPropertyName = new Dictionary<string, string>();

            keyNameToPropertyName = new Dictionary<string, string>
            {
                [nameof(WaitBeforeSetUnseenDelay)] = nameof(WaitBeforeSetUnseenDelay),
            };

            propertyNameToKey = new Dictionary<string, Key>
            {
                [nameof(WaitBeforeSetUnseenDelay)] = CreateNewKey(nameof(WaitBeforeSetUnseenDelay)),
            };
        }

        #endregion
    }

    #endregion
}
