/*
 * Gives an ISettingsRepository typed access to a single flag, IsOnboardingDisplayed, stored under
 * the "IWelcomeOnboardingDialogSettings" category. The public methods pass the shared
 * settingsFactory to the repository, which uses it to obtain IWelcomeOnboardingDialogSettingsImpl
 * instances. The implementation's property goes through the Settings base class by name. Static
 * maps built in the static constructor turn that name into a Key and turn changed key names back
 * into the property name for subscribers.
 */
namespace MiraLor.Settings
{
    using System;
    using System.Collections.Generic;
    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.LocalStorage;
    using System.Threading;
    using System.Linq;

    public static class IWelcomeOnboardingDialogSettingsExtensions
    {
        /// <summary>
        /// Returns null instead of throwing when the loaded object does not implement T.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository )
            where T : class, IWelcomeOnboardingDialogSettings
        {
            return repository.Load< IWelcomeOnboardingDialogSettings >( settingsFactory ) as T;
        }

        /// <summary>
        /// Only forwards a DataLoadingMode to Load.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository, DataLoadingMode dataLoadingMode )
            where T : class, IWelcomeOnboardingDialogSettings
        {
            return repository.Load< IWelcomeOnboardingDialogSettings >( settingsFactory, dataLoadingMode ) as T;
        }

        /// <summary>
        /// Only changes in this category reach the callback; the returned IDisposable ends the
        /// subscription the repository created.
        /// </summary>
        public static IDisposable SubscribeForNotifications< T >( this ISettingsRepository repository, Action< IEnumerable< string > > action, SynchronizationContext observeOnSynchronizationContext = null )
            where T : class, IWelcomeOnboardingDialogSettings
        {
            return repository.SubscribeForValueChanges( IWelcomeOnboardingDialogSettingsImpl.CategoryName, changedKeyNames =>
            {
                // With one declared key, this reduces any batch to either
                // ["IsOnboardingDisplayed"] or an empty list; the filter keeps GetPropertyName
                // from throwing on other keys.
                var propertyNames = changedKeyNames.Where( IWelcomeOnboardingDialogSettingsImpl.DeclaresKey )
                    .Select( IWelcomeOnboardingDialogSettingsImpl.GetPropertyName )
                    .ToList();

                // An empty result means the flag did not change, so the action is skipped.
                if ( propertyNames.Count > 0 )
                {
                    action( propertyNames );
                }
            }, observeOnSynchronizationContext );
        }

        public static void Write( this ISettingsRepository repository, IWelcomeOnboardingDialogSettings settings )
        {
            repository.Store( settings, settingsFactory );
        }

        /// <summary>
        /// LoadAndStore receives the action, the factory and the loading mode.
        /// </summary>
        public static void Write( this ISettingsRepository repository, Action< IWelcomeOnboardingDialogSettings > action, DataLoadingMode dataLoadingMode )
        {
            repository.LoadAndStore( action, settingsFactory, dataLoadingMode );
        }

        public static void Write( this ISettingsRepository repository, Action< IWelcomeOnboardingDialogSettings > action )
        {
            repository.LoadAndStore( action, settingsFactory );
        }

        /// <summary>
        /// Uses LoadAndStoreAtomic where the action-based Write uses LoadAndStore.
        /// </summary>
        public static void ReadWriteAtomic( this ISettingsRepository repository, Action< IWelcomeOnboardingDialogSettings > action )
        {
            repository.LoadAndStoreAtomic( action, settingsFactory );
        }

        /// <summary>
        /// Stateless factory instance shared by every call in this class.
        /// </summary>
        static ISettingsFactory< IWelcomeOnboardingDialogSettings > settingsFactory = new IWelcomeOnboardingDialogSettingsFactoryImpl();

        class IWelcomeOnboardingDialogSettingsFactoryImpl : ISettingsFactory< IWelcomeOnboardingDialogSettings >
        {
            public IWelcomeOnboardingDialogSettings CreateSettings()
            {
                return new IWelcomeOnboardingDialogSettingsImpl();
            }
        }

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        /// <summary>
        /// The single property is stored through the base class, which reaches its key and default
        /// through the overrides below.
        /// </summary>
        class IWelcomeOnboardingDialogSettingsImpl : Settings, IWelcomeOnboardingDialogSettings
        {
            /// <summary>
            /// Shared by CreateNewKey and the subscription; the stored key and the subscription
            /// agree only while this value is unchanged.
            /// </summary>
            public static string CategoryName = "IWelcomeOnboardingDialogSettings";

            /// <summary>
            /// Empty, so the flag defaults to false.
            /// </summary>
            static Dictionary< string, object > defaultValues = new Dictionary< string, object >();

            static Dictionary< string, Key > propertyNameToKey;

            static Dictionary< string, string > keyNameToPropertyName = new Dictionary< string, string >();

            static Key CreateNewKey( string name )
            {
                return new Key( name, CategoryName );
            }

            /// <summary>
            /// CategoryName is initialized before this body, so the key carries the right category.
            /// Any new property must be added to both maps.
            /// </summary>
            static IWelcomeOnboardingDialogSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary< string, string >
                {
                    ["IsOnboardingDisplayed"] = nameof( IsOnboardingDisplayed )
                };

                propertyNameToKey = new Dictionary< string, Key >
                {
                    ["IsOnboardingDisplayed"] = CreateNewKey( "IsOnboardingDisplayed" )
                };
            }

            public bool IsOnboardingDisplayed
            {
                get
                {
                    return GetProperty< bool >( nameof( IsOnboardingDisplayed ) );
                }
                set
                {
                    SetProperty( value, nameof( IsOnboardingDisplayed ) );
                }
            }

            protected override T GetDefaultValue< T >( string propertyName )
            {
                // A non-bool value stored here would make the unboxing cast throw; with the map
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
                // Case-sensitive, exact match on the key name.
                return keyNameToPropertyName.ContainsKey( keyName );
            }

            public static string GetPropertyName( string keyName )
            {
                // Throws KeyNotFoundException for any name other than the one declared.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey( string propertyName )
            {
                // Throws KeyNotFoundException for a property name not in the map.
                return propertyNameToKey[propertyName];
            }
        }
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    }
}
