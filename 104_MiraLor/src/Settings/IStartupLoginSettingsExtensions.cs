/*
 * Gives an ISettingsRepository typed access to the startup login values DisplayCount and
 * LastDisplayed in the "IStartupLoginSettings" category. Each public method forwards to the
 * repository together with the shared settingsFactory, which creates the nested
 * IStartupLoginSettingsImpl. That implementation stores its two properties through the Settings
 * base class by name, resolved to keys by static maps filled in its static constructor.
 * Subscriptions turn changed key names back into property names and ignore keys that no property
 * declares.
 */
namespace MiraLor.Settings
{
    using System;
    using System.Collections.Generic;
    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.LocalStorage;
    using System.Threading;
    using System.Linq;

    public static class IStartupLoginSettingsExtensions
    {
        /// <summary>
        /// Narrowing with as makes a mismatched T come back as null rather than throwing.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository )
            where T : class, IStartupLoginSettings
        {
            return repository.Load< IStartupLoginSettings >( settingsFactory ) as T;
        }

        /// <summary>
        /// Only adds the DataLoadingMode that Load receives.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository, DataLoadingMode dataLoadingMode )
            where T : class, IStartupLoginSettings
        {
            return repository.Load< IStartupLoginSettings >( settingsFactory, dataLoadingMode ) as T;
        }

        /// <summary>
        /// Scoped to this category; the returned IDisposable is the repository's own subscription
        /// handle.
        /// </summary>
        public static IDisposable SubscribeForNotifications< T >( this ISettingsRepository repository, Action< IEnumerable< string > > action, SynchronizationContext observeOnSynchronizationContext = null )
            where T : class, IStartupLoginSettings
        {
            return repository.SubscribeForValueChanges( IStartupLoginSettingsImpl.CategoryName, changedKeyNames =>
            {
                // Filtering first keeps GetPropertyName from throwing on foreign keys; changed
                // keys ["LastDisplayed", "X"] reach the action as ["LastDisplayed"].
                var propertyNames = changedKeyNames.Where( IStartupLoginSettingsImpl.DeclaresKey )
                    .Select( IStartupLoginSettingsImpl.GetPropertyName )
                    .ToList();

                // An all-foreign batch produces an empty list and is not forwarded.
                if ( propertyNames.Count > 0 )
                {
                    action( propertyNames );
                }
            }, observeOnSynchronizationContext );
        }

        public static void Write( this ISettingsRepository repository, IStartupLoginSettings settings )
        {
            repository.Store( settings, settingsFactory );
        }

        /// <summary>
        /// The action edits the object that LoadAndStore supplies; the loading mode is passed
        /// through.
        /// </summary>
        public static void Write( this ISettingsRepository repository, Action< IStartupLoginSettings > action, DataLoadingMode dataLoadingMode )
        {
            repository.LoadAndStore( action, settingsFactory, dataLoadingMode );
        }

        public static void Write( this ISettingsRepository repository, Action< IStartupLoginSettings > action )
        {
            repository.LoadAndStore( action, settingsFactory );
        }

        /// <summary>
        /// Same as the action-based Write, except that it calls LoadAndStoreAtomic.
        /// </summary>
        public static void ReadWriteAtomic( this ISettingsRepository repository, Action< IStartupLoginSettings > action )
        {
            repository.LoadAndStoreAtomic( action, settingsFactory );
        }

        /// <summary>
        /// One stateless factory shared by all calls here.
        /// </summary>
        static ISettingsFactory< IStartupLoginSettings > settingsFactory = new IStartupLoginSettingsFactoryImpl();

        class IStartupLoginSettingsFactoryImpl : ISettingsFactory< IStartupLoginSettings >
        {
            public IStartupLoginSettings CreateSettings()
            {
                return new IStartupLoginSettingsImpl();
            }
        }

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        /// <summary>
        /// The base class stores values by property name and calls back into the overrides below
        /// for keys and defaults.
        /// </summary>
        class IStartupLoginSettingsImpl : Settings, IStartupLoginSettings
        {
            /// <summary>
            /// Used both when building keys and when subscribing, so the two agree only while this
            /// value is unchanged.
            /// </summary>
            public static string CategoryName = "IStartupLoginSettings";

            /// <summary>
            /// Left empty, so each default is default(T).
            /// </summary>
            static Dictionary< string, object > defaultValues = new Dictionary< string, object >();

            static Dictionary< string, Key > propertyNameToKey;

            static Dictionary< string, string > keyNameToPropertyName = new Dictionary< string, string >();

            static Key CreateNewKey( string name )
            {
                return new Key( name, CategoryName );
            }

            /// <summary>
            /// Runs after the field initializers, so CategoryName is set before any key is built.
            /// Adding a property means adding it to both maps, or GetKey throws or its changes go
            /// unreported.
            /// </summary>
            static IStartupLoginSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary< string, string >
                {
                    ["DisplayCount"] = nameof( DisplayCount ),
                    ["LastDisplayed"] = nameof( LastDisplayed )
                };

                propertyNameToKey = new Dictionary< string, Key >
                {
                    ["DisplayCount"] = CreateNewKey( "DisplayCount" ),
                    ["LastDisplayed"] = CreateNewKey( "LastDisplayed" )
                };
            }

            /// <summary>
            /// A default requested for this property resolves to 0.
            /// </summary>
            public int DisplayCount
            {
                get
                {
                    return GetProperty< int >( nameof( DisplayCount ) );
                }
                set
                {
                    SetProperty( value, nameof( DisplayCount ) );
                }
            }

            /// <summary>
            /// A default requested for this property resolves to DateTime.MinValue.
            /// </summary>
            public DateTime LastDisplayed
            {
                get
                {
                    return GetProperty< DateTime >( nameof( LastDisplayed ) );
                }
                set
                {
                    SetProperty( value, nameof( LastDisplayed ) );
                }
            }

            protected override T GetDefaultValue< T >( string propertyName )
            {
                // An entry whose boxed type differs from T would fail the cast; with the map
                // empty, the method returns default(T).
                if ( defaultValues.TryGetValue( propertyName, out var value ) )
                {
                    return (T) value;
                }

                return default( T );
            }

            protected override IReadOnlyCollection< Key > GetKeys()
            {
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey( string keyName )
            {
                // Exact, case-sensitive lookup with the default string comparer.
                return keyNameToPropertyName.ContainsKey( keyName );
            }

            public static string GetPropertyName( string keyName )
            {
                // Throws KeyNotFoundException unless DeclaresKey has returned true for the name.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey( string propertyName )
            {
                // Throws KeyNotFoundException for a property name absent from the map.
                return propertyNameToKey[propertyName];
            }
        }
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    }
}
