/*
 * Connects the default-zoom settings contract to an ISettingsRepository. Reads, writes and atomic
 * updates pass one shared private factory to the repository, and that factory creates the nested
 * implementation. The nested class holds one nullable zoom level under a single key in its
 * category. It translates between key and property names so that storage access and change
 * notifications both work in terms of property names.
 */
#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

public static class IDefaultZoomSettingsExtensions
{
    private static readonly ISettingsFactory<IDefaultZoomSettings> settingsFactory =
        new IDefaultZoomSettingsFactoryImpl();

    private sealed class IDefaultZoomSettingsFactoryImpl : ISettingsFactory<IDefaultZoomSettings>
    {
        public IDefaultZoomSettings CreateSettings() => new IDefaultZoomSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, IDefaultZoomSettings
    {
        // Returns null, not an exception, when the repository's result is not a T.
        return repository.Load<IDefaultZoomSettings>(settingsFactory) as T;
    }

    public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
        where T : class, IDefaultZoomSettings
    {
        return repository.Load<IDefaultZoomSettings>(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(
        this ISettingsRepository repository,
        Action<IEnumerable<string>> action,
        SynchronizationContext? observeOnSynchronizationContext = null
    )
        where T : class, IDefaultZoomSettings
    {
        return repository.SubscribeForValueChanges(
            IDefaultZoomSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                // Only DefaultZoomLevel is declared. A change to that key reaches the action as
                // ["DefaultZoomLevel"], while a batch without it is filtered to nothing and no
                // call is made.
                var changedPropertyNames = changedKeyNames
                    .Where(IDefaultZoomSettingsImpl.DeclaresKey)
                    .Select(IDefaultZoomSettingsImpl.GetPropertyName)
                    .ToList();
                if (changedPropertyNames.Count > 0)
                    action.Invoke(changedPropertyNames);
            },
            observeOnSynchronizationContext
        );
    }

    public static void Write(this ISettingsRepository repository, IDefaultZoomSettings settings)
    {
        repository.Store<IDefaultZoomSettings>(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<IDefaultZoomSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore<IDefaultZoomSettings>(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IDefaultZoomSettings> action)
    {
        repository.LoadAndStore<IDefaultZoomSettings>(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IDefaultZoomSettings> action)
    {
        repository.LoadAndStoreAtomic<IDefaultZoomSettings>(action, settingsFactory);
    }

    private class IDefaultZoomSettingsImpl : Settings, IDefaultZoomSettings
    {
        /// <summary>
        /// This value, not the interface name, is the category used both by every key built in
        /// CreateNewKey and by the subscription filter. It is initialized before the key table
        /// because it is declared above it.
        /// </summary>
        public static string CategoryName = "DefaultZoomSettings";

        /// <summary>
        /// Empty, so DefaultZoomLevel falls back to default(int?), which is null rather than 0.
        /// Callers can therefore tell "no level chosen" apart from a zero level.
        /// </summary>
        private static Dictionary<string, object?> defaultValues = new Dictionary<string, object?>
        {
        };

        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(DefaultZoomLevel), CreateNewKey(nameof(DefaultZoomLevel)) },
        };

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
        {
            { nameof(DefaultZoomLevel), nameof(DefaultZoomLevel) },
        };

        public int? DefaultZoomLevel
        {
            // Uses int? as the type argument so the base class stores and returns a nullable
            // value. This matches the null default from GetDefaultValue.
            get => GetProperty<int?>(nameof(DefaultZoomLevel));
            set => SetProperty(value, nameof(DefaultZoomLevel));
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

        public static string GetPropertyName(string keyName) =>
            keyNameToPropertyName[keyName];

        /// <summary>
        /// Throws KeyNotFoundException for any name other than DefaultZoomLevel. New properties
        /// need an entry in propertyNameToKey.
        /// </summary>
        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) =>
            propertyNameToKey[propertyName];

        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new QuareFen.LocalStorage.Key(name, CategoryName);
    }
}
