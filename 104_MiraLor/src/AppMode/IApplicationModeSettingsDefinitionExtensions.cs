using System;
using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.AppMode
{
    /// <summary>
    /// The repository extension methods that GenerateSettingsRepositoryExtensionMethods gives
    /// IApplicationModeSettingsDefinition: typed access to the "IApplicationModeSettings" category.
    /// </summary>
    internal static class IApplicationModeSettingsDefinitionExtensions
    {
        private static ISettingsFactory<IApplicationModeSettingsDefinition> settingsFactory =
            new IApplicationModeSettingsDefinitionFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository) where T : class, IApplicationModeSettingsDefinition =>
            repository.Load(settingsFactory) as T;

        public static void Write(this ISettingsRepository repository, IApplicationModeSettingsDefinition settings) =>
            repository.Store(settings, settingsFactory);

        public static void Write(this ISettingsRepository repository, Action<IApplicationModeSettingsDefinition> action) =>
            repository.LoadAndStore(action, settingsFactory);

        private class IApplicationModeSettingsDefinitionImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IApplicationModeSettingsDefinition
        {
            public static string CategoryName = "IApplicationModeSettings";

            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
            {
                [nameof(IsOneOff)] = new Key(nameof(IsOneOff), CategoryName),
                [nameof(OneOffEdition)] = new Key(nameof(OneOffEdition), CategoryName),
                [nameof(IsPremiumExpired)] = new Key(nameof(IsPremiumExpired), CategoryName),
            };

            public bool IsOneOff
            {
                get => GetProperty<bool>();
                set => SetProperty(value);
            }

            public string OneOffEdition
            {
                get => GetProperty<string>();
                set => SetProperty(value);
            }

            public bool IsPremiumExpired
            {
                get => GetProperty<bool>();
                set => SetProperty(value);
            }

            protected override T GetDefaultValue<T>(string propertyName) => default;

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];

            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;
        }

        private class IApplicationModeSettingsDefinitionFactoryImpl : ISettingsFactory<IApplicationModeSettingsDefinition>
        {
            public IApplicationModeSettingsDefinition CreateSettings() => new IApplicationModeSettingsDefinitionImpl();
        }
    }
}
