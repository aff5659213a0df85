/*
 * Exposes a large set of static RoutedCommand properties on the partial ExcelCommands class. Each
 * getter returns whatever EnsureCommand() gives, so this part stores no field and keeps no state,
 * and every read of a property makes that call again. A RoutedCommand carries no work of its own.
 * When a control bound to one is invoked, WPF raises the CanExecute and Executed events from the
 * command target up the element tree, and the behaviour is whatever a CommandBinding along that
 * route attaches. The regions only fold text, so grouping and order here have no effect at run
 * time.
 */
using MiraLor.ResourceManagement;
using System.Windows.Input;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        #region Commands

        #region InsertTab
        /// <summary>
        /// The getter passes no argument to EnsureCommand(), so any difference between
        /// InsertPicture and its neighbours must be worked out inside that method rather than here;
        /// a control or CommandBinding receives exactly the value that call returns.
        /// </summary>
        public static RoutedCommand InsertPicture { get { return EnsureCommand(); } }
        public static RoutedCommand InsertChart { get { return EnsureCommand(); } }
        public static RoutedCommand InsertChartInNewSheet { get { return EnsureCommand(); } }
        public static RoutedCommand InsertComment { get { return EnsureCommand(); } }
        public static RoutedCommand InsertHyperlink { get { return EnsureCommand(); } }
        public static RoutedCommand InsertLineBreak { get { return EnsureCommand(); } }
        /// <summary>
        /// InserFunction and the InsertFunction property in the selector bar group are two distinct
        /// members, so a button bound to one is not reached by a CommandBinding registered for the
        /// other; the control and the handler must name the same property.
        /// </summary>
        public static RoutedCommand InserFunction { get { return EnsureCommand(); } }
        #endregion

        #region FormulasTab
        /// <summary>
        /// Each property is static, so every window or control that writes ExcelCommands.AddName
        /// goes through the same getter rather than through a per-instance member.
        /// </summary>
        public static RoutedCommand AddName { get { return EnsureCommand(); } }
        public static RoutedCommand CreateNamesFromSelection { get { return EnsureCommand(); } }
        public static RoutedCommand NameManager { get { return EnsureCommand(); } }
        /// <summary>
        /// Recalculate only names an action; nothing happens when it is invoked unless some element
        /// on the route from the command target upward has a binding for it.
        /// </summary>
        public static RoutedCommand Recalculate { get { return EnsureCommand(); } }
        /// <summary>
        /// If no element on the route handles CanExecute for a command such as Sum, WPF treats the
        /// command as not executable, and a control bound to it is shown disabled.
        /// </summary>
        public static RoutedCommand Sum { get { return EnsureCommand(); } }
        public static RoutedCommand Financial { get { return EnsureCommand(); } }
        public static RoutedCommand Logical { get { return EnsureCommand(); } }
        public static RoutedCommand Text { get { return EnsureCommand(); } }
        public static RoutedCommand DateTime { get { return EnsureCommand(); } }
        public static RoutedCommand Reference { get { return EnsureCommand(); } }
        public static RoutedCommand Math { get { return EnsureCommand(); } }
        #endregion

        #region ReviewTab
        /// <summary>
        /// EditComment, DeleteComment, PrevComment and NextComment are four separate commands, so
        /// moving between comments and changing them need bindings of their own.
        /// </summary>
        public static RoutedCommand EditComment { get { return EnsureCommand(); } }
        public static RoutedCommand DeleteComment { get { return EnsureCommand(); } }
        public static RoutedCommand PrevComment { get { return EnsureCommand(); } }
        public static RoutedCommand NextComment { get { return EnsureCommand(); } }
        #endregion

        #region ViewTab
        /// <summary>
        /// Zoom, ZoomUI and ZoomIn are three separate properties, and handling one of them does not
        /// handle the others.
        /// </summary>
        public static RoutedCommand Zoom { get { return EnsureCommand(); } }
        public static RoutedCommand Freeze { get { return EnsureCommand(); } }
        public static RoutedCommand Gridlines { get { return EnsureCommand(); } }
        public static RoutedCommand Headings { get { return EnsureCommand(); } }
        #endregion

        #region ExcelFileSave
        /// <summary>
        /// Underline and DoubleUnderline are two commands rather than one command with a parameter,
        /// so a handler bound to one never gets the events raised for the other.
        /// </summary>
        public static RoutedCommand Underline { get { return EnsureCommand(); } }
        public static RoutedCommand DoubleUnderline { get { return EnsureCommand(); } }

        /// <summary>
        /// The nine commands from BottomBorder to TopAndThickBottomBorder, and OutsideBorders and
        /// ThickBoxBorders further down, each need their own binding; they share a handler only if
        /// a binding for each of them points at it.
        /// </summary>
        public static RoutedCommand BottomBorder { get { return EnsureCommand(); } }
        public static RoutedCommand TopBorder { get { return EnsureCommand(); } }
        public static RoutedCommand LeftBorder { get { return EnsureCommand(); } }
        public static RoutedCommand RightBorder { get { return EnsureCommand(); } }
        public static RoutedCommand NoBorder { get { return EnsureCommand(); } }
        public static RoutedCommand AllBorders { get { return EnsureCommand(); } }
        public static RoutedCommand ThickBottomBorder { get { return EnsureCommand(); } }
        public static RoutedCommand TopAndBottomBorder { get { return EnsureCommand(); } }
        public static RoutedCommand TopAndThickBottomBorder { get { return EnsureCommand(); } }

        /// <summary>
        /// The vertical alignment is chosen by which of these three properties a control binds, not
        /// by a parameter checked in this class.
        /// </summary>
        public static RoutedCommand AlignTop { get { return EnsureCommand(); } }
        public static RoutedCommand AlignVCenter { get { return EnsureCommand(); } }
        public static RoutedCommand AlignBottom { get { return EnsureCommand(); } }

        /// <summary>
        /// ToggleMergeAndCenter and ToggleWrapText are single commands; nothing in this class holds
        /// an on or off value for them.
        /// </summary>
        public static RoutedCommand ToggleMergeAndCenter { get { return EnsureCommand(); } }
        public static RoutedCommand ToggleWrapText { get { return EnsureCommand(); } }

        /// <summary>
        /// AccountingFormatButton and PercentageFormatButton are plain RoutedCommands like the
        /// rest; the Button suffix is only part of the name.
        /// </summary>
        public static RoutedCommand AccountingFormatButton { get { return EnsureCommand(); } }
        public static RoutedCommand PercentageFormatButton { get { return EnsureCommand(); } }
        #endregion

        #region ExcelFileCopy
        /// <summary>
        /// These three are separate from ApplicationCommands.Paste, Cut and Copy in
        /// System.Windows.Input, so bindings registered for those built-in commands do not respond
        /// to PasteButton, CutButton or CopyButton.
        /// </summary>
        public static RoutedCommand PasteButton { get { return EnsureCommand(); } }
        public static RoutedCommand CutButton { get { return EnsureCommand(); } }
        public static RoutedCommand CopyButton { get { return EnsureCommand(); } }
        #endregion

        #region ExcelFileCells
        /// <summary>
        /// InsertSplitButton is its own command next to InsertRows, InsertColumns and InsertSheet,
        /// so the main part of a split button and its menu items can be routed to different
        /// handlers.
        /// </summary>
        public static RoutedCommand InsertSplitButton { get { return EnsureCommand(); } }
        public static RoutedCommand InsertRows { get { return EnsureCommand(); } }
        /// <summary>
        /// InsertColumns is a different property from InsertColumn, InsertColumnsLeft and
        /// InsertColumnsRight below, so a binding for one plural or singular form does not cover
        /// the others.
        /// </summary>
        public static RoutedCommand InsertColumns { get { return EnsureCommand(); } }
        public static RoutedCommand InsertSheet { get { return EnsureCommand(); } }

        /// <summary>
        /// DeleteSplitButton follows the same pattern as InsertSplitButton, and DeleteColumns is
        /// likewise distinct from the singular DeleteColumn declared later.
        /// </summary>
        public static RoutedCommand DeleteSplitButton { get { return EnsureCommand(); } }
        public static RoutedCommand DeleteRows { get { return EnsureCommand(); } }
        public static RoutedCommand DeleteColumns { get { return EnsureCommand(); } }
        public static RoutedCommand DeleteSheet { get { return EnsureCommand(); } }

        /// <summary>
        /// AutoFitButton and RenameSheet are grouped with the row and column commands, but they
        /// route and bind on their own like any other property here.
        /// </summary>
        public static RoutedCommand AutoFitButton { get { return EnsureCommand(); } }
        public static RoutedCommand RenameSheet { get { return EnsureCommand(); } }
        /// <summary>
        /// HideRows, HideColumns, UnHideRows and UnHideColumns are separate from the singular
        /// HideRow, HideColumn, UnHideRow and UnHideColumn declared later, which gives eight
        /// distinct commands in all.
        /// </summary>
        public static RoutedCommand HideRows { get { return EnsureCommand(); } }
        public static RoutedCommand HideColumns { get { return EnsureCommand(); } }
        public static RoutedCommand UnHideRows { get { return EnsureCommand(); } }
        public static RoutedCommand UnHideColumns { get { return EnsureCommand(); } }
        #endregion ExcelFileCells

        #region ConditionalFormatting
        /// <summary>
        /// A region named ConditionalFormatting appears twice in this class; since regions only
        /// fold text, splitting these commands across two blocks of the same name changes nothing
        /// about how they behave.
        /// </summary>
        public static RoutedCommand ConditionalFormatting { get { return EnsureCommand(); } }
        /// <summary>
        /// HighlightCellRulles, GreatherThan, Betweeen and EqualTo are used by these exact names,
        /// so XAML and handlers must spell them the same way to refer to them.
        /// </summary>
        public static RoutedCommand HighlightCellRulles { get { return EnsureCommand(); } }
        public static RoutedCommand GreatherThan { get { return EnsureCommand(); } }
        public static RoutedCommand LessThan { get { return EnsureCommand(); } }
        public static RoutedCommand Betweeen { get { return EnsureCommand(); } }
        public static RoutedCommand EqualTo { get { return EnsureCommand(); } }
        #endregion ConditionalFormatting

        #region ExcelFileFormulas
        /// <summary>
        /// AutoSumSplitButton and the five statistics commands after it each route on their own, so
        /// choosing Average does not also raise events for AutoSumSplitButton.
        /// </summary>
        public static RoutedCommand AutoSumSplitButton { get { return EnsureCommand(); } }
        public static RoutedCommand Average { get { return EnsureCommand(); } }
        public static RoutedCommand Count { get { return EnsureCommand(); } }
        public static RoutedCommand Max { get { return EnsureCommand(); } }
        public static RoutedCommand Min { get { return EnsureCommand(); } }
        public static RoutedCommand Median { get { return EnsureCommand(); } }
        #endregion ExcelFileFormulas

        #region ExcelFileClear
        /// <summary>
        /// ClearSplitButton and the five Clear commands after it follow the same split-button
        /// pattern as the insert and delete groups.
        /// </summary>
        public static RoutedCommand ClearSplitButton { get { return EnsureCommand(); } }
        public static RoutedCommand ClearAll { get { return EnsureCommand(); } }
        public static RoutedCommand ClearFormats { get { return EnsureCommand(); } }
        public static RoutedCommand ClearContents { get { return EnsureCommand(); } }
        public static RoutedCommand ClearHyperlinks { get { return EnsureCommand(); } }
        public static RoutedCommand ClearDatavalidations { get { return EnsureCommand(); } }
        #endregion ExcelFileClear

        #region ExcelFileFind
        /// <summary>
        /// Filter here and Filters in the filtering group at the end are two different properties.
        /// </summary>
        public static RoutedCommand Filter { get { return EnsureCommand(); } }
        public static RoutedCommand Sort { get { return EnsureCommand(); } }
        public static RoutedCommand Goto { get { return EnsureCommand(); } }
        #endregion ExcelFileFind

        #region ZoomPanel
        /// <summary>
        /// ZoomUI, FontIncrease and FontDecrease carry no step size; any amount has to come from
        /// the handler or from a command parameter supplied by the control.
        /// </summary>
        public static RoutedCommand ZoomUI { get { return EnsureCommand(); } }
        public static RoutedCommand FontIncrease { get { return EnsureCommand(); } }
        public static RoutedCommand FontDecrease { get { return EnsureCommand(); } }
        #endregion ZoomPanel

        #region Borders
        /// <summary>
        /// OutsideBorders and ThickBoxBorders sit in a separate region from the other border
        /// commands but are bound the same way.
        /// </summary>
        public static RoutedCommand OutsideBorders { get { return EnsureCommand(); } }
        public static RoutedCommand ThickBoxBorders { get { return EnsureCommand(); } }
        #endregion Borders

        #region ConditionalFormatting
        /// <summary>
        /// This is the second ConditionalFormatting region; these three commands are declared the
        /// same way as those in the first.
        /// </summary>
        public static RoutedCommand TopBottomAverageRules { get { return EnsureCommand(); } }
        public static RoutedCommand ClearRulesFromSheet { get { return EnsureCommand(); } }
        public static RoutedCommand ManageRules { get { return EnsureCommand(); } }
        #endregion ConditionalFormatting

        #region SelectorBarCommands
        /// <summary>
        /// CancelEditing and CancelOperation are separate commands, so a handler for one does not
        /// respond when the other is invoked.
        /// </summary>
        public static RoutedCommand CancelEditing { get { return EnsureCommand(); } }
        public static RoutedCommand CommitEditing { get { return EnsureCommand(); } }
        /// <summary>
        /// InsertFunction is distinct from InserFunction in the insert group, so each one needs its
        /// own binding.
        /// </summary>
        public static RoutedCommand InsertFunction { get { return EnsureCommand(); } }
        public static RoutedCommand CancelOperation { get { return EnsureCommand(); } }
        #endregion SelectorBarCommands

        #region SheetIndexCommands

        /// <summary>
        ///  Used for move to the first sheet
        /// </summary>
        public static RoutedCommand FirstSheet { get { return EnsureCommand(); } }

        /// <summary>
        ///  Used for move to the previous sheet
        /// </summary>
        public static RoutedCommand PreviousSheet { get { return EnsureCommand(); } }

        /// <summary>
        ///  Used for move to the next sheet.
        /// </summary>
        public static RoutedCommand NextSheet { get { return EnsureCommand(); } }

        /// <summary>
        ///  Used for move to the last sheet.
        /// </summary>
        public static RoutedCommand LastSheet { get { return EnsureCommand(); } }
        #endregion SheetIndexCommands

        #region	CellGridCommands
        /// <summary>
        /// ZoomIn is the only command in this group and is separate from Zoom and ZoomUI.
        /// </summary>
        public static RoutedCommand ZoomIn { get { return EnsureCommand(); } }
        #endregion	

        #region Sheet Format Commands

        /// <summary>
        /// Sets the current column's width.
        /// </summary>
        public static RoutedCommand ColumnWidth { get { return EnsureCommand(); } }

        /// <summary>
        /// Sets the current row's height.
        /// </summary>
        public static RoutedCommand RowHeight { get { return EnsureCommand(); } }

        /// <summary>
        /// AddSheet and InsertSheet are two different commands, even where they are meant for the
        /// same kind of action.
        /// </summary>
        public static RoutedCommand AddSheet { get { return EnsureCommand(); } }

        #endregion Sheet Format Commands

        #region	ExcelCharts
        /// <summary>
        /// SaveAsicture and SaveChartasImage here and SaveAsPicture in the next group are three
        /// distinct properties, so a control must name the one whose binding it needs.
        /// </summary>
        public static RoutedCommand SaveAsicture { get { return EnsureCommand(); } }
        public static RoutedCommand SaveChartasImage { get { return EnsureCommand(); } }
        public static RoutedCommand ChangeChartType { get { return EnsureCommand(); } }
        public static RoutedCommand FormatChart { get { return EnsureCommand(); } }
        #endregion	

        #region	1.2 versions Commands

        /// <summary>
        /// SaveAsPicture is declared apart from the chart commands, so binding one of those does
        /// not cover it.
        /// </summary>
        public static RoutedCommand SaveAsPicture { get { return EnsureCommand(); } }

        /// <summary>
        /// Insert Column in the selection's first column/row index.
        /// </summary>
        public static RoutedCommand InsertColumn { get { return EnsureCommand(); } }

        /// <summary>
        /// Delete Column from the selection's first column/row index.
        /// </summary>
        public static RoutedCommand DeleteColumn { get { return EnsureCommand(); } }

        /// <summary>
        /// Hides the selected column/row.
        /// </summary>
        public static RoutedCommand HideColumn { get { return EnsureCommand(); } }

        /// <summary>
        /// Unhides the selected column/row.
        /// </summary>
        public static RoutedCommand UnHideColumn { get { return EnsureCommand(); } }

        /// <summary>
        /// Hides the selected row.
        /// </summary>
        public static RoutedCommand HideRow { get { return EnsureCommand(); } }

        /// <summary>
        /// Unhides the selected row.
        /// </summary>
        public static RoutedCommand UnHideRow { get { return EnsureCommand(); } }

        /// <summary>
        /// Sets the selected image or shape outline color.
        /// </summary>
        public static RoutedCommand OutlineColor { get { return EnsureCommand(); } }

        /// <summary>
        /// Sets the selected image or shape outline style.
        /// </summary>
        public static RoutedCommand LineStyle { get { return EnsureCommand(); } }

        /// <summary>
        /// Sets the selected image or shape outline weight.
        /// </summary>
        public static RoutedCommand LineWeight { get { return EnsureCommand(); } }

        /// <summary>
        /// Inserts a new column at the left.
        /// </summary>
        public static RoutedCommand InsertColumnsLeft { get { return EnsureCommand(); } }

        /// <summary>
        /// Inserts a new column at the right.
        /// </summary>
        public static RoutedCommand InsertColumnsRight { get { return EnsureCommand(); } }

        /// <summary>
        /// Inserts a new row above.
        /// </summary>
        public static RoutedCommand InsertRowsAbove { get { return EnsureCommand(); } }

        /// <summary>
        /// Inserts a new row below.
        /// </summary>
        public static RoutedCommand InsertRowsBelow { get { return EnsureCommand(); } }

        /// <summary>
        /// InsertCellsDialog is one more insert command, independent of the split button and the
        /// row and column insert commands.
        /// </summary>
        public static RoutedCommand InsertCellsDialog { get { return EnsureCommand(); } }

        /// <summary>
        /// DataBar0 through DataBar12 are thirteen separate properties, and the number is only part
        /// of each name. Nothing here maps an index to a command, so each one has to be bound on
        /// its own.
        /// </summary>
        public static RoutedCommand DataBar0 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar1 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar2 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar3 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar4 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar5 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar6 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar7 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar8 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar9 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar10 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar11 { get { return EnsureCommand(); } }
        public static RoutedCommand DataBar12 { get { return EnsureCommand(); } }

        /// <summary>
        /// ColorScale0 through ColorScale11 are twelve properties, one fewer than the DataBar set,
        /// so there is no ColorScale12 to match DataBar12.
        /// </summary>
        public static RoutedCommand ColorScale0 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale1 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale2 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale3 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale4 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale5 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale6 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale7 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale8 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale9 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale10 { get { return EnsureCommand(); } }
        public static RoutedCommand ColorScale11 { get { return EnsureCommand(); } }
        #endregion

        #region Sorting RoutedCommands

        /// <summary>
        /// Sort the values in ascending order
        /// </summary>
        public static RoutedCommand SortAscending { get { return EnsureCommand(); } }

        /// <summary>
        /// Sort the values in descending order
        /// </summary>
        public static RoutedCommand SortDescending { get { return EnsureCommand(); } }

        /// <summary>
        /// Custom sort
        /// </summary>
        public static RoutedCommand CustomSort { get { return EnsureCommand(); } }

        #endregion Sorting RoutedCommands

        #region Filtering RoutedCommands

        /// <summary>
        /// The fourteen filtering commands from ClearFilter to BelowAverageFilter each raise their
        /// own events; choosing a comparison such as GreaterFilter or BetweenFilter depends on
        /// which property a control binds.
        /// </summary>
        public static RoutedCommand ClearFilter { get { return EnsureCommand(); } }
        public static RoutedCommand NumberFilters { get { return EnsureCommand(); } }
        public static RoutedCommand TextFilters { get { return EnsureCommand(); } }
        public static RoutedCommand Filters { get { return EnsureCommand(); } }
        public static RoutedCommand EqualFilter { get { return EnsureCommand(); } }
        public static RoutedCommand NotEqualFilter { get { return EnsureCommand(); } }
        public static RoutedCommand GreaterFilter { get { return EnsureCommand(); } }
        public static RoutedCommand GreaterOrEqualFilter { get { return EnsureCommand(); } }
        public static RoutedCommand LessFilter { get { return EnsureCommand(); } }
        public static RoutedCommand LessOrEqualFilter { get { return EnsureCommand(); } }
        public static RoutedCommand BetweenFilter { get { return EnsureCommand(); } }
        /// <summary>
        /// Top10Filter, AboveAverageFilter and BelowAverageFilter carry no count or threshold; any
        /// such value has to come from a handler or a command parameter.
        /// </summary>
        public static RoutedCommand Top10Filter { get { return EnsureCommand(); } }
        public static RoutedCommand AboveAverageFilter { get { return EnsureCommand(); } }
        public static RoutedCommand BelowAverageFilter { get { return EnsureCommand(); } }
        #endregion Filtering RoutedCommands
        #endregion
    }
}
