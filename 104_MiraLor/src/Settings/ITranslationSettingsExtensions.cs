/*
 * Connects the translation settings contract to an ISettingsRepository. Reads, writes and atomic
 * updates pass one shared private factory to the repository, and that factory creates the nested
 * implementation. The nested class keeps two string settings, a default destination language id
 * and a destination-language shortlist, under keys in its category. It converts between key and
 * property names so that storage access and change notifications both use property names.
 */
#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

public static class ITranslationSettingsExtensions
{
    /// <summary>
    /// One instance serves every method here. The nested implementation is private, so it can only
    /// be created through this factory.
    /// </summary>
    private static readonly ISettingsFactory<ITranslationSettings> settingsFactory =
        new ITranslationSettingsFactoryImpl();

    private sealed class ITranslationSettingsFactoryImpl : ISettingsFactory<ITranslationSettings>
    {
        public ITranslationSettings CreateSettings() => new ITranslationSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, ITranslationSettings
    {
        return repository.Load<ITranslationSettings>(settingsFactory) as T;
    }

    public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
        where T : class, ITranslationSettings
    {
        return repository.Load<ITranslationSettings>(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(
        this ISettingsRepository repository,
        Action<IEnumerable<string>> action,
        SynchronizationContext? observeOnSynchronizationContext = null
    )
        where T : class, ITranslationSettings
    {
        return repository.SubscribeForValueChanges(
            ITranslationSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                // Drops keys not declared by the nested class and renames the rest. For example,
                // changes to DefaultDestinationLanguageId and an unknown key give
                // ["DefaultDestinationLanguageId"]. An empty result means the action is not
                // called.
                var changedPropertyNames = changedKeyNames
                    .Where(ITranslationSettingsImpl.DeclaresKey)
                    .Select(ITranslationSettingsImpl.GetPropertyName)
                    .ToList();
                if (changedPropertyNames.Count > 0)
                    action.Invoke(changedPropertyNames);
            },
            observeOnSynchronizationContext
        );
    }

    public static void Write(this ISettingsRepository repository, ITranslationSettings settings)
    {
        repository.Store<ITranslationSettings>(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<ITranslationSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore<ITranslationSettings>(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<ITranslationSettings> action)
    {
        repository.LoadAndStore<ITranslationSettings>(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ITranslationSettings> action)
    {
        repository.LoadAndStoreAtomic<ITranslationSettings>(action, settingsFactory);
    }

    private class ITranslationSettingsImpl : Settings, ITranslationSettings
    {
        /// <summary>
        /// Must be declared above propertyNameToKey. CreateNewKey reads it during static
        /// initialization, which runs in textual order.
        /// </summary>
        public static string CategoryName = "ITranslationSettings";

        /// <summary>
        /// Empty, so both string properties default to null. Callers reading
        /// DefaultDestinationLanguageId or ShortlistOfDestinationLanguages before anything is
        /// stored must therefore handle null.
        /// </summary>
        private static Dictionary<string, object?> defaultValues = new Dictionary<string, object?>
        {
        };

        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(DefaultDestinationLanguageId), CreateNewKey(nameof(DefaultDestinationLanguageId)) },
            { nameof(ShortlistOfDestinationLanguages), CreateNewKey(nameof(ShortlistOfDestinationLanguages)) },
        };

        /// <summary>
        /// Must list the same names as propertyNameToKey. A name missing here means that property's
        /// changes never reach subscribers.
        /// </summary>
        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
        {
            { nameof(DefaultDestinationLanguageId), nameof(DefaultDestinationLanguageId) },
            { nameof(ShortlistOfDestinationLanguages), nameof(ShortlistOfDestinationLanguages) },
        };

        public string DefaultDestinationLanguageId
        {
            get => GetProperty<string>(nameof(DefaultDestinationLanguageId));
            set => SetProperty(value, nameof(DefaultDestinationLanguageId));
        }

        public string ShortlistOfDestinationLanguages
        {
            get => GetProperty<string>(nameof(ShortlistOfDestinationLanguages));
            set => SetProperty(value, nameof(ShortlistOfDestinationLanguages));
        }

        protected override T GetDefaultValue<T>(string propertyName)
        {
            // The direct cast throws if a stored default does not match T, so any added entry must
            // be a string for these properties.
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

        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) =>
            propertyNameToKey[propertyName];

        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new QuareFen.LocalStorage.Key(name, CategoryName);
    }
}
