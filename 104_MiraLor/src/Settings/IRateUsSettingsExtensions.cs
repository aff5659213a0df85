/*
 * Gives an ISettingsRepository typed read, write and change-notification access to the rate-us
 * settings, stored as keys in the "IRateUsSettings" category. Every public method hands the
 * repository the shared settingsFactory. That factory's only job is to create the nested
 * IRateUsSettingsImpl, which the repository then fills or persists. The implementation routes each
 * of its ten properties through the Settings base class's GetProperty and SetProperty by property
 * name. It resolves each name to a Key through static maps built once in its static constructor.
 * Change notifications run the other way, translating changed key names back into property names
 * before the caller's action is invoked.
 */
namespace MiraLor.Settings
{
    using System;
    using System.Collections.Generic;
    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.LocalStorage;
    using System.Threading;
    using System.Linq;

    public static class IRateUsSettingsExtensions
    {
        /// <summary>
        /// Loads through the shared factory and narrows the result with as, so a T that the loaded
        /// object does not implement yields null instead of an exception.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository )
            where T : class, IRateUsSettings
        {
            return repository.Load< IRateUsSettings >( settingsFactory ) as T;
        }

        /// <summary>
        /// Same as the parameterless overload, except that the caller's DataLoadingMode is passed
        /// on to Load.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository, DataLoadingMode dataLoadingMode )
            where T : class, IRateUsSettings
        {
            return repository.Load< IRateUsSettings >( settingsFactory, dataLoadingMode ) as T;
        }

        /// <summary>
        /// Listens only to this settings category; the IDisposable returned by
        /// SubscribeForValueChanges is handed back as is, and the optional synchronization context
        /// is passed through unchanged. T only constrains the call and is not otherwise used.
        /// </summary>
        public static IDisposable SubscribeForNotifications< T >( this ISettingsRepository repository, Action< IEnumerable< string > > action, SynchronizationContext observeOnSynchronizationContext = null )
            where T : class, IRateUsSettings
        {
            return repository.SubscribeForValueChanges( IRateUsSettingsImpl.CategoryName, changedKeyNames =>
            {
                // Where must run before Select, because GetPropertyName indexes the map directly
                // and would throw KeyNotFoundException for a key in this category that no property
                // declares. For changed keys ["ProductLaunches", "Foo"], only ["ProductLaunches"]
                // survives.
                var propertyNames = changedKeyNames.Where( IRateUsSettingsImpl.DeclaresKey )
                    .Select( IRateUsSettingsImpl.GetPropertyName )
                    .ToList();

                // A batch that contains no declared keys is dropped, so the action never receives
                // an empty list.
                if ( propertyNames.Count > 0 )
                {
                    action( propertyNames );
                }
            }, observeOnSynchronizationContext );
        }

        /// <summary>
        /// Persists the given instance, passing the shared factory along with it as every other
        /// call here does.
        /// </summary>
        public static void Write( this ISettingsRepository repository, IRateUsSettings settings )
        {
            repository.Store( settings, settingsFactory );
        }

        /// <summary>
        /// Passes the edit action, the factory and the loading mode to LoadAndStore; the action
        /// receives whatever settings object that call supplies.
        /// </summary>
        public static void Write( this ISettingsRepository repository, Action< IRateUsSettings > action, DataLoadingMode dataLoadingMode )
        {
            repository.LoadAndStore( action, settingsFactory, dataLoadingMode );
        }

        /// <summary>
        /// Same as the overload above, but leaves the loading mode to LoadAndStore's own overload.
        /// </summary>
        public static void Write( this ISettingsRepository repository, Action< IRateUsSettings > action )
        {
            repository.LoadAndStore( action, settingsFactory );
        }

        /// <summary>
        /// Differs from Write only in routing through LoadAndStoreAtomic instead of LoadAndStore.
        /// </summary>
        public static void ReadWriteAtomic( this ISettingsRepository repository, Action< IRateUsSettings > action )
        {
            repository.LoadAndStoreAtomic( action, settingsFactory );
        }

        /// <summary>
        /// A single stateless factory instance shared by all calls in this class.
        /// </summary>
        static ISettingsFactory< IRateUsSettings > settingsFactory = new IRateUsSettingsFactoryImpl();

