using System;
using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace PDFEditor.Apps.Common.Settings
{
    /// <summary>
    /// Reads and writes ILongTermFreeUserPromoSettings in an ISettingsRepository under the category
    /// "ILongTermFreeUserPromoSettings".
    /// </summary>
    public static class ILongTermFreeUserPromoSettingsExtensions
    {
        private sealed class ILongTermFreeUserPromoSettingsFactoryImpl : ISettingsFactory<ILongTermFreeUserPromoSettings>
        {
            public ILongTermFreeUserPromoSettings CreateSettings() => new ILongTermFreeUserPromoSettingsImpl();
        }

        private static readonly ISettingsFactory<ILongTermFreeUserPromoSettings> settingsFactory = new ILongTermFreeUserPromoSettingsFactoryImpl();

        public static T Read<T>(this ISettingsRepository repository) where T : class, ILongTermFreeUserPromoSettings =>
            repository.Load(settingsFactory) as T;

        public static void Write(this ISettingsRepository repository, Action<ILongTermFreeUserPromoSettings> action) =>
            repository.LoadAndStore(action, settingsFactory);

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ILongTermFreeUserPromoSettings> action) =>
            repository.LoadAndStoreAtomic(action, settingsFactory);

        private sealed class ILongTermFreeUserPromoSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ILongTermFreeUserPromoSettings
        {
            public static string CategoryName = "ILongTermFreeUserPromoSettings";

            private static readonly Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>
            {
                { nameof(LastDisplayed), new Key(nameof(LastDisplayed), CategoryName) },
                { nameof(ViewsToday), new Key(nameof(ViewsToday), CategoryName) },
                { nameof(DaysShownCurrentMonth), new Key(nameof(DaysShownCurrentMonth), CategoryName) },
                { nameof(TotalDaysShown), new Key(nameof(TotalDaysShown), CategoryName) },
            };

            public DateTime LastDisplayed
            {
                get => GetProperty<DateTime>(nameof(LastDisplayed));
                set => SetProperty(value, nameof(LastDisplayed));
            }

            public int ViewsToday
            {
                get => GetProperty<int>(nameof(ViewsToday));
                set => SetProperty(value, nameof(ViewsToday));
            }

            public int DaysShownCurrentMonth
            {
                get => GetProperty<int>(nameof(DaysShownCurrentMonth));
                set => SetProperty(value, nameof(DaysShownCurrentMonth));
            }

            public int TotalDaysShown
            {
                get => GetProperty<int>(nameof(TotalDaysShown));
                set => SetProperty(value, nameof(TotalDaysShown));
            }

            /// <summary>
            /// No defaults: nothing was shown until a value is stored.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName) => default(T);

            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }
    }
}
