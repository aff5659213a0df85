using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TextEditing;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using MiraLor.Utils;
using Spreadsheet.ViewModels;
using DocumentLibrary;
using MiraLor.ResourceManagement;
using ExcelApp;
using Spreadsheet.Views;
using Point = System.Windows.Point;
using ChartPreviewEventArgs = Spreadsheet.EventSources.ChartPreviewEventArgs;

namespace Spreadsheet {
    /// <summary>
    /// Interaction logic for the Excel shape editor. This is an overlay "control" put on top of the
    /// Excel view to handle selecting and editing text and shapes. In essence it captures all mouse
    /// and keyboard events so that the Excel view, an DShapes object itself, doesn't.
    /// </summary>
    public class ExcelShapeEditor : ShapeEditor, ShapeSelection.IPositionListener {
        /// <summary>
        /// This is the ratio between points and WPF device-independent units: 72 points equal 96
        /// units, so 1 point is 4/3 unit.
        /// </summary>
        public readonly static double PPT_TO_WPF = 4.0 / 3.0;

        /// <summary>
        /// While any of these keys is held, a key press on a selected shape does not start text
        /// editing.
        /// </summary>
        private static readonly Key[] _ignoredKeys = { Key.Left, Key.Right, Key.Up, Key.Down,
            Key.LeftShift, Key.RightShift, Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl};

        /// <summary>
        /// The id of the hyperlink shape the mouse went down on (while it is down).
        /// </summary>
        private System.Nullable<UInt32> _clickOnHiperlinkShapeId = null;

        /// <summary>
        /// True once a shape has been selected, enabling redraws of the selection.
        /// </summary>
        private bool _working = false;

        /// <summary>
        /// The transform between the model managed coordinates and the Excel coordinates.
        /// </summary>
        private TransformGroup _excelTransormation;

        /// <summary>
        /// To save text edit state on module switch or drag and drop.
        /// </summary>
        private bool _textEditInProgress = false;

        /// <summary>
        /// True when changing the selection based on the model and not on user interface actions.
        /// </summary>
        private bool _changingInternal = false;

        public ExcelView ExcelView { get; set; }

        public static readonly DependencyProperty RenderSelectedProperty =
                    DependencyProperty.Register("RenderSelected", typeof(Boolean), typeof(ExcelShapeEditor), new FrameworkPropertyMetadata(true));


        public Boolean RenderSelected {
            get { return (Boolean)GetValue(RenderSelectedProperty); }
            set { SetValue(RenderSelectedProperty, value); }
        }


        /// <summary>
        /// Captures the mouse on the sender if it is a UI element.
        /// </summary>
        /// <param name="sender"></param>
        private void doCaptureMouse(object sender) {
            UIElement elem = sender as UIElement;
            if (elem != null) {
                elem.CaptureMouse();
            }
        }

        /// <summary>
        /// Check if the mouse is captured by the release capture sender, and if so it will release it
        /// </summary>
        /// <param name="sender"></param>
        private void doReleaseCapture(object sender) {
            UIElement elem = sender as UIElement;
            // Capture is released only when this element holds it, so capture taken by another
            // element is left alone.
            if (Mouse.Captured == elem && elem != null) {
                elem.ReleaseMouseCapture();
            }
        }


        /// <summary>
        /// Values set/get from here are cached until editor loses & regains focus!
        /// </summary>
        private int _sizeProperties = -1;

        public ExcelShapeEditor() {
            Background = Brushes.Transparent;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;

            MouseLeftButtonDown += OnMouseDown;
            MouseRightButtonDown += OnMouseDown;
            MouseMove += OnMouseMove;
            MouseLeftButtonUp += OnLeftMouseUp;
            KeyUp += OnEditorKey;
            KeyDown += OnEditorKeyDown;
            IsVisibleChanged += OnVisibleChanged;

            _excelTransormation = new TransformGroup();

            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.ActiveSheetChanged += OnActiveSheetChanged;
            GlobalControlEvents.ZoomChanged += SetDocumentViewPort;
            GlobalControlEvents.ActiveSheetRtlChanged += SetDocumentViewPort;
            GlobalControlEvents.ObjectSelected += OnObjectSelected;
            GlobalControlEvents.ObjectRemoved += OnObjectRemoved;
            GlobalControlEvents.SelectedObjectNeedsRedraw += OnSelectedObjectNeedsRedraw;
            GlobalControlEvents.WindowIsClosing += OnWindowIsClosing;
            GlobalControlEvents.StartSaveFile += OnStartSaveFile;
            GlobalControlEvents.ChartPreviewRequested += OnChartPreviewRequested;

            GlobalControlEvents.ChartPreviewCanceled += ChartPreviewCanceled;
            GlobalControlEvents.DocumentClosed += OnDocumentClosed;
            GlobalControlEvents.ShapeEditorCancelEditing += OnShapeEditorCancelEditing;

            // The editor registers itself with the selection view model when it is constructed, so
            // the last editor created is the one used.
            ViewModelsFactory.SelectionViewModel.ExcelShapeEditor = this;

            AddEditTextCommandBinding(ApplicationCommands.Cut,
                                (s, e) => ((ExcelShapeEditorViewModel)EditorViewModel).DoCut(s, e),
                                (s, e) => { e.CanExecute = (((ExcelShapeEditorViewModel)this.EditorViewModel)?.CanCut == true);
                                });

            AddTextCommandBinding(ApplicationCommands.Copy,
                                (s, e) => ((ExcelShapeEditorViewModel)EditorViewModel).DoCopy(s, e),
                                (s, e) => { e.CanExecute = (((ExcelShapeEditorViewModel)this.EditorViewModel)?.CanCopy == true);
                                });

            AddEditTextCommandBinding(ApplicationCommands.Paste,
                                (s, e) => ((ExcelShapeEditorViewModel)EditorViewModel).DoPaste(s, e),
                                (s, e) => { e.CanExecute = (((ExcelShapeEditorViewModel)this.EditorViewModel)?.CanPaste == true);
                                });

            // Delete and Backspace on selected objects (OnEditorKey) remove them; the edited text takes its own keys. With
            // nothing left selected, listeners are told with -1, as after Escape.
            CommandBindings.Add(new MiraLor.Commands.EditCommandBinding(EditingCommands.Delete,
                                (s, e) => {
                                    ((ExcelShapeEditorViewModel)EditorViewModel).DeleteSelectedShapes();
                                    if (!EditorViewModel.HasSelectedShape)
                                        GlobalControlEvents.OnObjectSelected(this, -1);
                                },
                                (s, e) => e.CanExecute = EditorViewModel?.HasSelectedShape == true && !EditorViewModel.IsEditingText));

            InputBindings.Add(new KeyBinding(OfficeCommandsBase.DuplicateShape, Key.D, ModifierKeys.Control));
        }


