/*
 * Exposes static RoutedCommand properties on the partial ExcelCommands class, each obtained by
 * passing a string key to EnsureCommand. Every getter is expression-bodied, so EnsureCommand runs
 * on each read rather than once when the type initializes, and any reuse of one command instance
 * across reads depends entirely on what EnsureCommand does with the key. In every property here
 * the key string is spelled exactly like the property name. The commands hold no Execute or
 * CanExecute logic; WPF resolves those by routing from the command target up the element tree to a
 * matching CommandBinding.
 */
using System.Windows.Input;
using MiraLor.ResourceManagement;


namespace ExcelApp
{
    public partial class ExcelCommands: OfficeCommandsBase
    {
    /// <summary>
    /// Each property returns whatever EnsureCommand yields for its literal key, so the string, not
    /// the property name, is what identifies the command; renaming a property without changing its
    /// literal would split the two apart.
    /// </summary>
    public static RoutedCommand DateNextMonthFilter => EnsureCommand("DateNextMonthFilter");
    public static RoutedCommand DateNextQuarterFilter => EnsureCommand("DateNextQuarterFilter");
    public static RoutedCommand DateNextWeekFilter => EnsureCommand("DateNextWeekFilter");
    public static RoutedCommand DateNextYearFilter => EnsureCommand("DateNextYearFilter");
    public static RoutedCommand DateThisMonthFilter => EnsureCommand("DateThisMonthFilter");
    public static RoutedCommand DateThisQuarterFilter => EnsureCommand("DateThisQuarterFilter");
    public static RoutedCommand DateThisWeekFilter => EnsureCommand("DateThisWeekFilter");
    public static RoutedCommand DateThisYearFilter => EnsureCommand("DateThisYearFilter");
    public static RoutedCommand DateTodayFilter => EnsureCommand("DateTodayFilter");
    public static RoutedCommand DateTomorrowFilter => EnsureCommand("DateTomorrowFilter");
    public static RoutedCommand DateYearToDateFilter => EnsureCommand("DateYearToDateFilter");
    public static RoutedCommand DateYesterdayFilter => EnsureCommand("DateYesterdayFilter");
    public static RoutedCommand DateAllDatesInPeriodFilter => EnsureCommand("DateAllDatesInPeriodFilter");
    /// <summary>
    /// The twelve month keys are declared alphabetically by abbreviation rather than in calendar
    /// order, with Sep placed after the quarter keys; declaration order has no effect because each
    /// getter evaluates independently.
    /// </summary>
    public static RoutedCommand DateAprFilter => EnsureCommand("DateAprFilter");
    public static RoutedCommand DateAugFilter => EnsureCommand("DateAugFilter");
    public static RoutedCommand DateDecFilter => EnsureCommand("DateDecFilter");
    public static RoutedCommand DateFebFilter => EnsureCommand("DateFebFilter");
    public static RoutedCommand DateJanFilter => EnsureCommand("DateJanFilter");
    public static RoutedCommand DateJulFilter => EnsureCommand("DateJulFilter");
    public static RoutedCommand DateJunFilter => EnsureCommand("DateJunFilter");
    public static RoutedCommand DateMarFilter => EnsureCommand("DateMarFilter");
    public static RoutedCommand DateMayFilter => EnsureCommand("DateMayFilter");
    public static RoutedCommand DateNovFilter => EnsureCommand("DateNovFilter");
    public static RoutedCommand DateOctFilter => EnsureCommand("DateOctFilter");
    /// <summary>
    /// Q1 through Q4 are four separate keys, so a handler bound to one quarter command does not
    /// receive invocations of the others.
    /// </summary>
    public static RoutedCommand DateQ1Filter => EnsureCommand("DateQ1Filter");
    public static RoutedCommand DateQ2Filter => EnsureCommand("DateQ2Filter");
    public static RoutedCommand DateQ3Filter => EnsureCommand("DateQ3Filter");
    public static RoutedCommand DateQ4Filter => EnsureCommand("DateQ4Filter");
    public static RoutedCommand DateSepFilter => EnsureCommand("DateSepFilter");
    /// <summary>
    /// ChangePicture follows the same key pattern as its neighbours; where a property sits in this
    /// file does not affect which command EnsureCommand returns for it.
    /// </summary>
    public static RoutedCommand ChangePicture => EnsureCommand("ChangePicture");
    public static RoutedCommand DateCustomFilter => EnsureCommand("DateCustomFilter");
    public static RoutedCommand ReapplyFilter => EnsureCommand("ReapplyFilter");
    /// <summary>
    /// The four sort keys are distinct strings, so ascending and descending, numeric and date
    /// variants each route to their own CommandBinding.
    /// </summary>
    public static RoutedCommand SortLargeSmall => EnsureCommand("SortLargeSmall");
    public static RoutedCommand SortNewOld => EnsureCommand("SortNewOld");
    public static RoutedCommand SortOldNew => EnsureCommand("SortOldNew");
    public static RoutedCommand SortSmallLarge => EnsureCommand("SortSmallLarge");
    public static RoutedCommand InsertShape => EnsureCommand("InsertShape");
    public static RoutedCommand FormatShapeSideBar => EnsureCommand("FormatShapeSideBar");
    public static RoutedCommand InsertTextBox => EnsureCommand("InsertTextBox");
    public static RoutedCommand PasteKeepSrcWidth => EnsureCommand("PasteKeepSrcWidth");
    public static RoutedCommand Thickness => EnsureCommand("Thickness");
    public static RoutedCommand InsertHeaderFooter => EnsureCommand("InsertHeaderFooter");
    /// <summary>
    /// The pivot table commands begin here; like the rest, each is requested by its own name on
    /// every property read.
    /// </summary>
    public static RoutedCommand InsertPivotTable => EnsureCommand("InsertPivotTable");
    public static RoutedCommand ShowPivotTableSidebar => EnsureCommand("ShowPivotTableSidebar");
    public static RoutedCommand RefreshPivotTable => EnsureCommand("RefreshPivotTable");
    public static RoutedCommand RemoveSelectedPivotField => EnsureCommand("RemoveSelectedPivotField");
    public static RoutedCommand SelectedPivotFieldSettings => EnsureCommand("SelectedPivotFieldSettings");
    public static RoutedCommand MoreSummarizingOptions => EnsureCommand("MoreSummarizingOptions");
    /// <summary>
    /// The key literals repeat the property spelling letter for letter, so anything that looks
    /// these commands up by string must use that same spelling.
    /// </summary>
    public static RoutedCommand SumbarizePivotValueField => EnsureCommand("SumbarizePivotValueField");
    public static RoutedCommand SumbarizePivotValueFieldByAverage => EnsureCommand("SumbarizePivotValueFieldByAverage");
    public static RoutedCommand SumbarizePivotValueFieldByCount => EnsureCommand("SumbarizePivotValueFieldByCount");
    public static RoutedCommand SumbarizePivotValueFieldByMax => EnsureCommand("SumbarizePivotValueFieldByMax");
    public static RoutedCommand SumbarizePivotValueFieldByMin => EnsureCommand("SumbarizePivotValueFieldByMin");
    public static RoutedCommand SumbarizePivotValueFieldByProduct => EnsureCommand("SumbarizePivotValueFieldByProduct");
    public static RoutedCommand SumbarizePivotValueFieldBySum => EnsureCommand("SumbarizePivotValueFieldBySum");
    /// <summary>
    /// Several keys in this group differ only in word order or wording, such as
    /// PivotTableAllGrandTotals and PivotTableGrandTotals, or PivotTableNoSubtotals and
    /// PivotTableSubtotalsNone; because the strings differ they are separate keys, and binding a
    /// handler to one does not cover the other.
    /// </summary>
    public static RoutedCommand PivotTableAllGrandTotals => EnsureCommand("PivotTableAllGrandTotals");
    public static RoutedCommand PivotTableAllSubtotalsInBottom => EnsureCommand("PivotTableAllSubtotalsInBottom");
    public static RoutedCommand PivotTableAllSubtotalsInTop => EnsureCommand("PivotTableAllSubtotalsInTop");
    public static RoutedCommand PivotTableGrandTotalsForColumns => EnsureCommand("PivotTableGrandTotalsForColumns");
    public static RoutedCommand PivotTableGrandTotalsForRows => EnsureCommand("PivotTableGrandTotalsForRows");
    public static RoutedCommand PivotTableNoGrandTotals => EnsureCommand("PivotTableNoGrandTotals");
    public static RoutedCommand PivotTableNoSubtotals => EnsureCommand("PivotTableNoSubtotals");
    public static RoutedCommand PivotTableSubtotalsNone => EnsureCommand("PivotTableSubtotalsNone");
    public static RoutedCommand PivotTableGrandTotals => EnsureCommand("PivotTableGrandTotals");
    /// <summary>
    /// PivotTableGrandTotalsColumns and PivotTableGrandTotalsForColumns are likewise two keys, as
    /// are the Rows pair, so each needs its own CommandBinding to be handled.
    /// </summary>
    public static RoutedCommand PivotTableGrandTotalsColumns => EnsureCommand("PivotTableGrandTotalsColumns");
    public static RoutedCommand PivotTableGrandTotalsNone => EnsureCommand("PivotTableGrandTotalsNone");
    public static RoutedCommand PivotTableGrandTotalsRows => EnsureCommand("PivotTableGrandTotalsRows");
    public static RoutedCommand PivotTableSubtotalsBottom => EnsureCommand("PivotTableSubtotalsBottom");
    public static RoutedCommand PivotTableSubtotalsTop => EnsureCommand("PivotTableSubtotalsTop");
    public static RoutedCommand ClearPivotTable => EnsureCommand("ClearPivotTable");
    public static RoutedCommand ImportTextData => EnsureCommand("ImportTextData");
    /// <summary>
    /// The macro commands are four independent keys; nothing in these getters ties recording,
    /// replay, stopping or checkpoints together, so any required order among them is left to their
    /// handlers.
    /// </summary>
    public static RoutedCommand RecordMacro => EnsureCommand("RecordMacro");
    public static RoutedCommand ReplayMacro => EnsureCommand("ReplayMacro");
    public static RoutedCommand StopRecordMacro => EnsureCommand("StopRecordMacro");
    public static RoutedCommand MacroDataCheckPoint => EnsureCommand("MacroDataCheckPoint");
    
