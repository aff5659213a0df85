/*
 * Connects spreadsheet commands to handlers by filling a WPF CommandBindingCollection, group by
 * group. The accessor methods at the top look up the current view models through
 * ViewModelsFactory, most of them through the document view model. Four registration helpers
 * decide how a command behaves while editing is restricted. A plain binding ignores the
 * restriction, and a premium binding carries a feature id. An edit binding raises a
 * selection-changed notification before execution. A bubble edit binding runs its handler only
 * after BeginEditGate lets it through. SetupCommandBindings calls the group initializers one after
 * another, each adding its bindings to the same collection.
 */
namespace Spreadsheet
{
    using ExcelApp;
    using Spreadsheet.ViewModels;
    using Spreadsheet.ViewModels.Ribbon;
    using Spreadsheet.ViewModels.SideBars;
    using Spreadsheet.Views;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using QuareFen.Utils;
    using MiraLor.Commands;
    using Spreadsheet.EventSources;


    internal partial class CommandsDispatcher
    {
        /// <summary>
        /// Each accessor evaluates its chain on every call rather than caching an instance, so
        /// handlers always reach whatever document and selection the factory holds at that moment.
        /// </summary>
        private FontFormatRibbonViewModel fontProperties() => ViewModelsFactory.FontFormatViewModel;
        private PatternFormatRibbonViewModel patternProperties() => ViewModelsFactory.PatternViewModel;
        private AlignmentFormatRibbonViewModel alignProperties() => ViewModelsFactory.AlignmentFormatViewModel;
        /// <summary>
        /// Unlike most accessors below, this one dereferences selection() without a
        /// null-conditional, so it throws NullReferenceException when there is no document or no
        /// selection instead of returning null.
        /// </summary>
        private PivotTableSideBarViewModel pivots() => selection().PivotsViewModel;
        private DocumentViewModel doc() => ViewModelsFactory.DocumentViewModel;
        private TestViewModel tests() => ViewModelsFactory.TestViewModel;
        private CollabUndoRedoViewModel collabUndo() => ViewModelsFactory.CollabUndoRedoViewModel;
        /// <summary>
        /// The null-conditional chain makes this and the following document-based accessors return
        /// null when no DocumentViewModel is available.
        /// </summary>
        private FormulaBoxViewModel formulaBox() => doc()?.FormulaBoxViewModel;
        private SheetsViewModel sheets() => doc()?.SheetsViewModel;
        private UndoRedoViewModel undo() => doc()?.UndoRedoViewModel;
        private ZoomViewModel zoom() => doc()?.ZoomViewModel;
        private PageSetupPropertiesViewModel pageSetup() => doc()?.PageSetupPropertiesViewModel;
        private SelectionViewModel selection() => doc()?.Selection;
        private BordersFormatRibbonViewModel borderProperties() => selection()?.BordersViewModel;
        private ExcelShapeEditorViewModel shapes() => selection()?.ExcelShapeEditorViewModel;
        private NumberFormatRibbonViewModel numf() => selection()?.NumFormat;
        private ProtectionFormatRibbonViewModel prot() => selection()?.ProtectionViewModel;
        /// <summary>
        /// Like pivots(), this dereferences selection() directly, so a null selection raises an
        /// exception rather than yielding null.
        /// </summary>
        private ChartFormatViewModel chart() => selection().ChartFormatViewModel;

        internal ExcelView View { get; set; }
        internal SpreadsheetApp.ExcelWindow Control { get; set; }

        /// <summary>
        /// Registers an ordinary binding whose executed and can-execute handlers are used exactly
        /// as given, with no edit-gate handling.
        /// </summary>
        void AddCB(CommandBindingCollection cb, ICommand cmd, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null) =>
            cb.Add(new CommandBinding(cmd, executed, canExecute));

        /// <summary>
        /// The can-execute handler is wrapped so the command reports itself enabled whenever
        /// editing is restricted or no predicate was supplied.
        /// </summary>
        void AddEditCB(CommandBindingCollection cb, ICommand cmd, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            var binding = new EditCommandBinding(cmd, executed, EnabledWhileEditingRestricted(canExecute));

            // PreviewExecuted fires before Executed, so when editing is restricted the
            // selection-changed notification goes out before the command's own handler runs.
            binding.PreviewExecuted += (sender, e) =>
            {
                if (BeginEditGate.IsEditingRestricted)
                {
                    GlobalControlEvents.OnSelectionChanged(sender, new SelectionChangedEventArgs(true, false));
                }
            };

            cb.Add(binding);
        }

