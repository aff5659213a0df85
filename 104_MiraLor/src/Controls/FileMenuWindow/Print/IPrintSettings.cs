/*
 * Local settings contract that stores the last used printer name. The attribute asks for generated
 * repository extension methods under the name IPrintSettings.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.FileMenuWindow.Print
{
    [GenerateSettingsRepositoryExtensionMethods("IPrintSettings")]
    internal interface IPrintSettings : ISettings
    {
        string LastUsedPrinterName { get; set; }
    }
}
