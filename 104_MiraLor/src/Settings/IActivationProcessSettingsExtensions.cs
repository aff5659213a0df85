/*
 * Gives an ISettingsRepository typed access to a two-value settings category that records a
 * process id and an ActivationProcessType. The extension methods pass one shared factory to the
 * repository. The factory builds a private implementation whose properties map to Keys in the
 * category through static tables, and which reads or writes through the base Settings class.
 * Change subscriptions translate key names back to property names before the callback runs, and
 * skip batches that contain none of this category's keys.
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
    
    public static class IActivationProcessSettingsExtensions
    {
        /// <summary>
        /// One factory instance is shared by all calls here; it only creates fresh implementation
        /// objects.
        /// </summary>
        private static readonly ISettingsFactory<IActivationProcessSettings> settingsFactory = new IActivationProcessSettingsFactoryImpl();
        
        /// <summary>
        /// The as cast returns null instead of throwing when the loaded object does not implement
        /// T.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository) where T : class, IActivationProcessSettings
        {
            return repository.Load<IActivationProcessSettings>(settingsFactory) as T;
        }
        
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IActivationProcessSettings
        {
            return repository.Load<IActivationProcessSettings>(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Reports changes as property names, filtered to this category's two declared keys, and an
        /// empty filtered batch never reaches the action. Example: a change of ActivationType
        /// together with an undeclared key yields the one-item list ActivationType.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IActivationProcessSettings
        {
            return repository.SubscribeForValueChanges(IActivationProcessSettingsImpl.CategoryName, (changedKeyNames) =>
            {
                List<string> changedPropertyNames = changedKeyNames.Where(IActivationProcessSettingsImpl.DeclaresKey).Select(IActivationProcessSettingsImpl.GetPropertyName).ToList();
                
                if (changedPropertyNames.Count > 0)
                {
                    action.Invoke(changedPropertyNames);
                }
            }, observeOnSynchronizationContext);
        }
        
        /// <summary>
        /// Stores an object the caller already holds; the Action overloads below instead hand a
        /// callback to LoadAndStore, and ReadWriteAtomic hands one to LoadAndStoreAtomic.
        /// </summary>
        public static void Write(this ISettingsRepository repository, IActivationProcessSettings settings)
        {
            repository.Store<IActivationProcessSettings>(settings, settingsFactory);
        }
        
        public static void Write(this ISettingsRepository repository, Action<IActivationProcessSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore<IActivationProcessSettings>(action, settingsFactory, dataLoadingMode);
        }
        
        public static void Write(this ISettingsRepository repository, Action<IActivationProcessSettings> action)
        {
            repository.LoadAndStore<IActivationProcessSettings>(action, settingsFactory);
        }
        
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IActivationProcessSettings> action)
        {
            repository.LoadAndStoreAtomic<IActivationProcessSettings>(action, settingsFactory);
        }
        
        
        private class IActivationProcessSettingsFactoryImpl : ISettingsFactory<IActivationProcessSettings>
        {
            
            public IActivationProcessSettings CreateSettings()
            {
                return new IActivationProcessSettingsImpl();
            }
        }
        
        private class IActivationProcessSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IActivationProcessSettings
        {
            
            /// <summary>
            /// Must precede propertyNameToKey: static initializers run in textual order, and
            /// CreateNewKey reads this value while that table is built.
            /// </summary>
            public static string CategoryName = "IActivationProcessSettings";
            
            /// <summary>
            /// Empty, so defaults come from default(T): 0 for ActivatedProcessId, and the enum
            /// value 0 for ActivationType whether or not ActivationProcessType names a member with
            /// that value.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                {"ActivatedProcessId", CreateNewKey("ActivatedProcessId")},
                {"ActivationType", CreateNewKey("ActivationType")}
            };
            
            /// <summary>
            /// Reverse map read by DeclaresKey and GetPropertyName. Key and property names are
            /// identical here, and it lists the same two entries as propertyNameToKey.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
            {
				{"ActivatedProcessId", "ActivatedProcessId"},
				{"ActivationType", "ActivationType"}
			};
            
            /// <summary>
            /// Both properties forward to the base class's typed GetProperty and SetProperty, using
            /// their declared type as the type argument.
            /// </summary>
            public int ActivatedProcessId
            {
                get
                {
                    return GetProperty<int>();
                }

                set
                {
                    SetProperty<int>(value);
                }
            } 
            
            public MiraLor.Settings.ActivationProcessType ActivationType
            {
                get
                {
                    return GetProperty<MiraLor.Settings.ActivationProcessType>();
                }

                set
                {
                    SetProperty<MiraLor.Settings.ActivationProcessType>(value);
                }
            } 
            
            /// <summary>
            /// The defaults table is empty, so the cast is never reached and default(T) is
            /// returned.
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
            /// Exposes the two keys as a view over the dictionary values, without copying.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }
            
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }
            
            /// <summary>
            /// Throws KeyNotFoundException for an undeclared name; the subscription avoids this by
            /// filtering with DeclaresKey first.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }
            
            /// <summary>
            /// Throws KeyNotFoundException for a property name that is not in propertyNameToKey.
            /// </summary>
            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
    }
}
