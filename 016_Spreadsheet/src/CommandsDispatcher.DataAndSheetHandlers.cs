/*
 * Connects WPF routed-command callbacks to helper objects for each feature area. Each Executed
 * handler forwards to a method on a helper returned by an accessor: selection() for cell-range
 * work, shapes() for shape text, numf() for number formats, sheets() for sheet management, and
 * undo(), zoom() and formulaBox() for their own areas. Each CanExecute handler forwards the
 * CanExecuteRoutedEventArgs so the helper can set CanExecute itself. Every call uses the
 * null-conditional operator, so when an accessor yields null the command does nothing. In that
 * case a CanExecute handler leaves e untouched, and WPF's default of false keeps the command
 * disabled. The helper is looked up again on every callback, so the handlers always reach whatever
 * the accessor returns at that moment.
 */
using ExcelLibInterop;
using System.Windows.Input;

namespace Spreadsheet;

internal partial class CommandsDispatcher
{
    /// <summary>
    /// The conditional-formatting handlers pass sender and e on unchanged. The selection helper
    /// therefore sees the same command source and parameter that WPF raised. A null selection
    /// helper makes the command a no-op rather than an exception.
    /// </summary>
    private void DoCustomFormulaRules(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnCustomFormulaRules(sender, e);
    }


    private void DoTopBottomAverageRules(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnTopBottomAverageRules(sender, e);
    }


    private void DoPredefinedDataBarCF(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnPredefinedDataBarCF(sender, e);
    }


    private void DoPredefinedColorScaleCF(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnPredefinedColorScaleCF(sender, e);
    }