        private int sizeProperties() {
            // -1 means "not yet read". With no selection the cache stays -1. All bits of -1 are
            // set, so every ...Enabled property then reports false and the tri-state getters
            // return the matching value.
            if (_sizeProperties < 0) {
                if (Selections.Count > 0) {
                    _sizeProperties = ExcelLib.GetSelectedShapesSizeProps();
                }
            }
            return _sizeProperties;
        }

        public bool AnchorCellsEnabled {
            get { return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnDisable) == 0; }
        }

        public Boolean? Anchor2Cells {
            get {
                // With none of the anchor bits set, all three anchor options report null
                // (indeterminate).
                return ((sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnAll) == 0)
                    ? (bool?)null : ((sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnTwoCell) != 0);
            }
            set {
                // Only a true value applies the setting, because unchecking a radio option sends
                // false or null. Updates made while the selection is being synced from the model
                // are ignored.
                if (Boolean.TrueString.Equals(value?.ToString()) && !_changingInternal) {
                    ExcelLib.SetSelectedShapesAncors((int)ExcelLib.ShapeMoveResize.ShapeMoveAndSize);
                    // This clears the cache so the next getter reads the new anchoring from the
                    // library instead of the stale bits.
                    _sizeProperties = -1;
                    ViewModelsFactory.SelectionViewModel.UpdatePropertiesOnObjectSelected();
                }
            }
        }

        public Boolean? Anchor1Cells {
            get {
                return ((sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnAll) == 0)
                    ? (bool?)null : ((sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnAbsolute) != 0);
            }
            set {
                if (Boolean.TrueString.Equals(value?.ToString()) && !_changingInternal) {
                    ExcelLib.SetSelectedShapesAncors((int)ExcelLib.ShapeMoveResize.ShapeResizeWithCell);
                    _sizeProperties = -1;
                    ViewModelsFactory.SelectionViewModel.UpdatePropertiesOnObjectSelected();
                }
            }
        }

        public Boolean? Anchor0Cells {
            get {
                return ((sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnAll) == 0)
                    ? (bool?)null : ((sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnConstant) != 0);
            }
            set {
                if (Boolean.TrueString.Equals(value?.ToString()) && !_changingInternal) {
                    ExcelLib.SetSelectedShapesAncors((int)ExcelLib.ShapeMoveResize.ShapeFlyWithCell);
                    _sizeProperties = -1;
                    ViewModelsFactory.SelectionViewModel.UpdatePropertiesOnObjectSelected();
                }
            }
        }


