/*
 * Routes WPF routed-command Executed and CanExecute callbacks to the objects that do the work: the
 * formula box, the document, the selection, the protection helper, the test helpers or the hosting
 * control. Each target is looked up on every call through formulaBox(), doc(), selection(),
 * prot(), tests() or the Control property. Nearly all handlers are one-line forwards that pass
 * sender and the event args through unchanged, so the target sets CanExecute or performs the
 * action itself. Every forward uses the null-conditional operator. A null target therefore turns
 * an Executed call into a no-op and leaves CanExecute at its WPF default of false, which disables
 * the command. The comment commands are the exception: they inspect the threaded-comments view
 * model and the comments sidebar before choosing one of three actions.
 */
using System;
using System.Windows.Input;
using OfficeSuite.Wpf.Controls.Comments;
using Spreadsheet.Services;

namespace Spreadsheet;

/// <summary>
/// Specific part of <see cref="ExcelControl"/> responsible for handling RoutedCommand-s
/// </summary>
partial class CommandsDispatcher
{
    #region Formula bar commands

    #region Escape

    /// <summary>
    /// Escape is delegated to the formula box. When formulaBox() yields null, nothing runs and
    /// CanCancelChanges leaves CanExecute false, so the command stays disabled.
    /// </summary>
    private void DoCancelChanges(object sender, ExecutedRoutedEventArgs e) { formulaBox()?.DoCancelChanges(sender, e); }
    private void CanCancelChanges(object sender, CanExecuteRoutedEventArgs e) { formulaBox()?.CanCancelChanges(sender, e); }

    /// <summary>
    /// The Do and Can names differ here (Editing versus Changes), and each forwards to the formula
    /// box method of the same name.
    /// </summary>
    private void DoCommitEditing(object sender, ExecutedRoutedEventArgs e) { formulaBox()?.DoCommitEditing(sender, e); }
    private void CanCommitChanges(object sender, CanExecuteRoutedEventArgs e) { formulaBox()?.CanCommitChanges(sender, e); }

    #endregion

    #region Functions

    /// <summary>
    /// Function insertion targets the formula box rather than the document, so its availability
    /// depends on formulaBox() returning an instance.
    /// </summary>
    private void DoInsertFunction(object sender, ExecutedRoutedEventArgs e) { formulaBox()?.DoInsertFunction(sender, e); }
    private void CanDoInsertFunction(object sender, CanExecuteRoutedEventArgs e) { formulaBox()?.CanDoInsertFunction(sender, e); }

    private void DoInsertAutoSumFunction(object sender, ExecutedRoutedEventArgs e) { formulaBox()?.DoInsertAutoSumFunction(sender, e); }
    private void CanInsertAutoSumFunction(object sender, CanExecuteRoutedEventArgs e) { formulaBox()?.CanInsertAutoSumFunction(sender, e); }

    #endregion

    #region Expand button

    /// <summary>
    /// The handler names carry an extra prefix that the formula box methods ToggleExpand and
    /// CanToggleExpand lack.
    /// </summary>
    private void DoFBToggleExpand(object sender, ExecutedRoutedEventArgs e) { formulaBox()?.ToggleExpand(sender, e); }
    private void CanDoFBToggleExpand(object sender, CanExecuteRoutedEventArgs e) { formulaBox()?.CanToggleExpand(sender, e); }

    #endregion

    #endregion


   
    #region Ribbon commands

    #region View tab
        
    /// <summary>
    /// View-tab toggles forward to the document for both execution and availability. When doc()
    /// yields null, the gridlines, headings and freeze commands are all disabled.
    /// </summary>
    private void DoToggleGridlinesVisibility(object sender, ExecutedRoutedEventArgs e) { doc()?.DoToggleGridlinesVisibility(sender, e); }
    private void CanToggleGridlinesVisibility(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanToggleGridlinesVisibility(sender, e); }

    private void DoToggleHeadingsVisibility(object sender, ExecutedRoutedEventArgs e) { doc()?.DoToggleHeadingsVisibility(sender, e); }
    private void CanToggleHeadingsVisibility(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanToggleHeadingsVisibility(sender, e); }

