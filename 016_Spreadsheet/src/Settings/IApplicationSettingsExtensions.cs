/*
 * Extension methods that read, write and watch the application settings in a settings repository.
 * Every call passes one shared factory, so the repository builds and fills the private Settings
 * subclass below. Each property of that subclass hands its own name to the base
 * GetProperty/SetProperty, which turns it into a storage key through GetKey. Two static maps link
 * property names and storage key names in both directions. Change notifications arrive as raw key
 * names for the category and are translated back into property names before they reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Wpf.Themes;

namespace Spreadsheet.Settings;

public static class IApplicationSettingsExtensions
{
    /// <summary>
    /// Lets the repository create the private implementation without knowing its type. It is handed
    /// to every Load, Store and LoadAndStore call here.
    /// </summary>
    private sealed class IApplicationSettingsFactoryImpl : ISettingsFactory<IApplicationSettings>
    {
        public IApplicationSettings CreateSettings() => new IApplicationSettingsImpl();
    }

    /// <summary>
    /// The factory has no fields, so one instance serves every call.
    /// </summary>
    private static readonly ISettingsFactory<IApplicationSettings> settingsFactory = new IApplicationSettingsFactoryImpl();

    /// <summary>
    /// The loaded object is cast with `as`, so a T that the created implementation does not satisfy
    /// yields null instead of an exception.
    /// </summary>
    public static T Read<T>(this ISettingsRepository repository) where T : class, IApplicationSettings => repository.Load<IApplicationSettings>(settingsFactory) as T;

    /// <summary>
    /// Same as the overload above, but the caller's DataLoadingMode is passed through to Load.
    /// </summary>
    public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IApplicationSettings => repository.Load<IApplicationSettings>(settingsFactory, dataLoadingMode) as T;

    /// <summary>
    /// Watches the whole category. The inner callback turns raw key names into property names and
    /// only reports when at least one is left.
    /// </summary>
    public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null)
        where T : class, IApplicationSettings =>
        repository.SubscribeForValueChanges(IApplicationSettingsImpl.CategoryName, changedKeyNames =>
        {
            // Drops key names that are not in keyNameToPropertyName and maps the rest. For
            // example, "AutoComplete2" reaches the action as "AutoComplete", and "AutoComplete"
            // arrives as "ObsoleteAutoComplete". ToList runs the query once, so the count check
            // and the action see the same list.
            var changedPropertyNames = changedKeyNames.Where(IApplicationSettingsImpl.DeclaresKey).Select(IApplicationSettingsImpl.GetPropertyName).ToList();
            // Subscribers never receive an empty list; a batch with no declared keys is silently
            // ignored.
            if (changedPropertyNames.Count > 0)
            {
                action(changedPropertyNames);
            }
        }, observeOnSynchronizationContext);

    public static IApplicationSettings Read(this ISettingsRepository repository) => repository.Read<IApplicationSettings>();

    public static IDisposable SubscribeForNotifications(this ISettingsRepository repository, Action<IEnumerable<string>> action, SynchronizationContext observeOnSynchronizationContext = null) => repository.SubscribeForNotifications<IApplicationSettings>(action, observeOnSynchronizationContext);

    /// <summary>
    /// Stores the given settings object as a whole, with the shared factory.
    /// </summary>
    public static void Write(this ISettingsRepository repository, IApplicationSettings settings) => repository.Store<IApplicationSettings>(settings, settingsFactory);

    /// <summary>
    /// Hands the action to LoadAndStore with the chosen loading mode. The order of load, change and
    /// store is left to the repository.
    /// </summary>
    public static void Write(this ISettingsRepository repository, Action<IApplicationSettings> action, DataLoadingMode dataLoadingMode) => repository.LoadAndStore(action, settingsFactory, dataLoadingMode);

    public static void Write(this ISettingsRepository repository, Action<IApplicationSettings> action) => repository.LoadAndStore(action, settingsFactory);

    /// <summary>
    /// Any atomicity comes from LoadAndStoreAtomic in the repository, not from this wrapper.
    /// </summary>
    public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IApplicationSettings> action) => repository.LoadAndStoreAtomic(action, settingsFactory);

    /// <summary>
    /// Every property must appear in propertyNameToKey under its nameof name. Otherwise GetKey's
    /// dictionary indexer throws KeyNotFoundException the first time the property is read or
    /// written.
    /// </summary>
    private sealed class IApplicationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IApplicationSettings
    {
        /// <summary>
        /// Every key is created in this category, and subscriptions listen to this category, so
        /// changing it moves where all values are stored.
        /// </summary>
        public static string CategoryName = "SheetsApplicationSettings";

        private static Dictionary<string, object> defaultValues = new Dictionary<string, object>();

        /// <summary>
        /// Filled by the static constructor and read by GetKey and GetKeys.
        /// </summary>
        private static Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey;

        private static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();

        /// <summary>
        /// Combines a key name with CategoryName. All keys used by this class are built here.
        /// </summary>
        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new(name, CategoryName);

        /// <summary>
        /// Builds the two maps as mirror images: each pair in one map appears reversed in the
        /// other. For example, property "LastUserMargins" uses key "LastUserMargins2", while
        /// "ObsoleteLastUserMargins" uses key "LastUserMargins". A property added to only the first
        /// map can be stored but its changes are never reported. One added to only the second map
        /// is reported but throws when accessed.
        /// </summary>
        static IApplicationSettingsImpl()
        {
            keyNameToPropertyName = new Dictionary<string, string>
            {
                { "ShowClipboardCopyType", "ShowClipboardCopyType" },
                { "LastUserMargins", "ObsoleteLastUserMargins" },
                { "LastUserMargins2", "LastUserMargins" },
                { "LastUserPrintScaling", "ObsoleteLastUserPrintScaling" },
                { "LastUserPrintScaling2", "LastUserPrintScaling" },
                { "LastUserPageSettings", "ObsoleteLastUserPageSettings" },
                { "LastUserPageSettings2", "LastUserPageSettings" },
                { "KeyEnterDirection", "ObsoleteKeyEnterDirection" },
                { "KeyEnterDirection2", "KeyEnterDirection" },
                { "InsertPasteSettings", "ObsoleteInsertPasteSettings" },
                { "InsertPasteSettings2", "InsertPasteSettings" },
                { "AutoComplete", "ObsoleteAutoComplete" },
                { "AutoComplete2", "AutoComplete" },
                { "UseLocalizedFunctions", "ObsoleteUseLocalizedFunctions" },
                { "UseLocalizedFunctions2", "UseLocalizedFunctions" },
                { "ShowLocalizationSettingsBanderol", "ObsoleteShowLocalizationSettingsBanderol" },
                { "ShowLocalizationSettingsBanderol2", "ShowLocalizationSettingsBanderol" },
                { "DocumentTheme", "DocumentTheme" },
                { "ShowFocusCell", "ShowFocusCell" },
                { "FocusCellColor", "FocusCellColor" },
                { "FindAndReplace", "FindAndReplace" },
                { "ScaleContentToLocalePaper", "ScaleContentToLocalePaper" },
                { "ErrorChecking", "ErrorChecking" },
                { "KeepDatesBetweenWorkbooks", "KeepDatesBetweenWorkbooks" },
                { "IsFormulaBoxExpanded", "IsFormulaBoxExpanded" }
            }
            ;

            // Each Key object is created once here and reused. GetKeys returns exactly these
            // values, so this map fixes the set of keys the base class works with.
            propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
            {
                { "ShowClipboardCopyType", CreateNewKey("ShowClipboardCopyType") },
                { "ObsoleteLastUserMargins", CreateNewKey("LastUserMargins") },
                { "LastUserMargins", CreateNewKey("LastUserMargins2") },
                { "ObsoleteLastUserPrintScaling", CreateNewKey("LastUserPrintScaling") },
                { "LastUserPrintScaling", CreateNewKey("LastUserPrintScaling2") },
                { "ObsoleteLastUserPageSettings", CreateNewKey("LastUserPageSettings") },
                { "LastUserPageSettings", CreateNewKey("LastUserPageSettings2") },
                { "ObsoleteKeyEnterDirection", CreateNewKey("KeyEnterDirection") },
                { "KeyEnterDirection", CreateNewKey("KeyEnterDirection2") },
                { "ObsoleteInsertPasteSettings", CreateNewKey("InsertPasteSettings") },
                { "InsertPasteSettings", CreateNewKey("InsertPasteSettings2") },
                { "ObsoleteAutoComplete", CreateNewKey("AutoComplete") },
                { "AutoComplete", CreateNewKey("AutoComplete2") },
                { "ObsoleteUseLocalizedFunctions", CreateNewKey("UseLocalizedFunctions") },
                { "UseLocalizedFunctions", CreateNewKey("UseLocalizedFunctions2") },
                { "ObsoleteShowLocalizationSettingsBanderol", CreateNewKey("ShowLocalizationSettingsBanderol") },
                { "ShowLocalizationSettingsBanderol", CreateNewKey("ShowLocalizationSettingsBanderol2") },
                { "DocumentTheme", CreateNewKey("DocumentTheme") },
                { "ShowFocusCell", CreateNewKey("ShowFocusCell") },
                { "FocusCellColor", CreateNewKey("FocusCellColor") },
                { "FindAndReplace", CreateNewKey("FindAndReplace") },
                { "ScaleContentToLocalePaper", CreateNewKey("ScaleContentToLocalePaper") },
                { "ErrorChecking", CreateNewKey("ErrorChecking") },
                { "KeepDatesBetweenWorkbooks", CreateNewKey("KeepDatesBetweenWorkbooks") },
                { "IsFormulaBoxExpanded", CreateNewKey("IsFormulaBoxExpanded") }
            }
            ;
        }

        public string ShowClipboardCopyType
        {
            get => GetProperty<string>(nameof(ShowClipboardCopyType));
            set => SetProperty(value, nameof(ShowClipboardCopyType));
        }

        /// <summary>
        /// The Obsolete byte[] value under the unsuffixed key and the string value under the "2"
        /// key are separate entries, so writing one never changes the other.
        /// </summary>
        public byte[] ObsoleteLastUserMargins
        {
            get => GetProperty<byte[]>(nameof(ObsoleteLastUserMargins));
            set => SetProperty(value, nameof(ObsoleteLastUserMargins));
        }

        public string LastUserMargins
        {
            get => GetProperty<string>(nameof(LastUserMargins));
            set => SetProperty(value, nameof(LastUserMargins));
        }

        public byte[] ObsoleteLastUserPrintScaling
        {
            get => GetProperty<byte[]>(nameof(ObsoleteLastUserPrintScaling));
            set => SetProperty(value, nameof(ObsoleteLastUserPrintScaling));
        }

        public string LastUserPrintScaling
        {
            get => GetProperty<string>(nameof(LastUserPrintScaling));
            set => SetProperty(value, nameof(LastUserPrintScaling));
        }

        public byte[] ObsoleteLastUserPageSettings
        {
            get => GetProperty<byte[]>(nameof(ObsoleteLastUserPageSettings));
            set => SetProperty(value, nameof(ObsoleteLastUserPageSettings));
        }

        public string LastUserPageSettings
        {
            get => GetProperty<string>(nameof(LastUserPageSettings));
            set => SetProperty(value, nameof(LastUserPageSettings));
        }

        public byte[] ObsoleteKeyEnterDirection
        {
            get => GetProperty<byte[]>(nameof(ObsoleteKeyEnterDirection));
            set => SetProperty(value, nameof(ObsoleteKeyEnterDirection));
        }

        public string KeyEnterDirection
        {
            get => GetProperty<string>(nameof(KeyEnterDirection));
            set => SetProperty(value, nameof(KeyEnterDirection));
        }

        public byte[] ObsoleteInsertPasteSettings
        {
            get => GetProperty<byte[]>(nameof(ObsoleteInsertPasteSettings));
            set => SetProperty(value, nameof(ObsoleteInsertPasteSettings));
        }

        public string InsertPasteSettings
        {
            get => GetProperty<string>(nameof(InsertPasteSettings));
            set => SetProperty(value, nameof(InsertPasteSettings));
        }

        public byte[] ObsoleteAutoComplete
        {
            get => GetProperty<byte[]>(nameof(ObsoleteAutoComplete));
            set => SetProperty(value, nameof(ObsoleteAutoComplete));
        }

        public string AutoComplete
        {
            get => GetProperty<string>(nameof(AutoComplete));
            set => SetProperty(value, nameof(AutoComplete));
        }

        public byte[] ObsoleteUseLocalizedFunctions
        {
            get => GetProperty<byte[]>(nameof(ObsoleteUseLocalizedFunctions));
            set => SetProperty(value, nameof(ObsoleteUseLocalizedFunctions));
        }

        public string UseLocalizedFunctions
        {
            get => GetProperty<string>(nameof(UseLocalizedFunctions));
            set => SetProperty(value, nameof(UseLocalizedFunctions));
        }

        public byte[] ObsoleteShowLocalizationSettingsBanderol
        {
            get => GetProperty<byte[]>(nameof(ObsoleteShowLocalizationSettingsBanderol));
            set => SetProperty(value, nameof(ObsoleteShowLocalizationSettingsBanderol));
        }

        public string ShowLocalizationSettingsBanderol
        {
            get => GetProperty<string>(nameof(ShowLocalizationSettingsBanderol));
            set => SetProperty(value, nameof(ShowLocalizationSettingsBanderol));
        }

        /// <summary>
        /// Unlike most entries, this one is stored under the same key name as its property and has
        /// an enum type rather than string.
        /// </summary>
        public ApplicationTheme DocumentTheme
        {
            get => GetProperty<ApplicationTheme>(nameof(DocumentTheme));
            set => SetProperty(value, nameof(DocumentTheme));
        }

        public string ShowFocusCell
        {
            get => GetProperty<string>(nameof(ShowFocusCell));
            set => SetProperty(value, nameof(ShowFocusCell));
        }

        public string FocusCellColor
        {
            get => GetProperty<string>(nameof(FocusCellColor));
            set => SetProperty(value, nameof(FocusCellColor));
        }

        public string FindAndReplace
        {
            get => GetProperty<string>(nameof(FindAndReplace));
            set => SetProperty(value, nameof(FindAndReplace));
        }

        public string ScaleContentToLocalePaper
        {
            get => GetProperty<string>(nameof(ScaleContentToLocalePaper));
            set => SetProperty(value, nameof(ScaleContentToLocalePaper));
        }

        public string ErrorChecking
        {
            get => GetProperty<string>(nameof(ErrorChecking));
            set => SetProperty(value, nameof(ErrorChecking));
        }

        public string KeepDatesBetweenWorkbooks
        {
            get => GetProperty<string>(nameof(KeepDatesBetweenWorkbooks));
            set => SetProperty(value, nameof(KeepDatesBetweenWorkbooks));
        }

        /// <summary>
        /// The only bool setting. When nothing is stored it reads false through GetDefaultValue.
        /// </summary>
        public bool IsFormulaBoxExpanded
        {
            get => GetProperty<bool>(nameof(IsFormulaBoxExpanded));
            set => SetProperty(value, nameof(IsFormulaBoxExpanded));
        }

        /// <summary>
        /// Falls back to default(T) for any name not in defaultValues. As that map is only read in
        /// this class, unset values come back as null for strings and byte arrays, false for the
        /// bool, and the zero value for the theme enum.
        /// </summary>
        protected override T GetDefaultValue<T>(string propertyName)
        {
            if (defaultValues.TryGetValue(propertyName, out object obj))
            {
                return (T)obj;
            }

            return default(T);
        }

        /// <summary>
        /// Returns the dictionary's live Values collection instead of a copy.
        /// </summary>
        protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() => propertyNameToKey.Values;

        /// <summary>
        /// Looks up storage key names, not property names. So "LastUserMargins" counts as declared
        /// because it belongs to the obsolete property.
        /// </summary>
        public static bool DeclaresKey(string keyName) => keyNameToPropertyName.ContainsKey(keyName);

        /// <summary>
        /// Throws KeyNotFoundException for an undeclared key, so callers check DeclaresKey first,
        /// as the notification filter does.
        /// </summary>
        public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

        /// <summary>
        /// Maps a property name to its prebuilt Key and throws for names missing from
        /// propertyNameToKey.
        /// </summary>
        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) => propertyNameToKey[propertyName];
    }
}
