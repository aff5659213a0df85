/*
 * Gives an ISettingsRepository typed access to two reminder values, LastReminderDate and
 * CountToday, stored under the "ISignInToEditReminderSettings" category. The public methods pass
 * the shared settingsFactory to the repository's Load, Store, LoadAndStore and LoadAndStoreAtomic
 * calls. The factory creates the nested ISignInToEditReminderSettingsImpl, whose properties read
 * and write through the Settings base class by property name. Static maps translate property names
 * to keys for storage and key names back to property names for change notifications.
 */
namespace MiraLor.Settings
{
    using System;
    using System.Collections.Generic;
    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.LocalStorage;
    using System.Threading;
    using System.Linq;

    public static class ISignInToEditReminderSettingsExtensions
    {
        /// <summary>
        /// The as cast returns null, rather than throwing, when the loaded object does not
        /// implement T.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository )
            where T : class, ISignInToEditReminderSettings
        {
            return repository.Load< ISignInToEditReminderSettings >( settingsFactory ) as T;
        }

        /// <summary>
        /// Identical to the overload above apart from forwarding the caller's DataLoadingMode.
        /// </summary>
        public static T Read< T >( this ISettingsRepository repository, DataLoadingMode dataLoadingMode )
            where T : class, ISignInToEditReminderSettings
        {
            return repository.Load< ISignInToEditReminderSettings >( settingsFactory, dataLoadingMode ) as T;
        }

        /// <summary>
        /// Only changes in this category reach the callback, and only keys the implementation
        /// declares are forwarded to the action.
        /// </summary>
        public static IDisposable SubscribeForNotifications< T >( this ISettingsRepository repository, Action< IEnumerable< string > > action, SynchronizationContext observeOnSynchronizationContext = null )
            where T : class, ISignInToEditReminderSettings
        {
            return repository.SubscribeForValueChanges( ISignInToEditReminderSettingsImpl.CategoryName, changedKeyNames =>
            {
                // The DeclaresKey filter guards GetPropertyName, which indexes its map directly;
                // for changed keys ["CountToday", "Other"] the action receives ["CountToday"].
                var propertyNames = changedKeyNames.Where( ISignInToEditReminderSettingsImpl.DeclaresKey )
                    .Select( ISignInToEditReminderSettingsImpl.GetPropertyName )
                    .ToList();

                // Skips the action when none of the changed keys belong to these two properties.
                if ( propertyNames.Count > 0 )
                {
                    action( propertyNames );
                }
            }, observeOnSynchronizationContext );
        }

        public static void Write( this ISettingsRepository repository, ISignInToEditReminderSettings settings )
        {
            repository.Store( settings, settingsFactory );
        }

        /// <summary>
        /// The action edits the settings object that LoadAndStore supplies, with the given loading
        /// mode passed along.
        /// </summary>
        public static void Write( this ISettingsRepository repository, Action< ISignInToEditReminderSettings > action, DataLoadingMode dataLoadingMode )
        {
            repository.LoadAndStore( action, settingsFactory, dataLoadingMode );
        }

        public static void Write( this ISettingsRepository repository, Action< ISignInToEditReminderSettings > action )
        {
            repository.LoadAndStore( action, settingsFactory );
        }

        /// <summary>
        /// Same shape as Write, but routed through LoadAndStoreAtomic.
        /// </summary>
        public static void ReadWriteAtomic( this ISettingsRepository repository, Action< ISignInToEditReminderSettings > action )
        {
            repository.LoadAndStoreAtomic( action, settingsFactory );
        }

        /// <summary>
        /// Shared, stateless factory used by every call in this class.
        /// </summary>
        static ISettingsFactory< ISignInToEditReminderSettings > settingsFactory = new ISignInToEditReminderSettingsFactoryImpl();

        class ISignInToEditReminderSettingsFactoryImpl : ISettingsFactory< ISignInToEditReminderSettings >
        {
            public ISignInToEditReminderSettings CreateSettings()
            {
                return new ISignInToEditReminderSettingsImpl();
            }
        }

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        /// <summary>
        /// Stores both properties through the base class; GetKey, GetKeys and GetDefaultValue are
        /// the hooks the base class uses to reach the maps below.
        /// </summary>
        class ISignInToEditReminderSettingsImpl : Settings, ISignInToEditReminderSettings
        {
            /// <summary>
            /// Both CreateNewKey and the subscription read this value, so the keys and the
            /// subscription share a category only while it stays unchanged.
            /// </summary>
            public static string CategoryName = "ISignInToEditReminderSettings";

            /// <summary>
            /// Empty, so every default comes from default(T).
            /// </summary>
            static Dictionary< string, object > defaultValues = new Dictionary< string, object >();

            static Dictionary< string, Key > propertyNameToKey;

            static Dictionary< string, string > keyNameToPropertyName = new Dictionary< string, string >();

            static Key CreateNewKey( string name )
            {
                return new Key( name, CategoryName );
            }

            /// <summary>
            /// CategoryName is initialized before this body runs, so every key gets the right
            /// category. Both maps must name the same two properties, or stored values and
            /// notifications drift apart.
            /// </summary>
            static ISignInToEditReminderSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary< string, string >
                {
                    ["LastReminderDate"] = nameof( LastReminderDate ),
                    ["CountToday"] = nameof( CountToday )
                };

                propertyNameToKey = new Dictionary< string, Key >
                {
                    ["LastReminderDate"] = CreateNewKey( "LastReminderDate" ),
                    ["CountToday"] = CreateNewKey( "CountToday" )
                };
            }

            /// <summary>
            /// A default requested for this property resolves to DateTime.MinValue.
            /// </summary>
            public DateTime LastReminderDate
            {
                get
                {
                    return GetProperty< DateTime >( nameof( LastReminderDate ) );
                }
                set
                {
                    SetProperty( value, nameof( LastReminderDate ) );
                }
            }

            /// <summary>
            /// A default requested for this property resolves to 0.
            /// </summary>
            public int CountToday
            {
                get
                {
                    return GetProperty< int >( nameof( CountToday ) );
                }
                set
                {
                    SetProperty( value, nameof( CountToday ) );
                }
            }

            protected override T GetDefaultValue< T >( string propertyName )
            {
                // The (T) cast would throw InvalidCastException for a boxed value of a different
                // type; with no entries, it is never reached.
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
                // Uses an exact, case-sensitive match on the key name.
                return keyNameToPropertyName.ContainsKey( keyName );
            }

            public static string GetPropertyName( string keyName )
            {
                // Throws KeyNotFoundException for a name not declared in the static constructor.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey( string propertyName )
            {
                // Throws KeyNotFoundException for a property name missing from propertyNameToKey.
                return propertyNameToKey[propertyName];
            }
        }
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    }
}
