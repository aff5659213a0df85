/*
 * Registers the spreadsheet's routed command bindings, with one initializer per feature area:
 * shape text formatting, number formats, sheets, developer windows, undo and redo, general
 * document features, and zoom. Each Init method receives a CommandBindingCollection and, for each
 * command, pairs it with an execute handler and a can-execute predicate, mostly through the AddCB,
 * AddEditCB or AddPremiumCB helpers. The undo group instead adds EditCommandBinding objects
 * directly. Premium registrations also carry a feature name string. Many commands reuse one
 * handler or predicate, so they enable or disable together, and changing such a predicate affects
 * every command that uses it.
 */
using ExcelApp;
using Prism;
using Prism.Events;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Dialogs;
using MiraLor.Logging;
using MiraLor.ResourceManagement;
using MiraLor.Services;
using MiraLor.Utils;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using Application = System.Windows.Application;
using ArgumentException = System.ArgumentException;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Timer = System.Timers.Timer;

namespace Spreadsheet
{
    #region CommandsDispatcher
    internal partial class CommandsDispatcher
    {
        #region Shape
        /// <summary>
        /// Binds text formatting, alignment and fill commands for selected shapes. Character-level
        /// formatting (underline, font size, font color, bold, italic, strikethrough, superscript,
        /// subscript) is gated by ShapesCanEditTextProperties. The six alignment commands are gated
        /// by ShapesOnlyCanEditTextProperties, so the two groups can be enabled independently. The
        /// DropDown premium command is also registered here, with its own CanDoDataValidation
        /// predicate.
        /// </summary>
        private void InitShapesCBs(CommandBindingCollection cb)
        {
            AddEditCB(cb, ExcelCommands.Underline,
                DoToggleShapesUnderline,
                ShapesCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.FontDecrease,
                DoShapesFontDecrease,
                ShapesCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.FontIncrease,
                DoShapesFontIncrease,
                ShapesCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.SetFontColor,
                DoSetShapesFontColor,
                ShapesCanEditTextProperties);

            // Horizontal alignment reuses WPF's built-in EditingCommands, while vertical alignment
            // below uses ExcelCommands. All six share ShapesOnlyCanEditTextProperties.
            AddEditCB(cb, EditingCommands.AlignLeft,
                DoShapesAlignLeft,
                ShapesOnlyCanEditTextProperties);

            AddEditCB(cb, EditingCommands.AlignCenter,
                DoShapesAlignHCenter,
                ShapesOnlyCanEditTextProperties);

            AddEditCB(cb, EditingCommands.AlignRight,
                DoShapesAlignRight,
                ShapesOnlyCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.AlignBottom,
                DoShapesAlignBottom,
                ShapesOnlyCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.AlignVCenter,
                DoShapesAlignVCenter,
                ShapesOnlyCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.AlignTop,
                DoShapesAlignTop,
                ShapesOnlyCanEditTextProperties);

            // Fill color is gated by ShapesCanChangeFill, not by either of the text predicates.
            AddEditCB(cb, ExcelCommands.SetFillColor,
                DoShapesSetFillColor,
                ShapesCanChangeFill);

            #region ToggleBold, ToggleItalic, ToggleStrikethrough, ToggleSuperscript , ToggleSubscript
            // Bold and italic bind WPF EditingCommands, while strikethrough, superscript and
            // subscript bind ExcelCommands. All five share ShapesCanEditTextProperties.
            AddEditCB(cb, EditingCommands.ToggleBold,
                DoShapesToggleBold,
                ShapesCanEditTextProperties);

            AddEditCB(cb, EditingCommands.ToggleItalic,
                DoShapesToggleItalic,
                ShapesCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.ToggleStrikethrough,
                DoShapesToggleStrikethrough,
                ShapesCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.ToggleSuperscript,
                DoShapesToggleSuperscript,
                ShapesCanEditTextProperties);

            AddEditCB(cb, ExcelCommands.ToggleSubscript,
                DoShapesToggleSubscript,
                ShapesCanEditTextProperties);
            #endregion

            #region Premium       
            // The string argument is the feature name handed to AddPremiumCB, and here the
            // DropDown command is named Data Validation.
            AddPremiumCB(cb, ExcelCommands.DropDown, "Data Validation",
                DoDropDown,
                CanDoDataValidation);
            #endregion
        }
        #endregion

