/*
 * Connects the spreadsheet view to the rest of the app by handling global control events,
 * subscribing to the events bridge and the view listener, and registering the command and key
 * bindings that move the selection and open filter popups. Filter requests raised by the listener
 * are routed as commands with this view as target, so the bindings set up in InitInputBindings
 * open the popup windows. State shared across handlers includes the _Busy flag, which gates most
 * commands through CommonCanExecute; the focus-on-sheet-change switch; and excelView, which is
 * published to ExcelLib.baseView on each sheet change. Each Attach method must be paired with its
 * Detach method on the same source, since both add and remove the same handler set.
 */
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.ThreadedComments;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MiraLor.Commands;
using MiraLor.ResourceManagement;
using Point = System.Windows.Point;
using SelectionChangedEventArgs = Spreadsheet.EventSources.SelectionChangedEventArgs;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for ExcelView.xaml
    /// </summary>
    public partial class ExcelView : FrameworkElement, IScrollInfo, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Set from the MainViewForbidTakingFocusOnSheetChange event; while true,
        /// UpdateOnActiveSheetChanged skips TakeInputFocus, so switching sheets does not pull
        /// keyboard focus into the grid.
        /// </summary>
        private bool isTakingFocusForbiddenOnSheetChange = false;

        /// <summary>
        /// Backing field for Busy. While it is true, CommonCanExecute disables every command bound
        /// with it. AsyncTaskDidFinish and OnDocumentLoaded set it back to false.
        /// </summary>
        internal bool _Busy = false;

        public bool Busy => _Busy;

        /// <summary>
        /// Popup for the cell comment; ActiveCellCommentChanged refreshes it only when it is
        /// already open.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _commentPopup = null;

        /// <summary>
        /// Native view of the current sheet. UpdateOnActiveSheetChanged copies it into
        /// ExcelLib.baseView, and Dispose disposes it; null means there is no sheet view to size,
        /// scroll or render.
        /// </summary>
        private ExcelLibInterop.BaseView excelView = null;

        /// <summary>
        /// Holds the most recent auto-filter window; each OpenAutoFilterPopup call that finds a
        /// cell box replaces it.
        /// </summary>
        private FilterPopupWindow filterPopupWindow;

        /// <summary>
        /// Holds the most recent pivot page filter window; it is replaced each time that popup
        /// opens.
        /// </summary>
        private PivotPageFilterPopupWindow pivotPageFilterPopupWindow;

        /// <summary>
        /// While true, CanSelectAll disables Select All even when the view is not busy.
        /// </summary>
        private bool inBrowseForArgs = false;

        /// <summary>
        /// Direction in which Enter moves the active cell; Shift+Enter uses the opposite direction,
        /// and a Key outside the four handled cases leaves the cell in place.
        /// </summary>
        private EnterKeyDirectionSetting enterKeyDirection;

        #region Overlay Controls tweaks
        /// <summary>
        /// Convenience overload: takes the active cell of the active range and passes it to the
        /// overload that takes an address; if there is no active range or cell, the
        /// null-conditional yields null and nothing is updated.
        /// </summary>
        private void UpdateTableTotalListDropDownOverlay()
        {
            CellAddress activeCell = ExcelLib.ActiveRange?.ActiveCell;
            if (activeCell != null)
            {
                UpdateTableTotalListDropDownOverlay(activeCell);
            }
        }

        #endregion


        #region Events
        /// <summary>
        /// Works only when e.Changed is true. It refreshes the validation overlays, the table total
        /// drop-down and the error-check smart tag, then asks to cancel format painter mode, so any
        /// real selection change ends a pending format-painter operation.
        /// </summary>
        private void GlobalControlEvents_SelectionDidChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.Changed)
            {
                UpdateValidationOverlaysOnSelectionChanged();
                UpdateTableTotalListDropDownOverlay();
                UpdateErrorCheckSmartTag();
                CancelModeRequested(this, new ModeEventArgs { mode = CurrentMode.FormatPainter });
            }
        }

        /// <summary>
        /// Builds a FlowDocument with an optional semibold title paragraph and a regular body
        /// paragraph, both 12 pt. The title is skipped when it is null or empty, and LineHeight 1
        /// is set only in that case. If the brush resource is missing or is not a Brush, the `as`
        /// casts yield null.
        /// </summary>
        private FlowDocument BuildFlowDocument(string title, string body)
        {
            var flwDoc = new FlowDocument();

            if (!string.IsNullOrEmpty(title))
            {
                var titlePar = new Paragraph();
                titlePar.Inlines.Add(title);
                titlePar.FontWeight = FontWeights.SemiBold;
                titlePar.FontSize = 12;

                flwDoc.LineHeight = 1;
                flwDoc.Blocks.Add(titlePar);
            }

            var par = new Paragraph();
            par.FontWeight = FontWeights.Regular;
            par.FontSize = 12;
            par.BorderBrush = Application.Current.Resources["InputControlForegroundBrush"] as System.Windows.Media.Brush;
            par.Inlines.Add(body);


            //add the paragraph to the document
            flwDoc.Blocks.Add(par);

            //set the body text color
            var textRange = new TextRange(flwDoc.ContentStart, flwDoc.ContentEnd);
            // Applied after both paragraphs have been added, so the range from ContentStart to
            // ContentEnd colours the title as well as the body; blocks added after this line would
            // not be coloured.
            textRange.ApplyPropertyValue(TextElement.ForegroundProperty, Application.Current.Resources["InputControlForegroundBrush"] as System.Windows.Media.Brush);

            return flwDoc;
        }

        private void GlobalControlEvents_MainViewShouldTakeFocus(object sender, EventArgs e)
        {
            // Forwards the global focus request unchanged; no busy or sheet-change check is made
            // here.
            TakeInputFocus();
        }

        private void GlobalControlEvents_MainViewForbidTakingFocusOnSheetChange(object sender, BooleanEventArgs args)
        {
            // Holds the flag until the next event changes it; it is not reset after a sheet
            // change.
            isTakingFocusForbiddenOnSheetChange = args.Value;
        }

        private void OnMainViewNeedsRedraw(object sender, EventArgs args)
        {
            // Every external redraw request is treated as a window size change, whatever caused
            // it.
            UpdateDisplay(RenderReason.WindowSizeChanged);
        }

        /// <summary>
        /// Refreshes the comment popup only if it is already open, by hiding it and showing it
        /// again at the current mouse position relative to this view, so it picks up the new
        /// comment. A closed popup stays closed. The args parameter is never read, which is why
        /// OnSelectionChanged can pass null.
        /// </summary>
        private void GlobalControlEvents_ActiveCellCommentChanged(object sender, EventArgs args)
        {
            if (_commentPopup?.IsOpen == true)
            {
                HideCommentPopup(false, true);
                DisplayCommentForCell(true, Mouse.GetPosition(this));
            }
        }

        private void OnHideCommentPopupsRequested(object sender, EventArgs e)
        {
            HideCommentPopup(true, true);
        }

        private void OnReeditCommentRequested(object sender, EventArgs e)
        {
            // The floating comment being edited supplies, through its DataContext, the view model
            // that holds the cell address.
            SheetsRootThreadedCommentsViewModel rootViewModel = ViewModelsFactory.DocumentViewModel.ThreadedCommentsViewModel;
            SheetsThreadedCommentsViewModel commentViewModel = (rootViewModel.GetEditedFloatingComment() as FrameworkElement)?.DataContext as SheetsThreadedCommentsViewModel;
            // Does nothing when there is no edited floating comment or its DataContext is not a
            // SheetsThreadedCommentsViewModel.
            if (commentViewModel != null)
            {
                // Closes the existing popups first, so the editor opened next is the only comment
                // UI shown.
                HideCommentPopup(true, true);

                var editor = DoThreadedEditComment(commentViewModel.CellAddress, null, true, true);
                // The editor is focused first and then opened; afterwards the edited comment's
                // text box gets focus and highlight.
                editor.Focus();
                editor.IsOpen = true;

                rootViewModel.GetEditedFloatingComment().CurrentlyEditedComment?.FocusAndHighlightCommentTextBox();
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // A selection change reuses the comment refresh path; the sender is passed through and
            // the args are dropped.
            GlobalControlEvents_ActiveCellCommentChanged(sender, null);
        }
        #endregion Events

        #region IDisposable
        public void Dispose()
        {
            // Shuts down first and then releases the native view; excelView may be null, in which
            // case only Shutdown runs.
            Shutdown(null);
            excelView?.Dispose();
        }
        #endregion IDisposable

        #region Attach / Detach
        /// <summary>
        /// Subscribes to three bridge events and to the global ProgressFill event. When eeb is
        /// null, nothing is subscribed, ProgressFill included. Calling this twice without
        /// DetachFromEventsBridge adds each handler twice, so each event would then be handled
        /// twice.
        /// </summary>
        private void AttachToEventsBridge(ExcelEventsBridge eeb)
        {
            if (eeb != null)
            {
                eeb.FormulaUpdated += EventsBridge_FormulaUpdated;
                eeb.FormulaError += EventsBridge_FormulaError;
                GlobalControlEvents.ProgressFill += EventsBridge_ProgressFill;
                eeb.CellsNeedRedraw += EventBridge_CellsNeedRedraw;
            }
        }

        /// <summary>
        /// Removes exactly the four handlers added by AttachToEventsBridge; the order of removal
        /// has no effect.
        /// </summary>
        private void DetachFromEventsBridge(ExcelEventsBridge eeb)
        {
            if (eeb != null)
            {
                eeb.CellsNeedRedraw -= EventBridge_CellsNeedRedraw;
                GlobalControlEvents.ProgressFill -= EventsBridge_ProgressFill;
                eeb.FormulaUpdated -= EventsBridge_FormulaUpdated;
                eeb.FormulaError -= EventsBridge_FormulaError;
            }
        }

        /// <summary>
        /// The three filter commands expect a FiltersUIRequestedEventArgs as parameter; a different
        /// parameter reaches the open methods as null. The navigation commands map to MoveSelection
        /// or MoveActiveCell with a fixed direction and are disabled while Busy.
        /// </summary>
        private void InitInputBindings()
        {
            CommandBindings.Add(new EditCommandBinding(ExcelCommands.ShowAutoFilterUI, (object s, ExecutedRoutedEventArgs e) =>
            {
                OpenAutoFilterPopup(e.Parameter as FiltersUIRequestedEventArgs);
            }));

            CommandBindings.Add(new EditCommandBinding(ExcelCommands.ShowPivotPageFilterUI, (object s, ExecutedRoutedEventArgs e) =>
            {
                OpenPivotPageFilterPopup(e.Parameter as FiltersUIRequestedEventArgs);
            }));

            CommandBindings.Add(new EditCommandBinding(ExcelCommands.ShowPivotFieldFilterUI, (object s, ExecutedRoutedEventArgs e) =>
            {
                OpenPivotFieldFilterPopup(e.Parameter as FiltersUIRequestedEventArgs);
            }));

#region Events and Commands

#region Commands
            // Page and arrow moves, row and column expansion, and jumps to sheet or data edges all
            // go through MoveSelection; only the direction value differs.
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageDown, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.pageDown, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageUp, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.pageUp, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageRight, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.pageRight, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionPageLeft, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.pageLeft, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionDown, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.down, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionUp, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.up, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionRight, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.right, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionLeft, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.left, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToBeginOfRow, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.startOfRow, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.ExpandSelectionToRows, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.entireRow, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.ExpandSelectionToColumns, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.entireColumn, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            // Prev and Next move the active cell left and right instead of moving the selection.
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveActiveCellPrev, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveActiveCell(SelectionMoveDirection.left, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveActiveCellNext, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveActiveCell(SelectionMoveDirection.right, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.GotoSelectedCell, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { GotoSelectedCell(sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            // Select All is the one move bound to CanSelectAll, which adds further conditions to
            // the busy check.
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.SelectAll, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.entireSheet, sender, e); }), new CanExecuteRoutedEventHandler(CanSelectAll)));
            // The direction comes from the command parameter, which must be a boxed
            // SelectionMoveDirection; any other value makes the cast fail.
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveActiveCell, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveActiveCell((SelectionMoveDirection)e.Parameter, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToBeginSheet, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.startOfSheet, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToEndOfSheet, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.endOfSheet, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToTopEdgeOfData, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.topEdgeOfData, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToBottomEdgeOfData, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.bottomEdgeOfData, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToLeftEdgeOfData, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.leftEdgeOfData, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveSelectionToRightEdgeOfData, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { MoveSelection(SelectionMoveDirection.rightEdfeOfData, sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));

            // The Enter and Shift+Enter bindings have no CanExecute handler, so WPF treats them as
            // always executable and Busy does not disable them.
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveCellOnEnterKey, MoveCellOnEnterKey));
            CommandBindings.Add(new CommandBinding(ExcelCommands.MoveCellOnShiftEnterKey, MoveCellOnShiftEnterKey));

            CommandBindings.Add(new CommandBinding(ExcelCommands.OpenDropDown, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { OpenDropDown(sender, e); }), new CanExecuteRoutedEventHandler(CommonCanExecute)));
            // Reapply Filter is gated by CanReapplyFilter instead of CommonCanExecute.
            CommandBindings.Add(new CommandBinding(ExcelCommands.ReapplyFilter, new ExecutedRoutedEventHandler((object sender, ExecutedRoutedEventArgs e) => { ReapplyFilter(sender, e); }), new CanExecuteRoutedEventHandler(CanReapplyFilter)));

