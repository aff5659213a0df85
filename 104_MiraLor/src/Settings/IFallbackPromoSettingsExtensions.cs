#nullable enable

namespace MiraLor.Settings;

using System;
using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// Extension methods for the fallback offer's settings: when the offer was last shown.
/// </summary>
public static class IFallbackPromoSettingsExtensions
{
    private static readonly ISettingsFactory<IFallbackPromoSettings> settingsFactory =
        new IFallbackPromoSettingsFactoryImpl();

    private sealed class IFallbackPromoSettingsFactoryImpl : ISettingsFactory<IFallbackPromoSettings>
    {
        public IFallbackPromoSettings CreateSettings() => new IFallbackPromoSettingsImpl();
    }

    public static T? Read<T>(this ISettingsRepository repository)
        where T : class, IFallbackPromoSettings
    {
        return repository.Load<IFallbackPromoSettings>(settingsFactory) as T;
    }

    private class IFallbackPromoSettingsImpl : Settings, IFallbackPromoSettings
    {
        public static string CategoryName = nameof(IFallbackPromoSettings);
        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { nameof(FallbackLastDisplayedUtc), CreateNewKey(nameof(FallbackLastDisplayedUtc)) },
        };

        public DateTime FallbackLastDisplayedUtc
        {
            get => GetProperty<DateTime>(nameof(FallbackLastDisplayedUtc));
            set => SetProperty(value, nameof(FallbackLastDisplayedUtc));
        }

        protected override T GetDefaultValue<T>(string propertyName) => default!;

        protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() =>
            propertyNameToKey.Values;

        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) =>
            propertyNameToKey[propertyName];

        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new QuareFen.LocalStorage.Key(name, CategoryName);
    }
}