        #region NumberFormat
        /// <summary>
        /// Binds all fifteen number-format commands to NFCommonCanExecute, so they enable and
        /// disable as one unit and only their execute handlers differ.
        /// </summary>
        private void InitNumberFormatCBs(CommandBindingCollection cb)
        {
            // The button and non-button variants have separate handlers: AccountingFormatButton
            // runs DoSetDefaultAccountingFormat while AccountingFormat runs
            // DoSetPredefinedAccounting, and PercentageFormatButton and
            // ApplyDefaultPercentageFormat likewise differ.
            AddEditCB(cb, ExcelCommands.AccountingFormatButton,
                DoSetDefaultAccountingFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.PercentageFormatButton,
                DoSetPercentageFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.MoreAccounting,
                    DoMoreAccounting, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.AccountingFormat,
                DoSetPredefinedAccounting, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.CommaStyle,
                DoSetPredefinedCommaStyle, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.IncreaseDecimal,
                DoIncreaseDecimal, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.DecreaseDecimal,
                DoDecreaseDecimal, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ApplyPredefinedNumberFormat,
                DoApplyPredefinedNumberFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ApplyDefaultPercentageFormat,
                DoApplyDefaultPercentageFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.NumberFormatWTwoPlaces,
                DoNumberFormatWTwoPlaces, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ApplyDefaultTimeFormat,
                DoApplyDefaultTimeFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.DateFormatDDMMYYYY,
                DoDateFormatDDMMYYYY, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ApplyDefaultCurrencyFormat,
                DoApplyDefaultCurrencyFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ApplyDefaultScientificFormat,
                DoApplyDefaultScientificFormat, NFCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ApplyGeneralFormat,
                DoApplyGeneralFormat, NFCommonCanExecute);
        }
        #endregion

        #region Sheets
        /// <summary>
        /// Binds sheet management and sheet navigation. The four navigation commands go through
        /// AddCB and share SheetsCommonCanExecute. Commands that change sheets go through AddEditCB
        /// or AddPremiumCB, each with its own predicate, except InsertSheet and AddSheet, which
        /// share one.
        /// </summary>
        private void InitSheetsCBs(CommandBindingCollection cb)
        {
            AddEditCB(cb, ExcelCommands.InsertSheet,
                DoInsertSheet,
                CanInsertSheet);

            AddEditCB(cb, ExcelCommands.DeleteSheet,
                DoDeleteActiveSheet,
                CanDeleteActiveSheet);

            // First, next, previous and last sheet use one predicate, so all four are available or
            // unavailable together.
            AddCB(cb, ExcelCommands.FirstSheet,
                GotoFirstSheet,
                SheetsCommonCanExecute);

            AddCB(cb, ExcelCommands.NextSheet,
                GotoNextSheet,
                SheetsCommonCanExecute);

            AddCB(cb, ExcelCommands.PreviousSheet,
                GotoPrevSheet,
                SheetsCommonCanExecute);

            AddCB(cb, ExcelCommands.LastSheet,
                GotoLastSheet,
                SheetsCommonCanExecute);

            // AddSheet reuses DoInsertSheet and CanInsertSheet through the same helper, so it
            // behaves exactly like InsertSheet.
            AddEditCB(cb, ExcelCommands.AddSheet,
                (DoInsertSheet), (CanInsertSheet));

            AddEditCB(cb, ExcelCommands.DuplicateSheet,
                (DoDuplicateSheet),
                (CanDuplicateSheet));

            AddEditCB(cb, ExcelCommands.HideSheets,
                (DoHideSheet),
                (CanHideSheet));

            AddEditCB(cb, ExcelCommands.UnHideSheets,
                (DoUnHideSheets),
                (CanUnHideSheets));

            AddEditCB(cb, ExcelCommands.RenameSheet,
                (DoRenameSheet),
                (CanRenameSheet));

            // Move or Copy Sheet is the only premium command among the sheet bindings.
            AddPremiumCB(cb, ExcelCommands.MoveOrCopySheet, "Move or Copy Sheet",
                (DoMoveOrCopySheet),
                (CanMoveOrCopySheet));
        }
        #endregion

