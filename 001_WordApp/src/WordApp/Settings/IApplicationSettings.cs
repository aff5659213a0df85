using QuareFen.Configuration.LocalStorageSettings;

namespace WordApp.Settings
{
    /// <summary>
    /// The word processor's stored user settings ("DocumentsApplicationSettings"), in the form of the spreadsheet's;
    /// the repository extension methods in IApplicationSettingsExtensions read and write them. The values are JSON
    /// strings; ObsoleteDialogProofOptionsSettings is the older binary form that a migration moves on.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("DocumentsApplicationSettings")]
    public interface IApplicationSettings : ISettings
    {
        string CustomCaptionLabels { get; set; }

        string LastUsedCaptionNumberFormats { get; set; }

        byte[] ObsoleteDialogProofOptionsSettings { get; set; }

        string DialogProofOptionsSettings { get; set; }
    }
}