    /// <summary>
    /// One query serves every conditional-format command bound to it. When selection() yields null,
    /// e.CanExecute is never written and stays false, so all those commands are disabled together.
    /// </summary>
    private void CanApplyConditionalFormat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanApplyConditionalFormat(sender, e);
    }

    /// <summary>
    /// Clearing rules has separate sheet-wide and selection-wide pairs, each with its own
    /// CanExecute query. This lets the two commands be enabled independently of each other.
    /// </summary>
    private void DoClearRulesFromSheet(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnClearRulesFromSheet(sender, e);
    }


    private void CanClearRulesFromSheet(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanClearRulesFromSheet(sender, e);
    }


    private void DoClearRulesFromSelection(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnClearRulesFromSelection(sender, e);
    }


    private void CanClearRulesFromSelection(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanClearRulesFromSelection(sender, e);
    }


    /// <summary>
    /// This handler has no CanExecute counterpart of matching name in this file. It only forwards
    /// the execution.
    /// </summary>
    private void DoManageRules(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnManageRules(sender, e);
    }


    /// <summary>
    /// Ascending, descending and the two colour-on-top sorts forward to On-prefixed methods. The
    /// custom sort has its own query, CanCustomSort, separate from CanSort. This lets plain and
    /// custom sorting be enabled under different conditions.
    /// </summary>
    private void DoSortAscending(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnSortAscending(sender, e);
    }


    private void DoSortDescending(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnSortDescending(sender, e);
    }


    private void DoPutSelectedCellColorOnTop(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnPutSelectedCellColorOnTop(sender, e);
    }


    private void DoPutSelectedCellFontColorOnTop(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnPutSelectedCellFontColorOnTop(sender, e);
    }


    private void DoCustomSort(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnCustomSort(sender, e);
    }


    private void CanSort(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanSort(sender, e);
    }


    private void CanCustomSort(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanCustomSort(sender, e);
    }

    /// <summary>
    /// Duplicate removal is gated by its own query, so the helper can refuse a selection it cannot
    /// process without affecting the sort commands.
    /// </summary>
    private void DoRemoveDuplicates(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnRemoveDuplicates(sender, e);
    }


    private void CanRemoveDuplicates(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanRemoveDuplicates(sender, e);
    }


    /// <summary>
    /// Deleting a comment and moving to the previous or next one each pair an Executed handler with
    /// a CanExecute handler of matching name. The helper therefore decides separately for each
    /// direction whether a move is possible.
    /// </summary>
    private void DoDeleteComment(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnDeleteComment(sender, e);
    }


    private void CanDeleteComment(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDeleteComment(sender, e);
    }


    private void DoPrevComment(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnPrevComment(sender, e);
    }


    private void CanPrevComment(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanPrevComment(sender, e);
    }


    private void DoNextComment(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnNextComment(sender, e);
    }


    private void CanNextComment(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanNextComment(sender, e);
    }


    /// <summary>
    /// Hyperlink insertion and the name commands below follow the same pattern: the Executed
    /// handler calls an On-prefixed method, and the query calls a Can-prefixed one.
    /// </summary>
    private void DoInsertHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnInsertHyperlink(sender, e);
    }


    private void CanInsertHyperlink(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanInsertHyperlink(sender, e);
    }


    private void DoAddName(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnAddName(sender, e);
    }


    private void CanAddName(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanAddName(sender, e);
    }


    /// <summary>
    /// Unlike its neighbours, this handler calls a Do-prefixed method on the helper instead of an
    /// On-prefixed one. It still passes sender and e through unchanged.
    /// </summary>
    private void DoDefineNamesFromSelection(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoDefineNamesFromSelection(sender, e);
    }


    private void CanDefineNamesFromSelection(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDefineNamesFromSelection(sender, e);
    }


    private void DoNameManager(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnNameManager(sender, e);
    }


    private void CanShowNameManager(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanShowNameManager(sender, e);
    }


    /// <summary>
    /// Row height and column width each have their own query. They can be enabled for different
    /// selection shapes.
    /// </summary>
    private void DoRowHeight(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnRowHeight(sender, e);
    }


    private void CanSetRowHeight(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanSetRowHeight(sender, e);
    }


    private void DoColumnWidth(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnColumnWidth(sender, e);
    }


    private void CanSetColumnWidth(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanSetColumnWidth(sender, e);
    }


    /// <summary>
    /// Data validation and the drop-down command both go to the selection helper.
    /// CanDoDataValidation is the only query defined beside them.
    /// </summary>
    private void DoDataValidation(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnDataValidation(sender, e);
    }
    private void DoDropDown(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoDropDown(sender, e);
    }


    private void CanDoDataValidation(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoDataValidation(sender, e);
    }

    /// <summary>
    /// The format painter is split into picking up a format (DoFormatPainter) and applying it
    /// (DoApplyFormatPainter). Each step has its own query, so each can be gated separately.
    /// </summary>
    private void DoFormatPainter(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoFormatPainter(sender, e);
    }


    private void CanDoFormatPainter(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoFormatPainter(sender, e);
    }


    private void DoApplyFormatPainter(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoApplyFormatPainter(sender, e);
    }


    private void CanApplyFormatPainter(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanApplyFormatPainter(sender, e);
    }


    /// <summary>
    /// Auto-fill tap has its own query, so the helper can disable it when the selection does not
    /// support filling.
    /// </summary>
    private void DoAutoFillTap(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoFillTap(sender, e);
    }


    private void CanAutoFillTap(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanAutoFillTap(sender, e);
    }

    /// <summary>
    /// Text-to-columns forwards both execution and its query unchanged.
    /// </summary>
    private void DoTextToColumns(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoTextToColumns(sender, e);
    }


    private void CanDoTextToColumns(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoTextToColumns(sender, e);
    }


    /// <summary>
    /// The active-cell shortcuts here have no CanExecute partner in this file: current date,
    /// current time, copying the value or formula from the cell above, and selecting the region
    /// enclosed by empty cells. They only forward the execution.
    /// </summary>
    private void DoCurrentDateInActiveSell(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoCurrentDateInActiveSell(sender, e);
    }


    private void DoCurrentTimeInActiveSell(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoCurrentTimeInActiveSell(sender, e);
    }


    private void DoCopyValueFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoCopyValueFromCellAboveInActiveCell(sender, e);
    }


    private void DoCopyFormulaFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoCopyFormulaFromCellAboveInActiveCell(sender, e);
    }


    private void DoSelectionEnclosedByEmptyCells(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoSelectionEnclosedByEmptyCells(sender, e);
    }

    /// <summary>
    /// Inserting and deleting a split button each have their own query, so one can be available
    /// while the other is not.
    /// </summary>
    private void DoInsertSplitButton(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoInsertSplitButton(sender, e);
    }


    private void CanDoInsertSplitButton(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoInsertSplitButton(sender, e);
    }


    private void DoDeleteSplitButton(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoDeleteSplitButton(sender, e);
    }


    private void CanDoDeleteSplitButton(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoDeleteSplitButton(sender, e);
    }


    /// <summary>
    /// This query has no Executed handler of matching name here. It only answers whether the format
    /// button is enabled.
    /// </summary>
    private void CanDoFormatButton(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoFormatButton(sender, e);
    }

    /// <summary>
    /// Each clipboard paste format gets its own Executed/CanExecute pair, all routed to the
    /// selection helper. The helper can therefore enable only the formats it can currently paste.
    /// </summary>
    private void DoPasteDOCXformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteDOCXformat(sender, e);
    }


    private void CanDoPasteDOCXformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteDOCXformat(sender, e);
    }


    private void DoPasteRTFformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteRTFformat(sender, e);
    }


    private void CanDoPasteRTFformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteRTFformat(sender, e);
    }


    private void DoPasteTEXTformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteTEXTformat(sender, e);
    }


    private void CanDoPasteTEXTformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteTEXTformat(sender, e);
    }


    private void DoPasteHTMLformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteHTMLformat(sender, e);
    }


    private void CanDoPasteHTMLformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteHTMLformat(sender, e);
    }


    private void DoPastePNGformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPastePNGformat(sender, e);
    }


    private void CanDoPastePNGformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPastePNGformat(sender, e);
    }


    private void DoPasteJPGformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteJPGformat(sender, e);
    }


    private void CanDoPasteJPGformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteJPGformat(sender, e);
    }


    private void DoPasteGIFformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteGIFformat(sender, e);
    }


    private void CanDoPasteGIFformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteGIFformat(sender, e);
    }


    private void DoPasteBMPformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteBMPformat(sender, e);
    }


    private void CanDoPasteBMPformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteBMPformat(sender, e);
    }


    /// <summary>
    /// EMF has two Executed handlers, a plain paste and a paste converted to PNG. Both share the
    /// single CanDoPasteEMFformat query that follows them.
    /// </summary>
    private void DoPasteEMFformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteEMFformat(sender, e);
    }


    private void DoPasteEMF2PNGformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteEMF2PNGformat(sender, e);
    }


    /// <summary>
    /// This is the shared gate for both EMF paste variants above. Disabling it disables both.
    /// </summary>
    private void CanDoPasteEMFformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteEMFformat(sender, e);
    }


    private void DoPasteSVGformat(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoPasteSVGformat(sender, e);
    }


    private void CanDoPasteSVGformat(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoPasteSVGformat(sender, e);
    }


    /// <summary>
    /// The find-next shortcut forwards execution only and has no query of its own in this file.
    /// </summary>
    private void DoFindNextShortcut(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoFindNextShortcut(sender, e);
    }


    /// <summary>
    /// Insert-and-shift-right and insert-and-shift-down pastes share the CanDoInsertPaste query
    /// below. The two commands are always enabled or disabled together when bound to it.
    /// </summary>
    private void DoInsertCellsRightPaste(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoInsertCellsRightPaste(sender, e);
    }


    private void DoInsertCellsBottomPaste(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoInsertCellsBottomPaste(sender, e);
    }


    private void CanDoInsertPaste(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanDoInsertPaste(sender, e);
    }

    /// <summary>
    /// The filter toggle calls an On-prefixed method on the helper. It is paired with its own
    /// query.
    /// </summary>
    private void DoToggleFilters(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.OnToggleFilters(sender, e);
    }


    private void CanToggleFilters(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanToggleFilters(sender, e);
    }


    /// <summary>
    /// The six auto-function handlers (sum, average, count, max, min, median) each forward
    /// unchanged. CanInsertFunction is the only query placed beside them.
    /// </summary>
    private void DoAutoSum(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoSum(sender, e);
    }


    private void DoAutoAverage(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoAverage(sender, e);
    }


    private void DoAutoCount(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoCount(sender, e);
    }


    private void DoAutoMax(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoMax(sender, e);
    }


    private void DoAutoMin(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoMin(sender, e);
    }


    private void DoAutoMedian(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoAutoMedian(sender, e);
    }

    private void CanInsertFunction(object sender, CanExecuteRoutedEventArgs e)
    {
        selection()?.CanInsertFunction(sender, e);
    }
    /// <summary>
    /// Unlike the other handlers, the fill handlers ignore sender and e and call one method,
    /// DoFill, with a FillOptions member. All four directions run through the same code and differ
    /// only in the enum value. For example, DoFillUp calls DoFill with FillOptions.FillUp.
    /// </summary>
    private void DoFillDown(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoFill(FillOptions.FillDown);
    }

    private void DoFillRight(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoFill(FillOptions.FillRight);
    }

    private void DoFillUp(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoFill(FillOptions.FillUp);
    }

    private void DoFillLeft(object sender, ExecutedRoutedEventArgs e)
    {
        selection()?.DoFill(FillOptions.FillLeft);
    }

    /// <summary>
    /// The fill queries read a bool property instead of handing e to the helper, and they assign
    /// e.CanExecute themselves. Because of the `?? false`, a null selection helper writes an
    /// explicit false. Any value already in e is overwritten.
    /// </summary>
    private void CanFillDown(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = selection()?.CanFillDown ?? false;
    }

    /// <summary>
    /// The same as CanFillDown, but it reads CanFillRight, so each direction can be enabled
    /// independently.
    /// </summary>
    private void CanFillRight(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = selection()?.CanFillRight ?? false;
    }

    private void CanFillUp(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = selection()?.CanFillUp ?? false;
    }

    private void CanFillLeft(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = selection()?.CanFillLeft ?? false;
    }
    /// <summary>
    /// The shape-text handlers forward to the shapes helper. A null helper turns each of these
    /// commands into a no-op.
    /// </summary>
    private void DoToggleShapesUnderline(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoToggleUnderline(sender, e);
    }

    private void DoToggleShapesDoubleUnderline(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoToggleDoubleUnderline(sender, e);
    }
    private void DoShapesFontDecrease(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoFontDecrease(sender, e);
    }
    private void DoShapesFontIncrease(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoFontIncrease(sender, e);
    }
    private void DoSetShapesFontColor(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoSetFontColor(sender, e);
    }
    private void DoShapesAlignLeft(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoAlignLeft(sender, e);
    }
    private void DoShapesAlignHCenter(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoAlignHCenter(sender, e);
    }
    private void DoShapesAlignRight(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoAlignRight(sender, e);
    }

    /// <summary>
    /// Both text-property queries call the same helper method and differ only in the last argument:
    /// true here, false in ShapesOnlyCanEditTextProperties. Which of the two handlers a command is
    /// bound to therefore decides the flag the helper receives.
    /// </summary>
    private void ShapesCanEditTextProperties(object sender, CanExecuteRoutedEventArgs e)
    {
        shapes()?.ShapesCanEditTextProperties(sender, e, true);
    }
    private void ShapesOnlyCanEditTextProperties(object sender, CanExecuteRoutedEventArgs e)
    {
        shapes()?.ShapesCanEditTextProperties(sender, e, false);
    }

    private void DoShapesAlignBottom(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoAlignBottom(sender, e);
    }
    private void DoShapesAlignVCenter(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoAlignVCenter(sender, e);
    }
    private void DoShapesAlignTop(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoAlignTop(sender, e);
    }
    /// <summary>
    /// Vertical alignment has its own query, separate from the text-property queries above. The
    /// top, centre and bottom commands can be gated apart from the horizontal ones.
    /// </summary>
    private void ShapesCanDoVAlign(object sender, CanExecuteRoutedEventArgs e)
    {
        shapes()?.CanDoVAlign(sender, e);
    }
    private void DoShapesSetFillColor(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoSetFillColor(sender, e);
    }
    /// <summary>
    /// Bold, italic, strikethrough, superscript and subscript for shapes call Shapes-prefixed
    /// methods on the helper. They pass sender and e unchanged.
    /// </summary>
    private void DoShapesToggleBold(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoShapesToggleBold(sender, e);
    }
    private void DoShapesToggleItalic(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoShapesToggleItalic(sender, e);
    }
    private void DoShapesToggleStrikethrough(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoShapesToggleStrikethrough(sender, e);
    }

    private void DoShapesToggleSuperscript(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoShapesToggleSuperscript(sender, e);
    }
    private void DoShapesToggleSubscript(object sender, ExecutedRoutedEventArgs e)
    {
        shapes()?.DoShapesToggleSubscript(sender, e);
    }
    /// <summary>
    /// Like the fill queries, this assigns e.CanExecute from a property, CanChangeCellColor on the
    /// shapes helper. It writes an explicit false when shapes() yields null.
    /// </summary>
    private void ShapesCanChangeFill(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = shapes()?.CanChangeCellColor ?? false;
    }

    /// <summary>
    /// The number-format handlers forward to the numf() helper. Nothing happens if that accessor
    /// yields null.
    /// </summary>
    private void DoSetDefaultAccountingFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoSetDefaultAccountingFormat(sender, e);
    }
    private void DoSetPercentageFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoSetPercentageFormat(sender, e);
    }
    private void DoMoreAccounting(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoMoreAccounting(sender, e);
    }
    private void DoSetPredefinedAccounting(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoSetPredefinedAccounting(sender, e);
    }
    private void DoSetPredefinedCommaStyle(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoSetPredefinedCommaStyle(sender, e);
    }
    private void DoIncreaseDecimal(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoIncreaseDecimal(sender, e);
    }
    private void DoDecreaseDecimal(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoDecreaseDecimal(sender, e);
    }
    /// <summary>
    /// This handler passes the dispatcher's Control as the first argument instead of sender. The
    /// helper therefore receives the same object no matter which element raised the command.
    /// </summary>
    private void DoApplyPredefinedNumberFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoApplyPredefinedNumberFormat(Control, e);
    }

    private void DoApplyDefaultPercentageFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoApplyDefaultPercentageFormat(sender, e);
    }


    private void DoNumberFormatWTwoPlaces(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoNumberFormatWTwoPlaces(sender, e);
    }

    private void DoApplyDefaultTimeFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoApplyDefaultTimeFormat(sender, e);
    }

    private void DoDateFormatDDMMYYYY(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoDateFormatDDMMYYYY(sender, e);
    }

    private void DoApplyDefaultCurrencyFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoApplyDefaultCurrencyFormat(sender, e);
    }


    private void DoApplyDefaultScientificFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoApplyDefaultScientificFormat(sender, e);
    }


    private void DoApplyGeneralFormat(object sender, ExecutedRoutedEventArgs e)
    {
        numf()?.DoApplyGeneralFormat(sender, e);
    }
    /// <summary>
    /// One shared query covers every number-format command bound to it. When numf() yields null, e
    /// stays at its default false.
    /// </summary>
    private void NFCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        numf()?.CommonCanExecute(sender, e);
    }

    /// <summary>
    /// The sheet commands forward to the sheets() helper. Insertion and deletion of the active
    /// sheet each have their own query.
    /// </summary>
    private void DoInsertSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoInsertSheet(sender, e);
    }


    private void CanInsertSheet(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanInsertSheet(sender, e);
    }


    private void DoDeleteActiveSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoDeleteActiveSheet(sender, e);
    }


    private void CanDeleteActiveSheet(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanDeleteActiveSheet(sender, e);
    }


    /// <summary>
    /// The four navigation handlers have no Do prefix but are Executed handlers like the rest.
    /// SheetsCommonCanExecute below is the only query placed with them.
    /// </summary>
    private void GotoFirstSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.GotoFirstSheet(sender, e);
    }


    private void GotoNextSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.GotoNextSheet(sender, e);
    }


    private void GotoPrevSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.GotoPrevSheet(sender, e);
    }


    private void GotoLastSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.GotoLastSheet(sender, e);
    }


    private void SheetsCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CommonCanExecute(sender, e);
    }

    /// <summary>
    /// Move-or-copy, duplicate, hide, unhide and rename each pair an Executed handler with a query
    /// of matching name on the sheets helper.
    /// </summary>
    private void DoMoveOrCopySheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoMoveOrCopySheet(sender, e);
    }


    private void CanMoveOrCopySheet(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanMoveOrCopySheet(sender, e);
    }


    private void DoDuplicateSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoDuplicateSheet(sender, e);
    }


    private void CanDuplicateSheet(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanDuplicateSheet(sender, e);
    }

    private void DoHideSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoHideSheet(sender, e);
    }


    private void CanHideSheet(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanHideSheet(sender, e);
    }

    private void DoUnHideSheets(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoUnHideSheets(sender, e);
    }


    private void CanUnHideSheets(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanUnHideSheets(sender, e);
    }

    private void DoRenameSheet(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.DoRenameSheet(sender, e);
    }

    private void CanRenameSheet(object sender, CanExecuteRoutedEventArgs e)
    {
        sheets()?.CanRenameSheet(sender, e);
    }

    /// <summary>
    /// These Do-prefixed handlers open windows through Show-prefixed methods on the sheets helper:
    /// the live log, file stats, macros, the undo list, formula dependencies and the HTML paste
    /// bar. None of them has a query in this file.
    /// </summary>
    private void DoShowLiveLibLog(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.ShowLiveLibLog(sender, e);
    }
    private void DoShowDevFileStats(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.ShowDevFileStats(sender, e);
    }
    private void DoShowMacroWindow(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.ShowMacroWindow(sender, e);
    }
    private void DoShowUndoWindow(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.ShowUndoWindow(sender, e);
    }
    private void DoShowFormulaDeps(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.ShowFormulaDeps(sender, e);
    }
    private void DoShowHtmlPasteBar(object sender, ExecutedRoutedEventArgs e)
    {
        sheets()?.ShowHtmlPasteBar(sender, e);
    }

    /// <summary>
    /// Undo and redo forward to the undo() helper, each with its own query. Repeat and repeat-redo
    /// are separate pairs with separate queries.
    /// </summary>
    private void DoUndo(object sender, ExecutedRoutedEventArgs e)
    {
        undo()?.DoUndo(sender, e);
    }
    private void CanUndo(object sender, CanExecuteRoutedEventArgs e)
    {
        undo()?.CanUndo(sender, e);
    }
    private void DoRedo(object sender, ExecutedRoutedEventArgs e)
    {
        undo()?.DoRedo(sender, e);
    }
    private void CanRedo(object sender, CanExecuteRoutedEventArgs e)
    {
        undo()?.CanRedo(sender, e);
    }
    private void DoRepeat(object sender, ExecutedRoutedEventArgs e)
    {
        undo()?.DoRepeat(sender, e);
    }
    private void CanRepeatCommand(object sender, CanExecuteRoutedEventArgs e)
    {
        undo()?.CanRepeatCommand(sender, e);
    }
    private void DoRepeatRedo(object sender, ExecutedRoutedEventArgs e)
    {
        undo()?.DoRepeatRedo(sender, e);
    }
    private void CanRepeatRedo(object sender, CanExecuteRoutedEventArgs e)
    {
        undo()?.CanRepeatRedo(sender, e);
    }

    /// <summary>
    /// Changing and setting zoom both go to the zoom() helper and share the CanChangeZoom query
    /// below.
    /// </summary>
    private void DoChangeZoom(object sender, ExecutedRoutedEventArgs e)
    {
        zoom()?.DoChangeZoom(sender, e);
    }
    private void DoSetZoom(object sender, ExecutedRoutedEventArgs e)
    {
        zoom()?.DoSetZoom(sender, e);
    }
    /// <summary>
    /// This bypasses the zoom helper and calls Control directly. It still runs when zoom() yields
    /// null, as long as Control is non-null.
    /// </summary>
    private void DoShowZoomUI(object sender, ExecutedRoutedEventArgs e)
    {
        Control?.ShowZoomUI(sender, e);
    }
    private void CanChangeZoom(object sender, CanExecuteRoutedEventArgs e)
    {
        zoom()?.CanChangeZoom(sender, e);
    }

    /// <summary>
    /// The formula-box handlers forward to formulaBox(). The two apply-and-move variants are
    /// distinct methods on the helper.
    /// </summary>
    private void DoApplyTextChangesAndMoveActiveCellOnEnter(object sender, ExecutedRoutedEventArgs e)
    {
        formulaBox()?.DoApplyTextChangesAndMoveActiveCellOnEnter(sender, e);
    }
    private void DoSetRangeText(object sender, ExecutedRoutedEventArgs e)
    {
        formulaBox()?.DoSetRangeText(sender, e);
    }
    private void DoApplyTextChangesAndMoveActiveCell(object sender, ExecutedRoutedEventArgs e)
    {
        formulaBox()?.DoApplyTextChangesAndMoveActiveCell(sender, e);
    }
    private void DoEditCell(object sender, ExecutedRoutedEventArgs e)
    {
        formulaBox()?.DoEditCell(sender, e);
    }
    /// <summary>
    /// A single query gates every formula-box command bound to it. When formulaBox() yields null,
    /// e.CanExecute stays false.
    /// </summary>
    private void FBCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        formulaBox()?.CommonCanExecute(sender, e);
    }

}
