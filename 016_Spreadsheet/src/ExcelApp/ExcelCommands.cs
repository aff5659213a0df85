/*
 * Passes a fixed list of command ID strings, one per call, to a static helper named
 * EnsureCommandId from a single private static method of the partial ExcelCommands class, which
 * derives from OfficeCommandsBase. The method takes no input and returns nothing. Everything it
 * does happens through those calls, made in source order from top to bottom. Being private, it can
 * only be invoked from code inside ExcelCommands, including its other partial parts. Every ID is a
 * literal written out in full, and numbered series are listed one by one rather than built in a
 * loop, so adding, renaming or removing a command means editing its literal here.
 */
using MiraLor.ResourceManagement;

namespace ExcelApp;

public partial class ExcelCommands : OfficeCommandsBase
{
    /// <summary>
    /// Makes exactly one EnsureCommandId call per literal and has no other logic, so invoking it
    /// again repeats every call; whether a repeat is harmless depends on EnsureCommandId. Because
    /// this method is static, the unqualified EnsureCommandId it calls must be a static member
    /// visible from ExcelCommands, declared either here or in OfficeCommandsBase.
    /// </summary>
    private static void EnsureAutomaticCommands()
    {
        // The blank lines in this method mean nothing to the compiler. They only group the calls
        // for readers, and the order of the calls is the only ordering the code sets.
        EnsureCommandId("InsertPicture");
        EnsureCommandId("InsertChart");
        EnsureCommandId("InsertChartInNewSheet");
        EnsureCommandId("InsertComment");
        EnsureCommandId("InsertHyperlink");
        EnsureCommandId("InsertLineBreak");
        // InserFunction here and InsertFunction further down are two separate literals, so both
        // strings reach EnsureCommandId; deleting either one removes exactly one call and leaves
        // the other in place.
        EnsureCommandId("InserFunction");
        EnsureCommandId("AddName");
        EnsureCommandId("CreateNamesFromSelection");
        EnsureCommandId("NameManager");
        EnsureCommandId("Recalculate");

        // These seven category IDs are separate from the later FinancialFormulas, LogicalFormulas,
        // MathsFormulas, ReferenceFormulas, TextFormulas and DateTimeFormulas calls. Math and
        // MathsFormulas differ by more than the suffix, so a search for one name will not find its
        // counterpart.
        EnsureCommandId("Sum");//formula
        EnsureCommandId("Financial");//formula
        EnsureCommandId("Logical");//formula
        EnsureCommandId("Text");//formula
        EnsureCommandId("DateTime");//formula
        EnsureCommandId("Reference");//formula
        EnsureCommandId("Math");//formula
        EnsureCommandId("EditComment");
        EnsureCommandId("DeleteComment");
        EnsureCommandId("PrevComment");
        EnsureCommandId("NextComment");
        EnsureCommandId("Zoom");
        EnsureCommandId("Freeze");
        EnsureCommandId("Gridlines");
        EnsureCommandId("Headings");
        EnsureCommandId("Underline");
        EnsureCommandId("DoubleUnderline");
        EnsureCommandId("BottomBorder");
        EnsureCommandId("TopBorder");
        EnsureCommandId("LeftBorder");
        EnsureCommandId("RightBorder");
        EnsureCommandId("NoBorder");
        EnsureCommandId("AllBorders");
        EnsureCommandId("ThickBottomBorder");
        EnsureCommandId("TopAndBottomBorder");
        EnsureCommandId("TopAndThickBottomBorder");
        EnsureCommandId("AlignTop");
        EnsureCommandId("AlignVCenter");
        EnsureCommandId("AlignBottom");
        EnsureCommandId("ToggleMergeAndCenter");
        EnsureCommandId("ToggleWrapText");
        EnsureCommandId("AccountingFormatButton");
        EnsureCommandId("PercentageFormatButton");
        EnsureCommandId("PasteButton");
        EnsureCommandId("CutButton");
        EnsureCommandId("CopyButton");
        // Each split-button ID, such as InsertSplitButton, DeleteSplitButton, AutoSumSplitButton
        // or ClearSplitButton, is passed just before the IDs it is grouped with. They are still
        // independent strings, so this order only fixes the sequence of calls.
        EnsureCommandId("InsertSplitButton");
        EnsureCommandId("InsertRows");
        EnsureCommandId("InsertColumns");
        EnsureCommandId("InsertSheet");
        EnsureCommandId("DeleteSplitButton");
        EnsureCommandId("DeleteRows");
        EnsureCommandId("DeleteColumns");
        EnsureCommandId("DeleteSheet");
        EnsureCommandId("AutoFitButton");
        EnsureCommandId("RenameSheet");
        EnsureCommandId("HideRows");
        EnsureCommandId("HideColumns");
        EnsureCommandId("UnHideRows");
        EnsureCommandId("UnHideColumns");
        EnsureCommandId("ConditionalFormatting");
        EnsureCommandId("HighlightCellRulles");
        EnsureCommandId("GreatherThan");
        EnsureCommandId("LessThan");
        EnsureCommandId("Betweeen");
        EnsureCommandId("EqualTo");
        EnsureCommandId("AutoSumSplitButton");
        EnsureCommandId("Average");
        EnsureCommandId("Count");
        EnsureCommandId("Max");
        EnsureCommandId("Min");
        EnsureCommandId("Median");
        EnsureCommandId("ClearSplitButton");
        EnsureCommandId("ClearAll");
        EnsureCommandId("ClearFormats");
        EnsureCommandId("ClearContents");
        EnsureCommandId("ClearHyperlinks");
        EnsureCommandId("ClearDatavalidations");
        EnsureCommandId("Filter");
        EnsureCommandId("Sort");
        EnsureCommandId("Goto");
        EnsureCommandId("ZoomUI");
        EnsureCommandId("FontIncrease");
        EnsureCommandId("FontDecrease");
        EnsureCommandId("OutsideBorders");
        EnsureCommandId("ThickBoxBorders");
        EnsureCommandId("TopBottomAverageRules");
        EnsureCommandId("ClearRulesFromSheet");
        EnsureCommandId("ManageRules");
        EnsureCommandId("CancelEditing");
        EnsureCommandId("CommitEditing");
        EnsureCommandId("InsertFunction");
        EnsureCommandId("CancelOperation");
        EnsureCommandId("FirstSheet");
        EnsureCommandId("PreviousSheet");
        EnsureCommandId("NextSheet");
        EnsureCommandId("LastSheet");
        EnsureCommandId("ZoomIn");
        EnsureCommandId("ColumnWidth");
        EnsureCommandId("RowHeight");
        EnsureCommandId("AddSheet");
        EnsureCommandId("SaveAsicture");
        EnsureCommandId("SaveChartasImage");
        EnsureCommandId("ChangeChartType");
        EnsureCommandId("FormatChart");
        // SaveAsPicture is passed in addition to the SaveAsicture literal a few calls above. The
        // two are distinct strings, and each produces its own EnsureCommandId call.
        EnsureCommandId("SaveAsPicture");
        // These singular IDs (InsertColumn, DeleteColumn, HideColumn, UnHideColumn, HideRow,
        // UnHideRow) are separate calls from the plural forms earlier in the list. Removing a
        // plural literal does not remove its singular partner, and the reverse holds too.
        EnsureCommandId("InsertColumn");
        EnsureCommandId("DeleteColumn");
        EnsureCommandId("HideColumn");
        EnsureCommandId("UnHideColumn");
        EnsureCommandId("HideRow");
        EnsureCommandId("UnHideRow");
        EnsureCommandId("OutlineColor");
        EnsureCommandId("LineStyle");
        EnsureCommandId("LineWeight");
        EnsureCommandId("InsertColumnsLeft");
        EnsureCommandId("InsertColumnsRight");
        EnsureCommandId("InsertRowsAbove");
        EnsureCommandId("InsertRowsBelow");
        EnsureCommandId("InsertCellsDialog");
        // The DataBar series is spelled out as 13 calls, DataBar0 through DataBar12. Extending it
        // to DataBar13 means adding one more literal after DataBar12, because no loop produces
        // these names.
        EnsureCommandId("DataBar0");
        EnsureCommandId("DataBar1");
        EnsureCommandId("DataBar2");
        EnsureCommandId("DataBar3");
        EnsureCommandId("DataBar4");
        EnsureCommandId("DataBar5");
        EnsureCommandId("DataBar6");
        EnsureCommandId("DataBar7");
        EnsureCommandId("DataBar8");
        EnsureCommandId("DataBar9");
        EnsureCommandId("DataBar10");
        EnsureCommandId("DataBar11");
        EnsureCommandId("DataBar12");
        // The ColorScale series has 12 calls, ColorScale0 through ColorScale11, one fewer than the
        // DataBar series above. Each series is indexed on its own, so the two counts are not tied
        // to each other.
        EnsureCommandId("ColorScale0");
        EnsureCommandId("ColorScale1");
        EnsureCommandId("ColorScale2");
        EnsureCommandId("ColorScale3");
        EnsureCommandId("ColorScale4");
        EnsureCommandId("ColorScale5");
        EnsureCommandId("ColorScale6");
        EnsureCommandId("ColorScale7");
        EnsureCommandId("ColorScale8");
        EnsureCommandId("ColorScale9");
        EnsureCommandId("ColorScale10");
        EnsureCommandId("ColorScale11");
        // From here the calls cover sorting and filtering IDs. SortAscending and SortDescending
        // sit next to CustomSort and the comparison filters, but the later SortLargeSmall-style
        // IDs near ReapplyFilter are listed separately.
        EnsureCommandId("SortAscending");
        EnsureCommandId("SortDescending");
        EnsureCommandId("CustomSort");
        EnsureCommandId("ClearFilter");
        EnsureCommandId("NumberFilters");
        EnsureCommandId("TextFilters");
        EnsureCommandId("Filters");
        EnsureCommandId("EqualFilter");
        EnsureCommandId("NotEqualFilter");
        EnsureCommandId("GreaterFilter");
        EnsureCommandId("GreaterOrEqualFilter");
        EnsureCommandId("LessFilter");
        EnsureCommandId("LessOrEqualFilter");
        EnsureCommandId("BetweenFilter");
        EnsureCommandId("Top10Filter");
        EnsureCommandId("AboveAverageFilter");
        EnsureCommandId("BelowAverageFilter");
        EnsureCommandId("CustomFilter");
        EnsureCommandId("CopyHyperlink");
        EnsureCommandId("EditHyperlink");
        EnsureCommandId("RemoveHyperlink");
        EnsureCommandId("ToggleStrikethrough");
        EnsureCommandId("NavigatePageFirst");
        EnsureCommandId("NavigatePagePrev");
        EnsureCommandId("NavigatePageNext");
        EnsureCommandId("NavigatePageLast");
        EnsureCommandId("LayoutMenuPortrait");
        EnsureCommandId("LayoutMenuLandscape");
        EnsureCommandId("LayoutMenuNormal");
        EnsureCommandId("LayoutMenuNarrow");
        EnsureCommandId("LayoutMenuWide");
        EnsureCommandId("PaperSizeLinked");
        // InsertRow and DeleteRow are separate from the plural InsertRows and DeleteRows passed
        // near the top of the method. Both forms get their own call.
        EnsureCommandId("InsertRow");
        EnsureCommandId("DeleteRow");
        EnsureCommandId("DuplicateSheet");
        EnsureCommandId("HideSheet");
        EnsureCommandId("UnHideSheets");
        EnsureCommandId("HideSheets");
        EnsureCommandId("DeleteCellsUp");
        EnsureCommandId("DeleteCellsLeft");
        EnsureCommandId("InsertCellsDown");
        EnsureCommandId("InsertCellsRight");
        EnsureCommandId("InsertCellsBottom");
        EnsureCommandId("DataValidation");
        EnsureCommandId("DataValidations");
        EnsureCommandId("DVCircles");
        EnsureCommandId("ProtectSheet");
        EnsureCommandId("UnProtectSheet");
        EnsureCommandId("ParagraphDecreaseIndent");
        EnsureCommandId("ParagraphIncreaseIndent");
        EnsureCommandId("CommaStyle");
        EnsureCommandId("IncreaseDecimal");
        EnsureCommandId("DecreaseDecimal");
        EnsureCommandId("AutoFitRowHeight");
        EnsureCommandId("AutoFitColumnWidth");
        EnsureCommandId("DefaultWidth");
        EnsureCommandId("LockCell");
        EnsureCommandId("SortAndFilter");
        EnsureCommandId("BeginsWithFilter");
        EnsureCommandId("EndsWithFilter");
        EnsureCommandId("ContainsFilter");
        EnsureCommandId("DoesntContainFilter");
        EnsureCommandId("FormatButton");
        EnsureCommandId("PasteOptions");
        EnsureCommandId("PasteFormulas");
        EnsureCommandId("PasteFormulaAndNumberFormats");
        EnsureCommandId("PasteValues");
        EnsureCommandId("PasteValuesAndNumberFormats");
        EnsureCommandId("PasteFormatting");
        EnsureCommandId("PasteComments");
        EnsureCommandId("PasteSpecial");
        EnsureCommandId("FormatPainter");
        EnsureCommandId("InsertTable");
        EnsureCommandId("FormatTable");
        // btCellStylesRibbonButton and CellStylesRibbonButton, three calls below, are different
        // literals. Each gets its own call, and neither stands in for the other.
        EnsureCommandId("btCellStylesRibbonButton");
        EnsureCommandId("FormatChartSideBar");
        EnsureCommandId("ZoomOut");
        EnsureCommandId("CellStylesRibbonButton");
        EnsureCommandId("ClearComments");
        EnsureCommandId("ChartLayout");
        EnsureCommandId("ChartStyles");
        EnsureCommandId("ChartSwitchRowsColumns");
        EnsureCommandId("ChartAxes");
        EnsureCommandId("ChartAxesPrimaryHorizontal");
        EnsureCommandId("ChartAxesPrimaryVertical");
        EnsureCommandId("ChartMoreOptions");
        EnsureCommandId("ChartTitle");
        EnsureCommandId("ChartTitleNone");
        EnsureCommandId("ChartTitleAbove");
        EnsureCommandId("ChartDatalabels");
        EnsureCommandId("ChartGridlines");
        EnsureCommandId("ChartGridlinesHMajor");
        EnsureCommandId("ChartGridlinesVMajor");
        EnsureCommandId("ChartGridlinesHMinor");
        EnsureCommandId("ChartGridlinesVMinor");
        EnsureCommandId("ChartLegend");
        EnsureCommandId("ChartLegendNone");
        EnsureCommandId("ChartLegendRight");
        EnsureCommandId("ChartLegendTop");
        EnsureCommandId("ChartLegendTopRight");
        EnsureCommandId("ChartLegendLeft");
        EnsureCommandId("ChartLegendBottom");
        EnsureCommandId("PageBreaks");
        EnsureCommandId("PageMargins");
        EnsureCommandId("PageOrientation");
        EnsureCommandId("PageSetup");
        EnsureCommandId("PageSize");
        EnsureCommandId("PrintScaling");
        EnsureCommandId("LayoutMenuMargins");
        EnsureCommandId("LayoutPageMargins");
        // LayoutMenuNarow here and LayoutMenuNarrow in the earlier layout block are distinct
        // strings, so both are passed on.
        EnsureCommandId("LayoutMenuNarow");
        EnsureCommandId("LayoutMenuOrientation");
        EnsureCommandId("LayoutMenuPageSetup");
        EnsureCommandId("LayoutMenuScaling");
        EnsureCommandId("LayoutMenuSize");
        EnsureCommandId("CustomScalingOptions");
        EnsureCommandId("FitColumnsOnOnePage");
        EnsureCommandId("FitOnOnePage");
        EnsureCommandId("FitRowsOnOnePage");
        EnsureCommandId("InsertPageBreaks");
        EnsureCommandId("LastCustomScaling");
        EnsureCommandId("NoPintScaling");
        EnsureCommandId("RemovePageBreaks");
        EnsureCommandId("ResetAllPageBreaks");
        EnsureCommandId("ViewPageBreaks");
        EnsureCommandId("LayoutCustomMargins");
        EnsureCommandId("ModerateMargins");
        EnsureCommandId("NormalMargins");
        EnsureCommandId("WideMargins");
        EnsureCommandId("LayoutMenuModerate");
        EnsureCommandId("LayoutLastUsedMargins");
        EnsureCommandId("CurrentCustomScaling");
        EnsureCommandId("LayoutCustomPaperSize");
        EnsureCommandId("DataGroup");
        EnsureCommandId("DataHideDetail");
        EnsureCommandId("DataShowDetail");
        EnsureCommandId("DataUngroup");
        EnsureCommandId("DataSubtotal");
        EnsureCommandId("ClearRulesFromSelection");
        EnsureCommandId("CustomFormulaRules");
        EnsureCommandId("AutoFillTap");
        EnsureCommandId("RTLSheetOrientation");
        EnsureCommandId("QuickTextToColumns");
        EnsureCommandId("GroupColumns");
        EnsureCommandId("GroupRows");
        EnsureCommandId("UngroupClearOutlines");
        EnsureCommandId("UngroupColumns");
        EnsureCommandId("UngroupRows");
        EnsureCommandId("InsertOnlinePicture");
        EnsureCommandId("InsertCellsBottomPaste");
        EnsureCommandId("InsertCellsRightPaste");
        EnsureCommandId("PrintGridlines");
        EnsureCommandId("PrintHeadings");
        EnsureCommandId("FinancialFormulas");
        EnsureCommandId("LogicalFormulas");
        EnsureCommandId("MathsFormulas");
        EnsureCommandId("ReferenceFormulas");
        EnsureCommandId("TextFormulas");
        EnsureCommandId("DateTimeFormulas");
        // ChangePictureX and the later ChangePicture are two calls, each with its own literal.
        EnsureCommandId("ChangePictureX");
        EnsureCommandId("SaveOriginalPicture");
        EnsureCommandId("DateAfterFilter");
        EnsureCommandId("DateBeforeFilter");
        EnsureCommandId("DateBetweenFilter");
        EnsureCommandId("DateEqualFilter");
        EnsureCommandId("DateFilters");
        EnsureCommandId("DateLastMonthFilter");
        EnsureCommandId("DateLastQuarterFilter");
        EnsureCommandId("DateLastWeekFilter");
        EnsureCommandId("DateLastYearFilter");
        EnsureCommandId("DateNextMonthFilter");
        EnsureCommandId("DateNextQuarterFilter");
        EnsureCommandId("DateNextWeekFilter");
        EnsureCommandId("DateNextYearFilter");
        EnsureCommandId("DateThisMonthFilter");
        EnsureCommandId("DateThisQuarterFilter");
        EnsureCommandId("DateThisWeekFilter");
        EnsureCommandId("DateThisYearFilter");
        EnsureCommandId("DateTodayFilter");
        EnsureCommandId("DateTomorrowFilter");
        EnsureCommandId("DateYearToDateFilter");
        EnsureCommandId("DateYesterdayFilter");
        EnsureCommandId("DateAllDatesInPeriodFilter");
        // These 16 calls run in alphabetical order of the full literal, which places DateQ1Filter
        // through DateQ4Filter between DateOctFilter and DateSepFilter. They are not in calendar
        // order: there are 12 month IDs plus 4 quarter IDs.
        EnsureCommandId("DateAprFilter");
        EnsureCommandId("DateAugFilter");
        EnsureCommandId("DateDecFilter");
        EnsureCommandId("DateFebFilter");
        EnsureCommandId("DateJanFilter");
        EnsureCommandId("DateJulFilter");
        EnsureCommandId("DateJunFilter");
        EnsureCommandId("DateMarFilter");
        EnsureCommandId("DateMayFilter");
        EnsureCommandId("DateNovFilter");
        EnsureCommandId("DateOctFilter");
        EnsureCommandId("DateQ1Filter");
        EnsureCommandId("DateQ2Filter");
        EnsureCommandId("DateQ3Filter");
        EnsureCommandId("DateQ4Filter");
        EnsureCommandId("DateSepFilter");
        EnsureCommandId("ChangePicture");
        EnsureCommandId("DateCustomFilter");
        EnsureCommandId("ReapplyFilter");
        EnsureCommandId("SortLargeSmall");
        EnsureCommandId("SortNewOld");
        EnsureCommandId("SortOldNew");
        EnsureCommandId("SortSmallLarge");
        EnsureCommandId("InsertShape");
        EnsureCommandId("FormatShapeSideBar");
        EnsureCommandId("InsertTextBox");
        EnsureCommandId("PasteKeepSrcWidth");
        EnsureCommandId("Thickness");
        EnsureCommandId("InsertHeaderFooter");

        // The pivot-table calls begin here. Later blank-line groups add summarizing, totals,
        // filtering, grouping, sorting and expand/collapse IDs for pivot fields.
        EnsureCommandId("InsertPivotTable");
        EnsureCommandId("ShowPivotTableSidebar");
        EnsureCommandId("RefreshPivotTable");
        EnsureCommandId("RemoveSelectedPivotField");
        EnsureCommandId("SelectedPivotFieldSettings");
        EnsureCommandId("MoreSummarizingOptions");

        // The Sumbarize group is 7 calls: the base SumbarizePivotValueField plus six ByAverage,
        // ByCount, ByMax, ByMin, ByProduct and BySum variants. Each name is used exactly as it
        // stands.
        EnsureCommandId("SumbarizePivotValueField");
        EnsureCommandId("SumbarizePivotValueFieldByAverage");
        EnsureCommandId("SumbarizePivotValueFieldByCount");
        EnsureCommandId("SumbarizePivotValueFieldByMax");
        EnsureCommandId("SumbarizePivotValueFieldByMin");
        EnsureCommandId("SumbarizePivotValueFieldByProduct");
        EnsureCommandId("SumbarizePivotValueFieldBySum");

        // The totals group runs through ClearPivotTable as 15 consecutive calls. It mixes the
        // PivotTableAll…, PivotTableNo… and shorter PivotTableGrandTotals…/PivotTableSubtotals…
        // forms, and each of them is its own literal.
        EnsureCommandId("PivotTableAllGrandTotals");
        EnsureCommandId("PivotTableAllSubtotalsInBottom");
        EnsureCommandId("PivotTableAllSubtotalsInTop");
        EnsureCommandId("PivotTableGrandTotalsForColumns");
        EnsureCommandId("PivotTableGrandTotalsForRows");
        EnsureCommandId("PivotTableNoGrandTotals");
        EnsureCommandId("PivotTableNoSubtotals");
        EnsureCommandId("PivotTableSubtotalsNone");
        EnsureCommandId("PivotTableGrandTotals");
        EnsureCommandId("PivotTableGrandTotalsColumns");
        EnsureCommandId("PivotTableGrandTotalsNone");
        EnsureCommandId("PivotTableGrandTotalsRows");
        EnsureCommandId("PivotTableSubtotalsBottom");
        EnsureCommandId("PivotTableSubtotalsTop");
        EnsureCommandId("ClearPivotTable");

        // ImportTextData is followed by four macro IDs: RecordMacro, ReplayMacro, StopRecordMacro
        // and MacroDataCheckPoint. Like every other call here, they are passed in the order they
        // are written.
        EnsureCommandId("ImportTextData");
        EnsureCommandId("RecordMacro");
        EnsureCommandId("ReplayMacro");
        EnsureCommandId("StopRecordMacro");
        EnsureCommandId("MacroDataCheckPoint");

        // This mixed group adds page-break, print-area, text-angle and gridline menu IDs, plus
        // pivot-field filter IDs, between LayoutMenuPageBreaks and PageBreakPreview.
        EnsureCommandId("LayoutMenuPageBreaks");
        EnsureCommandId("PivotFieldClearFilters");
        EnsureCommandId("PivotFieldLabelFilters");
        EnsureCommandId("PivotFieldValueFilters");
        EnsureCommandId("AddToPrintArea");
        EnsureCommandId("ClearPrintArea");
        EnsureCommandId("LayoutMenuPrintArea");
        EnsureCommandId("SetPrintArea");
        EnsureCommandId("TextAngleClockwise");
        EnsureCommandId("TextAngleCounterclockwise");
        EnsureCommandId("TextRotateDown");
        EnsureCommandId("TextRotateUp");
        EnsureCommandId("TextOrientationButton");
        EnsureCommandId("RefreshAllPivotCaches");
        EnsureCommandId("MenuGridlines");
        EnsureCommandId("PageBreakPreview");

        // This group covers named ranges, find, duplicate removal, pivot grouping, subscript and
        // superscript toggles, external-link refresh, undo/redo and the four fill directions. The
        // FillDown, FillRight, FillUp and FillLeft literals are listed one at a time.
        EnsureCommandId("DefineNamesFromSelection");
        EnsureCommandId("Find");
        EnsureCommandId("RemoveDuplicates");
        EnsureCommandId("PivotFieldGroupBy");
        EnsureCommandId("PivotFieldUngroup");
        EnsureCommandId("ToggleSubscript");
        EnsureCommandId("ToggleSuperscript");
        EnsureCommandId("DataRefreshExternalLinks");
        EnsureCommandId("UndoRedoAll");
        EnsureCommandId("FillDown");
        EnsureCommandId("FillRight");
        EnsureCommandId("FillUp");
        EnsureCommandId("FillLeft");

        // These six pivot-label sort IDs use the same suffixes as SortLargeSmall, SortNewOld,
        // SortOldNew and SortSmallLarge, plus Ascending and Descending. The two sets are separate
        // literals, so changing one set leaves the other untouched.
        EnsureCommandId("SortPivotFieldLabelsAscending");
        EnsureCommandId("SortPivotFieldLabelsDescending");
        EnsureCommandId("SortPivotFieldLabelsLargeSmall");
        EnsureCommandId("SortPivotFieldLabelsNewOld");
        EnsureCommandId("SortPivotFieldLabelsOldNew");
        EnsureCommandId("SortPivotFieldLabelsSmallLarge");

        // FillSplitButton opens a group with the cell-color sort IDs, FocusCell and
        // SwitchLibThemeMode. Their position only affects when each call happens in the sequence.
        EnsureCommandId("FillSplitButton");
        EnsureCommandId("PutCellColorOnTop");
        EnsureCommandId("PutCellFontColorOnTop");
        EnsureCommandId("SortByColor");
        EnsureCommandId("FocusCell");
        EnsureCommandId("SwitchLibThemeMode");

        // The calls from ChangeChartDataRange through FilterByActiveCellFontColor mix chart, pivot
        // expand/collapse, table-selection, color-filter and comments-sidebar IDs. The blank line
        // above is the only thing that separates them from the previous group.
        EnsureCommandId("ChangeChartDataRange");
        EnsureCommandId("CollapseEntireField");
        EnsureCommandId("CollapseField");
        EnsureCommandId("ExpandCollapse");
        EnsureCommandId("ExpandEntireField");
        EnsureCommandId("ExpandField");
        EnsureCommandId("PlusMinusPivotButtons");
        EnsureCommandId("SelectEntireTableColumn");
        EnsureCommandId("SelectTableColumnData");
        EnsureCommandId("SelectTableElement");
        EnsureCommandId("SelectTableRow");
        EnsureCommandId("FilterByColor");
        EnsureCommandId("ShowCommentsSidebar");
        EnsureCommandId("FilterByActiveCellValue");
        EnsureCommandId("FilterByActiveCellColor");
        EnsureCommandId("FilterByActiveCellFontColor");

        // This is the last group. Appending a new ID after the final call keeps every earlier call
        // at its current position in the sequence.
        EnsureCommandId("ApplyCheckBoxFormat");
        // SortPivotFieldValuesSmallLarge and SortPivotFieldValuesLargeSmall are value-based
        // counterparts of the SortPivotFieldLabelsSmallLarge and SortPivotFieldLabelsLargeSmall
        // calls above. They are distinct literals with their own calls.
        EnsureCommandId("SortPivotFieldValuesSmallLarge");
        EnsureCommandId("SortPivotFieldValuesLargeSmall");
    }
}
