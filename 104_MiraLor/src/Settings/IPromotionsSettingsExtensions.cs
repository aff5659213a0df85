/*
 * Extension methods on ISettingsRepository read, write and watch two promotion settings:
 * LastPromotionDownloadTime, a DateTime, and LastKnownBrivoViaPromotionsVersion, a uint. Both are
 * stored under the category "IPromotionsSettings". Each method makes one repository call with a
 * shared static factory that builds the private implementation class, so callers see only the
 * IPromotionsSettings interface. The implementation maps property names to storage Keys and key
 * names back to property names for notifications. Its default table gives the uint property an
 * explicit boxed zero, and anything not in the table falls back to default(T).
 */
using System.Linq;

namespace MiraLor.Settings
{
    /// <summary>
    /// Has no instance state; the shared factory and the nested class's static dictionaries are the
    /// only state.
    /// </summary>
    public static class IPromotionsSettingsExtensions
    {
        #region Read methods
        
        /// <summary>
        /// Loaded objects that are not a T yield null through the as cast; with IPromotionsSettings
        /// as T any implementation passes.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository) 
              where T : class, IPromotionsSettings
        {
            return repository.Load(settingsFactory) as T;
        }
        
        /// <summary>
        /// Forwards the caller's dataLoadingMode to Load and otherwise matches the overload above.
        /// </summary>
        public static T Read<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
              where T : class, IPromotionsSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Listens to the whole "IPromotionsSettings" category and returns the repository's
        /// subscription handle unchanged.
        /// </summary>
        public static System.IDisposable SubscribeForNotifications<T>(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                                                       System.Action<System.Collections.Generic.IEnumerable<string>> action, 
                                                                       System.Threading.SynchronizationContext observeOnSynchronizationContext = null)
              where T : class, IPromotionsSettings
        {
            return repository.SubscribeForValueChanges(IPromotionsSettingsImpl.CategoryName, 
                                               changedKeyNames =>
                                               {
                                                   // DeclaresKey screens the key names so that
                                                   // GetPropertyName's indexer only sees known keys.
                                                   // Example: a batch of "LastPromotionDownloadTime"
                                                   // and "Other" gives a one-item list. ToList
                                                   // evaluates the query once, so the Count check and
                                                   // the action use the same result.
                                                   var changedPropertiesOfInterest = changedKeyNames
                                                                                       .Where(IPromotionsSettingsImpl.DeclaresKey)
                                                                                       .Select(IPromotionsSettingsImpl.GetPropertyName)
                                                                                       .ToList();
                                                   // When neither declared key changed, the list is
                                                   // empty and the action is not invoked.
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
        /// The settings object is stored together with the shared factory.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository, IPromotionsSettings settings) 
        {
            repository.Store(settings, settingsFactory);
        }
        
        /// <summary>
        /// LoadAndStore gets the action, the factory and the mode, and governs what is loaded and
        /// when the action runs.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<IPromotionsSettings> action,
                                 QuareFen.Configuration.LocalStorageSettings.DataLoadingMode dataLoadingMode) 
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }
        
        /// <summary>
        /// No loading mode is given, so the repository's two-argument LoadAndStore decides.
        /// </summary>
        public static void Write(this QuareFen.Configuration.LocalStorageSettings.ISettingsRepository repository,
                                 System.Action<IPromotionsSettings> action) 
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
                                           System.Action<IPromotionsSettings> action)
        {
            // The only change from the action-taking Write overloads is the call to
            // LoadAndStoreAtomic.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
        
        #endregion
        
        #region Internal helper types
        
        /// <summary>
        /// Built once by the static initializer and used by every method; the factory holds no
        /// state.
        /// </summary>
        private static readonly QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IPromotionsSettings> settingsFactory = new IPromotionsSettingsFactoryImpl();
        
        /// <summary>
        /// Returns a new IPromotionsSettingsImpl from each CreateSettings call, typed as the
        /// interface.
        /// </summary>
        private class IPromotionsSettingsFactoryImpl : QuareFen.Configuration.LocalStorageSettings.ISettingsFactory<IPromotionsSettings>
        {
            public IPromotionsSettings CreateSettings()
            {
                return new IPromotionsSettingsImpl();
            }
        }
        
        /// <summary>
        /// Both properties delegate to the base class's GetProperty and SetProperty; this class
        /// provides the category, the two keys and the defaults.
        /// </summary>
        private class IPromotionsSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPromotionsSettings
        {
            /// <summary>
            /// Filled in by the static constructor; it is both the category of each key and the
            /// category the subscription listens to.
            /// </summary>
            public static string CategoryName;

            /// <summary>
            /// Holds the only explicit default, for LastKnownBrivoViaPromotionsVersion;
            /// LastPromotionDownloadTime has none.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, object> defaultValues;
            /// <summary>
            /// Two entries, whose Values are the key set from GetKeys.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;
            /// <summary>
            /// Translates notification key names to property names; in both entries the two names
            /// are equal.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<string, string> keyNameToPropertyName;

            /// <summary>
            /// Reads CategoryName, so it must be called only after that field is set.
            /// </summary>
            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName);
            }
            

