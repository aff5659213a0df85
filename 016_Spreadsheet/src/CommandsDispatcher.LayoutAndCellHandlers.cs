/*
 * Routes WPF routed-command callbacks to helper objects grouped by area: pivot tables, page setup
 * and printing, font, fill pattern, borders, alignment, and operations on the current selection.
 * Each Executed and CanExecute handler calls an accessor such as pivots() or selection() when the
 * command fires, then passes sender and the event args through unchanged. All the real work, and
 * every write to e.CanExecute or e.Handled, therefore happens in the helper. Most calls use the
 * null-conditional operator, so when an accessor yields null the command does nothing and a
 * CanExecute query keeps the WPF default of false. The border commands all share one helper method
 * and choose the layout by passing a PredefinedBorders value.
 */
using Spreadsheet.ViewModels;
using System.Windows.Input;

namespace Spreadsheet
{
    internal partial class CommandsDispatcher
    {
        /// <summary>
        /// Forwards the field-settings command to the pivot helper. Sender and e reach it
        /// untouched, so anything the command carries, such as e.Parameter or e.Source, is read
        /// there rather than here.
        /// </summary>
        private void DoSelectedPivotFieldSettings(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SelectedPivotFieldSettings(sender, e);
        }

        /// <summary>
        /// CanExecute side of the field-settings command. If pivots() returns null, the call is
        /// skipped and e.CanExecute stays false, so command sources bound to it treat the command
        /// as unavailable.
        /// </summary>
        private void CanChangeSelectePivotFieldSettings(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanChangeSelectePivotFieldSettings(sender, e);
        }

        /// <summary>
        /// Forwards the refresh of the selected pivot table. The pivot accessor is called again on
        /// every invocation, so whatever it returns at that moment handles the call.
        /// </summary>
        private void DoRefreshSelectedPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.RefreshSelectedPivotTable(sender, e);
        }

