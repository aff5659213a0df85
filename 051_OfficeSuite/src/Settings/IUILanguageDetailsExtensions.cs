/*
 * Adds extension methods to ISettingsRepository that read, write and watch the LangCode setting.
 * Every call passes the shared settingsFactory, which makes IUILanguageDetailsImpl instances. That
 * implementation stores each property under a key of the UILanguageDetails category. Its static
 * tables, filled once in the static constructor, map property names to storage keys and key names
 * back to property names. Change subscriptions use the reverse table to turn raw changed key names
 * into property names before they call the caller's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.LocalStorage;
using System.Collections;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings
{
    public static class IUILanguageDetailsExtensions
        {
            /// <summary>
            /// The as cast gives null, not an exception, when the loaded object is not a T.
            /// </summary>
            public static T Read<T>(this ISettingsRepository repository) where T : class, IUILanguageDetails
            {
                return repository.Load<IUILanguageDetails>(settingsFactory) as T;
            }
    
            /// <summary>
            /// Same as Read&lt;T&gt;() above, except that the loading mode goes through to the
            /// repository.
            /// </summary>
            public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IUILanguageDetails
            {
                return repository.Load<IUILanguageDetails>(settingsFactory, dataLoadingMode) as T;
            }

            /// <summary>
            /// T only constrains the call. The subscription is made on the category name, and the
            /// action receives property names, not key names.
            /// </summary>
            public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, IUILanguageDetails
            {
                return repository.SubscribeForValueChanges(IUILanguageDetailsImpl.CategoryName, (changedKeyNames) =>
                {
                    // Key names this category doesn't declare are dropped. ToList builds the
                    // mapped list once, so the Count check and the action don't run the query
                    // again.
                    IEnumerable<string> changedPropertyNames = changedKeyNames.Where(IUILanguageDetailsImpl.DeclaresKey).Select(IUILanguageDetailsImpl.GetPropertyName).ToList();
                    // A batch with no declared key, such as ["Other"], maps to an empty list and
                    // never reaches the action.
                    if (changedPropertyNames.Count() > 0)
                        action(changedPropertyNames);
                }, observeOnSynchronizationContext);
            }

            public static void Write(this ISettingsRepository repository, IUILanguageDetails settings)
            {
                repository.Store<IUILanguageDetails>(settings, settingsFactory);
            }

             
       
            /// <summary>
            /// The loading mode goes to LoadAndStore together with the action and the shared
            /// factory.
            /// </summary>
            public static void Write(this ISettingsRepository repository, Action<IUILanguageDetails> action, DataLoadingMode dataLoadingMode)
            {
                repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
            }
            
            public static void Write(this ISettingsRepository repository, Action<IUILanguageDetails> action)
            {
                repository.LoadAndStore(action, settingsFactory);
            }
            
            
            /// <summary>
            /// Differs from Write(action) only in calling LoadAndStoreAtomic instead of
            /// LoadAndStore.
            /// </summary>
            public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IUILanguageDetails> action)
            {
                repository.LoadAndStoreAtomic(action, settingsFactory);
            }
    
    
        
        /// <summary>
        /// One stateless factory instance is shared by all the extension methods.
        /// </summary>
        private static ISettingsFactory<IUILanguageDetails> settingsFactory = new IUILanguageDetailsFactoryImpl();
        private class IUILanguageDetailsFactoryImpl : ISettingsFactory<IUILanguageDetails>
        {
            public IUILanguageDetails CreateSettings()
            {
                return new IUILanguageDetailsImpl();
            }
        }
        private class IUILanguageDetailsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IUILanguageDetails
        {
            public static string CategoryName = "UILanguageDetails";
            
            /// <summary>
            /// Filled only in the static constructor; GetKey and GetKeys read it.
            /// </summary>
            private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;
            /// <summary>
            /// Never filled, so GetDefaultValue always falls back to default(T), which is null for
            /// LangCode.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            /// <summary>
            /// This empty initial dictionary is replaced in the static constructor.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            private static QuareFen.LocalStorage.Key CreateNewKey(string name)
            {
                return new QuareFen.LocalStorage.Key(name, CategoryName); 
            }
            
            /// <summary>
            /// Key names equal property names here, so both maps hold LangCode -&gt; LangCode. A
            /// new property needs an entry in each map.
            /// </summary>
            static IUILanguageDetailsImpl()
            {
                propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
                {
                    {"LangCode", CreateNewKey("LangCode")},
                    
                };
                keyNameToPropertyName = new Dictionary<string, string>
                {
                    {"LangCode", "LangCode"},
                    
                };
            }
            
            /// <summary>
            /// Both accessors go through the base class by property name, and GetKey maps that name
            /// to the storage key.
            /// </summary>
            public System.String LangCode
            {
                get => GetProperty<System.String>("LangCode");
                set => SetProperty<System.String>(value, "LangCode");
            }
            
            /// <summary>
            /// A name with no entry returns default(T). A stored default of another type would
            /// throw InvalidCastException at the cast.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                    return (T)value;
                else
                    return default(T);
            }

            /// <summary>
            /// Returns the dictionary's live value collection, which holds one key, for LangCode.
            /// </summary>
            protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey(string keyName)
            {
               return keyNameToPropertyName.ContainsKey(keyName);
            }

            /// <summary>
            /// Throws KeyNotFoundException for an undeclared key, so callers check DeclaresKey
            /// first, as the subscription filter does.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// Throws KeyNotFoundException for any property name other than LangCode.
            /// </summary>
            protected override QuareFen.LocalStorage.Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }       
        }
    }
}