            /// <summary>
            /// CategoryName is assigned before propertyNameToKey because CreateNewKey reads it;
            /// built in the other order, both keys would get a null category.
            /// </summary>
            static IPromotionsSettingsImpl()
            {
                CategoryName = "IPromotionsSettings";
                
                // The literal is 0u, not 0, because GetDefaultValue unboxes with (uint), and
                // unboxing a boxed int as uint throws InvalidCastException. Lookup for this
                // property therefore returns 0.
                defaultValues = new System.Collections.Generic.Dictionary<string, object>()
                {
                    { "LastKnownBrivoViaPromotionsVersion", 0u },
                }; 
                
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>();
                keyNameToPropertyName = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "LastPromotionDownloadTime", "LastPromotionDownloadTime" },
                    { "LastKnownBrivoViaPromotionsVersion", "LastKnownBrivoViaPromotionsVersion" },
                };
                
                // Two keys, each pairing its property name with the "IPromotionsSettings"
                // category.
                propertyNameToKey = new System.Collections.Generic.Dictionary<string, QuareFen.LocalStorage.Key>()
                {
                    { "LastPromotionDownloadTime", CreateNewKey("LastPromotionDownloadTime") },
                    { "LastKnownBrivoViaPromotionsVersion", CreateNewKey("LastKnownBrivoViaPromotionsVersion") },
                };
            }

            /// <summary>
            /// No table entry, so GetDefaultValue gives default(DateTime), DateTime.MinValue, which
            /// cannot be told apart from that value stored explicitly.
            /// </summary>
            public System.DateTime LastPromotionDownloadTime
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }

            /// <summary>
            /// Must be read as uint to match the boxed 0u default; a nullable uint read would also
            /// unbox it.
            /// </summary>
            public uint LastKnownBrivoViaPromotionsVersion
            {
                get => GetProperty<uint>();
                set => SetProperty(value);
            }
        
            /// <summary>
            /// Example: GetDefaultValue&lt;uint&gt;("LastKnownBrivoViaPromotionsVersion") finds the
            /// boxed 0u and returns 0; GetDefaultValue&lt;DateTime&gt;("LastPromotionDownloadTime")
            /// finds nothing and returns default(DateTime). A default boxed as a different type
            /// than T throws here.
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
            /// Returns the live value collection of two keys, not a copy.
            /// </summary>
            protected override System.Collections.Generic.IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            /// <summary>
            /// Ordinal, case-sensitive lookup: only the two exact key names count as declared.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// Throws KeyNotFoundException for an undeclared key; the subscription calls
            /// DeclaresKey first.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Resolves only the two property names; any other name throws KeyNotFoundException.
            /// </summary>
            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
        
        #endregion
    }
}
