using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ExcelApp;
using ExcelLibInterop;
using MiraLor;
using MiraLor.Commands;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using QuareFen.Wpf.Display;
using Point = System.Windows.Point;
using SelectionChangedEventArgs = Spreadsheet.EventSources.SelectionChangedEventArgs;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The spreadsheet's grid: the engine's view of the active sheet (ExcelLib's BaseView), drawn into this element and
    /// fed with its mouse, touch and keyboard input. This part holds the view's state and the members that the other
    /// parts of the class call; the engine draws and lays out the sheet.
    /// </summary>
    public partial class ExcelView
    {
        // The step of one scroll line, in the engine's logical pixels.
        private const double ScrollLineSize = 20;

        // A press shorter than this, with no move in between, follows the cell's hyperlink.
        private static readonly TimeSpan long_click_span = TimeSpan.FromMilliseconds(500);

        // The move, in pixels, after which a press on the selection's border drags the cells.
        private const double MinDragDistance = 4;

        // The ids of the overlay objects that the view keeps over the grid.
        private const int InputMessageId = 1;
        private const int ValidationListDropDown = 2;
        private const int TableTotalsListDropDown = 3;

        /// <summary>
        /// Why the view is drawn again: the cells, the cells and the selection, a drawing object, or the view's size or
        /// zoom.
        /// </summary>
        public enum RenderReason
        {
            TableChanged,
            TableAndSelectionChanged,
            DrawingObjectChanged,
            WindowSizeChanged
        }

        /// <summary>
        /// Why the scroll bars are updated (the values are flags).
        /// </summary>
        internal enum ScrollBarShowReason
        {
            SheetChanged = 1,
            OffsetChanged = 2,
            ZoomChanged = 4
        }

        private readonly Dictionary<int, FrameworkElement> _overlayObjects = new Dictionary<int, FrameworkElement>();
        private readonly ObservableCollection<string> _sheetNames = new ObservableCollection<string>();
        private readonly ExcelEventsBridge _eventsBridge = new ExcelEventsBridge();
        private readonly ExcelTableViewListener _viewListener = new ExcelTableViewListener();
        private readonly DispatcherTimer _scrollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };

        private TooltipDispatcherTimer _hyperlinkTimer;
        private CommentDispatcherTimer _commentTimer;
        private Popup _hyperlinkToolTip;
        private CellAddress _cellUnderCursor;
        private CellAddress _lastCellUnderCursor;
        private CellAddress _addresOfCellWithComment;
        private int _shapeIdUnderCursor = -1;
        private HitTestKind last_hit_test = HitTestKind.htNone;
        private DateTime time_of_last_mouse_down;
        private bool ignoreHyperlink;
        private bool hyperlinksBlocked;
        private Cursor currentCursor;
        private CurrentMode currentMode = CurrentMode.None;
        private Point _lastMouseEventPoint;
        private MouseButtonState _lastMouseEvent_LeftButton;

        private bool inAutoFill;
        private Point autoFillStartPoint;
        private Point _autoFillStartMousePoint;
        private bool _autoFillMinDistanceReached;
        private bool _autoFillModesInitialized;
        private AutoFillModes _autoFillModes;

        private bool _inCellsDragAndDrop;
        private bool _minDDDistanceReached;
        private bool _cellsDragMenuOpen;
        private Point _dragStartPoint;
        private DraggingType _currentDraggingType;

        private bool _scrollTimerBlocked;
        private Point _scrollPoint;

        // The engine's drawing of the view, at the screen's pixels.
        private WriteableBitmap _sheetImage;

        private ICommand __autoFillCommand;
        private ICommand __dragCellsCommand;

        /// <summary>The fill handle's menu (AutofillContextMenu) runs its choices through it: a FillOptions number.</summary>
        public ICommand AutoFillCommand => __autoFillCommand ??= ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(DoApplyAutoFill, CanApplyAutoFill));

        /// <summary>The cells drag's menu (DragCellsContextMenu) runs its choices through it: a DropSelectionType number, -1 to cancel.</summary>
        public ICommand DragCellsCommand => __dragCellsCommand ??= ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(DoDragCells, CanDragCells));

        internal bool NeedToUpdateOverlayObjectsPositions { get; set; }

        /// <summary>
        /// The canvas over the grid that holds the overlay objects (drop-down lists, input messages).
        /// </summary>
        internal ExcelViewOverlay Overlay { get; } = new ExcelViewOverlay();

        /// <summary>
        /// The shape editor of the selected drawing object, when one is shown over the grid.
        /// </summary>
        internal ExcelShapeEditor SheetsShapeEditor => ViewModelsFactory.SelectionViewModel?.ExcelShapeEditor;

        public ExcelView()
        {
            Focusable = true;
            ClipToBounds = true;
            enterKeyDirection = new EnterKeyDirectionSetting { Key = KeyDirection.Down };
            AddVisualChild(Overlay);

            _scrollTimer.Tick += ScrollTimer_Tick;
            AttachToEventsBridge(_eventsBridge);
            AttachToBaseViewListener(_viewListener);
            ExcelLib.SetEventsSubscriber(_eventsBridge);
            excelView = new BaseView(_viewListener);
            // The engine's base view is this one from its making, as its events subscriber is: ExcelShapeEditor, made with
            // the window before any sheet view, reads it on a workbook's first events, ahead of this view's handlers.
            ExcelLib.baseView = excelView;

            GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
            GlobalControlEvents.MainViewShouldTakeFocus += GlobalControlEvents_MainViewShouldTakeFocus;
            GlobalControlEvents.MainViewForbidTakingFocusOnSheetChange += GlobalControlEvents_MainViewForbidTakingFocusOnSheetChange;
            GlobalControlEvents.MainViewNeedsRedraw += OnMainViewNeedsRedraw;
            GlobalControlEvents.ActiveCellCommentChanged += GlobalControlEvents_ActiveCellCommentChanged;
            GlobalControlEvents.HideCommentPopupsRequested += OnHideCommentPopupsRequested;
            GlobalControlEvents.ReeditCommentRequested += OnReeditCommentRequested;
            GlobalControlEvents.ActiveSheetChanged += OnActiveSheetChanged;
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.BrowseForArgStarting += OnBrowseForArgStarting;
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.CancelModeRequested += CancelModeRequested;
            GlobalControlEvents.EnterModeRequested += EnterModeRequested;
            GlobalControlEvents.AutoFillStarted += OnAutoFillStarted;
            GlobalControlEvents.CellsDragAndDropStarted += OnCellsDragAndDropStarted;
            ViewModelsFactory.ZoomViewModel.PropertyChanged += Zoom_Changed;
            ContextPopupService.AddContextPopupOpeningHandler(this, FrameworkElement_ContextPopupOpening);
            // EditCell_Executed acts on what lies under the pointer and leaves a plain cell to the window's binding
            // (the dispatcher's DoEditCell); a CommandBinding here would mark every EditCell handled.
            CommandManager.AddPreviewExecutedHandler(this, (sender, e) =>
            {
                if (e.Command == ExcelCommands.EditCell)
                {
                    EditCell_Executed(sender, e);
                }
            });
            InitInputBindings();
        }

        private KeyboardFlags KeyboardFlags
        {
            get
            {
                KeyboardFlags flags = KeyboardFlags.None;
                if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                {
                    flags |= KeyboardFlags.Shift;
                }
                if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                {
                    flags |= KeyboardFlags.Control;
                }
                if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                {
                    flags |= KeyboardFlags.Alt;
                }
                return flags;
            }
        }

        #region Rendering
        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => Overlay;

        protected override Size ArrangeOverride(Size finalSize)
        {
            Overlay.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            excelView?.SetViewSize(sizeInfo.NewSize);
            UpdateDisplay(RenderReason.WindowSizeChanged);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The engine's drawing stands over this background, which lets the element take mouse input everywhere.
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            if (_sheetImage != null)
            {
                drawingContext.DrawImage(_sheetImage, new Rect(0, 0, _sheetImage.Width, _sheetImage.Height));
            }
        }

        /// <summary>
        /// The engine's sheet view draws the visible part of the active sheet (cells, headings, selection, drawing objects)
        /// into the view's bitmap, at the screen's pixels.
        /// </summary>
        private void DrawSheet()
        {
            if (excelView == null || ActualWidth < 1 || ActualHeight < 1)
            {
                return;
            }
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            int width = (int)Math.Ceiling(ActualWidth * dpi.DpiScaleX);
            int height = (int)Math.Ceiling(ActualHeight * dpi.DpiScaleY);
            if (_sheetImage == null || _sheetImage.PixelWidth != width || _sheetImage.PixelHeight != height)
            {
                _sheetImage = new WriteableBitmap(width, height, dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32, null);
            }
            _sheetImage.Lock();
            try
            {
                if (excelView.Draw(_sheetImage.BackBuffer, width, height, _sheetImage.BackBufferStride, dpi.DpiScaleX))
                {
                    _sheetImage.AddDirtyRect(new Int32Rect(0, 0, width, height));
                }
            }
            finally
            {
                _sheetImage.Unlock();
            }
        }

        internal void UpdateDisplay(RenderReason reason)
        {
            if (reason != RenderReason.TableChanged)
            {
                UpdateScrollBars(ScrollBarShowReason.OffsetChanged);
                NeedToUpdateOverlayObjectsPositions = true;
            }
            DoRender(forceRedraw: reason == RenderReason.WindowSizeChanged);
        }

        /// <summary>
        /// Draws again only when the given sheet is the active one.
        /// </summary>
        internal void UpdateDisplay(int sheet, RenderReason reason)
        {
            if (sheet == ExcelLib.ActiveSheet)
            {
                UpdateDisplay(reason);
            }
        }

        private void DoRender(bool forceRedraw = false)
        {
            if (NeedToUpdateOverlayObjectsPositions || forceRedraw)
            {
                UpdateOverlayObjectsPositions();
            }
            DrawSheet();
            InvalidateVisual();
        }

        private void UpdateScrollBars(ScrollBarShowReason reason)
        {
            UpdateScrollBars((int)reason, false);
        }

        private void UpdateScrollBars(int reason, bool force)
        {
            if (excelView != null && (force || reason != 0))
            {
                ScrollOwner?.InvalidateScrollInfo();
            }
        }
        #endregion Rendering

        #region Overlay objects
        private FrameworkElement GetOverlayObjectWithId(int id)
        {
            _overlayObjects.TryGetValue(id, out FrameworkElement element);
            return element;
        }

        /// <summary>
        /// Puts an object over the grid under the given id, removing the one that stood there; null only removes it.
        /// </summary>
        private void SetOverlayObjectWithId(int id, FrameworkElement element)
        {
            FrameworkElement old = GetOverlayObjectWithId(id);
            if (old == element)
            {
                return;
            }
            if (old != null)
            {
                Overlay.GraphicsCanvas.Children.Remove(old);
                if (old is ToolTip tooltip)
                {
                    tooltip.IsOpen = false;
                }
                _overlayObjects.Remove(id);
            }
            if (element != null)
            {
                _overlayObjects[id] = element;
            }
        }

        /// <summary>
        /// Moves an overlay object to its range's place in the view, on the side it is anchored to.
        /// </summary>
        private void UpdateOverlayObjectPosition(int id)
        {
            if (excelView == null || !(GetOverlayObjectWithId(id) is IGridAnchoredObject anchored) || anchored.Range?.ActiveCell == null)
            {
                return;
            }
            Rect box = excelView.CellBoundingBox(anchored.Range.ActiveCell, true);
            if (box.IsEmpty)
            {
                return;
            }
            Point anchor;
            switch (anchored.Side)
            {
                case AnchorSide.BottomCenter:
                    anchor = new Point(box.Left + box.Width / 2, box.Bottom);
                    break;
                case AnchorSide.OutsideLeftOrRight:
                    anchor = new Point(box.Right, box.Top);
                    break;
                default:
                    anchor = box.BottomRight;
                    break;
            }
            if (anchored.SizeToRange)
            {
                int width = (int)box.Width, height = (int)box.Height;
                anchored.SetCalculatedSize(ref width, ref height);
            }
            anchored.SetCalculatedAnchorPoint(new Point(anchor.X + anchored.NonScaledOffset.X, anchor.Y + anchored.NonScaledOffset.Y));
            if (anchored is ToolTip tooltip && IsVisible)
            {
                tooltip.IsOpen = true;
            }
        }

        private void UpdateOverlayObjectsPositions()
        {
            NeedToUpdateOverlayObjectsPositions = false;
            foreach (int id in new List<int>(_overlayObjects.Keys))
            {
                UpdateOverlayObjectPosition(id);
            }
        }
        #endregion Overlay objects

        /// <summary>
        /// What lies under a point of the view (the shape editor over the view asks on a right click).
        /// </summary>
        public HitTestKind hitTest(Point pt)
        {
            return excelView?.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y)) ?? HitTestKind.htNone;
        }

        #region Mode, focus and popups
        private void CancelModeRequested(object sender, ModeEventArgs args)
        {
            if (currentMode == args.mode)
            {
                currentMode = CurrentMode.None;
            }
        }

        private void EnterModeRequested(object sender, ModeEventArgs args)
        {
            currentMode = args.mode;
        }

        private bool IsEditingComment()
        {
            return (_commentPopup as ThreadedCommentEditor)?.IsEditing ?? false;
        }

        private void SetCommentEditor(ThreadedCommentEditor editor)
        {
            _commentPopup = editor;
        }

        private void HidePopups(bool force)
        {
            HideHyperlinkTooltip();
            _hyperlinkTimer?.Stop();
            HideCommentPopup(force, true);
        }

        /// <summary>
        /// Mouse events that WPF promotes from touch carry a stylus device.
        /// </summary>
        private static bool IsConvertedFromTouchEvent(MouseEventArgs e)
        {
            return e.StylusDevice != null;
        }

        /// <summary>
        /// The context menu and its additional part that suit what the selection is on (a drawing object, a header,
        /// or cells).
        /// </summary>
        private Tuple<string, string> ContextControlsFromHtk(HitTestKind htk)
        {
            switch (htk)
            {
                case HitTestKind.htkChart:
                    return new Tuple<string, string>("ChartContextMenu", "ChartContextMenuAdditionalPart");
                case HitTestKind.htkShapeText:
                case HitTestKind.htkDrawing:
                case HitTestKind.htShapeMove:
                case HitTestKind.htShapeMoveRotationPoint:
                case HitTestKind.htShapeEditText:
                    return new Tuple<string, string>("ShapeContextMenu", "ShapeContextMenuAdditionalPart");
                case HitTestKind.htColHeader:
                    return new Tuple<string, string>("ColumnHeaderContextMenu", "CellsContextMenuAdditionalPart");
                case HitTestKind.htRowHeader:
                    return new Tuple<string, string>("RowHeaderContextMenu", "CellsContextMenuAdditionalPart");
                default:
                    return new Tuple<string, string>("CellsContextMenu", "CellsContextMenuAdditionalPart");
            }
        }

        /// <summary>
        /// Releases what the view holds: its handlers on the global events, its timers, popups and overlays.
        /// </summary>
        private void Shutdown(object arg)
        {
            _scrollTimer.Stop();
            HidePopups(true);
            DetachFromEventsBridge(_eventsBridge);
            DetachFromBaseViewListener(_viewListener);
            GlobalControlEvents.SelectionDidChange -= GlobalControlEvents_SelectionDidChange;
            GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
            GlobalControlEvents.MainViewShouldTakeFocus -= GlobalControlEvents_MainViewShouldTakeFocus;
            GlobalControlEvents.MainViewForbidTakingFocusOnSheetChange -= GlobalControlEvents_MainViewForbidTakingFocusOnSheetChange;
            GlobalControlEvents.MainViewNeedsRedraw -= OnMainViewNeedsRedraw;
            GlobalControlEvents.ActiveCellCommentChanged -= GlobalControlEvents_ActiveCellCommentChanged;
            GlobalControlEvents.HideCommentPopupsRequested -= OnHideCommentPopupsRequested;
            GlobalControlEvents.ReeditCommentRequested -= OnReeditCommentRequested;
            GlobalControlEvents.ActiveSheetChanged -= OnActiveSheetChanged;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
            GlobalControlEvents.BrowseForArgStarting -= OnBrowseForArgStarting;
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.CancelModeRequested -= CancelModeRequested;
            GlobalControlEvents.EnterModeRequested -= EnterModeRequested;
            GlobalControlEvents.AutoFillStarted -= OnAutoFillStarted;
            GlobalControlEvents.CellsDragAndDropStarted -= OnCellsDragAndDropStarted;
            if (ViewModelsFactory.ZoomViewModel != null)
            {
                ViewModelsFactory.ZoomViewModel.PropertyChanged -= Zoom_Changed;
            }
            foreach (int id in new List<int>(_overlayObjects.Keys))
            {
                SetOverlayObjectWithId(id, null);
            }
        }

        private void AsyncTaskFinished()
        {
            _Busy = false;
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
        }

        private void UpdateErrorCheckSmartTag()
        {
            GlobalControlEvents.OnErrorCheckShown(this, EventArgs.Empty);
        }

        private void UpdateErrorCheckSmartTagLater()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(UpdateErrorCheckSmartTag));
        }
        #endregion Mode, focus and popups

        #region Engine view listener
        private void BaseViewListener_SelectionWillChange(object sender, EventArgs args)
        {
            GlobalControlEvents.OnSelectionBeginsToChange(this, new SelectionWillChangeEventArgs());
        }

        private void BaseViewListener_SelectionDidChange(object sender, BooleanEventArgs args)
        {
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, args.Value));
        }

        private void BaseViewListener_SelectionUpdated(object sender, BooleanEventArgs args)
        {
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(false, args.Value));
        }

        private void BaseViewListener_ScrollOffsetChanged(object sender, PointEventArgs args)
        {
            NeedToUpdateOverlayObjectsPositions = true;
            UpdateScrollBars(ScrollBarShowReason.OffsetChanged);
            UpdateCommentPosition();
            DoRender();
        }

        private void BaseViewListener_ContextControlsRequested(object sender, ContextControlsEventArgs args)
        {
            Tuple<string, string> ctrls = ContextControlsFromHtk(args.htk);
            if (Application.Current.Resources[ctrls.Item1] is TwoPartContextMenu menu)
            {
                menu.AdditionalPart = Application.Current.Resources[ctrls.Item2] as FrameworkElement;
                ContextPopupService.SetContextMenu(this, menu);
                ContextPopupService.ShowPopup(this, new ContextPopupEventArgs(args.pos.X, args.pos.Y));
            }
        }
        #endregion Engine view listener

        #region Navigation
        /// <summary>
        /// Moves or extends the selection (Shift held) in the given direction, then keeps it in view.
        /// </summary>
        private void MoveSelection(SelectionMoveDirection direction, object sender, ExecutedRoutedEventArgs e)
        {
            if (excelView == null || Busy)
            {
                return;
            }
            excelView.moveSelection((int)direction, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            excelView.makeSelectionVisible();
            e.Handled = true;
        }

        /// <summary>
        /// Moves the active cell inside the selection, or with the selection when it is a single cell.
        /// </summary>
        private void MoveActiveCell(SelectionMoveDirection direction, object sender, ExecutedRoutedEventArgs e)
        {
            if (excelView == null || Busy)
            {
                return;
            }
            excelView.moveActiveCell((int)direction);
            excelView.makeSelectionVisible();
            e.Handled = true;
        }

        private void GotoSelectedCell(object sender, ExecutedRoutedEventArgs e)
        {
            excelView?.centerActiveCell();
            e.Handled = true;
        }

        private void OpenDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            OpenDropDown();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the drop-down over the active cell: its validation list, or the table total's function list.
        /// </summary>
        internal void OpenDropDown()
        {
            IGridAnchoredObject dropDown = (GetOverlayObjectWithId(ValidationListDropDown) ?? GetOverlayObjectWithId(TableTotalsListDropDown)) as IGridAnchoredObject;
            dropDown?.Open();
        }

        private void CanReapplyFilter(object sender, CanExecuteRoutedEventArgs e)
        {
            CommonCanExecute(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = ExcelLib.CanReapplyFilter();
            }
        }

        private void ReapplyFilter(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.ReapplyFilter();
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
        }
        #endregion Navigation

        #region Auto fill and cells drag and drop
        /// <summary>
        /// Ends an auto fill: applies it with the engine's default fill, or cancels it.
        /// </summary>
        private void StopAutoFill(bool apply)
        {
            if (!inAutoFill)
            {
                return;
            }
            inAutoFill = false;
            _autoFillMinDistanceReached = false;
            ClearGestureMenuDataContext("AutofillContextMenu");
            ContextPopupService.ContextPopupClosed -= ContextPopupService_ContextPopupClosed;
            ExcelLib.EndAutoFill(apply);
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
        }

        /// <summary>
        /// Ends an auto fill with the fill option chosen in the fill menu.
        /// </summary>
        private void StopAutoFill(FillOptions fillOption, bool apply)
        {
            if (!inAutoFill)
            {
                return;
            }
            if (apply)
            {
                ExcelLib.AutoFill(fillOption);
            }
            StopAutoFill(false);
        }

        private void StopCellsDragAndDrop(bool drop)
        {
            StopCellsDragAndDrop(drop, default(DropSelectionType));
        }

        /// <summary>
        /// Ends a drag of the selected cells: drops them at the cell under the cursor the way the drop type says, or
        /// cancels.
        /// </summary>
        private void StopCellsDragAndDrop(bool drop, DropSelectionType dropType)
        {
            if (!_inCellsDragAndDrop)
            {
                return;
            }
            CellAddress dropPoint = CalcDropPoint(_currentDraggingType, _lastCellUnderCursor);
            _inCellsDragAndDrop = false;
            _minDDDistanceReached = false;
            _cellsDragMenuOpen = false;
            ClearGestureMenuDataContext("DragCellsContextMenu");
            ContextPopupService.ContextPopupClosed -= ContextPopupService_ContextDragAndDropPopupClosed;
            if (drop && dropPoint != null && ExcelLib.CanDropSelection(dropPoint, dropType))
            {
                ExcelLib.DropSelection(dropPoint, dropType);
            }
            GlobalControlEvents.OnCellsDragAndDropEnded(this, new CellsDragAndDropEventArgs { Commit = drop, Type = dropType, dropCell = dropPoint });
            UpdateDisplay(RenderReason.TableAndSelectionChanged);
        }

        /// <summary>
        /// Follows a drag of the selected cells: the cell under the cursor becomes the drop target, once the pointer
        /// has moved far enough from the press.
        /// </summary>
        private void DragCells(Point pt)
        {
            if (!_minDDDistanceReached && (Math.Abs(pt.X - _dragStartPoint.X) > MinDragDistance || Math.Abs(pt.Y - _dragStartPoint.Y) > MinDragDistance))
            {
                _minDDDistanceReached = true;
            }
            CellAddress cell = ValidCellFromPoint(pt);
            if (cell == null)
            {
                return;
            }
            _currentDraggingType = CalcDraggingType(cell, pt);
            _lastCellUnderCursor = cell;
            CellAddress dropPoint = CalcDropPoint(_currentDraggingType, cell);
            if (dropPoint != null)
            {
                GlobalControlEvents.OnCellsDragAndDropPositionChanged(this, new RectEventArgs { Rect = excelView.CellBoundingBox(dropPoint) });
            }
        }

        /// <summary>
        /// The cell under a point of the view, or null when the point lies outside the cells.
        /// </summary>
        private CellAddress ValidCellFromPoint(Point pt)
        {
            if (excelView == null || pt.X < 0 || pt.Y < 0 || pt.X > ActualWidth || pt.Y > ActualHeight)
            {
                return null;
            }
            CellAddress cell = excelView.CellFromPoint(pt.X, pt.Y);
            return cell.Row < 0 || cell.Col < 0 ? null : cell;
        }

        /// <summary>
        /// Dragged cells land over a range; with Shift held they are inserted between the columns or the rows, at the
        /// border of the cell under the pointer that lies nearest.
        /// </summary>
        private DraggingType CalcDraggingType(CellAddress cell, Point pt)
        {
            if (cell == null || excelView == null)
            {
                return DraggingType.None;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                return DraggingType.Range;
            }
            Rect box = excelView.CellBoundingBox(cell);
            double toVertical = Math.Min(Math.Abs(pt.X - box.Left), Math.Abs(box.Right - pt.X));
            double toHorizontal = Math.Min(Math.Abs(pt.Y - box.Top), Math.Abs(box.Bottom - pt.Y));
            return toVertical < toHorizontal ? DraggingType.Vertical : DraggingType.Horizontal;
        }

        /// <summary>
        /// The cell where the dragged cells go: the cell under the cursor, shifted by where in the selection the drag
        /// started.
        /// </summary>
        private CellAddress CalcDropPoint(DraggingType draggingType, CellAddress cellUnderCursor)
        {
            if (cellUnderCursor == null || _dragStartCell == null)
            {
                return null;
            }
            CellAddress topLeft = ExcelLib.ActiveRange?.ActiveCell;
            if (topLeft == null)
            {
                return null;
            }
            return new CellAddress(Math.Max(0, cellUnderCursor.Row - (_dragStartCell.Row - topLeft.Row)), Math.Max(0, cellUnderCursor.Col - (_dragStartCell.Col - topLeft.Col)));
        }

        private CellAddress _dragStartCell;

        /// <summary>
        /// The engine began an auto fill from the fill handle at the last press.
        /// </summary>
        private void OnAutoFillStarted(object sender, EventArgs e)
        {
            inAutoFill = true;
            _autoFillMinDistanceReached = false;
            _autoFillModesInitialized = false;
            autoFillStartPoint = _lastMouseEventPoint;
            _autoFillStartMousePoint = Mouse.GetPosition(this);
        }

        /// <summary>
        /// The engine began a drag of the selected cells from their border at the last press.
        /// </summary>
        private void OnCellsDragAndDropStarted(object sender, EventArgs e)
        {
            _inCellsDragAndDrop = true;
            _minDDDistanceReached = false;
            _cellsDragMenuOpen = false;
            _dragStartPoint = _lastMouseEventPoint;
            _dragStartCell = ValidCellFromPoint(_lastMouseEventPoint);
            _lastCellUnderCursor = _dragStartCell;
        }
        #endregion Auto fill and cells drag and drop

        #region Filter popups
        /// <summary>
        /// Opens the filter of a pivot table's row or column field under the active cell's box, as the page filter's
        /// popup opens.
        /// </summary>
        private void OpenPivotFieldFilterPopup(FiltersUIRequestedEventArgs args)
        {
            BlockScrollTimer();

            // The filter offers the fields of the area that holds its field: the side bar's areas are read from the
            // selected pivot table first, unless it holds edits not yet applied.
            var pivotFields = ViewModelsFactory.PivotTableSideBarViewModel.PivotFields;
            if (!pivotFields.DeferUpdates)
            {
                pivotFields.UpdateFromModel(ExcelLib.GetSelectedPivotBuildData());
            }
            var fieldFilter = new PivotFieldFilterViewModel(args.cell);
            ViewModelsFactory.MainModel.PivotFieldFilterViewModel = fieldFilter;
            var filterCell = ExcelLibInterface.ActiveCellBoundingBox;
            if (filterCell != Rect.Empty)
            {
                var popupWindow = new PivotFieldFilterPopupWindow()
                {
                    DataContext = fieldFilter
                };
                var popupOrigin = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(PointToScreen(new Point(0, 0)));
                popupWindow.Left = popupOrigin.X + filterCell.X + filterCell.Width - 20;
                popupWindow.Top = popupOrigin.Y + filterCell.Y + filterCell.Height;

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    popupWindow.Show();
                }));
            }
        }
        #endregion Filter popups

        #region Scrolling while dragging
        private void BlockScrollTimer()
        {
            _scrollTimerBlocked = true;
            StopTimer();
        }

        private void UnBlockScrollTimer()
        {
            _scrollTimerBlocked = false;
        }

        /// <summary>
        /// Remembers the point of a drag, so that the timer scrolls the view while the point lies outside it.
        /// </summary>
        internal void PrepareForScrolling(Point point)
        {
            _scrollPoint = point;
            if (!_scrollTimerBlocked && !_scrollTimer.IsEnabled)
            {
                _scrollTimer.Start();
            }
        }

        private void StopTimer()
        {
            _scrollTimer.Stop();
        }

        internal void TimeScroller_MouseMove(object sender, MouseEventArgs e)
        {
            PrepareForScrolling(e.GetPosition(this));
        }

        private void TimeScroller_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            StopTimer();
        }

        /// <summary>
        /// Scrolls the view a line towards a drag point that lies outside it, and feeds the point to the drag again.
        /// </summary>
        private void ScrollTimer_Tick(object sender, EventArgs e)
        {
            if (_scrollTimerBlocked || excelView == null || (Mouse.Captured != this && _lastMouseEvent_LeftButton != MouseButtonState.Pressed))
            {
                StopTimer();
                return;
            }
            double dx = _scrollPoint.X < 0 ? -ScrollLineSize : _scrollPoint.X > ActualWidth ? ScrollLineSize : 0;
            double dy = _scrollPoint.Y < 0 ? -ScrollLineSize : _scrollPoint.Y > ActualHeight ? ScrollLineSize : 0;
            if (dx == 0 && dy == 0)
            {
                return;
            }
            ScrollTo(HorizontalOffset + dx, VerticalOffset + dy);
            DoMouseMove(_scrollPoint, MouseButtonState.Pressed, MouseButtonState.Released, Mouse.Captured != this);
        }
        #endregion Scrolling while dragging

        #region IScrollInfo
        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public ScrollViewer ScrollOwner { get; set; }

        public double ExtentWidth => excelView?.getSheetExtent().Width ?? 0;

        public double ExtentHeight => excelView?.getSheetExtent().Height ?? 0;

        public double ViewportWidth => ActualWidth;

        public double ViewportHeight => ActualHeight;

        public double HorizontalOffset => excelView?.getScrollOffset().X ?? 0;

        public double VerticalOffset => excelView?.getScrollOffset().Y ?? 0;

        public void LineUp() => SetVerticalOffset(VerticalOffset - ScrollLineSize);

        public void LineDown() => SetVerticalOffset(VerticalOffset + ScrollLineSize);

        public void LineLeft() => SetHorizontalOffset(HorizontalOffset - ScrollLineSize);

        public void LineRight() => SetHorizontalOffset(HorizontalOffset + ScrollLineSize);

        public void PageUp() => SetVerticalOffset(VerticalOffset - ViewportHeight);

        public void PageDown() => SetVerticalOffset(VerticalOffset + ViewportHeight);

        public void PageLeft() => SetHorizontalOffset(HorizontalOffset - ViewportWidth);

        public void PageRight() => SetHorizontalOffset(HorizontalOffset + ViewportWidth);

        public void MouseWheelUp() => SetVerticalOffset(VerticalOffset - SystemParameters.WheelScrollLines * ScrollLineSize);

        public void MouseWheelDown() => SetVerticalOffset(VerticalOffset + SystemParameters.WheelScrollLines * ScrollLineSize);

        public void MouseWheelLeft() => LineLeft();

        public void MouseWheelRight() => LineRight();

        public void SetHorizontalOffset(double offset) => ScrollTo(offset, VerticalOffset);

        public void SetVerticalOffset(double offset) => ScrollTo(HorizontalOffset, offset);

        public Rect MakeVisible(Visual visual, Rect rectangle) => rectangle;

        private void ScrollTo(double x, double y)
        {
            if (excelView == null)
            {
                return;
            }

            excelView.setScrollOffset(new ExcelLibInterop.Point((int)Math.Max(0, x), (int)Math.Max(0, y)));
            ScrollOwner?.InvalidateScrollInfo();
            UpdateDisplay(RenderReason.TableChanged);
        }
        #endregion IScrollInfo
    }
}