    /// <summary>
    /// Layout menu, pivot filter and print area commands follow the same pattern, one literal key
    /// per property.
    /// </summary>
    public static RoutedCommand LayoutMenuPageBreaks => EnsureCommand("LayoutMenuPageBreaks");
    public static RoutedCommand PivotFieldClearFilters => EnsureCommand("PivotFieldClearFilters");
    public static RoutedCommand PivotFieldLabelFilters => EnsureCommand("PivotFieldLabelFilters");
    public static RoutedCommand PivotFieldValueFilters => EnsureCommand("PivotFieldValueFilters");
    public static RoutedCommand AddToPrintArea => EnsureCommand("AddToPrintArea");
    public static RoutedCommand ClearPrintArea => EnsureCommand("ClearPrintArea");
    public static RoutedCommand LayoutMenuPrintArea => EnsureCommand("LayoutMenuPrintArea");
    public static RoutedCommand SetPrintArea => EnsureCommand("SetPrintArea");

    /// <summary>
    /// The text orientation keys give each angle and rotation direction, plus the orientation
    /// button, a command of its own.
    /// </summary>
    public static RoutedCommand TextAngleClockwise => EnsureCommand("TextAngleClockwise");
    public static RoutedCommand TextAngleCounterclockwise => EnsureCommand("TextAngleCounterclockwise");
    public static RoutedCommand TextRotateDown => EnsureCommand("TextRotateDown");
    public static RoutedCommand TextRotateUp => EnsureCommand("TextRotateUp");
    public static RoutedCommand TextOrientationButton => EnsureCommand("TextOrientationButton");
    