    private void DoToggleFreeze(object sender, ExecutedRoutedEventArgs e) { doc()?.DoToggleFreeze(sender, e); }
    private void CanToggleFreeze(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanToggleFreeze(sender, e); }

    #region Cancel Operation

    /// <summary>
    /// Cancel Operation sits inside the View tab region but, like the toggles, is decided entirely
    /// by the document.
    /// </summary>
    private void DoCancelOperation(object sender, ExecutedRoutedEventArgs e) { doc()?.DoCancelOperation(sender, e); }
    private void CanCancelOperation(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanCancelOperation(sender, e); }
        
    #endregion

    #endregion

    #region Insert tab

    #region Chart

    /// <summary>
    /// Insert Chart, Insert Chart In New Sheet and Insert Default Chart are separate Executed
    /// handlers. CanInsertChart is the only CanExecute handler in the Chart region.
    /// </summary>
    private void DoInsertChart(object sender, ExecutedRoutedEventArgs e) { doc()?.DoInsertChart(sender, e); }

    private void DoInsertChartInNewSheet(object sender, ExecutedRoutedEventArgs e) { doc()?.DoInsertChartInNewSheet(sender, e); }

    private void DoInsertDefaultChart(object sender, ExecutedRoutedEventArgs e) { doc()?.DoInsertDefaultChart(sender, e); }

    /// <summary>
    /// Maps onto the document's IsInsertChartEnabled, which does not follow the Can prefix used by
    /// the other document checks, so search for that name when tracing chart enablement.
    /// </summary>
    private void CanInsertChart(object sender, CanExecuteRoutedEventArgs e) { doc()?.IsInsertChartEnabled(sender, e); }

    #endregion

    #region Chart sidebar

    /// <summary>
    /// The format-chart sidebar and the change-data-range sidebar each have their own document
    /// check.
    /// </summary>
    private void DoShowFormatChartSideBar(object sender, ExecutedRoutedEventArgs e) { doc()?.DoShowFormatChartSideBar(sender, e); }
    private void CanShowFormatChartSideBar(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanShowFormatChartSideBar(sender, e); }
    private void DoShowChangeChartDataRange(object sender, ExecutedRoutedEventArgs e) { doc()?.DoShowChangeChartDataRange(sender, e); }
    private void CanShowChangeChartDataRange(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanShowChangeChartDataRange(sender, e); }

    #endregion

    #region Drawings

    private void DoShowFormatShapeSideBar(object sender, ExecutedRoutedEventArgs e) { doc()?.DoShowFormatShapeSideBar(sender, e); }
    private void CanShowFormatShapeSideBar(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanShowFormatShapeSideBar(sender, e); }

    #endregion

    #region Refresh

    /// <summary>
    /// The pivot table sidebar handlers sit in the region named Refresh. Both forward to document
    /// methods with matching names.
    /// </summary>
    private void DoShowPivotTableSidebar(
        object sender, ExecutedRoutedEventArgs e) { doc()?.DoShowPivotTableSidebar(sender, e); }

    private void CanShowPivotTableSidebar(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanShowPivotTableSidebar(sender, e); }

    #endregion

    #region Picture

    /// <summary>
    /// CanInsertPicture is the only picture-insert check here. The online variant calls the
    /// document's InsertOnlinePictures, which has no Do prefix.
    /// </summary>
    private void DoInsertPicture( object sender, ExecutedRoutedEventArgs e) { doc()?.DoInsertPicture(sender, e); }
    private void DoInsertOnlinePictures( object sender, ExecutedRoutedEventArgs e) { doc()?.InsertOnlinePictures(sender, e); }
    private void CanInsertPicture(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanInsertPicture(sender, e); }
    /// <summary>
    /// Save-as-picture is checked by CanSaveSelectedAsImage, whose name differs from the execute
    /// handler, so keep the pair together when renaming.
    /// </summary>
    private void SaveAsPicture(object sender, ExecutedRoutedEventArgs e) { doc()?.SaveAsPicture(sender, e); }
    private void CanSaveSelectedAsImage(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanSaveSelectedAsImage(sender, e); }
    /// <summary>
    /// Shape and text box insertion both forward to methods without the Do prefix. CanInsertShape
    /// is the one check next to them.
    /// </summary>
    private void InsertShapeSelected(object sender, ExecutedRoutedEventArgs e) { doc()?.InsertShapeSelected(sender, e); }
    private void InsertTextBoxSelected(object sender, ExecutedRoutedEventArgs e) { doc()?.InsertTextBoxSelected(sender, e); }
    private void CanInsertShape(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanInsertShape(sender, e); }

