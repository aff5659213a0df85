/*
 * Extension methods on ISettingsRepository read, write and watch one string setting,
 * AllowForVersion, stored in the category "IPromotionsAdmissionSettings". Each public method is a
 * single repository call that includes a shared static factory, and that factory creates the
 * private implementation class, so callers use only the IPromotionsAdmissionSettings interface.
 * The implementation ties the property name to a storage Key in the category and ties the key name
 * back to the property for change notifications. Defaults come from a per-class table, and when
 * the table has no entry they come from default(T). Incoming key names are filtered and converted
 * before the caller's action is invoked.
 */
using System.Linq;

namespace MiraLor.Settings
{
    /// <summary>
    /// Keeps no instance state; the shared factory and the implementation's static tables are the
    /// only state.
    /// </summary>
    public static class IPromotionsAdmissionSettingsExtensions
    {
        #region Read methods
        
        /// <summary>
        /// Uses as, so an object that is not a T becomes null; supplying
        /// IPromotionsAdmissionSettings as T accepts any implementation.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository) 
              where T : class, IPromotionsAdmissionSettings
        {
            return repository.Load(settingsFactory) as T;
        }
        
        /// <summary>
        /// Identical path to the overload above, except that dataLoadingMode is forwarded to Load.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
              where T : class, IPromotionsAdmissionSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Receives change batches for the whole category and reports them as property names; the
        /// handle from SubscribeForValueChanges is returned directly.
        /// </summary>
        public static System.IDisposable SubscribeForNotifications<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                                                       System.Action<System.Collections.Generic.IEnumerable<string>> action, 
                                                                       System.Threading.SynchronizationContext observeOnSynchronizationContext = null)
              where T : class, IPromotionsAdmissionSettings
        {
            return repository.SubscribeForValueChanges(IPromotionsAdmissionSettingsImpl.CategoryName, 
                                               changedKeyNames =>
                                               {
                                                   // Keys are filtered by DeclaresKey before
                                                   // GetPropertyName maps them, which keeps its
                                                   // throwing indexer away from unknown names. Example:
                                                   // "AllowForVersion" plus "Other" becomes a list with
                                                   // "AllowForVersion". ToList evaluates the query once
                                                   // for both the Count check and the action.
                                                   var changedPropertiesOfInterest = changedKeyNames
                                                                                       .Where(IPromotionsAdmissionSettingsImpl.DeclaresKey)
                                                                                       .Select(IPromotionsAdmissionSettingsImpl.GetPropertyName)
                                                                                       .ToList();
                                                   // No declared key in the batch means an empty list,
                                                   // and the action is not called.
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
        /// Passes the caller's object and the shared factory to Store.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, IPromotionsAdmissionSettings settings) 
        {
            repository.Store(settings, settingsFactory);
        }
        
        /// <summary>
        /// Action, factory and loading mode go to LoadAndStore, which controls what is loaded and
        /// when the action runs.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<IPromotionsAdmissionSettings> action,
                                 QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }
        
        /// <summary>
        /// Overload with no loading mode; the choice is left to the repository.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<IPromotionsAdmissionSettings> action) 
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
                                           System.Action<IPromotionsAdmissionSettings> action)
        {
            // Calls LoadAndStoreAtomic, the sole difference from the action-taking Write
            // overloads.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
        
        #endregion
        
        #region Internal helper types
        
        /// <summary>
        /// Created by the static initializer and reused by every method, which is harmless because
        /// the factory holds no state.
        /// </summary>
        private static readonly QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IPromotionsAdmissionSettings> settingsFactory = new IPromotionsAdmissionSettingsFactoryImpl();
        
        /// <summary>
        /// Builds a new IPromotionsAdmissionSettingsImpl per call and returns it as the interface.
        /// </summary>
        private class IPromotionsAdmissionSettingsFactoryImpl : QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IPromotionsAdmissionSettings>
        {
            public IPromotionsAdmissionSettings CreateSettings()
            {
                return new IPromotionsAdmissionSettingsImpl();
            }
        }
        
        /// <summary>
        /// AllowForVersion goes through the base class's GetProperty and SetProperty; the overrides
        /// here supply the key set, the key lookup and the defaults.
        /// </summary>
        private class IPromotionsAdmissionSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPromotionsAdmissionSettings
        {
            /// <summary>
            /// Set in the static constructor and used both when keys are created and when
            /// subscriptions filter by category.
            /// </summary>
            public static string CategoryName;

            /// <summary>
            /// Left empty, so AllowForVersion's default is default(string), which is null.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, object> defaultValues;
            /// <summary>
            /// Its one Value is everything GetKeys returns.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;
            /// <summary>
            /// Only for turning notification key names into property names; the key and property
            /// names coincide.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, string> keyNameToPropertyName;

            /// <summary>
            /// Returns a key in whatever CategoryName currently holds, so it belongs after that
            /// assignment.
            /// </summary>
            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName);
            }
            

            /// <summary>
            /// CategoryName comes first because CreateNewKey reads it while propertyNameToKey is
            /// filled; the other order would leave the key with a null category.
            /// </summary>
            static IPromotionsAdmissionSettingsImpl()
            {
                CategoryName = "IPromotionsAdmissionSettings";
                
                defaultValues = new System.Collections.Generic.Dictionary<string, object>(); 
                
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>();
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "AllowForVersion", "AllowForVersion" },
                };
                
                // One entry, pairing "AllowForVersion" with the "IPromotionsAdmissionSettings"
                // category.
                propertyNameToKey = new System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key>()
                {
                    { "AllowForVersion", CreateNewKey("AllowForVersion") },
                };
            }

            /// <summary>
            /// A string, so the value GetDefaultValue gives for it is null rather than an empty
            /// string.
            /// </summary>
            public string AllowForVersion
            {
                get => GetProperty<string>();
                set => SetProperty(value);
            }
        
            /// <summary>
            /// A table hit is unboxed with (T) and throws InvalidCastException if boxed as another
            /// type; a miss, as for AllowForVersion, returns default(T).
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
            /// Exposes the dictionary's live Values collection, one key here, without copying it.
            /// </summary>
            protected override System.Collections.Generic.IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            /// <summary>
            /// Matching is exact and case-sensitive, so "allowforversion" is not declared.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// Indexer lookup throws KeyNotFoundException for undeclared names; DeclaresKey guards
            /// it in the subscription.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Only "AllowForVersion" resolves; any other name throws KeyNotFoundException.
            /// </summary>
            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
        
        #endregion
    }
}
