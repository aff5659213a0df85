using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System.Collections.Generic;

namespace MiraLor.MeasurementUnits
{
    /// <summary>
    /// <para>
    /// This class provides extension methods for read/write access to the <see cref="IMeasureUnitsSettings"/> category in the <see cref="ISettingsRepository"/>.
    /// </para>
    /// <para>
    /// Do NOT use session data from <see cref="Services.SessionManagement.UserSessionManager.SessionData"/> here. Use local storage or cloud only here.
    /// </para>
    /// <para>
    /// Extended using nameof/ string literals replacing hardcoded strings.
    /// </para>
    /// </summary>
    internal static class IMeasureUnitsSettingsExtensions
    {
        #region Factories

        private class IMeasureUnitsSettingsFactoryImpl : ISettingsFactory<IMeasureUnitsSettings>
        {
            public IMeasureUnitsSettings CreateSettings()
            {
                return new IMeasureUnitsSettingsImpl();
            }
        }

        /// <summary>
        /// One shared factory instance serves every read, write and atomic call in this class.
        /// </summary>
        private static ISettingsFactory<IMeasureUnitsSettings> settingsFactory = new IMeasureUnitsSettingsFactoryImpl();

        #endregion Factories

        #region Read category methods

        /// <summary>
        /// <para>
        /// Read interface <see cref="IMeasureUnitsSettings"/>.
        /// </para>
        /// </summary>
        /// <typeparam name="T">Generic type for the implementation of <see cref="IMeasureUnitsSettings"/></typeparam>
        /// <param name="repository">Reference to the repository that stores the information</param>
        /// <returns>An object that can be casted to the generic type <see cref="IMeasureUnitsSettings"/></returns>
        public static T Read<T>(this ISettingsRepository repository) where T : class, IMeasureUnitsSettings
        {
            // The "as" cast yields null when the loaded object is not a T; the only factory here
            // creates IMeasureUnitsSettingsImpl, so T must fit that class for a non-null result.
            return repository.Load(settingsFactory) as T;
        }

        /// <summary>
        /// <para>
        /// Read interface <see cref="IMeasureUnitsSettings"/> using <see cref="DataLoadingMode"/> .
        /// </para>
        /// </summary>
        /// <typeparam name="T">Generic type for the implementation of <see cref="IMeasureUnitsSettings"/></typeparam>
        /// <param name="repository">Reference to the repository that stores the information</param>
        /// <param name="dataLoadingMode">The type of read operation that will be used</param>
        /// <returns>An object that can be casted to the generic type <see cref="IMeasureUnitsSettings"/></returns>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IMeasureUnitsSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        #endregion Read category methods

        #region Change category methods

        /// <summary>
        /// <para>
        /// Subscribe to changes of interface <see cref="IMeasureUnitsSettings"/>'s properties.
        /// </para>
        /// </summary>
        /// <typeparam name="T">Generic type for the implementation of <see cref="IMeasureUnitsSettings"/></typeparam>
        /// <param name="repository">Reference to the repository that stores the information</param>
        /// <param name="action">The action to perform on discovery of values from the category</param>
        /// <param name="observeOnSynchronizationContext">The <see cref="SynchronizationContext"/> to observe on</param>
        /// <returns>An object that can be disposed to stop the subscription</returns>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext? observeOnSynchronizationContext = null) where T : class, IMeasureUnitsSettings
        {
            // The returned handle is handed straight to the caller, who must dispose it to end the
            // subscription; the filter lambda lives as long as it does.
            IDisposable disposable = repository.SubscribeForValueChanges(IMeasureUnitsSettingsImpl.CategoryName, (changedKeyNames) =>
            {
                // Keys the repository reports for this category are filtered to those this class
                // declares and mapped to property names, so listeners only ever see UnitType or
                // UnitName.
                var propertyNames = changedKeyNames.Where(IMeasureUnitsSettingsImpl.DeclaresKey).Select(IMeasureUnitsSettingsImpl.GetPropertyName).ToList();
                // An empty result means no declared key changed, and the callback is skipped
                // rather than invoked with an empty list.
                if (propertyNames.Count > 0)
                {
                    action(propertyNames);
                }
            }, observeOnSynchronizationContext);

            return disposable;
        }

        #endregion Change category methods

        #region Write category methods

