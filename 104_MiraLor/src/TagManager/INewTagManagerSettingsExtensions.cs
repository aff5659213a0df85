using System;
using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.TagManager
{
    /// <summary>
    /// Typed settings access for INewTagManagerSettings, stored in an ISettingsRepository under the
    /// category its attribute names (ITagManagerSettings).
    /// </summary>
    public static class INewTagManagerSettingsExtensions
    {
        private static readonly ISettingsFactory<INewTagManagerSettings> settingsFactory = new INewTagManagerSettingsFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository)
            where T : class, INewTagManagerSettings
        {
            return repository.Load(settingsFactory) as T;
        }

        public static void Write(this ISettingsRepository repository, Action<INewTagManagerSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        private class INewTagManagerSettingsFactoryImpl : ISettingsFactory<INewTagManagerSettings>
        {
            public INewTagManagerSettings CreateSettings()
            {
                return new INewTagManagerSettingsImpl();
            }
        }

        private class INewTagManagerSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, INewTagManagerSettings
        {
            public static string CategoryName = "ITagManagerSettings";

            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                {nameof(LastCheckTimeUtc), new Key("LastCheckTimeUtc", CategoryName)}
            };

            public System.DateTime LastCheckTimeUtc
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                return default;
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
