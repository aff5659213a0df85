/*
 * Turns mouse, touch and gesture input on the sheet view into engine calls: presses, moves and
 * releases are hit-tested against `excelView` and routed to cell selection, autofill, cell drag
 * and drop, row/column resizing, page-break and print-area moves, shape insertion or hyperlink
 * following. Shared fields carry state from press to release. `last_hit_test`,
 * `time_of_last_mouse_down` and `ignoreHyperlink` are set in `MouseLeftDown` and read in
 * `MouseLeftUp` to decide whether a link is followed. `currentCursor` is also chosen at press time
 * and kept by `OnQueryCursor` while a button is held. Right-button release after an autofill or
 * drag opens a shared context menu whose commands check (`CanApplyAutoFill`, `CanDragCells`) and
 * finish the operation. Comment popups, hyperlink tooltips and cursors are updated from hover hit
 * tests.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.ThreadedComments;
using Spreadsheet.Controls;
using Spreadsheet.Settings;
using SpreadsheetApp.Views;
using Spreadsheet.EventSources;
using EldaNix = MiraLor.EldaNix;
using Keyboard = System.Windows.Input.Keyboard;
using TextBox = System.Windows.Controls.TextBox;
using Point = System.Windows.Point;
using SelectionChangedEventArgs = Spreadsheet.EventSources.SelectionChangedEventArgs;
using ExcelLibInterop;
using MiraLor.Commands;
using MiraLor;


namespace Spreadsheet.Views
{
    /// <summary>
    /// Interaction logic for ExcelView.xaml
    /// </summary>
    public partial class ExcelView : IScrollInfo, INotifyPropertyChanged
    {
        #region Cell drag and drop
        /// <summary>
        /// Hover handling run before the normal mouse-move handler: it refreshes comment display
        /// from a hit test, but only when the view is idle and has an engine view.
        /// </summary>
        internal void DoPreviewMouseMove(MouseEventArgs e)
        {
            if (!Busy && excelView != null)
            {
                // Any pointer movement sets this flag, so a press followed by movement is no
                // longer treated as a click on a hyperlink when `MouseLeftUp` runs;
                // `MouseLeftDown` resets it for the next press.
                ignoreHyperlink = true;
                // A captured mouse with a button held means a selection or drag is in progress;
                // `DoMouseMove` handles that case, so comment updates are skipped here.
                if (!(this == Mouse.Captured && (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)))
                {
                    Point pt;
                    pt = e.GetPosition(this);
                    HitTestKind ht = excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));
                    // When the pointer is off any comment indicator while a popup is open and not
                    // being edited, the comment timer is started with no cell.
                    if (ht != HitTestKind.htComment && _commentPopup != null && !IsEditingComment())
                    {
                        startCommentTimer(null);
                    }

                    if (!IsEditingComment())
                    {
                        DisplayCommentForCell(ht == HitTestKind.htComment, pt); 
                    }
                }
            }
        }

        /// <summary>
        /// Touch input promoted to mouse events is swallowed here, so neither the
        /// `SelectionByFinger` reset nor the scroller runs for it.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsConvertedFromTouchEvent(e))
            {
                e.Handled = true;
                return;
            }

            // Clearing this lets the next mouse press go through the resize, page-break and
            // print-area checks in `MouseLeftDown`. It also lets `OnQueryCursor` set cursors
            // again.
            ViewModelsFactory.SelectionViewModel.SelectionByFinger = false;

            TimeScroller_PreviewMouseUp(this, e);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            if (inBrowseForArgs)
                return;

            _lastMouseEventPoint = e.GetPosition(this);
            // The point (-1,-1) lies outside the view, so the cell-comment display is told there
            // is no comment under the pointer when the right button goes down.
            DisplayCommentForCell(false, new Point(-1, -1));
        }

        /// <summary>
        /// Public entry that lets other components run the protected right-button-up handling with
        /// their own event args.
        /// </summary>
        public void mouseRightButtonUp(MouseButtonEventArgs e)
        {
            OnMouseRightButtonUp(e);
        }

        /// <summary>
        /// On right-button release, picks one of five outcomes from the autofill and drag state:
        /// show the autofill menu, cancel autofill, show the drag-cells menu, cancel the drag, or
        /// pass a plain right click to the engine.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (excelView == null)
                return;
            if (inBrowseForArgs)
                return;
            Point pt = e.GetPosition(this);

            // An autofill counts as a real drag only once `_autoFillMinDistanceReached` is set in
            // `DoMouseMove`, which means the pointer moved more than 2 pixels.
            if (inAutoFill && _autoFillMinDistanceReached)
            {
                // Resetting the flag makes `CanApplyAutoFill` fetch fresh fill modes from the
                // library for this menu instead of reusing those from an earlier autofill.
                _autoFillModesInitialized = false;
                // The engine finishes the drag first, so the target range is known before the menu
                // asks which fill modes are available.
                excelView.handleLeftMouseButtonUp(pt.X, pt.Y, KeyboardFlags);

                TwoPartContextMenu menu = EldaNix.Current.Resources["AutofillContextMenu"] as TwoPartContextMenu;
                menu.DataContext = this;
                menu.AdditionalPart = null;
                ContextPopupService.SetContextMenu(this, menu);
                ContextPopupService.ShowPopup(this, new ContextPopupEventArgs(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y));
                // Closing the popup cancels the autofill through `StopAutoFill(false)`. A menu
                // item that applies a fill goes through `DoApplyAutoFill` instead.
                ContextPopupService.ContextPopupClosed += ContextPopupService_ContextPopupClosed;
            }
            else if (inAutoFill)
            {
                // An autofill with the right button that never moved past the threshold is ended
                // without applying, and the capture is released.
                excelView.handleLeftMouseButtonUp(pt.X, pt.Y, KeyboardFlags);
                StopAutoFill(false);
                if (this == Mouse.Captured)
                {
                    Mouse.Capture(null);
                }
            }
            else if (_inCellsDragAndDrop && _minDDDistanceReached)
            {
                TwoPartContextMenu menu = EldaNix.Current.Resources["DragCellsContextMenu"] as TwoPartContextMenu;
                menu.DataContext = this;
                menu.AdditionalPart = null;
                // This flag stops `MouseLeftUp` from committing the drop while the menu is open;
                // the menu's `DragCellsCommand` or its close handler ends the drag instead.
                _cellsDragMenuOpen = true;
                ContextPopupService.SetContextMenu(this, menu);
                ContextPopupService.ShowPopup(this, new ContextPopupEventArgs(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y));
                ContextPopupService.ContextPopupClosed += ContextPopupService_ContextDragAndDropPopupClosed;
            }
            else if (_inCellsDragAndDrop)
            {
                // A drag that never passed the minimum distance is cancelled. The release is then
                // handled as an ordinary right click.
                StopCellsDragAndDrop(false);
                if (this == Mouse.Captured)
                {
                    Mouse.Capture(null);
                }

                excelView.handleRightMouseButtonUp(pt.X, pt.Y, KeyboardFlags);
            }
            else
            {
                excelView.handleRightMouseButtonUp(pt.X, pt.Y, KeyboardFlags);
            }
        }

        /// <summary>
        /// `CanExecute` for the drag menu items: `arg` is a numeric string, and "-1" (the cancel
        /// item) is enabled whenever a drag is active. Any other number is read as a
        /// `DropSelectionType`.
        /// </summary>
        private bool CanDragCells(object arg)
        {
            if (!_inCellsDragAndDrop || excelView == null || !ExcelLib.HasInstance())
                return false;
            if (int.Parse(arg as string) == -1)
                return true;
            DropSelectionType dropType = (DropSelectionType)int.Parse(arg as string);
            // The drop target comes from the current dragging type and the last cell under the
            // cursor.
            CellAddress dropPoint = CalcDropPoint(_currentDraggingType, _lastCellUnderCursor);
            // A null drop point enables the item without asking the library. For example, `arg`
            // "2` with no drop point returns true; with a drop point, the library decides whether
            // that selection type can be dropped there.
            return !(dropPoint != null) || ExcelLib.CanDropSelection(dropPoint, dropType);
        }

        [EditCommand(Name = "DragCellsCommand", Factory = "ViewModelsFactory.EditCommandFactory()", CanExecute = "CanDragCells")]
        private void DoDragCells(object arg)
        {
            int value = int.Parse(arg as string);
            if (value == -1)
            {
                StopCellsDragAndDrop(false);
                return;
            }
            DropSelectionType dropType = (DropSelectionType)value;
            StopCellsDragAndDrop(true, dropType);
        }
        #endregion

        #region AutoFill
        [EditCommand(Name = "AutoFillCommand", Factory = "ViewModelsFactory.EditCommandFactory()", CanExecute = "CanApplyAutoFill")]
        private void DoApplyAutoFill(object arg)
        {
            FillOptions fillOption = (FillOptions)int.Parse(arg as string);
            StopAutoFill(fillOption, true);
        }

        /// <summary>
        /// Fill modes are fetched once per autofill menu and cached in `_autoFillModes`, so every
        /// item's `CanExecute` check reuses one library query. The seven listed options map to
        /// flags; any other option asks `ExcelLib.CanFill` directly.
        /// </summary>
        private bool CanApplyAutoFill(object arg)
        {
            if (!_autoFillModesInitialized)
            {
                _autoFillModesInitialized = true;
                _autoFillModes = ExcelLib.GetAutoFillModes();
            }
            FillOptions fillOption = (FillOptions)int.Parse(arg as string);
            switch (fillOption)
            {
                case FillOptions.xlFillDefault:
                    return _autoFillModes.CanFillSeries;

                case FillOptions.xlFillDays:
                    return _autoFillModes.CanFillDays;

                case FillOptions.xlFillWeekdays:
                    return _autoFillModes.CanFillWeekdays;

                case FillOptions.xlFillMonths:
                    return _autoFillModes.CanFillMonths;

                case FillOptions.xlFillYears:
                    return _autoFillModes.CanFillYears;

                case FillOptions.xlFillLinearTrend:
                    return _autoFillModes.CanFillLinearTrend;

                case FillOptions.xlFillGrowthTrend:
                    return _autoFillModes.CanFillGrowthTrend;

                default:
                    return ExcelLib.CanFill(fillOption);
            }
        }
        #endregion

        /// <summary>
        /// Detaches a shared resource menu from this view, but only if this view is still its data
        /// context. A missing application or resource leaves things unchanged because of the
        /// null-conditional access.
        /// </summary>
        private void ClearGestureMenuDataContext(string resourceKey)
        {
            var menu = EldaNix.Current?.Resources[resourceKey] as TwoPartContextMenu;
            if (menu?.DataContext == this)
            {
                menu.DataContext = null;
            }
        }

        private void ContextPopupService_ContextPopupClosed(object sender, EventArgs e)
        {
            StopAutoFill(false);
        }

        private void ContextPopupService_ContextDragAndDropPopupClosed(object sender, EventArgs e)
        {
            StopCellsDragAndDrop(false);
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            // While browsing for function arguments, `hyperlinksBlocked` is true. `MouseLeftDown`
            // copies it into `ignoreHyperlink`, so clicks made then never follow links.
            hyperlinksBlocked = false;
        }

        private void OnBrowseForArgStarting(object sender, EventArgs e)
        {
            hyperlinksBlocked = true;
        }

        /// <summary>
        /// Handles a left press at a view point and returns true when the caller should capture the
        /// mouse for a drag. It returns false when there is no engine view, or when the press
        /// starts a row/column resize, a page-break move or a print-area resize, which are handed
        /// off through `GlobalControlEvents`.
        /// </summary>
        private bool MouseLeftDown(Point pt)
        {
            // `firstRow` and `firstCol` are filled by the page-break probes below and go into
            // `MinRC` and `MaxRC`.
            int firstRow = 0, firstCol = 0;

            if (excelView == null)
            {
                return false;
            }

            _lastMouseEventPoint = pt;
            HideCommentPopup(true);
            // A pending shape insertion takes priority over everything else: the press starts
            // drawing it in screen coordinates, and capture is requested.
            if (SheetsShapeEditor != null && SheetsShapeEditor.HasShapeToInsert && !SheetsShapeEditor.InsertShapeInProgress)
            {
                SheetsShapeEditor.BeginInsertShape(PointToScreen(pt));
                return true;
            }

            GlobalControlEvents.OnMainViewWillTakeFocus(this, EventArgs.Empty);

            // user clicked left mouse button
            UnBlockScrollTimer();

            // `last_hit_test` is reset before the new hit test, so `MouseLeftUp` never sees a hit
            // kind from an earlier press.
            last_hit_test = HitTestKind.htNone;
            HitTestKind ht = excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));
            // `OnQueryCursor` shows this cursor for as long as a button stays down, so the cursor
            // matches what was pressed rather than what is under the pointer.
            currentCursor = CursorFromHitTest(ht);

            switch (ht)
            {
                case HitTestKind.htShapeHyperLink:
                case HitTestKind.htPictureHyperLink:
                case HitTestKind.htLockedShapeHyperLink:
                    {
                        // A plain click (no modifier keys) on a shape or picture link is kept from
                        // the engine so the shape is not selected. `MouseLeftUp` then follows the
                        // link through its `isShape` path, which does not use the click timestamp.
                        if (_shapeIdUnderCursor >= 0 && KeyboardFlags == KeyboardFlags.None)
                        {
                            time_of_last_mouse_down = DateTime.MinValue;
                            ignoreHyperlink = hyperlinksBlocked;
                            last_hit_test = ht;
                            return true;
                        }

                        // do nothing
                        break;
                    }
            }

            ExcelLibInterop.Point lp = excelView.screenPtToLogical(pt.X, pt.Y);

            // During finger selection, the resize, page-break and print-area handles are skipped
            // and the press goes straight to the engine.
            if (!ViewModelsFactory.SelectionViewModel.SelectionByFinger)
            {
                bool canBeginResize = false;
                int itemPosition = 0, minimalPosition = 0, maximalPosition = 0, startPoint = 0;
                // A non-negative result means a row or column boundary is under the point.
                // `canBeginResize` comes back true for a row and false for a column, and the three
                // positions are in client coordinates.
                if (excelView.canBeginResizeAtPoint(lp, ref canBeginResize, ref itemPosition, ref minimalPosition, ref maximalPosition, ref startPoint) >= 0)
                {
                    TakeInputFocus();
                    RequestRowColumnResizeArg rr = new RequestRowColumnResizeArg();
                    if (canBeginResize)
                    {
                        // For a row, the start point keeps the pointer's X and takes its Y from
                        // the converted boundary position. `Offset` is the gap between boundary
                        // and pointer: a boundary at 120 with the pointer at 117 gives 3.
                        rr.StartPoint = new Point(pt.X, excelView.clientPtToScreen(new ExcelLibInterop.Point(startPoint, 0)).X);
                        rr.Offset = rr.StartPoint.Y - pt.Y;
                    }
                    else
                    {
                        rr.StartPoint = new Point(excelView.clientPtToScreen(new ExcelLibInterop.Point(startPoint, 0)).X, pt.Y);
                        rr.Offset = rr.StartPoint.X - pt.X;
                    }
                    rr.IsRow = canBeginResize;
                    rr.ItemPosition = itemPosition;
                    rr.MinimalPosition = excelView.clientPtToScreen(new ExcelLibInterop.Point(minimalPosition, 0)).X;
                    rr.MaximalPosition = excelView.clientPtToScreen(new ExcelLibInterop.Point(maximalPosition, 0)).X;
                    // The resize request is raised only when the library allows resizing. Either
                    // way the method returns false, so the engine never sees this press and no
                    // capture is taken.
                    if (ExcelLib.CanResizeRowColumn())
                    {
                        GlobalControlEvents.OnRequestResizeRowColumn(this, rr);
                    }
                    return false;
                }

                // `hpC` is passed in to be filled with the start cell of the page break being
                // moved.
                CellAddress hpC = new CellAddress(0, 0);

                canBeginResize = ht == HitTestKind.htHPageBreakTop || ht == HitTestKind.htHPageBreakBottom;
                if (canBeginResize && excelView.canBeginMoveHPageBreakAtPoint(lp, hpC, ref firstRow, ref firstCol, ref startPoint, ref minimalPosition, ref maximalPosition))
                {
                    RequestMovePageBreakArg rmp = new RequestMovePageBreakArg();
                    rmp.startMousePoint = pt;
                    rmp.IsVertical = false;
                    rmp.startCell = hpC;
                    rmp.MinRC = firstRow;
                    rmp.MaxRC = firstCol;
                    rmp.StartPos = startPoint;
                    rmp.MinPos = minimalPosition;
                    rmp.MaxPos = maximalPosition;
                    GlobalControlEvents.OnRequestMovePageBreaks(this, rmp);
                    return false;
                }

                canBeginResize = ht == HitTestKind.htVPageBreakLeft || ht == HitTestKind.htVPageBreakRight;
                CellAddress vpC = new CellAddress(0, 0);
                if (canBeginResize && excelView.canBeginMoveVPageBreakAtPoint(lp, vpC, ref firstRow, ref firstCol, ref startPoint, ref minimalPosition, ref maximalPosition))
                {
                    RequestMovePageBreakArg rmp = new RequestMovePageBreakArg();
                    rmp.startMousePoint = pt;
                    rmp.IsVertical = true;
                    rmp.startCell = vpC;
                    rmp.MinRC = firstRow;
                    rmp.MaxRC = firstCol;
                    rmp.StartPos = startPoint;
                    rmp.MinPos = minimalPosition;
                    rmp.MaxPos = maximalPosition;
                    GlobalControlEvents.OnRequestMovePageBreaks(this, rmp);
                    return false;
                }

                // Only corner and top/left handles of the print area start a resize here; other
                // hit kinds fall through to normal handling.
                bool canBeginResizePrintArea =
                    ht == HitTestKind.htPrintAreaLeftTop ||
                    ht == HitTestKind.htPrintAreaTop ||
                    ht == HitTestKind.htPrintAreaLeft ||
                    ht == HitTestKind.htPrintAreaRightTop ||
                    ht == HitTestKind.htPrintAreaRightBottom ||
                    ht == HitTestKind.htPrintAreaLeftBottom;
                new TableSelectionSingle();
                CellAddress startCellPrintArea = new CellAddress(0, 0);
                CellAddress minCellPrintArea = new CellAddress();
                CellAddress maxCellPrintArea = new CellAddress();
                ExcelLibInterop.Point StartPointPrintArea = new ExcelLibInterop.Point(0, 0);
                ExcelLibInterop.Point MinPointPrintArea = new ExcelLibInterop.Point(0, 0);
                ExcelLibInterop.Point MaxPointPrintArea = new ExcelLibInterop.Point(0, 0);
                if (canBeginResizePrintArea && excelView.canBeginMoveArea(lp, startCellPrintArea, minCellPrintArea, maxCellPrintArea, ref StartPointPrintArea, ref MinPointPrintArea, ref MaxPointPrintArea))
                {
                    RequestResizePrintAreaArg rmp = new RequestResizePrintAreaArg();
                    rmp.startMousePoint = pt;
                    rmp.startCell = startCellPrintArea;
                    rmp.minCell = minCellPrintArea;
                    rmp.maxCell = maxCellPrintArea;
                    rmp.StartPoint = StartPointPrintArea;
                    rmp.MinPoint = MinPointPrintArea;
                    rmp.MaxPoint = MaxPointPrintArea;
                    rmp.HitKind = ht;
                    GlobalControlEvents.OnRequestResizePrintArea(this, rmp);
                    return false;
                }
            }
            // When the engine accepts the press, the view takes focus and any in-cell edit is
            // committed before the new selection takes effect.
            if (excelView.handleLeftMouseButtonDown(pt.X, pt.Y, KeyboardFlags))
            {
                TakeInputFocus();
                ExcelCommands.CommitEditing.Execute(true, this);
            }
            // The timestamp and the blocked-link flag are read in `MouseLeftUp`: a short click
            // with no movement in between follows a cell hyperlink.
            time_of_last_mouse_down = DateTime.Now;
            ignoreHyperlink = hyperlinksBlocked;
            last_hit_test = ht;
            return true;

        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point pt = e.GetPosition(this);

            if (MouseLeftDown(pt))
            {
                // Capture keeps mouse moves and the release coming to this view while dragging
                // outside it. `DoMouseMove` treats capture plus a held button as drag mode.
                Mouse.Capture(this);
            }

            e.Handled = true;
        }


        /// <summary>
        /// Recomputes the selection geometry in the engine and announces the change. Nothing
        /// happens while busy or without an engine view.
        /// </summary>
        internal void recalculateSelectionRect()
        {
            if (!Busy)
            {
                if (excelView != null)
                {
                    excelView.recalculateSelection();
                    GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(false, true));
                }
            }
        }

        /// <summary>
        /// Follows a link: a negative `shape_id` reads the hyperlink through `GetHyperlink`, and a
        /// non-negative one reads that shape's hyperlink. An external target is opened in
        /// preference to an in-workbook location. If neither is set or no hyperlink exists, nothing
        /// happens beyond hiding the tooltip.
        /// </summary>
        public void followHiperLink(int shape_id)
        {
            HideHyperlinkTooltip();
            HyperlinkProperties hp;
            if ((shape_id < 0 && ExcelLib.GetHyperlink(out hp)) || (shape_id >= 0 && ExcelLib.GetShapeHyperlink(shape_id, out hp)))
            {
                if (!string.IsNullOrEmpty(hp.RelTarget))
                    MiraLor.Utils.UriUtils.OpenSafe(hp.RelTarget);
                else if (!string.IsNullOrEmpty(hp.Location))
                    ExcelLib.Goto(hp.Location);
            }
            return;
        }

        /// <summary>
        /// Ends a left press and runs steps in order. It releases capture first, even with no
        /// engine view. It finishes any shape insertion, then lets the engine complete the release
        /// unless a shape link was clicked. It stops autofill and the cell drag, then runs one
        /// follow-up: format painter, formula list drop-down, or a hyperlink.
        /// </summary>
        private void MouseLeftUp(Point pt)
        {
            // Elapsed time since the press. It is huge when the press set `DateTime.MinValue`,
            // which only happens for shape links, which do not use it.
            TimeSpan ts = DateTime.Now - time_of_last_mouse_down;
            bool isShape;

            if (this == Mouse.Captured)
            {
                Mouse.Capture(null);
            }
            if (excelView == null)
            {
                return;
            }

            if (SheetsShapeEditor != null && SheetsShapeEditor.InsertShapeInProgress)
            {
                SheetsShapeEditor.EndInsertShape();
                return;
            }
            // Recomputes the same condition `MouseLeftDown` used to hold the press back from the
            // engine.
            isShape = (last_hit_test == HitTestKind.htShapeHyperLink || last_hit_test == HitTestKind.htPictureHyperLink || last_hit_test == HitTestKind.htLockedShapeHyperLink) && _shapeIdUnderCursor >= 0 && KeyboardFlags == KeyboardFlags.None;

            if (!isShape)
                excelView.handleLeftMouseButtonUp(pt.X, pt.Y, KeyboardFlags);
            StopAutoFill(true);

            // The drop is committed only if the drag passed its minimum distance and no drag-cells
            // menu is open. Otherwise the drag is cancelled.
            StopCellsDragAndDrop(_minDDDistanceReached && !_cellsDragMenuOpen);

            if (ExcelLib.IsInFormatPainterMode())
            {
                ExcelCommands.ApplyFormatPainter.Execute(null, this);
            }
            else if (last_hit_test == HitTestKind.htButtonFormulaList)
            {
                OpenDropDown();
            }
            else
            {
                // A cell hyperlink is followed only on a click on a link, with no shape under the
                // cursor, no movement since the press (which would set `ignoreHyperlink`), and a
                // press shorter than `long_click_span`.
                if (isShape || (_shapeIdUnderCursor < 0 && !ignoreHyperlink && ts < long_click_span))
                {
                    if (isShape)
                    {
                        followHiperLink(_shapeIdUnderCursor);
                    }
                    else if (last_hit_test == HitTestKind.htHyperLink)
                    {
                        followHiperLink(-1);
                    }
                    _shapeIdUnderCursor = -1;
                }
            }
            last_hit_test = HitTestKind.htNone;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (excelView != null)
            {                
                Point pt = e.GetPosition(this);
                MouseLeftUp(pt);
            }
        }

        /// <summary>
        /// Lets gesture code drive the mouse path: start maps to a press, completion to a release,
        /// and anything in between to a drag move. Capture is not taken here, so the move passes
        /// `fingerTap` to bypass the capture check.
        /// </summary>
        public void SelectWithMouse(Point point, bool started, bool completed)
        {
            if (excelView == null) return;

            ExcelLibInterop.Point lp = excelView.screenPtToLogical(point.X, point.Y);

            if (started)
            {
                MouseLeftDown(point);
            }
            else if (completed)
            {
                MouseLeftUp(point);
            }
            else
            {
                DoMouseMove(point, MouseButtonState.Pressed, MouseButtonState.Released, true);
                _lastMouseEvent_LeftButton = MouseButtonState.Pressed;
                // Recording the left button as pressed and preparing scrolling lets the view
                // scroll when the gesture point nears an edge.
                PrepareForScrolling(point);
            }
        }

        /// <summary>
        /// Routes tap gestures to the engine's touch handlers in logical coordinates instead of the
        /// mouse path.
        /// </summary>
        public void SelectWithTap(Point point, bool started, bool completed)
        {
            if (excelView == null) return;

            ExcelLibInterop.Point lp = excelView.screenPtToLogical(point.X, point.Y);

            if (started)
            {
                excelView.handleTouchDown(lp);
            }
            else if (completed)
            {
                bool startedEdit = false;
                excelView.handleTouchUp(lp, lp, ref startedEdit);

                // The timer is stopped once the touch is released.
                StopTimer();
            }
            else
            {
                excelView.handleTouchMove(lp);
                _lastMouseEvent_LeftButton = MouseButtonState.Pressed;
                PrepareForScrolling(point);
            }
        }


        /// <summary>
        /// Has two modes: in drag mode (finger gesture, or captured mouse with a button held),
        /// moves go to the engine. Otherwise the move is a hover that only updates hyperlink
        /// display from a hit test.
        /// </summary>
        private void DoMouseMove(Point pt, MouseButtonState leftButtonState, MouseButtonState rightButtonState, bool fingerTap = false)
        {
            if (!Busy)
            {
                if (excelView != null)
                {
                    ignoreHyperlink = true;
                    ExcelLibInterop.Point p;
                    if (fingerTap || this == Mouse.Captured && (leftButtonState == MouseButtonState.Pressed || rightButtonState == MouseButtonState.Pressed))
                    {
                        double dx, dy;
                        if (inAutoFill)
                        {
                            // The autofill drag is locked to one axis, whichever moved farther
                            // from `autoFillStartPoint`. For example, start (100,50) and pointer
                            // (160,70) give |−60| > |−20|, so the row stays fixed and the engine
                            // gets the logical point of (159,49).
                            double fdx = autoFillStartPoint.X - pt.X;
                            double fdy = autoFillStartPoint.Y - pt.Y;

                            // The threshold is measured from `_autoFillStartMousePoint`: a move of
                            // (2,1) gives √5 ≈ 2.24 > 2 and marks the autofill as a real drag for
                            // the right-button-up handling.
                            if (!_autoFillMinDistanceReached)
                            {
                                dx = _autoFillStartMousePoint.X - pt.X;
                                dy = _autoFillStartMousePoint.Y - pt.Y;

                                double dist = Math.Sqrt(dx * dx + dy * dy);
                                if (dist > 2)
                                {
                                    _autoFillMinDistanceReached = true;
                                }
                            }
                            if (Math.Abs(fdx) > Math.Abs(fdy))
                            {
                                p = excelView.screenPtToLogical(pt.X - 1, autoFillStartPoint.Y - 1);
                            }
                            else
                            {
                                p = excelView.screenPtToLogical(autoFillStartPoint.X - 1, pt.Y - 1);
                            }
                        }
                        else if (_inCellsDragAndDrop)
                        {
                            // The drag feedback is updated before the engine gets the move.
                            DragCells(pt);
                            p = excelView.screenPtToLogical(pt.X, pt.Y);
                        }
                        else
                        {
                            p = excelView.screenPtToLogical(pt.X, pt.Y);
                        }
                        excelView.handleMouseMove(p, KeyboardFlags);
                    }
                    else
                    {
                        HitTestKind ht = excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));
                        bool isLink = false;
                        // Cell hyperlinks keep `isByPasePage` true, while shape and picture links
                        // set it to false for `DisplayHyperlink`.
                        bool isByPasePage = true;
                        switch (ht)
                        {
                            case HitTestKind.htHyperLink:
                                {
                                    isLink = true;
                                    break;
                                }
                            case HitTestKind.htShapeHyperLink:
                            case HitTestKind.htPictureHyperLink:
                            case HitTestKind.htLockedShapeHyperLink:
                                {
                                    isLink = true;
                                    isByPasePage = false;
                                    break;
                                }
                        }

                        DisplayHyperlink(isLink, pt, isByPasePage);
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While a shape is being drawn, moves only resize it in screen coordinates and skip
            // all other mouse handling.
            if (SheetsShapeEditor != null && SheetsShapeEditor.InsertShapeInProgress)
            {
                SheetsShapeEditor.ResizeInsertShape(this.PointToScreen(e.GetPosition(this)));
                return;
            }

            DoMouseMove(e.GetPosition(this), e.LeftButton, e.RightButton);
            base.OnMouseMove(e);

            // The scroller runs only while this view holds the capture, that is, during a drag.
            if (Mouse.Captured == this)
            {
                TimeScroller_MouseMove(this, e);
            }
        }

        #region SelectionType related
        /// <summary>
        /// Returns null when there is no engine view, so `OnQueryCursor` then keeps the default
        /// cursor.
        /// </summary>
        private Cursor CursorFromHitTest(Point pt)
        {
            if (excelView == null)
            {
                return null;
            }
            HitTestKind ht = excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));
            return CursorFromHitTest(ht);
        }

        /// <summary>
        /// Picks the cursor by priority: format painter mode first, then shape insertion (drawing,
        /// then pending), then the hit kind. Header and select-all cursors are mirrored when the
        /// active sheet is right-to-left.
        /// </summary>
        private Cursor CursorFromHitTest(HitTestKind ht)
        {
            if (currentMode == CurrentMode.FormatPainter)
            {
                return ExcelCursors.FormatPainterCursor;
            }

            if (SheetsShapeEditor != null)
            {
                if (SheetsShapeEditor.InsertShapeInProgress)
                {
                    return ExcelCursors.InsertShapeDragCursor;
                }

                if (SheetsShapeEditor.HasShapeToInsert)
                {
                    return ExcelCursors.InsertShapeCursor;
                }
            }     

            switch (ht)
            {
                #region Selection.SelectionType
                case HitTestKind.htNone:
                    {
                        return Cursors.Arrow;
                    }
                case HitTestKind.htPrintAreaTop:
                case HitTestKind.htHPageBreakTop:
                case HitTestKind.htHPageBreakBottom:
                    {
                        return Cursors.SizeNS;
                    }
                case HitTestKind.htPrintAreaLeft:
                case HitTestKind.htVPageBreakLeft:
                case HitTestKind.htVPageBreakRight:
                    {
                        return Cursors.SizeWE;
                    }
                case HitTestKind.htPrintAreaLeftTop:
                case HitTestKind.htPrintAreaRightBottom:
                    {
                        return Cursors.SizeNWSE;
                    }
                case HitTestKind.htPrintAreaLeftBottom:
                case HitTestKind.htPrintAreaRightTop:
                    {
                        return Cursors.SizeNESW;
                    }
                case HitTestKind.htRowSizing:
                    {
                        return ExcelCursors.RowResizeCursor;
                    }
                case HitTestKind.htColSizing:
                    {
                        return ExcelCursors.ColumnResizeCursor;
                    }
                case HitTestKind.htHyperLink:
                    {
                        return ExcelCursors.LinkCursor;
                    }
                case HitTestKind.htColHeader:
                    {
                        return ExcelCursors.ColumnHeaderCursor;
                    }
                case HitTestKind.htButtonColHeaders:
                    {
                        return ExcelCursors.ArrowSelectDown;
                    }
                case HitTestKind.htButtonSelectAll:
                    {
                        if (!ExcelLib.IsActiveSheetRtl)
                        {
                            return ExcelCursors.ArrowSelectRightBottom;
                        }

                        return ExcelCursors.ArrowSelectLeftBottom;
                    }
                case HitTestKind.htRowHeader:
                    {
                        if (!ExcelLib.IsActiveSheetRtl)
                        {
                            return ExcelCursors.RowHeaderCursor;
                        }

                        return ExcelCursors.RowRTLHeaderCursor;
                    }
                case HitTestKind.htButtonRowHeaders:
                    {
                        if (!ExcelLib.IsActiveSheetRtl)
                        {
                            return ExcelCursors.ArrowSelectRight;
                        }

                        return ExcelCursors.ArrowSelectLeft;
                    }
                case HitTestKind.htLeftScroll:
                    {
                        return Cursors.Arrow;
                    }
                case HitTestKind.htRightScroll:
                    {
                        return Cursors.Arrow;
                    }
                case HitTestKind.htShapeHyperLink:
                case HitTestKind.htPictureHyperLink:
                case HitTestKind.htLockedShapeHyperLink:
                    {
                        return ExcelCursors.LinkCursor;
                    }
                case HitTestKind.htShapeMove:
                case HitTestKind.htShapeMoveRotationPoint:
                case HitTestKind.htShapeEditText:
                    {
                        return ExcelCursors.MoveSelectionCursor;
                    }
                case HitTestKind.htCell:
                    {
                        return ExcelCursors.MainCursor;
                    }
                #endregion Selection.SelectionType

                case HitTestKind.htTableCombobox:
                case HitTestKind.htButtonFormula:
                case HitTestKind.htButtonFormulaLastUsed:
                case HitTestKind.htButtonFormulaList:
                    return Cursors.Arrow;

                default:
                    return ExcelCursors.MainCursor;

            }
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);

            // During finger selection or fill-tap mode the query is marked handled without
            // choosing a cursor.
            if (ViewModelsFactory.SelectionViewModel != null && (ViewModelsFactory.SelectionViewModel.SelectionByFinger || ViewModelsFactory.SelectionViewModel.IsInFillTapMode))
            {
                e.Handled = true;
                return;
            }

            if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed)
            {
                // While a button is held, the cursor chosen at press time is kept even as the
                // pointer crosses other regions.
                e.Cursor = currentCursor;
                return;
            }

            Point pt = e.GetPosition(this);
            Cursor csr = CursorFromHitTest(pt);
            if (csr != null)
                e.Cursor = csr;
        }
        #endregion

        /// <summary>
        /// A click inside a threaded comment popup marks its active floating comment as focused.
        /// </summary>
        private void CommentPopupPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            var vm = _commentPopup?.DataContext as SheetsRootThreadedCommentsViewModel;
            if (vm != null)
                vm.ActiveFloatingModel.IsFocused = true;
        }

        /// <summary>
        /// Closes the comment popup when `force` is set or it is a plain comment popup. A threaded
        /// editor is closed only when `hideIfThreaded` is set and its active comment is not being
        /// edited. Closing clears the comment timer and detaches the threaded-comments view model
        /// from its events. It also unhooks the three handlers added to the popup child and forgets
        /// the commented cell.
        /// </summary>
        private void HideCommentPopup(bool force = false, bool hideIfThreaded = true)
        {
            if (_commentPopup != null)
            {
                var vm = ViewModelsFactory.MainModel;
                bool hide;

                hide = force || _commentPopup is CommentPopup;

                if (!hide && hideIfThreaded)
                {
                    hide = _commentPopup is ThreadedCommentEditor &&
                           !((_commentPopup.DataContext as SheetsRootThreadedCommentsViewModel).ActiveFloatingModel.IsEditing());
                }

                if (hide)
                {
                    _commentTimer?.Clear();

                    if (vm?.ThreadedCommentsVM is SheetsThreadedCommentsViewModel coll)
                    {
                        coll.DettachFromEvents();
                    }

                    if (_commentPopup != null)
                    {
                        _commentPopup.Child.PreviewMouseDown -= CommentPopupPreviewMouseDown;
                        _commentPopup.Child.IsKeyboardFocusWithinChanged -= CommentPopupIsKeyboardFocusWithinChanged;
                        _commentPopup.Child.KeyDown -= CommentPopupKeyDown;
                        _commentPopup.IsOpen = false;
                        _commentPopup = null;

                        _addresOfCellWithComment = null;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the hyperlink tooltip and drops the reference so the next hover creates a new
        /// one.
        /// </summary>
        private void HideHyperlinkTooltip()
        {
            if (_hyperlinkToolTip != null)
            {
                _hyperlinkToolTip.IsOpen = false;
                _hyperlinkToolTip = null;
            }
        }
    }
}
