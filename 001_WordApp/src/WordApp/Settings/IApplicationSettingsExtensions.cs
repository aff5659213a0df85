using System.Collections.Generic;
using QuareFen.Configuration.LocalStorageSettings;

namespace WordApp.Settings;

public static class IApplicationSettingsExtensions
{
    private sealed class IApplicationSettingsFactoryImpl : ISettingsFactory<IApplicationSettings>
    {
        public IApplicationSettings CreateSettings() => new IApplicationSettingsImpl();
    }

    private static readonly ISettingsFactory<IApplicationSettings> settingsFactory = new IApplicationSettingsFactoryImpl();

    public static T Read<T>(this ISettingsRepository repository) where T : class, IApplicationSettings => repository.Load<IApplicationSettings>(settingsFactory) as T;

    public static void Write(this ISettingsRepository repository, IApplicationSettings settings) => repository.Store<IApplicationSettings>(settings, settingsFactory);

    /// <summary>
    /// Each property reads and writes through the storage key looked up by its own name. The binary dialog proofing
    /// options keep the unsuffixed key; their JSON form is stored under the key ending in "2".
    /// </summary>
    private sealed class IApplicationSettingsImpl : QuareFen.Configuration.LocalStorageSettings.Settings, IApplicationSettings
    {
        public static string CategoryName = "DocumentsApplicationSettings";

        private static readonly Dictionary<string, QuareFen.LocalStorage.Key> propertyNameToKey = new Dictionary<string, QuareFen.LocalStorage.Key>
        {
            { "CustomCaptionLabels", CreateNewKey("CustomCaptionLabels") },
            { "LastUsedCaptionNumberFormats", CreateNewKey("LastUsedCaptionNumberFormats") },
            { "ObsoleteDialogProofOptionsSettings", CreateNewKey("DialogProofOptionsSettings") },
            { "DialogProofOptionsSettings", CreateNewKey("DialogProofOptionsSettings2") }
        };

        private static QuareFen.LocalStorage.Key CreateNewKey(string name) =>
            new(name, CategoryName);

        public string CustomCaptionLabels
        {
            get => GetProperty<string>(nameof(CustomCaptionLabels));
            set => SetProperty(value, nameof(CustomCaptionLabels));
        }

        public string LastUsedCaptionNumberFormats
        {
            get => GetProperty<string>(nameof(LastUsedCaptionNumberFormats));
            set => SetProperty(value, nameof(LastUsedCaptionNumberFormats));
        }

        public byte[] ObsoleteDialogProofOptionsSettings
        {
            get => GetProperty<byte[]>(nameof(ObsoleteDialogProofOptionsSettings));
            set => SetProperty(value, nameof(ObsoleteDialogProofOptionsSettings));
        }

        public string DialogProofOptionsSettings
        {
            get => GetProperty<string>(nameof(DialogProofOptionsSettings));
            set => SetProperty(value, nameof(DialogProofOptionsSettings));
        }

        /// <summary>
        /// No defaults are registered: every value reads null until stored.
        /// </summary>
        protected override T GetDefaultValue<T>(string propertyName) => default(T);

        protected override IReadOnlyCollection<QuareFen.LocalStorage.Key> GetKeys() => propertyNameToKey.Values;

        protected override QuareFen.LocalStorage.Key GetKey(string propertyName) => propertyNameToKey[propertyName];
    }
}