    /// <summary>
    /// RefreshAllPivotCaches is a different key from RefreshPivotTable above, so the two route
    /// separately.
    /// </summary>
    public static RoutedCommand RefreshAllPivotCaches => EnsureCommand("RefreshAllPivotCaches");
    public static RoutedCommand MenuGridlines => EnsureCommand("MenuGridlines");
    public static RoutedCommand PageBreakPreview => EnsureCommand("PageBreakPreview");
    public static RoutedCommand DefineNamesFromSelection => EnsureCommand("DefineNamesFromSelection");

    /// <summary>
    /// Find is obtained through EnsureCommand with the key "Find", like every other property in
    /// this class.
    /// </summary>
    public static RoutedCommand Find => EnsureCommand("Find");
    public static RoutedCommand RemoveDuplicates => EnsureCommand("RemoveDuplicates");
    public static RoutedCommand PivotFieldGroupBy => EnsureCommand("PivotFieldGroupBy");
    public static RoutedCommand PivotFieldUngroup => EnsureCommand("PivotFieldUngroup");
    public static RoutedCommand ToggleSubscript => EnsureCommand("ToggleSubscript");
    public static RoutedCommand ToggleSuperscript => EnsureCommand("ToggleSuperscript");
    public static RoutedCommand DataRefreshExternalLinks => EnsureCommand("DataRefreshExternalLinks");
    /// <summary>
    /// UndoRedoAll is one key of its own.
    /// </summary>
    public static RoutedCommand UndoRedoAll => EnsureCommand("UndoRedoAll");
    /// <summary>
    /// The four fill directions are four keys; a command target must bind each direction it
    /// supports.
    /// </summary>
    public static RoutedCommand FillDown => EnsureCommand("FillDown");
    public static RoutedCommand FillRight => EnsureCommand("FillRight");
    public static RoutedCommand FillUp => EnsureCommand("FillUp");
    public static RoutedCommand FillLeft => EnsureCommand("FillLeft");