        class IRateUsSettingsFactoryImpl : ISettingsFactory< IRateUsSettings >
        {
            /// <summary>
            /// Returns a new IRateUsSettingsImpl on each call; the factory keeps no reference to
            /// it.
            /// </summary>
            public IRateUsSettings CreateSettings()
            {
                return new IRateUsSettingsImpl();
            }
        }

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        /// <summary>
        /// Backs each interface property with storage in the Settings base class, addressed by
        /// property name. The overrides below let the base class resolve those names to keys and
        /// defaults.
        /// </summary>
        class IRateUsSettingsImpl : Settings, IRateUsSettings
        {
            /// <summary>
            /// Read by CreateNewKey during static construction and by SubscribeForNotifications, so
            /// the stored keys and the subscription share a category only while this field keeps
            /// its value.
            /// </summary>
            public static string CategoryName = "IRateUsSettings";

            /// <summary>
            /// Nothing adds entries here, so GetDefaultValue falls back to default(T) for every
            /// property.
            /// </summary>
            static Dictionary< string, object > defaultValues = new Dictionary< string, object >();

            /// <summary>
            /// Keyed by the nameof strings passed to GetProperty and SetProperty; every property
            /// needs an entry here or GetKey throws.
            /// </summary>
            static Dictionary< string, Key > propertyNameToKey;

            static Dictionary< string, string > keyNameToPropertyName = new Dictionary< string, string >();

            static Key CreateNewKey( string name )
            {
                return new Key( name, CategoryName );
            }

            /// <summary>
            /// Static field initializers run before this body, so CategoryName is already set when
            /// CreateNewKey uses it. The two maps must list the same names. A key present in
            /// propertyNameToKey but missing from keyNameToPropertyName would still be stored, yet
            /// its changes would be filtered out of notifications.
            /// </summary>
            static IRateUsSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary< string, string >
                {
                    ["HappyFlowMigrationVersion"] = nameof( HappyFlowMigrationVersion ),
                    ["HappyFlowOutcomeCooldownExpiryUtc"] = nameof( HappyFlowOutcomeCooldownExpiryUtc ),
                    ["HappyFlowPermanentOptOut"] = nameof( HappyFlowPermanentOptOut ),
                    ["HappyFlowOpenedDocuments"] = nameof( HappyFlowOpenedDocuments ),
                    ["HappyFlowSavedDocuments"] = nameof( HappyFlowSavedDocuments ),
                    ["ProductLaunches"] = nameof( ProductLaunches ),
                    ["LastDisplay"] = nameof( LastDisplay ),
                    ["LastRatedSurveyVersion"] = nameof( LastRatedSurveyVersion ),
                    ["CurrentSurveyVersion"] = nameof( CurrentSurveyVersion ),
                    ["HappyFlowCompletedReviewAccountIds"] = nameof( HappyFlowCompletedReviewAccountIds )
                };

                // Each key name equals its property name, so the round trip returns the same
                // string: LastDisplay becomes Key("LastDisplay", "IRateUsSettings"), whose name
                // maps back to "LastDisplay".
                propertyNameToKey = new Dictionary< string, Key >
                {
                    ["HappyFlowMigrationVersion"] = CreateNewKey( "HappyFlowMigrationVersion" ),
                    ["HappyFlowOutcomeCooldownExpiryUtc"] = CreateNewKey( "HappyFlowOutcomeCooldownExpiryUtc" ),
                    ["HappyFlowPermanentOptOut"] = CreateNewKey( "HappyFlowPermanentOptOut" ),
                    ["HappyFlowOpenedDocuments"] = CreateNewKey( "HappyFlowOpenedDocuments" ),
                    ["HappyFlowSavedDocuments"] = CreateNewKey( "HappyFlowSavedDocuments" ),
                    ["ProductLaunches"] = CreateNewKey( "ProductLaunches" ),
                    ["LastDisplay"] = CreateNewKey( "LastDisplay" ),
                    ["LastRatedSurveyVersion"] = CreateNewKey( "LastRatedSurveyVersion" ),
                    ["CurrentSurveyVersion"] = CreateNewKey( "CurrentSurveyVersion" ),
                    ["HappyFlowCompletedReviewAccountIds"] = CreateNewKey( "HappyFlowCompletedReviewAccountIds" )
                };
            }

