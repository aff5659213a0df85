/*
 * Gives the spreadsheet commands their names through two helpers of OfficeCommandsBase,
 * EnsureCommand and EnsureManualCommand. EnsureManualCommands passes a fixed list of names to
 * EnsureManualCommand. Some names come with a second argument: a WPF ApplicationCommands entry,
 * the base Repeat command, or a command read from a property of this class. The static properties
 * below hand these commands to callers, and none of them stores anything. Most call one of the two
 * helpers with a name on every read, while Undo and Redo return WPF commands directly. The
 * registration list and the properties share nothing but the name strings.
 */
using MiraLor.ResourceManagement;
using System;
using System.Windows;
using System.Windows.Input;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        /// <summary>
        /// Takes no input and returns nothing, so all its effect comes from the calls it makes, in
        /// the order written. C# evaluates arguments before the call, so a line that passes a
        /// property of this class runs that property's getter first. For example, the
        /// RedDataBarSmall line calls EnsureCommand("PredefinedDataBarCF") before
        /// EnsureManualCommand("RedDataBarSmall", ...) runs.
        /// </summary>
        static void EnsureManualCommands()
        {
            // Names passed alone use the one-argument form of EnsureManualCommand, as most entries
            // in this list do.
            EnsureManualCommand("MoveCellOnEnterKey");
            EnsureManualCommand("MoveCellOnShiftEnterKey");
            // Paste, Cut and Copy are paired with WPF's built-in RoutedUICommands of the same
            // purpose. Those commands carry WPF's default key gestures, such as Ctrl+V for Paste.
            EnsureManualCommand("Paste", ApplicationCommands.Paste);
            EnsureManualCommand("Cut", ApplicationCommands.Cut);
            EnsureManualCommand("Copy", ApplicationCommands.Copy);
            // RepeatMenu is paired with the base class's Repeat command rather than a WPF one, so
            // the name passed here and the paired member's name are not the same.
            EnsureManualCommand("RepeatMenu", OfficeCommandsBase.Repeat);
            EnsureManualCommand("Comment");
            EnsureManualCommand("MoreAccounting");
            EnsureManualCommand("GotoName");
            EnsureManualCommand("ApplyPredefinedNumberFormat");
            EnsureManualCommand("ApplyFormatPainter");
            EnsureManualCommand("ChartDLabelPositionCenter");
            EnsureManualCommand("ChartDLabelPositionLeft");
            EnsureManualCommand("ChartDLabelPositionRight");
            EnsureManualCommand("ChartDLabelPositionAbove");
            EnsureManualCommand("ChartDLabelPositionBelow");
            EnsureManualCommand("ChartDLabelPositionInsideEnd");
            EnsureManualCommand("ChartDLabelPositionInsideBase");
            EnsureManualCommand("ChartDLabelPositionOutsideEnd");
            EnsureManualCommand("ChartDLabelPositionBestFit");
            EnsureManualCommand("ChartDLabelShow");
            EnsureManualCommand("ScrollToFirstSheet");
            EnsureManualCommand("ScrollToLastSheet");
            EnsureManualCommand("ScrollToNextSheet");
            EnsureManualCommand("ScrollToPreviousSheet");

            // Formatting variants of paste, each passed by name only, unlike the plain Paste entry
            // that is paired with ApplicationCommands.Paste.
            EnsureManualCommand("PasteKeepSourceFormatting");
            EnsureManualCommand("PasteKeepTextOnly");
            EnsureManualCommand("PastePicture");
            EnsureManualCommand("PasteUseDestinationFormatting");
            EnsureManualCommand("PasteUseThemeFormatting");
            EnsureManualCommand("PasteSpecialOptions");

            // One name per clipboard format, each passed alone, so every format gets its own call
            // rather than sharing a paired command.
            EnsureManualCommand("PasteBMPformat");
            EnsureManualCommand("PasteDOCXformat");
            EnsureManualCommand("PasteEMFformat");
            EnsureManualCommand("PasteEMF2PNGformat");
            EnsureManualCommand("PasteGIFformat");
            EnsureManualCommand("PasteHTMLformat");
            EnsureManualCommand("PasteJPGformat");
            EnsureManualCommand("PastePNGformat");
            EnsureManualCommand("PasteSVGformat");
            EnsureManualCommand("PasteRTFformat");
            EnsureManualCommand("PasteTEXTformat");

            EnsureManualCommand("InsertAutoSumFunction");
            // MoreBorders is paired with FormatCellsDialog, so that property is read before the
            // name is passed on.
            EnsureManualCommand("MoreBorders", FormatCellsDialog);
            // The six data bar names all pass PredefinedDataBarCF as the second argument. Its
            // getter therefore runs six times, once per line, and each run calls
            // EnsureCommand("PredefinedDataBarCF") again.
            EnsureManualCommand("RedDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("BlueDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("GreenDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("OrangeDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("LightBlueDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("PurpleDataBarSmall", PredefinedDataBarCF);
            // The twelve color scale names share PredefinedColorScaleCF in the same way, so that
            // getter runs twelve times during this method.
            EnsureManualCommand("GreenYellowRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedYellowGreenSmall", PredefinedColorScaleCF);
            EnsureManualCommand("GreenWhiteRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedWhiteGreenSmall", PredefinedColorScaleCF);
            EnsureManualCommand("BlueWhiteRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedWhiteBlueSmall", PredefinedColorScaleCF);
            EnsureManualCommand("WhiteRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedWhiteSmall", PredefinedColorScaleCF);
            EnsureManualCommand("GreenWhiteSmall", PredefinedColorScaleCF);
            EnsureManualCommand("WhiteGreenSmall", PredefinedColorScaleCF);
            EnsureManualCommand("GreenYellowSmall", PredefinedColorScaleCF);
            EnsureManualCommand("YellowGreenSmall", PredefinedColorScaleCF);

            // Find and Replace pair with WPF ApplicationCommands. Here the name passed is
            // SheetsFind, while the WPF command's own name is Find, so the two strings differ.
            EnsureManualCommand("SheetsFind", ApplicationCommands.Find);
            EnsureManualCommand("Replace", ApplicationCommands.Replace);
            // Five selection names share SelectCells as their paired command, in the same way as
            // the data bar and color scale groups.
            EnsureManualCommand("SelectComments", SelectCells);
            EnsureManualCommand("SelectConditionalFormatting", SelectCells);
            EnsureManualCommand("SelectConstants", SelectCells);
            EnsureManualCommand("SelectDataValidation", SelectCells);
            EnsureManualCommand("SelectFormulas", SelectCells);
            // In these three lines the first argument has the same text as the name of the
            // property passed beside it.
            EnsureManualCommand("FBToggleExpandCommand", FBToggleExpandCommand);
            EnsureManualCommand("InsertCellsShortcut", InsertCellsShortcut);
            EnsureManualCommand("DeleteCellsShortcut", DeleteCellsShortcut);
        }

        /// <summary>
        /// Override of the base member, returning the same constant for every instance.
        /// </summary>
        public override string ApplicationCommandsName => "Excel";

        /// <summary>
        /// A verbatim string made of eight parent-directory steps, so the place it points to
        /// depends on the directory it is resolved against. It ends in ExcelCommands with no
        /// extension.
        /// </summary>
        public override string CodeFilePrefix => @"../../../../../../../../excel/Spreadsheet/Commands/ExcelCommands";

        /// <summary>
        /// Each property below is expression-bodied with no backing field, so every read calls the
        /// helper again with the same name. Whether repeated reads return one shared instance is
        /// decided by EnsureCommand or EnsureManualCommand, not here.
        /// </summary>
        public static RoutedCommand SetRangeText => OfficeCommandsBase.EnsureCommand("SetRangeText");
        public static RoutedCommand ApplyChangesAndMoveActiveCellOnEnter => OfficeCommandsBase.EnsureCommand("ApplyChangesAndMoveActiveCellOnEnter");
        /// <summary>
        /// This getter goes through EnsureManualCommand, the same helper EnsureManualCommands uses
        /// for this name.
        /// </summary>
        public static RoutedCommand MoveCellOnShiftEnterKey => OfficeCommandsBase.EnsureManualCommand("MoveCellOnShiftEnterKey");
        public static RoutedCommand MoveCellOnEnterKey => OfficeCommandsBase.EnsureCommand("MoveCellOnEnterKey");
        public static RoutedCommand CancelTextChanges => OfficeCommandsBase.EnsureCommand("CancelTextChanges");
        public static RoutedCommand ApplyTextChanges => OfficeCommandsBase.EnsureCommand("ApplyTextChanges");
        public static RoutedCommand MoveActiveCell => OfficeCommandsBase.EnsureCommand("MoveActiveCell");
        /// <summary>
        /// Undo and Redo skip both base helpers. They return WPF's static ApplicationCommands
        /// instances, typed here as RoutedCommand, their base class.
        /// </summary>
        public static RoutedCommand Undo => ApplicationCommands.Undo;
        public static RoutedCommand Redo => ApplicationCommands.Redo;
        public static RoutedCommand ChangeZoom => OfficeCommandsBase.EnsureCommand("ChangeZoom");

        /// <summary>
        /// Selection moves get one command per direction and step size rather than one command with
        /// a parameter. Callers pick the command, not an argument.
        /// </summary>
        public static RoutedCommand MoveSelectionUp => OfficeCommandsBase.EnsureCommand("MoveSelectionUp");
        public static RoutedCommand MoveSelectionDown => OfficeCommandsBase.EnsureCommand("MoveSelectionDown");
        public static RoutedCommand MoveSelectionLeft => OfficeCommandsBase.EnsureCommand("MoveSelectionLeft");
        public static RoutedCommand MoveSelectionRight => OfficeCommandsBase.EnsureCommand("MoveSelectionRight");
        public static RoutedCommand MoveSelectionPageUp => OfficeCommandsBase.EnsureCommand("MoveSelectionPageUp");
        public static RoutedCommand MoveSelectionPageDown => OfficeCommandsBase.EnsureCommand("MoveSelectionPageDown");
        public static RoutedCommand MoveSelectionPageLeft => OfficeCommandsBase.EnsureCommand("MoveSelectionPageLeft");
        public static RoutedCommand MoveSelectionPageRight => OfficeCommandsBase.EnsureCommand("MoveSelectionPageRight");
        public static RoutedCommand MoveSelectionToBeginOfRow => OfficeCommandsBase.EnsureCommand("MoveSelectionToBeginOfRow");
        public static RoutedCommand MoveSelectionToBeginSheet => OfficeCommandsBase.EnsureCommand("MoveSelectionToBeginSheet");
        public static RoutedCommand MoveSelectionToEndOfSheet => OfficeCommandsBase.EnsureCommand("MoveSelectionToEndOfSheet");

        /// <summary>
        /// Moves to the edge of data, one command for each of the four directions.
        /// </summary>
        public static RoutedCommand MoveSelectionToLeftEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveSelectionToLeftEdgeOfData");
        public static RoutedCommand MoveSelectionToRightEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveSelectionToRightEdgeOfData");
        public static RoutedCommand MoveSelectionToTopEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveSelectionToTopEdgeOfData");
        public static RoutedCommand MoveSelectionToBottomEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveSelectionToBottomEdgeOfData");

        /// <summary>
        /// Stepping the active cell back and forth, and the commands that widen the selection to
        /// whole columns or rows.
        /// </summary>
        public static RoutedCommand MoveActiveCellPrev => OfficeCommandsBase.EnsureCommand("MoveActiveCellPrev");
        public static RoutedCommand MoveActiveCellNext => OfficeCommandsBase.EnsureCommand("MoveActiveCellNext");
        public static RoutedCommand GotoSelectedCell => OfficeCommandsBase.EnsureCommand("GotoSelectedCell");
        public static RoutedCommand ExpandSelectionToColumns => OfficeCommandsBase.EnsureCommand("ExpandSelectionToColumns");
        public static RoutedCommand ExpandSelectionToRows => OfficeCommandsBase.EnsureCommand("ExpandSelectionToRows");
        /// <summary>
        /// Two separate commands for starting an edit, one of them named for a mouse double-click,
        /// so keyboard and mouse entry can be bound apart.
        /// </summary>
        public static RoutedCommand EditCell => OfficeCommandsBase.EnsureCommand("EditCell");
        public static RoutedCommand EditCellMouseDoubleClick => OfficeCommandsBase.EnsureCommand("EditCellMouseDoubleClick");
        public static RoutedCommand SetFontName => OfficeCommandsBase.EnsureCommand("SetFontName");
        public static RoutedCommand SetFontSizeIndex => OfficeCommandsBase.EnsureCommand("SetFontSizeIndex");
        public static RoutedCommand SetFontColor => OfficeCommandsBase.EnsureCommand("SetFontColor");
        public static RoutedCommand SetFontSize => OfficeCommandsBase.EnsureCommand("SetFontSize");
        public static RoutedCommand ApplyChangesAndMoveActiveCell => OfficeCommandsBase.EnsureCommand("ApplyChangesAndMoveActiveCell");
        public static RoutedCommand CancelChanges => OfficeCommandsBase.EnsureCommand("CancelChanges");
        public static RoutedCommand SetFillColor => OfficeCommandsBase.EnsureCommand("SetFillColor");

        /// <summary>
        /// These getters call EnsureCommand with the same three names that EnsureManualCommands
        /// passes, paired with ApplicationCommands, to EnsureManualCommand. So which object a read
        /// returns for these names depends on how the base helpers handle a name given to both.
        /// </summary>
        public static RoutedCommand Paste => OfficeCommandsBase.EnsureCommand("Paste");
        public static RoutedCommand Cut => OfficeCommandsBase.EnsureCommand("Cut");
        public static RoutedCommand Copy => OfficeCommandsBase.EnsureCommand("Copy");

        public static RoutedCommand CloseDialog => OfficeCommandsBase.EnsureCommand("CloseDialog");
        public static RoutedCommand ConditionalFormatCellsDialog => OfficeCommandsBase.EnsureCommand("ConditionalFormatCellsDialog");

        /// <summary>
        /// These are the second arguments for the data bar and color scale names listed in
        /// EnsureManualCommands. Each of those registration lines reads one of these two
        /// properties.
        /// </summary>
        public static RoutedCommand PredefinedDataBarCF => OfficeCommandsBase.EnsureCommand("PredefinedDataBarCF");
        public static RoutedCommand PredefinedColorScaleCF => OfficeCommandsBase.EnsureCommand("PredefinedColorScaleCF");
        public static RoutedCommand ApplyFilterChanges => OfficeCommandsBase.EnsureCommand("ApplyFilterChanges");
        public static RoutedCommand CancelFilterChanges => OfficeCommandsBase.EnsureCommand("CancelFilterChanges");
        public static RoutedCommand PredefinedCompFilter => OfficeCommandsBase.EnsureCommand("PredefinedCompFilter");
        public static RoutedCommand PredefinedDateFilter => OfficeCommandsBase.EnsureCommand("PredefinedDateFilter");
        public static RoutedCommand DateComparisonFilter => OfficeCommandsBase.EnsureCommand("DateComparisonFilter");
        public static RoutedCommand Comment => OfficeCommandsBase.EnsureCommand("Comment");
        public static RoutedCommand BrowseForReference => OfficeCommandsBase.EnsureCommand("BrowseForReference");
        public static RoutedCommand EditName => OfficeCommandsBase.EnsureCommand("EditName");
        public static RoutedCommand AccountingFormat => OfficeCommandsBase.EnsureCommand("AccountingFormat");
        /// <summary>
        /// These three read through EnsureManualCommand and match names that EnsureManualCommands
        /// also passes, without a second argument.
        /// </summary>
        public static RoutedCommand MoreAccounting => OfficeCommandsBase.EnsureManualCommand("MoreAccounting");
        public static RoutedCommand GotoName => OfficeCommandsBase.EnsureManualCommand("GotoName");
        public static RoutedCommand ApplyPredefinedNumberFormat => OfficeCommandsBase.EnsureManualCommand("ApplyPredefinedNumberFormat");
        public static RoutedCommand PredefinedTextFilter => OfficeCommandsBase.EnsureCommand("PredefinedTextFilter");
        public static RoutedCommand InsertDefaultChart => OfficeCommandsBase.EnsureCommand("InsertDefaultChart");
        public static RoutedCommand InsertOrEditComment => OfficeCommandsBase.EnsureCommand("InsertOrEditComment");

        /// <summary>
        /// The reference moves mirror the MoveSelection set name for name, with Reference in place
        /// of Selection: eleven moves, four edge-of-data moves and the two Expand commands that
        /// follow.
        /// </summary>
        public static RoutedCommand MoveReferenceUp => OfficeCommandsBase.EnsureCommand("MoveReferenceUp");
        public static RoutedCommand MoveReferenceDown => OfficeCommandsBase.EnsureCommand("MoveReferenceDown");
        public static RoutedCommand MoveReferenceLeft => OfficeCommandsBase.EnsureCommand("MoveReferenceLeft");
        public static RoutedCommand MoveReferenceRight => OfficeCommandsBase.EnsureCommand("MoveReferenceRight");
        public static RoutedCommand MoveReferencePageUp => OfficeCommandsBase.EnsureCommand("MoveReferencePageUp");
        public static RoutedCommand MoveReferencePageDown => OfficeCommandsBase.EnsureCommand("MoveReferencePageDown");
        public static RoutedCommand MoveReferencePageLeft => OfficeCommandsBase.EnsureCommand("MoveReferencePageLeft");
        public static RoutedCommand MoveReferencePageRight => OfficeCommandsBase.EnsureCommand("MoveReferencePageRight");
        public static RoutedCommand MoveReferenceToBeginOfRow => OfficeCommandsBase.EnsureCommand("MoveReferenceToBeginOfRow");
        public static RoutedCommand MoveReferenceToBeginSheet => OfficeCommandsBase.EnsureCommand("MoveReferenceToBeginSheet");
        public static RoutedCommand MoveReferenceToEndOfSheet => OfficeCommandsBase.EnsureCommand("MoveReferenceToEndOfSheet");

        public static RoutedCommand MoveReferenceToLeftEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveReferenceToLeftEdgeOfData");
        public static RoutedCommand MoveReferenceToRightEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveReferenceToRightEdgeOfData");
        public static RoutedCommand MoveReferenceToTopEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveReferenceToTopEdgeOfData");
        public static RoutedCommand MoveReferenceToBottomEdgeOfData => OfficeCommandsBase.EnsureCommand("MoveReferenceToBottomEdgeOfData");

        public static RoutedCommand ExpandReferenceToColumns => OfficeCommandsBase.EnsureCommand("ExpandReferenceToColumns");
        public static RoutedCommand ExpandReferenceToRows => OfficeCommandsBase.EnsureCommand("ExpandReferenceToRows");
        /// <summary>
        /// ApplyFormatPainter goes through EnsureManualCommand and is registered in the list above,
        /// while EditObject uses EnsureCommand.
        /// </summary>
        public static RoutedCommand ApplyFormatPainter => OfficeCommandsBase.EnsureManualCommand("ApplyFormatPainter");
        public static RoutedCommand EditObject => OfficeCommandsBase.EnsureCommand("EditObject");

        /// <summary>
        /// The four sheet-scrolling getters use EnsureManualCommand with the same names registered
        /// in EnsureManualCommands.
        /// </summary>
        public static RoutedCommand ScrollToFirstSheet => OfficeCommandsBase.EnsureManualCommand("ScrollToFirstSheet");
        public static RoutedCommand ScrollToPreviousSheet => OfficeCommandsBase.EnsureManualCommand("ScrollToPreviousSheet");
        public static RoutedCommand ScrollToNextSheet => OfficeCommandsBase.EnsureManualCommand("ScrollToNextSheet");
        public static RoutedCommand ScrollToLastSheet => OfficeCommandsBase.EnsureManualCommand("ScrollToLastSheet");
        /// <summary>
        /// EasyAutoFill and the three filter UI commands also go through EnsureManualCommand but
        /// are not in the EnsureManualCommands list. Their getters are the only lines in this file
        /// that pass these names.
        /// </summary>
        public static RoutedCommand EasyAutoFill => OfficeCommandsBase.EnsureManualCommand("EasyAutoFill");
        public static RoutedCommand ShowAutoFilterUI => OfficeCommandsBase.EnsureManualCommand("ShowAutoFilterUI");
        public static RoutedCommand ShowPivotPageFilterUI => OfficeCommandsBase.EnsureManualCommand("ShowPivotPageFilterUI");
        public static RoutedCommand ShowPivotFieldFilterUI => OfficeCommandsBase.EnsureManualCommand("ShowPivotFieldFilterUI");

        /// <summary>
        /// The nine label positions plus ChartDLabelShow, each matching a name registered by
        /// EnsureManualCommands.
        /// </summary>
        public static RoutedCommand ChartDLabelPositionCenter => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionCenter");
        public static RoutedCommand ChartDLabelPositionLeft => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionLeft");
        public static RoutedCommand ChartDLabelPositionRight => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionRight");
        public static RoutedCommand ChartDLabelPositionAbove => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionAbove");
        public static RoutedCommand ChartDLabelPositionBelow => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionBelow");
        public static RoutedCommand ChartDLabelPositionInsideEnd => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionInsideEnd");
        public static RoutedCommand ChartDLabelPositionInsideBase => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionInsideBase");
        public static RoutedCommand ChartDLabelPositionOutsideEnd => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionOutsideEnd");
        public static RoutedCommand ChartDLabelPositionBestFit => OfficeCommandsBase.EnsureManualCommand("ChartDLabelPositionBestFit");
        public static RoutedCommand ChartDLabelShow => OfficeCommandsBase.EnsureManualCommand("ChartDLabelShow");
        /// <summary>
        /// Like EasyAutoFill, ProcessEnterKey goes through EnsureManualCommand yet is named only in
        /// this getter.
        /// </summary>
        public static RoutedCommand ProcessEnterKey => OfficeCommandsBase.EnsureManualCommand("ProcessEnterKey");
        /// <summary>
        /// The last property returns to EnsureCommand, as most of the properties above do.
        /// </summary>
        public static RoutedCommand CurrentDateFormulaBox => OfficeCommandsBase.EnsureCommand("CurrentDateFormulaBox");
    }
}
