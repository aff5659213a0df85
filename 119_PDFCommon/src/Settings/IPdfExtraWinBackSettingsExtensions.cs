using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PDFCommon.Settings
{
    /// <summary>
    /// An extension class that does the same thing as IPdfExtraWinBackSettings
    /// but without the need to expose that the caller retrieves values from SettingsRepository
    /// </summary>
    public static class IPdfExtraWinBackSettingsExtensions
    {
        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call Load&lt;IPdfExtraWinBackSettings&gt; as the generic cast won't work as expected
        /// </summary>
        /// <typeparam name="T">Type of settings required from caller.</typeparam>
        /// <param name="repository">repository instance the method is called on.</param>
        /// <returns>The Settings instance that can be cast to T.</returns>
        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IPdfExtraWinBackSettings
        {
            // The factory always builds the private Impl, so the downcast to T yields null when T
            // is any other type implementing the interface.
            return repository.Load<IPdfExtraWinBackSettings>(settingsFactory) as T;
        }

        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call Load&lt;IPdfExtraWinBackSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <typeparam name="T">Type of settings required from caller.</typeparam>
        /// <param name="repository">repository instance the method is called on.</param>
        /// <param name="dataLoadingMode">custom load strategy.</param>
        /// <returns>The Settings instance that can be cast to T.</returns>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IPdfExtraWinBackSettings
        {
            // Same factory as the parameterless overload; only the load strategy differs.
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call SubscribeForValueChanges as the generic cast won't work as expected.
        /// </summary>
        /// <typeparam name="T">Type of settings for this caller.</typeparam>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback containing a list of names corresponding to settings which were changed.</param>
        /// <param name="observeOnSynchronizationContext">SynchronizationContext instarce in which the callback is prefered to be executed.</param>
        /// <returns>An instance which can be used to cancel settings change notification.</returns>
        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IPdfExtraWinBackSettings
        {
            // Subscribes to the whole category; the callback receives property names translated
            // from the changed key names.
            return repository.SubscribeForValueChanges(
                IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl.CategoryName,
                changedKeyNames => action.Invoke(
                    changedKeyNames.Select(keyName => IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl.GetPropertyName(keyName))),
                observeOnSynchronizationContext);
        }

        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call Store&lt;IPdfExtraWinBackSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="settings">settings instance to be stored.</param>
        public static void Write(
            this ISettingsRepository repository, IPdfExtraWinBackSettings settings)
        {
            // The factory is passed so the repository can resolve keys through the Impl type.
            repository.Store(settings, settingsFactory);
        }

        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call LoadAndStore&lt;IPdfExtraWinBackSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do modifications in.</param>
        /// <param name="dataLoadingMode">custom load strategy.</param>
        public static void Write(
            this ISettingsRepository repository,
            Action<IPdfExtraWinBackSettings> action,
            DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call LoadAndStore&lt;IPdfExtraWinBackSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do modifications in.</param>
        public static void Write(
            this ISettingsRepository repository, Action<IPdfExtraWinBackSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// See real implementation here IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl
        /// We cannot directly call LoadAndStoreAtomic&lt;IPdfExtraWinBackSettings&gt; as the generic cast won't work as expected.
        /// </summary>
        /// <param name="repository">current repository.</param>
        /// <param name="action">callback providing current instance and needed to do notifications in.</param>
        public static void ReadWriteAtomic(
            this ISettingsRepository repository, Action<IPdfExtraWinBackSettings> action)
        {
            // Load, callback and store run as one atomic step in the repository, unlike the plain
            // Write overloads.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        /// <summary>
        /// Shared, stateless factory; each CreateSettings call returns a new instance.
        /// </summary>
        static ISettingsFactory<IPdfExtraWinBackSettings> settingsFactory =
            new IPdfExtraWinBackSettingsFactoryImpl();

        private class IPdfExtraWinBackSettingsFactoryImpl : ISettingsFactory<IPdfExtraWinBackSettings>
        {
            public IPdfExtraWinBackSettings CreateSettings()
            {
                return new IPdfExtraWinBackSettingsExtensions.IPdfExtraWinBackSettingsImpl();
            }
        }

        /// <summary>
        /// Category name matches the interface name; changing it would orphan values already
        /// stored.
        /// </summary>
        private class IPdfExtraWinBackSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IPdfExtraWinBackSettings
        {
            /// <summary>
            /// Name of the category that stores settings relevant for this instance.
            /// </summary>
            public static string CategoryName = "IPdfExtraWinBackSettings";

            #region Static

            /// <summary>
            /// Empty, so ExpirationTime defaults to 0 and both string settings to null when nothing
            /// is stored.
            /// </summary>
            static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            /// <summary>
            /// Every property must be listed here, otherwise GetKey throws; add new properties to
            /// both maps.
            /// </summary>
            static Dictionary<string, Key> propertyNameToKey =
                new Dictionary<string, Key>()
                    {
                        {nameof(ExpirationTime), CreateNewKey(nameof(ExpirationTime))},
                        {nameof(DialogSettings), CreateNewKey(nameof(DialogSettings))},
                        {nameof(BanderolSettings), CreateNewKey(nameof(BanderolSettings))},
                    };

            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            static Key CreateNewKey(string name) => new Key(name, CategoryName);

            #endregion

            /// <summary>
            /// Replaces the empty dictionary from the field initialiser, which has already run by
            /// this point.
            /// </summary>
            static IPdfExtraWinBackSettingsImpl()
            {
                keyNameToPropertyName =
                    new Dictionary<string, string>()
                        {
                            {nameof(ExpirationTime), nameof(ExpirationTime)},
                            {nameof(DialogSettings), nameof(DialogSettings)},
                            {nameof(BanderolSettings), nameof(BanderolSettings)},
                        };
            }

            public long ExpirationTime
            {
                get => GetProperty<long>(nameof(ExpirationTime));
                set => SetProperty(value);
            }

            public string DialogSettings
            {
                get => GetProperty<string>(nameof(DialogSettings));
                set => SetProperty(value);
            }

            public string BanderolSettings
            {
                get => GetProperty<string>(nameof(BanderolSettings));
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
                // The boxed default must be exactly T, since unboxing to another type throws
                // InvalidCastException.
                if (defaultValues.TryGetValue(propertyName, out var value))
                {
                    return (T)value;
                }

                // generics need this in case no value is defined
                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                // Only these keys take part in loads and stores.
                return propertyNameToKey.Values;
            }

            /// <summary>
            /// Gets the name of the property given the corresponding setting name.
            /// </summary>
            /// <param name="keyName">Name of the setting.</param>
            /// <returns>Name of the corresponding C# property.</returns>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
    }
}