    /// <summary>
    /// The pivot label sort keys are separate from the value sort keys near the end of the file and
    /// from the plain sort keys above, even where the direction words match.
    /// </summary>
    public static RoutedCommand SortPivotFieldLabelsAscending => EnsureCommand("SortPivotFieldLabelsAscending");
    public static RoutedCommand SortPivotFieldLabelsDescending => EnsureCommand("SortPivotFieldLabelsDescending");
    public static RoutedCommand SortPivotFieldLabelsLargeSmall => EnsureCommand("SortPivotFieldLabelsLargeSmall");
    public static RoutedCommand SortPivotFieldLabelsNewOld => EnsureCommand("SortPivotFieldLabelsNewOld");
    public static RoutedCommand SortPivotFieldLabelsOldNew => EnsureCommand("SortPivotFieldLabelsOldNew");
    public static RoutedCommand SortPivotFieldLabelsSmallLarge => EnsureCommand("SortPivotFieldLabelsSmallLarge");
    public static RoutedCommand FillSplitButton => EnsureCommand("FillSplitButton");
    /// <summary>
    /// PutCellColorOnTop and PutCellFontColorOnTop are two keys, as is SortByColor, so color
    /// sorting by fill and by font route to distinct bindings.
    /// </summary>
    public static RoutedCommand PutCellColorOnTop => EnsureCommand("PutCellColorOnTop");
    public static RoutedCommand PutCellFontColorOnTop => EnsureCommand("PutCellFontColorOnTop");
    public static RoutedCommand SortByColor => EnsureCommand("SortByColor");

    /// <summary>
    /// These four commands share nothing but the EnsureCommand pattern; each is fetched by its own
    /// literal on every access.
    /// </summary>
    public static RoutedCommand SwitchLibThemeMode => EnsureCommand("SwitchLibThemeMode");
    public static RoutedCommand FocusCell => EnsureCommand("FocusCell");
    public static RoutedCommand FormatCellsDialog => EnsureCommand("FormatCellsDialog");
    public static RoutedCommand ChangeChartDataRange => EnsureCommand("ChangeChartDataRange");

    /// <summary>
    /// The expand and collapse commands split into entire-field and single-field variants plus
    /// ExpandCollapse and PlusMinusPivotButtons, six keys in all.
    /// </summary>
    public static RoutedCommand CollapseEntireField => EnsureCommand("CollapseEntireField");
    public static RoutedCommand CollapseField => EnsureCommand("CollapseField");
    public static RoutedCommand ExpandCollapse => EnsureCommand("ExpandCollapse");
    public static RoutedCommand ExpandEntireField => EnsureCommand("ExpandEntireField");
    public static RoutedCommand ExpandField => EnsureCommand("ExpandField");
    public static RoutedCommand PlusMinusPivotButtons => EnsureCommand("PlusMinusPivotButtons");
    
    /// <summary>
    /// Each table selection target (entire column, column data, element, row) has its own key.
    /// </summary>
    public static RoutedCommand SelectEntireTableColumn => EnsureCommand("SelectEntireTableColumn");
    public static RoutedCommand SelectTableColumnData => EnsureCommand("SelectTableColumnData");
    public static RoutedCommand SelectTableElement => EnsureCommand("SelectTableElement");
    public static RoutedCommand SelectTableRow => EnsureCommand("SelectTableRow");
    
    /// <summary>
    /// FilterByColor is a different key from the FilterByActiveCellColor and
    /// FilterByActiveCellFontColor commands declared below it.
    /// </summary>
    public static RoutedCommand FilterByColor => EnsureCommand("FilterByColor");
    public static RoutedCommand ShowCommentsSidebar => EnsureCommand("ShowCommentsSidebar");
    
    /// <summary>
    /// The active cell filters cover value, fill color and font color as three keys, followed by
    /// the two pivot value sort directions.
    /// </summary>
    public static RoutedCommand FilterByActiveCellValue => EnsureCommand("FilterByActiveCellValue");
    public static RoutedCommand FilterByActiveCellColor => EnsureCommand("FilterByActiveCellColor");
    public static RoutedCommand FilterByActiveCellFontColor => EnsureCommand("FilterByActiveCellFontColor");
    public static RoutedCommand SortPivotFieldValuesSmallLarge => EnsureCommand("SortPivotFieldValuesSmallLarge");
    public static RoutedCommand SortPivotFieldValuesLargeSmall => EnsureCommand("SortPivotFieldValuesLargeSmall");

    /// <summary>
    /// ApplyCheckBoxFormat ends the list and is built the same way as every property before it.
    /// </summary>
    public static RoutedCommand ApplyCheckBoxFormat => EnsureCommand("ApplyCheckBoxFormat");
    }
}
