using Spreadsheet.ViewModels.FileMenu.SaveAs;
using Spreadsheet.ViewModels.SideBars;
using Spreadsheet.ViewModels.ThreadedComments;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The one holder of the spreadsheet's view models that ViewModelsFactory's static members read: each is created
    /// once and shared; the OrNull members answer null where theirs has not been created yet; Shutdown ends them all.
    /// </summary>
    internal interface IViewModelsFactory
    {
        FormulaBoxViewModel FormulaBoxViewModel { get; }
        FontFormatRibbonViewModel FontFormatViewModel { get; }
        Ribbon.NumberFormatRibbonViewModel NumberFormatRibbonViewModel { get; }
        ExcelViewModel MainModel { get; }
        SheetsViewModel SheetsViewModel { get; }
        SelectionViewModel SelectionViewModel { get; }
        UndoRedoViewModel UndoRedoViewModel { get; }
        ZoomViewModel ZoomViewModel { get; }
        AlignmentFormatRibbonViewModel AlignmentFormatViewModel { get; }
        PatternFormatRibbonViewModel PatternViewModel { get; }
        BordersFormatRibbonViewModel BordersViewModel { get; }
        ProtectionFormatRibbonViewModel ProtectionViewModel { get; }
        DocumentViewModel DocumentViewModel { get; }
        DocumentViewModel DocumentViewModelOrNull { get; }
        GraphicsViewModel GraphicsViewModel { get; }
        RefSelectionViewModel RefSelectionViewModel { get; }
        CellStylesViewModel CellStylesViewModel { get; }
        FormatTableSideBarViewModel FormatTableSideBarViewModel { get; }
        PivotTableSideBarViewModel PivotTableSideBarViewModel { get; }
        ChartTypesViewModel ChartTypesViewModel { get; }
        ChartDataOptionsViewModel ChartDataOptionsViewModel { get; }
        ChartFormatViewModel ChartFormatViewModel { get; }
        ChartFormatViewModel ChartFormatViewModelOrNull { get; }
        PageSetupPropertiesViewModel PageSetupPropertiesViewModel { get; }
        FindAndReplaceDialogViewModel FindAndReplaceViewModel { get; }
        ContextMenuViewModel ConteMenuViewModel { get; }
        ShapeFormatViewModel ShapeFormatViewModel { get; }
        SheetsSaveExtension SaveExtensionViewModel { get; }
        SheetsAuthorProvider SheetsAuthorProvider { get; }
        TestViewModel TestViewModel { get; }
        CollabUndoRedoViewModel CollabUndoRedoViewModel { get; }
        DataValidationsSideBarViewModel DataValidationsSideBarViewModel { get; }

        void Shutdown();
    }
}
