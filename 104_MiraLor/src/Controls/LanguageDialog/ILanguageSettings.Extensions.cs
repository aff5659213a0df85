/*
 * Extension methods read, write and watch language settings in an ISettingsRepository, passing one
 * shared private factory that creates the private ILanguageSettingsImpl. The impl maps its single
 * property, DefaultLanguageCode, to a key in the "LanguageDialog.ILanguageSettings" category.
 * Change subscriptions translate changed key names to property names through the impl's static
 * tables before calling back.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Controls.LanguageDialog
{
    internal static class ILanguageSettingsExtensions
    {
        public static T Read<T>(this ISettingsRepository repository) where T : class, ILanguageSettings
        {
            // The 'as T' cast yields null rather than throwing when the loaded object is not a T.
            return repository.Load(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, ILanguageSettings
        {
            return repository.Load(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository,
            Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, ILanguageSettings
        {
            // Only changes in this class's category reach the filter below.
            return repository.SubscribeForValueChanges(ILanguageSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    // Keeps only declared names and maps each to its property name, so
                    // "DefaultLanguageCode" passes through as "DefaultLanguageCode". An undeclared
                    // key is dropped here, before GetPropertyName could throw KeyNotFoundException
                    // on it.
                    List<string> keyNames = changedKeyNames.Where(ILanguageSettingsImpl.DeclaresKey)
                        .Select(ILanguageSettingsImpl.GetPropertyName).ToList();
                    // The callback is skipped when no declared key changed, so action never
                    // receives an empty list.
                    if (keyNames.Count > 0)
                    {
                        action(keyNames);
                    }
                }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, ILanguageSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<ILanguageSettings> action,
            DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<ILanguageSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ILanguageSettings> action)
        {
            // Same load, change and store as Write(action), but through the repository's atomic
            // variant.
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        /// <summary>
        /// Shared by every method here; each CreateSettings call returns a new
        /// ILanguageSettingsImpl.
        /// </summary>
        private static ISettingsFactory<ILanguageSettings> settingsFactory = new ILanguageSettingsFactoryImpl();

        private class ILanguageSettingsFactoryImpl: ISettingsFactory<ILanguageSettings>
        {
            public ILanguageSettings CreateSettings()
            {
                return new ILanguageSettingsImpl();
            }
        }

        private class ILanguageSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ILanguageSettings
        {
            public static string CategoryName = "LanguageDialog.ILanguageSettings";

            /// <summary>
            /// Left empty, so GetDefaultValue always falls back to default(T) and
            /// DefaultLanguageCode defaults to null.
            /// </summary>
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            /// <summary>
            /// This table and keyNameToPropertyName must list the same names: GetKey and
            /// GetPropertyName index them directly and throw for a missing name.
            /// </summary>
            private static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
                {
                    { "DefaultLanguageCode", CreateNewKey("DefaultLanguageCode") }
                };

            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>
                {
                    { "DefaultLanguageCode", "DefaultLanguageCode" }
                };

            public int? DefaultLanguageCode
            {
                get
                { return GetProperty<int?>("DefaultLanguageCode"); }
                set
                { SetProperty(value, "DefaultLanguageCode"); }
            }

            /// <summary>
            /// Returns the registered default cast to T, or default(T) when the property has none.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                object defaultValue;
                if (defaultValues.TryGetValue(propertyName, out defaultValue))
                {
                    return (T)defaultValue;
                }

                return default(T);
            }

            /// <summary>
            /// The keys this settings object reads and stores; here only the DefaultLanguageCode
            /// key.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];

        }
    }
}
