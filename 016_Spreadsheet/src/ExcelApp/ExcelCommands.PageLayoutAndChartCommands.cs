/*
 * Exposes a long list of static WPF RoutedCommand properties whose keys name ribbon and menu
 * actions: hyperlinks, page navigation, page layout, sheets, cell shifts, validation, protection,
 * number formatting, filters, paste modes, tables, charts, outlines, formula categories, pictures
 * and date filters. Each getter makes one call to EnsureCommand with a string literal spelled
 * exactly like the property's own name, and that string is the only thing that tells one command
 * from another here. This part of the class keeps no field, constructor or required call order,
 * and EnsureCommand decides whether command objects are created or reused. A RoutedCommand only
 * raises routed events, so what each command does comes from the CommandBinding handlers on the
 * elements it is routed through.
 */
using System.Windows.Input;
using MiraLor.ResourceManagement;

namespace ExcelApp
{
	public partial class ExcelCommands : OfficeCommandsBase
	{
		/// <summary>
		/// Every property below follows this shape: a get-only static accessor with no backing
		/// field. Reading ExcelCommands.CustomFilter calls EnsureCommand("CustomFilter") and
		/// returns its result unchanged, so renaming the property without the literal, or the
		/// literal without the property, makes the name and its key disagree.
		/// </summary>
		public static RoutedCommand CustomFilter
		{
			get
			{
				// The literal is the lookup key and the only argument EnsureCommand receives.
				// Nothing here trims it or changes its case, so keep its exact spelling and case.
				return EnsureCommand("CustomFilter");
			}
		}
		/// <summary>
		/// The copy, edit and remove hyperlink commands carry no link of their own. A RoutedCommand
		/// only passes a parameter and a target on to its handler, so the link acted on must come
		/// from those when the command is executed.
		/// </summary>
		public static RoutedCommand CopyHyperlink
		{
			get
			{
				return EnsureCommand("CopyHyperlink");
			}
		}
		public static RoutedCommand EditHyperlink
		{
			get
			{
				return EnsureCommand("EditHyperlink");
			}
		}
		public static RoutedCommand RemoveHyperlink
		{
			get
			{
				return EnsureCommand("RemoveHyperlink");
			}
		}
		/// <summary>
		/// One key serves both states of the toggle. Whether strikethrough is being switched on or
		/// off is not stored in the command, so the handler has to read the current state itself.
		/// </summary>
		public static RoutedCommand ToggleStrikethrough
		{
			get
			{
				return EnsureCommand("ToggleStrikethrough");
			}
		}
		/// <summary>
		/// The four page navigation keys differ only in their literal. No page position is computed
		/// here, so edge cases such as NavigatePagePrev on the first page are left to the command's
		/// Executed and CanExecute handlers.
		/// </summary>
		public static RoutedCommand NavigatePageFirst
		{
			get
			{
				return EnsureCommand("NavigatePageFirst");
			}
		}
		public static RoutedCommand NavigatePagePrev
		{
			get
			{
				return EnsureCommand("NavigatePagePrev");
			}
		}
		public static RoutedCommand NavigatePageNext
		{
			get
			{
				return EnsureCommand("NavigatePageNext");
			}
		}
		public static RoutedCommand NavigatePageLast
		{
			get
			{
				return EnsureCommand("NavigatePageLast");
			}
		}
		/// <summary>
		/// The LayoutMenu* keys are strings of their own, separate from PageOrientation, PageSize
		/// and the Layout* margin keys further down. A control bound to LayoutMenuPortrait
		/// therefore sends a different key from one bound to PageOrientation.
		/// </summary>
		public static RoutedCommand LayoutMenuPortrait
		{
			get
			{
				return EnsureCommand("LayoutMenuPortrait");
			}
		}
		public static RoutedCommand LayoutMenuLandscape
		{
			get
			{
				return EnsureCommand("LayoutMenuLandscape");
			}
		}
		public static RoutedCommand LayoutMenuNormal
		{
			get
			{
				return EnsureCommand("LayoutMenuNormal");
			}
		}
		public static RoutedCommand LayoutMenuNarrow
		{
			get
			{
				return EnsureCommand("LayoutMenuNarrow");
			}
		}
		public static RoutedCommand LayoutMenuWide
		{
			get
			{
				return EnsureCommand("LayoutMenuWide");
			}
		}
		/// <summary>
		/// Like every getter here, this passes nothing but the name, so any paper size value has to
		/// travel as the command parameter at execution time.
		/// </summary>
		public static RoutedCommand PaperSizeLinked
		{
			get
			{
				return EnsureCommand("PaperSizeLinked");
			}
		}
		/// <summary>
		/// The row and cell structure commands send only a name. The rows or cells affected are not
		/// part of the key and must come from the command parameter or target when the command
		/// runs, and the literal alone encodes the direction, for example DeleteCellsUp versus
		/// DeleteCellsLeft.
		/// </summary>
		public static RoutedCommand InsertRow
		{
			get
			{
				return EnsureCommand("InsertRow");
			}
		}
		public static RoutedCommand DeleteRow
		{
			get
			{
				return EnsureCommand("DeleteRow");
			}
		}
		/// <summary>
		/// Sheet commands follow the same shape, and the sheet they act on is likewise not part of
		/// the key.
		/// </summary>
		public static RoutedCommand DuplicateSheet
		{
			get
			{
				return EnsureCommand("DuplicateSheet");
			}
		}
		public static RoutedCommand MoveOrCopySheet
		{
			get
			{
				return EnsureCommand("MoveOrCopySheet");
			}
		}
		/// <summary>
		/// HideSheet and HideSheets send different keys, and so do DataValidation and
		/// DataValidations further down. Neither pair is an alias, so binding a control to one does
		/// not bind it to the other.
		/// </summary>
		public static RoutedCommand HideSheet
		{
			get
			{
				return EnsureCommand("HideSheet");
			}
		}
		/// <summary>
		/// The literal keeps the capital H of UnHideSheets. EnsureCommand decides whether a
		/// differently cased key would match, so copy the string exactly as written.
		/// </summary>
		public static RoutedCommand UnHideSheets
		{
			get
			{
				return EnsureCommand("UnHideSheets");
			}
		}
		public static RoutedCommand HideSheets
		{
			get
			{
				return EnsureCommand("HideSheets");
			}
		}
		public static RoutedCommand DeleteCellsUp
		{
			get
			{
				return EnsureCommand("DeleteCellsUp");
			}
		}
		public static RoutedCommand DeleteCellsLeft
		{
			get
			{
				return EnsureCommand("DeleteCellsLeft");
			}
		}
		public static RoutedCommand InsertCellsDown
		{
			get
			{
				return EnsureCommand("InsertCellsDown");
			}
		}
		public static RoutedCommand InsertCellsRight
		{
			get
			{
				return EnsureCommand("InsertCellsRight");
			}
		}
		/// <summary>
		/// InsertCellsBottom and InsertCellsBottomPaste, like InsertCellsRight and
		/// InsertCellsRightPaste, are separate keys even though one name extends the other. This
		/// getter does no prefix matching.
		/// </summary>
		public static RoutedCommand InsertCellsBottom
		{
			get
			{
				return EnsureCommand("InsertCellsBottom");
			}
		}
		public static RoutedCommand DataValidation
		{
			get
			{
				return EnsureCommand("DataValidation");
			}
		}
		public static RoutedCommand DataValidations
		{
			get
			{
				return EnsureCommand("DataValidations");
			}
		}
		public static RoutedCommand DVCircles
		{
			get
			{
				return EnsureCommand("DVCircles");
			}
		}
		/// <summary>
		/// ProtectSheet and UnProtectSheet are two commands rather than one toggle. Each has its
		/// own CanExecute query, so enabling one or the other depending on the sheet's state is
		/// left to their handlers.
		/// </summary>
		public static RoutedCommand ProtectSheet
		{
			get
			{
				return EnsureCommand("ProtectSheet");
			}
		}
		public static RoutedCommand UnProtectSheet
		{
			get
			{
				return EnsureCommand("UnProtectSheet");
			}
		}
		public static RoutedCommand ParagraphDecreaseIndent
		{
			get
			{
				return EnsureCommand("ParagraphDecreaseIndent");
			}
		}
		public static RoutedCommand ParagraphIncreaseIndent
		{
			get
			{
				return EnsureCommand("ParagraphIncreaseIndent");
			}
		}
		public static RoutedCommand CommaStyle
		{
			get
			{
				return EnsureCommand("CommaStyle");
			}
		}
		/// <summary>
		/// IncreaseDecimal and DecreaseDecimal are a pair of keys. The step size and any lower
		/// limit on decimal places are not encoded here and belong to their handlers.
		/// </summary>
		public static RoutedCommand IncreaseDecimal
		{
			get
			{
				return EnsureCommand("IncreaseDecimal");
			}
		}
		public static RoutedCommand DecreaseDecimal
		{
			get
			{
				return EnsureCommand("DecreaseDecimal");
			}
		}
		/// <summary>
		/// The autofit and default width commands pass only their names. Which rows or columns are
		/// resized is decided when the command is executed, not by this getter.
		/// </summary>
		public static RoutedCommand AutoFitRowHeight
		{
			get
			{
				return EnsureCommand("AutoFitRowHeight");
			}
		}
		public static RoutedCommand AutoFitColumnWidth
		{
			get
			{
				return EnsureCommand("AutoFitColumnWidth");
			}
		}
		public static RoutedCommand DefaultWidth
		{
			get
			{
				return EnsureCommand("DefaultWidth");
			}
		}
		public static RoutedCommand LockCell
		{
			get
			{
				return EnsureCommand("LockCell");
			}
		}
		public static RoutedCommand SortAndFilter
		{
			get
			{
				return EnsureCommand("SortAndFilter");
			}
		}
		/// <summary>
		/// The four text filter keys carry no text to compare against. The value to match, such as
		/// the prefix for BeginsWithFilter, has to arrive as the command parameter or be gathered
		/// by the handler.
		/// </summary>
		public static RoutedCommand BeginsWithFilter
		{
			get
			{
				return EnsureCommand("BeginsWithFilter");
			}
		}
		public static RoutedCommand EndsWithFilter
		{
			get
			{
				return EnsureCommand("EndsWithFilter");
			}
		}
		public static RoutedCommand ContainsFilter
		{
			get
			{
				return EnsureCommand("ContainsFilter");
			}
		}
		public static RoutedCommand DoesntContainFilter
		{
			get
			{
				return EnsureCommand("DoesntContainFilter");
			}
		}
		public static RoutedCommand FormatButton
		{
			get
			{
				return EnsureCommand("FormatButton");
			}
		}
		/// <summary>
		/// Each paste mode has its own key rather than one key with a mode parameter, so each mode
		/// can be bound, enabled and given an input gesture separately. PasteSpecial and
		/// PasteOptions are distinct keys as well.
		/// </summary>
		public static RoutedCommand PasteOptions
		{
			get
			{
				return EnsureCommand("PasteOptions");
			}
		}
		public static RoutedCommand PasteFormulas
		{
			get
			{
				return EnsureCommand("PasteFormulas");
			}
		}
		public static RoutedCommand PasteFormulaAndNumberFormats
		{
			get
			{
				return EnsureCommand("PasteFormulaAndNumberFormats");
			}
		}
		public static RoutedCommand PasteValues
		{
			get
			{
				return EnsureCommand("PasteValues");
			}
		}
		public static RoutedCommand PasteValuesAndNumberFormats
		{
			get
			{
				return EnsureCommand("PasteValuesAndNumberFormats");
			}
		}
		public static RoutedCommand PasteFormatting
		{
			get
			{
				return EnsureCommand("PasteFormatting");
			}
		}
		public static RoutedCommand PasteComments
		{
			get
			{
				return EnsureCommand("PasteComments");
			}
		}
		public static RoutedCommand PasteSpecial
		{
			get
			{
				return EnsureCommand("PasteSpecial");
			}
		}
		/// <summary>
		/// FormatPainter is an ordinary routed command like the rest. Any copied formatting it
		/// carries between executions would have to be kept by its handler, since this class stores
		/// nothing.
		/// </summary>
		public static RoutedCommand FormatPainter
		{
			get
			{
				return EnsureCommand("FormatPainter");
			}
		}
		public static RoutedCommand InsertTable
		{
			get
			{
				return EnsureCommand("InsertTable");
			}
		}
		public static RoutedCommand FormatTable
		{
			get
			{
				return EnsureCommand("FormatTable");
			}
		}
		/// <summary>
		/// This passes "btCellStylesRibbonButton", which differs by its "bt" prefix from the
		/// "CellStylesRibbonButton" key a few properties down. The two properties therefore request
		/// two different keys.
		/// </summary>
		public static RoutedCommand btCellStylesRibbonButton
		{
			get
			{
				return EnsureCommand("btCellStylesRibbonButton");
			}
		}
		public static RoutedCommand FormatChartSideBar
		{
			get
			{
				return EnsureCommand("FormatChartSideBar");
			}
		}
		/// <summary>
		/// Reading ZoomOut twice calls EnsureCommand("ZoomOut") twice. EnsureCommand decides
		/// whether both reads return the same instance, and that matters because a CommandBinding
		/// matches its RoutedCommand by reference.
		/// </summary>
		public static RoutedCommand ZoomOut
		{
			get
			{
				return EnsureCommand("ZoomOut");
			}
		}
		public static RoutedCommand CellStylesRibbonButton
		{
			get
			{
				return EnsureCommand("CellStylesRibbonButton");
			}
		}
		public static RoutedCommand ClearComments
		{
			get
			{
				return EnsureCommand("ClearComments");
			}
		}
		public static RoutedCommand ChartLayout
		{
			get
			{
				return EnsureCommand("ChartLayout");
			}
		}
		public static RoutedCommand ChartStyles
		{
			get
			{
				return EnsureCommand("ChartStyles");
			}
		}
		public static RoutedCommand ChartSwitchRowsColumns
		{
			get
			{
				return EnsureCommand("ChartSwitchRowsColumns");
			}
		}
		public static RoutedCommand ChartAxes
		{
			get
			{
				return EnsureCommand("ChartAxes");
			}
		}
		public static RoutedCommand ChartAxesPrimaryHorizontal
		{
			get
			{
				return EnsureCommand("ChartAxesPrimaryHorizontal");
			}
		}
		public static RoutedCommand ChartAxesPrimaryVertical
		{
			get
			{
				return EnsureCommand("ChartAxesPrimaryVertical");
			}
		}
		public static RoutedCommand ChartMoreOptions
		{
			get
			{
				return EnsureCommand("ChartMoreOptions");
			}
		}
		/// <summary>
		/// ChartTitle, ChartTitleNone and ChartTitleAbove are flat strings with no nesting. Any
		/// grouping of them into one menu comes from how controls reference the properties, not
		/// from this class.
		/// </summary>
		public static RoutedCommand ChartTitle
		{
			get
			{
				return EnsureCommand("ChartTitle");
			}
		}
		public static RoutedCommand ChartTitleNone
		{
			get
			{
				return EnsureCommand("ChartTitleNone");
			}
		}
		public static RoutedCommand ChartTitleAbove
		{
			get
			{
				return EnsureCommand("ChartTitleAbove");
			}
		}
		public static RoutedCommand ChartDatalabels
		{
			get
			{
				return EnsureCommand("ChartDatalabels");
			}
		}
		/// <summary>
		/// The four gridline keys split horizontal and vertical, major and minor into separate
		/// commands. Turning on two kinds of gridline means executing two commands.
		/// </summary>
		public static RoutedCommand ChartGridlines
		{
			get
			{
				return EnsureCommand("ChartGridlines");
			}
		}
		public static RoutedCommand ChartGridlinesHMajor
		{
			get
			{
				return EnsureCommand("ChartGridlinesHMajor");
			}
		}
		public static RoutedCommand ChartGridlinesVMajor
		{
			get
			{
				return EnsureCommand("ChartGridlinesVMajor");
			}
		}
		public static RoutedCommand ChartGridlinesHMinor
		{
			get
			{
				return EnsureCommand("ChartGridlinesHMinor");
			}
		}
		public static RoutedCommand ChartGridlinesVMinor
		{
			get
			{
				return EnsureCommand("ChartGridlinesVMinor");
			}
		}
		/// <summary>
		/// Each legend placement that follows is its own command. Adding a placement means adding a
		/// property with a matching literal here and a handler bound to it.
		/// </summary>
		public static RoutedCommand ChartLegend
		{
			get
			{
				return EnsureCommand("ChartLegend");
			}
		}
		public static RoutedCommand ChartLegendNone
		{
			get
			{
				return EnsureCommand("ChartLegendNone");
			}
		}
		public static RoutedCommand ChartLegendRight
		{
			get
			{
				return EnsureCommand("ChartLegendRight");
			}
		}
		public static RoutedCommand ChartLegendTop
		{
			get
			{
				return EnsureCommand("ChartLegendTop");
			}
		}
		public static RoutedCommand ChartLegendTopRight
		{
			get
			{
				return EnsureCommand("ChartLegendTopRight");
			}
		}
		public static RoutedCommand ChartLegendLeft
		{
			get
			{
				return EnsureCommand("ChartLegendLeft");
			}
		}
		public static RoutedCommand ChartLegendBottom
		{
			get
			{
				return EnsureCommand("ChartLegendBottom");
			}
		}
		/// <summary>
		/// The page setup keys pass no measurements. Margins, sizes and scaling factors have to
		/// come as command parameters or from dialogs opened by the handlers.
		/// </summary>
		public static RoutedCommand PageBreaks
		{
			get
			{
				return EnsureCommand("PageBreaks");
			}
		}
		public static RoutedCommand PageMargins
		{
			get
			{
				return EnsureCommand("PageMargins");
			}
		}
		public static RoutedCommand PageOrientation
		{
			get
			{
				return EnsureCommand("PageOrientation");
			}
		}
		public static RoutedCommand PageSetup
		{
			get
			{
				return EnsureCommand("PageSetup");
			}
		}
		public static RoutedCommand PageSize
		{
			get
			{
				return EnsureCommand("PageSize");
			}
		}
		public static RoutedCommand PrintScaling
		{
			get
			{
				return EnsureCommand("PrintScaling");
			}
		}
		public static RoutedCommand LayoutMenuMargins
		{
			get
			{
				return EnsureCommand("LayoutMenuMargins");
			}
		}
		public static RoutedCommand LayoutPageMargins
		{
			get
			{
				return EnsureCommand("LayoutPageMargins");
			}
		}
		public static RoutedCommand LayoutMenuNarow
		{
			get
			{
				return EnsureCommand("LayoutMenuNarow");
			}
		}
		public static RoutedCommand LayoutMenuOrientation
		{
			get
			{
				return EnsureCommand("LayoutMenuOrientation");
			}
		}
		public static RoutedCommand LayoutMenuPageSetup
		{
			get
			{
				return EnsureCommand("LayoutMenuPageSetup");
			}
		}
		public static RoutedCommand LayoutMenuScaling
		{
			get
			{
				return EnsureCommand("LayoutMenuScaling");
			}
		}
		public static RoutedCommand LayoutMenuSize
		{
			get
			{
				return EnsureCommand("LayoutMenuSize");
			}
		}
		public static RoutedCommand CustomScalingOptions
		{
			get
			{
				return EnsureCommand("CustomScalingOptions");
			}
		}
		/// <summary>
		/// FitColumnsOnOnePage, FitOnOnePage and FitRowsOnOnePage are three fixed choices, each
		/// with its own key, rather than one command with a fit mode parameter.
		/// </summary>
		public static RoutedCommand FitColumnsOnOnePage
		{
			get
			{
				return EnsureCommand("FitColumnsOnOnePage");
			}
		}
		public static RoutedCommand FitOnOnePage
		{
			get
			{
				return EnsureCommand("FitOnOnePage");
			}
		}
		public static RoutedCommand FitRowsOnOnePage
		{
			get
			{
				return EnsureCommand("FitRowsOnOnePage");
			}
		}
		public static RoutedCommand InsertPageBreaks
		{
			get
			{
				return EnsureCommand("InsertPageBreaks");
			}
		}
		public static RoutedCommand LastCustomScaling
		{
			get
			{
				return EnsureCommand("LastCustomScaling");
			}
		}
		public static RoutedCommand NoPintScaling
		{
			get
			{
				return EnsureCommand("NoPintScaling");
			}
		}
		public static RoutedCommand RemovePageBreaks
		{
			get
			{
				return EnsureCommand("RemovePageBreaks");
			}
		}
		public static RoutedCommand ResetAllPageBreaks
		{
			get
			{
				return EnsureCommand("ResetAllPageBreaks");
			}
		}
		public static RoutedCommand ViewPageBreaks
		{
			get
			{
				return EnsureCommand("ViewPageBreaks");
			}
		}
		public static RoutedCommand LayoutCustomMargins
		{
			get
			{
				return EnsureCommand("LayoutCustomMargins");
			}
		}
		/// <summary>
		/// NormalMargins, ModerateMargins and WideMargins exist alongside LayoutMenuNormal,
		/// LayoutMenuModerate and LayoutMenuWide. The two sets use different literals and therefore
		/// different keys.
		/// </summary>
		public static RoutedCommand ModerateMargins
		{
			get
			{
				return EnsureCommand("ModerateMargins");
			}
		}
		public static RoutedCommand NormalMargins
		{
			get
			{
				return EnsureCommand("NormalMargins");
			}
		}
		public static RoutedCommand WideMargins
		{
			get
			{
				return EnsureCommand("WideMargins");
			}
		}
		public static RoutedCommand LayoutMenuModerate
		{
			get
			{
				return EnsureCommand("LayoutMenuModerate");
			}
		}
		public static RoutedCommand LayoutLastUsedMargins
		{
			get
			{
				return EnsureCommand("LayoutLastUsedMargins");
			}
		}
		public static RoutedCommand CurrentCustomScaling
		{
			get
			{
				return EnsureCommand("CurrentCustomScaling");
			}
		}
		public static RoutedCommand LayoutCustomPaperSize
		{
			get
			{
				return EnsureCommand("LayoutCustomPaperSize");
			}
		}
		/// <summary>
		/// The outline keys come in two sets here: DataGroup and DataUngroup, and GroupRows,
		/// GroupColumns, UngroupRows, UngroupColumns and UngroupClearOutlines. In this class they
		/// share nothing but the EnsureCommand call.
		/// </summary>
		public static RoutedCommand DataGroup
		{
			get
			{
				return EnsureCommand("DataGroup");
			}
		}
		public static RoutedCommand DataHideDetail
		{
			get
			{
				return EnsureCommand("DataHideDetail");
			}
		}
		public static RoutedCommand DataShowDetail
		{
			get
			{
				return EnsureCommand("DataShowDetail");
			}
		}
		public static RoutedCommand DataUngroup
		{
			get
			{
				return EnsureCommand("DataUngroup");
			}
		}
		public static RoutedCommand DataSubtotal
		{
			get
			{
				return EnsureCommand("DataSubtotal");
			}
		}
		public static RoutedCommand ClearRulesFromSelection
		{
			get
			{
				return EnsureCommand("ClearRulesFromSelection");
			}
		}
		public static RoutedCommand CustomFormulaRules
		{
			get
			{
				return EnsureCommand("CustomFormulaRules");
			}
		}
		public static RoutedCommand AutoFillTap
		{
			get
			{
				return EnsureCommand("AutoFillTap");
			}
		}
		public static RoutedCommand RTLSheetOrientation
		{
			get
			{
				return EnsureCommand("RTLSheetOrientation");
			}
		}
		public static RoutedCommand QuickTextToColumns
		{
			get
			{
				return EnsureCommand("QuickTextToColumns");
			}
		}
		public static RoutedCommand GroupColumns
		{
			get
			{
				return EnsureCommand("GroupColumns");
			}
		}
		public static RoutedCommand GroupRows
		{
			get
			{
				return EnsureCommand("GroupRows");
			}
		}
		public static RoutedCommand UngroupClearOutlines
		{
			get
			{
				return EnsureCommand("UngroupClearOutlines");
			}
		}
		public static RoutedCommand UngroupColumns
		{
			get
			{
				return EnsureCommand("UngroupColumns");
			}
		}
		public static RoutedCommand UngroupRows
		{
			get
			{
				return EnsureCommand("UngroupRows");
			}
		}
		public static RoutedCommand InsertOnlinePicture
		{
			get
			{
				return EnsureCommand("InsertOnlinePicture");
			}
		}
		/// <summary>
		/// These paste-variant insert keys extend the InsertCellsBottom and InsertCellsRight
		/// literals. They are still separate strings and are not looked up by their shared prefix.
		/// </summary>
		public static RoutedCommand InsertCellsBottomPaste
		{
			get
			{
				return EnsureCommand("InsertCellsBottomPaste");
			}
		}
		public static RoutedCommand InsertCellsRightPaste
		{
			get
			{
				return EnsureCommand("InsertCellsRightPaste");
			}
		}
		public static RoutedCommand PrintGridlines
		{
			get
			{
				return EnsureCommand("PrintGridlines");
			}
		}
		public static RoutedCommand PrintHeadings
		{
			get
			{
				return EnsureCommand("PrintHeadings");
			}
		}
		/// <summary>
		/// Each formula category has its own key ending in Formulas. The category is fixed by which
		/// property a control reads, not by a parameter.
		/// </summary>
		public static RoutedCommand FinancialFormulas
		{
			get
			{
				return EnsureCommand("FinancialFormulas");
			}
		}
		public static RoutedCommand LogicalFormulas
		{
			get
			{
				return EnsureCommand("LogicalFormulas");
			}
		}
		public static RoutedCommand MathsFormulas
		{
			get
			{
				return EnsureCommand("MathsFormulas");
			}
		}
		public static RoutedCommand ReferenceFormulas
		{
			get
			{
				return EnsureCommand("ReferenceFormulas");
			}
		}
		public static RoutedCommand TextFormulas
		{
			get
			{
				return EnsureCommand("TextFormulas");
			}
		}
		public static RoutedCommand DateTimeFormulas
		{
			get
			{
				return EnsureCommand("DateTimeFormulas");
			}
		}
		public static RoutedCommand ChangePictureX
		{
			get
			{
				return EnsureCommand("ChangePictureX");
			}
		}
		public static RoutedCommand SaveOriginalPicture
		{
			get
			{
				return EnsureCommand("SaveOriginalPicture");
			}
		}
		/// <summary>
		/// The date filter keys contain no dates or periods. Any dates to compare against must come
		/// with the command parameter or from the handler, and the relative periods such as
		/// DateLastWeekFilter are worked out outside this getter.
		/// </summary>
		public static RoutedCommand DateAfterFilter
		{
			get
			{
				return EnsureCommand("DateAfterFilter");
			}
		}
		public static RoutedCommand DateBeforeFilter
		{
			get
			{
				return EnsureCommand("DateBeforeFilter");
			}
		}
		public static RoutedCommand DateBetweenFilter
		{
			get
			{
				return EnsureCommand("DateBetweenFilter");
			}
		}
		public static RoutedCommand DateEqualFilter
		{
			get
			{
				return EnsureCommand("DateEqualFilter");
			}
		}
		public static RoutedCommand DateFilters
		{
			get
			{
				return EnsureCommand("DateFilters");
			}
		}
		public static RoutedCommand DateLastMonthFilter
		{
			get
			{
				return EnsureCommand("DateLastMonthFilter");
			}
		}
		public static RoutedCommand DateLastQuarterFilter
		{
			get
			{
				return EnsureCommand("DateLastQuarterFilter");
			}
		}
		public static RoutedCommand DateLastWeekFilter
		{
			get
			{
				return EnsureCommand("DateLastWeekFilter");
			}
		}
		/// <summary>
		/// This is the last property in this part. A command added here should keep the same shape,
		/// a get-only static property whose literal equals its name.
		/// </summary>
		public static RoutedCommand DateLastYearFilter
		{
			get
			{
				return EnsureCommand("DateLastYearFilter");
			}
		}
	}
}
