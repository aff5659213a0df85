/*
 * Extension methods on ISettingsRepository read, write and watch one DateTime setting,
 * FirstStartWithTrialIncludedUtc, held under the category "ITrialDialogSettings". Each public
 * method forwards to a single repository call and supplies a shared static factory, which creates
 * the private implementation class, so callers use only the ITrialDialogSettings interface. The
 * implementation links the property to its storage Key and links the key name back to the property
 * for change notifications. Since its default table is empty, an unset value comes back as
 * default(DateTime). Notifications are filtered down to the declared key before the caller's
 * action runs.
 */
using System.Linq;

namespace MiraLor.Settings
{
    /// <summary>
    /// Apart from the shared factory and the nested class's static dictionaries, it keeps no state.
    /// </summary>
    public static class ITrialDialogSettingsExtensions
    {
        #region Read methods
        
        /// <summary>
        /// The as cast gives null for a loaded object that is not a T; passing ITrialDialogSettings
        /// as T accepts any implementation.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository) 
              where T : class, ITrialDialogSettings
        {
            return repository.Load(settingsFactory) as T;
        }
        
        /// <summary>
        /// Same flow as the overload above, with dataLoadingMode handed through to Load.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
              where T : class, ITrialDialogSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Subscribes to the "ITrialDialogSettings" category, passes the optional synchronization
        /// context through, null included, and returns the repository's handle.
        /// </summary>
        public static System.IDisposable SubscribeForNotifications<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                                                       System.Action<System.Collections.Generic.IEnumerable<string>> action, 
                                                                       System.Threading.SynchronizationContext observeOnSynchronizationContext = null)
              where T : class, ITrialDialogSettings
        {
            return repository.SubscribeForValueChanges(ITrialDialogSettingsImpl.CategoryName, 
                                               changedKeyNames =>
                                               {
                                                   // GetPropertyName only receives key names that
                                                   // passed DeclaresKey, so its indexer cannot throw
                                                   // here. Example: "FirstStartWithTrialIncludedUtc"
                                                   // and "Other" reduce to a list with only the first.
                                                   // ToList evaluates the query a single time.
                                                   var changedPropertiesOfInterest = changedKeyNames
                                                                                       .Where(ITrialDialogSettingsImpl.DeclaresKey)
                                                                                       .Select(ITrialDialogSettingsImpl.GetPropertyName)
                                                                                       .ToList();
                                                   // Batches without the declared key give an empty
                                                   // list, and the action is skipped.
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
        /// Sends the given object to Store along with the shared factory.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, ITrialDialogSettings settings) 
        {
            repository.Store(settings, settingsFactory);
        }
        
        /// <summary>
        /// LoadAndStore receives the action, the factory and the mode, and decides what is loaded
        /// and when the action runs.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<ITrialDialogSettings> action,
                                 QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }
        
        /// <summary>
        /// The loading mode is left to the repository's two-argument LoadAndStore.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<ITrialDialogSettings> action) 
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
                                           System.Action<ITrialDialogSettings> action)
        {
            // Differs from the action-taking Write overloads only by calling LoadAndStoreAtomic.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
        
        #endregion
        
        #region Internal helper types
        
        /// <summary>
        /// The static initializer creates it once, and every method uses it; it holds no state.
        /// </summary>
        private static readonly QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<ITrialDialogSettings> settingsFactory = new ITrialDialogSettingsFactoryImpl();
        
        /// <summary>
        /// Every call returns a fresh ITrialDialogSettingsImpl exposed as the interface.
        /// </summary>
        private class ITrialDialogSettingsFactoryImpl : QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<ITrialDialogSettings>
        {
            public ITrialDialogSettings CreateSettings()
            {
                return new ITrialDialogSettingsImpl();
            }
        }
        
        /// <summary>
        /// The property routes through the base class's GetProperty and SetProperty; the overrides
        /// below tell the base class which key and default apply.
        /// </summary>
        private class ITrialDialogSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ITrialDialogSettings
        {
            /// <summary>
            /// Assigned in the static constructor and used for both key creation and subscription
            /// filtering.
            /// </summary>
            public static string CategoryName;

            /// <summary>
            /// Empty, so the property falls back to default(DateTime).
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, object> defaultValues;
            /// <summary>
            /// Its single Value makes up the key set returned by GetKeys.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;
            /// <summary>
            /// Used for notifications only; the key name and the property name are the same string.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, string> keyNameToPropertyName;

            /// <summary>
            /// Relies on CategoryName having been set beforehand.
            /// </summary>
            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName);
            }
            

            /// <summary>
            /// CategoryName precedes propertyNameToKey because CreateNewKey reads it; in the
            /// opposite order the key would get a null category.
            /// </summary>
            static ITrialDialogSettingsImpl()
            {
                CategoryName = "ITrialDialogSettings";
                
                defaultValues = new System.Collections.Generic.Dictionary<string, object>(); 
                
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>();
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "FirstStartWithTrialIncludedUtc", "FirstStartWithTrialIncludedUtc" },
                };
                
                // One key, pairing "FirstStartWithTrialIncludedUtc" with the
                // "ITrialDialogSettings" category.
                propertyNameToKey = new System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key>()
                {
                    { "FirstStartWithTrialIncludedUtc", CreateNewKey("FirstStartWithTrialIncludedUtc") },
                };
            }

            /// <summary>
            /// The value goes to SetProperty as given, with no DateTime Kind conversion in this
            /// class. An unset value reads as DateTime.MinValue, which cannot be told apart from
            /// that value stored explicitly.
            /// </summary>
            public System.DateTime FirstStartWithTrialIncludedUtc
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }
        
            /// <summary>
            /// Unboxes a table entry with (T), which throws InvalidCastException if the entry was
            /// boxed as another type; with the table empty, the result is default(T).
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
            /// Hands back the dictionary's live value collection, one key here, rather than a copy.
            /// </summary>
            protected override System.Collections.Generic.IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            /// <summary>
            /// Exact, case-sensitive match, so differently cased key names are ignored.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// The indexer throws KeyNotFoundException on an undeclared key, so DeclaresKey must be
            /// checked first.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Any property name but "FirstStartWithTrialIncludedUtc" throws KeyNotFoundException.
            /// </summary>
            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
        
        #endregion
    }
}
