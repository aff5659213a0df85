using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace MiraLor.IssueReporting
{
    /// <summary>
    /// Typed access to the "IssueReport" settings category, whose only key is LastSentUtc; every
    /// method here goes through the one shared factory below.
    /// </summary>
    public static class IIssueReportThrottleSettingsExtensions
    {
        public static T Read<T>(this ISettingsRepository repository) where T : class, IIssueReportThrottleSettings
        {
            // The "as T" cast yields null when T is not the private implementation type this
            // factory creates.
            return repository.Load(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IIssueReportThrottleSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>
        (
            this ISettingsRepository repository,
            Action<IEnumerable<string>> action,
            SynchronizationContext observeOnSynchronizationContext = null
        )
            where T : class, IIssueReportThrottleSettings
        {
            // Raw key names from the category are filtered to the declared ones and mapped to
            // property names, so a change to an undeclared key in the same category never reaches
            // the callback.
            return repository.SubscribeForValueChanges
            (
                IIssueReportThrottleSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    var changedPropertyNames = changedKeyNames
                        .Where(IIssueReportThrottleSettingsImpl.DeclaresKey)
                        .Select(IIssueReportThrottleSettingsImpl.GetPropertyName)
                        .ToList();

                    // The callback runs only when at least one declared key changed; an empty set
                    // is dropped.
                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext
            );
        }

        public static void Write(this ISettingsRepository repository, IIssueReportThrottleSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<IIssueReportThrottleSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IIssueReportThrottleSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        /// <summary>
        /// Unlike the Write overloads, the load, the action and the store run as one atomic step,
        /// so a read-modify-write of LastSentUtc from two callers is not interleaved.
        /// </summary>
        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IIssueReportThrottleSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        private class IIssueReportThrottleSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IIssueReportThrottleSettings
        {
            public static string CategoryName = "IssueReport";

            /// <summary>
            /// This field is used to avoid the usage of magic strings.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>()
            {
            };

            /// <summary>
            /// This field provides a map between a property name and a key.
            /// This helps avoiding the usage of magic strings.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
            {
                ["LastSentUtc"] = CreateNewKey("LastSentUtc"),
            };

            /// <summary>
            /// This field has the inverse purpose of the <see cref="propertyNameToKey"/> field.
            /// It is need it when a key change event is raised. Then I must know what property that key is associated to,
            /// in order to trigger the PropertyChanged event.
            /// </summary>
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            /// <summary>
            /// This method creates a new key instance and associates it with a specifies settings category.
            /// </summary>
            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            /// <summary>
            /// All keys within this settings group declared at compiled time.
            /// </summary>
            static IIssueReportThrottleSettingsImpl()
            {
                // The reverse map is filled here and must list the same names as
                // propertyNameToKey; a key missing here is silently ignored by DeclaresKey.
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    ["LastSentUtc"] = "LastSentUtc",
                };
            }

            #region Overrides

            protected override T GetDefaultValue<T>(string propertyName)
            {
                // The default table is empty, so every property falls back to default(T); for
                // LastSentUtc that is DateTime.MinValue.
                if (defaultValues.TryGetValue(propertyName, out var obj))
                {
                    return (T)obj;
                }

                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            #endregion

            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            public static string GetPropertyName(string keyName)
            {
                // Throws KeyNotFoundException for an undeclared key; callers check DeclaresKey
                // first.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                // Looks up by the caller's property name; a property not in propertyNameToKey
                // throws here.
                return propertyNameToKey[propertyName];
            }

            #region Properties

            /// <summary>
            /// UTC time at which the last issue report was sent.
            /// Defaults to DateTime.MinValue when no value is stored.
            /// </summary>
            public System.DateTime LastSentUtc
            {
                get => GetProperty<System.DateTime>();
                set => SetProperty(value);
            }

            #endregion
        }

        /// <summary>
        /// Declared after the nested types yet static, so it is built once and shared by all
        /// extension calls.
        /// </summary>
        private static ISettingsFactory<IIssueReportThrottleSettings> settingsFactory =
            new IIssueReportThrottleSettingsFactoryImpl();

        private class IIssueReportThrottleSettingsFactoryImpl : ISettingsFactory<IIssueReportThrottleSettings>
        {
            public IIssueReportThrottleSettings CreateSettings()
            {
                return new IIssueReportThrottleSettingsImpl();
            }
        }
    }
}
