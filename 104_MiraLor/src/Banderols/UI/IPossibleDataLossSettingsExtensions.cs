/*
 * Exposes one boolean setting, PossibleDataLossIsDisabled, stored under the "Banderols" category,
 * through extension methods on ISettingsRepository. Every repository call is given the same static
 * factory. That factory builds a private Settings subclass, which maps the property name to its
 * storage Key through static lookup tables filled by its static constructor. Read returns the
 * loaded object cast to the requested T, and the Write overloads pass either a settings object or
 * an action to the repository. SubscribeForNotifications turns changed key names back into
 * property names before calling the callback.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Banderols.UI;

internal static class IPossibleDataLossSettingsExtensions
{
    /// <summary>
    /// One shared factory instance is passed to every repository call below.
    /// </summary>
    private static ISettingsFactory<IPossibleDataLossSettings> settingsFactory = new IPossibleDataLossSettingsFactoryImpl();

    private class IPossibleDataLossSettingsFactoryImpl : ISettingsFactory<IPossibleDataLossSettings>
    {
        public IPossibleDataLossSettings CreateSettings()
        {
            return new IPossibleDataLossSettingsImpl();
        }
    }

    private class IPossibleDataLossSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPossibleDataLossSettings, ISettings
    {
        public static string CategoryName = "Banderols";

        public bool PossibleDataLossIsDisabled
        {
            get => GetProperty<bool>("PossibleDataLossIsDisabled");
            set => SetProperty(value, "PossibleDataLossIsDisabled");
        }

        /// <summary>
        /// Nothing is ever added here, so GetDefaultValue always falls back to default(T), which is
        /// false for the bool property.
        /// </summary>
        private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

        /// <summary>
        /// Assigned only in the static constructor. That constructor also replaces the empty
        /// dictionary given to keyNameToPropertyName, because field initializers run before the
        /// static constructor body.
        /// </summary>
        private static Dictionary<string, Key> propertyNameToKey;

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

        private static Key CreateNewKey(string name)
        {
            return new Key(name, CategoryName);
        }

        protected override T GetDefaultValue<T>(string propertyName)
        {
            if (defaultValues.TryGetValue(propertyName, out var value))
            {
                return (T)value;
            }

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
        /// first, as the subscription does.
        /// </summary>
        public static string GetPropertyName(string keyName)
        {
            return keyNameToPropertyName[keyName];
        }

        /// <summary>
        /// Throws KeyNotFoundException for any property other than PossibleDataLossIsDisabled.
        /// </summary>
        protected override Key GetKey(string propertyName)
        {
            return propertyNameToKey[propertyName];
        }

        /// <summary>
        /// The key name and the property name are the same string, so the mapping between them is
        /// an identity.
        /// </summary>
        static IPossibleDataLossSettingsImpl()
        {
            keyNameToPropertyName = new Dictionary<string, string> { { "PossibleDataLossIsDisabled", "PossibleDataLossIsDisabled" } };
            propertyNameToKey = new Dictionary<string, Key> { { "PossibleDataLossIsDisabled", CreateNewKey("PossibleDataLossIsDisabled") } };
        }
    }

    /// <summary>
    /// The "as T" cast yields null when the loaded object is not a T. The implementation class is
    /// private, so T can in practice only be the interface itself.
    /// </summary>
    public static T Read<T>(this ISettingsRepository repository) where T : class, IPossibleDataLossSettings
    {
        return repository.Load(settingsFactory) as T;
    }

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IPossibleDataLossSettings
    {
        return repository.Load(settingsFactory, dataLoadingMode) as T;
    }

    /// <summary>
    /// Subscribes by category name, and the returned IDisposable comes directly from the
    /// repository.
    /// </summary>
    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IPossibleDataLossSettings
    {
        return repository.SubscribeForValueChanges(IPossibleDataLossSettingsImpl.CategoryName, delegate (IEnumerable<string> changedKeyNames)
        {
            // For example, the changed keys ["PossibleDataLossIsDisabled", "Other"] become
            // ["PossibleDataLossIsDisabled"]. When no key matches, the callback is not invoked at
            // all.
            List<string> changedProperties = (from x in changedKeyNames.Where(IPossibleDataLossSettingsImpl.DeclaresKey).Select(IPossibleDataLossSettingsImpl.GetPropertyName)
                                 select x).ToList();
            if (changedProperties.Count > 0)
            {
                action(changedProperties);
            }

        }, observeOnSynchronizationContext);
    }

    public static void Write(this ISettingsRepository repository, IPossibleDataLossSettings settings)
    {
        repository.Store(settings, settingsFactory);
    }

    /// <summary>
    /// The action and factory are passed to LoadAndStore, with the data loading mode passed through
    /// unchanged.
    /// </summary>
    public static void Write(this ISettingsRepository repository, Action<IPossibleDataLossSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IPossibleDataLossSettings> action)
    {
        repository.LoadAndStore(action, settingsFactory);
    }

    /// <summary>
    /// Same call shape as Write, but goes through the repository's LoadAndStoreAtomic.
    /// </summary>
    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IPossibleDataLossSettings> action)
    {
        repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
