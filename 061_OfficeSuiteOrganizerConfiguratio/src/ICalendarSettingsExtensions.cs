/*
 * Reads, writes and watches a fixed set of calendar preferences in a settings repository, through
 * extension methods that all share one static factory. Every load or store hands the repository
 * that factory, which builds a private implementation whose properties get and set values by key.
 * Static maps, filled once in a static constructor, link each property name to its storage key,
 * stored key names back to property names, and property names to optional defaults. Change
 * notifications arrive as raw key names and are narrowed to declared keys and translated to
 * property names before the caller's callback runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;

namespace OfficeSuite.Organizer.Configuration;

public static class ICalendarSettingsExtensions
{
    /// <summary>
    /// The as cast yields null instead of throwing when the loaded object is not a T.
    /// </summary>
    public static T Read<T>(this ISettingsRepository repository) where T : class, ICalendarSettings =>
        repository.Load<ICalendarSettings>(settingsFactory) as T;

    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, ICalendarSettings =>
        repository.Load<ICalendarSettings>(settingsFactory, dataLoadingMode) as T;

    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) where T : class, ICalendarSettings =>
        repository.SubscribeForValueChanges(ICalendarSettingsImpl.CategoryName, changedKeyNames =>
        {
            // GetPropertyName throws for unknown keys, so the DeclaresKey filter must stay ahead
            // of the Select.
            var changedPropertyNames = changedKeyNames.Where(ICalendarSettingsImpl.DeclaresKey).Select(ICalendarSettingsImpl.GetPropertyName).ToList();

            // A change touching no declared key is dropped instead of invoking the callback with
            // an empty list.
            if (changedPropertyNames.Count > 0)
            {
                action(changedPropertyNames);
            }
        }, observeOnSynchronizationContext);

    public static void Write(this ISettingsRepository repository, ICalendarSettings settings) =>
        repository.Store(settings, settingsFactory);

    public static void Write(this ISettingsRepository repository, Action<ICalendarSettings> action, DataLoadingMode dataLoadingMode) =>
        repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

    public static void Write(this ISettingsRepository repository, Action<ICalendarSettings> action) =>
        repository.LoadAndStore(action, settingsFactory);

    /// <summary>
    /// The action receives null when the loaded settings object is not a T, because of the as cast.
    /// </summary>
    public static void Write<T>(this ISettingsRepository repository, Action<T> action) where T : class, ICalendarSettings =>
        repository.LoadAndStore<ICalendarSettings>(settings => action(settings as T), settingsFactory);

    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<ICalendarSettings> action) =>
        repository.LoadAndStoreAtomic(action, settingsFactory);

    #region Static fields

    /// <summary>
    /// Shared by every method above, so all reads and writes go through the same factory instance.
    /// </summary>
    private static ISettingsFactory<ICalendarSettings> settingsFactory = new ICalendarSettingsFactoryImpl();

    #endregion

    #region Private classes definitions

    private class ICalendarSettingsFactoryImpl : ISettingsFactory<ICalendarSettings>
    {
        public ICalendarSettings CreateSettings() => new ICalendarSettingsImpl();
    }

    private class ICalendarSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, ICalendarSettings
    {
        #region Private fields

        /// <summary>
        /// Assigned first in the static constructor because CreateNewKey reads it; every Key is
        /// built with this category.
        /// </summary>
        public static string CategoryName;

        private static Dictionary<string, object> defaultValues;
        private static Dictionary<string, Key> propertyNameToKey;
        private static Dictionary<string, string> keyNameToPropertyName;

        #endregion

        #region Private and protected methods

        private static Key CreateNewKey(string name) => new Key(name, CategoryName);

        #endregion

        #region ICalendarSettings implementation

        public int FirstDayOfWeek
        {
            get => GetProperty<int>(nameof(FirstDayOfWeek));
            set => SetProperty(value, nameof(FirstDayOfWeek));
        }

        public long WorkTimeStartTicks
        {
            get => GetProperty<long>(nameof(WorkTimeStartTicks));
            set => SetProperty(value, nameof(WorkTimeStartTicks));
        }

        public long WorkTimeEndTicks
        {
            get => GetProperty<long>(nameof(WorkTimeEndTicks));
            set => SetProperty(value, nameof(WorkTimeEndTicks));
        }

        public CalendarWeekRule FirstWeekOfYear
        {
            get => GetProperty<CalendarWeekRule>(nameof(FirstWeekOfYear));
            set => SetProperty(value, nameof(FirstWeekOfYear));
        }

        public long DefaultEventDurationTicks
        {
            get => GetProperty<long>(nameof(DefaultEventDurationTicks));
            set => SetProperty(value, nameof(DefaultEventDurationTicks));
        }

        /// <summary>
        /// Returns the registered default, or default(T) when none exists; the unbox (T)value needs
        /// the boxed value's exact type, e.g. 288000000000 exceeds int range and is already a long
        /// literal, so reading WorkTimeStartTicks unboxes to long.
        /// </summary>
        protected override T GetDefaultValue<T>(string propertyName)
        {
            return defaultValues.TryGetValue(propertyName, out object value) ? (T) value : default;
        }

        protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

        public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

        public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

        /// <summary>
        /// Throws KeyNotFoundException for a property name absent from the map, so every property
        /// above needs an entry in propertyNameToKey.
        /// </summary>
        protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];

        #endregion

        #region Static initializer

        static ICalendarSettingsImpl()
        {
            CategoryName = "ICalendarSettings";

            // Each entry's boxed type must match its property: -1 is an int for FirstDayOfWeek,
            // and the large literals are long for the long properties.
            defaultValues = new Dictionary<string, object>
            {
                [nameof(FirstDayOfWeek)] = -1,
                [nameof(WorkTimeStartTicks)] = 288000000000,
                [nameof(WorkTimeEndTicks)] = 612000000000,
                [nameof(FirstWeekOfYear)] = System.Globalization.CalendarWeekRule.FirstDay,
                [nameof(DefaultEventDurationTicks)] = 18000000000,
            };

            keyNameToPropertyName = new Dictionary<string, string>();

            // Key names equal property names here, so this is an identity map and GetPropertyName
            // returns the same text it receives.
            keyNameToPropertyName = new Dictionary<string, string>
            {
                [nameof(FirstDayOfWeek)] = nameof(FirstDayOfWeek),
                [nameof(WorkTimeStartTicks)] = nameof(WorkTimeStartTicks),
                [nameof(WorkTimeEndTicks)] = nameof(WorkTimeEndTicks),
                [nameof(FirstWeekOfYear)] = nameof(FirstWeekOfYear),
                [nameof(DefaultEventDurationTicks)] = nameof(DefaultEventDurationTicks),
            };

            propertyNameToKey = new Dictionary<string, Key>
            {
                [nameof(FirstDayOfWeek)] = CreateNewKey(nameof(FirstDayOfWeek)),
                [nameof(WorkTimeStartTicks)] = CreateNewKey(nameof(WorkTimeStartTicks)),
                [nameof(WorkTimeEndTicks)] = CreateNewKey(nameof(WorkTimeEndTicks)),
                [nameof(FirstWeekOfYear)] = CreateNewKey(nameof(FirstWeekOfYear)),
                [nameof(DefaultEventDurationTicks)] = CreateNewKey(nameof(DefaultEventDurationTicks)),
            };
        }

        #endregion
    }

    #endregion
}
