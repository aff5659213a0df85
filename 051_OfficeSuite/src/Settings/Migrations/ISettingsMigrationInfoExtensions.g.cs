using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.LocalStorage;
using System.Collections;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings.Migrations
{
    internal static class ISettingsMigrationInfoExtensions
        {
            public static T Read<T>(this ISettingsRepository repository) where T : class, ISettingsMigrationInfo
            {
                return repository.Load<ISettingsMigrationInfo>(settingsFactory) as T;
            }
    
            public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ISettingsMigrationInfo
            {
                return repository.Load<ISettingsMigrationInfo>(settingsFactory, dataLoadingMode) as T;
            }

            public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, ISettingsMigrationInfo
            {
                return repository.SubscribeForValueChanges(ISettingsMigrationInfoImpl.CategoryName, (changedKeyNames) =>
                {
                    IEnumerable<string> changedPropertyNames = changedKeyNames.Where(ISettingsMigrationInfoImpl.DeclaresKey).Select(ISettingsMigrationInfoImpl.GetPropertyName).ToList();
                    if (changedPropertyNames.Count() > 0)
                        action(changedPropertyNames);
                }, observeOnSynchronizationContext);
            }

            public static void Write(this ISettingsRepository repository, ISettingsMigrationInfo settings)
            {
                repository.Store<ISettingsMigrationInfo>(settings, settingsFactory);
            }

             
       
            public static void Write(this ISettingsRepository repository, Action<ISettingsMigrationInfo> action, DataLoadingMode dataLoadingMode)
            {
                repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
            }
            
            public static void Write(this ISettingsRepository repository, Action<ISettingsMigrationInfo> action)
            {
                repository.LoadAndStore(action, settingsFactory);
            }
            
            
            public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ISettingsMigrationInfo> action)
            {
                repository.LoadAndStoreAtomic(action, settingsFactory);
            }
    
    
        
        private static ISettingsFactory<ISettingsMigrationInfo> settingsFactory = new ISettingsMigrationInfoFactoryImpl();
        private class ISettingsMigrationInfoFactoryImpl : ISettingsFactory<ISettingsMigrationInfo>
        {
            public ISettingsMigrationInfo CreateSettings()
            {
                return new ISettingsMigrationInfoImpl();
            }
        }
        private class ISettingsMigrationInfoImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ISettingsMigrationInfo
        {
            public static string CategoryName = "SettingsMigrationInfo";
            
            private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName); 
            }
            
            static ISettingsMigrationInfoImpl()
            {
                propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
                {
                    {"Version", CreateNewKey("Version")},
                    
                };
                keyNameToPropertyName = new Dictionary<string, string>
                {
                    {"Version", "Version"},
                    
                };
            }
            
            public System.Int32 Version
            {
                get => GetProperty<System.Int32>("Version");
                set => SetProperty<System.Int32>(value, "Version");
            }
            
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                    return (T)value;
                else
                    return default(T);
            }

            protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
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

            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }       
        }
    }
}
