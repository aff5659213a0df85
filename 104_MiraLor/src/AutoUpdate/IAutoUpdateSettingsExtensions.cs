/*
 * Implements IAutoUpdateSettings as a local-storage settings object and adds extension methods
 * that read, write and watch it through an ISettingsRepository. A private implementation maps each
 * property name to a storage key in one category and back, and answers the base class's requests
 * for default values. Every extension method hands the same shared factory to the repository,
 * which creates the implementation through it. Change notifications arrive as key names and are
 * turned back into property names before they reach the caller.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System.Collections.Generic;
using System.Linq;
using LocalStorageSettings = QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.AutoUpdate
{
    public static class IAutoUpdateSettingsExtensions
    {
        #region Impl

        /// <summary>
        /// Lets the repository create new settings objects without seeing the private
        /// implementation type.
        /// </summary>
        class IAutoUpdateSettingsFactoryImpl : ISettingsFactory<IAutoUpdateSettings>
        {
            public IAutoUpdateSettings CreateSettings() => new IAutoUpdateSettingsImpl();
        }
        /// <summary>
        /// Each property reads and writes through the base class by property name, and GetKey turns
        /// that name into the stored Key, so the property list and both dictionaries below must
        /// cover the same 21 names.
        /// </summary>
        class IAutoUpdateSettingsImpl : LocalStorageSettings.Settings, IAutoUpdateSettings
        {
            #region KeyNames

            /// <summary>
            /// Static initializers run in textual order, so this must stay above propertyNameToKey;
            /// placed below it, CreateNewKey would build every key with a null category.
            /// </summary>
            public static string CategoryName = "MiraLor.AutoUpdate.IAutoUpdateSettings";

            /// <summary>
            /// Only properties listed here get a non-zero default. The rest return default(T):
            /// false, 0, DateTime.MinValue, null, or AutoUpdateType.Automatic.
            /// </summary>
            static Dictionary<string, object> defaultValues = new Dictionary<string, object>()
            {
                { nameof(CheckForUpdate), true },
            };

            /// <summary>
            /// Keys are built from string literals, not nameof, so renaming a C# property changes
            /// only the left side and values already stored stay readable; the obsolete byte-array
            /// property keeps the older key and the string property uses the newer one.
            /// </summary>
            static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                { nameof(CheckForUpdate), CreateNewKey("CheckForUpdate") },
                { nameof(LastCheckTime), CreateNewKey("LastCheckTime") },
                { nameof(SkipThisVersion), CreateNewKey("SkipThisVersion") },
                { nameof(DidRunOnce), CreateNewKey("DidRunOnce") },
                { nameof(ShowDiagnosticWindow), CreateNewKey("ShowDiagnosticWindow") },
                { nameof(LastProfileUpdate), CreateNewKey("LastProfileUpdate") },
                { nameof(DownloadedUpdate), CreateNewKey("DownloadedUpdate") },
                { nameof(DownloadedVersion), CreateNewKey("DownloadedVersion") },
                { nameof(ApplicationClosingProcessId), CreateNewKey("ApplicationClosingProcessId") },
                { nameof(ObsoleteLatestSilentUpdateInfo), CreateNewKey("LatestSilentUpdateInfo") },
                { nameof(LatestSilentUpdateInfo), CreateNewKey("LatestSilentUpdateInfo2") },
                { nameof(LastCheckForUpdateUtc), CreateNewKey("LastCheckForUpdateUtc") },
                { nameof(LastInstallTime), CreateNewKey("LastInstallTime") },
                { nameof(AutomaticUpdateFailuresCount), CreateNewKey("AutomaticUpdateFailuresCount") },
                { nameof(IsManualUpdateForced), CreateNewKey("IsManualUpdateForced") },
                { nameof(PendingAutomaticUpdate), CreateNewKey("PendingAutomaticUpdate") },
                { nameof(PendingUpdateVersion), CreateNewKey("PendingUpdateVersion") },
                { nameof(InstallingVersion), CreateNewKey("InstallingVersion") },
                { nameof(VersionBeforeUpdate), CreateNewKey("VersionBeforeUpdate") },
                { nameof(StartSynchronizerOnNextLaunch), CreateNewKey("StartSynchronizerOnNextLaunch") },
                { nameof(AutoInstallUpdatesType), CreateNewKey("AutoInstallUpdatesType") },
            };

            /// <summary>
            /// Inverse of propertyNameToKey, used only to turn key names from change notifications
            /// back into property names; a key added there without a matching entry here makes
            /// GetPropertyName throw.
            /// </summary>
            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>()
            {
                { "CheckForUpdate", nameof(CheckForUpdate) },
                { "LastCheckTime", nameof(LastCheckTime) },
                { "SkipThisVersion", nameof(SkipThisVersion) },
                { "DidRunOnce", nameof(DidRunOnce) },
                { "ShowDiagnosticWindow", nameof(ShowDiagnosticWindow) },
                { "LastProfileUpdate", nameof(LastProfileUpdate) },
                { "DownloadedUpdate", nameof(DownloadedUpdate) },
                { "DownloadedVersion", nameof(DownloadedVersion) },
                { "ApplicationClosingProcessId", nameof(ApplicationClosingProcessId) },
                { "LatestSilentUpdateInfo", nameof(ObsoleteLatestSilentUpdateInfo) },
                { "LatestSilentUpdateInfo2", nameof(LatestSilentUpdateInfo) },
                { "LastCheckForUpdateUtc", nameof(LastCheckForUpdateUtc) },
                { "LastInstallTime", nameof(LastInstallTime) },
                { "AutomaticUpdateFailuresCount", nameof(AutomaticUpdateFailuresCount) },
                { "IsManualUpdateForced", nameof(IsManualUpdateForced) },
                { "PendingAutomaticUpdate", nameof(PendingAutomaticUpdate) },
                { "PendingUpdateVersion", nameof(PendingUpdateVersion) },
                { "InstallingVersion", nameof(InstallingVersion) },
                { "VersionBeforeUpdate", nameof(VersionBeforeUpdate) },
                { "StartSynchronizerOnNextLaunch", nameof(StartSynchronizerOnNextLaunch) },
                { "AutoInstallUpdatesType", nameof(AutoInstallUpdatesType) },
            };

            /// <summary>
            /// Every key shares CategoryName, which is also the category SubscribeForNotifications
            /// listens to.
            /// </summary>
            static Key CreateNewKey(string name) => new Key(name, CategoryName);
            #endregion

            #region IAutoUpdateSettings implementation

            /// <summary>
            /// GetProperty and SetProperty get the nameof string, which GetKey then looks up in
            /// propertyNameToKey.
            /// </summary>
            public bool CheckForUpdate { get => GetProperty<bool>(nameof(CheckForUpdate)); set => SetProperty(value, nameof(CheckForUpdate)); }

            public System.DateTime LastCheckTime { get => GetProperty<System.DateTime>(nameof(LastCheckTime)); set => SetProperty(value, nameof(LastCheckTime)); }

            public string SkipThisVersion { get => GetProperty<string>(nameof(SkipThisVersion)); set => SetProperty(value, nameof(SkipThisVersion)); }

            public bool DidRunOnce { get => GetProperty<bool>(nameof(DidRunOnce)); set => SetProperty(value, nameof(DidRunOnce)); }

            public bool ShowDiagnosticWindow { get => GetProperty<bool>(nameof(ShowDiagnosticWindow)); set => SetProperty(value, nameof(ShowDiagnosticWindow)); }

            public System.DateTime LastProfileUpdate { get => GetProperty<System.DateTime>(nameof(LastProfileUpdate)); set => SetProperty(value, nameof(LastProfileUpdate)); }

            public string DownloadedUpdate { get => GetProperty<string>(nameof(DownloadedUpdate)); set => SetProperty(value, nameof(DownloadedUpdate)); }

            public string DownloadedVersion { get => GetProperty<string>(nameof(DownloadedVersion)); set => SetProperty(value, nameof(DownloadedVersion)); }

            public int ApplicationClosingProcessId { get => GetProperty<int>(nameof(ApplicationClosingProcessId)); set => SetProperty(value, nameof(ApplicationClosingProcessId)); }

            public byte[] ObsoleteLatestSilentUpdateInfo { get => GetProperty<byte[]>(nameof(ObsoleteLatestSilentUpdateInfo)); set => SetProperty(value, nameof(ObsoleteLatestSilentUpdateInfo)); }

            public string LatestSilentUpdateInfo { get => GetProperty<string>(nameof(LatestSilentUpdateInfo)); set => SetProperty(value, nameof(LatestSilentUpdateInfo)); }

            public System.DateTime LastCheckForUpdateUtc { get => GetProperty<System.DateTime>(nameof(LastCheckForUpdateUtc)); set => SetProperty(value, nameof(LastCheckForUpdateUtc)); }

            public System.DateTime LastInstallTime { get => GetProperty<System.DateTime>(nameof(LastInstallTime)); set => SetProperty(value, nameof(LastInstallTime)); }

            /// <summary>
            /// GetDefaultValue gives 0 for this count because it has no entry in defaultValues.
            /// </summary>
            public uint AutomaticUpdateFailuresCount { get => GetProperty<uint>(nameof(AutomaticUpdateFailuresCount)); set => SetProperty(value, nameof(AutomaticUpdateFailuresCount)); }

            public bool IsManualUpdateForced { get => GetProperty<bool>(nameof(IsManualUpdateForced)); set => SetProperty(value, nameof(IsManualUpdateForced)); }

            public bool PendingAutomaticUpdate { get => GetProperty<bool>(nameof(PendingAutomaticUpdate)); set => SetProperty(value, nameof(PendingAutomaticUpdate)); }

            public string PendingUpdateVersion { get => GetProperty<string>(nameof(PendingUpdateVersion)); set => SetProperty(value, nameof(PendingUpdateVersion)); }

            public string InstallingVersion { get => GetProperty<string>(nameof(InstallingVersion)); set => SetProperty(value, nameof(InstallingVersion)); }

            public string VersionBeforeUpdate { get => GetProperty<string>(nameof(VersionBeforeUpdate)); set => SetProperty(value, nameof(VersionBeforeUpdate)); }

            public bool StartSynchronizerOnNextLaunch { get => GetProperty<bool>(nameof(StartSynchronizerOnNextLaunch)); set => SetProperty(value, nameof(StartSynchronizerOnNextLaunch)); }

            public AutoUpdateType AutoInstallUpdatesType { get => GetProperty<AutoUpdateType>(nameof(AutoInstallUpdatesType)); set => SetProperty(value, nameof(AutoInstallUpdatesType)); }
            #endregion

            /// <summary>
            /// Looks the name up in defaultValues and unboxes on a hit: for CheckForUpdate with T =
            /// bool, the boxed true comes back as true. The cast throws InvalidCastException if an
            /// entry's boxed type differs from T, so a new default must use the property's exact
            /// type, for example 0u rather than 0 for a uint.
            /// </summary>
            protected override T GetDefaultValue<T>(string propertyName) =>
                defaultValues.TryGetValue(propertyName, out var value) ?
                (T)value :
                default;

            /// <summary>
            /// Returns all 21 keys of this category; a Dictionary value collection already
            /// implements IReadOnlyCollection, so nothing is copied.
            /// </summary>
            protected override IReadOnlyCollection<Key> GetKeys() => propertyNameToKey.Values;

            /// <summary>
            /// The indexer throws KeyNotFoundException for an unmapped key name. Example:
            /// "LatestSilentUpdateInfo2" gives LatestSilentUpdateInfo, while
            /// "LatestSilentUpdateInfo" gives ObsoleteLatestSilentUpdateInfo.
            /// </summary>
            public static string GetPropertyName(string keyName) => keyNameToPropertyName[keyName];

            /// <summary>
            /// Throws KeyNotFoundException for a property name missing from propertyNameToKey.
            /// </summary>
            protected override Key GetKey(string propertyName) => propertyNameToKey[propertyName];
        }

        #endregion
        /// <summary>
        /// The as cast returns null rather than throwing when the loaded object is not a T; because
        /// the implementation class is private, objects built by settingsFactory can only match T =
        /// IAutoUpdateSettings.
        /// </summary>
        public static T Read<T>(this LocalStorageSettings.ISettingsRepository repository) where T: class, IAutoUpdateSettings =>
            repository.Load(settingsFactory) as T;

        /// <summary>
        /// Same as the overload above, with the DataLoadingMode passed on to Load.
        /// </summary>
        public static T Read<T>(this LocalStorageSettings.ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IAutoUpdateSettings =>
            repository.Load(settingsFactory, dataLoadingMode) as T;


        /// <summary>
        /// Listens only to this category, and T only constrains the call. Select is lazy, so key
        /// names become property names as the action enumerates them, and an unknown key name
        /// throws at that point, inside the action. The IDisposable comes straight from the
        /// repository.
        /// </summary>
        public static System.IDisposable SubscribeForNotifications<T>(this LocalStorageSettings.ISettingsRepository repository, System.Action<System.Collections.Generic.IEnumerable<string>> action, System.Threading.SynchronizationContext? observeOnSynchronizationContext = null) 
            where T : class, IAutoUpdateSettings =>
            repository.SubscribeForValueChanges(IAutoUpdateSettingsImpl.CategoryName, changedKeyNames =>
                action(changedKeyNames.Select(keyName => IAutoUpdateSettingsImpl.GetPropertyName(keyName))), observeOnSynchronizationContext);


        /// <summary>
        /// One shared factory passed by every Read and Write method, so all of them work with the
        /// same implementation type.
        /// </summary>
        static ISettingsFactory<IAutoUpdateSettings> settingsFactory = new IAutoUpdateSettingsFactoryImpl();

        /// <summary>
        /// Hands an existing settings object to the repository's Store together with the factory.
        /// </summary>
        public static void Write(this ISettingsRepository repository, IAutoUpdateSettings settings) =>
            repository.Store(settings, settingsFactory);

        /// <summary>
        /// The action gets the settings to change; loading and storing happen inside the
        /// repository's LoadAndStore, using the given DataLoadingMode.
        /// </summary>
        public static void Write(this ISettingsRepository repository, System.Action<IAutoUpdateSettings> action, DataLoadingMode dataLoadingMode) =>
            repository.LoadAndStore(action, settingsFactory, dataLoadingMode);
        
        /// <summary>
        /// Same as the overload above, without a loading mode.
        /// </summary>
        public static void Write(this ISettingsRepository repository, System.Action<IAutoUpdateSettings> action) =>
            repository.LoadAndStore(action, settingsFactory);

        /// <summary>
        /// Routes the action through LoadAndStoreAtomic instead of LoadAndStore; the atomic
        /// behavior belongs to the repository.
        /// </summary>
        public static void ReadWriteAtomic(this LocalStorageSettings.ISettingsRepository repository, System.Action<IAutoUpdateSettings> action) =>
            repository.LoadAndStoreAtomic(action, settingsFactory);
    }
}