    #endregion

    #region OriginalPicture

    /// <summary>
    /// Saving the original picture is checked by CanSaveSelectedImage, which is a different method
    /// from CanSaveSelectedAsImage above. Changing the picture from file or online sits beside a
    /// single CanChangePicture check.
    /// </summary>
    private void SaveOriginalPicture(object sender, ExecutedRoutedEventArgs e) { doc()?.SaveOriginalPicture(sender, e); }
    private void CanSaveSelectedImage(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanSaveSelectedImage(sender, e); }
    private void ChangePictureFile(object sender, ExecutedRoutedEventArgs e) { doc()?.ChangePictureFile(sender, e); }
    private void ChangePictureOnline(object sender, ExecutedRoutedEventArgs e) { doc()?.ChangePictureOnline(sender, e); }
    private void CanChangePicture(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanChangePicture(sender, e); }

    #endregion

    #region Find/Replace

    /// <summary>
    /// Find and Replace each call their own document check, so the document can enable Replace
    /// independently of Find.
    /// </summary>
    private void DoFind(object sender, ExecutedRoutedEventArgs e) { doc()?.DoFind(sender, e); }
    private void CanFind(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanFind(sender, e); }
    private void DoReplace(object sender, ExecutedRoutedEventArgs e) { doc()?.DoReplace(sender, e); }
    private void CanReplace(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanReplace(sender, e); }

    #endregion

    #region Recalculate Document

    private void DoRecalculate(object sender, ExecutedRoutedEventArgs e) { doc()?.DoRecalculate(sender, e); }
    private void CanRecalculate(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanRecalculate(sender, e); }

    #endregion

    #region Data Validation - Circle Invalid

    /// <summary>
    /// Circle-invalid data validation is decided by the document, while the Data Validation dialog
    /// check further down goes through the selection instead.
    /// </summary>
    private void DoDVCircles(object sender, ExecutedRoutedEventArgs e) { doc()?.DoDVCircles(sender, e); }
    private void CanDoDVCircles(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanDoDVCircles(sender, e); }

    #endregion

    #region Protection

    /// <summary>
    /// Protect and unprotect are checked separately, and the document decides which of them is
    /// enabled.
    /// </summary>
    private void DoProtectSheet(object sender, ExecutedRoutedEventArgs e) { doc()?.DoProtectSheet(sender, e); }
    private void CanProtectSheet(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanProtectSheet(sender, e); }
    private void DoUnProtectSheet(object sender, ExecutedRoutedEventArgs e) { doc()?.DoUnProtectSheet(sender, e); }
    private void CanUnProtectSheet(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanUnProtectSheet(sender, e); }

    #endregion

    #region Goto
    /// <summary>
    /// Goto Name is a document command. The internal Goto commands further down use the hosting
    /// control and the selection instead.
    /// </summary>
    private void DoGotoName(object sender, ExecutedRoutedEventArgs e) { doc()?.DoGotoName(sender, e); }
    private void CanGotoName(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanGotoName(sender, e); }
    #endregion

    #region Tables

    /// <summary>
    /// The table commands forward to document methods without the Do prefix: InsertTable,
    /// InsertPivotTable and FormatTable.
    /// </summary>
    private void DoInsertTable(
        object sender, ExecutedRoutedEventArgs e) { doc()?.InsertTable(sender, e); }
    private void CanInsertTable(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanInsertTable(sender, e); }

    private void DoInsertPivotTable(
        object sender, ExecutedRoutedEventArgs e) { doc()?.InsertPivotTable(sender, e); }
    private void CanInsertPivotTable(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanInsertPivotTable(sender, e); }