        /// <summary>
        /// Availability check for refreshing the selected pivot table. The answer is written into e
        /// by the helper; this method never sets e.CanExecute itself.
        /// </summary>
        private void CanRefreshSelectedPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanRefreshSelectedPivotTable(sender, e);
        }

        /// <summary>
        /// Forwards to RefreshAllPivotCaches on the pivot helper. The matching query in this file
        /// is CanRefreshAllPivotDataSources, whose helper method has a different name, so renaming
        /// one does not rename the other.
        /// </summary>
        private void RefreshAllPivotCaches(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.RefreshAllPivotCaches(sender, e);
        }

        /// <summary>
        /// Query for the refresh-all command. A null pivot helper leaves e.CanExecute at false.
        /// </summary>
        private void CanRefreshAllPivotDataSources(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanRefreshAllPivotDataSources(sender, e);
        }

        /// <summary>
        /// Date grouping is done entirely by the pivot helper. This handler adds no field or
        /// interval of its own, so those can only come from sender or e.
        /// </summary>
        private void CreatePivotDateGrouping(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.CreatePivotDateGrouping(sender, e);
        }

        /// <summary>
        /// CanExecute counterpart for date grouping, forwarded as-is.
        /// </summary>
        private void CanCreatePivotDateGrouping(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanCreatePivotDateGrouping(sender, e);
        }

        /// <summary>
        /// Ungrouping is forwarded to the pivot helper with the original args.
        /// </summary>
        private void UngroupPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.UngroupPivotField(sender, e);
        }

        /// <summary>
        /// Decides whether ungrouping is offered, by delegating to the pivot helper.
        /// </summary>
        private void CanUngroupPivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanUngroupPivotField(sender, e);
        }

        /// <summary>
        /// The only sort-related CanExecute handler in this file. SortPivotFieldAscending and
        /// SortPivotFieldDescending further down forward to separate helper methods and have no
        /// query of their own here.
        /// </summary>
        private void CanSortPivotTable(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanSortPivotTable(sender, e);
        }

        /// <summary>
        /// The four expand and collapse Executed handlers below have no CanExecute handlers of
        /// their own in this file. This one forwards the shared availability query to the pivot
        /// helper.
        /// </summary>
        private void CanExpandCollapsePivotField(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanExpandCollapsePivotField(sender, e);
        }

        /// <summary>
        /// Expands the pivot field through the helper. The target field is not chosen here.
        /// </summary>
        private void ExpandPivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.ExpandPivotField(sender, e);
        }

        /// <summary>
        /// Collapse counterpart of ExpandPivotField, forwarded the same way.
        /// </summary>
        private void CollapsePivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.CollapsePivotField(sender, e);
        }

        /// <summary>
        /// Entire-field expansion differs from ExpandPivotField only in which helper method
        /// receives the call.
        /// </summary>
        private void ExpandEntirePivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.ExpandEntirePivotField(sender, e);
        }

        /// <summary>
        /// Entire-field collapse, forwarded unchanged.
        /// </summary>
        private void CollapseEntirePivotField(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.CollapseEntirePivotField(sender, e);
        }

        /// <summary>
        /// Query for the plus/minus button toggle. The helper alone decides the answer.
        /// </summary>
        private void CanTogglePlusMinusExpandPivotButtons(object sender, CanExecuteRoutedEventArgs e)
        {
            pivots()?.CanTogglePlusMinusExpandPivotButtons(sender, e);
        }

        /// <summary>
        /// The toggle holds no state here. Whether the buttons end up shown depends only on what
        /// the pivot helper reads and writes.
        /// </summary>
        private void TogglePlusMinusPivotExpandButtons(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.TogglePlusMinusPivotExpandButtons(sender, e);
        }

        /// <summary>
        /// Ascending sort, delegated to the pivot helper.
        /// </summary>
        private void SortPivotFieldAscending(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SortPivotFieldAscending(sender, e);
        }

        /// <summary>
        /// Descending sort. Its availability query in this file is CanSortPivotTable.
        /// </summary>
        private void SortPivotFieldDescending(object sender, ExecutedRoutedEventArgs e)
        {
            pivots()?.SortPivotFieldDescending(sender, e);
        }

        /// <summary>
        /// Empty Executed handler. Any command routed here runs with no effect, and the event args,
        /// including Handled, are left untouched.
        /// </summary>
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        { }

        /// <summary>
        /// Forwards a general page-break availability query to the page setup helper. The result
        /// arrives in e.CanExecute only if the helper sets it.
        /// </summary>
        private void CanUsePageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanUsePageBreaks(sender, e);
        }

        /// <summary>
        /// Inserts page breaks through the page setup helper. The position is not computed here.
        /// </summary>
        private void DoInsertPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoInsertPageBreaks(sender, e);
        }

        /// <summary>
        /// Query for inserting page breaks. A null page setup helper leaves the command
        /// unavailable.
        /// </summary>
        private void CanInsertPageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanInsertPageBreaks(sender, e);
        }

        /// <summary>
        /// Removal of page breaks, forwarded with the original args.
        /// </summary>
        private void DoRemovePageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoRemovePageBreaks(sender, e);
        }

        /// <summary>
        /// Availability of page-break removal, decided by the helper.
        /// </summary>
        private void CanRemovePageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanRemovePageBreaks(sender, e);
        }

        /// <summary>
        /// Resetting all page breaks is forwarded. The paired query below is CanResetPageBreaks, a
        /// differently named helper method.
        /// </summary>
        private void DoResetAllPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoResetAllPageBreaks(sender, e);
        }

        /// <summary>
        /// Query for the reset command, forwarded as-is.
        /// </summary>
        private void CanResetPageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanResetPageBreaks(sender, e);
        }

        /// <summary>
        /// Forwards to ToggleViewPageBreaks, a name without the Do prefix that the other page-break
        /// helper methods use, so a search for the Do name will not find it.
        /// </summary>
        private void DoToggleViewPageBreaks(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ToggleViewPageBreaks(sender, e);
        }

        /// <summary>
        /// Query for the page-break view toggle.
        /// </summary>
        private void CanToggleViewPageBreaks(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanToggleViewPageBreaks(sender, e);
        }

        /// <summary>
        /// Gridline menu availability comes from the page setup helper. The gridline toggle
        /// handler, DoTogglePrintGridlines, is further down.
        /// </summary>
        private void CanMenuGridlines(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanMenuGridlines(sender, e);
        }

        /// <summary>
        /// Forwards to TogglePageBreakPreviewMode. The preview state lives in the helper, not in
        /// this dispatcher.
        /// </summary>
        private void DoTogglePageBreakPreviewMode(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.TogglePageBreakPreviewMode(sender, e);
        }

        /// <summary>
        /// Availability of page-break preview.
        /// </summary>
        private void CanPageBreakPreview(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanPageBreakPreview(sender, e);
        }

        /// <summary>
        /// General print-area availability query, forwarded.
        /// </summary>
        private void CanUsePrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanUsePrintArea(sender, e);
        }

        /// <summary>
        /// Sets the print area through the helper. The cells involved are not read here.
        /// </summary>
        private void DoSetPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoSetPrintArea(sender, e);
        }

        /// <summary>
        /// Query for setting the print area.
        /// </summary>
        private void CanSetPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanSetPrintArea(sender, e);
        }

        /// <summary>
        /// Clears the print area through the helper.
        /// </summary>
        private void DoClearPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoClearPrintArea(sender, e);
        }

        /// <summary>
        /// Query for clearing the print area. A null helper keeps it false.
        /// </summary>
        private void CanClearPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanClearPrintArea(sender, e);
        }

        /// <summary>
        /// Adds to the existing print area. The merge with what is already set happens in the
        /// helper.
        /// </summary>
        private void DoAddToPrintArea(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.DoAddToPrintArea(sender, e);
        }

        /// <summary>
        /// Query for adding to the print area.
        /// </summary>
        private void CanAddToPrintArea(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanAddToPrintArea(sender, e);
        }

        /// <summary>
        /// Toggles printed gridlines. No current value is passed, so the helper must read it
        /// itself.
        /// </summary>
        private void DoTogglePrintGridlines(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.TogglePrintGridlines(sender, e);
        }

        /// <summary>
        /// Toggles printed headings, in the same way as the gridline toggle.
        /// </summary>
        private void DoTogglePrintHeadings(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.TogglePrintHeadings(sender, e);
        }

        /// <summary>
        /// Landscape orientation. DoSetPortrait below is the only other orientation handler in this
        /// file.
        /// </summary>
        private void DoSetLandscape(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetLandscape(sender, e);
        }

        /// <summary>
        /// Portrait orientation, forwarded unchanged.
        /// </summary>
        private void DoSetPortrait(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPortrait(sender, e);
        }

        /// <summary>
        /// Normal, wide and narrow margins each go to their own helper method rather than passing a
        /// preset value.
        /// </summary>
        private void DoSetNormalMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetNormalMargins(sender, e);
        }

        /// <summary>
        /// Wide margins preset, forwarded.
        /// </summary>
        private void DoSetWideMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetWideMargins(sender, e);
        }

        /// <summary>
        /// Narrow margins preset, forwarded.
        /// </summary>
        private void DoSetNarrowMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetNarrowMargins(sender, e);
        }

        /// <summary>
        /// Reapplies the last margins. Whatever "last" means is kept by the helper.
        /// </summary>
        private void DoSetLastMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetLastMargins(sender, e);
        }

        /// <summary>
        /// Opens the custom margins UI through the helper.
        /// </summary>
        private void DoShowCustomMargins(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowCustomMargins(sender, e);
        }

        /// <summary>
        /// Page setup dialog, shown by the helper.
        /// </summary>
        private void DoShowPageSetupDialog(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowPageSetupDialog(sender, e);
        }

        /// <summary>
        /// Header and footer insertion, delegated.
        /// </summary>
        private void DoInsertHeaderFooter(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.InsertHeaderFooter(sender, e);
        }

        /// <summary>
        /// Page size: this handler supplies no size, so the chosen value can only come from sender
        /// or e.
        /// </summary>
        private void DoSetPageSize(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPageSize(sender, e);
        }

        /// <summary>
        /// Shared page setup option query. The helper receives the same args as the Executed
        /// handlers, so it can tell commands apart by e.Command.
        /// </summary>
        private void CanSetPageSetupOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanSetPageSetupOptions(sender,e);
        }

        /// <summary>
        /// Forwards to SetNoPintScaling, spelled as in the helper.
        /// </summary>
        private void DoSetNoPintScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetNoPintScaling(sender, e);
        }

        /// <summary>
        /// Fit-to-one-page scaling, forwarded.
        /// </summary>
        private void DoSetPrintFitOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPrintFitOnOnePageScaling(sender, e);
        }

        /// <summary>
        /// Fit-rows scaling. Its helper method is distinct from fit-columns and fit-one-page.
        /// </summary>
        private void DoSetPrintFitRowsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPrintFitRowsOnOnePageScaling(sender, e);
        }

        /// <summary>
        /// Fit-columns scaling, forwarded.
        /// </summary>
        private void DoSetPrintFitColumnsOnOnePageScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetPrintFitColumnsOnOnePageScaling(sender, e);
        }

        /// <summary>
        /// Custom scaling options UI.
        /// </summary>
        private void DoShowCustomScalingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowCustomScalingOptions(sender, e);
        }

        /// <summary>
        /// Reapplies the last custom scaling kept by the helper.
        /// </summary>
        private void DoSetLastCustomScaling(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.SetLastCustomScaling(sender, e);
        }

        /// <summary>
        /// Custom paper size UI.
        /// </summary>
        private void DoShowCustomPaperSize(object sender, ExecutedRoutedEventArgs e)
        {
            pageSetup()?.ShowCustomPaperSize(sender, e);
        }

        /// <summary>
        /// Query shared by the print scale commands in this file.
        /// </summary>
        private void CanSetPrintScaleOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            pageSetup()?.CanSetPrintScaleOptions(sender, e);
        }

        /// <summary>
        /// Font toggles each forward to a same-named helper method. Their only query in this file
        /// is FontCommonCanExecute.
        /// </summary>
        private void DoToggleBold(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleBold(sender, e);
        }

        /// <summary>
        /// Italic toggle, forwarded.
        /// </summary>
        private void DoToggleItalic(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleItalic(sender, e);
        }

        /// <summary>
        /// Strikethrough toggle, forwarded.
        /// </summary>
        private void DoToggleStrikethrough(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleStrikethrough(sender, e);
        }

        /// <summary>
        /// Underline and double underline are separate helper methods.
        /// </summary>
        private void DoToggleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleUnderline(sender, e);
        }

        private void DoToggleDoubleUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleDoubleUnderline(sender, e);
        }

        /// <summary>
        /// Superscript toggle. Any interaction with subscript is handled in the helper.
        /// </summary>
        private void DoToggleSuperscript(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleSuperscript(sender, e);
        }

        /// <summary>
        /// Subscript toggle, forwarded.
        /// </summary>
        private void DoToggleSubscript(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoToggleSubscript(sender, e);
        }

        /// <summary>
        /// Font size increase. The step size is chosen by the helper.
        /// </summary>
        private void DoIncreaseFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoIncreaseFontSize(sender, e);
        }

        /// <summary>
        /// Font size decrease. The lower limit, if any, is enforced by the helper.
        /// </summary>
        private void DoDecreaseFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoDecreaseFontSize(sender, e);
        }

        /// <summary>
        /// Font name to apply can only come from sender or e, because this handler passes nothing
        /// else.
        /// </summary>
        private void DoSetFontName(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontName(sender, e);
        }

        /// <summary>
        /// Explicit font size, forwarded with the original args.
        /// </summary>
        private void DoSetFontSize(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontSize(sender, e);
        }

        /// <summary>
        /// Size given as an index rather than a size value, handled by its own helper method.
        /// </summary>
        private void DoSetFontSizeIndex(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontSizeIndex(sender, e);
        }
        /// <summary>
        /// Font color, forwarded.
        /// </summary>
        private void DoSetFontColor(object sender, ExecutedRoutedEventArgs e)
        {
            fontProperties()?.DoSetFontColor(sender, e);
        }
        /// <summary>
        /// Single availability query for the font handlers above, forwarded to the helper's
        /// CommonCanExecute.
        /// </summary>
        private void FontCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            fontProperties()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Fill color on the pattern helper. Compare DoSetSelectionFillColor, which sends a fill
        /// color command to the selection helper instead.
        /// </summary>
        private void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            patternProperties().DoSetFillColor(sender, e);
        }

        /// <summary>
        /// Pattern availability, forwarded to the pattern helper's CommonCanExecute.
        /// </summary>
        private void PatternCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            patternProperties().CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Every border command calls the same DoSetBorders and differs only in the
        /// PredefinedBorders value. Adding a layout means a new handler with a new value.
        /// </summary>
        private void DoSetBottomBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender,e, PredefinedBorders.BottomBorder);
        }

        /// <summary>
        /// Top border layout.
        /// </summary>
        private void DoSetTopBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.TopBorder);
        }

        /// <summary>
        /// Left border layout.
        /// </summary>
        private void DoSetLeftBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.LeftBorder);
        }

        /// <summary>
        /// Right border layout.
        /// </summary>
        private void DoSetRightBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.RightBorder);
        }

        /// <summary>
        /// AllBorders layout. How it expands to individual cell edges is decided inside
        /// DoSetBorders.
        /// </summary>
        private void DoSetAllBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender,e,PredefinedBorders.AllBorders);
        }

        /// <summary>
        /// Clearing uses the same setter with NoBorder, so removal follows the same path as
        /// drawing.
        /// </summary>
        private void DoClearBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.NoBorder);
        }

        /// <summary>
        /// Outside borders layout.
        /// </summary>
        private void DoSetOutsideBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.OutsideBorders);
        }

        /// <summary>
        /// This handler passes ThickBoxBorders.
        /// </summary>
        private void DoSetThickOutsideBorders(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.ThickBoxBorders);
        }

        /// <summary>
        /// Thick bottom border layout.
        /// </summary>
        private void DoSetThickBottomBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.ThickBottomBorder);
        }

        /// <summary>
        /// Top plus bottom border layout.
        /// </summary>
        private void DoSetTopAndBottomBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.TopAndBottomBorder);
        }

        /// <summary>
        /// Top plus thick bottom border layout.
        /// </summary>
        private void DoSetTopAndThickBottomBorder(object sender, ExecutedRoutedEventArgs e)
        {
            borderProperties()?.DoSetBorders(sender, e, PredefinedBorders.TopAndThickBottomBorder);
        }

        /// <summary>
        /// One query for all border commands, forwarded to the border helper's CommonCanExecute.
        /// </summary>
        private void BorderCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            borderProperties()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Vertical alignment: top, center and bottom each have their own helper method.
        /// </summary>
        private void DoSetTopVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetTopVerticalTextAlignment(sender, e);
        }

        private void DoSetCenterVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetCenterVerticalTextAlignment(sender,e);
        }

        private void DoSetBottomVerticalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetBottomVerticalTextAlignment(sender, e);
        }

        /// <summary>
        /// Horizontal alignment: left, center and right, each forwarded unchanged.
        /// </summary>
        private void DoSetLeftHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetLeftHorizontalTextAlignment(sender, e);
        }

        private void DoSetCenterHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetCenterHorizontalTextAlignment(sender, e);
        }

        private void DoSetRightHorizontalTextAlignment(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoSetRightHorizontalTextAlignment(sender, e);
        }

        /// <summary>
        /// Wrap text toggle. The current wrap state is read by the helper.
        /// </summary>
        private void DoToggleWrapText(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoToggleWrapText(sender, e);
        }

        /// <summary>
        /// Angle changes clockwise and counterclockwise, plus rotate down and up, are four separate
        /// helper methods.
        /// </summary>
        private void DoTextAngleClockwise(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextAngleClockwise(sender, e);
        }

        private void DoTextAngleCounterclockwise(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextAngleCounterclockwise(sender, e);
        }

        private void DoTextRotateDown(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextRotateDown(sender, e);
        }

        private void DoTextRotateUp(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoTextRotateUp(sender, e);
        }

        /// <summary>
        /// Indent increase. The amount and any bounds belong to the helper.
        /// </summary>
        private void DoParagraphIncreaseIndent(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoParagraphIncreaseIndent(sender, e);
        }

        /// <summary>
        /// Indent decrease, forwarded.
        /// </summary>
        private void DoParagraphDecreaseIndent(object sender, ExecutedRoutedEventArgs e)
        {
            alignProperties()?.DoParagraphDecreaseIndent(sender, e);
        }

        /// <summary>
        /// Shared availability query for the alignment commands above.
        /// </summary>
        private void AlignCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            alignProperties()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// The Enter key is routed as a command to the selection helper, so what Enter does is
        /// decided there.
        /// </summary>
        private void DoProcessEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoProcessEnterKey(sender, e);
        }

        /// <summary>
        /// Fill color applied through the selection helper, which is a different target from
        /// patternProperties().
        /// </summary>
        private void DoSetSelectionFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoSetFillColor(sender, e);
        }

        /// <summary>
        /// Common selection availability query, forwarded.
        /// </summary>
        private void SelectionCommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CommonCanExecute(sender, e);
        }

        /// <summary>
        /// Merge/split toggle. Its query in this file is named CanMergeAndCenter.
        /// </summary>
        private void DoToggleMergeAndSplit(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoToggleMergeAndSplit(sender, e);
        }

        private void CanMergeAndCenter(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanMergeAndCenter(sender, e);
        }

        /// <summary>
        /// Auto-fit for the selected columns. Widths are computed by the selection helper.
        /// </summary>
        private void DoAutoFitSelectedColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoFitSelectedColumns(sender, e);
        }

        /// <summary>
        /// Query for column auto-fit.
        /// </summary>
        private void CanAutoFitColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanAutoFitColumns(sender, e);
        }

        /// <summary>
        /// Auto-fit for the selected rows.
        /// </summary>
        private void DoAutoFitSelectedRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoAutoFitSelectedRows(sender, e);
        }

        /// <summary>
        /// Query for row auto-fit.
        /// </summary>
        private void CanAutoFitRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanAutoFitRows(sender, e);
        }

        /// <summary>
        /// Hide and unhide for rows and columns each have a separate Do and Can pair on the
        /// selection helper.
        /// </summary>
        private void DoHideRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoHideRows(sender, e);
        }

        private void CanHideRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanHideRows(sender, e);
        }

        private void DoUnhideRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoUnhideRows(sender, e);
        }

        private void CanUnhideRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanUnhideRows(sender, e);
        }

        private void DoHideColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoHideColumns(sender, e);
        }

        private void CanHideColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanHideColumns(sender, e);
        }

        /// <summary>
        /// Forwards to DoUnHideColumns, with its capital H as in the helper.
        /// </summary>
        private void DoUnHideColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoUnHideColumns(sender, e);
        }

        private void CanUnhideColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanUnhideColumns(sender, e);
        }

        /// <summary>
        /// Insert cells shifting down and shifting right share the CanInsertCells query below.
        /// </summary>
        private void DoInsertCellsBottom(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsBottom(sender, e);
        }

        private void DoInsertCellsRight(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsRight(sender, e);
        }

        private void CanInsertCells(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertCells(sender, e);
        }

        /// <summary>
        /// Row and column insertion on each side has its own query method.
        /// </summary>
        private void DoInsertRowsTop(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertRowsTop(sender, e);
        }

        private void CanInsertRowsTop(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertRowsTop(sender, e);
        }

        private void DoInsertRowsBelow(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertRowsBelow(sender, e);
        }

        private void CanInsertRowsBelow(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertRowsBelow(sender, e);
        }

        private void DoInsertColumnsLeft(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertColumnsLeft(sender, e);
        }

        private void CanInsertColumnsLeft(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertColumnsLeft(sender, e);
        }

        private void DoInsertColumnsRight(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertColumnsRight(sender, e);
        }

        private void CanInsertColumnsRight(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertColumnsRight(sender, e);
        }

        /// <summary>
        /// Deletion of whole rows, forwarded.
        /// </summary>
        private void DoDeleteRows(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteRows(sender, e);
        }

        private void CanDeleteRows(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteRows(sender, e);
        }

        /// <summary>
        /// Deletion of whole columns, forwarded.
        /// </summary>
        private void DoDeleteColumns(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteColumns(sender, e);
        }

        private void CanDeleteColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteColumns(sender, e);
        }

        /// <summary>
        /// Delete cells shifting left and shifting up share CanDeleteCells.
        /// </summary>
        private void DoDeleteCellsLeft(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteCellsLeft(sender, e);
        }

        private void DoDeleteCellsUp(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteCellsUp(sender, e);
        }

        private void CanDeleteCells(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteCells(sender, e);
        }

        /// <summary>
        /// Shortcut variants of delete and insert have their own Do and Can methods, separate from
        /// the directional ones.
        /// </summary>
        private void DoDeleteCellsShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoDeleteCellsShortcut(sender, e);
        }

        private void CanDeleteCellsShortcut(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDeleteCellsShortcut(sender, e);
        }

        private void DoInsertCellsShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoInsertCellsShortcut(sender, e);
        }

        private void CanInsertCellsShortcut(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanInsertCellsShortcut(sender, e);
        }

        /// <summary>
        /// Clear all, formats, contents, hyperlinks, validations and comments each forward to a
        /// same-purpose helper pair.
        /// </summary>
        private void DoClearAll(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearAll(sender, e);
        }

        private void CanClearAll(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearAll(sender, e);
        }

        private void DoClearFormats(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearFormats(sender, e);
        }

        private void CanClearFormats(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearFormats(sender, e);
        }

        /// <summary>
        /// Format cells dialog: no query of its own in this file.
        /// </summary>
        private void DoFormatCellsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoFormatCellsDialog(sender, e);
        }

        private void DoClearContents(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearContents(sender, e);
        }

        private void CanClearContents(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearContents(sender, e);
        }

        private void DoClearHyperlinks(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearHyperlinks(sender, e);
        }

        private void CanClearHyperlinks(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearHyperlinks(sender, e);
        }

        /// <summary>
        /// The helper method is DoClearDataValidations, with a capital V, unlike this handler's
        /// name.
        /// </summary>
        private void DoClearDatavalidations(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearDataValidations(sender, e);
        }

        /// <summary>
        /// The handler name lacks "Clear", but it forwards to CanClearDataValidations.
        /// </summary>
        private void CanDatavalidations(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearDataValidations(sender, e);
        }

        private void DoClearComments(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoClearComments(sender, e);
        }

        private void CanClearComments(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanClearComments(sender, e);
        }

        /// <summary>
        /// Copy through the selection helper. Clipboard access happens there.
        /// </summary>
        private void DoCopy(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCopy(sender, e);
        }

        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanCopy(sender, e);
        }

        /// <summary>
        /// Cut, forwarded the same way as copy.
        /// </summary>
        private void DoCut(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoCut(sender, e);
        }

        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanCut(sender, e);
        }

        /// <summary>
        /// Paste variants each call their own helper method. In this file they share the CanDoPaste
        /// query.
        /// </summary>
        private void DoPasteNormal(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteNormal(sender, e);
        }

        private void DoPasteUseThemeFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteUseThemeFormatting(sender, e);
        }

        private void DoPasteUseDestinationFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteUseDestinationFormatting(sender, e);
        }

        private void DoPasteKeepSourceFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteKeepSourceFormatting(sender, e);
        }

        private void DoPastePicture(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPastePicture(sender, e);
        }

        private void DoPasteKeepTextOnly(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteKeepTextOnly(sender, e);
        }

        /// <summary>
        /// One availability query for the paste variants.
        /// </summary>
        private void CanDoPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanDoPaste(sender, e);
        }

        /// <summary>
        /// Formula-based paste variants, forwarded.
        /// </summary>
        private void DoPasteFormulas(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteFormulas(sender, e);
        }

        private void DoPasteFormulaAndNumberFormats(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteFormulaAndNumberFormats(sender, e);
        }

        /// <summary>
        /// Value-based paste variants, forwarded.
        /// </summary>
        private void DoPasteValues(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteValues(sender, e);
        }

        private void DoPasteValuesAndNumberFormats(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteValuesAndNumberFormats(sender, e);
        }

        /// <summary>
        /// Formatting-only paste.
        /// </summary>
        private void DoPasteFormatting(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteFormatting(sender, e);
        }

        /// <summary>
        /// Paste that keeps the source widths.
        /// </summary>
        private void DoPasteKeepSrcWidth(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteKeepSrcWidth(sender, e);
        }

        /// <summary>
        /// Paste of comments only.
        /// </summary>
        private void DoPasteComments(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteComments(sender, e);
        }
        /// <summary>
        /// Paste special has its own query, CanPasteSpecial, separate from CanDoPaste.
        /// </summary>
        private void DoPasteSpecial(object sender, ExecutedRoutedEventArgs e)
        {
            selection()?.DoPasteSpecial(sender, e);
        }
        private void CanPasteSpecial(object sender, CanExecuteRoutedEventArgs e)
        {
            selection()?.CanPasteSpecial(sender, e);
        }

        /// <summary>
        /// Forwards to OnHighlightCellRulles, an On-prefixed helper name, unlike the Do names used
        /// elsewhere.
        /// </summary>
        private void DoHighlightCellRulles(object sender, ExecutedRoutedEventArgs e) {
            selection()?.OnHighlightCellRulles(sender, e);
        }
    }
}
