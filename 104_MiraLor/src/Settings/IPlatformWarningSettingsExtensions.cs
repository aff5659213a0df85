/*
 * Connects the platform-warning settings contract to an ISettingsRepository. Reads, writes and
 * atomic updates pass one shared private factory to the repository, and the factory creates the
 * nested implementation. The nested class stores three values under keys in its category: whether
 * to skip the warning, a display count and the last display time. It maps property names to keys
 * for storage access and maps key names back to property names so that change notifications report
 * properties.
 */
#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

public static class IPlatformWarningSettingsExtensions
{
    private static readonly ISettingsFactory<IPlatformWarningSettings> settingsFactory =
        new IPlatformWarningSettingsFactoryImpl();

    private sealed class IPlatformWarningSettingsFactoryImpl : ISettingsFactory<IPlatformWarningSettings>
    {
        public IPlatformWarningSettings CreateSettings() => new IPlatformWarningSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, IPlatformWarningSettings
    {
        return repository.Load<IPlatformWarningSettings>(settingsFactory) as T;
    }

    public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
        where T : class, IPlatformWarningSettings
    {
        return repository.Load<IPlatformWarningSettings>(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(
        this ISettingsRepository repository,
        Action<IEnumerable<string>> action,
        SynchronizationContext? observeOnSynchronizationContext = null
    )
        where T : class, IPlatformWarningSettings
    {
        return repository.SubscribeForValueChanges(
            IPlatformWarningSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                // For example, a change to SkipWarning, DisplayCount and an unknown key yields
                // ["SkipWarning", "DisplayCount"] and invokes the action once with both names. A
                // batch of only unknown keys never reaches the action.
                var changedPropertyNames = changedKeyNames
                    .Where(IPlatformWarningSettingsImpl.DeclaresKey)
                    .Select(IPlatformWarningSettingsImpl.GetPropertyName)
                    .ToList();
                if (changedPropertyNames.Count > 0)
                    action.Invoke(changedPropertyNames);
            },
            observeOnSynchronizationContext
        );
    }

    public static void Write(this ISettingsRepository repository, IPlatformWarningSettings settings)
    {
        repository.Store<IPlatformWarningSettings>(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<IPlatformWarningSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore<IPlatformWarningSettings>(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IPlatformWarningSettings> action)
    {
        repository.LoadAndStore<IPlatformWarningSettings>(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IPlatformWarningSettings> action)
    {
        repository.LoadAndStoreAtomic<IPlatformWarningSettings>(action, settingsFactory);
    }

    private class IPlatformWarningSettingsImpl : Settings, IPlatformWarningSettings
    {
        /// <summary>
        /// Declared above the key table on purpose. Static fields initialize in textual order, and
        /// CreateNewKey reads this value while that table is being built.
        /// </summary>
        public static string CategoryName = "IPlatformWarningSettings";

        /// <summary>
        /// Empty, so each property gets its type default: false for SkipWarning, 0 for DisplayCount
        /// and DateTime.MinValue for LastDisplay. An added entry must box the property's exact
        /// type, or the cast in GetDefaultValue throws.
        /// </summary>
        private static Dictionary<string, object?> defaultValues = new Dictionary<string, object?>
        {
        };

        /// <summary>
        /// GetKeys returns these three values. A property that is missing here is absent from that
        /// collection and makes GetKey throw.
        /// </summary>
        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(SkipWarning), CreateNewKey(nameof(SkipWarning)) },
            { nameof(DisplayCount), CreateNewKey(nameof(DisplayCount)) },
            { nameof(LastDisplay), CreateNewKey(nameof(LastDisplay)) },
        };

        /// <summary>
        /// Key names equal property names, so this map is an identity mapping. A property missing
        /// here has its change notifications dropped by DeclaresKey.
        /// </summary>
        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
        {
            { nameof(SkipWarning), nameof(SkipWarning) },
            { nameof(DisplayCount), nameof(DisplayCount) },
            { nameof(LastDisplay), nameof(LastDisplay) },
        };

        public bool SkipWarning
        {
            get => GetProperty<bool>(nameof(SkipWarning));
            set => SetProperty(value, nameof(SkipWarning));
        }

        public int DisplayCount
        {
            get => GetProperty<int>(nameof(DisplayCount));
            set => SetProperty(value, nameof(DisplayCount));
        }

        public DateTime LastDisplay
        {
            get => GetProperty<DateTime>(nameof(LastDisplay));
            set => SetProperty(value, nameof(LastDisplay));
        }

        protected override T GetDefaultValue<T>(string propertyName)
        {
            if (defaultValues.TryGetValue(propertyName, out var defaultValue))
                return (T)defaultValue!;
            else
                return default!;
        }

        protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() =>
            propertyNameToKey.Values;

        public static bool DeclaresKey(string keyName) =>
            keyNameToPropertyName.ContainsKey(keyName);

        /// <summary>
        /// Throws KeyNotFoundException if called for an undeclared key, so callers check
        /// DeclaresKey first.
        /// </summary>
        public static string GetPropertyName(string keyName) =>
            keyNameToPropertyName[keyName];

        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) =>
            propertyNameToKey[propertyName];

        /// <summary>
        /// Every key pairs the property name with CategoryName. This shared category is what the
        /// subscription filters on.
        /// </summary>
        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new QuareFen.LocalStorage.Key(name, CategoryName);
    }
}