    private void DoFormatTable(
        object sender, ExecutedRoutedEventArgs e) { doc()?.FormatTable(sender, e); }
    /// <summary>
    /// Format Table uses the document's generic CommonCanExecute rather than a table-specific
    /// check. Edit Object below uses the same one.
    /// </summary>
    private void CanFormatTable(object sender, CanExecuteRoutedEventArgs e) { doc()?.CommonCanExecute(sender, e); }


    #endregion

    #region Data Validation

    private void ShowDataValidations(object sender, ExecutedRoutedEventArgs e) { doc()?.ShowDataValidations(sender, e); }
    /// <summary>
    /// Execution goes to the document, but availability is asked of the selection. With selection()
    /// null the command is disabled even when doc() returns a document.
    /// </summary>
    private void CanShowDataValidations(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanDoDataValidation(sender, e); }

    #endregion

    #region Edit Object

    private void DoEditObject(object sender, ExecutedRoutedEventArgs e) { doc()?.EditObject(sender, e); }
    private void CanEditObject(object sender, CanExecuteRoutedEventArgs e) { doc()?.CommonCanExecute(sender, e); }

    #endregion

    #endregion

    #region Data tab

    #region Outline

    #region Group Rows

    /// <summary>
    /// Group Rows, Group Columns and Group Data each execute on the document. The grouping check
    /// sits in the separate CanGroup handler.
    /// </summary>
    private void DoGroupRows(object sender, ExecutedRoutedEventArgs e) { doc()?.GroupRows(sender, e); }

    #endregion

    #region Group Columns

    private void DoGroupColumns(object sender, ExecutedRoutedEventArgs e) { doc()?.GroupColumns(sender, e); }

    #endregion

    #region Group Data

    private void DoDataGroup(object sender, ExecutedRoutedEventArgs e) { doc()?.DataGroup(sender, e); }

    #endregion

    #region Group All

    /// <summary>
    /// CanGroup is the one grouping check here, placed under the region named Group All.
    /// </summary>
    private void CanGroup(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanGroup(sender, e); }

    #endregion

    #region Ungroup Rows

    private void DoUngroupRows(object sender, ExecutedRoutedEventArgs e) { doc()?.UngroupRows(sender, e); }

    #endregion

    #region Ungroup Columns

    private void DoUngroupColumns(object sender, ExecutedRoutedEventArgs e) { doc()?.UngroupColumns(sender, e); }

    #endregion

    #region Ungroup Data

    private void DoDataUngroup(object sender, ExecutedRoutedEventArgs e) { doc()?.DataUngroup(sender, e); }

    #endregion

    #region Ungroup All

    /// <summary>
    /// CanUngroup plays the same role for the three ungroup commands above it.
    /// </summary>
    private void CanUngroup(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanUngroup(sender, e); }

    #endregion

    #region Ungroup and Clear Outlines

    /// <summary>
    /// Ungroup and Clear Outlines has its own document check instead of relying on CanUngroup.
    /// </summary>
    private void DoUngroupClearOutlines(object sender, ExecutedRoutedEventArgs e) { doc()?.UngroupClearOutlines(sender, e); }
    private void CanUngroupClearOutlines(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanUngroupClearOutlines(sender, e); }

    #endregion

    #region Show Details

    /// <summary>
    /// The execute side calls DataShowDetail and DataHideDetail, while the checks are named
    /// CanOutlineShowDetails and CanOutlineHideDetails.
    /// </summary>
    private void DoDataShowDetail(object sender, ExecutedRoutedEventArgs e) { doc()?.DataShowDetail(sender, e); }
    private void CanOutlineShowDetails(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanOutlineShowDetails(sender, e); }

    #endregion

    #region Hide Details

    private void DoDataHideDetail(object sender, ExecutedRoutedEventArgs e) { doc()?.DataHideDetail(sender, e); }
    private void CanOutlineHideDetails(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanOutlineHideDetails(sender, e); }

    #endregion

    #region SubTotal

    private void DoDataSubTotal(object sender, ExecutedRoutedEventArgs e) { doc()?.DataSubTotal(sender, e); }
    private void CanDataSubTotal(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanDataSubTotal(sender, e); }

