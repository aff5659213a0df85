/*
 * Wires the formula box, cell protection, page layout and print setup, and pivot-table commands to
 * their handlers, and holds the handlers for moving the reference and the selection, editing in
 * the formula bar, error checking, data issues and pivot summarizing. Each Init method adds one
 * binding per routed command, pairing an execute handler with a can-execute handler, and many
 * commands share a handler or a can-execute check. Most handlers forward their work to View or to
 * the object returned by pivots() through null-conditional calls, so a command does nothing while
 * that target is null. Editing in the formula bar runs in two steps: an error check is selected
 * first, and the focus move is queued on the dispatcher to run later.
 */
using System;
using System.Windows.Input;
using System.Windows;
using ExcelLibInterop;
using Microsoft.Win32;
using QuareFen;
using System.Diagnostics.CodeAnalysis;
using Spreadsheet.Dialogs;
using Spreadsheet.ViewModels;

namespace Spreadsheet
{
    internal partial class CommandsDispatcher
    {
        /// <summary>
        /// Nearly every formula box command shares FBCommonCanExecute. CancelEditing,
        /// CancelTextChanges and CommitEditing use their own checks, and the function-insert
        /// commands are added through AddEditCB, not AddCB.
        /// </summary>
        private void InitFormulaBoxCBs(CommandBindingCollection cb)
        {
            AddCB(cb, ExcelApp.ExcelCommands.ApplyChangesAndMoveActiveCellOnEnter, DoApplyTextChangesAndMoveActiveCellOnEnter, FBCommonCanExecute);
            AddCB(cb, ExcelApp.ExcelCommands.SetRangeText, DoSetRangeText, FBCommonCanExecute);
            AddCB(cb, ExcelApp.ExcelCommands.ApplyChangesAndMoveActiveCell, DoApplyTextChangesAndMoveActiveCell, FBCommonCanExecute);
            AddCB(cb, ExcelApp.ExcelCommands.CancelChanges, DoCancelChanges, FBCommonCanExecute);
            // ApplyTextChanges is bound to the same handler as ApplyChangesAndMoveActiveCell, so
            // applying text from this command also moves the active cell.
            AddCB(cb, ExcelApp.ExcelCommands.ApplyTextChanges, DoApplyTextChangesAndMoveActiveCell, FBCommonCanExecute);
            AddCB(cb, ExcelApp.ExcelCommands.EditCell, DoEditCell, FBCommonCanExecute);
            AddCB(cb, ExcelApp.ExcelCommands.CancelEditing, DoCancelChanges, CanCancelChanges);
            // Escape in a formula box (and a box that loses the focus with its text unchanged) sends CancelTextChanges:
            // the edit ends and the cell keeps its text, as with CancelEditing.
            AddCB(cb, ExcelApp.ExcelCommands.CancelTextChanges, DoCancelChanges, CanCancelChanges);
            AddCB(cb, ExcelApp.ExcelCommands.CommitEditing, DoCommitEditing, CanCommitChanges);
            AddEditCB(cb, ExcelApp.ExcelCommands.InserFunction, DoInsertFunction, CanDoInsertFunction);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertAutoSumFunction, DoInsertAutoSumFunction, CanInsertAutoSumFunction);
            // The formula category commands execute DoNothing. Their binding exists so the
            // can-execute check, wrapped by EnabledWhileEditingRestricted over
            // CanDoInsertFunction, decides whether each category entry is enabled, in step with
            // Insert Function.
            AddCB(cb, ExcelApp.ExcelCommands.FinancialFormulas, DoNothing, EnabledWhileEditingRestricted(CanDoInsertFunction));
            AddCB(cb, ExcelApp.ExcelCommands.LogicalFormulas, DoNothing, EnabledWhileEditingRestricted(CanDoInsertFunction));
            AddCB(cb, ExcelApp.ExcelCommands.TextFormulas, DoNothing, EnabledWhileEditingRestricted(CanDoInsertFunction));
            AddCB(cb, ExcelApp.ExcelCommands.DateTimeFormulas, DoNothing, EnabledWhileEditingRestricted(CanDoInsertFunction));
            AddCB(cb, ExcelApp.ExcelCommands.ReferenceFormulas, DoNothing, EnabledWhileEditingRestricted(CanDoInsertFunction));
            AddCB(cb, ExcelApp.ExcelCommands.MathsFormulas, DoNothing, EnabledWhileEditingRestricted(CanDoInsertFunction));
            // The formula box expand toggle has its own can-execute check and does not use
            // FBCommonCanExecute.
            AddCB(cb, ExcelApp.ExcelCommands.FBToggleExpandCommand, DoFBToggleExpand, CanDoFBToggleExpand);
        }

