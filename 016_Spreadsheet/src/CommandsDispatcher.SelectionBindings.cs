/*
 * Registers the selection, editing, clipboard, sorting, filtering and formatting commands on a WPF
 * CommandBindingCollection. InitSelectionCBs pairs each command with an execute handler and a
 * can-execute predicate through one of three helpers: AddCB, AddEditCB, or AddPremiumCB, which
 * also takes a text label. Many commands share one handler and one predicate, so different entry
 * points for the same action run the same code and are enabled together. Menu or split-button
 * parents bind DoNothing, so for them only the enablement matters. That enablement comes from a
 * predicate wrapped by EnabledWhileEditingRestricted.
 */
namespace Spreadsheet
{
    using System.Windows.Input;

    internal partial class CommandsDispatcher
    {
        /// <summary>
        /// Adds one binding per listed command. In WPF, a routed command that no binding handles
        /// reports that it cannot execute, so any command left out of this list is disabled unless
        /// another binding up the element tree handles it.
        /// </summary>
        void InitSelectionCBs(CommandBindingCollection cb)
        {
            // Enter-key processing goes through plain AddCB rather than AddEditCB. It is gated by
            // SelectionCommonCanExecute, the general selection predicate that many later entries
            // also use.
            AddCB(cb, ExcelApp.ExcelCommands.ProcessEnterKey, DoProcessEnterKey, SelectionCommonCanExecute);

            AddEditCB(cb, ExcelApp.ExcelCommands.ToggleMergeAndCenter, DoToggleMergeAndSplit, CanMergeAndCenter);
            AddEditCB(cb, ExcelApp.ExcelCommands.AutoFitButton, DoAutoFitSelectedColumns, CanAutoFitColumns);

            // AutoFitColumnWidth binds the same handler and predicate as AutoFitButton, so a
            // change to DoAutoFitSelectedColumns or CanAutoFitColumns affects both commands.
            AddEditCB(cb, ExcelApp.ExcelCommands.AutoFitColumnWidth, DoAutoFitSelectedColumns, CanAutoFitColumns);
            AddEditCB(cb, ExcelApp.ExcelCommands.AutoFitRowHeight, DoAutoFitSelectedRows, CanAutoFitRows);

            AddEditCB(cb, ExcelApp.ExcelCommands.HideRows, DoHideRows, CanHideRows);
            AddEditCB(cb, ExcelApp.ExcelCommands.UnHideRows, DoUnhideRows, CanUnhideRows);
            AddEditCB(cb, ExcelApp.ExcelCommands.HideColumns, DoHideColumns, CanHideColumns);
            AddEditCB(cb, ExcelApp.ExcelCommands.UnHideColumns, DoUnHideColumns, CanUnhideColumns);

            AddEditCB(cb, ExcelApp.ExcelCommands.InsertCellsBottom, DoInsertCellsBottom, CanInsertCells);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertCellsRight, DoInsertCellsRight, CanInsertCells);
            // InsertRowsAbove, InsertRows and InsertRow all run DoInsertRowsTop under
            // CanInsertRowsTop. The column commands follow the same pattern: InsertColumnsLeft,
            // InsertColumns and InsertColumn all run DoInsertColumnsLeft.
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertRowsAbove, DoInsertRowsTop, CanInsertRowsTop);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertRowsBelow, DoInsertRowsBelow, CanInsertRowsBelow);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertRows, DoInsertRowsTop, CanInsertRowsTop);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertColumnsLeft, DoInsertColumnsLeft, CanInsertColumnsLeft);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertColumnsRight, DoInsertColumnsRight, CanInsertColumnsRight);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertColumns, DoInsertColumnsLeft, CanInsertColumnsLeft);

            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteRows, DoDeleteRows, CanDeleteRows);
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteColumns, DoDeleteColumns, CanDeleteColumns);
            // The two directional cell deletions have separate handlers but share CanDeleteCells.
            // The shortcut variants below each have their own predicate.
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteCellsLeft, DoDeleteCellsLeft, CanDeleteCells);
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteCellsUp, DoDeleteCellsUp, CanDeleteCells);
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteCellsShortcut, DoDeleteCellsShortcut, CanDeleteCellsShortcut);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertCellsShortcut, DoInsertCellsShortcut, CanInsertCellsShortcut);
            // The split button's main part does not go through DoAutoSum. It calls
            // ExcelLib.AutoSum directly with the function name "Sum" and is gated by
            // SelectionCommonCanExecute rather than CanInsertFunction.
            AddEditCB(cb, ExcelApp.ExcelCommands.AutoSumSplitButton, (sender, e) => ExcelLibInterop.ExcelLib.AutoSum("Sum"),  SelectionCommonCanExecute);
            // Each of the six function entries (Sum through Median) has its own handler, but all
            // share CanInsertFunction, so they are enabled or disabled as a group.
            AddEditCB(cb, ExcelApp.ExcelCommands.Sum, DoAutoSum, CanInsertFunction);
            AddEditCB(cb, ExcelApp.ExcelCommands.Average, DoAutoAverage, CanInsertFunction);
            AddEditCB(cb, ExcelApp.ExcelCommands.Count, DoAutoCount, CanInsertFunction);
            AddEditCB(cb, ExcelApp.ExcelCommands.Max, DoAutoMax, CanInsertFunction);
            AddEditCB(cb, ExcelApp.ExcelCommands.Min, DoAutoMin, CanInsertFunction);
            AddEditCB(cb, ExcelApp.ExcelCommands.Median, DoAutoMedian, CanInsertFunction);

            // Each clear variant has its own handler and its own predicate, so each can be enabled
            // independently of the others.
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearAll, DoClearAll, CanClearAll);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearFormats, DoClearFormats, CanClearFormats);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearContents, DoClearContents, CanClearContents);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearHyperlinks, DoClearHyperlinks, CanClearHyperlinks);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearDatavalidations, DoClearDatavalidations, CanDatavalidations);
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearComments, DoClearComments, CanClearComments);

            // Copy, Cut and Paste are bound with plain AddCB, while the paste-special variants
            // below use AddEditCB.
            AddCB(cb, ExcelApp.ExcelCommands.Copy, DoCopy, CanCopy);
            AddCB(cb, ExcelApp.ExcelCommands.Cut, DoCut, CanCut);
            AddCB(cb, ExcelApp.ExcelCommands.Paste, DoPasteNormal, CanDoPaste);
            // PasteOptions does nothing when executed. Its enabled state is CanDoPaste wrapped by
            // EnabledWhileEditingRestricted.
            AddCB(cb, ExcelApp.ExcelCommands.PasteOptions, DoNothing, EnabledWhileEditingRestricted(CanDoPaste));
            
            // All eight paste-special entries, including the PasteSpecial dialog command, share
            // CanPasteSpecial.
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteFormulas, DoPasteFormulas, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteFormulaAndNumberFormats, DoPasteFormulaAndNumberFormats, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteValues, DoPasteValues, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteValuesAndNumberFormats, DoPasteValuesAndNumberFormats, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteFormatting, DoPasteFormatting, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteKeepSrcWidth, DoPasteKeepSrcWidth, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteComments, DoPasteComments, CanPasteSpecial);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteSpecial, DoPasteSpecial, CanPasteSpecial);

            AddEditCB(cb, ExcelApp.ExcelCommands.InsertColumn, DoInsertColumnsLeft, CanInsertColumnsLeft);
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteColumn, DoDeleteColumns, CanDeleteColumns);
            AddEditCB(cb, ExcelApp.ExcelCommands.HideColumn, DoHideColumns, CanHideColumns);
            AddEditCB(cb, ExcelApp.ExcelCommands.UnHideColumn, DoUnHideColumns, CanUnhideColumns);

            AddEditCB(cb, ExcelApp.ExcelCommands.InsertRow, DoInsertRowsTop, CanInsertRowsTop);
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteRow, DoDeleteRows, CanDeleteRows);
            // HideRow and UnHideRow reuse the plural row handlers but are gated by
            // SelectionCommonCanExecute instead of CanHideRows and CanUnhideRows. The column
            // counterparts above use the specific column predicates.
            AddEditCB(cb, ExcelApp.ExcelCommands.HideRow, DoHideRows, SelectionCommonCanExecute);
            AddEditCB(cb, ExcelApp.ExcelCommands.UnHideRow, DoUnhideRows, SelectionCommonCanExecute);
            // Conditional-format rule commands go through AddPremiumCB, each with a text label.
            // The command name HighlightCellRulles is kept exactly as the command defines it.
            AddPremiumCB(cb, ExcelApp.ExcelCommands.HighlightCellRulles, "Highlight Cell Rules", DoHighlightCellRulles, CanApplyConditionalFormat);

            AddPremiumCB(cb, ExcelApp.ExcelCommands.CustomFormulaRules, "Custom Formula", DoCustomFormulaRules, CanApplyConditionalFormat);
            AddPremiumCB(cb, ExcelApp.ExcelCommands.TopBottomAverageRules, "Top Bottom Average Rules", DoTopBottomAverageRules, CanApplyConditionalFormat);

            // The predefined data bar and color scale commands use AddEditCB rather than
            // AddPremiumCB, yet share CanApplyConditionalFormat with the premium rule commands.
            AddEditCB(cb, ExcelApp.ExcelCommands.PredefinedDataBarCF, DoPredefinedDataBarCF, CanApplyConditionalFormat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PredefinedColorScaleCF, DoPredefinedColorScaleCF, CanApplyConditionalFormat);
            // Both rule-clearing commands pass the same "Clear Rules" label but bind different
            // handlers and predicates.
            AddPremiumCB(cb, ExcelApp.ExcelCommands.ClearRulesFromSheet, "Clear Rules", DoClearRulesFromSheet, CanClearRulesFromSheet);
            AddPremiumCB(cb, ExcelApp.ExcelCommands.ClearRulesFromSelection, "Clear Rules", DoClearRulesFromSelection, CanClearRulesFromSelection);
            AddPremiumCB(cb, ExcelApp.ExcelCommands.ManageRules, "Manage Rules", DoManageRules, CanApplyConditionalFormat);

            AddEditCB(cb, ExcelApp.ExcelCommands.SortAscending, DoSortAscending, CanSort);
            // Sort, like the other DoNothing parents, only exposes an enabled state, derived from
            // CanSort.
            AddCB(cb, ExcelApp.ExcelCommands.Sort, DoNothing, EnabledWhileEditingRestricted(CanSort));
            AddEditCB(cb, ExcelApp.ExcelCommands.SortDescending, DoSortDescending, CanSort);
            // SortSmallLarge and SortOldNew reuse DoSortAscending, and SortLargeSmall and
            // SortNewOld reuse DoSortDescending. All of them are gated by CanSort.
            AddEditCB(cb, ExcelApp.ExcelCommands.SortSmallLarge, DoSortAscending, CanSort);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortLargeSmall, DoSortDescending, CanSort);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortOldNew, DoSortAscending, CanSort);
            AddEditCB(cb, ExcelApp.ExcelCommands.SortNewOld, DoSortDescending, CanSort);
            AddEditCB(cb, ExcelApp.ExcelCommands.CustomSort, DoCustomSort, CanCustomSort);
            AddEditCB(cb, ExcelApp.ExcelCommands.RemoveDuplicates, DoRemoveDuplicates, CanRemoveDuplicates);

            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteComment, DoDeleteComment, CanDeleteComment);
            // Comment navigation uses plain AddCB, unlike DeleteComment, which uses AddEditCB.
            AddCB(cb, ExcelApp.ExcelCommands.PrevComment, DoPrevComment, CanPrevComment);
            AddCB(cb, ExcelApp.ExcelCommands.NextComment, DoNextComment, CanNextComment);

            AddEditCB(cb, ExcelApp.ExcelCommands.InsertHyperlink, DoInsertHyperlink, CanInsertHyperlink);
            // EditHyperlink runs the same handler and predicate as InsertHyperlink.
            AddEditCB(cb, ExcelApp.ExcelCommands.EditHyperlink, DoInsertHyperlink, CanInsertHyperlink);
            // RemoveHyperlink runs DoClearHyperlinks, the ClearHyperlinks handler, but is gated by
            // SelectionCommonCanExecute instead of CanClearHyperlinks.
            AddEditCB(cb, ExcelApp.ExcelCommands.RemoveHyperlink, DoClearHyperlinks, SelectionCommonCanExecute);

            AddPremiumCB(cb, ExcelApp.ExcelCommands.AddName, "Define Names", DoAddName, CanAddName);
            // CreateNamesFromSelection and DefineNamesFromSelection, further down, bind the same
            // handler and predicate. This one goes through AddPremiumCB with a label; the other
            // goes through AddEditCB.
            AddPremiumCB(cb, ExcelApp.ExcelCommands.CreateNamesFromSelection, "Create Names from Selection", DoDefineNamesFromSelection, CanDefineNamesFromSelection);
            AddEditCB(cb, ExcelApp.ExcelCommands.NameManager, DoNameManager, CanShowNameManager);
            AddEditCB(cb, ExcelApp.ExcelCommands.RowHeight, DoRowHeight, CanSetRowHeight);
            AddEditCB(cb, ExcelApp.ExcelCommands.ColumnWidth, DoColumnWidth, CanSetColumnWidth);

            AddPremiumCB(cb, ExcelApp.ExcelCommands.DataValidation, "Data Validation", DoDataValidation, CanDoDataValidation);
            // DataValidation and DataValidations pass the same "Data Validation" label but run
            // different handlers under different predicates.
            AddPremiumCB(cb, ExcelApp.ExcelCommands.DataValidations, "Data Validation", ShowDataValidations, CanShowDataValidations);

            AddPremiumCB(cb, ExcelApp.ExcelCommands.FormatPainter, "Format Painter", DoFormatPainter, CanDoFormatPainter);
            // Applying the format painter is bound with plain AddCB, while starting it goes
            // through AddPremiumCB.
            AddCB(cb, ExcelApp.ExcelCommands.ApplyFormatPainter, DoApplyFormatPainter, CanApplyFormatPainter);

            AddEditCB(cb, ExcelApp.ExcelCommands.AutoFillTap, DoAutoFillTap, CanAutoFillTap);

            AddEditCB(cb, ExcelApp.ExcelCommands.QuickTextToColumns, DoTextToColumns, CanDoTextToColumns);


            // The current-date and current-time entries, and the copy-from-cell-above entries, are
            // all gated only by SelectionCommonCanExecute. The handler names are used as defined.
            AddEditCB(cb, ExcelApp.ExcelCommands.CurrentDateFormulaBox, DoCurrentDateInActiveSell, SelectionCommonCanExecute);
            AddEditCB(cb, ExcelApp.ExcelCommands.CurrentTimeFormulaBox, DoCurrentTimeInActiveSell, SelectionCommonCanExecute);
            AddEditCB(cb, ExcelApp.ExcelCommands.CopyValueFromCellAboveInActiveCell, DoCopyValueFromCellAboveInActiveCell, SelectionCommonCanExecute);
            AddCB(cb, ExcelApp.ExcelCommands.SelectionEnclosedByEmptyCells, DoSelectionEnclosedByEmptyCells, SelectionCommonCanExecute);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertSplitButton, DoInsertSplitButton, CanDoInsertSplitButton);
            AddEditCB(cb, ExcelApp.ExcelCommands.DeleteSplitButton, DoDeleteSplitButton, CanDoDeleteSplitButton);
            // FormatButton is another DoNothing parent. Its enablement is CanDoFormatButton
            // wrapped by EnabledWhileEditingRestricted.
            AddCB(cb, ExcelApp.ExcelCommands.FormatButton, DoNothing, EnabledWhileEditingRestricted(CanDoFormatButton));
            // The Format Cells dialog (the ribbon's More Borders opens it on its Border page).
            AddEditCB(cb, ExcelApp.ExcelCommands.FormatCellsDialog, DoFormatCellsDialog, FontCommonCanExecute);
            AddEditCB(cb, ExcelApp.ExcelCommands.CopyFormulaFromCellAboveInActiveCell, DoCopyFormulaFromCellAboveInActiveCell, SelectionCommonCanExecute);

            // These paste formatting variants are gated by CanDoPaste, the predicate plain Paste
            // uses, not by CanPasteSpecial.
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteUseThemeFormatting, DoPasteUseThemeFormatting, CanDoPaste);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteUseDestinationFormatting, DoPasteUseDestinationFormatting, CanDoPaste);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteKeepSourceFormatting, DoPasteKeepSourceFormatting, CanDoPaste);
            AddEditCB(cb, ExcelApp.ExcelCommands.PastePicture, DoPastePicture, CanDoPaste);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteKeepTextOnly, DoPasteKeepTextOnly, CanDoPaste);
            AddCB(cb, ExcelApp.ExcelCommands.PasteSpecialOptions, DoNothing, EnabledWhileEditingRestricted(CanDoPaste));

            // Each clipboard-format paste has its own predicate, so each is enabled based on its
            // own format.
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteDOCXformat, DoPasteDOCXformat, CanDoPasteDOCXformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteRTFformat, DoPasteRTFformat, CanDoPasteRTFformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteTEXTformat, DoPasteTEXTformat, CanDoPasteTEXTformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteHTMLformat, DoPasteHTMLformat, CanDoPasteHTMLformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PastePNGformat, DoPastePNGformat, CanDoPastePNGformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteJPGformat, DoPasteJPGformat, CanDoPasteJPGformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteGIFformat, DoPasteGIFformat, CanDoPasteGIFformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteBMPformat, DoPasteBMPformat, CanDoPasteBMPformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteEMFformat, DoPasteEMFformat, CanDoPasteEMFformat);
            // The EMF-to-PNG paste reuses CanDoPasteEMFformat, so it is enabled exactly when the
            // plain EMF paste is.
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteEMF2PNGformat, DoPasteEMF2PNGformat, CanDoPasteEMFformat);
            AddEditCB(cb, ExcelApp.ExcelCommands.PasteSVGformat, DoPasteSVGformat, CanDoPasteSVGformat);

            AddCB(cb, ExcelApp.ExcelCommands.FindNextShortcut, DoFindNextShortcut, SelectionCommonCanExecute);
            // Both insert-and-paste directions share CanDoInsertPaste.
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertCellsRightPaste, DoInsertCellsRightPaste, CanDoInsertPaste);
            AddEditCB(cb, ExcelApp.ExcelCommands.InsertCellsBottomPaste, DoInsertCellsBottomPaste, CanDoInsertPaste);

            // Setting the fill colour is gated only by the general selection predicate.
            AddEditCB(cb, ExcelApp.ExcelCommands.SetFillColor, DoSetSelectionFillColor, SelectionCommonCanExecute);

            AddEditCB(cb, ExcelApp.ExcelCommands.DefineNamesFromSelection, DoDefineNamesFromSelection, CanDefineNamesFromSelection);
            AddPremiumCB(cb, ExcelApp.ExcelCommands.Filter, "Filter", DoToggleFilters, CanToggleFilters);
            AddEditCB(cb, ExcelApp.ExcelCommands.FillDown, DoFillDown, CanFillDown);
            AddEditCB(cb, ExcelApp.ExcelCommands.FillRight, DoFillRight, CanFillRight);
            AddEditCB(cb, ExcelApp.ExcelCommands.FillUp, DoFillUp, CanFillUp);
            AddEditCB(cb, ExcelApp.ExcelCommands.FillLeft, DoFillLeft, CanFillLeft);
            // Both color-on-top commands are gated by CanSort, the predicate the sort commands
            // use.
            AddEditCB(cb, ExcelApp.ExcelCommands.PutCellColorOnTop, DoPutSelectedCellColorOnTop, CanSort);
            AddEditCB(cb, ExcelApp.ExcelCommands.PutCellFontColorOnTop, DoPutSelectedCellFontColorOnTop, CanSort);
            // The three table-selection commands use plain AddCB and share CanSelectTableElements.
            AddCB(cb, ExcelApp.ExcelCommands.SelectTableColumnData, DoSelectTableColumnData, CanSelectTableElements);
            AddCB(cb, ExcelApp.ExcelCommands.SelectEntireTableColumn, DoSelectEntireTableColumn, CanSelectTableElements);
            AddCB(cb, ExcelApp.ExcelCommands.SelectTableRow, DoSelectTableRow, CanSelectTableElements);

            // Each filter operation has its own predicate, unlike the Filter toggle above, which
            // is a premium binding labelled "Filter".
            AddEditCB(cb, ExcelApp.ExcelCommands.ClearFilter, DoClearFilter, CanClearFilter);
            AddEditCB(cb, ExcelApp.ExcelCommands.ReapplyFilter, DoReapplyFilter, CanReapplyFilter);
            AddEditCB(cb, ExcelApp.ExcelCommands.FilterByActiveCellValue, DoFilterByActiveCellValue, CanFilterByActiveCellValue);
            AddEditCB(cb, ExcelApp.ExcelCommands.FilterByActiveCellColor, DoFilterByActiveCellColor, CanFilterByActiveCellColor);
            AddEditCB(cb, ExcelApp.ExcelCommands.FilterByActiveCellFontColor, DoFilterByActiveCellFontColor, CanFilterByActiveCellFontColor);
            // ApplyCheckBoxFormat shares FontCommonCanExecute with the Format Cells dialog command
            // rather than using a selection predicate.
            AddEditCB(cb, ExcelApp.ExcelCommands.ApplyCheckBoxFormat, DoApplyCheckBoxFormat, FontCommonCanExecute);
        }
    }
}