        #region Dev
        /// <summary>
        /// Binds developer and diagnostics windows. Each passes null as the can-execute predicate,
        /// so their availability depends only on how AddCB handles a missing predicate.
        /// </summary>
        private void InitDevCbs(CommandBindingCollection cb)
        {
            AddCB(cb, ExcelCommands.LiveLibLog,
                (DoShowLiveLibLog), null);

            AddCB(cb, ExcelCommands.MacroWindow,
                (DoShowMacroWindow), null);

            AddCB(cb, ExcelCommands.UndoWindow,
                (DoShowUndoWindow), null);

            AddCB(cb, ExcelCommands.FormulaDeps,
                (DoShowFormulaDeps), null);

            AddCB(cb, ExcelCommands.HTMLPasteBar,
                (DoShowHtmlPasteBar), null);

            AddCB(cb, ExcelCommands.DevFileStats,
                (DoShowDevFileStats), null);
        }
        #endregion

        #region Undo
        /// <summary>
        /// Undo, redo, repeat and repeat-redo are added as EditCommandBinding objects constructed
        /// directly, without a helper. Repeat comes from OfficeCommandsBase rather than
        /// ExcelCommands.
        /// </summary>
        private void InitUndoCbs(CommandBindingCollection cb)
        {
            // Each of the four has its own predicate (CanUndo, CanRedo, CanRepeatCommand,
            // CanRepeatRedo), so one can be enabled while another is not.
            cb.Add(new EditCommandBinding(ExcelCommands.Undo , DoUndo, CanUndo));
            cb.Add(new EditCommandBinding(ExcelCommands.Redo , DoRedo, CanRedo));
            cb.Add(new EditCommandBinding(OfficeCommandsBase.Repeat, DoRepeat, CanRepeatCommand));
            cb.Add(new EditCommandBinding(ExcelCommands.RepeatRedo, DoRepeatRedo, CanRepeatRedo));
        }
        #endregion

