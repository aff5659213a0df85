using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PDFCommon.Settings
{
    /// <summary>
    /// An extension class that does the same thing as IPdfExtraRateUsSettings
    /// but without the need to expose that the caller retrieves values from SettingsRepository
    /// </summary>
    public static class IPdfExtraRateUsSettingsExtensions
    {
        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call Load&lt;IPdfExtraRateUsSettings&gt; as the generic cast won't work as expected
        /// </summary>
        /// <typeparam name="T">Type of settings required from caller.</typeparam>
        /// <param name="repository">repository instance the method is called on.</param>
        /// <returns>The Settings instance that can be cast to T.</returns>
        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IPdfExtraRateUsSettings
        {
            // The factory always builds the private Impl, so the downcast to T yields null when T
            // is any other type implementing the interface, and callers must check for that.
            return repository.Load<IPdfExtraRateUsSettings>(settingsFactory) as T;
        }

        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call Load&lt;IPdfExtraRateUsSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <typeparam name="T">Type of settings required from caller.</typeparam>
        /// <param name="repository">repository instance the method is called on.</param>
        /// <param name="dataLoadingMode">custom load strategy.</param>
        /// <returns>The Settings instance that can be cast to T.</returns>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IPdfExtraRateUsSettings
        {
            // Same factory as the parameterless overload, so both read the same keys in the same
            // category; only the load strategy passed through differs.
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call SubscribeForValueChanges as the generic cast won't work as expected.
        /// </summary>
        /// <typeparam name="T">Type of settings for this caller.</typeparam>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback containing a list of names corresponding to settings which were changed.</param>
        /// <param name="observeOnSynchronizationContext">SynchronizationContext instarce in which the callback is prefered to be executed.</param>
        /// <returns>An instance which can be used to cancel settings change notification.</returns>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IPdfExtraRateUsSettings
        {
            // Subscribes to the whole category, so any change to any key in it raises the callback
            // once with every changed key in that batch.
            return repository.SubscribeForValueChanges(
                IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl.CategoryName,
                changedKeyNames => action.Invoke(
                    changedKeyNames.Select(keyName => IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl.GetPropertyName(keyName))),
                observeOnSynchronizationContext);
        }

        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call Store&lt;IPdfExtraRateUsSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="settings">settings instance to be stored.</param>
        public static void Write(
            this ISettingsRepository repository, IPdfExtraRateUsSettings settings)
        {
            // The factory is passed along with the instance so the repository can resolve keys
            // from the Impl type, not from the interface alone.
            repository.Store(settings, settingsFactory);
        }

        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call LoadAndStore&lt;IPdfExtraRateUsSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do modifications in.</param>
        /// <param name="dataLoadingMode">custom load strategy.</param>
        public static void Write(
            this ISettingsRepository repository,
            Action<IPdfExtraRateUsSettings> action,
            DataLoadingMode dataLoadingMode)
        {
            // The action receives the loaded instance and may change it in place; what it leaves
            // set is what gets stored.
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call LoadAndStore&lt;IPdfExtraRateUsSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do modifications in.</param>
        public static void Write(
            this ISettingsRepository repository, Action<IPdfExtraRateUsSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// See real implementation here IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl
        /// We cannot directly call LoadAndStoreAtomic&lt;IPdfExtraRateUsSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do notifications in.</param>
		// we need this to match the LoadAndStoreAtomic coding pattern
		public static void ReadWriteAtomic(
            this ISettingsRepository repository, Action<IPdfExtraRateUsSettings> action
			)
        {
            // Unlike the plain Write overloads, load, callback and store are handed to the
            // repository as one atomic step, so concurrent read-modify-write of counters should go
            // through here.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        /// <summary>
        /// One shared, stateless factory for every call; each CreateSettings hands out a fresh
        /// instance, so instances are never shared between callers.
        /// </summary>
        static ISettingsFactory<IPdfExtraRateUsSettings> settingsFactory =
            new IPdfExtraRateUsSettingsFactoryImpl();

        private class IPdfExtraRateUsSettingsFactoryImpl : ISettingsFactory<IPdfExtraRateUsSettings>
        {
            public IPdfExtraRateUsSettings CreateSettings()
            {
                return new IPdfExtraRateUsSettingsExtensions.IPdfExtraRateUsSettingsImpl();
            }
        }

        /// <summary>
        /// Storage category "IRateUsSettings" differs from the interface name; renaming it would
        /// orphan values already stored under the old category.
        /// </summary>
        private class IPdfExtraRateUsSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPdfExtraRateUsSettings
        {
            /// <summary>
            /// Name of the category that stores settings relevant for this instance.
            /// </summary>
            public static string CategoryName = "IRateUsSettings";

            #region Static

            /// <summary>
            /// Left empty, so every property falls back to default(T): null version string,
            /// DateTime.MinValue and zero counters on a first run.
            /// </summary>
            static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Every property must be listed here; GetKey throws KeyNotFoundException for a
            /// property that is missing, so a new property needs an entry in this map and in the
            /// reverse map below.
            /// </summary>
            static Dictionary<string, Key> propertyNameToKey =
                new Dictionary<string, Key>()
                    {
                        {nameof(DoNotShowVersion), CreateNewKey(nameof(DoNotShowVersion))},
                        {nameof(DoNotShowBeforeDate), CreateNewKey(nameof(DoNotShowBeforeDate))},
                        {nameof(OpenedDocuments), CreateNewKey(nameof(OpenedDocuments))},
                        {nameof(SavedDocuments), CreateNewKey(nameof(SavedDocuments))},
                        {nameof(ConvertedDocuments), CreateNewKey(nameof(ConvertedDocuments))},
                    };

            /// <summary>
            /// Key names equal property names, so this reverse map is an identity map, but it still
            /// has to list every key or change notifications throw.
            /// </summary>
            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            static Key CreateNewKey(string name) => new Key(name, CategoryName);

            #endregion

            /// <summary>
            /// Runs after the field initialisers, so this assignment replaces the empty dictionary
            /// created above before any member of the class is used.
            /// </summary>
            static IPdfExtraRateUsSettingsImpl()
            {
                keyNameToPropertyName =
                    new Dictionary<string, string>()
                        {
                            {nameof(DoNotShowVersion), nameof(DoNotShowVersion)},
                            {nameof(DoNotShowBeforeDate), nameof(DoNotShowBeforeDate)},
                            {nameof(OpenedDocuments), nameof(OpenedDocuments)},
                            {nameof(SavedDocuments), nameof(SavedDocuments)},
                            {nameof(ConvertedDocuments), nameof(ConvertedDocuments)},
                        };
            }

            public string DoNotShowVersion
            {
                get => GetProperty<string>(nameof(DoNotShowVersion));
                set => SetProperty(value);
            }

            public DateTime DoNotShowBeforeDate
            {
                get => GetProperty<DateTime>(nameof(DoNotShowBeforeDate));
                set => SetProperty(value);
            }

            public int OpenedDocuments
            {
                get => GetProperty<int>(nameof(OpenedDocuments));
                set => SetProperty(value);
            }

            public int SavedDocuments
            {
                get => GetProperty<int>(nameof(SavedDocuments));
                set => SetProperty(value);
            }

            public int ConvertedDocuments
            {
                get => GetProperty<int>(nameof(ConvertedDocuments));
                set => SetProperty(value);
            }

            /// <summary>
            /// Gets the value that is considered default for a given property name.
            /// It would be used if missing from the underlying storage.
            /// </summary>
            /// <typeparam name="T">Type of the property.</typeparam>
            /// <param name="propertyName">Name of the property.</param>
            /// <returns>Instance representing default value.</returns>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                // The stored default is unboxed directly, so its runtime type must match T
                // exactly; a boxed int read as long throws InvalidCastException.
                if (defaultValues.TryGetValue(propertyName, out var value))
                {
                    return (T)value;
                }

                // generics need this in case no value is defined
                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                // Defines which keys a load or store touches; a key left out of the map is neither
                // read nor written.
                return propertyNameToKey.Values;
            }

            /// <summary>
            /// Gets the name of the property given the corresponding setting name.
            /// </summary>
            /// <param name="keyName">Name of the setting.</param>
            /// <returns>Name of the corresponding C# property.</returns>
            public static string GetPropertyName(string keyName)
            {
                // Throws KeyNotFoundException for a name not in the map rather than returning
                // null.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
    }
}
