using System;
using System.Windows;
using System.Windows.Input;
using ExcelApp;
using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;
using Spreadsheet.Services;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The selection's cell commands, as CommandsDispatcher routes them here: each asks the engine whether the selection
    /// takes it, while the workbook can be changed (loaded, no long operation running), and has the engine do it on
    /// the selection; the engine's events then redraw the sheet and refresh the ribbon.
    /// </summary>
    public partial class SelectionViewModel
    {
        /// <summary>The selected chart's format model, which the chart commands reach through the selection.</summary>
        public ChartFormatViewModel ChartFormatViewModel => ViewModelsFactory.ChartFormatViewModel;

        /// <summary>A workbook is loaded and no long operation of the engine runs.</summary>
        private static bool CanChange => ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true;

        /// <summary>Runs the engine's call for a command and marks the command handled.</summary>
        private static void Run(ExecutedRoutedEventArgs e, Action engineCall)
        {
            engineCall();
            e.Handled = true;
        }

        /// <summary>A command runs while the workbook can be changed and the engine takes it (asked only then).</summary>
        private static void Allow(CanExecuteRoutedEventArgs e, Func<bool> engineAllows)
        {
            e.CanExecute = CanChange && engineAllows();
        }

        /// <summary>Asks the user to go on (OK) or not, over the main window.</summary>
        private static bool Confirm(string text) =>
            GaldeTix.Show(Application.Current?.MainWindow, text, InternationalStrings.SheetsApplicationName, GaldeTixButton.OKCancel, GaldeTixImage.Question) == GaldeTixResult.OK;

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void CanGotoCell(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>Enter ends a fill dragged by touch; otherwise the active cell moves as the Enter-key setting says.</summary>
        internal void DoProcessEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInFillTapMode)
            {
                ExcelLib.EndAutoFill(true);
                IsInFillTapMode = false;
            }
            else
            {
                ExcelCommands.MoveCellOnEnterKey.Execute(e.Parameter, Keyboard.FocusedElement);
            }
            e.Handled = true;
        }

        #region Merge, sizes, hiding

        /// <summary>Merged cells split; other cells merge and centre, after the user agrees to keep only the upper-left value.</summary>
        internal void DoToggleMergeAndSplit(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelLib.IsSelectionMerged())
            {
                ExcelLib.UnmergeSelection();
            }
            else if (ExcelLib.isEmptyForMerge() || Confirm(OfficeStrings.AlertMsg_WillMergeCells))
            {
                ExcelLib.MergeAndCenterSelection();
            }
            e.Handled = true;
        }

        internal void CanMergeAndCenter(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ActiveRange.IsMultiple || ExcelLib.IsSelectionMerged());

        internal void DoAutoFitSelectedColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.AutoFitColumns);

        internal void CanAutoFitColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanResizeRowColumn);

        internal void DoAutoFitSelectedRows(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.AutoFitRows);

        internal void CanAutoFitRows(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanResizeRowColumn);

        internal void DoHideRows(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetRowsHidden(true));

        internal void CanHideRows(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanResizeRowColumn);

        internal void DoUnhideRows(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetRowsHidden(false));

        internal void CanUnhideRows(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanResizeRowColumn() && ExcelLib.HasHiddenRows());

        internal void DoHideColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetColumnsHidden(true));

        internal void CanHideColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanResizeRowColumn);

        internal void DoUnHideColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetColumnsHidden(false));

        internal void CanUnhideColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanResizeRowColumn() && ExcelLib.HasHiddenColumns());

        #endregion

        #region Insert and delete

        internal void DoInsertCellsBottom(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertCells(true));

        internal void DoInsertCellsRight(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertCells(false));

        internal void CanInsertCells(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertCells);

        internal void DoInsertRowsTop(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertRows(false));

        internal void CanInsertRowsTop(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertRows);

        internal void DoInsertRowsBelow(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertRows(true));

        internal void CanInsertRowsBelow(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertRows);

        internal void DoInsertColumnsLeft(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertColumns(false));

        internal void CanInsertColumnsLeft(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertColumns);

        internal void DoInsertColumnsRight(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertColumns(true));

        internal void CanInsertColumnsRight(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertColumns);

        internal void DoDeleteRows(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.DeleteRows);

        internal void CanDeleteRows(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanDeleteRows);

        internal void DoDeleteColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.DeleteColumns);

        internal void CanDeleteColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanDeleteColumns);

        internal void DoDeleteCellsLeft(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.DeleteCells(false));

        internal void DoDeleteCellsUp(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.DeleteCells(true));

        internal void CanDeleteCells(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanDeleteCells);

        /// <summary>Whole rows or columns selected insert rows or columns; other cells insert shifting down.</summary>
        internal void DoInsertCellsShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelRange range = ActiveRange;
            Run(e, range.IsEntireRow ? () => ExcelLib.InsertRows(false) : range.IsEntireColumn ? () => ExcelLib.InsertColumns(false) : () => ExcelLib.InsertCells(true));
        }

        internal void CanInsertCellsShortcut(object sender, CanExecuteRoutedEventArgs e)
        {
            Allow(e, () =>
            {
                ExcelRange range = ActiveRange;
                return range.IsEntireRow ? ExcelLib.CanInsertRows() : range.IsEntireColumn ? ExcelLib.CanInsertColumns() : ExcelLib.CanInsertCells();
            });
        }

        /// <summary>Whole rows or columns selected delete them; other cells delete shifting up.</summary>
        internal void DoDeleteCellsShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelRange range = ActiveRange;
            Run(e, range.IsEntireRow ? ExcelLib.DeleteRows : range.IsEntireColumn ? ExcelLib.DeleteColumns : () => ExcelLib.DeleteCells(true));
        }

        internal void CanDeleteCellsShortcut(object sender, CanExecuteRoutedEventArgs e)
        {
            Allow(e, () =>
            {
                ExcelRange range = ActiveRange;
                return range.IsEntireRow ? ExcelLib.CanDeleteRows() : range.IsEntireColumn ? ExcelLib.CanDeleteColumns() : ExcelLib.CanDeleteCells();
            });
        }

        /// <summary>The Insert split button's face inserts as the shortcut does.</summary>
        internal void DoInsertSplitButton(object sender, ExecutedRoutedEventArgs e) => DoInsertCellsShortcut(sender, e);

        internal void CanDoInsertSplitButton(object sender, CanExecuteRoutedEventArgs e) => CanInsertCellsShortcut(sender, e);

        internal void DoDeleteSplitButton(object sender, ExecutedRoutedEventArgs e) => DoDeleteCellsShortcut(sender, e);

        internal void CanDoDeleteSplitButton(object sender, CanExecuteRoutedEventArgs e) => CanDeleteCellsShortcut(sender, e);

        /// <summary>The Format menu opens while the selection takes a cell format or a row or column size.</summary>
        internal void CanDoFormatButton(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanApplyCellFormat() || ExcelLib.CanResizeRowColumn());

        #endregion

        #region Functions, clearing, filling

        /// <summary>The engine writes the function over the selection (below or beside it), by its English name.</summary>
        internal void DoAutoSum(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AutoSum("Sum"));

        internal void DoAutoAverage(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AutoSum("Average"));

        internal void DoAutoCount(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AutoSum("Count"));

        internal void DoAutoMax(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AutoSum("Max"));

        internal void DoAutoMin(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AutoSum("Min"));

        internal void DoAutoMedian(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AutoSum("Median"));

        internal void CanInsertFunction(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => !ExcelLib.ProtectionForbidsSetActiveCellText());

        internal void DoClearAll(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docAll));

        internal void CanClearAll(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanClear(DocComponent.docAll));

        internal void DoClearFormats(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docStyles));

        internal void CanClearFormats(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanClear(DocComponent.docStyles));

        internal void DoClearContents(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docContents));

        internal void CanClearContents(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanClear(DocComponent.docContents));

        internal void DoClearHyperlinks(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docHyperlinks));

        internal void CanClearHyperlinks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.ContainsHyperlinks);

        internal void DoClearDataValidations(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docDataValidation));

        internal void CanClearDataValidations(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanClear(DocComponent.docDataValidation));

        internal void DoClearComments(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docComments));

        internal void CanClearComments(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanClear(DocComponent.docComments));

        /// <summary>Fills the selection from its first row or column (down, right) or its last (up, left).</summary>
        internal void DoFill(FillOptions fillOption)
        {
            if (CanChange && ExcelLib.CanFill(fillOption))
            {
                ExcelLib.AutoFill(fillOption);
            }
        }

        public bool CanFillDown => CanChange && ExcelLib.CanFill(FillOptions.FillDown);

        public bool CanFillRight => CanChange && ExcelLib.CanFill(FillOptions.FillRight);

        public bool CanFillUp => CanChange && ExcelLib.CanFill(FillOptions.FillUp);

        public bool CanFillLeft => CanChange && ExcelLib.CanFill(FillOptions.FillLeft);

        /// <summary>A touch on the fill handle starts a fill that the next touch ends; touching it again stops it.</summary>
        internal void DoAutoFillTap(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInFillTapMode)
            {
                ExcelLib.EndAutoFill(false);
            }
            IsInFillTapMode = !IsInFillTapMode;
            e.Handled = true;
        }

        internal void CanAutoFillTap(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => SelectionByFinger || IsInFillTapMode);

        /// <summary>The selected column's text splits into the columns to its right at the separator the engine finds.</summary>
        internal void DoTextToColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, () => QuickTextToColumsViewModel.Execute(ExcelLib.TextToColumns));

        internal void CanDoTextToColumns(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanTextToColumns);

        internal void DoCurrentDateInActiveSell(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertCurrentDateTime(false));

        internal void DoCurrentTimeInActiveSell(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertCurrentDateTime(true));

        internal void DoCopyValueFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.CopyFromCellAbove(false));

        internal void DoCopyFormulaFromCellAboveInActiveCell(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.CopyFromCellAbove(true));

        /// <summary>The selection grows to the data around the active cell, up to the empty rows and columns.</summary>
        internal void DoSelectionEnclosedByEmptyCells(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.SelectCurrentRegion);

        /// <summary>Finds the next cell with the find dialog's last text and options.</summary>
        internal void DoFindNextShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.FindAndReplaceViewModel.ExecuteFindNext(null);
            e.Handled = true;
        }

        /// <summary>Sets the selection's fill colour (the command's parameter).</summary>
        internal void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.PatternViewModel.DoSetFillColor(sender, e);
        }

        /// <summary>The selected cells show a check box in place of their true and false values.</summary>
        internal void ApplyCheckBoxFormat(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.ApplyCheckBoxFormat);

        #endregion

        #region Copy, cut and paste

        /// <summary>The text selected in a shape that is being edited is copied as text; otherwise the selected cells are.</summary>
        internal void DoCopy(object sender, ExecutedRoutedEventArgs e) => CopyOrCut(sender, e, false);

        internal void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelShapeEditorViewModel?.IsEditingText == true ? ExcelShapeEditorViewModel.CanCopy : ExcelLib.HasInstance() && ExcelLib.CanCopy();
        }

        internal void DoCut(object sender, ExecutedRoutedEventArgs e) => CopyOrCut(sender, e, true);

        internal void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ExcelShapeEditorViewModel?.IsEditingText == true)
            {
                e.CanExecute = ExcelShapeEditorViewModel.CanCut;
            }
            else
            {
                Allow(e, ExcelLib.CanCopy);
            }
        }

        private void CopyOrCut(object sender, ExecutedRoutedEventArgs e, bool cut)
        {
            if (ExcelShapeEditorViewModel?.IsEditingText == true)
            {
                if (cut)
                    ExcelShapeEditorViewModel.DoCut(sender, e);
                else
                    ExcelShapeEditorViewModel.DoCopy(sender, e);
            }
            else
            {
                ExcelLib.Copy(cut);
                ClipboardPasteType = cut ? PasteType.ptCut : PasteType.ptCopy;
                InternalPasteVisible = Visibility.Visible;
            }
            e.Handled = true;
        }

        /// <summary>A cut is pasted once; the copied cells wait for further pastes.</summary>
        private void Pasted()
        {
            if (ClipboardPasteType == PasteType.ptCut)
            {
                InternalPasteVisible = Visibility.Collapsed;
            }
        }

        private void Paste(ExecutedRoutedEventArgs e, PasteFormat format)
        {
            ExcelLib.Paste(format);
            Pasted();
            e.Handled = true;
        }

        private void PasteSpecial(ExecutedRoutedEventArgs e, EDocComponent component)
        {
            ExcelLib.PasteSpecial(component, false, false, PasteOperationType.poNone);
            Pasted();
            e.Handled = true;
        }

        internal void DoPasteNormal(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelShapeEditorViewModel?.IsEditingText == true)
            {
                ExcelShapeEditorViewModel.DoPaste(sender, e);
                e.Handled = true;
            }
            else
            {
                Paste(e, PasteFormat.Default);
            }
        }

        internal void DoPasteUseThemeFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(e, PasteFormat.Special);

        internal void DoPasteUseDestinationFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(e, PasteFormat.IgnoreSrcFormat);

        internal void DoPasteKeepSourceFormatting(object sender, ExecutedRoutedEventArgs e) => Paste(e, PasteFormat.Default);

        /// <summary>The copied cells are pasted as a picture of them.</summary>
        internal void DoPastePicture(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.Bitmap, false);

        internal void DoPasteKeepTextOnly(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.UnicodeText, false);

        internal void CanDoPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ExcelShapeEditorViewModel?.IsEditingText == true)
            {
                e.CanExecute = ExcelShapeEditorViewModel.CanPaste;
            }
            else
            {
                Allow(e, ExcelLib.CanPaste);
            }
        }

        internal void DoPasteFormulas(object sender, ExecutedRoutedEventArgs e) => PasteSpecial(e, EDocComponent.DOC_COMPONENT_FORMULA);

        internal void DoPasteFormulaAndNumberFormats(object sender, ExecutedRoutedEventArgs e) => PasteSpecial(e, EDocComponent.DOC_COMPONENTS_FORMULA_AND_NUMBER_FORMAT);

        internal void DoPasteValues(object sender, ExecutedRoutedEventArgs e) => PasteSpecial(e, EDocComponent.DOC_COMPONENT_VALUE);

        internal void DoPasteValuesAndNumberFormats(object sender, ExecutedRoutedEventArgs e) => PasteSpecial(e, EDocComponent.DOC_COMPONENTS_VALUE_AND_NUMBER_FORMAT);

        internal void DoPasteFormatting(object sender, ExecutedRoutedEventArgs e) => PasteSpecial(e, EDocComponent.DOC_COMPONENT_FORMAT);

        internal void DoPasteComments(object sender, ExecutedRoutedEventArgs e) => PasteSpecial(e, EDocComponent.DOC_COMPONENT_COMMENT);

        /// <summary>The copied cells are pasted whole, and their columns' widths with them.</summary>
        internal void DoPasteKeepSrcWidth(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.PasteSpecial(EDocComponent.DOC_COMPONENT_COLUMN_WIDTH, false, false, PasteOperationType.poNone);
            Paste(e, PasteFormat.Default);
        }

        /// <summary>Paste Special's dialog chooses what of the copied cells is pasted, and how.</summary>
        internal void DoPasteSpecial(object sender, ExecutedRoutedEventArgs e)
        {
            var options = new Dialogs.PasteSpecialDialogViewModel();
            if (DialogService.ShowDialog(new Spreadsheet.Dialogs.PasteSpecialDialog { DataContext = options }, sender) == true)
            {
                ExcelLib.PasteSpecial(options.Options.component, options.Options.skipBlanks, options.Options.transpose, PasteOperationType.poNone);
                Pasted();
            }
            e.Handled = true;
        }

        /// <summary>The special pastes take the workbook's own copied cells.</summary>
        internal void CanPasteSpecial(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => InternalPasteVisible == Visibility.Visible && ExcelLib.CanPaste());

        /// <summary>The copied cells are inserted, the cells in their way shifting right or down.</summary>
        internal void DoInsertCellsRightPaste(object sender, ExecutedRoutedEventArgs e) => InsertPaste(e, false);

        internal void DoInsertCellsBottomPaste(object sender, ExecutedRoutedEventArgs e) => InsertPaste(e, true);

        private void InsertPaste(ExecutedRoutedEventArgs e, bool shiftDown)
        {
            ExcelLib.InsertPaste(shiftDown);
            Pasted();
            e.Handled = true;
        }

        internal void CanDoInsertPaste(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(e, () => InternalPasteVisible == Visibility.Visible && ExcelLib.CalcPasteRegion(true, false, false, ClipboardPasteType));

        private void PasteClipboardFormat(ExecutedRoutedEventArgs e, string format, bool asPng)
        {
            ExcelLib.PasteClipboardFormat(format, asPng);
            e.Handled = true;
        }

        private static void AllowClipboardFormat(CanExecuteRoutedEventArgs e, string format) => Allow(e, () => ExcelClipboard.containsData(format) && ExcelLib.CanPaste());

        internal void DoPasteDOCXformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DocxClipboardFormat, false);

        internal void CanDoPasteDOCXformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, DocxClipboardFormat);

        internal void DoPasteRTFformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.Rtf, false);

        internal void CanDoPasteRTFformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, DataFormats.Rtf);

        internal void DoPasteTEXTformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.UnicodeText, false);

        internal void CanDoPasteTEXTformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, DataFormats.UnicodeText);

        internal void DoPasteHTMLformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.Html, false);

        internal void CanDoPasteHTMLformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, DataFormats.Html);

        internal void DoPastePNGformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, "PNG", false);

        internal void CanDoPastePNGformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, "PNG");

        internal void DoPasteJPGformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, "JFIF", false);

        internal void CanDoPasteJPGformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, "JFIF");

        internal void DoPasteGIFformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, "GIF", false);

        internal void CanDoPasteGIFformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, "GIF");

        internal void DoPasteBMPformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.Bitmap, false);

        internal void CanDoPasteBMPformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, DataFormats.Bitmap);

        internal void DoPasteEMFformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.EnhancedMetafile, false);

        /// <summary>The metafile on the clipboard is pasted as a PNG picture of it.</summary>
        internal void DoPasteEMF2PNGformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, DataFormats.EnhancedMetafile, true);

        internal void CanDoPasteEMFformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, DataFormats.EnhancedMetafile);

        internal void DoPasteSVGformat(object sender, ExecutedRoutedEventArgs e) => PasteClipboardFormat(e, "image/svg+xml", false);

        internal void CanDoPasteSVGformat(object sender, CanExecuteRoutedEventArgs e) => AllowClipboardFormat(e, "image/svg+xml");

        /// <summary>The clipboard format of a word-processing document.</summary>
        private const string DocxClipboardFormat = "Embedded Object";

        #endregion

        #region Format painter

        /// <summary>Picks up the selection's format; a double click (parameter "True") keeps painting until stopped.</summary>
        internal void DoFormatPainter(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelLib.IsInFormatPainterMode())
                ExcelLib.StopFormatPainter();
            else
                ExcelLib.StartFormatPainter(string.Equals(e.Parameter as string, bool.TrueString, StringComparison.OrdinalIgnoreCase));
            e.Handled = true;
        }

        internal void CanDoFormatPainter(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanApplyCellFormat);

        internal void DoApplyFormatPainter(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.ApplyFormatPainter);

        internal void CanApplyFormatPainter(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsInFormatPainterMode);

        #endregion

        #region Sort and filter

        internal void OnSortAscending(object sender, ExecutedRoutedEventArgs e) => Sort(e, false);

        internal void OnSortDescending(object sender, ExecutedRoutedEventArgs e) => Sort(e, true);

        /// <summary>
        /// Sorts the selection's rows by its active column. A selection inside data that goes on beyond it asks first
        /// whether to sort the whole data (expand) or the selection alone; cancelling sorts nothing.
        /// </summary>
        private void Sort(ExecutedRoutedEventArgs e, bool descending)
        {
            e.Handled = true;
            if (!AskToExpandSelection(1))
                return;
            ExcelLib.SortSelection(descending);
        }

        /// <summary>
        /// Where data goes on beyond the selection, asks through the message of that index (1: 1 expand, 2 continue,
        /// 0 cancel) and expands the selection to the data when asked; false when the user cancelled.
        /// </summary>
        private static bool AskToExpandSelection(int messageIndex)
        {
            if (!ExcelLib.SelectionHasAdjacentData())
                return true;
            int answer = MessageService.ShowMessage(messageIndex);
            if (answer == 1)
                ExcelLib.SelectCurrentRegion();
            return answer == 1 || answer == 2;
        }

        internal void CanSort(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanSort);

        internal void OnPutSelectedCellColorOnTop(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SortByActiveCellColor(false));

        internal void OnPutSelectedCellFontColorOnTop(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SortByActiveCellColor(true));

        internal void OnRemoveDuplicates(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (!AskToExpandSelection(2))
                return;
            var model = new Dialogs.RemoveDuplicatesViewModel();
            if (DialogService.ShowDialog(new Spreadsheet.Dialogs.RemoveDuplicatesDialog { DataContext = model }, sender) == true && model.GetColumns().Count > 0)
            {
                ExcelLib.RemoveDuplicates(model.GetColumns(), model.HasHeaders);
            }
        }

        internal void CanRemoveDuplicates(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanSort);

        /// <summary>Turns the filter buttons of the data around the selection (or its table) on or off.</summary>
        internal void OnToggleFilters(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.ToggleAutoFilter);

        internal void CanToggleFilters(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanToggleAutoFilter);

        internal void DoClearFilter(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ClearFilters();
            filterChanged();
            e.Handled = true;
        }

        internal void CanClearFilter(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasAppliedFilters);

        internal void DoReapplyFilter(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ReapplyFilter();
            filterChanged();
            e.Handled = true;
        }

        internal void CanReapplyFilter(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanReapplyFilter);

        internal void DoFilterByActiveCellValue(object sender, ExecutedRoutedEventArgs e) => FilterByActiveCell(e, ExcelLib.FilterByActiveCellValue);

        internal void CanFilterByActiveCellValue(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanFilterByActiveCell);

        internal void DoFilterByActiveCellColor(object sender, ExecutedRoutedEventArgs e) => FilterByActiveCell(e, ExcelLib.FilterByActiveCellColor);

        internal void CanFilterByActiveCellColor(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanFilterByActiveCell);

        internal void DoFilterByActiveCellFontColor(object sender, ExecutedRoutedEventArgs e) => FilterByActiveCell(e, ExcelLib.FilterByActiveCellFontColor);

        internal void CanFilterByActiveCellFontColor(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanFilterByActiveCell);

        private void FilterByActiveCell(ExecutedRoutedEventArgs e, Action engineCall)
        {
            engineCall();
            filterChanged();
            e.Handled = true;
        }

        internal void DoSelectTableColumnData(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.SelectTableColumnData);

        internal void DoSelectEntireTableColumn(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.SelectEntireTableColumn);

        internal void DoSelectTableRow(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.SelectTableRow);

        internal void CanSelectTableElements(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActiveCellInTable);

        #endregion

        #region Comments

        internal void OnDeleteComment(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Clear(DocComponent.docComments));

        internal void CanDeleteComment(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanClear(DocComponent.docComments));

        internal void OnPrevComment(object sender, ExecutedRoutedEventArgs e) => GoToComment(e, false);

        internal void CanPrevComment(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => FindComment(false) != null);

        internal void OnNextComment(object sender, ExecutedRoutedEventArgs e) => GoToComment(e, true);

        internal void CanNextComment(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => FindComment(true) != null);

        /// <summary>The cell of the next (or previous) comment of the active sheet after the active cell; null when there is none.</summary>
        private CellAddress FindComment(bool next)
        {
            CellAddress active = ActiveRange?.ActiveCell;
            if (active == null)
                return null;
            int row = active.Row, col = active.Col;
            bool found = next ? ExcelLib.GetNextCellComment(ref row, ref col) : ExcelLib.GetPrevCellComment(ref row, ref col);
            return found ? new CellAddress(row, col) : null;
        }

        private void GoToComment(ExecutedRoutedEventArgs e, bool next)
        {
            CellAddress cell = FindComment(next);
            if (cell != null)
            {
                ExcelLib.ActiveRange = new ExcelRange(cell);
            }
            e.Handled = true;
        }

        #endregion
    }
}