        #region Document
        /// <summary>
        /// Binds the bulk of worksheet-level features: view toggles, charts, pictures and shapes,
        /// find and replace, protection, tables, grouping and outlines, macros, external links,
        /// focus and translation.
        /// </summary>
        private void InitDocumentCbs(CommandBindingCollection cb)
        {
            // The gridline, heading and freeze toggles are edit commands, each with its own
            // predicate.
            AddEditCB(cb, ExcelCommands.Gridlines,
                (DoToggleGridlinesVisibility),
                (CanToggleGridlinesVisibility));

            AddEditCB(cb, ExcelCommands.Headings,
                (DoToggleHeadingsVisibility),
                (CanToggleHeadingsVisibility));

            AddEditCB(cb, ExcelCommands.Freeze,
                (DoToggleFreeze),
                (CanToggleFreeze));
            
            // CancelOperation, like Find, GotoName and FocusCell, is registered through AddCB
            // instead of AddEditCB.
            AddCB(cb, ExcelCommands.CancelOperation,
                DoCancelOperation,
                CanCancelOperation);

            AddEditCB(cb, ExcelCommands.InsertChart,
                (DoInsertChart),
                (CanInsertChart));

            // ChangeChartType runs the same DoInsertChart handler and CanInsertChart predicate as
            // InsertChart, but it is registered through AddCB instead of AddEditCB.
            AddCB(cb, ExcelCommands.ChangeChartType,
                (DoInsertChart),
                (CanInsertChart));

            AddEditCB(cb, ExcelCommands.FormatChartSideBar,
                (DoShowFormatChartSideBar),
                (CanShowFormatChartSideBar));

            AddEditCB(cb, ExcelCommands.ChangeChartDataRange,
                (DoShowChangeChartDataRange),
                (CanShowChangeChartDataRange));

            AddEditCB(cb, ExcelCommands.FormatShapeSideBar,
                (DoShowFormatShapeSideBar),
                (CanShowFormatShapeSideBar));

            AddEditCB(cb, ExcelCommands.ShowPivotTableSidebar,
                (DoShowPivotTableSidebar),
                (CanShowPivotTableSidebar));

            // InsertChartInNewSheet and InsertDefaultChart have their own handlers but also use
            // CanInsertChart, so all four chart-insertion commands are enabled together.
            AddEditCB(cb, ExcelCommands.InsertChartInNewSheet,
                (DoInsertChartInNewSheet),
                (CanInsertChart));

            AddEditCB(cb, ExcelCommands.InsertDefaultChart,
                (DoInsertDefaultChart),
                (CanInsertChart));

            AddEditCB(cb, ExcelCommands.InsertPicture,
                (DoInsertPicture),
                (CanInsertPicture));
            
            AddCB(cb, ExcelCommands.SaveAsPicture, 
                SaveAsPicture,
                CanSaveSelectedAsImage);

            // Shapes and text boxes share CanInsertShape, and only the handler decides which
            // object is inserted.
            AddEditCB(cb, ExcelCommands.InsertShape,
                InsertShapeSelected,
                CanInsertShape);

            AddEditCB(cb, ExcelCommands.InsertTextBox,
                InsertTextBoxSelected,
                CanInsertShape);
            
            // SaveOriginalPicture checks CanSaveSelectedImage, a different predicate from the
            // CanSaveSelectedAsImage used by SaveAsPicture.
            AddCB(cb, ExcelCommands.SaveOriginalPicture,
                SaveOriginalPicture,
                CanSaveSelectedImage);

            // The three picture-change commands (from a file, online, and ChangePictureX) all use
            // CanChangePicture. ChangePictureX is registered with a null execute handler.
            AddEditCB(cb, OfficeCommandsBase.ChangePictureFile,
                ChangePictureFile,
                CanChangePicture);

            AddEditCB(cb, OfficeCommandsBase.ChangePictureOnline,
                ChangePictureOnline,
                CanChangePicture);

            AddEditCB(cb, ExcelCommands.ChangePictureX,
                null,
                CanChangePicture);

            AddCB(cb, ApplicationCommands.Find,
                (DoFind),
                (CanFind));

            // SelectCells runs the same DoFind handler as ApplicationCommands.Find and shares
            // CanFind, so both are available together.
            AddCB(cb, ExcelCommands.SelectCells,
                (DoFind),
                (CanFind));

            AddEditCB(cb, ApplicationCommands.Replace,
                (DoReplace),
                (CanReplace));

            AddEditCB(cb, ExcelCommands.Recalculate,
                (DoRecalculate), (CanRecalculate));

            AddPremiumCB(cb, ExcelCommands.DVCircles, "Validate Circle Data",
                (DoDVCircles),
                (CanDoDVCircles));

            // Protect and unprotect have separate predicates, so each is enabled independently of
            // the other.
            AddEditCB(cb, ExcelCommands.ProtectSheet,
                (DoProtectSheet),
                (CanProtectSheet));

            AddEditCB(cb, ExcelCommands.UnProtectSheet,
                (DoUnProtectSheet),
                (CanUnProtectSheet));

            AddCB(cb, ExcelCommands.GotoName,
                (DoGotoName),
                (CanGotoName));

            // Insert Table and Insert Pivot Table are premium, while FormatTable below is an
            // ordinary edit command gated by CanFormatTable.
            AddPremiumCB(cb, ExcelCommands.InsertTable, "Insert Table",
                (DoInsertTable),
                (CanInsertTable));

            AddPremiumCB(cb, ExcelCommands.InsertPivotTable, "Insert Pivot Table",
                (DoInsertPivotTable),
                (CanInsertPivotTable));

            AddEditCB(cb, ExcelCommands.FormatTable,
                (DoFormatTable),
                (CanFormatTable));

            AddEditCB(cb, ExcelCommands.EditObject,
                (DoEditObject),
                (CanEditObject));

            // All six group and ungroup commands are premium. The grouping variants share CanGroup
            // and the name Group Data, and the ungrouping variants share CanUngroup and Ungroup
            // Data. As a result, the rows, columns and DataGroup/DataUngroup entries enable
            // together.
            AddPremiumCB(cb, ExcelCommands.GroupRows, "Group Data",
                (DoGroupRows),
                (CanGroup));

            AddPremiumCB(cb, ExcelCommands.UngroupRows, "Ungroup Data",
                (DoUngroupRows),
                (CanUngroup));

            AddPremiumCB(cb, ExcelCommands.GroupColumns, "Group Data",
                (DoGroupColumns),
                (CanGroup));

            AddPremiumCB(cb, ExcelCommands.UngroupColumns, "Ungroup Data",
                (DoUngroupColumns),
                (CanUngroup));

            AddPremiumCB(cb, ExcelCommands.DataGroup, "Group Data",
                (DoDataGroup),
                (CanGroup));

            AddPremiumCB(cb, ExcelCommands.DataUngroup, "Ungroup Data",
                (DoDataUngroup),
                (CanUngroup));

            // Clearing outlines and showing or hiding detail are ordinary edit commands rather
            // than premium ones, each with its own predicate.
            AddEditCB(cb, ExcelCommands.UngroupClearOutlines,
                DoUngroupClearOutlines,
                CanUngroupClearOutlines);

            AddEditCB(cb, ExcelCommands.DataShowDetail,
                (DoDataShowDetail),
                (CanOutlineShowDetails));

            AddEditCB(cb, ExcelCommands.DataHideDetail,
                DoDataHideDetail,
                CanOutlineHideDetails);

            AddPremiumCB(cb, ExcelCommands.DataSubtotal, "Data Subtotal",
                (DoDataSubTotal),
                (CanDataSubTotal));

            AddEditCB(cb, ExcelCommands.RTLSheetOrientation, 
                (DoToggleRTLSheetOrientation), 
                (CanToggleRTLSheetOrientation));

            // Online picture insertion shares CanInsertPicture with InsertPicture, so both picture
            // sources are enabled together; it is a premium feature.
            AddPremiumCB(cb, ExcelCommands.InsertOnlinePicture, "Insert Online Picture",
                DoInsertOnlinePictures, 
                CanInsertPicture);

            AddEditCB(cb, ExcelCommands.ImportTextData,
                DoImportTextData,
                CanImportTextData);

            // The testing trigger is registered through AddCB with its own
            // CanDoTestingButtonTrigger predicate.
            AddCB(cb, ExcelCommands.TestingButtonTrigger,
                (DoTestingButtonTrigger),
                (CanDoTestingButtonTrigger));

            AddCB(cb, ExcelCommands.OpenInExcel,
                DoOpenInExcel,
                (CanOpenInExcel));

            // TestReopen shares CanOpenInExcel with OpenInExcel, so it is available exactly when
            // OpenInExcel is.
            AddCB(cb, ExcelCommands.TestReopen,
                DoTestReopen,
                CanOpenInExcel);

            // RecordMacro, StopRecordMacro, ReplayMacro, MacroDataCheckPoint, UndoRedoAll and
            // RestoreInNewWindow all use CanDoMacro, so starting and stopping a recording follow
            // one enablement rule. DeveloperRestore alone uses CanDeveloprRestore.
            AddEditCB(cb, ExcelCommands.RecordMacro,
                DoRecordMacro, CanDoMacro);

            AddEditCB(cb, ExcelCommands.StopRecordMacro,
                DoStopRecordMacro, CanDoMacro);

            AddEditCB(cb, ExcelCommands.ReplayMacro,
                DoReplayMacro, CanDoMacro);

            AddEditCB(cb, ExcelCommands.MacroDataCheckPoint,
                DoMacroDataCheckPoint, CanDoMacro);

            AddEditCB(cb, ExcelCommands.DeveloperRestore,
                DoDeveloperRestore,CanDeveloprRestore );

            AddEditCB(cb, ExcelCommands.UndoRedoAll,
                DoUndoRedoAll, CanDoMacro);

            AddEditCB(cb, ExcelCommands.RestoreInNewWindow,
                DoRestoreInNewWindow, CanDoMacro);

            // Refreshing external links is an edit command gated by its own
            // CanDataRefreshExternalLinks predicate.
            AddEditCB(cb, ExcelCommands.DataRefreshExternalLinks,
                DoDataRefreshExternalLinks,
                CanDataRefreshExternalLinks);

            AddCB(cb, ExcelCommands.FocusCell,
                (DoFocusCell),
                (CanFocusCell)
            );

            // Translate comes from OfficeCommandsBase and is registered as a premium command.
            AddPremiumCB(cb, OfficeCommandsBase.Translate, "Translate",
                (DoTranslate), (CanTranslate));
        }
        #endregion

        #region Zoom
        /// <summary>
        /// ChangeZoom and Zoom have different handlers, DoChangeZoom and DoSetZoom, but both use
        /// CanChangeZoom and are registered through AddCB.
        /// </summary>
        private void InitZoomCbs(CommandBindingCollection cb)
        {
            AddCB(cb, ExcelCommands.ChangeZoom,
                 DoChangeZoom,
                 CanChangeZoom);

            AddCB(cb, ExcelCommands.Zoom,
                DoSetZoom,
                CanChangeZoom);
        }
        #endregion
    }
    #endregion
}
