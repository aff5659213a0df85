/*
 * Exposes four general mail-client preferences stored in a settings repository, through extension
 * methods that route every load, store and atomic read-modify-write via one static factory. The
 * factory creates a private settings class whose properties read and write values under keys built
 * from the property name and this category. Static tables, filled once in a static constructor,
 * supply keys, map stored key names back to property names and hold defaults for some properties.
 * Subscribers get only the property names of changed keys this class declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace OfficeSuite.Organizer.Configuration;

public static class IGeneralSettingsExtensions
{
    /// <summary>
    /// The as cast yields null instead of throwing when the loaded object is not a T.
    /// </summary>
    public static T Read<T>(this ISettingsRepository repository) where T : class, IGeneralSettings =>
        repository.Load<IGeneralSettings>(settingsFactory) as T;

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IGeneralSettings =>
        repository.Load<IGeneralSettings>(settingsFactory, dataLoadingMode) as T;

    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IGeneralSettings =>
        repository.SubscribeForValueChanges(IGeneralSettingsImpl.CategoryName, changedKeyNames =>
        {
            // GetPropertyName throws for unknown keys, so the DeclaresKey filter must run before
            // the Select.
            var changedPropertyNames = changedKeyNames.Where(IGeneralSettingsImpl.DeclaresKey).Select(IGeneralSettingsImpl.GetPropertyName).ToList();

            // A change touching no declared key is dropped instead of invoking the callback with
            // an empty list.
            if (changedPropertyNames.Count > 0)
            {
                action(changedPropertyNames);
            }
        }, observeOnSynchronizationContext);

    public static void Write(this ISettingsRepository repository, IGeneralSettings settings) =>
        repository.Store(settings, settingsFactory);

    public static void Write(this ISettingsRepository repository, Action<IGeneralSettings> action, DataLoadingMode dataLoadingMode) =>
        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

    public static void Write(this ISettingsRepository repository, Action<IGeneralSettings> action) =>
        repository.LoadAndStore(action, settingsFactory);

    /// <summary>
    /// The action receives null when the loaded settings object is not a T, because of the as cast.
    /// </summary>
    public static void Write<T>(this ISettingsRepository repository, Action<T> action) where T : class, IGeneralSettings =>
        repository.LoadAndStore<IGeneralSettings>(settings => action(settings as T), settingsFactory);

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IGeneralSettings> action) =>
        repository.LoadAndStoreAtomic(action, settingsFactory);

    #region Static fields

    private static ISettingsFactory<IGeneralSettings> settingsFactory = new IGeneralSettingsFactoryImpl();

    #endregion

    #region Private classes definitions

    private class IGeneralSettingsFactoryImpl : ISettingsFactory<IGeneralSettings>
    {
        public IGeneralSettings CreateSettings() => new IGeneralSettingsImpl();
    }

    private class IGeneralSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IGeneralSettings
    {
        #region Private fields

        /// <summary>
        /// Assigned first in the static constructor because CreateNewKey reads it when building the
        /// keys.
        /// </summary>
        public static string CategoryName;

        private static Dictionary<string, object> defaultValues;
        private static Dictionary<string, Key> propertyNameToKey;
        private static Dictionary<string, string> keyNameToPropertyName;

        #endregion

        #region Private and protected methods

        private static Key CreateNewKey(string name) => new Key(name, CategoryName);

        #endregion

        #region IGeneralSettings implementation

        public bool PerformIsDefaultMailClientCheckOnStartup
        {
            get => GetProperty<bool>(nameof(PerformIsDefaultMailClientCheckOnStartup));
            set => SetProperty(value, nameof(PerformIsDefaultMailClientCheckOnStartup));
        }

        public bool ShowThreads
        {
            get => GetProperty<bool>(nameof(ShowThreads));
            set => SetProperty(value, nameof(ShowThreads));
        }

        public bool PromptForConfirmPermanentDeleteOfMessage
        {
            get => GetProperty<bool>(nameof(PromptForConfirmPermanentDeleteOfMessage));
            set => SetProperty(value, nameof(PromptForConfirmPermanentDeleteOfMessage));
        }

        public int MailLayoutOptions
        {
            get => GetProperty<int>(nameof(MailLayoutOptions));
            set => SetProperty(value, nameof(MailLayoutOptions));
        }

        /// <summary>
        /// A property with no entry falls back to default(T): ShowThreads yields false and
        /// MailLayoutOptions yields 0, while the two prompt-related properties yield true.
        /// </summary>
        protected override T GetDefaultValue<T>(string propertyName)
        {
            return defaultValues.TryGetValue(propertyName, out object value) ? (T) value : default;
        }

        protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

        public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

        public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

        /// <summary>
        /// Throws KeyNotFoundException for a property name absent from the map, so every property
        /// needs an entry in propertyNameToKey.
        /// </summary>
        protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];

        #endregion

        #region Static initializer

        static IGeneralSettingsImpl()
        {
            CategoryName = "IGeneralSettings";

            // Only two of the four properties have defaults here; the others rely on the
            // default(T) fallback in GetDefaultValue.
            defaultValues = new Dictionary<string, object>
            {
                [nameof(PerformIsDefaultMailClientCheckOnStartup)] = true,
                [nameof(PromptForConfirmPermanentDeleteOfMessage)] = true,
            };

            keyNameToPropertyName = new Dictionary<string, string>();

            // Key names equal property names, so this is an identity map.
            keyNameToPropertyName = new Dictionary<string, string>
            {
                [nameof(PerformIsDefaultMailClientCheckOnStartup)] = nameof(PerformIsDefaultMailClientCheckOnStartup),
                [nameof(ShowThreads)] = nameof(ShowThreads),
                [nameof(PromptForConfirmPermanentDeleteOfMessage)] = nameof(PromptForConfirmPermanentDeleteOfMessage),
                [nameof(MailLayoutOptions)] = nameof(MailLayoutOptions),
            };

            propertyNameToKey = new Dictionary<string, Key>
            {
                [nameof(PerformIsDefaultMailClientCheckOnStartup)] = CreateNewKey(nameof(PerformIsDefaultMailClientCheckOnStartup)),
                [nameof(ShowThreads)] = CreateNewKey(nameof(ShowThreads)),
                [nameof(PromptForConfirmPermanentDeleteOfMessage)] = CreateNewKey(nameof(PromptForConfirmPermanentDeleteOfMessage)),
                [nameof(MailLayoutOptions)] = CreateNewKey(nameof(MailLayoutOptions)),
            };
        }

        #endregion
    }

    #endregion
}
