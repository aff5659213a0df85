/*
 * Connects the collaboration settings contract to an ISettingsRepository. A private factory
 * creates the nested implementation, and each read, write and atomic update hands that factory to
 * the repository. The nested class maps each property name to a storage key in its category and
 * maps key names back to property names. Property accessors reach storage through the base class
 * by way of GetKey. Change notifications arrive as key names and are turned into property names
 * before they reach the caller.
 */
#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

public static class ICollaborationSettingsExtensions
{
    private static readonly ISettingsFactory<ICollaborationSettings> settingsFactory =
        new ICollaborationSettingsFactoryImpl();

    private sealed class ICollaborationSettingsFactoryImpl : ISettingsFactory<ICollaborationSettings>
    {
        public ICollaborationSettings CreateSettings() => new ICollaborationSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, ICollaborationSettings
    {
        // The `as` cast returns null instead of throwing when the loaded object is not a T, so
        // callers must handle null.
        return repository.Load<ICollaborationSettings>(settingsFactory) as T;
    }

    public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
        where T : class, ICollaborationSettings
    {
        return repository.Load<ICollaborationSettings>(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(
        this ISettingsRepository repository,
        Action<IEnumerable<string>> action,
        SynchronizationContext? observeOnSynchronizationContext = null
    )
        where T : class, ICollaborationSettings
    {
        return repository.SubscribeForValueChanges(
            ICollaborationSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                // Subscription covers the whole category, so undeclared keys are filtered out here
                // before being renamed. For example, changes to ProxyPort and an unknown key give
                // ["ProxyPort"] and the action runs. Changes to unknown keys only give an empty
                // list, and the action is skipped.
                var changedPropertyNames = changedKeyNames
                    .Where(ICollaborationSettingsImpl.DeclaresKey)
                    .Select(ICollaborationSettingsImpl.GetPropertyName)
                    .ToList();
                if (changedPropertyNames.Count > 0)
                    action.Invoke(changedPropertyNames);
            },
            observeOnSynchronizationContext
        );
    }

    public static void Write(this ISettingsRepository repository, ICollaborationSettings settings)
    {
        repository.Store<ICollaborationSettings>(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<ICollaborationSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore<ICollaborationSettings>(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<ICollaborationSettings> action)
    {
        repository.LoadAndStore<ICollaborationSettings>(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ICollaborationSettings> action)
    {
        repository.LoadAndStoreAtomic<ICollaborationSettings>(action, settingsFactory);
    }

    private class ICollaborationSettingsImpl : Settings, ICollaborationSettings
    {
        /// <summary>
        /// Must stay above propertyNameToKey. Static initializers run in textual order and
        /// CreateNewKey reads this field, so moving it below would build keys with a null category.
        /// </summary>
        public static string CategoryName = "ICollaborationSettings";

        /// <summary>
        /// Empty, so GetDefaultValue returns default(T) for every property: 0 for ProxyPort and
        /// null for FileIdsWithDisabledAutoSave. Any entry added here must unbox to the exact
        /// property type, for example a boxed int for ProxyPort, or the cast throws.
        /// </summary>
        private static Dictionary<string, object?> defaultValues = new Dictionary<string, object?>
        {
        };

        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(ProxyPort), CreateNewKey(nameof(ProxyPort)) },
            { nameof(FileIdsWithDisabledAutoSave), CreateNewKey(nameof(FileIdsWithDisabledAutoSave)) },
        };

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
        {
            { nameof(ProxyPort), nameof(ProxyPort) },
            { nameof(FileIdsWithDisabledAutoSave), nameof(FileIdsWithDisabledAutoSave) },
        };

        public int ProxyPort
        {
            get => GetProperty<int>(nameof(ProxyPort));
            set => SetProperty(value, nameof(ProxyPort));
        }

        public string FileIdsWithDisabledAutoSave
        {
            get => GetProperty<string>(nameof(FileIdsWithDisabledAutoSave));
            set => SetProperty(value, nameof(FileIdsWithDisabledAutoSave));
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
        /// Throws KeyNotFoundException for an undeclared key, which is why the subscription filter
        /// calls DeclaresKey first.
        /// </summary>
        public static string GetPropertyName(string keyName) =>
            keyNameToPropertyName[keyName];

        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) =>
            propertyNameToKey[propertyName];

        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new QuareFen.LocalStorage.Key(name, CategoryName);
    }
}
