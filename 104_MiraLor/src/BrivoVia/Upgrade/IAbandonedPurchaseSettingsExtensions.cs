using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MiraLor.BrivoVia.Upgrade
{
    /// <summary>
    /// Extension methods that bind the "IAbandonedPurchaseSettings" category to a settings
    /// repository.
    /// </summary>
    public static class IAbandonedPurchaseSettingsExtensions
    {
        public static IReadOnlyList<string> GetAddOns(this IAbandonedPurchaseSettings settings) => SplitAddOns(settings.AddOns);

        public static IReadOnlyList<string> GetSelectedAddOns(this IAbandonedPurchaseSettings settings) => SplitAddOns(settings.SelectedAddOns);

        private static IReadOnlyList<string> SplitAddOns(string addOns) =>
            string.IsNullOrEmpty(addOns) ? Array.Empty<string>() : addOns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        private class IAbandonedPurchaseSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IAbandonedPurchaseSettings
        {
            public static string CategoryName;

            private static Key CreateNewKey(string name) => new Key(name, CategoryName);

            private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

            private static Dictionary<string, Key> propertyNameToKey;

            private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

            static IAbandonedPurchaseSettingsImpl()
            {
                // The stored category name; changing it detaches values that were already saved
                // under the old name.
                CategoryName = "IAbandonedPurchaseSettings";
                // This map is the only way the subscription filter turns changed key names into
                // property names, so each new key must be added here.
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    {
                        "DiscountCode",
                        "DiscountCode"
                    },
                    {
                        "AbTestGroup",
                        "AbTestGroup"
                    },
                    {
                        "Flow",
                        "Flow"
                    },
                    {
                        "InApp",
                        "InApp"
                    },
                    {
                        "AddOns",
                        "AddOns"
                    },
                    {
                        "SelectedAddOns",
                        "SelectedAddOns"
                    },
                    {
                        "HasTrial",
                        "HasTrial"
                    },
                    {
                        "ProcessName",
                        "ProcessName"
                    },
                    {
                        "ProcessId",
                        "ProcessId"
                    },
                    {
                        "Modified",
                        "Modified"
                    }
                    
                };
                // GetKey throws for any property that is missing from this map.
                propertyNameToKey = new Dictionary<string, Key>()
                {
                    {
                        "DiscountCode",
                        CreateNewKey(
                            "DiscountCode")

                    },
                    {
                        "AbTestGroup",
                        CreateNewKey(
                            "AbTestGroup")

                    },
                    {
                        "Flow",
                        CreateNewKey(
                            "Flow")

                    },
                    {
                        "InApp",
                        CreateNewKey(
                            "InApp")

                    },
                    {
                        "AddOns",
                        CreateNewKey(
                            "AddOns")

                    },
                    {
                        "SelectedAddOns",
                        CreateNewKey(
                            "SelectedAddOns")

                    },
                    {
                        "HasTrial",
                        CreateNewKey(
                            "HasTrial")

                    },
                    {
                        "ProcessName",
                        CreateNewKey(
                            "ProcessName")

                    },
                    {
                        "ProcessId",
                        CreateNewKey(
                            "ProcessId")

                    },
                    {
                        "Modified",
                        CreateNewKey(
                            "Modified")

                    }
                    
                };
            }

            public String DiscountCode
            {
                get => GetProperty<String>(nameof(DiscountCode));
                set => SetProperty(value, nameof(DiscountCode));
            }

            public String AbTestGroup
            {
                get => GetProperty<String>(nameof(AbTestGroup));
                set => SetProperty(value, nameof(AbTestGroup));
            }

            public String Flow
            {
                get => GetProperty<String>(nameof(Flow));
                set => SetProperty(value, nameof(Flow));
            }

            public String InApp
            {
                get => GetProperty<String>(nameof(InApp));
                set => SetProperty(value, nameof(InApp));
            }

            public String AddOns
            {
                get => GetProperty<String>(nameof(AddOns));
                set => SetProperty(value, nameof(AddOns));
            }

            public String SelectedAddOns
            {
                get => GetProperty<String>(nameof(SelectedAddOns));
                set => SetProperty(value, nameof(SelectedAddOns));
            }

            public Boolean HasTrial
            {
                get => GetProperty<Boolean>(nameof(HasTrial));
                set => SetProperty(value, nameof(HasTrial));
            }

            public String ProcessName
            {
                get => GetProperty<String>(nameof(ProcessName));
                set => SetProperty(value, nameof(ProcessName));
            }

            public Int32 ProcessId
            {
                get => GetProperty<Int32>(nameof(ProcessId));
                set => SetProperty(value, nameof(ProcessId));
            }

            public DateTime Modified
            {
                get => GetProperty<DateTime>(nameof(Modified));
                set => SetProperty(value, nameof(Modified));
            }

            /// <summary>
            /// With no registered defaults, IsDisplayed reads as false until a value is stored.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName)
            {
                if (defaultValues.TryGetValue(propertyName, out object value))
                {
                    return (T)value;
                }
                return default;
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            public static bool DeclaresKey(string keyName)
            {
                return keyNameToPropertyName.ContainsKey(keyName);
            }

            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        private class IAbandonedPurchaseSettingsFactoryImpl : ISettingsFactory<IAbandonedPurchaseSettings>
        {
            public IAbandonedPurchaseSettings CreateSettings()
            {
                return new IAbandonedPurchaseSettingsImpl();
            }
        }

        private static ISettingsFactory<IAbandonedPurchaseSettings> settingsFactory = new IAbandonedPurchaseSettingsFactoryImpl();

        public static T Read<T>(
            this ISettingsRepository repository)
            where T : class, IAbandonedPurchaseSettings =>
            repository.Load(settingsFactory) as T;

        public static T Read<T>(
            this ISettingsRepository repository,
            DataLoadingMode dataLoadingMode)
            where T : class, IAbandonedPurchaseSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;

        /// <summary>
        /// The callback gets property names and fires only when IsDisplayed is among the changed
        /// keys; an empty change set is never passed on.
        /// </summary>
        public static IDisposable SubscribeForNotifications<T>(
            this ISettingsRepository repository, 
            Action<IEnumerable<string>> action, 
            SynchronizationContext observeOnSynchronizationContext = null)
            where T : class, IAbandonedPurchaseSettings => 
            repository.SubscribeForValueChanges(
                IAbandonedPurchaseSettingsImpl.CategoryName,
                changedKeyNames =>
                {
                    var changedPropertyNames = changedKeyNames
                        .Where(IAbandonedPurchaseSettingsImpl.DeclaresKey)
                        .Select(IAbandonedPurchaseSettingsImpl.GetPropertyName)
                        .ToList();

                    if (changedPropertyNames.Count > 0)
                    {
                        action(changedPropertyNames);
                    }
                },
                observeOnSynchronizationContext);


        public static void Write(
            this ISettingsRepository repository,
            IAbandonedPurchaseSettings settings) =>
            repository.Store(settings, settingsFactory);

        public static void Write(
            this ISettingsRepository repository,
            Action<IAbandonedPurchaseSettings> action,
            DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

        public static void Write(
                this ISettingsRepository repository,
                Action<IAbandonedPurchaseSettings> action) =>
                repository.LoadAndStore(action, settingsFactory);

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IAbandonedPurchaseSettings> action) => 
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
