/*
 * Extension methods on ISettingsRepository read, write and watch a single DateTime setting, Date,
 * kept under the category "IModuleFirstStartupDate". Every public method makes one repository call
 * and passes a shared static factory, which builds the private implementation class, so callers
 * deal only with the IModuleFirstStartupDate interface. That class maps the property name to its
 * storage Key and maps the key name back for notifications. It also supplies a default through
 * GetDefaultValue. A change notification is filtered to the declared key and converted to property
 * names before the caller's action is invoked.
 */
using System.Linq;

namespace MiraLor.Settings
{
    /// <summary>
    /// Stateless apart from settingsFactory and the static tables of the nested implementation
    /// class.
    /// </summary>
    public static class IModuleFirstStartupDateExtensions
    {
        #region Read methods
        
        /// <summary>
        /// The as cast turns a loaded object that is not a T into null rather than an exception;
        /// using the interface itself as T matches any implementation.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository) 
              where T : class, IModuleFirstStartupDate
        {
            return repository.Load(settingsFactory) as T;
        }
        
        /// <summary>
        /// Adds only the dataLoadingMode argument, which goes straight to Load.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
              where T : class, IModuleFirstStartupDate
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Watches the whole "IModuleFirstStartupDate" category and returns the repository's
        /// subscription handle as is; the optional synchronization context is passed through, null
        /// included.
        /// </summary>
        public static System.IDisposable SubscribeForNotifications<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                                                       System.Action<System.Collections.Generic.IEnumerable<string>> action, 
                                                                       System.Threading.SynchronizationContext observeOnSynchronizationContext = null)
              where T : class, IModuleFirstStartupDate
        {
            return repository.SubscribeForValueChanges(IModuleFirstStartupDateImpl.CategoryName, 
                                               changedKeyNames =>
                                               {
                                                   // Only key names found by DeclaresKey are mapped, so
                                                   // GetPropertyName's indexer cannot fail. For a batch
                                                   // of "Date" and "Other" the list holds just "Date".
                                                   // ToList materializes the result once for both the
                                                   // Count check and the action.
                                                   var changedPropertiesOfInterest = changedKeyNames
                                                                                       .Where(IModuleFirstStartupDateImpl.DeclaresKey)
                                                                                       .Select(IModuleFirstStartupDateImpl.GetPropertyName)
                                                                                       .ToList();
                                                   // A batch without "Date" yields an empty list, and
                                                   // the action is skipped.
                                                   if(changedPropertiesOfInterest.Count > 0)
                                                   { 
                                                      action(changedPropertiesOfInterest); 
                                                   }
                                               },
                                               observeOnSynchronizationContext);
        }
        
        #endregion
        
        #region Write methods
        
        /// <summary>
        /// Stores the given object; the factory accompanies it as in every other call here.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, IModuleFirstStartupDate settings) 
        {
            repository.Store(settings, settingsFactory);
        }
        
        /// <summary>
        /// The repository receives the action, the factory and the loading mode, and decides what
        /// is loaded and when the action runs.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<IModuleFirstStartupDate> action,
                                 QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }
        
        /// <summary>
        /// Leaves the loading mode to the repository's two-argument LoadAndStore.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<IModuleFirstStartupDate> action) 
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// Makes an atomic operation composed of reading and writing interface members.
        /// </summary>
        /// <param name="repository">The extended instance</param>
        /// <param name="action">The action that will perform the atomic operation</param>
        /// <remarks>
        /// It is not checked, but the local storage manager instance used should be at least read-write for this method to be of any use.
        /// </remarks>
        public static void ReadWriteAtomic(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, 
                                           System.Action<IModuleFirstStartupDate> action)
        {
            // Differs from the action-taking Write overloads only by calling LoadAndStoreAtomic.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
        
        #endregion
        
        #region Internal helper types
        
        /// <summary>
        /// One instance, created by the static field initializer and reused by every method; it
        /// keeps no state between calls.
        /// </summary>
        private static readonly QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IModuleFirstStartupDate> settingsFactory = new IModuleFirstStartupDateFactoryImpl();
        
        /// <summary>
        /// Each CreateSettings call yields a fresh IModuleFirstStartupDateImpl typed as the
        /// interface.
        /// </summary>
        private class IModuleFirstStartupDateFactoryImpl : QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IModuleFirstStartupDate>
        {
            public IModuleFirstStartupDate CreateSettings()
            {
                return new IModuleFirstStartupDateImpl();
            }
        }
        
        /// <summary>
        /// Date reads through the base class's GetProperty and writes through its SetProperty,
        /// while the overrides here provide keys and defaults.
        /// </summary>
        private class IModuleFirstStartupDateImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IModuleFirstStartupDate
        {
            /// <summary>
            /// Assigned in the static constructor; used both to build the key and to choose the
            /// category for subscriptions.
            /// </summary>
            public static string CategoryName;

            /// <summary>
            /// Empty, so the lookup in GetDefaultValue never succeeds here and Date falls back to
            /// default(DateTime).
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, object> defaultValues;
            /// <summary>
            /// Single entry whose value is the whole key set returned by GetKeys.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;
            /// <summary>
            /// Used only to translate notification key names; the one key name equals its property
            /// name.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, string> keyNameToPropertyName;

            /// <summary>
            /// Depends on CategoryName already holding its value.
            /// </summary>
            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName);
            }
            

            /// <summary>
            /// CategoryName is set before propertyNameToKey because CreateNewKey reads it; in the
            /// other order the Date key would get a null category.
            /// </summary>
            static IModuleFirstStartupDateImpl()
            {
                CategoryName = "IModuleFirstStartupDate";
                
                defaultValues = new System.Collections.Generic.Dictionary<string, object>(); 
                
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>();
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "Date", "Date" },
                };
                
                // One key, pairing "Date" with the "IModuleFirstStartupDate" category.
                propertyNameToKey = new System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key>()
                {
                    { "Date", CreateNewKey("Date") },
                };
            }

            /// <summary>
            /// DateTime is not nullable, so the default(DateTime) that GetDefaultValue returns,
            /// DateTime.MinValue, cannot be told apart from the same value stored explicitly.
            /// </summary>
            public System.DateTime Date
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }
        
            /// <summary>
            /// Unboxes a table entry with (T), which throws InvalidCastException unless the entry
            /// was boxed as exactly T; with no entry, as for Date, it returns default(T).
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if(defaultValues.TryGetValue(propertyName, out var defaultValue))
                { 
                    return (T)defaultValue; 
                }
                return default(T);
            }

            /// <summary>
            /// Returns the live value collection of the dictionary, one key here, not a snapshot.
            /// </summary>
            protected override System.Collections.Generic.IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            /// <summary>
            /// Case-sensitive ordinal check, so only the exact string "Date" matches.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// The indexer throws KeyNotFoundException for anything but "Date"; call DeclaresKey
            /// first.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Any property name other than "Date" throws KeyNotFoundException.
            /// </summary>
            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
        
        #endregion
    }
}
