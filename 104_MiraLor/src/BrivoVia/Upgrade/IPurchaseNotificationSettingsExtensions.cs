using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.BrivoVia.Upgrade;

/// <summary>
/// The repository extension methods that GenerateSettingsRepositoryExtensionMethods gives
/// IPurchaseNotificationSettings: its three values under the "IPurchaseNotificationSettings"
/// category.
/// </summary>
public static class IPurchaseNotificationSettingsExtensions
{
    private static ISettingsFactory<IPurchaseNotificationSettings> settingsFactory = new IPurchaseNotificationSettingsFactoryImpl();

    private class IPurchaseNotificationSettingsFactoryImpl : ISettingsFactory<IPurchaseNotificationSettings>
    {
        public IPurchaseNotificationSettings CreateSettings()
        {
            return new IPurchaseNotificationSettingsImpl();
        }
    }

    private class IPurchaseNotificationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPurchaseNotificationSettings, ISettings
    {
        public static string CategoryName = "IPurchaseNotificationSettings";

        public string GA4TrackingId
        {
            get => GetProperty<string>("GA4TrackingId");
            set => SetProperty(value, "GA4TrackingId");
        }

        public int ActivatedProcessId
        {
            get => GetProperty<int>("ActivatedProcessId");
            set => SetProperty(value, "ActivatedProcessId");
        }

        public DateTime Modified
        {
            get => GetProperty<DateTime>("Modified");
            set => SetProperty(value, "Modified");
        }

        private static Dictionary<string, Key> propertyNameToKey;

        private static Dictionary<string, string> keyNameToPropertyName;

        private static Key CreateNewKey(string name)
        {
            return new Key(name, CategoryName);
        }

        protected override T GetDefaultValue<T>(string propertyName)
        {
            return default(T);
        }

        protected override IReadOnlyCollection<Key> GetKeys()
        {
            return propertyNameToKey.Values;
        }

        public static bool DeclaresKey(string keyName)
        {
            return keyNameToPropertyName.ContainsKey(keyName);
        }

        public static string GetPropertyName(string keyName)
        {
            return keyNameToPropertyName[keyName];
        }

        protected override Key GetKey(string propertyName)
        {
            return propertyNameToKey[propertyName];
        }

        static IPurchaseNotificationSettingsImpl()
        {
            string[] names = { "GA4TrackingId", "ActivatedProcessId", "Modified" };
            keyNameToPropertyName = names.ToDictionary(name => name);
            propertyNameToKey = names.ToDictionary(name => name, CreateNewKey);
        }
    }

    public static T Read<T>(this ISettingsRepository repository) where T : class, IPurchaseNotificationSettings
    {
        return repository.Load(settingsFactory) as T;
    }

    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IPurchaseNotificationSettings
    {
        return repository.SubscribeForValueChanges(IPurchaseNotificationSettingsImpl.CategoryName, delegate (IEnumerable<string> changedKeyNames)
        {
            List<string> list = changedKeyNames.Where(IPurchaseNotificationSettingsImpl.DeclaresKey).Select(IPurchaseNotificationSettingsImpl.GetPropertyName).ToList();
            if (list.Count > 0)
            {
                action(list);
            }
        }, observeOnSynchronizationContext);
    }

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IPurchaseNotificationSettings> action)
    {
        repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
