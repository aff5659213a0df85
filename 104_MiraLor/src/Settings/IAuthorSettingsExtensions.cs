/*
 * Extension methods on ISettingsRepository read, write and watch two author settings,
 * DefaultAuthor and CustomAuthorName, stored under the category "IAuthorSettings". Each method
 * forwards to one repository call and passes one shared static factory, which creates the private
 * implementation class, so callers only ever see the IAuthorSettings interface. The implementation
 * maps each property name to a storage Key in that category and maps each key name back to its
 * property name. It also supplies per-property defaults. Change notifications arrive as key names;
 * they are narrowed to declared keys and turned into property names before the caller's action
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.Settings
{
    /// <summary>
    /// Holds no state of its own; the only static state is settingsFactory and the lookup tables of
    /// the nested implementation class.
    /// </summary>
    public static class IAuthorSettingsExtensions
    {
        #region Read methods
        
        /// <summary>
        /// Loads through the shared factory and casts with as, so a loaded object that is not a T
        /// comes back as null instead of throwing. Passing IAuthorSettings itself as T accepts any
        /// implementation.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository) 
              where T : class, IAuthorSettings
        {
            return repository.Load(settingsFactory) as T;
        }
        
        /// <summary>
        /// Differs from the overload above only in forwarding dataLoadingMode to Load, so the
        /// caller chooses how the repository loads the data.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository,
                                DataLoadingMode dataLoadingMode) 
              where T : class, IAuthorSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }
        
        /// <summary>
        /// Subscribes to the whole IAuthorSettings category and reports property names rather than
        /// key names; the repository's subscription handle is returned unchanged.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository,
                                                                       Action<IEnumerable<string>> action, 
                                                                       SynchronizationContext observeOnSynchronizationContext = null)
              where T : class, IAuthorSettings
        {
            return repository.SubscribeForValueChanges(IAuthorSettingsImpl.CategoryName, 
                                               (changedKeyNames =>
                                               {
                                                   // ToList runs the filter and mapping once, so the
                                                   // Count check and the action see the same list.
                                                   // Example: changed keys "CustomAuthorName" and
                                                   // "Other" give a one-item list holding
                                                   // "CustomAuthorName". Because Where runs first,
                                                   // GetPropertyName never sees an undeclared key,
                                                   // which its indexer would reject.
                                                   var changedPropertiesOfInterest = changedKeyNames
                                                                                       .Where(IAuthorSettingsImpl.DeclaresKey)
                                                                                       .Select(IAuthorSettingsImpl.GetPropertyName)
                                                                                       .ToList();
                                                   // A batch holding only undeclared keys, or no keys
                                                   // at all, ends here without invoking the action.
                                                   if(changedPropertiesOfInterest.Count > 0)
                                                   { 
                                                      action(changedPropertiesOfInterest); 
                                                   }
                                               }),
                                               observeOnSynchronizationContext);
        }
        
        #endregion
        
        #region Write methods
        
        /// <summary>
        /// Stores a caller-supplied settings object, handing the repository the same factory that
        /// every other method passes.
        /// </summary>
        public static void Write(this ISettingsRepository repository, IAuthorSettings settings) 
        {
            repository.Store(settings, settingsFactory);
        }
        
        /// <summary>
        /// Passes the action, the factory and the loading mode to LoadAndStore; the repository
        /// decides what is loaded and when the action runs against it.
        /// </summary>
        public static void Write(this ISettingsRepository repository,
                                 Action<IAuthorSettings> action,
                                 DataLoadingMode dataLoadingMode) 
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }
        
        public static void Write(this ISettingsRepository repository,
                                 Action<IAuthorSettings> action) 
        {
            // Overload without a loading mode, so the choice of mode is left to the repository's
            // two-argument LoadAndStore.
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
        public static void ReadWriteAtomic(this ISettingsRepository repository, 
                                           Action<IAuthorSettings> action)
        {
            // LoadAndStoreAtomic in place of LoadAndStore is the only difference from the
            // action-taking Write overloads.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }
        
        #endregion
        
        #region Internal helper types
        
        /// <summary>
        /// Built once by the static field initializer and shared by every method; the factory holds
        /// no state, so sharing it is harmless.
        /// </summary>
        private static readonly ISettingsFactory<IAuthorSettings> settingsFactory = new IAuthorSettingsFactoryImpl();
        
        /// <summary>
        /// Returns a new IAuthorSettingsImpl on each call and exposes it only through the
        /// interface.
        /// </summary>
        private class IAuthorSettingsFactoryImpl : ISettingsFactory<IAuthorSettings>
        {
            public IAuthorSettings CreateSettings()
            {
                return new IAuthorSettingsImpl();
            }
        }
        
        /// <summary>
        /// Both properties read through the base class's GetProperty and write through its
        /// SetProperty; this class supplies the category, keys and defaults through the overrides
        /// below.
        /// </summary>
        private class IAuthorSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IAuthorSettings
        {
            /// <summary>
            /// Category under which both keys are created and on which SubscribeForNotifications
            /// filters; it is set in the static constructor.
            /// </summary>
            public static string CategoryName;

            /// <summary>
            /// Property name to default value. It is empty here, so GetDefaultValue falls back to
            /// default(T) for both properties.
            /// </summary>
            static readonly Dictionary<string, object> defaultValues;
            /// <summary>
            /// Property name to storage Key; its Values form the full key set returned by GetKeys.
            /// </summary>
            static readonly Dictionary<string, Key> propertyNameToKey;
            /// <summary>
            /// Key name to property name, used only to translate change notifications; here each
            /// key name equals its property name.
            /// </summary>
            static readonly Dictionary<string, string> keyNameToPropertyName;

            /// <summary>
            /// Reads CategoryName, so it gives the intended category only after that field has been
            /// assigned.
            /// </summary>
            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }
            

            /// <summary>
            /// CategoryName must be assigned first because CreateNewKey reads it while
            /// propertyNameToKey is built; reversing the order would create keys with a null
            /// category.
            /// </summary>
            static IAuthorSettingsImpl()
            {
                CategoryName = "IAuthorSettings";
                
                defaultValues = new Dictionary<string, object>(); 
                
                keyNameToPropertyName = new Dictionary<string, string>();
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    { "DefaultAuthor", "DefaultAuthor" },
                    { "CustomAuthorName", "CustomAuthorName" },
                };
                
                // Two entries, each pairing a property's own name with the "IAuthorSettings"
                // category.
                propertyNameToKey = new Dictionary<string, Key>()
                {
                    { "DefaultAuthor", CreateNewKey("DefaultAuthor") },
                    { "CustomAuthorName", CreateNewKey("CustomAuthorName") },
                };
            }

            /// <summary>
            /// Nullable enum, so GetDefaultValue yields null for it rather than the enum's zero
            /// value.
            /// </summary>
            public AuthorType? DefaultAuthor
            {
                get => GetProperty<AuthorType?>();
                set => SetProperty(value);
            }

            /// <summary>
            /// With no default entry, GetDefaultValue yields null for this string.
            /// </summary>
            public string CustomAuthorName
            {
                get => GetProperty<string>();
                set => SetProperty(value);
            }
        
            /// <summary>
            /// Looks up a per-property default and unboxes it with (T); a stored default must be
            /// boxed as exactly T, or this cast throws InvalidCastException. Without an entry it
            /// returns default(T), for example null for CustomAuthorName.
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
            /// Returns the dictionary's live value collection, two keys here, rather than a copy.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }
            
            /// <summary>
            /// Exact, case-sensitive match under the default string comparer, so "defaultauthor" is
            /// not declared.
            /// </summary>
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// The indexer throws KeyNotFoundException for an undeclared key, so callers check
            /// DeclaresKey first, as the subscription does.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Throws KeyNotFoundException for any name other than DefaultAuthor or
            /// CustomAuthorName.
            /// </summary>
            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
        
        #endregion
    }
}