        /// <summary>
        /// <para>
        /// Write interface <see cref="IMeasureUnitsSettings"/>.
        /// </para>
        /// </summary>
        /// <param name="repository">Reference to the implementation of <see cref="ISettingsRepository"/></param>
        /// <param name="settings">Reference to the interface implementation</param>
        public static void Write(this ISettingsRepository repository, IMeasureUnitsSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        /// <summary>
        /// <para>
        /// Write interface <see cref="IMeasureUnitsSettings"/>.
        /// </para>
        /// </summary>
        /// <param name="repository">Reference to the implementation of <see cref="ISettingsRepository"/></param>
        /// <param name="action">Function to be applied on the settings</param>
        /// <param name="dataLoadingMode"><see cref="DataLoadingMode"/></param>
        public static void Write(this ISettingsRepository repository, Action<IMeasureUnitsSettings> action, DataLoadingMode dataLoadingMode)
        {
            // Loads the current values, applies the action, then stores the result, using the
            // given loading mode for the load.
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        /// <summary>
        /// <para>
        /// Write interface <see cref="IMeasureUnitsSettings"/>.
        /// </para>
        /// </summary>
        /// <param name="repository">Reference to the implementation of <see cref="ISettingsRepository"/></param>
        /// <param name="action">Function to be applied on the settings</param>
        public static void Write(this ISettingsRepository repository, Action<IMeasureUnitsSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// <para>
        /// Read/Write atomic interface <see cref="IMeasureUnitsSettings"/>.
        /// </para>
        /// </summary>
        /// <param name="repository">Reference to the implementation of <see cref="ISettingsRepository"/></param>
        /// <param name="action">Function to be applied on the settings</param>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IMeasureUnitsSettings> action)
        {
            // Unlike Write(action), load, change and store run as one atomic operation in the
            // repository.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        #endregion Write category methods

        #region Implementation

        /// <summary>
        /// Private class responsible with the help of <see cref="Settings"/> to:
        ///     (1) read categories' information from the <see cref="ISettingsRepository"/>;
        ///     (2) define values' types; (3) cache value accesses;
        /// All other responsibilities are delegated to <see cref="ISettings"/>, <see cref="Settings"/> and <see cref="ISettingsRepository"/>.
        /// Do NOT change names here by refactoring!
        /// </summary>
        /// <remarks><para>The class is both read-only and write.<br/>
        /// On read, if the properties are null, unassigned or have an <see cref="Exception"/>, the default values will be returned.<br/>
        /// On write, no conversion will be done on enums or decimal/ double.</para></remarks>
        private class IMeasureUnitsSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IMeasureUnitsSettings
        {
            #region Definitions between ISettings

            /// <summary>
            /// The category name is the stored category identifier and the subscription filter;
            /// changing it detaches already stored values.
            /// </summary>
            public static string CategoryName = "IMeasureUnitsSettings";

            #endregion Definitions between ISettings

            #region Definitions between IMeasureUnitsSettingsImpl and ISettings

            /// <summary>
            /// Nothing is ever added, so every property falls back to default(T): null for both
            /// UnitType? and string?.
            /// </summary>
            static private Dictionary<string, object?> defaultValues = new Dictionary<string, object?>();

            static private Dictionary<string, Key> propertyNameToKey;

            static private Dictionary<string, string> keyNameToPropertyName;

            /// <summary>
            /// Every key is bound to CategoryName, so all keys of this class share one category.
            /// </summary>
            static private Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            /// <summary>
            /// Both maps must list the same names: a name present in keyNameToPropertyName but
            /// absent here makes GetKey throw KeyNotFoundException.
            /// </summary>
            static IMeasureUnitsSettingsImpl()
            {
                // Key names and property names are identical here, so a stored key "UnitType" maps
                // back to the property "UnitType"; renaming a property changes the stored key as
                // well.
                keyNameToPropertyName = new Dictionary<string, string>
                {
                    {nameof(UnitType), nameof(UnitType)},
                    {nameof(UnitName), nameof(UnitName)},
                };

                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {nameof(UnitType), CreateNewKey(nameof(UnitType)) },
                    {nameof(UnitName), CreateNewKey(nameof(UnitName)) },
                };
            }

            #endregion Definitions between IMeasureUnitsSettingsImpl and ISettings

            #region Properties
            public UnitType? UnitType
            {
                // Read with a nullable type so that an unset value comes back as null rather than
                // as an enum member.
                get => GetProperty<UnitType?>(nameof(UnitType));
                set => SetProperty(value, nameof(UnitType));
            }

            public string? UnitName
            {
                get => GetProperty<string>(nameof(UnitName));
                set => SetProperty(value, nameof(UnitName));
            }

            #endregion Properties

            #region Abstract Class Settings implementations

            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out var defaultValue))
                {
                    // The cast throws InvalidCastException if an entry's stored type does not
                    // match the requested T.
                    return (T)defaultValue!;
                }

                return default(T)!;
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                // The repository reads and writes exactly these keys, so a property without an
                // entry in propertyNameToKey is never persisted.
                return propertyNameToKey.Values;
            }

            #endregion Abstract Class Settings implementations

            #region Definitions between IMeasureUnitsSettingsImpl and the code that reads categories for notifications

            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            public static string GetPropertyName(string keyName)
            {
                // Throws KeyNotFoundException for undeclared names, so callers must check
                // DeclaresKey first, as the subscription filter does.
                return keyNameToPropertyName[keyName];
            }

            #endregion Definitions between IMeasureUnitsSettingsImpl and the code that reads categories for notifications

            #region Definitions between [Abstract Class Settings] and IMeasureUnitsSettingsImpl

            protected override Key GetKey(string propertyName)
            {
                // Throws KeyNotFoundException for any property name not registered in the static
                // constructor.
                return propertyNameToKey[propertyName];
            }

            #endregion Definitions between the [Abstract class Settings] and IMeasureUnitsSettingsImpl
        }

        #endregion Implementation
    }
}