    #endregion

    #endregion

    #region Refresh External Links

    private void DoDataRefreshExternalLinks(object sender, ExecutedRoutedEventArgs e) { doc()?.DoDataRefreshExternalLinks(sender, e); }
    private void CanDataRefreshExternalLinks(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanDataRefreshExternalLinks(sender, e); }

    #endregion

    #endregion
    #region Details tab

    #region Formula Auditing

    private void DoFocusCell(object sender, ExecutedRoutedEventArgs e) { doc()?.DoFocusCell(sender, e); }
    private void CanFocusCell(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanFocusCell(sender, e); }

    #endregion

    #region Translation

    private void DoTranslate(object sender, ExecutedRoutedEventArgs e) { doc()?.DoTranslate(sender, e); }
    private void CanTranslate(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanTranslate(sender, e); }

    #endregion

    #endregion
    
    #region Sheet tab

    #region RTL

    /// <summary>
    /// The execute side calls ToggleRTLSheetOrientation on the document, without the Do prefix.
    /// </summary>
    private void DoToggleRTLSheetOrientation(object sender, ExecutedRoutedEventArgs e) {doc()?.ToggleRTLSheetOrientation(sender, e); }
    private void CanToggleRTLSheetOrientation(object sender, CanExecuteRoutedEventArgs e) {doc()?.CanToggleRTLSheetOrientation(sender, e); }

    #endregion
        
    #region Import Text Data

    private void DoImportTextData(object sender, ExecutedRoutedEventArgs e) { doc()?.DoImportTextData(sender, e); }
    private void CanImportTextData(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanImportTextData(sender, e); }

    #endregion

    #region ETC: Testing, Macro recording

    #region Macro recording

    /// <summary>
    /// Starting and stopping macro recording have no CanExecute handlers beside them. CanDoMacro
    /// and CanDoChartMacro further down are the macro checks here.
    /// </summary>
    private void DoRecordMacro(object sender, ExecutedRoutedEventArgs e) { doc()?.DoRecordMacro(sender, e); }
    private void DoStopRecordMacro(object sender, ExecutedRoutedEventArgs e) { doc()?.DoStopRecordMacro(sender, e); }
    #endregion
    #region Status buttons

    /// <summary>
    /// The testing and status commands split between doc() and tests(). Open in Excel, reopen,
    /// undo/redo-all and restore-in-new-window go to tests(), so they do nothing when tests()
    /// yields null, even if a document exists.
    /// </summary>
    private void DoTestingButtonTrigger(object sender, ExecutedRoutedEventArgs e) { doc()?.DoTestingButtonTrigger(sender, e); }

    private void DoOpenInExcel(object sender, ExecutedRoutedEventArgs e) { tests()?.DoOpenInExcel(sender, e); }
    private void DoTestReopen(object sender, ExecutedRoutedEventArgs e) { tests()?.DoTestReopen(sender, e); }
    private void CanOpenInExcel(object sender, CanExecuteRoutedEventArgs e) { tests()?.CanOpenInExcel(sender, e); }
    private void DoReplayMacro(object sender, ExecutedRoutedEventArgs e) { doc()?.DoReplayMacro(sender, e); }
    private void DoUndoRedoAll(object sender, ExecutedRoutedEventArgs e) { tests()?.DoUndoRedoAll(sender, e); }
    private void DoRestoreInNewWindow(object sender, ExecutedRoutedEventArgs e) { tests()?.DoRestoreInNewWindow(sender, e); }
    private void DoMacroDataCheckPoint(object sender, ExecutedRoutedEventArgs e) { doc()?.DoMacroDataCheckPoint(sender, e); }
    private void CanDoMacro(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanDoMacro(sender, e); }
    /// <summary>
    /// Forwards to the document method spelled CanDoTestingButtonTriggero, and the call must match
    /// that spelling exactly.
    /// </summary>
    private void CanDoTestingButtonTrigger(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanDoTestingButtonTriggero(sender, e); }
    private void CanDoChartMacro(object sender, CanExecuteRoutedEventArgs e) { doc()?.CanDoChartMacro(sender, e); }
    /// <summary>
    /// The check uses the spelling CanDeveloprRestore in both this handler and the document method,
    /// unlike the execute handler DoDeveloperRestore.
    /// </summary>
    private void DoDeveloperRestore(object sender, ExecutedRoutedEventArgs e) { doc()?.DeveloperRestore(sender, e); }
    private void CanDeveloprRestore(object sender, CanExecuteRoutedEventArgs e){doc()?.CanDeveloprRestore(sender,e);}

