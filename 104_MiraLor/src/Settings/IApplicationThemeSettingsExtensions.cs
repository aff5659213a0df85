/*
 * Gives an ISettingsRepository typed access to a one-value settings category that holds the theme
 * preference as a UserPreferenceThemeMode. Every extension method passes the same factory, which
 * creates a private implementation. That implementation maps its single property to one Key in the
 * category and reads or writes it through the base Settings class. Subscriptions report the
 * property name only when the changed keys include that key.
 */
#nullable disable
// Auto-generated file. Please do not modify manually.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.LocalStorage;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    
    public static class IApplicationThemeSettingsExtensions
    {
        /// <summary>
        /// Shared by every extension method here; it keeps no state and only builds new
        /// implementation objects.
        /// </summary>
        private static readonly ISettingsFactory<IApplicationThemeSettings> settingsFactory = new IApplicationThemeSettingsFactoryImpl();
        
        /// <summary>
        /// The as cast yields null rather than throwing when the loaded object does not implement
        /// T.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository) where T : class, IApplicationThemeSettings
        {
            return repository.Load<IApplicationThemeSettings>(settingsFactory) as T;
        }
        
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IApplicationThemeSettings
        {
            return repository.Load<IApplicationThemeSettings>(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Listens on this category only, and forwards the observeOnSynchronizationContext argument
        /// unchanged.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IApplicationThemeSettings
        {
            return repository.SubscribeForValueChanges(IApplicationThemeSettingsImpl.CategoryName, (changedKeyNames) =>
            {
                List<string> changedPropertyNames = changedKeyNames.Where(IApplicationThemeSettingsImpl.DeclaresKey).Select(IApplicationThemeSettingsImpl.GetPropertyName).ToList();
                
                // With one declared key, the list holds either ApplicationTheme or nothing, and an
                // empty list skips the callback.
                if (changedPropertyNames.Count > 0)
                {
                    action.Invoke(changedPropertyNames);
                }
            }, observeOnSynchronizationContext);
        }
        
        /// <summary>
        /// Stores a whole object; the Action overloads hand a callback to LoadAndStore, with or
        /// without a DataLoadingMode.
        /// </summary>
        public static void Write(this ISettingsRepository repository, IApplicationThemeSettings settings)
        {
            repository.Store<IApplicationThemeSettings>(settings, settingsFactory);
        }
        
        public static void Write(this ISettingsRepository repository, Action<IApplicationThemeSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore<IApplicationThemeSettings>(action, settingsFactory, dataLoadingMode);
        }
        
        public static void Write(this ISettingsRepository repository, Action<IApplicationThemeSettings> action)
        {
            repository.LoadAndStore<IApplicationThemeSettings>(action, settingsFactory);
        }
        
        /// <summary>
        /// Same as Write(action), except that it calls LoadAndStoreAtomic.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IApplicationThemeSettings> action)
        {
            repository.LoadAndStoreAtomic<IApplicationThemeSettings>(action, settingsFactory);
        }
        
        
        private class IApplicationThemeSettingsFactoryImpl : ISettingsFactory<IApplicationThemeSettings>
        {
            
            public IApplicationThemeSettings CreateSettings()
            {
                return new IApplicationThemeSettingsImpl();
            }
        }
        
        private class IApplicationThemeSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IApplicationThemeSettings
        {
            
            /// <summary>
            /// Must stay above propertyNameToKey, because static initializers run in textual order
            /// and CreateNewKey reads this field.
            /// </summary>
            public static string CategoryName = "IApplicationThemeSettings";
            
            /// <summary>
            /// Empty, so an unset theme reads as the enum value 0 through default(T).
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            
            /// <summary>
            /// The single entry pairs the property name with a Key of the same name in this
            /// category.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                {"ApplicationTheme", CreateNewKey("ApplicationTheme")}
            };
            
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
            {
				{"ApplicationTheme", "ApplicationTheme"}
			};
            
            /// <summary>
            /// Forwards to the base class's typed accessors with the enum type as the type
            /// argument.
            /// </summary>
            public QuareFen.Wpf.Themes.UserPreferenceThemeMode ApplicationTheme
            {
                get
                {
                    return GetProperty<QuareFen.Wpf.Themes.UserPreferenceThemeMode>();
                }

                set
                {
                    SetProperty<QuareFen.Wpf.Themes.UserPreferenceThemeMode>(value);
                }
            } 
            
            /// <summary>
            /// The lookup always misses on the empty table, so default(T) is returned.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object defaultValue))
                {
                    return (T) defaultValue;
                }
                
                return default;
            }
            
            /// <summary>
            /// Returns a one-element view over the dictionary values, without copying.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }
            
            /// <summary>
            /// Case-sensitive match against the reverse table, so only the exact name
            /// ApplicationTheme is reported.
            /// </summary>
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
                // Throws KeyNotFoundException for any name other than ApplicationTheme.
                return propertyNameToKey[propertyName];
            }
        }
    }
}