#endregion Commands

            // the bindings resource must be initialized after the other resources are
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Loaded,
                new Action(() =>
                {
                    // If the resource is missing or is not an InputBindingCollection, the view
                    // gets no key bindings from resources.
                    InputBindingCollection bindings = Application.Current.Resources["ExcelTableViewKeyBindings"] as InputBindingCollection;
                    if (bindings != null)
                    {
                        this.InputBindings.AddRange(bindings);
                    }
                }));
#endregion Events and Commands
        }

        /// <summary>
        /// Maps the configured Enter direction directly to a move; for example, a Down setting
        /// moves the active cell down one step.
        /// </summary>
        private void MoveCellOnEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            switch (this.enterKeyDirection.Key)
            {
                case KeyDirection.Down:
                    MoveActiveCell(SelectionMoveDirection.down, sender, e);
                    break;
                case KeyDirection.Up:
                    MoveActiveCell(SelectionMoveDirection.up, sender, e);
                    break;
                case KeyDirection.Left:
                    MoveActiveCell(SelectionMoveDirection.left, sender, e);
                    break;
                case KeyDirection.Right:
                    MoveActiveCell(SelectionMoveDirection.right, sender, e);
                    break;
            }
        }
        
        /// <summary>
        /// Reverses the configured direction: a Down setting moves up and a Right setting moves
        /// left, so Shift+Enter steps back over the cells that Enter walks through.
        /// </summary>
        private void MoveCellOnShiftEnterKey(object sender, ExecutedRoutedEventArgs e)
        {
            switch (this.enterKeyDirection.Key)
            {
                case KeyDirection.Down:
                    MoveActiveCell(SelectionMoveDirection.up, sender, e);
                    break;
                case KeyDirection.Up:

                    MoveActiveCell(SelectionMoveDirection.down, sender, e);
                    break;
                case KeyDirection.Left:
                    MoveActiveCell(SelectionMoveDirection.right, sender, e);
                    break;
                case KeyDirection.Right:
                    MoveActiveCell(SelectionMoveDirection.left, sender, e);
                    break;
            }
        }

        /// <summary>
        /// Starts from the busy check, and only when that passes does it also require that no
        /// argument browsing is in progress and that ExcelLib.CanSelectAll() returns true; ExcelLib
        /// is not asked while the view is busy.
        /// </summary>
        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute == true)
                e.CanExecute = (inBrowseForArgs == false) && (ExcelLib.CanSelectAll());
        }

        private void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled exactly when the view is not busy.
            e.CanExecute = Busy == false;
        }

        private void UpdateOnActiveSheetChanged()
        {
            // Assigned before the null check, so ExcelLib.baseView is cleared when there is no
            // view and never keeps the previous sheet's view.
            ExcelLib.baseView = excelView;

            if (excelView == null)
            {
                return;
            }

            // Sizes the new view to this element's current actual size before scroll bars, zoom
            // and rendering use it.
            excelView.SetViewSize(new Size(ActualWidth, ActualHeight));

            UpdateScrollBars(ScrollBarShowReason.SheetChanged);

            // Copies the sheet's own zoom into the zoom view model, so the zoom control shows the
            // value of the newly active sheet.
            ViewModelsFactory.ZoomViewModel.Zoom = excelView.Zoom;

            if (isTakingFocusForbiddenOnSheetChange == false)
            {
                TakeInputFocus();
            }

            // Overlay objects are repositioned before a forced full redraw of the new sheet.
            UpdateOverlayObjectsPositions();
            DoRender(forceRedraw: true);
        }

        private void OnActiveSheetChanged(object sender, EventArgs args)
        {
            // Applies the new sheet view, then announces a selection change with both flags true,
            // then asks for a table-and-selection redraw.
            UpdateOnActiveSheetChanged();
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
        }

        private void AsyncTaskDidFinish(object sender, AsyncTaskFinishedEventArgs e)
        {
            // Clearing the flag re-enables the commands gated by CommonCanExecute.
            _Busy = false;
        }

        private void OnDocumentLoaded(object sender, EventArgs args)
        {
            // Loading a document clears busy, applies the active sheet's view, and schedules the
            // error-check smart tag update for later.
            _Busy = false;
            UpdateOnActiveSheetChanged();
            UpdateErrorCheckSmartTagLater();
        }

        private void EventsBridge_FormulaUpdated(object sender, EventArgs args)
        {
            UpdateDisplay(RenderReason.TableChanged);
        }

        private void EventsBridge_FormulaError(object sender, EventArgs args)
        {
            // Redraws the table and then passes the same args on to the global bad-formula
            // notification.
            UpdateDisplay(RenderReason.TableChanged);
            GlobalControlEvents.OnBadFormula(this, args);
        }

        private void EventsBridge_ProgressFill(object sender, EventArgs args)
        { 
            // Only ProgressEventArgs instances end the async task; any other args are ignored.
            if (args is ProgressEventArgs)
                AsyncTaskFinished();
        }
        
        private void EventBridge_CellsNeedRedraw(object sender, EventArgs args)
        {
            UpdateDisplay(RenderReason.TableChanged);
        }

        /// <summary>
        /// Subscribes eight listener events; DetachFromBaseViewListener removes the same eight, so
        /// the two calls must be paired on the same listener instance.
        /// </summary>
        private void AttachToBaseViewListener(ExcelTableViewListener excelViewListener)
        {
            if (excelViewListener != null)
            {
                excelViewListener.SelectionDidChange += BaseViewListener_SelectionDidChange;
                excelViewListener.SelectionWillChange += BaseViewListener_SelectionWillChange;
                excelViewListener.SelectionUpdated += BaseViewListener_SelectionUpdated;
                excelViewListener.ScrollOffsetChanged += BaseViewListener_ScrollOffsetChanged;
                excelViewListener.ContextControlsRequested += BaseViewListener_ContextControlsRequested;
                excelViewListener.FiltersUIRequested += ExcelViewListener_FiltersUIRequested;
                excelViewListener.PivotPageFiltersUIRequested += ExcelViewListener_PivotPageFiltersUIRequested;
                excelViewListener.PivotFieldFiltersUIRequested += ExcelViewListener_PivotFieldFiltersUIRequested;
            }
        }

        private void DetachFromBaseViewListener(ExcelTableViewListener excelViewListener)
        {
            if (excelViewListener != null)
            {
                excelViewListener.ContextControlsRequested -= BaseViewListener_ContextControlsRequested;
                excelViewListener.SelectionDidChange -= BaseViewListener_SelectionDidChange;
                excelViewListener.SelectionWillChange -= BaseViewListener_SelectionWillChange;
                excelViewListener.SelectionUpdated -= BaseViewListener_SelectionUpdated;
                excelViewListener.ScrollOffsetChanged -= BaseViewListener_ScrollOffsetChanged;
                excelViewListener.FiltersUIRequested -= ExcelViewListener_FiltersUIRequested;
                excelViewListener.PivotPageFiltersUIRequested -= ExcelViewListener_PivotPageFiltersUIRequested;
                excelViewListener.PivotFieldFiltersUIRequested -= ExcelViewListener_PivotFieldFiltersUIRequested;
            }
        }

        private void ExcelViewListener_FiltersUIRequested(object sender, FiltersUIRequestedEventArgs args)
        {
            // Executes the routed command with this view as target instead of opening the popup
            // directly, so listener requests go through the same binding as any other use of the
            // command.
            ExcelCommands.ShowAutoFilterUI.Execute(args, this);
        }

        /// <summary>
        /// Blocks the scroll timer, publishes a new filter view model on the main model, and takes
        /// the cell's bounding box. When the box is Rect.Empty, no window opens, but the view model
        /// stays published.
        /// </summary>
        private void OpenAutoFilterPopup(FiltersUIRequestedEventArgs args)
        {
            BlockScrollTimer();
            var singleFilter = new SingleFilterViewModel(args.cell);
            ViewModelsFactory.MainModel.SingleFilterViewModel = singleFilter;
            var filterCell = ExcelLib.baseView.CellBoundingBox(args.cell, false);
            if (filterCell != Rect.Empty)
            {
                var popupWindow = new FilterPopupWindow()
                {
                    DataContext = singleFilter
                };
                this.filterPopupWindow = popupWindow;

                // Shrinks the box to a 20x20 square at the cell's bottom corner, the right one in
                // left-to-right sheets. For example, X=100, W=80, Y=40, H=20 gives X=160 and Y=40;
                // in a right-to-left sheet X becomes -100-80=-180.
                filterCell.X = ExcelLib.IsActiveSheetRtl ? -filterCell.X - filterCell.Width : filterCell.X + filterCell.Width - 20;
                filterCell.Y = filterCell.Y + filterCell.Height - 20;
                filterCell.Width = 20;
                filterCell.Height = 20;
                var popupOrigin = this.PointToScreen(new Point(0, 0));
                // PointToScreen returns device pixels, and TransformFromDevice converts them to
                // the device-independent units that Window.Left and Top use. The view must be
                // connected to a presentation source for FromVisual to return one.
                var transformedPopupOrigin = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(popupOrigin);
                popupWindow.Left = transformedPopupOrigin.X + filterCell.X;
                // The window's top edge sits under the square; with the numbers above, Top is
                // origin Y + 40 + 20 = origin Y + 60.
                popupWindow.Top = transformedPopupOrigin.Y + filterCell.Y + filterCell.Height;

                // Show is queued on the dispatcher at Normal priority, so the window appears after
                // the current command handler has returned.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    popupWindow.Show();
                }));
            }
        }

        private void ExcelViewListener_PivotPageFiltersUIRequested(object sender, FiltersUIRequestedEventArgs args)
        {
            // Routes the pivot page filter request through its command binding, as for the auto
            // filter.
            ExcelCommands.ShowPivotPageFilterUI.Execute(args, this);
        }

        /// <summary>
        /// Same placement as the auto filter, but the box comes from
        /// ExcelLibInterface.ActiveCellBoundingBox instead of args.cell, and no right-to-left
        /// mirroring is applied to X.
        /// </summary>
        private void OpenPivotPageFilterPopup(FiltersUIRequestedEventArgs args)
        {
            BlockScrollTimer();

            var singleFilter = new PivotPageFilterViewModel(args.cell);
            ViewModelsFactory.MainModel.PivotPageFilterViewModel = singleFilter;
            var filterCell = ExcelLibInterface.ActiveCellBoundingBox;
            if (filterCell != Rect.Empty)
            {
                var popupWindow = new PivotPageFilterPopupWindow()
                {
                    DataContext = singleFilter
                };
                this.pivotPageFilterPopupWindow = popupWindow;

                filterCell.X = filterCell.X + filterCell.Width - 20;
                filterCell.Y = filterCell.Y + filterCell.Height - 20;
                filterCell.Width = 20;
                filterCell.Height = 20;
                var popupOrigin = this.PointToScreen(new Point(0, 0));
                var transformedPopupOrigin = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(popupOrigin);
                popupWindow.Left = transformedPopupOrigin.X + filterCell.X;
                popupWindow.Top = transformedPopupOrigin.Y + filterCell.Y + filterCell.Height;

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    popupWindow.Show();
                }));
            }
        }

        private void ExcelViewListener_PivotFieldFiltersUIRequested(object sender, FiltersUIRequestedEventArgs args)
        {
            // Routes the pivot field filter request through the ShowPivotFieldFilterUI binding
            // registered in InitInputBindings.
            ExcelCommands.ShowPivotFieldFilterUI.Execute(args, this);
        }
#endregion Attach / Detach
    }
}