        /// <summary>
        /// Registers the single protection command, the cell lock toggle, through AddEditCB.
        /// </summary>
        private void InitProtectionCBs(CommandBindingCollection cb)
        {
            AddEditCB(cb, ExcelApp.ExcelCommands.LockCell, DoLockCell, CanLockCell);
        }

        private void InitPageSetupCbs(CommandBindingCollection cb)
        {
            // LayoutMenuPageBreaks, MenuGridlines and LayoutMenuPrintArea follow the DoNothing
            // pattern: the binding only drives enabled state through a wrapped feature check, and
            // the commands under each menu carry the real handlers.
            AddCB(cb, ExcelApp.ExcelCommands.LayoutMenuPageBreaks, DoNothing, EnabledWhileEditingRestricted(CanUsePageBreaks));
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertPageBreaks, DoInsertPageBreaks, CanInsertPageBreaks);
            AddEditCB(cb, ExcelApp.ExcelCommands.RemovePageBreaks, DoRemovePageBreaks, CanRemovePageBreaks);
            AddEditCB(cb, ExcelApp.ExcelCommands.ResetAllPageBreaks, DoResetAllPageBreaks, CanResetPageBreaks);
            AddCB(cb, ExcelApp.ExcelCommands.ViewPageBreaks, DoToggleViewPageBreaks, CanToggleViewPageBreaks);
            AddCB(cb, ExcelApp.ExcelCommands.MenuGridlines, DoNothing, EnabledWhileEditingRestricted(CanMenuGridlines));
            AddCB(cb, ExcelApp.ExcelCommands.PageBreakPreview, DoTogglePageBreakPreviewMode, CanPageBreakPreview);
            AddCB(cb, ExcelApp.ExcelCommands.LayoutMenuPrintArea, DoNothing, EnabledWhileEditingRestricted(CanUsePrintArea));
            AddEditCB(cb, ExcelApp.ExcelCommands.SetPrintArea, DoSetPrintArea, CanSetPrintArea);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearPrintArea, DoClearPrintArea, CanClearPrintArea);
            AddEditCB(cb, ExcelApp.ExcelCommands.AddToPrintArea, DoAddToPrintArea, CanAddToPrintArea);
            // These page setup commands, from print gridlines to the page size and the custom
            // paper size, share CanSetPageSetupOptions, so one check enables or disables all of
            // them together.
            AddEditCB(cb, ExcelApp.ExcelCommands.PrintGridlines, DoTogglePrintGridlines, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.PrintHeadings, DoTogglePrintHeadings, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuLandscape, DoSetLandscape, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuPortrait, DoSetPortrait, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuNormal, DoSetNormalMargins, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuWide, DoSetWideMargins, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuNarrow, DoSetNarrowMargins, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutLastUsedMargins, DoSetLastMargins, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutCustomMargins, DoShowCustomMargins, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuPageSetup, DoShowPageSetupDialog, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertHeaderFooter, DoInsertHeaderFooter, CanSetPageSetupOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutMenuSize, DoSetPageSize, CanSetPageSetupOptions);
            // The scaling commands use CanSetPrintScaleOptions instead, so scaling can be enabled
            // apart from the other page setup options.
            AddEditCB(cb, ExcelApp.ExcelCommands.NoPintScaling, DoSetNoPintScaling, CanSetPrintScaleOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.FitOnOnePage, DoSetPrintFitOnOnePageScaling, CanSetPrintScaleOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.FitRowsOnOnePage, DoSetPrintFitRowsOnOnePageScaling, CanSetPrintScaleOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.FitColumnsOnOnePage, DoSetPrintFitColumnsOnOnePageScaling, CanSetPrintScaleOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.CustomScalingOptions, DoShowCustomScalingOptions, CanSetPrintScaleOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LastCustomScaling, DoSetLastCustomScaling, CanSetPrintScaleOptions);
            AddEditCB(cb, ExcelApp.ExcelCommands.LayoutCustomPaperSize, DoShowCustomPaperSize, CanSetPageSetupOptions);
        }

        /// <summary>
        /// Pivot commands are all added through AddEditCB, and their handlers forward to the object
        /// returned by pivots().
        /// </summary>
        private void InitPivotCBs(CommandBindingCollection cb)
        {
            // The six summarize variants and MoreSummarizingOptions all share
            // CanSumbarizePivotValueFieldBySum. They differ only in the SubtotalType that their
            // handlers pass on.
            AddEditCB(cb, ExcelApp.ExcelCommands.SumbarizePivotValueFieldBySum, DoSumbarizePivotValueFieldBySum, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.SumbarizePivotValueFieldByCount, DoSumbarizePivotValueFieldByCount, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.SumbarizePivotValueFieldByAverage, DoSumbarizePivotValueFieldByAverage, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.SumbarizePivotValueFieldByMax, DoSumbarizePivotValueFieldByMax, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.SumbarizePivotValueFieldByMin, DoSumbarizePivotValueFieldByMin, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.SumbarizePivotValueFieldByProduct, DoSumbarizePivotValueFieldByProduct, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearPivotTable, DoClearPivotTable, CanClearPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.MoreSummarizingOptions, DoMoreSummarizingOptions, CanSumbarizePivotValueFieldBySum);
            AddEditCB(cb, ExcelApp.ExcelCommands.RemoveSelectedPivotField, DoRemoveSelectedPivotField, CanRemoveSelectedPivotField);
            AddEditCB(cb, ExcelApp.ExcelCommands.SelectedPivotFieldSettings, DoSelectedPivotFieldSettings, CanChangeSelectePivotFieldSettings);
            AddEditCB(cb, ExcelApp.ExcelCommands.RefreshPivotTable, DoRefreshSelectedPivotTable, CanRefreshSelectedPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.RefreshAllPivotCaches, RefreshAllPivotCaches, CanRefreshAllPivotDataSources);
            AddEditCB(cb, ExcelApp.ExcelCommands.PivotFieldGroupBy, CreatePivotDateGrouping, CanCreatePivotDateGrouping);
            AddEditCB(cb, ExcelApp.ExcelCommands.PivotFieldUngroup, UngroupPivotField, CanUngroupPivotField);
            // Eight sort commands map onto two handlers. Label, date and value sorts all fall into
            // ascending or descending here, so any difference between them is not decided by this
            // binding.
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldLabelsAscending, SortPivotFieldAscending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldLabelsDescending, SortPivotFieldDescending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldLabelsSmallLarge, SortPivotFieldAscending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldLabelsLargeSmall, SortPivotFieldDescending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldLabelsOldNew, SortPivotFieldAscending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldLabelsNewOld, SortPivotFieldDescending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldValuesSmallLarge, SortPivotFieldAscending, CanSortPivotTable);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortPivotFieldValuesLargeSmall, SortPivotFieldDescending, CanSortPivotTable);
            // The four expand and collapse commands share one can-execute check,
            // CanExpandCollapsePivotField.
            AddEditCB(cb, ExcelApp.ExcelCommands.ExpandField, ExpandPivotField, CanExpandCollapsePivotField);
            AddEditCB(cb, ExcelApp.ExcelCommands.CollapseField, CollapsePivotField, CanExpandCollapsePivotField);
            AddEditCB(cb, ExcelApp.ExcelCommands.ExpandEntireField, ExpandEntirePivotField, CanExpandCollapsePivotField);
            AddEditCB(cb, ExcelApp.ExcelCommands.CollapseEntireField, CollapseEntirePivotField, CanExpandCollapsePivotField);
            AddEditCB(cb, ExcelApp.ExcelCommands.PlusMinusPivotButtons, TogglePlusMinusPivotExpandButtons, CanTogglePlusMinusExpandPivotButtons);
        }

        /// <summary>
        /// Each reference-move handler passes a SelectionMoveDirection, along with the original
        /// sender and arguments, on to View.MoveActiveReference. When View is null, the command
        /// does nothing.
        /// </summary>
        private void DoMoveReferencePageLeft(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.pageLeft, sender, e);
        }

        private void DoMoveReferenceDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.down, sender, e);
        }
        
        private void DoMoveReferenceUp(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.up, sender, e);
        }

        private void DoMoveReferenceRight(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.right, sender, e);
        }

        private void DoMoveReferenceLeft(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.left, sender, e);
        }

        private void DoMoveReferenceToBeginOfRow(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.startOfRow, sender, e);
        }

        /// <summary>
        /// The entireRow and entireColumn values go through the same move call as the arrow
        /// directions. Widening the reference to whole rows or columns is requested as just another
        /// direction.
        /// </summary>
        private void DoExpandReferenceToRows(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.entireRow, sender, e);
        }
        
        private void DoExpandReferenceToColumns(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.entireColumn, sender, e);
        }

        private void DoMoveReferenceToBeginSheet(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.startOfSheet, sender, e);
        }

        private void DoMoveReferenceToEndOfSheet(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.endOfSheet, sender, e);
        }

        private void DoMoveReferenceToTopEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.topEdgeOfData, sender, e);
        }

        private void DoMoveReferenceToBottomEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.bottomEdgeOfData, sender, e);
        }

        private void DoMoveReferenceToLeftEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.leftEdgeOfData, sender, e);
        }

        private void DoMoveReferenceToRightEdgeOfData(object sender, ExecutedRoutedEventArgs e)
        {
            // The direction is passed with the enum member name exactly as declared.
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.rightEdfeOfData, sender, e);
        }

        /// <summary>
        /// Opens the drop-down through the view. Like the other View calls, it does nothing when
        /// there is no view.
        /// </summary>
        private void DoOpenDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.OpenDropDown();
        }

        /// <summary>
        /// Conversion to numbers and ignoring errors both act on the current selection through the
        /// view. They take nothing from the command arguments.
        /// </summary>
        private void DoConvertSelectionToNumber(object sender, ExecutedRoutedEventArgs e)
        {
            View?.ConvertSelectionToNumber();
        }

        private void DoIgnoreSelectionErrors(object sender, ExecutedRoutedEventArgs e)
        {
            View?.IgnoreSelectionErrors();
        }

        private void DoOpenErrorCheckSmartTag(object sender, ExecutedRoutedEventArgs e)
        {
            View?.OpenErrorCheckSmartTag();
        }

        /// <summary>
        /// The next error check is selected first. The focus move is then queued rather than run at
        /// once, so the selection change is handled before the caret goes to the formula bar.
        /// </summary>
        private void DoEditInFormulaBar(object sender, ExecutedRoutedEventArgs e)
        {
            //++ select Next error (same as clicking Next error on the context menu)
            ExcelLib.SelectNextErrorCheck();

            // Background priority runs the queued call only after dispatcher work at higher
            // priorities, such as input, layout and rendering. The lambda keeps the original
            // sender and arguments for that later call.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => StartEditInFormulaBar(sender, e)));
        }

        /// <summary>
        /// If there is no formula box, or it is not visible, editing falls back to the in-cell path
        /// through DoEditCell. Otherwise the text edit gate must pass before keyboard focus moves
        /// to the box.
        /// </summary>
        private void StartEditInFormulaBar(object sender, ExecutedRoutedEventArgs e)
        {
            //++ move the caret to formula bar
            System.Windows.UIElement fb = Control?.FormulaBox;
            if (fb == null || fb.IsVisible == false)
            {
                DoEditCell(sender, e);
                return;
            }
            // The gate is checked only on the formula box path. When it refuses, the method
            // returns without focusing and without falling back to in-cell editing.
            if (!MiraLor.Commands.BeginEditGate.TryPassTextEditGate()) return;

            System.Windows.Input.Keyboard.Focus(fb);
        }

        /// <summary>
        /// Opens the file menu on its Settings entry, with SelectedOption set to 2. If there is no
        /// current app, or its main window is not an MSWindow, the null-conditional chain skips the
        /// call and nothing is shown.
        /// </summary>
        private void DoErrorCheckingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            (MiraLor.EldaNix.CurrentMSApp?.MainWindow as MiraLor.MSWindow)
                ?.ShowFileMenu(true, "Settings", false, new MiraLor.Controls.FileMenuWindow.SubMenuItemParameters() { SelectedOption = 2 });
        }

        /// <summary>
        /// When CreateOrNull yields no view model, no dialog opens. Instead, the document view
        /// model is asked to refresh its data issues, and that step is skipped as well if no
        /// document view model exists.
        /// </summary>
        private void DoDataIssues(object sender, ExecutedRoutedEventArgs e)
        {
            var dataIssuesViewModel = DataIssuesViewModel.CreateOrNull();
            if (dataIssuesViewModel is null)
            {
                ViewModelsFactory.DocumentViewModelOrNull?.RefreshDataIssues();
                return;
            }

            // The dialog is owned by the main window, and ShowDialog blocks this handler until the
            // dialog closes.
            var dataIssuesDialog = new DataIssuesDialog(dataIssuesViewModel)
            {
                Owner = MiraLor.EldaNix.Current.MainWindow
            };
            dataIssuesDialog.ShowDialog();
        }

        /// <summary>
        /// These four handlers move the selection rather than the active reference. They call
        /// View.MoveSelection with false as the second argument and do not forward the sender or
        /// the command arguments.
        /// </summary>
        private void DoMoveSelectionLeft(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(Spreadsheet.Views.SelectionMoveDirection.left, false);
        }
        
        private void DoMoveSelectionRight(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(Spreadsheet.Views.SelectionMoveDirection.right, false);
        }
        
        private void DoMoveSelectionDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(Spreadsheet.Views.SelectionMoveDirection.down, false);
        }
        
        private void DoMoveSelectionUp(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveSelection(Spreadsheet.Views.SelectionMoveDirection.up, false);
        }

        /// <summary>
        /// The page-move handlers follow the same forwarding pattern as the other reference moves,
        /// with page directions.
        /// </summary>
        private void DoMoveReferencePageRight(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.pageRight, sender, e);
        }

        private void DoMoveReferencePageUp(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.pageUp, sender, e);
        }
        
        private void DoMoveReferencePageDown(object sender, ExecutedRoutedEventArgs e)
        {
            View?.MoveActiveReference(Spreadsheet.Views.SelectionMoveDirection.pageDown, sender, e);
        }

        /// <summary>
        /// Forwards to the view, which brings the selected cell into view. Nothing happens when
        /// View is null.
        /// </summary>
        private void DoGotoSelectedCell(object sender, ExecutedRoutedEventArgs e)
        {
            View?.GotoSelectedCell();
        }

        /// <summary>
        /// Each summarize handler passes the sender, the arguments and one SubtotalType to
        /// SumbarizePivotValueFieldBy. When pivots() returns null, the command does nothing.
        /// </summary>
        private void DoSumbarizePivotValueFieldBySum(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.xlSum);
        }

        private void DoSumbarizePivotValueFieldByCount(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.xlCount);
        }

        private void DoSumbarizePivotValueFieldByMin(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.xlMin);
        }

        private void DoSumbarizePivotValueFieldByProduct(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.xlProduct);
        }

        /// <summary>
        /// MoreSummarizingOptions gets no SubtotalType. Choosing the summary is left to the
        /// pivots() object.
        /// </summary>
        private void DoMoreSummarizingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.MoreSummarizingOptions(sender, e);
        }

        private void DoSumbarizePivotValueFieldByMax(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.xlMax);
        }

        private void DoSumbarizePivotValueFieldByAverage(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SumbarizePivotValueFieldBy(sender, e, SubtotalType.xlAverage);
        }

        /// <summary>
        /// This check is shared by all summarize commands. If pivots() returns null, e.CanExecute
        /// keeps its default of false, so those commands stay disabled.
        /// </summary>
        private void CanSumbarizePivotValueFieldBySum(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanSumbarizePivotValueFieldBySum(sender, e);
        }

        /// <summary>
        /// Clearing a pivot table is forwarded as is, with the same null-conditional behaviour as
        /// the other pivot handlers.
        /// </summary>
        private void DoClearPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.ClearPivotTable(sender, e);
        }

        /// <summary>
        /// With no pivots() object, CanExecute stays false and Clear Pivot Table remains disabled.
        /// </summary>
        private void CanClearPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanClearPivotTable(sender, e);
        }

        /// <summary>
        /// Removing the selected field is forwarded to the pivots() object, which works out the
        /// field from its own state and the passed arguments.
        /// </summary>
        private void DoRemoveSelectedPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.RemoveSelectedPivotField(sender, e);
        }

        /// <summary>
        /// As with the other pivot checks, the result is left at false whenever pivots() returns
        /// null.
        /// </summary>
        private void CanRemoveSelectedPivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanRemoveSelectedPivotField(sender, e);
        }
    }
}
