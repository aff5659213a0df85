/*
 * Gives an ISettingsRepository typed read, write and change-notification access to one settings
 * category whose values track app launches, file opens and saves, and how often several prompts
 * were shown. Every extension method hands the repository a shared factory, which builds a fresh
 * private implementation object. That object maps each property to a Key in the category through
 * static dictionaries, and reads or writes values through the base Settings class. Subscriptions
 * translate repository key names back to property names through the same tables before calling the
 * caller. The order of the static fields inside the implementation matters, because the key table
 * is built from the category name during type initialization.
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
    
    public static class IActivationNotificationSettingsExtensions
    {
        /// <summary>
        /// Held in a static field so every call on this class passes the same factory instance; the
        /// factory keeps no state of its own and only constructs new implementation objects.
        /// </summary>
        private static readonly ISettingsFactory<IActivationNotificationSettings> settingsFactory = new IActivationNotificationSettingsFactoryImpl();
        
        /// <summary>
        /// The loaded object is cast with as, so a T that the private implementation does not
        /// implement yields null rather than an exception.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository) where T : class, IActivationNotificationSettings
        {
            return repository.Load<IActivationNotificationSettings>(settingsFactory) as T;
        }
        
        /// <summary>
        /// Same as the overload above, but forwards a DataLoadingMode to Load together with the
        /// factory.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IActivationNotificationSettings
        {
            return repository.Load<IActivationNotificationSettings>(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Subscribes to value changes for this category only, and reports property names rather
        /// than raw key names. The observeOnSynchronizationContext argument is passed through
        /// unchanged, and the returned IDisposable is whatever SubscribeForValueChanges returns.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IActivationNotificationSettings
        {
            return repository.SubscribeForValueChanges(IActivationNotificationSettingsImpl.CategoryName, (changedKeyNames) =>
            {
                // Keys this category does not declare are dropped before mapping, so the indexer
                // in GetPropertyName never sees an unknown name. Example: a change batch holding
                // HabitShownCount and an undeclared key becomes the one-item list HabitShownCount.
                List<string> changedPropertyNames = changedKeyNames.Where(IActivationNotificationSettingsImpl.DeclaresKey).Select(IActivationNotificationSettingsImpl.GetPropertyName).ToList();
                
                // An empty result, such as a batch holding only undeclared keys, skips the
                // callback, so subscribers are never called with nothing to report.
                if (changedPropertyNames.Count > 0)
                {
                    action.Invoke(changedPropertyNames);
                }
            }, observeOnSynchronizationContext);
        }
        
        /// <summary>
        /// Stores a whole settings object the caller already holds, for example one obtained from
        /// Read and then modified.
        /// </summary>
        public static void Write(this ISettingsRepository repository, IActivationNotificationSettings settings)
        {
            repository.Store<IActivationNotificationSettings>(settings, settingsFactory);
        }
        
        /// <summary>
        /// Passes the mutation callback to LoadAndStore together with the factory and the loading
        /// mode; the action receives an IActivationNotificationSettings to change.
        /// </summary>
        public static void Write(this ISettingsRepository repository, Action<IActivationNotificationSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore<IActivationNotificationSettings>(action, settingsFactory, dataLoadingMode);
        }
        
        /// <summary>
        /// Same as the overload above, without a DataLoadingMode argument.
        /// </summary>
        public static void Write(this ISettingsRepository repository, Action<IActivationNotificationSettings> action)
        {
            repository.LoadAndStore<IActivationNotificationSettings>(action, settingsFactory);
        }
        
        /// <summary>
        /// Differs from Write(action) only in routing the callback through LoadAndStoreAtomic
        /// instead of LoadAndStore.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IActivationNotificationSettings> action)
        {
            repository.LoadAndStoreAtomic<IActivationNotificationSettings>(action, settingsFactory);
        }
        
        
        /// <summary>
        /// Returns a new implementation instance on every call, so objects created for separate
        /// loads share no instance state, only the static lookup tables.
        /// </summary>
        private class IActivationNotificationSettingsFactoryImpl : ISettingsFactory<IActivationNotificationSettings>
        {
            
            public IActivationNotificationSettings CreateSettings()
            {
                return new IActivationNotificationSettingsImpl();
            }
        }
        
        private class IActivationNotificationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IActivationNotificationSettings
        {
            
            /// <summary>
            /// C# runs static field initializers in textual order, and CreateNewKey reads this
            /// field. Moving it below propertyNameToKey would therefore build every Key with a null
            /// category.
            /// </summary>
            public static string CategoryName = "IActivationNotificationSettings";
            
            /// <summary>
            /// Empty, so GetDefaultValue falls back to default(T) for every property:
            /// DateTime.MinValue for the timestamps, false for HadPriorHistory, 0 for the counts
            /// and null for LastDocumentPath.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            
            /// <summary>
            /// Maps each property name to its storage Key in this category, and each key name
            /// equals its property name. GetKeys exposes all 13 values, and GetKey reads from this
            /// table.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                {"TrackingStartedUtc", CreateNewKey("TrackingStartedUtc")},
                {"HadPriorHistory", CreateNewKey("HadPriorHistory")},
                {"LastAppLaunchedUtc", CreateNewKey("LastAppLaunchedUtc")},
                {"LastAppClosedUtc", CreateNewKey("LastAppClosedUtc")},
                {"LastFileOpenedUtc", CreateNewKey("LastFileOpenedUtc")},
                {"LastFileSavedUtc", CreateNewKey("LastFileSavedUtc")},
                {"LastDocumentPath", CreateNewKey("LastDocumentPath")},
                {"FileNeverOpenedLastShownUtc", CreateNewKey("FileNeverOpenedLastShownUtc")},
                {"FileNeverOpenedShownCount", CreateNewKey("FileNeverOpenedShownCount")},
                {"FileNeverSavedLastShownUtc", CreateNewKey("FileNeverSavedLastShownUtc")},
                {"FileNeverSavedShownCount", CreateNewKey("FileNeverSavedShownCount")},
                {"HabitLastShownUtc", CreateNewKey("HabitLastShownUtc")},
                {"HabitShownCount", CreateNewKey("HabitShownCount")}
            };
            
            /// <summary>
            /// Reverse of propertyNameToKey, from stored key name to property name, read by
            /// DeclaresKey and GetPropertyName. Here every key maps to the identical name, and the
            /// table lists the same 13 entries as propertyNameToKey, so subscriptions can report
            /// every property.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
            {
				{"TrackingStartedUtc", "TrackingStartedUtc"},
				{"HadPriorHistory", "HadPriorHistory"},
				{"LastAppLaunchedUtc", "LastAppLaunchedUtc"},
				{"LastAppClosedUtc", "LastAppClosedUtc"},
				{"LastFileOpenedUtc", "LastFileOpenedUtc"},
				{"LastFileSavedUtc", "LastFileSavedUtc"},
				{"LastDocumentPath", "LastDocumentPath"},
				{"FileNeverOpenedLastShownUtc", "FileNeverOpenedLastShownUtc"},
				{"FileNeverOpenedShownCount", "FileNeverOpenedShownCount"},
				{"FileNeverSavedLastShownUtc", "FileNeverSavedLastShownUtc"},
				{"FileNeverSavedShownCount", "FileNeverSavedShownCount"},
				{"HabitLastShownUtc", "HabitLastShownUtc"},
				{"HabitShownCount", "HabitShownCount"}
			};
            
            /// <summary>
            /// Each property below forwards to the base class's typed GetProperty and SetProperty,
            /// with a type argument matching the declared property type.
            /// </summary>
            public System.DateTime TrackingStartedUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public bool HadPriorHistory
            {
                get
                {
                    return GetProperty<bool>();
                }

                set
                {
                    SetProperty<bool>(value);
                }
            } 
            
            public System.DateTime LastAppLaunchedUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public System.DateTime LastAppClosedUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public System.DateTime LastFileOpenedUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public System.DateTime LastFileSavedUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public string LastDocumentPath
            {
                get
                {
                    return GetProperty<string>();
                }

                set
                {
                    SetProperty<string>(value);
                }
            } 
            
            public System.DateTime FileNeverOpenedLastShownUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            /// <summary>
            /// Reads as 0 until written, since no default is registered for it.
            /// </summary>
            public int FileNeverOpenedShownCount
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
            
            public System.DateTime FileNeverSavedLastShownUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public int FileNeverSavedShownCount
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
            
            public System.DateTime HabitLastShownUtc
            {
                get
                {
                    return GetProperty<System.DateTime>();
                }

                set
                {
                    SetProperty<System.DateTime>(value);
                }
            } 
            
            public int HabitShownCount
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
            
            /// <summary>
            /// Looks the name up in defaultValues and unboxes the match with a direct cast. Because
            /// that table is empty, the lookup misses and default(T) is returned, for example 0 for
            /// FileNeverSavedShownCount.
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
            /// Returns the dictionary's value collection, which is a view over the table and
            /// satisfies IReadOnlyCollection&lt;Key&gt; without copying; it holds 13 keys.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            /// <summary>
            /// Pairs a key name with this class's CategoryName, so every key of this type lands in
            /// the same category that SubscribeForNotifications listens on.
            /// </summary>
            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }
            
            /// <summary>
            /// Case-sensitive, because the dictionary uses the default string comparer; a key that
            /// differs only in case counts as undeclared.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }
            
            /// <summary>
            /// Throws KeyNotFoundException for an undeclared name, so callers check DeclaresKey
            /// first, as the subscription filter does.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }
            
            /// <summary>
            /// Uses the indexer, so an unknown property name throws KeyNotFoundException rather
            /// than returning null.
            /// </summary>
            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
    }
}
