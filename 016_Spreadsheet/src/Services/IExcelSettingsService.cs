using System;
using QuareFen.Wpf.Themes;

namespace Spreadsheet.Services
{
    /// <summary>
    /// The spreadsheet's user preferences as settings objects (ExcelSettingsService keeps them in the application
    /// settings repository); a value that was never stored reads as null.
    /// </summary>
    public interface IExcelSettingsService
    {
        MarginSettings LastUserMargins { get; set; }

        PrintScaleSettings LastUserPrintScaling { get; set; }

        PageSettings LastUserPageSettings { get; set; }

        EnterKeyDirectionSetting KeyEnterDirection { get; set; }

        CanInsertPasteCellsSetting InsertPasteSettings { get; set; }

        AutoCompleteSettings AutoComplete { get; set; }

        UseLocalizedFunctionsSettings UseLocalizedFunctions { get; set; }

        /// <summary>
        /// Raised on the UI thread after <see cref="DocumentTheme"/> changed in the repository.
        /// </summary>
        event EventHandler<EventArgs> DocumentThemeChanged;

        ApplicationTheme DocumentTheme { get; set; }

        ShowLocalizationSettingsBanderolSettings ShowLocalizationSettingsBanderol { get; set; }

        ShowFocusCellSettings ShowFocusCell { get; set; }

        FocusCellColorSettings FocusCellColor { get; set; }

        FindAndReplaceSettings FindAndReplace { get; set; }

        ScaleContentToLocalePaperSettings ScaleContentToLocalePaper { get; set; }

        ErrorCheckingSettings ErrorChecking { get; set; }

        KeepDatesBetweenWorkbooksSettings KeepDatesBetweenWorkbooks { get; set; }

        bool IsFormulaBoxExpanded { get; set; }
    }
}
