/*
 * Extension methods that read, write and watch the survey-during-usage values in an
 * ISettingsRepository, all under the "SurveyDuringUsage" category. Every read and write hands the
 * repository the same static factory, which builds the private settings class. That class links
 * each property to a Key through two static maps built in its static constructor. It also supplies
 * a default through GetDefaultValue. Subscriptions map changed storage key names back to property
 * names and call the caller only when at least one of them belongs to this class.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.Controls.SurveyDuringUsage
{
    public static class ISurveyDuringUsageSettingsExtensions
    {
        /// <summary>
        /// One shared factory that creates a new settings object on each call.
        /// </summary>
        private static ISettingsFactory<ISurveyDuringUsageSettings> settingsFactory = new ISurveyDuringUsageSettingsFactoryImpl();
        
        public static T Read<T>(this ISettingsRepository repository) where T : class, ISurveyDuringUsageSettings
        {
            // The as cast gives null instead of throwing when the loaded object is not a T.
            return repository.Load<ISurveyDuringUsageSettings>(settingsFactory) as T;
        }

        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ISurveyDuringUsageSettings
        {
            return repository.Load<ISurveyDuringUsageSettings>(settingsFactory, dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, ISurveyDuringUsageSettings
        {
            // For example, changes to ["ProductLaunches", "Theme"] reach the action as
            // ["ProductLaunches"]. Changes to ["Theme"] alone reach it not at all.
            return repository.SubscribeForValueChanges(ISurveyDuringUsageSettingsImpl.CategoryName, changedKeyNames =>
                    {
                        // The DeclaresKey filter must come first, because GetPropertyName uses the
                        // dictionary indexer and throws KeyNotFoundException for an unknown key
                        // name.
                        var propertyNames = changedKeyNames.Where(ISurveyDuringUsageSettingsImpl.DeclaresKey)
                            .Select(ISurveyDuringUsageSettingsImpl.GetPropertyName).ToList();
                        // An empty result means none of the changed keys belong to this class, so
                        // the action is skipped.
                        if (propertyNames.Count > 0)
                        {
                            action(propertyNames);
                        }
                    },
                    observeOnSynchronizationContext);
        }
        
        public static void Write(this ISettingsRepository repository, ISurveyDuringUsageSettings settings)
        {
            repository.Store(settings, settingsFactory);
        }

        public static void Write(this ISettingsRepository repository, Action<ISurveyDuringUsageSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<ISurveyDuringUsageSettings> action)
        {
            repository.LoadAndStore(action, settingsFactory);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository,
            Action<ISurveyDuringUsageSettings> action)
        {
            repository.LoadAndStoreAtomic(action, settingsFactory);
        }

        private class ISurveyDuringUsageSettingsFactoryImpl : ISettingsFactory<ISurveyDuringUsageSettings>
        {
            public ISurveyDuringUsageSettings CreateSettings()
            {
                return new ISurveyDuringUsageSettingsImpl();
            }
        }

        private class ISurveyDuringUsageSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ISurveyDuringUsageSettings
        {
            /// <summary>
            /// Used both as the category of every Key and as the category SubscribeForNotifications
            /// listens on, so the two must match for notifications to arrive.
            /// </summary>
            public static string CategoryName = "SurveyDuringUsage";
            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();
            private static Dictionary<string, Key> propertyNameToKey;
            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();
            
            //  ProductLaunches: int
            public int ProductLaunches
            {
                get => GetProperty<int>();
                set => SetProperty(value);
            }

            //  FirstLaunchDateUtc: DateTime
            public DateTime FirstLaunchDateUtc
            {
                get => GetProperty<DateTime>();
                set => SetProperty(value);
            }

            //  LastCloseClickDateUtc: DateTime
            public DateTime LastCloseClickDateUtc
            {
                get => GetProperty<DateTime>();
                set => SetProperty(value);
            }

            //  SurveyAlreadyTaken: bool
            public bool SurveyAlreadyTaken
            {
                get => GetProperty<bool>();
                set => SetProperty(value);
            }

            //  SurveyAlreadyTakenVersion: uint
            public uint SurveyAlreadyTakenVersion
            {
                get => GetProperty<uint>();
                set => SetProperty(value);
            }

            //  CurrentSurveyVersion: uint
            public uint CurrentSurveyVersion
            {
                get => GetProperty<uint>();
                set => SetProperty(value);
            }

            //  CloseClickCount: int
            public int CloseClickCount
            {
                get => GetProperty<int>();
                set => SetProperty(value);
            }

            /// <summary>
            /// Every property needs an entry in both maps. Here the storage key names equal the
            /// property names, but lookups go through the maps, so a renamed key only needs its
            /// string changed here.
            /// </summary>
            static ISurveyDuringUsageSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary<string, string>
                {
                    {"ProductLaunches", nameof(ProductLaunches)},
                    {"FirstLaunchDateUtc", nameof(FirstLaunchDateUtc)},
                    {"LastCloseClickDateUtc", nameof(LastCloseClickDateUtc)},
                    {"SurveyAlreadyTaken", nameof(SurveyAlreadyTaken)},
                    {"SurveyAlreadyTakenVersion", nameof(SurveyAlreadyTakenVersion)},
                    {"CurrentSurveyVersion", nameof(CurrentSurveyVersion)},
                    {"CloseClickCount", nameof(CloseClickCount)}
                };

                propertyNameToKey = new Dictionary<string, Key>
                {
                    { nameof(ProductLaunches), CreateNewKey("ProductLaunches") },
                    { nameof(FirstLaunchDateUtc), CreateNewKey("FirstLaunchDateUtc") },
                    { nameof(LastCloseClickDateUtc), CreateNewKey("LastCloseClickDateUtc") },
                    { nameof(SurveyAlreadyTaken), CreateNewKey("SurveyAlreadyTaken") },
                    { nameof(SurveyAlreadyTakenVersion), CreateNewKey("SurveyAlreadyTakenVersion") },
                    { nameof(CurrentSurveyVersion), CreateNewKey("CurrentSurveyVersion") },
                    { nameof(CloseClickCount), CreateNewKey("CloseClickCount") }
                };
            }

            /// <summary>
            /// Pairs the key name with CategoryName, so all seven keys share one category.
            /// </summary>
            private static Key CreateNewKey(string name)
            {
                return new Key(name, CategoryName);
            }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                // With no entry for the property, the fallback is default(T): 0 for the counts,
                // DateTime.MinValue for the dates and false for SurveyAlreadyTaken.
                if (defaultValues.TryGetValue(propertyName, out var value))
                {
                    // Unboxing needs the exact type, so an int stored as the default of a uint
                    // property would throw InvalidCastException.
                    return (T)value;
                }
            
                return default(T);
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                // Gives the base class all seven keys.
                return propertyNameToKey.Values;
            }
            
            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }
            
            public static string GetPropertyName(string keyName)
            {
                // Throws for names the class does not declare, so callers check DeclaresKey first.
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName)
            {
                // Throws KeyNotFoundException for any property name missing from
                // propertyNameToKey.
                return propertyNameToKey[propertyName];
            }
        }
    }
}