    #endregion
        
    #endregion

    #endregion

    #endregion

    #region Internal commands

    #region Protection

    /// <summary>
    /// Lock Cell goes to the protection helper returned by prot(), whose CommonCanExecute decides
    /// availability.
    /// </summary>
    private void DoLockCell(object sender, ExecutedRoutedEventArgs e) { prot()?.DoLockCell(sender, e); }
    private void CanLockCell(object sender, CanExecuteRoutedEventArgs e) { prot()?.CommonCanExecute(sender, e); }

    #endregion

    #region Goto

    /// <summary>
    /// The hosting control shows the Goto UI, while availability comes from the selection's
    /// CanGotoCell. The command only works when both Control and selection() are non-null.
    /// </summary>
    private void DoShowGotoUI(object sender, ExecutedRoutedEventArgs e) { Control?.ShowGotoUI(sender, e); }
    private void CanGotoCell(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanGotoCell(sender, e); }

    #endregion

    #region Comments

    /// <summary>
    /// Chooses one of three actions in priority order. It refocuses a comment already being edited;
    /// otherwise it lets the control insert a comment when the comments sidebar is hidden;
    /// otherwise it adds a temporary thread in the visible sidebar.
    /// </summary>
    private void DoInsertComment(object sender, ExecutedRoutedEventArgs e)
    {
        // The null-conditional read yields a null view model when DocumentViewModelOrNull returns
        // null.
        var viewModel = Spreadsheet.ViewModels.ViewModelsFactory.DocumentViewModelOrNull?.ThreadedCommentsViewModel;
        // Comparing with true treats a null view model as not editing, so control falls through to
        // the sidebar checks.
        if (viewModel?.IsEditing() == true)
        {
            // An active edit takes precedence: focus returns to the comment being edited and
            // nothing new is inserted. The BoolResultEventArgs instance is created fresh and its
            // result is not read afterwards.
            viewModel.RequestFocusEditedComment(this, new BoolResultEventArgs());
        }
        else
        if (!SideBarsService.IsSideBarVisible("CommentsSideBar"))
        {
            // With the sidebar hidden, insertion goes through the hosting control, which receives
            // the original sender and args.
            Control?.OnInsertComment(sender, e);
        }
        else
        {
            // Only doc() is null-checked here, so ThreadedCommentsViewModel and its ActiveModel
            // must be non-null whenever the sidebar is visible. The command runs with a null
            // parameter.
            doc()?.ThreadedCommentsViewModel.ActiveModel.AddTemporaryThreadCommand.Execute(null);
        }
    }

    /// <summary>
    /// Availability for every insert path comes from the control alone, whatever the sidebar state.
    /// </summary>
    private void CanInsertComment(object sender, CanExecuteRoutedEventArgs e) { Control?.CanInsertComment(sender, e); }
    
    private void DoInsertOrEditComment(object sender, ExecutedRoutedEventArgs e) { Control?.OnInsertOrEditComment(sender, e); }
    private void CanInsertOrEditComment(object sender, CanExecuteRoutedEventArgs e) { Control?.CanInsertOrEditComment(sender, e); }
    
    /// <summary>
    /// Follows the same priority order as DoInsertComment. The hidden-sidebar path edits through
    /// the control, and the visible-sidebar path starts a new reply instead of a new thread.
    /// </summary>
    private void DoEditComment(object sender, ExecutedRoutedEventArgs e)
    {
        var viewModel = Spreadsheet.ViewModels.ViewModelsFactory.DocumentViewModelOrNull?.ThreadedCommentsViewModel;
        if (viewModel?.IsEditing() == true)
        {
            viewModel.RequestFocusEditedComment(this, new BoolResultEventArgs());
        }
        else
        if (!SideBarsService.IsSideBarVisible("CommentsSideBar"))
        {
            Control?.OnEditComment(sender,e);
        }
        else
        {
            // Uses doc() rather than the view model read above, and calls NewReply on the
            // document's ThreadedCommentsViewModel without a null check on that property.
            doc()?.ThreadedCommentsViewModel.NewReply();
        }
    }