        /// <summary>
        /// Builds a plain CommandBinding whose executed delegate is wrapped with the edit gate, and
        /// whose enabled state comes from the same restriction-aware wrapper as AddEditCB.
        /// </summary>
        void AddBubbleEditCB(CommandBindingCollection cb, ICommand cmd, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            cb.Add(new CommandBinding(cmd, (sender, e) =>
            {
                // The notification is raised before the gate check, so it is sent even when the
                // gate then refuses and the handler is skipped.
                if (BeginEditGate.IsEditingRestricted)
                {
                    GlobalControlEvents.OnSelectionChanged(sender, new SelectionChangedEventArgs(true, false));
                }

                // The supplied handler runs only when TryPassEditGate returns true; the
                // null-conditional call means a null handler is silently skipped.
                if (BeginEditGate.TryPassEditGate())
                {
                    executed?.Invoke(sender, e);
                }
            }, EnabledWhileEditingRestricted(canExecute)));
        }

        /// <summary>
        /// Wraps the command in a PremiumFeatureCommandBinding keyed by the given feature id
        /// string; the comment commands in InitCommonCbs all share one id.
        /// </summary>
        void AddPremiumCB(CommandBindingCollection cb, ICommand cmd, string id, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null) =>
            cb.Add(new PremiumFeatureCommandBinding(cmd, id, executed, canExecute));

        /// <summary>
        /// Runs the original predicate first and then may override its answer. With a predicate
        /// that sets CanExecute to false and editing restricted, the result becomes true. With no
        /// predicate at all, the result is always true. With a predicate and no restriction, the
        /// predicate's own answer stands.
        /// </summary>
        private static CanExecuteRoutedEventHandler EnabledWhileEditingRestricted(CanExecuteRoutedEventHandler canExecute) =>
            (sender, e) =>
            {
                canExecute?.Invoke(sender, e);

                // The override comes after the original call, so it wins over whatever the
                // predicate set.
                if (BeginEditGate.IsEditingRestricted || canExecute == null)
                {
                    e.CanExecute = true;
                }
            };


        /// <summary>
        /// Each initializer only appends, so calling this twice on the same collection adds a
        /// second binding for every command.
        /// </summary>
        internal void SetupCommandBindings(CommandBindingCollection cb)
        {
            // common
            InitCommonCbs(cb);

            // font group
            InitFontCbs(cb);

            // pattern
            InitPatternCbs(cb);

            // border
            InitBorderCBs(cb);

            // align
            InitAlignCBs(cb);

            // selection
            InitSelectionCBs(cb);

            // shapes
            InitShapesCBs(cb);

            //number format
            InitNumberFormatCBs(cb);

            //sheets
            InitSheetsCBs(cb);

            // dev
            InitDevCbs(cb);

            //undo
            InitUndoCbs(cb);

            //zoom
            InitZoomCbs(cb);

            // formula box
            InitFormulaBoxCBs(cb);

            // page setup
            InitPageSetupCbs(cb);

            // pivots
            InitPivotCBs(cb);

            // protection
            InitProtectionCBs(cb);

            // document
            InitDocumentCbs(cb);
        }

