/*
 * Holds typed setting values in memory, keyed by Setting, with an optional per-user layer keyed by
 * an oid string. Reads and Add are checked against the allSettings catalog: the key must be
 * registered there and T must equal its ReturnType exactly. Add and Get work on the shared
 * dictionary. The protected CheckForChanges and CheckChangesForUserOrFallback insert, update in
 * place, or remove on null, and the latter is the only writer of userSettings in this class. Load,
 * LoadAsync and Dispose do nothing here and are virtual.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    internal class KeyValueContainer : ISettingContainer
    {
        protected readonly ILogger logger;
        /// <summary>
        /// Catalog of known settings and their expected types; never modified by this class.
        /// </summary>
        protected readonly IReadOnlyDictionary<Setting, SettingItem> allSettings;
        /// <summary>
        /// Current shared values; a key here counts as present only if allSettings also has it.
        /// </summary>
        protected readonly IDictionary<Setting, SettingItem> settings;
        /// <summary>
        /// Per-user values, oid to settings; buckets are created on demand by
        /// CheckChangesForUserOrFallback.
        /// </summary>
        protected IDictionary<string, Dictionary<Setting, SettingItem>> userSettings;

        public KeyValueContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, ILogger logger)
        {
            if (allSettings == null)
            {
                logger.LogError($"KeyValueContainer.ctor: allSettings cannot be null");
                throw new ArgumentNullException($"allSettings");
            }

            this.logger = logger;
            this.allSettings = allSettings;
            this.settings = new Dictionary<Setting, SettingItem>();
            userSettings = new Dictionary<string, Dictionary<Setting, SettingItem>>();
            // Starts writable; only this class or a derived class can change it through the
            // protected setter.
            this.IsReadOnly = false;
        }

        public bool IsReadOnly { get; protected set; }

        /// <summary>
        /// The base returns null rather than an empty dictionary, so callers must handle null.
        /// </summary>
        public virtual IDictionary<string, Dictionary<Setting, SettingItem>> UserSettings
        {
            get
            {
                logger.LogDebug($"KeyValueContainer.UserSettings: {nameof(UserSettings)} are not available");
                return null;
            }
        }

        public virtual void Add<T>(Setting setting, T value)
        {
            // An unknown key is logged and skipped without throwing, and this check runs before
            // the read-only check, so an unknown key on a read-only container returns quietly.
            if (!allSettings.ContainsKey(setting))
            {
                logger.LogError($"KeyValueContainer.{nameof(Add)}: {setting} not found in allSettings. Skipping add");
                return;
            }

            if (IsReadOnly)
            {
                logger.LogError($"KeyValueContainer.{nameof(Add)}: {GetType()} is read only");
                throw new InvalidOperationException(nameof(Add));
            }

            var readOnlySetting = allSettings[setting];
            // Exact Type equality with no widening or inheritance: with ReturnType int, Add<long>
            // throws, and with ReturnType object, Add<string> throws too.
            if (readOnlySetting.ReturnType != typeof(T))
            {
                string errorMessage = $"{setting} type does not match. Expected: {readOnlySetting.ReturnType}, Actual: {typeof(T)}";
                logger.LogError($"KeyValueContainer.{nameof(Add)}: {errorMessage}");
                throw new InvalidCastException(errorMessage);
            }

            // Assigning through the indexer replaces any existing item rather than mutating it.
            settings[setting] = new SettingItem(setting, value);
        }

        public virtual Task LoadAsync()
        {
            return Task.CompletedTask;
        }

        public virtual void Load()
        {
        }

        public bool Contains(Setting setting)
        {
            return allSettings.ContainsKey(setting) && settings.ContainsKey(setting);
        }

        public bool ContainsSettingForUser(Setting setting, string oid)
        {
            // Checks the catalog, the user bucket and the setting in turn; short-circuiting stops
            // the indexer on a missing oid from throwing.
            return allSettings.ContainsKey(setting) && userSettings.ContainsKey(oid) && userSettings[oid].ContainsKey(setting);
        }

        public T GetSettingForUser<T>(Setting setting, string oid)
        {
            // A missing catalog entry, user or setting all raise the same KeyNotFoundException.
            if (!allSettings.ContainsKey(setting) || !userSettings.ContainsKey(oid) || !userSettings[oid].ContainsKey(setting))
            {
                logger.LogError($"{nameof(KeyValueContainer)}.{nameof(GetSettingForUser)}: {setting} not found! for user {oid}");
                throw new KeyNotFoundException("setting");
            }

            var readOnlySetting = allSettings[setting];
            if (readOnlySetting.ReturnType != typeof(T))
            {
                string errorMessage = $"{nameof(KeyValueContainer)}.{nameof(GetSettingForUser)}: {setting} type does not match. Expected: {readOnlySetting.ReturnType}, Actual: {typeof(T)}";
                logger.LogError(errorMessage);
                throw new InvalidCastException(errorMessage);
            }

            return (T)userSettings[oid][setting].Value;
        }

        public T Get<T>(Setting setting)
        {
            // Same presence rule as Contains.
            if (!allSettings.ContainsKey(setting) || !settings.ContainsKey(setting))
            {
                logger.LogError($"KeyValueContainer.{nameof(Get)}: {setting} not found!");
                throw new KeyNotFoundException($"setting");
            }

            var readOnlySetting = allSettings[setting];
            if (readOnlySetting.ReturnType != typeof(T))
            {
                string errorMessage = $"{setting} type does not match. Expected: {readOnlySetting.ReturnType}, Actual: {typeof(T)}";
                logger.LogError($"KeyValueContainer.{nameof(Get)}: {errorMessage}");
                throw new InvalidCastException(errorMessage);
            }

            return (T)settings[setting].Value;
        }

        /// <summary>
        /// Syncs one shared value. Null removes the entry, an equal value changes nothing, a
        /// different value mutates the existing SettingItem, and a new key creates an item. No
        /// catalog, type or read-only check is made. Example: stored 5, value 5 leaves it as is;
        /// value 7 sets Value to 7.
        /// </summary>
        protected void CheckForChanges<T>(Setting setting, T value)
        {
            logger.LogDebug($"{nameof(KeyValueContainer)}.{nameof(CheckForChanges)}: Setting {setting}, Value {value}");
            if (value == null)
            {
                logger.LogDebug($"{nameof(KeyValueContainer)}.{nameof(CheckForChanges)}: Value for {setting} is null");

                if (settings.ContainsKey(setting))
                {
                    settings.Remove(setting);
                }

                return;
            }

            if (settings.ContainsKey(setting))
            {
                SettingItem settingItem = settings[setting];
                // The stored Value is cast to T before comparing with the default comparer for T.
                if (!EqualityComparer<T>.Default.Equals((T)settingItem.Value, value))
                {
                    logger.LogInfo($"{nameof(KeyValueContainer)}.{nameof(CheckForChanges)}: Modifying existing setting {setting}. Old value={settingItem.Value}, New value={value}");
                    // The item is updated in place, so any holder of this SettingItem sees the new
                    // value.
                    settingItem.Value = value;
                }

                return;
            }

            logger.LogDebug($"Creating new setting {setting} in {GetType()}");
            settings[setting] = new SettingItem(setting, value);
        }

        protected void CheckChangesForUserOrFallback<T>(string oid, Setting setting, T value)
        {
            // A null, empty or whitespace oid writes to the shared settings instead.
            if (string.IsNullOrWhiteSpace(oid))
            {
                CheckForChanges(setting, value);
                return;
            }

            logger.LogDebug($"{nameof(KeyValueContainer)}.{nameof(CheckChangesForUserOrFallback)}: Setting {setting}, Value {value}, user {oid}");

            // The bucket is created before the null check, so a null write for a new oid leaves an
            // empty dictionary under that oid.
            if (!userSettings.ContainsKey(oid))
            {
                logger.LogWarn($"{nameof(KeyValueContainer)}.{nameof(CheckChangesForUserOrFallback)}: user with oid {oid} not found. Adding key to dictionary");
                userSettings.Add(oid, new Dictionary<Setting, SettingItem>());
            }

            if (value == null)
            {
                logger.LogDebug($"{nameof(KeyValueContainer)}.{nameof(CheckChangesForUserOrFallback)}: Value for {setting} is null");

                if (userSettings[oid].ContainsKey(setting))
                {
                    userSettings[oid].Remove(setting);
                }

                return;
            }
            logger.LogDebug($"{nameof(KeyValueContainer)}.{nameof(CheckChangesForUserOrFallback)}: Searching for {setting} and {userSettings.ContainsKey(oid)}.");

            // Same insert, update or remove rules as CheckForChanges, applied to this user's
            // bucket.
            if (userSettings[oid].ContainsKey(setting))
            {
                logger.LogDebug($"KeyValueContainer.CheckChangesForUserOrFallback: Found setting.");

                SettingItem settingItem = userSettings[oid][setting];
                if (!EqualityComparer<T>.Default.Equals((T)settingItem.Value, value))
                {
                    logger.LogInfo($"{nameof(KeyValueContainer)}.{nameof(CheckChangesForUserOrFallback)}: Modifying existing setting {setting} for user {oid}. Old value={settingItem.Value}, New value={value}");
                    settingItem.Value = value;
                }

                return;
            }

            logger.LogDebug($"{nameof(KeyValueContainer)}.{nameof(CheckChangesForUserOrFallback)}: Creating new setting {setting} in {GetType()} for user {oid}");
            // Add is used because the check above showed the key is absent.
            userSettings[oid].Add(setting, new SettingItem(setting, value));
        }

        public virtual void Dispose() { }
    }
}
