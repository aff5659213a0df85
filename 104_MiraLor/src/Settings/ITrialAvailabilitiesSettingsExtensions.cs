using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.Settings
{
    /// <summary>
    /// Binds the "ITrialAvailabilitiesSettings" category to a settings repository, in the form the
    /// settings generation tool gives the other settings interfaces.
    /// </summary>
    public static class ITrialAvailabilitiesSettingsExtensions
    {
        private class ITrialAvailabilitiesSettingsFactoryImpl : ISettingsFactory<ITrialAvailabilitiesSettings>
        {
            public ITrialAvailabilitiesSettings CreateSettings()
            {
                return new ITrialAvailabilitiesSettingsImpl();
            }
        }

        private static ISettingsFactory<ITrialAvailabilitiesSettings> settingsFactory = new ITrialAvailabilitiesSettingsFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository)
            where T : class, ITrialAvailabilitiesSettings
        {
            return repository.Load(settingsFactory) as T;
        }

        public static void Write(this ISettingsRepository repository, System.Action<ITrialAvailabilitiesSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        private class ITrialAvailabilitiesSettingsImpl :
            QuareFen.Configuration.LocalStorageSettings.Settings,
            ITrialAvailabilitiesSettings
        {
            public static string CategoryName = "ITrialAvailabilitiesSettings";

            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
            {
                {nameof(Id), new Key(nameof(Id), CategoryName) },
                {nameof(LastRefreshUtc), new Key(nameof(LastRefreshUtc), CategoryName) },
                {nameof(InAppsTrialAvailabilities), new Key(nameof(InAppsTrialAvailabilities), CategoryName) }
            };

            public string Id
            {
                get => GetProperty<string>();
                set => SetProperty(value);
            }

            public System.DateTime LastRefreshUtc
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }

            public string InAppsTrialAvailabilities
            {
                get => GetProperty<string>();
                set => SetProperty(value);
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                return default(T);
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
    }
}