        /// <summary>
        /// Registers navigation, zoom, goto, comment, reference-movement, selection-movement and
        /// error-checking commands, most as plain bindings.
        /// </summary>
        private void InitCommonCbs(CommandBindingCollection cb)
        {
            AddCB(cb, ExcelCommands.ZoomUI, DoShowZoomUI, CanChangeZoom);
            AddCB(cb, ExcelCommands.Goto, DoShowGotoUI, CanGotoCell);

            // Comment, InsertComment and AddComment all share DoInsertComment and
            // CanInsertComment; InsertOrEditComment and EditComment get their own pairs.
            AddPremiumCB(cb, ExcelCommands.Comment, "Threaded Comment", DoInsertComment, CanInsertComment);
            AddPremiumCB(cb, ExcelCommands.InsertComment, "Threaded Comment", DoInsertComment, CanInsertComment);
            AddPremiumCB(cb, ExcelCommands.InsertOrEditComment, "Threaded Comment", DoInsertOrEditComment, CanInsertOrEditComment);

            AddPremiumCB(cb, ExcelCommands.AddComment, "Threaded Comment", DoInsertComment, CanInsertComment);
            AddPremiumCB(cb, ExcelCommands.EditComment, "Threaded Comment", DoEditComment, CanEditComment);

            // The reference and selection movement commands below are bound without a can-execute
            // handler.
            AddCB(cb, ExcelCommands.MoveReferencePageDown, DoMoveReferencePageDown);
            AddCB(cb, ExcelCommands.MoveReferencePageUp, DoMoveReferencePageUp);
            AddCB(cb, ExcelCommands.MoveReferencePageRight, DoMoveReferencePageRight);
            AddCB(cb, ExcelCommands.MoveReferencePageLeft, DoMoveReferencePageLeft);
            AddCB(cb, ExcelCommands.MoveReferenceDown, DoMoveReferenceDown);
            AddCB(cb, ExcelCommands.MoveReferenceUp, DoMoveReferenceUp);
            AddCB(cb, ExcelCommands.MoveReferenceRight, DoMoveReferenceRight);
            AddCB(cb, ExcelCommands.MoveReferenceLeft, DoMoveReferenceLeft);

            AddCB(cb, ExcelCommands.MoveReferenceToBeginOfRow, DoMoveReferenceToBeginOfRow);
            AddCB(cb, ExcelCommands.ExpandReferenceToRows, DoExpandReferenceToRows);
            AddCB(cb, ExcelCommands.ExpandReferenceToColumns, DoExpandReferenceToColumns);
            AddCB(cb, ExcelCommands.MoveReferenceToBeginSheet, DoMoveReferenceToBeginSheet);
            AddCB(cb, ExcelCommands.MoveReferenceToEndOfSheet, DoMoveReferenceToEndOfSheet);
            AddCB(cb, ExcelCommands.MoveReferenceToTopEdgeOfData, DoMoveReferenceToTopEdgeOfData);
            AddCB(cb, ExcelCommands.MoveReferenceToBottomEdgeOfData, DoMoveReferenceToBottomEdgeOfData);
            AddCB(cb, ExcelCommands.MoveReferenceToLeftEdgeOfData, DoMoveReferenceToLeftEdgeOfData);
            AddCB(cb, ExcelCommands.MoveReferenceToRightEdgeOfData, DoMoveReferenceToRightEdgeOfData);

            AddCB(cb, ExcelCommands.MoveSelectionLeft, DoMoveSelectionLeft);
            AddCB(cb, ExcelCommands.MoveSelectionRight, DoMoveSelectionRight);
            AddCB(cb, ExcelCommands.MoveSelectionUp, DoMoveSelectionUp);
            AddCB(cb, ExcelCommands.MoveSelectionDown, DoMoveSelectionDown);

            AddCB(cb, ExcelCommands.OpenDropDown, DoOpenDropDown);

            //error groups commands
            AddEditCB(cb, ExcelCommands.ConvertSelectionToNumber, DoConvertSelectionToNumber);
            // Like ConvertSelectionToNumber above, this edit binding has no predicate, so the
            // restriction-aware wrapper reports it enabled in every state.
            AddEditCB(cb, ExcelCommands.IgnoreSelectionErrors, DoIgnoreSelectionErrors);
            // EditInFormulaBar is a plain binding whose enabled state comes from the formula-box
            // predicate rather than from the edit-gate wrapper.
            AddCB(cb, ExcelCommands.EditInFormulaBar, DoEditInFormulaBar, FBCommonCanExecute);
            AddCB(cb, ExcelCommands.ErrorCheckingOptions, DoErrorCheckingOptions);
            AddCB(cb, ExcelCommands.DataIssues, DoDataIssues);
            AddCB(cb, ExcelCommands.OpenErrorCheckSmartTag, DoOpenErrorCheckSmartTag);
            AddCB(cb, ExcelCommands.GotoSelectedCell, DoGotoSelectedCell);

            AddCB(cb, ExcelCommands.ShowCommentsSidebar, DoShowCommentsSidebar, CanShowCommentsSidebar);
        }

