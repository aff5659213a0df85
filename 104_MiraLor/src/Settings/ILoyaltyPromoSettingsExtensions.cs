#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

/// <summary>
/// Extension methods for the loyalty promotion's settings: when its dialog and its notification were last shown.
/// </summary>
public static class ILoyaltyPromoSettingsExtensions
{
    private static readonly ISettingsFactory<ILoyaltyPromoSettings> settingsFactory =
        new ILoyaltyPromoSettingsFactoryImpl();

    private sealed class ILoyaltyPromoSettingsFactoryImpl : ISettingsFactory<ILoyaltyPromoSettings>
    {
        public ILoyaltyPromoSettings CreateSettings() => new ILoyaltyPromoSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, ILoyaltyPromoSettings
    {
        return repository.Load<ILoyaltyPromoSettings>(settingsFactory) as T;
    }

    public static T? Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
        where T : class, ILoyaltyPromoSettings
    {
        return repository.Load<ILoyaltyPromoSettings>(settingsFactory, dataLoadingMode) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(
        this ISettingsRepository repository,
        Action<IEnumerable<string>> action,
        SynchronizationContext? observeOnSynchronizationContext = null
    )
        where T : class, ILoyaltyPromoSettings
    {
        return repository.SubscribeForValueChanges(
            ILoyaltyPromoSettingsImpl.CategoryName,
            changedKeyNames =>
            {
                var changedPropertyNames = changedKeyNames
                    .Where(ILoyaltyPromoSettingsImpl.DeclaresKey)
                    .Select(ILoyaltyPromoSettingsImpl.GetPropertyName)
                    .ToList();
                if (changedPropertyNames.Count > 0)
                    action.Invoke(changedPropertyNames);
            },
            observeOnSynchronizationContext
        );
    }

    public static void Write(this ISettingsRepository repository, ILoyaltyPromoSettings settings)
    {
        repository.Store<ILoyaltyPromoSettings>(settings, settingsFactory);
    }

    public static void Write(this ISettingsRepository repository, Action<ILoyaltyPromoSettings> action, DataLoadingMode dataLoadingMode)
    {
        repository.LoadAndStore<ILoyaltyPromoSettings>(action, settingsFactory, dataLoadingMode);
    }

    public static void Write(this ISettingsRepository repository, Action<ILoyaltyPromoSettings> action)
    {
        repository.LoadAndStore<ILoyaltyPromoSettings>(action, settingsFactory);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ILoyaltyPromoSettings> action)
    {
        repository.LoadAndStoreAtomic<ILoyaltyPromoSettings>(action, settingsFactory);
    }

    private class ILoyaltyPromoSettingsImpl : Settings, ILoyaltyPromoSettings
    {
        public static string CategoryName = "IDraraTorPromoSettings";
        private static Dictionary<string, object?> defaultValues = new Dictionary<string, object?>
        {
        };
        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(DialogLastDisplayed), CreateNewKey(nameof(DialogLastDisplayed)) },
            { nameof(NotificationLastDisplayed), CreateNewKey(nameof(NotificationLastDisplayed)) },
        };

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
        {
            { nameof(DialogLastDisplayed), nameof(DialogLastDisplayed) },
            { nameof(NotificationLastDisplayed), nameof(NotificationLastDisplayed) },
        };

        public DateTime DialogLastDisplayed
        {
            get => GetProperty<DateTime>(nameof(DialogLastDisplayed));
            set => SetProperty(value, nameof(DialogLastDisplayed));
        }

        public DateTime NotificationLastDisplayed
        {
            get => GetProperty<DateTime>(nameof(NotificationLastDisplayed));
            set => SetProperty(value, nameof(NotificationLastDisplayed));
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