            /// <summary>
            /// Like every property here, it reads and writes through the base class by name; any
            /// default the base class asks for resolves to 0, since defaultValues is empty.
            /// </summary>
            public int HappyFlowMigrationVersion
            {
                get
                {
                    return GetProperty< int >( nameof( HappyFlowMigrationVersion ) );
                }
                set
                {
                    SetProperty( value, nameof( HappyFlowMigrationVersion ) );
                }
            }

            /// <summary>
            /// A default requested for this property resolves to DateTime.MinValue.
            /// </summary>
            public DateTime HappyFlowOutcomeCooldownExpiryUtc
            {
                get
                {
                    return GetProperty< DateTime >( nameof( HappyFlowOutcomeCooldownExpiryUtc ) );
                }
                set
                {
                    SetProperty( value, nameof( HappyFlowOutcomeCooldownExpiryUtc ) );
                }
            }

            /// <summary>
            /// A default requested for this property resolves to false.
            /// </summary>
            public bool HappyFlowPermanentOptOut
            {
                get
                {
                    return GetProperty< bool >( nameof( HappyFlowPermanentOptOut ) );
                }
                set
                {
                    SetProperty( value, nameof( HappyFlowPermanentOptOut ) );
                }
            }

            public int HappyFlowOpenedDocuments
            {
                get
                {
                    return GetProperty< int >( nameof( HappyFlowOpenedDocuments ) );
                }
                set
                {
                    SetProperty( value, nameof( HappyFlowOpenedDocuments ) );
                }
            }

            public int HappyFlowSavedDocuments
            {
                get
                {
                    return GetProperty< int >( nameof( HappyFlowSavedDocuments ) );
                }
                set
                {
                    SetProperty( value, nameof( HappyFlowSavedDocuments ) );
                }
            }

            public int ProductLaunches
            {
                get
                {
                    return GetProperty< int >( nameof( ProductLaunches ) );
                }
                set
                {
                    SetProperty( value, nameof( ProductLaunches ) );
                }
            }

            public DateTime LastDisplay
            {
                get
                {
                    return GetProperty< DateTime >( nameof( LastDisplay ) );
                }
                set
                {
                    SetProperty( value, nameof( LastDisplay ) );
                }
            }

            public int LastRatedSurveyVersion
            {
                get
                {
                    return GetProperty< int >( nameof( LastRatedSurveyVersion ) );
                }
                set
                {
                    SetProperty( value, nameof( LastRatedSurveyVersion ) );
                }
            }

            public int CurrentSurveyVersion
            {
                get
                {
                    return GetProperty< int >( nameof( CurrentSurveyVersion ) );
                }
                set
                {
                    SetProperty( value, nameof( CurrentSurveyVersion ) );
                }
            }

            /// <summary>
            /// Held as a single string; GetDefaultValue supplies null for it.
            /// </summary>
            public string HappyFlowCompletedReviewAccountIds
            {
                get
                {
                    return GetProperty< string >( nameof( HappyFlowCompletedReviewAccountIds ) );
                }
                set
                {
                    SetProperty( value, nameof( HappyFlowCompletedReviewAccountIds ) );
                }
            }

            /// <summary>
            /// For value types the (T) cast unboxes, so an entry whose boxed type is not exactly T
            /// would throw InvalidCastException. With the map empty, the method returns default(T)
            /// every time.
            /// </summary>
            protected override T GetDefaultValue< T >( string propertyName )
            {
                if ( defaultValues.TryGetValue( propertyName, out var value ) )
                {
                    return (T) value;
                }

                return default( T );
            }

            protected override IReadOnlyCollection< Key > GetKeys()
            {
                // Returns the value collection of the static map, one Key per declared property.
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey( string keyName )
            {
                // Matches key names exactly and case-sensitively, since the dictionary uses the
                // default string comparer.
                return keyNameToPropertyName.ContainsKey( keyName );
            }

            public static string GetPropertyName( string keyName )
            {
                // Throws KeyNotFoundException for undeclared names, which is why the subscription
                // filters with DeclaresKey first.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey( string propertyName )
            {
                // Throws KeyNotFoundException for a property name with no entry, for example a
                // property added without extending the static constructor.
                return propertyNameToKey[propertyName];
            }
        }
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    }
}