    private void CanEditComment(object sender, CanExecuteRoutedEventArgs e) { Control?.CanEditComment(sender, e); }

    /// <summary>
    /// Selecting table column data or the entire table column forwards to the selection, with no
    /// CanExecute handler beside them.
    /// </summary>
    private void DoSelectTableColumnData(object sender, ExecutedRoutedEventArgs e) { selection()?.DoSelectTableColumnData(sender, e); }
    private void DoSelectEntireTableColumn(object sender, ExecutedRoutedEventArgs e) { selection()?.DoSelectEntireTableColumn(sender, e); }

    private void DoShowCommentsSidebar(object sender, ExecutedRoutedEventArgs e)
    {
        // Ignores sender and args and calls the document's parameterless DoShowCommentsSideBar.
        doc()?.DoShowCommentsSideBar();
    }

    /// <summary>
    /// Enabled only when the document view model exposes a threaded comments view model and
    /// CurrentMSApp.WindowViewModel reports HasDocument; a null WindowViewModel makes the second
    /// test false. This uses DocumentViewModel, not the OrNull accessor used by the comment
    /// handlers.
    /// </summary>
    private void CanShowCommentsSidebar(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = Spreadsheet.ViewModels.ViewModelsFactory.DocumentViewModel?.ThreadedCommentsViewModel!=null && MiraLor.EldaNix.CurrentMSApp.WindowViewModel?.HasDocument == true ; }
    #endregion

    #endregion

    #region Table

    private void DoSelectTableRow(object sender, ExecutedRoutedEventArgs e) { selection()?.DoSelectTableRow(sender, e); }

    /// <summary>
    /// CanSelectTableElements is the only check next to the table row selection command.
    /// </summary>
    private void CanSelectTableElements(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanSelectTableElements(sender, e); }

    #endregion

    #region Filter

    /// <summary>
    /// All filter commands go to the selection, and each has its own check, so clearing and
    /// reapplying can be enabled independently.
    /// </summary>
    private void DoClearFilter(object sender, ExecutedRoutedEventArgs e) { selection()?.DoClearFilter(sender, e); }
    private void CanClearFilter(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanClearFilter(sender, e); }

    private void DoReapplyFilter(object sender, ExecutedRoutedEventArgs e) { selection()?.DoReapplyFilter(sender, e); }
    private void CanReapplyFilter(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanReapplyFilter(sender, e); }

    /// <summary>
    /// The by-active-cell filters (value, fill color and font color) each get a separate selection
    /// check.
    /// </summary>
    private void DoFilterByActiveCellValue(object sender, ExecutedRoutedEventArgs e) { selection()?.DoFilterByActiveCellValue(sender, e); }
    private void CanFilterByActiveCellValue(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanFilterByActiveCellValue(sender, e); }

    private void DoFilterByActiveCellColor(object sender, ExecutedRoutedEventArgs e) { selection()?.DoFilterByActiveCellColor(sender, e); }
    private void CanFilterByActiveCellColor(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanFilterByActiveCellColor(sender, e); }

    private void DoFilterByActiveCellFontColor(object sender, ExecutedRoutedEventArgs e) { selection()?.DoFilterByActiveCellFontColor(sender, e); }
    private void CanFilterByActiveCellFontColor(object sender, CanExecuteRoutedEventArgs e) { selection()?.CanFilterByActiveCellFontColor(sender, e); }

    #endregion

    #region CheckBox format
    /// <summary>
    /// Applies the checkbox format through the selection's ApplyCheckBoxFormat, with no CanExecute
    /// handler beside it.
    /// </summary>
    private void DoApplyCheckBoxFormat(object sender, ExecutedRoutedEventArgs e) { selection()?.ApplyCheckBoxFormat(sender, e); }

    #endregion
}
