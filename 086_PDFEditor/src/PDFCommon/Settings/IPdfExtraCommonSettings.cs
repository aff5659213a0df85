using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace PDFCommon.Settings
{
    /// <summary>
    /// Settings that the PDF editor and its update service share: when the editor was last closed.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("IPdfExtraCommonSettings")]
    public interface IPdfExtraCommonSettings : ISettings
    {
        DateTime LastClosed { get; set; }
    }
}
