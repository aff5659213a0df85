using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Wpf.Themes;

namespace Spreadsheet.Settings
{
    /// <summary>
    /// The spreadsheet's stored user settings ("SheetsApplicationSettings"); the repository extension methods in
    /// IApplicationSettingsExtensions read and write them. Most values are JSON strings that ExcelSettingsService
    /// turns into its settings objects; each Obsolete* value is the older binary form that a migration moves on.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("SheetsApplicationSettings")]
    public interface IApplicationSettings : ISettings
    {
        string ShowClipboardCopyType { get; set; }

        byte[] ObsoleteLastUserMargins { get; set; }

        string LastUserMargins { get; set; }

        byte[] ObsoleteLastUserPrintScaling { get; set; }

        string LastUserPrintScaling { get; set; }

        byte[] ObsoleteLastUserPageSettings { get; set; }

        string LastUserPageSettings { get; set; }

        byte[] ObsoleteKeyEnterDirection { get; set; }

        string KeyEnterDirection { get; set; }

        byte[] ObsoleteInsertPasteSettings { get; set; }

        string InsertPasteSettings { get; set; }

        byte[] ObsoleteAutoComplete { get; set; }

        string AutoComplete { get; set; }

        byte[] ObsoleteUseLocalizedFunctions { get; set; }

        string UseLocalizedFunctions { get; set; }

        byte[] ObsoleteShowLocalizationSettingsBanderol { get; set; }

        string ShowLocalizationSettingsBanderol { get; set; }

        ApplicationTheme DocumentTheme { get; set; }

        string ShowFocusCell { get; set; }

        string FocusCellColor { get; set; }

        string FindAndReplace { get; set; }

        string ScaleContentToLocalePaper { get; set; }

        string ErrorChecking { get; set; }

        string KeepDatesBetweenWorkbooks { get; set; }

        bool IsFormulaBoxExpanded { get; set; }
    }
}