        public Boolean PrintObjectEnabled {
            get { return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnPrintableDisable) == 0; }
        }

        public Boolean? IsPrintObject {
            get {
                // Only the exact "true" or "false" patterns within the mask give a value. Any
                // other combination, such as a mixed selection, gives null.
                return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnPrintableAny) switch
                {
                    (int)ExcelLib.SelectedShapesSizeProps.seShnPrintableTrue => true,
                    (int)ExcelLib.SelectedShapesSizeProps.seShnPrintableFalse => false,
                    _ => null
                };
            }
            set { }
        }

        public Boolean ObjectLockedEnabled {
            get { return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnObjectLockingDisable) == 0; }
        }

        public Boolean? IsObjectLocked {
            get {
                return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnObjectLockingAny) switch
                {
                    (int)ExcelLib.SelectedShapesSizeProps.seShnObjectLockingTrue => true,
                    (int)ExcelLib.SelectedShapesSizeProps.seShnObjectLockingFalse => false,
                    _ => null
                };
            }
            set { }
        }

        public Boolean TextLockedEnabled {
            get { return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnTextLockingDisable) == 0; }
        }

        public Boolean? IsTextLocked {
            get {
                return (sizeProperties() & (int)ExcelLib.SelectedShapesSizeProps.seShnTextLockingAny) switch
                {
                    (int)ExcelLib.SelectedShapesSizeProps.seShnTextLockingTrue => true,
                    (int)ExcelLib.SelectedShapesSizeProps.seShnTextLockingFalse => false,
                    _ => null
                };
            }
            set { }
        }

        /// <summary>
        /// Value sent to the sidebar shape/chart controls. Change if any selected objects are new.
        /// </summary>
        public bool CanMoveSizeSelected {
            get {
                // Drawing sheets never allow moving or sizing from this editor, whatever the
                // selection.
                return ExcelLib.GetActiveSheetType() != ESheetType.stDrawing
                    && (EditorViewModel?.HasSelectedShape ?? false) && ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.isSelectionMovable();
            }
        }

        /// <summary>
        /// To handle selecting text in the editor, from the ClipboardViewModel selectAll command.  
        /// </summary>
        /// <param name="sender">The ShapeEditorViewModel object.</param>
        public void OnTextSelected(object sender, EventArgs args) {
            Draw();
        }

        protected override void EditorViewModelChanged() {
            // The base class replaces the view model it follows, so the old one is read first.
            var old = attachedViewModel as ShapeEditorViewModel;
            base.EditorViewModelChanged();
            if (old != null) {
                old.TextSelected -= OnTextSelected;
                old.TextSelectionChanged -= OnTextSelectionChanged;
            }
            // The handler is attached to each new view model so that Select All in text redraws
            // the editor.
            if (EditorViewModel != null) {
                EditorViewModel.TextSelected += OnTextSelected;
                EditorViewModel.TextSelectionChanged += OnTextSelectionChanged;
            }
        }

        /// <summary>
        /// The text cursor takes the keyboard when the text's editing starts (a click, typing on a text box,
        /// Edit Object) and wherever its cursor moves, so the typing goes into the object's text.
        /// </summary>
        private void OnTextSelectionChanged(object sender, EventArgs e) {
            if (EditorViewModel?.IsEditingText == true)
                TextCursor.Focus();
        }

        protected override bool CanExecuteTextCommand {
            // Text commands run only while shape text is being edited.
            get { return (EditorViewModel?.IsEditingText ?? false) && base.CanExecuteTextCommand; }
        }

        public void OnDocumentLoaded(object sender, EventArgs args) {
            SetDocumentViewPort(sender, args);
        }

        public void OnActiveSheetChanged(object sender, EventArgs args) {
            // When the new sheet cannot take shapes, a pending shape insert is dropped, along with
            // any insert already started.
            if (_shapeType != DocumentLibrary.ShapeType.msoShapeTypeUnknown && !ExcelLib.CanInsertShape()) {
                if (HasShapeToInsert)
                    CancelInsertShape();
                _shapeType = DocumentLibrary.ShapeType.msoShapeTypeUnknown;
            }
            SetDocumentViewPort(sender, args);
        }

        /// <summary>
        /// Apply text changes to shape
        /// </summary>
        public void checkForAndApplyChanges() {
            if (EditorViewModel?.IsEditingText ?? false) {
                EditorViewModel.StopTextEditing();
                // StopTextEditing may leave editing active, so the flag records the actual state
                // afterwards.
                _textEditInProgress = EditorViewModel.IsEditingText;
            }
        }

        internal void TakeFocus() {
            if (EditorViewModel?.IsEditingText ?? false)
                TextCursor.Focus();
            else
                Focus();
        }

        /// <summary>
        /// Save changes when leaving Excel spreadsheet module.
        /// </summary>
        private void OnDocumentClosed(object sender, EventArgs e) {
            checkForAndApplyChanges();
            //Remove the DataContext and reassign it
            object o = DataContext;
            DataContext = null;
            DataContext = o;
        }

        /// <summary>
        /// Save changes and redraw info on the shape selection border.
        /// </summary>
        private void OnShapeEditorCancelEditing(object sender, EventArgs e) {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// On window closing event.
        /// </summary>
        /// <param name="sender">The object causing the event.</param>
        /// <param name="args">The arguments for this event, which are quite boring.</param>
        private void OnWindowIsClosing(object sender, EventArgs e) {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// On start save file event.
        /// </summary>
        /// <param name="sender">The object causing the event.</param>
        /// <param name="args">The arguments for this event, which are quite boring.</param>
        private void OnStartSaveFile(object sender, EventArgs e) {
            checkForAndApplyChanges();
        }

        /// <summary>
        /// Can be called to reset the view when zoom etc. changes without resizing the window. 
        /// </summary>
        /// <param name="sender">The Object that sends the event.</param>
        /// <param name="args">The arguments, dont know what they can contain.</param>
        public void SetDocumentViewPort(object sender, EventArgs args) {
            ExcelLibInterop.Point p = ExcelLib.baseView.getScrollOffset();
            uint zoomScale = ExcelLib.GetActiveSheetZoomScale();
            // A zero zoom is treated as 100% so that the divisions below never divide by zero.
            if (zoomScale == 0)
                zoomScale = 100;
            // A new group is built on every call so that transforms from the previous zoom or
            // scroll do not accumulate. Children apply in order: translate by the scaled scroll
            // offset, undo the zoom, then convert points. For example, zoom 200 with scroll (10,
            // 20) gives a translate of (20, 40), a scale of 0.5 and a scale of 4/3.
            _excelTransormation = new TransformGroup();

            // The editor mirrors a right-to-left sheet. HandleArrowKeysDown reads this flow
            // direction to reverse horizontal moves.
            FlowDirection = ExcelLib.IsActiveSheetRtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            if (p.X != 0 || p.Y != 0)
                _excelTransormation.Children.Add(new TranslateTransform(p.X * zoomScale / 100.0, p.Y * zoomScale / 100.0));

            if (zoomScale != 100)
                _excelTransormation.Children.Add(new ScaleTransform(100.0 / zoomScale, 100.0 / zoomScale));

            _excelTransormation.Children.Add(new ScaleTransform(PPT_TO_WPF, PPT_TO_WPF));
        }

        /// <summary>
        /// Gets the transform between global user interface coordinates and
        /// model coordinates.
        /// </summary>
        public override GeneralTransform UIToModel { get { return _excelTransormation; } }

        /// <summary>
        /// Find hits in the model for the shape editor.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters) {
            Point p = ModelPoint;

            // Only points on the sheet that hit a shape are claimed. All other input falls through
            // to the view below.
            if (0 <= p.X && 0 <= p.Y && EditorViewModel?.SheetHitShape(p) != null)
                return new PointHitTestResult(this, hitTestParameters.HitPoint);

            return null;
        }

        /// <summary>
        /// Shows the named two-part context menu with the named toolbar at the given point.
        /// </summary>
        protected bool HandleMouseRightButtonUp(Point pt, string menuName, string toolbarName) {
            MiraLor.TwoPartContextMenu menu = Application.Current.Resources[menuName] as MiraLor.TwoPartContextMenu;
            FrameworkElement toolbar = Application.Current.Resources[toolbarName] as FrameworkElement;

            menu.AdditionalPart = toolbar;

            MiraLor.ContextPopupService.SetContextMenu(this, menu);
            MiraLor.ContextPopupService.ShowPopup(this, new MiraLor.ContextPopupEventArgs(pt.X, pt.Y));

            ViewModelsFactory.SelectionViewModel.RefreshSideBarChartPropertiesEditor();
            ViewModelsFactory.ContextMenuViewModel.EvaluateContextMenuProperties(menuName);

            return true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e) {
            if (ExcelView != null) {
                var p = e.GetPosition(this.ExcelView);
                var hitTestKind = ExcelView.hitTest(p);

                p = e.GetPosition(this);
                bool handled = false;
                switch (hitTestKind) {
                case ExcelLibInterop.HitTestKind.heExcelDrawingControl: {
                        // When more than a chart is selected, a hit on a chart is treated as a
                        // shape hit and shows the shape menu.
                        if (!EditorViewModel.IsOnlyChartSelected)
                            goto case ExcelLibInterop.HitTestKind.heExcelDrawingShape;
                       
                        handled = HandleMouseRightButtonUp(p, "ChartContextMenu", (EditorViewModel?.IsEditingText == true) ? "TextContextToolbar" : "ChartContextToolbar");
                        break;
                    }

                    case ExcelLibInterop.HitTestKind.heExcelDrawingShape: {
                        handled = HandleMouseRightButtonUp(p, "ImageContexMenu", (EditorViewModel?.IsEditingText == true) ? "TextContextToolbar" : "ShapeContextToolbar");
                        break;
                    }

                    case ExcelLibInterop.HitTestKind.heExcelDrawingPicture: {
                        handled = HandleMouseRightButtonUp(p, "ImageContexMenu", "");
                        break;
                    }
                }

                // Hits that are not drawing objects go on to the spreadsheet view's own handling.
                if (!handled)
                    this.ExcelView.mouseRightButtonUp(e);
            }
        }

        /// <summary>
        /// Removes the external controls from all shape selections.
        /// </summary>
        private void RemoveExternalControl() {
            if (Selections != null && Selections.Count != 0) {
                foreach (ShapeSelection selection in Selections)
                    selection.RemoveExternalControl();
            }
        }

        /// <summary>
        /// Places the chart external control to the left or the right of the chart.
        /// </summary>
        public override void OnPositionChanged(ShapeSelection.HorizontalControlAlignment a_hAlign, ShapeSelection.VerticalControlAlignment a_vAlign) {
            switch (a_hAlign) {
            case ShapeSelection.HorizontalControlAlignment.Left:
            case ShapeSelection.HorizontalControlAlignment.Before:
                ViewModelsFactory.ChartFormatViewModel.ChartExternalControlPlacement = PlacementMode.Left;
                // The horizontal offset keeps its size but changes sign with the side: negative
                // when placed left, positive when placed right.
                ViewModelsFactory.ChartFormatViewModel.ChartExternalControlHOffset = -Math.Abs(ViewModelsFactory.ChartFormatViewModel.ChartExternalControlHOffset);
                break;
            case ShapeSelection.HorizontalControlAlignment.After:
            case ShapeSelection.HorizontalControlAlignment.Right:
                ViewModelsFactory.ChartFormatViewModel.ChartExternalControlPlacement = PlacementMode.Right;
                ViewModelsFactory.ChartFormatViewModel.ChartExternalControlHOffset = Math.Abs(ViewModelsFactory.ChartFormatViewModel.ChartExternalControlHOffset);
                break;
            }
        }

        /// <summary>
        /// Adds the chart control beside a single selected chart, otherwise removes the external controls.
        /// </summary>
        protected override void DoAddExternalControls() {
            if (Selections == null || Selections.Count == 0)
                return;

            // The chart side control only appears for exactly one selected chart. Any other
            // selection removes existing side controls.
            if (Selections.Count != 1 || !EditorViewModel.IsOnlyChartSelected) {
                RemoveExternalControl();
                return;
            }

            // An existing control is kept, so repeated calls do not stack controls.
            if (!Selections[0].HasExternalControl) {
                ExcelChartControl chartControl = new ExcelChartControl();
                chartControl.DataContext = new Spreadsheet.ViewModels.Chart.ChartColorSchemeViewModel(Spreadsheet.Utils.ExcelUIChartEditor.Instance);
                bool chartSheetActive = ExcelLib.IsChartSheetActive();
                Selections[0].AddExternalControl(chartControl, this, ShapeSelection.HorizontalControlAlignment.Right,
                    ShapeSelection.VerticalControlAlignment.Top, 8, chartSheetActive ? 8 : 0, true, true, true, true, chartSheetActive);
            }
        }

        /// <summary>
        /// Event handler for mouse down.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Event arguments.</param>
        public void OnMouseDown(object sender, MouseButtonEventArgs e) {
            if (EditorViewModel == null) return;
            // Marking the event handled keeps the sheet view underneath from also acting on the
            // click.
            e.Handled = true;

            if (HasShapeToInsert && !InsertShapeInProgress) {
                BeginInsertShape(PointToScreen(e.GetPosition(this)));
                // Capture keeps the insert drag tracking even outside the editor.
                doCaptureMouse(sender);
                return;
            }

            bool isRightButtonEvent = e.ChangedButton == MouseButton.Right;
            Point p = ModelPoint;
            _clickOnHiperlinkShapeId = null;
            // Points left of or above the sheet origin are ignored, and the event stays handled.
            if (0 <= p.X && 0 <= p.Y) {
                // A right click never starts a drag.
                DragStart = isRightButtonEvent ? (Point?)null : UIPoint;

                if (!(EditorViewModel?.IsEditingText == true))
                    Focus();

                /// Single left mouse clicks on a shape with hyperlink activates hyperlink.
                DocumentLibrary.Shape hitShape = EditorViewModel.SheetHitShape(ModelPoint);
                // A plain click with no modifier on a hyperlink shape that is not selected follows
                // the link on mouse-up instead of selecting the shape. A selected hyperlink shape
                // is moved like any other shape, which matches the SizeAll cursor in OnMouseMove.
                if (!CtrlDown && !ShiftDown && !Keyboard.IsKeyDown(Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt)  
                    && hitShape != null && hitShape.hasHyperlink() && !ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.isSelected(hitShape.getShapeId(), ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.getSelectedSheetIndex())) {
                    DragStart = null;
                    // The link is followed in OnLeftMouseUp only if the button is released over
                    // the same shape.
                    _clickOnHiperlinkShapeId = hitShape.getShapeId().getValue();
                    return;
                }

                int nsels = Selections.Count;
                int probeNewSel = hitShape != null ? (int)hitShape.getShapeId().getValue() : -1;
                int currentSel = nsels > 0 ? (int)Selections[0].ShapeId.getValue() : -1;

                // A right click on the shape already first in the selection keeps that selection,
                // so the context menu applies to it. Inside a chart it may pick a chart element
                // instead.
                if (!isRightButtonEvent || probeNewSel != currentSel)
                    AddShapeSelection(e.ClickCount);
                else if (!(EditorViewModel?.IsEditingText == true))
                    if (EditorViewModel?.IsOnlyChartSelected == true)
                        if (!(isRightButtonEvent && EditorViewModel.IsOverChildOfSelectedChartElement(p)))
                            EditorViewModel.ChartHit(p);

                // Double left mouse clicks can start editing or apply formatting, and select a chart title if applicable.
                if (!isRightButtonEvent && e.ClickCount == 2 
                    && !(EditorViewModel?.IsEditingText == true)
                    && !CtrlDown && !ShiftDown && nsels == Selections.Count) {
                    bool handled = true;
                    if (EditorViewModel.CanEditText) {
                        EditorViewModel.StartTextEditingAtEnd();
                        _textEditInProgress = EditorViewModel.IsEditingText;
                    } else {
                        if (ExcelCommands.FormatChartSideBar.CanExecute(null, null))
                            ExcelCommands.FormatChartSideBar.Execute(null, null);
                        else if (ExcelCommands.FormatShapeSideBar.CanExecute(null, null))
                            ExcelCommands.FormatShapeSideBar.Execute(null, null);
                        else    handled = false;
                    }
                    if (handled) {
                        // Clearing the drag start stops mouse-up from committing a move after the
                        // sidebar or editing starts.
                        DragStart = null; // Don't process this MouseDown event after the dialog closes!
                        return;        // Must ignore removal of all selections on ctrl with null hit.
                    }
                }
                _textEditInProgress = EditorViewModel?.IsEditingText == true;

                // This is true for every case except a plain click that replaces a single
                // selection with a different shape. Only that case sends the hit shape id and lets
                // OnObjectSelected run its full update, which can start text editing in a text
                // box.
                _changingInternal = CtrlDown || ShiftDown || Selections.Count != 1 || probeNewSel == currentSel;
                // The sentinel Int32.MaxValue - 1 tells other listeners that the selection changed
                // without naming a single new shape. _changingInternal is raised around the call
                // so this editor's own OnObjectSelected handler skips its resync. It is only
                // raised for Ctrl/Shift clicks, multi-selections or re-clicks on the same shape.
                GlobalControlEvents.OnObjectSelected(this, _changingInternal ? Int32.MaxValue - 1 : probeNewSel);
                _changingInternal = false;

                // Capture is taken only for left-button drags so moves outside the editor still
                // reach it.
                if (DragStart != null)
                    doCaptureMouse(sender);
            }
        }

        /// <summary>
        /// Handle mouse movement: resize a shape being inserted, extend a text selection or
        /// move the selected shapes, and update the cursor for what is under the mouse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseMove(object sender, MouseEventArgs e) {
            if (EditorViewModel == null) return;
            e.Handled = true;

            // The button was released while capture was held but the up event never arrived, so
            // the mouse-up is run here. OnLeftMouseUp accepts null args for this case.
            if (Mouse.Captured == sender && Mouse.LeftButton == MouseButtonState.Released) {
                doReleaseCapture(sender);
                OnLeftMouseUp(sender, null);
            }

            // This ends a drag whose button-up was missed even when capture was not held.
            if (Mouse.LeftButton == MouseButtonState.Released && DragStart != null) {
                OnLeftMouseUp(sender, null);
            }

            if (InsertShapeInProgress)
                ResizeInsertShape(PointToScreen(e.GetPosition(this)));
            else if (HasShapeToInsert)
                Cursor = ExcelCursors.InsertShapeCursor;
            else {
                Point mod = OffsetInModel;
                // Nothing moves until the mouse has left the drag start point.
                if (DragStart != null && (mod.X != 0 || mod.Y != 0)) {
                    if (!EditorViewModel.HasSelectedShape)
                        DoShapeSelection();
                    else if (EditorViewModel.IsEditingText)
                        EditorViewModel.ExtendSelection(ModelPoint);
                    else if (CanMoveSizeSelected) {
                        if (!EditorViewModel.IsPerformingChanges)
                            BeginChangingShape();
                        EditorViewModel.ChangeSelectedShapePosition(mod);
                    }
                }
                if (EditorViewModel.IsOverText(ModelPoint))
                    Cursor = System.Windows.Input.Cursors.IBeam;
                else {
                    Shape hitShape = EditorViewModel.SheetHitShape(ModelPoint);
                    if (hitShape == null)
                        Cursor = System.Windows.Input.Cursors.Arrow;
                    else if (hitShape.hasHyperlink()) {
                        Cursor = (ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.isSelected(hitShape.getShapeId(), ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.getSelectedSheetIndex()))
                            ? System.Windows.Input.Cursors.SizeAll : System.Windows.Input.Cursors.Hand;
                        ExcelView.DisplayHyperlink(true, ExcelView.PointFromScreen(PointToScreen(e.GetPosition(this))), false);
                    } else {
                        Cursor = CanMoveSizeSelected ? System.Windows.Input.Cursors.SizeAll : System.Windows.Input.Cursors.Arrow;
                        ExcelView.DisplayHyperlink(false, new Point(), false);
                    }
                }
            }
        }

        /// <summary>
        /// Complete any selection action.
        /// </summary>
        private void OnLeftMouseUp(object sender, MouseButtonEventArgs e) {
            if (EditorViewModel == null) return;
            if (e != null)
                e.Handled = true;

            doReleaseCapture(sender);

            if (InsertShapeInProgress) {
                EndInsertShape();
                return;
            }

            Shape hitShape = EditorViewModel.SheetHitShape(ModelPoint);

            if (_clickOnHiperlinkShapeId != null) {
                if (hitShape != null && _clickOnHiperlinkShapeId == hitShape.getShapeId().getValue())
                    ExcelView.followHiperLink((int)_clickOnHiperlinkShapeId.Value);
                _clickOnHiperlinkShapeId = null;
            }

            if (DragStart != null) {
                // A click on a group with no movement hits again at the point, so that a shape
                // inside the group can be selected.
                if (ClickOnShapeGroup && DragStart.Value.X == UIPoint.X && DragStart.Value.Y == UIPoint.Y) {
                    EditorViewModel.SheetHit(ModelPoint, 1, MultiSelection);
                } else if (!EditorViewModel.HasSelectedShape)
                    RemoveShapeSelection();
                else if (EditorViewModel.IsEditingText)
                    EditorViewModel.StopSelection();
                else if (EditorViewModel.IsPerformingChanges)
                    CommitChangingShape();

                TouchUIPoint = null;
                DragStart = null;

                // This reports the change to other listeners while keeping OnObjectSelected from
                // running selectionChanged a second time for the same mouse-up.
                _changingInternal = true;
                GlobalControlEvents.OnObjectSelected(this, Int32.MaxValue - 1);
                _changingInternal = false;
            }
        }

        /// <summary>
        /// KeyDown:
        ///   1) Arrow keys move the selected shapes when text is not being edited.
        ///   2) Other keys start editing of the selected shape's text if possible.
        ///   3) Esc stops editing of text, or cancels inserts and changes and clears the selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditorKeyDown(object sender, KeyEventArgs e) {
            if (EditorViewModel == null) return;
            if (Visibility != Visibility.Visible)
                return;

            if (EditorViewModel.HasSelectedShape
                    && !EditorViewModel.IsEditingText
                    && ShapeEditor.ARROW_KEYS.Any(k => k == e.Key)) {
                HandleArrowKeysDown(FlowDirection == FlowDirection.RightToLeft);
                e.Handled = true;
            }

            if (EditorViewModel.HasSelectedShape
                && !EditorViewModel.IsEditingText && EditorViewModel.CanEditText) {
                // Typing starts editing only when none of the ignored keys is held, the key is not
                // Escape, Delete or Backspace (handled below and on key-up), and no mouse drag is
                // under way.
                if (!_ignoredKeys.Any(Keyboard.IsKeyDown)
                        && e.Key != Key.Escape && e.Key != Key.Delete && e.Key != Key.Back
                        && DragStart == null) {
                    EditorViewModel.StartTextEditingAtEnd();
                    _textEditInProgress = EditorViewModel.IsEditingText;
                }
            }

            if (e.Key == Key.Escape) {
                if (EditorViewModel.IsEditingText) {
                    _textEditInProgress = false;
                    EditorViewModel.StopTextEditing();
                } else {
                    // Cancel a shape insert if it was started.
                    if (HasShapeToInsert)
                        CancelInsertShape();
                    if (HoverShape != null) {
                        Children.Remove(HoverShape);
                        HoverShape = null;
                    }

                    // Esc cancels an uncommitted move or resize before clearing the selection.
                    // Listeners then get -1, meaning nothing is selected.
                    if (EditorViewModel.IsPerformingChanges)
                        ((ExcelShapeEditorViewModel)EditorViewModel).CancelChanges();
                    TouchUIPoint = null;
                    DragStart = null;
                    doReleaseCapture(sender);
                    RemoveShapeSelection();
                    EditorViewModel.ClearShapeSelection();
                    GlobalControlEvents.OnObjectSelected(this, -1);
                }
            }
        }

        /// <summary>
        /// Handler for the OnKeyUp event.
        /// </summary>
        /// <param name="sender">The object that sends the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void OnEditorKey(object sender, KeyEventArgs e) {
            if (EditorViewModel == null) return;
            if (Visibility != Visibility.Visible)
                return;

            if (EditorViewModel.HasSelectedShape
                    && !EditorViewModel.IsEditingText
                    && ShapeEditor.ARROW_KEYS.Any(k => k == e.Key)) {
                HandleArrowKeysUp(e.Key);
                e.Handled = true;
            }

            switch (e.Key) {
            case Key.Back:
                if (CtrlDown || ShiftDown || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    break;
                // Backspace with a modifier does nothing here. Plain Backspace deletes shapes like
                // Delete does.
                goto case Key.Delete;
            case Key.Delete: {
                    if (!EditorViewModel.IsEditingText) {
                        if (EditingCommands.Delete.CanExecute(null, this)) {
                            EditingCommands.Delete.Execute(null, this);
                            // After deleting, the selection, the property panels and the chart
                            // view models are refreshed.
                            selectionChanged();
                            ViewModelsFactory.SelectionViewModel.UpdatePropertiesOnObjectSelected();
                            ViewModelsFactory.ChartFormatViewModelOrNull?.UpdateOnObjectSelected(true, -1);
                            ViewModelsFactory.ChartDataOptionsViewModel.UpdateOnObjectChanged();
                            e.Handled = true;
                        }
                    }
                    break;
                }
            }
        }

        private void DoDraw(bool drawSelections) {
            /// Hide any images in the viewmodel that cause events while Draw() wants to access same.
            ViewModels.ShapesPreview.ShapeEditorChangeLock.Acquire();
            try {
                if (InsertShapeInProgress) {
                    HoverShape.Source = ViewModelsFactory.SelectionViewModel.ShapesSheetEditor.DrawInsertedShape(
                        RenderSize, UIToModel.TransformBounds(new Rect(default, RenderSize)), false, HoverShape.Source);

                } else if (EditorViewModel.HasSelectedShape && HoverShape != null
                    && RenderSize.Width > 0 && RenderSize.Height > 0) {
                    HoverShape.Source = EditorViewModel.DrawSelectedShapes(
                            RenderSize, UIToModel.TransformBounds(new Rect(default, RenderSize)), HoverShape.Source);
                    if (drawSelections)
                        DrawSelections();
                }
            } finally {
                ViewModels.ShapesPreview.ShapeEditorChangeLock.Release();
            }
        }

        protected override void Draw() {
            DoDraw(true);
        }

        /// <summary>
        /// Apply changes to shape and tell viewmodel about changed selection state.
        /// </summary>
        private void selectionChanged() {
            // Selected text is cleared only when no text edit is being carried across the change
            // and the editor is on screen.
            if (!_textEditInProgress && IsVisible)
                (EditorViewModel as ExcelShapeEditorViewModel)?.unselectText();

            List<ShapeIdType> selected = new List<ShapeIdType>();
            foreach (var ss in Selections)
                selected.Add(ss.ShapeId);

            if (ViewModelsFactory.SelectionViewModel.ShapesSheetEditor != null) {
                EditorViewModel?.ModifyShapeSelection(() => { }, selected);
            }

            // A selection change ends any text edit, removes the hover image and commits the
            // change as an action.
            if (_textEditInProgress) {
                if (EditorViewModel.IsEditingText)
                    EditorViewModel.StopTextEditing();
                _textEditInProgress = false;
                Children.Remove(HoverShape);
                HoverShape = null;
                ViewModelsFactory.SelectionViewModel.actionCommitChanges();
            }

            // This clears the cached size properties so that property panels read the new
            // selection.
            _sizeProperties = -1;
            ViewModelsFactory.SelectionViewModel.UpdatePropertiesOnObjectSelected();
        }

        /// <summary>
        /// Shape modified in model.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="args">Arguments specifying the shape that was selected. INTMAX if it was part of a model change.</param>
        private void OnObjectSelected(object sender, IntEventArgs args) {
            if (EditorViewModel == null) return;

            /// *************************************************
            /// ANCORS CACHING - SHOULD CLEAR ON ANY DRAW ACTION
            /// *************************************************
            _sizeProperties = -1;

            if (!_changingInternal) {
                SetDocumentViewPort(sender, args);
                selectionChanged();

                if (Visibility == Visibility.Visible && Selections.Count == 1) {
                    if (DragStart == null && EditorViewModel.HasSelectedShape && !EditorViewModel.IsEditingText
                            && EditorViewModel.CanEditText && EditorViewModel.IsSelectedShapeTextBox) {
                        // Int32.MaxValue marks a selection that came from a model change, which
                        // must not start editing. _textEditInProgress is still set from the actual
                        // editing state.
                        if (args.Value != Int32.MaxValue)
                            EditorViewModel.StartTextEditingAtEnd();
                        _textEditInProgress = EditorViewModel.IsEditingText;
                    }
                }
                // Only a real shape id (zero or more, and not the model-change marker) turns on
                // redraws. Negative values such as -1 (cleared) never do.
                if (args.Value != Int32.MaxValue && args.Value >= 0)
                    _working = true;
            }
        }

        /// <summary>
        /// Modified shape is being removed from end client model.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="args">Arguments specifying the shape that was deleted.</param>
        private void OnObjectRemoved(object sender, IntEventArgs args) {
            if (EditorViewModel == null) return;

            SetDocumentViewPort(sender, args);
            selectionChanged();

            // When the removed shape leaves nothing selected, listeners are told with -1.
            if (!EditorViewModel.HasSelectedShape)
                GlobalControlEvents.OnObjectSelected(this, -1);
        }
        /// <summary>
        /// This value is passed by DoShowShapePreview. OnSelectedObjectNeedsRedraw has already
        /// drawn the selections, so DoDraw is told to skip drawing them a second time.
        /// </summary>
        private const int SelectionChanged = -4;
        private void OnSelectedObjectNeedsRedraw(object sender, IntEventArgs args) {
            // Redraws are ignored until a real shape has been selected at least once.
            if (_working) {
                SetDocumentViewPort(sender, args);
                DrawSelections();
                if (HoverShape != null)
                    DoDraw(args.Value != SelectionChanged);
            }
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (IsVisible)
                Focus();
        }

        private DocumentLibrary.ShapeType _shapeType = DocumentLibrary.ShapeType.msoShapeTypeUnknown;

        public bool HasShapeToInsert {
            get { return _shapeType != DocumentLibrary.ShapeType.msoShapeTypeUnknown; }
        }

        public Point _startInsertShapePoint = new Point(-1, -1);
        public bool InsertShapeInProgress {
            get { return HasShapeToInsert && _startInsertShapePoint.X >= 0; }
        }

        private DocumentLibrary.LineEndType _shapeHead;

        private DocumentLibrary.LineEndType _shapeTail;

        private bool _shapeDragged = false;

        public void BeginInsertShape(Point screenPoint) {
            // Pending text edits are committed before the insert replaces the selection state.
            checkForAndApplyChanges();

            Point uiPoint = PointFromScreen(screenPoint);
            _shapeDragged = false;
            _startInsertShapePoint = UIToModel.Transform(uiPoint);

            //
            // Autoshape insert must create an initial image because the ExcelLib Autoshape insert must have a valid final
            // mouse drag point.  Freeform shape selection does not.
            // 
            if (!ExcelLib.InsertShapeBegin(_startInsertShapePoint, (int)_shapeType, (int)_shapeHead, (int)_shapeTail)) {
                // If the library refuses to begin, insert mode is dropped and no hover image is
                // created.
                _shapeType = DocumentLibrary.ShapeType.msoShapeTypeUnknown;
                return;
            }

            HoverShape = new Image { IsHitTestVisible = false, Opacity = 0.5 };
            Children.Add(this.HoverShape);

            // The insert is resized at once so the library has a valid end point before the first
            // Draw.
            ResizeInsertShape(screenPoint);
            Cursor = ExcelCursors.InsertShapeDragCursor;

            Draw();
            Focus();
        }

        public void ResizeInsertShape(Point screenPoint) {
            /// On start insert picture shapes are null but not dragged. Must leave UI cursor alone until
            /// further shape definition is done.
            Point uiPoint = PointFromScreen(screenPoint);
            Point p = UIToModel.Transform(uiPoint);
            // A move of more than 3 model units in either axis counts as a drag. Once set it stays
            // set for the rest of this insert.
            _shapeDragged = _shapeDragged
                || Math.Abs(_startInsertShapePoint.X - p.X) > 3 || Math.Abs(_startInsertShapePoint.Y - p.Y) > 3;

            Cursor = ExcelCursors.InsertShapeDragCursor;
            ExcelLib.InsertShapeResize(p, Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            Draw();
        }

        public void EndInsertShape() {
            /// Clear the current hover shape.
            Children.Remove(this.HoverShape);
            HoverShape = new Image();

            DocumentLibrary.ShapeType shapeType = _shapeType;
            _shapeType = DocumentLibrary.ShapeType.msoShapeTypeUnknown;

            // Without a drag, the started insert is cancelled and a default-size shape is inserted
            // at the first click point. This gives a simple click-to-insert.
            if (_shapeDragged) {
                ExcelLib.InsertShapeEnd();
            } else {
                /// Cancel the started drag insert.
                ExcelLib.InsertShapeCancel(); 

                /// Insert a default size shape at the insert point for simple 2 click insert.
                ExcelLib.InsertAutoShape(_startInsertShapePoint, (int)shapeType, (int)_shapeHead, (int)_shapeTail);
            }
        }

        /// <summary>
        /// Shape selected to insert.
        /// </summary>
        /// <param name="shapeType">The type of shape to insert.</param>
        /// <param name="shapeHead">Header start style.</param>
        /// <param name="shapeTail">Arrowhead end style.</param>
        public void InsertShapeSelected(DocumentLibrary.ShapeType shapeType, 
                DocumentLibrary.LineEndType shapeHead, DocumentLibrary.LineEndType shapeTail) {
            /// Make sure that the view has correct offset and scale.
            SetDocumentViewPort(this, null);
            Focus();

            // An X of -1 means the shape type is chosen but the first click has not come yet.
            // InsertShapeInProgress needs X >= 0.
            _startInsertShapePoint.X = -1;  //mark as insert not yet started
            _shapeType = shapeType;
            _shapeHead = shapeHead;
            _shapeTail = shapeTail;
            Cursor = ExcelCursors.InsertShapeCursor;
        }

        public void CancelInsertShape() {
            if (InsertShapeInProgress) {
                _shapeType = ShapeType.msoShapeTypeUnknown;
                Children.Remove(this.HoverShape);
                HoverShape = new Image();

                ExcelLib.InsertShapeCancel();
            }
        }

        public bool CanFormatShape() {
            // Formatting is off while a shape insert is pending or when nothing is selected.
            return !(HasShapeToInsert || this.Selections.Count < 1);
        }

        protected override void WillDisplayContextMenu() {
            // Chart format settings are refreshed before a chart's context menu shows.
            if ((int)ExcelLib.ExcelDrawingType.dtChart == ExcelLib.SelectedDrawingType() && ViewModelsFactory.ChartFormatViewModelOrNull != null)
                    ViewModelsFactory.ChartFormatViewModel.UpdateOnObjectSelected(true, -1);
        }

        protected override (string, string) ContextHit() {
            Tuple<string, string> ret = ExcelView.SelectionContextControls();
            ViewModelsFactory.ContextMenuViewModel.EvaluateContextMenuProperties(ret.Item1);
            return (ret.Item1, ret.Item2);
        }

        protected override Point KeyboardContextMenuPosition {
            get {
                // The context menu opens at the editor's corner while editing text, otherwise at
                // the first selection. With no selection it opens at the origin.
                return (EditorViewModel?.IsEditingText ?? false) ? TopLeft
                    : ((Selections.Count > 0) ? Selections[0].TopLeft : new Point());
            }
        }

        private void ChartPreviewCanceled(object sender, EventArgs e) {
            // The removal is queued on the dispatcher rather than done inside the event.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { Children.Remove(HoverShape); }));
        }

        private void OnChartPreviewRequested(object sender, ChartPreviewEventArgs e) {
            DoShowShapePreview();
        }

        /// <summary>
        /// This is true only for exactly one selection of drawing type dtChartSheet.
        /// </summary>
        public bool OnlyChartSelected { get { return (Selections.Count == 1 && ExcelLib.SelectedDrawingType() == (int)ExcelLib.ExcelDrawingType.dtChartSheet); } }

        private void DoShowShapePreview() {
            if (EditorViewModel?.HasSelectedShape ?? false) {
                checkForAndApplyChanges();

                // The hover image is put back only if a cancelled preview detached it.
                // ChartPreviewCanceled removes it asynchronously.
                if (HoverShape != null && HoverShape.Parent == null) {
                    Children.Insert(1, HoverShape);
                    HoverShape.Visibility = Visibility.Visible;
                    OnSelectedObjectNeedsRedraw(this, new IntEventArgs(SelectionChanged));
                }
            }
        }

        public override bool CanPerformChangesOnDrag() {
            // Dragging never changes shapes on a chart sheet.
            return !ExcelLib.IsChartSheetActive();
        }

        protected override bool ShouldRemoveExternalControls() {
            // External controls stay only for a single selected chart, which matches
            // DoAddExternalControls.
            return Selections.Count != 1 || !EditorViewModel.IsOnlyChartSelected;
        }
    }
}
