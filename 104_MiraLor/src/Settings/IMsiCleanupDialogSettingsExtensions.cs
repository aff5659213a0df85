#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

/// <summary>
/// Extension methods for the settings of the MSI clean-up dialog: how often and when it was shown, and how often its welcome step was.
/// </summary>
public static class IMsiCleanupDialogSettingsExtensions
{
    private static readonly ISettingsFactory<IMsiCleanupDialogSettings> settingsFactory =
        new IMsiCleanupDialogSettingsFactoryImpl();

    private sealed class IMsiCleanupDialogSettingsFactoryImpl : ISettingsFactory<IMsiCleanupDialogSettings>
    {
        public IMsiCleanupDialogSettings CreateSettings() => new IMsiCleanupDialogSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, IMsiCleanupDialogSettings
    {
        return repository.Load<IMsiCleanupDialogSettings>(settingsFactory) as T;
    }

    public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
        where T : class, IMsiCleanupDialogSettings
    {
        return repository.Load<IMsiCleanupDialogSettings>(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(
        this ISettingsRepository repository,
        Action<IEnumerable<string>> action,
        SynchronizationContext? observeOnSynchronizationContext = null
    )
        where T : class, IMsiCleanupDialogSettings
    {
        return repository.SubscribeForValueChanges(
            IMsiCleanupDialogSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                var changedPropertyNames = changedKeyNames
                    .Where(IMsiCleanupDialogSettingsImpl.DeclaresKey)
                    .Select(IMsiCleanupDialogSettingsImpl.GetPropertyName)
                    .ToList();
                if (changedPropertyNames.Count > 0)
                    action.Invoke(changedPropertyNames);
            },
            observeOnSynchronizationContext
        );
    }

    public static void Write(this ISettingsRepository repository, IMsiCleanupDialogSettings settings)
    {
        repository.Store<IMsiCleanupDialogSettings>(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<IMsiCleanupDialogSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore<IMsiCleanupDialogSettings>(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<IMsiCleanupDialogSettings> action)
    {
        repository.LoadAndStore<IMsiCleanupDialogSettings>(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IMsiCleanupDialogSettings> action)
    {
        repository.LoadAndStoreAtomic<IMsiCleanupDialogSettings>(action, settingsFactory);
    }

    private class IMsiCleanupDialogSettingsImpl : Settings, IMsiCleanupDialogSettings
    {
        public static string CategoryName = "IMsiCleanupDialogSettings";
        private static Dictionary<string, object?> defaultValues = new Dictionary<string, object?>
        {
        };
        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(DisplayCount), CreateNewKey(nameof(DisplayCount)) },
            { nameof(LastDisplayedUtc), CreateNewKey(nameof(LastDisplayedUtc)) },
            { nameof(WelcomeStepDisplayCount), CreateNewKey(nameof(WelcomeStepDisplayCount)) },
        };

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
        {
            { nameof(DisplayCount), nameof(DisplayCount) },
            { nameof(LastDisplayedUtc), nameof(LastDisplayedUtc) },
            { nameof(WelcomeStepDisplayCount), nameof(WelcomeStepDisplayCount) },
        };

        public int DisplayCount
        {
            get => GetProperty<int>(nameof(DisplayCount));
            set => SetProperty(value, nameof(DisplayCount));
        }

        public DateTime LastDisplayedUtc
        {
            get => GetProperty<DateTime>(nameof(LastDisplayedUtc));
            set => SetProperty(value, nameof(LastDisplayedUtc));
        }

        public int WelcomeStepDisplayCount
        {
            get => GetProperty<int>(nameof(WelcomeStepDisplayCount));
            set => SetProperty(value, nameof(WelcomeStepDisplayCount));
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
        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) =>
            propertyNameToKey[propertyName];

        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new QuareFen.LocalStorage.Key(name, CategoryName);
    }
}
