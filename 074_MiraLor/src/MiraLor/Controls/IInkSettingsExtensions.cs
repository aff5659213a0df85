using System;
using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls;

/// <summary>
/// Reads and writes IInkSettings in an ISettingsRepository under the category "IInkSettings".
/// </summary>
public static class IInkSettingsExtensions
{
    private sealed class IInkSettingsFactoryImpl : ISettingsFactory<IInkSettings>
    {
        public IInkSettings CreateSettings() => new IInkSettingsImpl();
    }

    private static readonly ISettingsFactory<IInkSettings> settingsFactory = new IInkSettingsFactoryImpl();

    public static T Read<T>(this ISettingsRepository repository) where T : class, IInkSettings => repository.Load<IInkSettings>(settingsFactory) as T;

    public static void Write(this ISettingsRepository repository, IInkSettings settings) => repository.Store<IInkSettings>(settings, settingsFactory);

    public static void Write(this ISettingsRepository repository, Action<IInkSettings> action) => repository.LoadAndStore(action, settingsFactory);

    private sealed class IInkSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IInkSettings
    {
        public static string CategoryName = "IInkSettings";

        private static readonly Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { "Brushes", new QuareFen.LocalStorage.Key("Brushes", CategoryName) }
        };

        public string Brushes
        {
            get => GetProperty<string>(nameof(Brushes));
            set => SetProperty(value, nameof(Brushes));
        }

        /// <summary>
        /// No default: Brushes reads null until stored.
        /// </summary>
        protected override T GetDefaultValue<T>(string propertyName) => default(T);

        protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() => propertyNameToKey.Values;

        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) => propertyNameToKey[propertyName];
    }
}