        /// <summary>
        /// All font commands use the bubble edit variant, so their handlers run only after the edit
        /// gate passes, and they share FontCommonCanExecute. ToggleBold and ToggleItalic are the
        /// built-in WPF EditingCommands rather than ExcelCommands.
        /// </summary>
        private void InitFontCbs(CommandBindingCollection cb)
        {
            //font commands
            AddBubbleEditCB(cb, EditingCommands.ToggleBold, DoToggleBold, FontCommonCanExecute);
            AddBubbleEditCB(cb, EditingCommands.ToggleItalic, DoToggleItalic, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.ToggleStrikethrough, DoToggleStrikethrough, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.Underline, DoToggleUnderline, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.DoubleUnderline, DoToggleDoubleUnderline, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.FontIncrease, DoIncreaseFontSize, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.FontDecrease, DoDecreaseFontSize, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.SetFontName, DoSetFontName, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.SetFontSize, DoSetFontSize, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.SetFontSizeIndex, DoSetFontSizeIndex, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.SetFontColor, DoSetFontColor, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.ToggleSuperscript, DoToggleSuperscript, FontCommonCanExecute);
            AddBubbleEditCB(cb, ExcelCommands.ToggleSubscript, DoToggleSubscript, FontCommonCanExecute);
        }
        /// <summary>
        /// The single fill-colour command uses an edit binding, so it is enabled while editing is
        /// restricted regardless of PatternCommonCanExecute.
        /// </summary>
        private void InitPatternCbs(CommandBindingCollection cb)
        {
            //pattern commands
            AddEditCB(cb, ExcelCommands.SetFillColor, DoSetFillColor, PatternCommonCanExecute);
        }
        /// <summary>
        /// Eleven border commands, all edit bindings sharing BorderCommonCanExecute. NoBorder maps
        /// to DoClearBorders, and ThickBoxBorders maps to DoSetThickOutsideBorders.
        /// </summary>
        private void InitBorderCBs(CommandBindingCollection cb)
        {
            //border commands
            AddEditCB(cb, ExcelCommands.BottomBorder, DoSetBottomBorder, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TopBorder, DoSetTopBorder, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.LeftBorder, DoSetLeftBorder, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.RightBorder, DoSetRightBorder, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.AllBorders, DoSetAllBorders, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.NoBorder, DoClearBorders, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.OutsideBorders, DoSetOutsideBorders, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.ThickBoxBorders, DoSetThickOutsideBorders, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.ThickBottomBorder, DoSetThickBottomBorder, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TopAndBottomBorder, DoSetTopAndBottomBorder, BorderCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TopAndThickBottomBorder, DoSetTopAndThickBottomBorder, BorderCommonCanExecute);
        }
        /// <summary>
        /// Alignment, wrap, rotation and indent commands are all edit bindings sharing
        /// AlignCommonCanExecute. Vertical alignment uses ExcelCommands, while horizontal alignment
        /// reuses the built-in WPF EditingCommands.
        /// </summary>
        private void InitAlignCBs(CommandBindingCollection cb)
        {
            // align commands
            AddEditCB(cb, ExcelCommands.AlignTop, DoSetTopVerticalTextAlignment, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.AlignVCenter, DoSetCenterVerticalTextAlignment, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.AlignBottom, DoSetBottomVerticalTextAlignment, AlignCommonCanExecute);

            AddEditCB(cb, EditingCommands.AlignLeft, DoSetLeftHorizontalTextAlignment, AlignCommonCanExecute);
            AddEditCB(cb, EditingCommands.AlignCenter, DoSetCenterHorizontalTextAlignment, AlignCommonCanExecute);
            AddEditCB(cb, EditingCommands.AlignRight, DoSetRightHorizontalTextAlignment, AlignCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ToggleWrapText, DoToggleWrapText, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TextAngleClockwise, DoTextAngleClockwise, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TextAngleCounterclockwise, DoTextAngleCounterclockwise, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TextRotateDown, DoTextRotateDown, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.TextRotateUp, DoTextRotateUp, AlignCommonCanExecute);

            AddEditCB(cb, ExcelCommands.ParagraphIncreaseIndent, DoParagraphIncreaseIndent, AlignCommonCanExecute);
            AddEditCB(cb, ExcelCommands.ParagraphDecreaseIndent, DoParagraphDecreaseIndent, AlignCommonCanExecute);

            // A plain binding with the DoNothing handler and a pre-wrapped predicate. The button's
            // enabled state follows AlignCommonCanExecute, forced on while editing is restricted,
            // but executing it runs DoNothing.
            AddCB(cb, ExcelCommands.TextOrientationButton, DoNothing, EnabledWhileEditingRestricted(AlignCommonCanExecute));
        }
    }
}
