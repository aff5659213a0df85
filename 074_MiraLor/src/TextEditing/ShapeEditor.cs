/*
 * Turns the text editor canvas into a shape editor: it keeps one ShapeSelection overlay per
 * selected shape, drives rubber-band selection, dragging, arrow-key nudging and cropping, and
 * forwards z-order, align, group, crop and picture commands to a ShapeEditorViewModel. The view
 * model's selection events update the Selections list, after which handles, external controls and
 * the overlays' drawing are refreshed. Every shape change is bracketed by BeginChanges and
 * CommitChanges. While a change is open, a HoverShape image inserted into Children holds the
 * preview bitmap, and ink input reuses that same image. Subclasses supply Draw and override the
 * virtual hooks to change drag, hyperlink and external-control behaviour.
 */
namespace TextEditing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    using MiraLor.ResourceManagement;
    using MiraLor.Commands;
    using MiraLor.AppMode;
    using MiraLor.Utils;
    
    /// <summary>
    /// Also implements ShapeSelection.IPositionListener, so overlays can report control placement
    /// back to the editor through OnPositionChanged.
    /// </summary>
    public abstract class ShapeEditor : TextEditor, ShapeSelection.IPositionListener
    {
        #region Fields

        /// <summary>
        /// Registered without metadata, so the default is null; the InkViewModel getter reads it
        /// with "as", so a value of any other type also reads as null.
        /// </summary>
        public static readonly DependencyProperty InkViewModelProperty =
            DependencyProperty.Register(nameof(ShapeEditor.InkViewModel), typeof(InkViewModel),
                typeof(ShapeEditor));

        /// <summary>
        /// Pointer position in UI coordinates where the current drag or rubber-band selection
        /// began; null when no drag is in progress.
        /// </summary>
        private Point? dragStart;

        /// <summary>
        /// Set by AddShapeSelection when a press lands on the same shape group away from text; in
        /// that case SheetHit is skipped and subclasses can read this flag.
        /// </summary>
        protected bool ClickOnShapeGroup;

        /// <summary>
        /// Non-null only between ViewModel_OnCropStarted and ViewModel_OnCropEnded (or until the
        /// data context is lost).
        /// </summary>
        private ShapeSelection CropShapeSelection;

        /// <summary>
        /// The rubber-band rectangle; whether it is in Children is what DoingShapeSelection
        /// reports.
        /// </summary>
        private Rectangle SelectionRectangle;

        private static readonly Brush SELECTION_RECTANGLE_FILL;
        private static readonly Brush SELECTION_RECTANGLE_STROKE;
        private static readonly double SELECTION_RECTANGLE_STROKE_THICKNESS;

        /// <summary>
        /// Resolved once in the constructor and passed to every ShapeSelection and
        /// CropShapeSelection created here.
        /// </summary>
        private IApplicationMode applicationMode;

        /// <summary>
        /// Shares the base class's EditorViewModelProperty; the getter casts directly, so the
        /// stored value must be a ShapeEditorViewModel or null, or the read throws
        /// InvalidCastException.
        /// </summary>
        public ShapeEditorViewModel EditorViewModel
        {
            get { return (ShapeEditorViewModel)this.GetValue(TextEditor.EditorViewModelProperty); }
            set { this.SetValue(TextEditor.EditorViewModelProperty, value); }
        }

        public InkViewModel InkViewModel
        {
            get { return this.GetValue(ShapeEditor.InkViewModelProperty) as InkViewModel; }
            set { this.SetValue(ShapeEditor.InkViewModelProperty, value); }
        }

        /// <summary>
        /// False whenever no InkViewModel is attached, so callers need no null check.
        /// </summary>
        protected bool PendingInsertInk
        {
            get { return this.InkViewModel?.IsInking ?? false; }
        }

        protected bool PendingEraseInk
        {
            get { return this.InkViewModel?.PendingEraseInk ?? false; }
        }

        /// <summary>
        /// Each cursor file is loaded only on the first EraserCursor read that needs it, and the
        /// static Lazy shares it across all editors.
        /// </summary>
        private static readonly Lazy<Cursor> PRECISE_ERASEER_CURSOR = new Lazy<Cursor>(() => TextEditingExtensions.CreateCursor("PreciseEraser.cur"));
        private static readonly Lazy<Cursor> STROKE_ERASEER_CURSOR = new Lazy<Cursor>(() => TextEditingExtensions.CreateCursor("StrokeEraser.cur"));

        /// <summary>
        /// Get-only with a 1.0 default, so only a subclass override can report another zoom.
        /// </summary>
        public virtual double Zoom { get; } = 1.0;
        /// <summary>
        /// One overlay per shape id the view model reported as selected;
        /// ViewModel_ShapeSelectionChanged is the main place that adds to or removes from it.
        /// </summary>
        protected readonly List<ShapeSelection> Selections = new List<ShapeSelection>();

        protected bool HasCropShapeSelection
        {
            get { return CropShapeSelection != null; }
        }
        /// <summary>
        /// The setter also caches the model-space equivalent in DragStartModel; assigning null
        /// leaves the previous DragStartModel in place.
        /// </summary>
        protected Point? DragStart
        {
            get { return dragStart; }
            set
            {
                dragStart = value;
                if (DragStart.HasValue)
                {
                    this.DragStartModel = UIToModel.Transform(DragStart.Value);
                }
            }
        }
        protected Point DragStartModel { get; set; }

        /// <summary>
        /// Accumulated nudge since the current change began, not a per-press delta; it is reset to
        /// zero when an arrow key is released.
        /// </summary>
        protected Point MoveByKeys = new Point(0, 0);

        /// <summary>
        /// Added to StylusPlugIns in the constructor; its StylusForce is read each time an ink
        /// point is started, added or erased.
        /// </summary>
        protected StylusForcePlugin StylusForcePlugin = new StylusForcePlugin();

        protected static readonly Key[] ARROW_KEYS = new Key[]
        {
            Key.Up, Key.Down, Key.Left, Key.Right
        };

        /// <summary>
        /// Added to MoveByKeys per arrow press, in the same units as the offsets passed to
        /// ChangeSelectedShapePosition.
        /// </summary>
        protected static readonly int MOVE_STEP = 1;

        /// <summary>
        /// Target for the crop preview drawn by DrawCrop; replaced with a fresh image when a crop
        /// starts and set to null when it ends.
        /// </summary>
        protected Image CropImage = new Image();
        /// <summary>
        /// Preview image for shapes being changed and for ink strokes; DrawShapes and DrawInk both
        /// draw into it.
        /// </summary>
        protected Image HoverShape = new Image();

        /// <summary>
        /// Added to Children in the constructor, before any other element this class adds.
        /// </summary>
        public Canvas ShapeSelectionLayer = new Canvas();

        protected MouseButtonEventArgs SimulatedMouseArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);

        /// <summary>
        /// Current pointer minus the drag start, both in model space; a start at (10,20) with the
        /// pointer at (15,18) gives (5,-2).
        /// </summary>
        protected Point OffsetInModel
        {
            get
            {
                return new Point(ModelPoint.X - DragStartModel.X, ModelPoint.Y - DragStartModel.Y);
            }
        }

        /// <summary>
        /// Reads live keyboard state when queried, not the state carried by the triggering event.
        /// </summary>
        protected static bool CtrlDown
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            }
        }

        protected static bool ShiftDown
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            }
        }

        /// <summary>
        /// Passed to SheetHit so a click adds to the selection instead of replacing it; by default
        /// either Ctrl or Shift counts.
        /// </summary>
        protected virtual bool MultiSelection
        {
            get
            {
                return CtrlDown || ShiftDown;
            }
        }

        /// <summary>
        /// True only while DoShapeSelection has added the rectangle and RemoveShapeSelection has
        /// not yet taken it out.
        /// </summary>
        protected bool DoingShapeSelection
        {
            get
            {
                return Children.Contains(SelectionRectangle);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Binds every shape command to its handler, watches for the data context becoming null,
        /// adds the selection layer to the canvas and attaches the stylus force plug-in.
        /// </summary>
        public ShapeEditor()
        {
            applicationMode = CommonServiceLocator.ServiceLocator.Current.GetInstance<IApplicationMode>();
            
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.Crop, Crop_Executed, Crop_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.CropStart, CropStart_Executed,
                CropStart_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.CropToFill, CropToFill_Executed,
                CropToFill_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.CropToFit, CropToFit_Executed,
                CropToFit_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.CropToShape, CropToShape_Executed,
                CropToShape_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.CropAspectRatio, CropAspectRatio_Executed,
                CropAspectRatio_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.BringForward, BringForward_Executed, BringForward_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.BringToFront, BringToFront_Executed, BringToFront_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.SendBackward, SendBackward_Executed, SendBackward_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.SendToBack, SendToBack_Executed, SendToBack_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignLeft, ShapeAlignLeft_Executed, ShapeAlign_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignCenter, ShapeAlignCenter_Executed, ShapeAlign_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignRight, ShapeAlignRight_Executed, ShapeAlign_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignTop, ShapeAlignTop_Executed, ShapeAlign_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignMiddle, ShapeAlignMiddle_Executed, ShapeAlign_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignBottom, ShapeAlignBottom_Executed, ShapeAlign_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeDistributeHorizontal, ShapeDistributeHorizontal_Executed, ShapeDistribute_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeDistributeVertical, ShapeDistributeVertical_Executed, ShapeDistribute_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignToSlide, ShapeAlignToAnchor_Executed, ShapeAlignToAnchor_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.ShapeAlignSelectedObjects, ShapeAlignSelectedObjects_Executed, ShapeAlignSelectedObjects_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.Group, Group_Executed, Group_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.Ungroup, Ungroup_Executed, Ungroup_CanExecute));
            CommandBindings.Add(new EditCommandBinding(OfficeCommandsBase.DuplicateShape, DuplicateShape_Executed, DuplicateShape_CanExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, SelectAll_Executed, SelectAll_CanExecute));
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.SaveAsPictureCommon, SaveAsPicture_Executed, SaveAsPicture_CanExecute));
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.SaveOriginalPictureCommon, SaveOriginalPicture_Executed, SaveOriginalPicture_CanExecute));
            
            // Only the transition to a null data context is acted on; other changes are ignored
            // here.
            DataContextChanged += this.ShapeEditor_DataContextChanged;
            
            Children.Add(ShapeSelectionLayer);
            
            this.StylusPlugIns.Add(this.StylusForcePlugin);
        }
        
        #endregion

        /// <summary>
        /// Called whenever the view model reports a change to a selected shape, while at least one
        /// selection exists.
        /// </summary>
        protected abstract void Draw();

        #region Methods almost equal in SpreadsheetEditor and WordEditor

        /// <summary>
        /// Continues a drag while the viewport moves under a held left button, e.g. during
        /// auto-scroll: the pointer's model position changes even though the mouse did not move.
        /// </summary>
        protected void OnViewportChanged()
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed) return;

            // Check that the pointer is over the editing area
            if (!this.IsMouseOver) return;

            // Only proceeds when the document is editable, a shape is selected and text is not
            // being edited.
            if ((EditorViewModel?.CanEditDocumentF() ?? false) &&
                EditorViewModel.HasSelectedShape &&
                !EditorViewModel.IsEditingText)
            {

                // Opens the change bracket once per drag; later calls see IsPerformingChanges and
                // skip it.
                if (!this.EditorViewModel.IsPerformingChanges && CanPerformChangesOnViewPortChanged())
                {
                    this.EditorViewModel.BeginChanges();
                }

                // An overlay that owns the mouse, such as one being resized by a handle, receives
                // the move; otherwise the whole selection is moved by the offset from the drag
                // start.
                var selection = Selections.FirstOrDefault(s => s.HasMouse);
                if (selection != null)
                {
                    selection.MouseMove(Mouse.Captured, ModelPoint);
                }
                else
                {
                    this.DragSelectedShape(this.OffsetInModel, this.DragStartModel);
                }
            }
        }
        
        /// <summary>
        /// Moves event subscriptions from the previous view model to the new one; only the two
        /// selection events are attached here, while the other handlers are attached by
        /// ViewModel_ShapeSelectionChanged once a selection exists.
        /// </summary>
        protected override void EditorViewModelChanged()
        {
            // The base class replaces the view model it follows, so the old one is read first.
            var old = this.attachedViewModel as ShapeEditorViewModel;
            base.EditorViewModelChanged();

            // All ten handlers are detached from the old model because the selection-change
            // handler may have attached any of them; detaching one that was never attached has no
            // effect.
            if (old != null)
            {
                old.ShapeSelectionChanged -= ViewModel_ShapeSelectionChanged;
                old.ShapeSelectionChanged -= this.ViewModel_ShapeSelectionChangedDraw;
                old.ShapeSelectionNeedsRefresh -= this.ViewModel_ShapeSelectionNeedsRefresh;
                old.ShapeSelectionNeedsRefresh -= this.ViewModel_ShapeSelectionNeedsRefreshDraw;
                old.ShapeChanged -= this.ViewModel_SelectedShapeChanged;
                old.OnBeginChanges -= this.ViewModel_OnBeginChanges;
                old.OnEndChanges -= this.ViewModel_OnEndChanges;
                old.CropStarted -= this.ViewModel_OnCropStarted;
                old.CropEnded -= this.ViewModel_OnCropEnded;
                old.ShapeGeometryChanged -= this.ViewModel_ShapeGeometryChanged;
            }
            
            if (EditorViewModel != null)
            {
                // The Draw variants are subscribed after the list-updating handlers, and multicast
                // delegates run in subscription order, so overlays are drawn only after Selections
                // has been updated.
                EditorViewModel.ShapeSelectionChanged += ViewModel_ShapeSelectionChanged;
                EditorViewModel.ShapeSelectionChanged += this.ViewModel_ShapeSelectionChangedDraw;
                EditorViewModel.ShapeSelectionNeedsRefresh += this.ViewModel_ShapeSelectionNeedsRefresh;
                EditorViewModel.ShapeSelectionNeedsRefresh += this.ViewModel_ShapeSelectionNeedsRefreshDraw;
            }
        }

        private void ViewModel_ShapeSelectionChangedDraw(object sender, ShapeEditorViewModel.ShapeSelectionChangedEventArgs args)
        {
            this.DrawSelections();
        }

        private void ViewModel_ShapeSelectionNeedsRefreshDraw(object sender, EventArgs e)
        {
            this.DrawSelections();
        }
        
        /// <summary>
        /// Grows the rubber-band rectangle from the drag start to the current UI pointer, creating
        /// and adding it on the first call.
        /// </summary>
        protected void DoShapeSelection()
        {
            if (!DragStart.HasValue) return;

            // Recreated if it was never made or was taken out of the canvas by
            // RemoveShapeSelection.
            if (SelectionRectangle == null || !Children.Contains(SelectionRectangle))
            {
                SelectionRectangle = new Rectangle()
                {
                    Fill = SELECTION_RECTANGLE_FILL,
                    StrokeThickness = SELECTION_RECTANGLE_STROKE_THICKNESS,
                    Stroke = SELECTION_RECTANGLE_STROKE
                };
                Children.Add(SelectionRectangle);
            }

            var mousePos = this.UIPoint;
            // Min and Abs keep the rectangle valid in any drag direction: a start at (100,50) with
            // the pointer at (40,80) gives left 40, top 50, width 60, height 30.
            Canvas.SetLeft(SelectionRectangle, Math.Min(DragStart.Value.X, mousePos.X));
            Canvas.SetTop(SelectionRectangle, Math.Min(DragStart.Value.Y, mousePos.Y));
            SelectionRectangle.Width = Math.Abs(mousePos.X - DragStart.Value.X);
            SelectionRectangle.Height = Math.Abs(mousePos.Y - DragStart.Value.Y);
        }
        
        /// <summary>
        /// Ends the rubber band and asks the view model to select the shapes inside it; both
        /// corners are taken in model space and normalised so that x1 &lt;= x2 and y1 &lt;= y2.
        /// </summary>
        protected void RemoveShapeSelection()
        {
            if (SelectionRectangle != null && Children.Contains(SelectionRectangle))
            {
                if (DragStart.HasValue)
                {
                    Children.Remove(SelectionRectangle);
                    SelectionRectangle = null;

                    // DragStart is stored in UI coordinates, so it is converted here, while
                    // ModelPoint is already in model space.
                    var p1 = UIToModel.Transform(DragStart.Value);
                    var p2 = ModelPoint;
                    float x1 = (float)Math.Min(p1.X, p2.X);
                    float y1 = (float)Math.Min(p1.Y, p2.Y);
                    float x2 = (float)Math.Max(p1.X, p2.X);
                    float y2 = (float)Math.Max(p1.Y, p2.Y);

                    DocumentLibrary.RectF rect = new DocumentLibrary.RectF(x1, y1, x2, y2);
                    
                    this.EditorViewModel?.Select(rect);
                }
            }
        }

        private void ShapeEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
            {
                this.LostDataContext();
            }
        }

        /// <summary>
        /// Removes the hover image and every overlay, including the crop overlay, so nothing from
        /// the previous document stays on the canvas.
        /// </summary>
        private void LostDataContext()
        {
            if(Children.Contains(this.HoverShape))
            {
                Children.Remove(this.HoverShape);
            }

            if (Selections != null)
            {
                foreach (var selection in Selections)
                {
                    selection.Remove();
                }
                
                this.CropShapeSelection?.Remove();
                this.CropShapeSelection = null;

                Selections.Clear();
            }
        }

        /// <summary>
        /// Handles a pointer press for shape selection, in this order: a hyperlink hit consumes the
        /// click, a click on the same shape group away from text only sets ClickOnShapeGroup, a
        /// click on the crop area while cropping is ignored, and anything else becomes a SheetHit.
        /// </summary>
        protected void AddShapeSelection(int hitCount)
        {
            if (EditorViewModel == null) return;

            var modelMousePoint = this.ModelPoint;
            this.ClickOnShapeGroup = false;
            if (!this.HandleHyperlink(modelMousePoint))
            {
                if (EditorViewModel.IsOverSameShapeGroup(modelMousePoint) && !EditorViewModel.IsOverText(modelMousePoint))
                {
                    this.ClickOnShapeGroup = true;

                    return;
                }

                if (EditorViewModel.IsCrop && EditorViewModel.IsOverCropArea(modelMousePoint))
                {
                    return;
                }

                // hitCount is the click count passed through unchanged, and MultiSelection decides
                // whether to extend the selection.
                EditorViewModel.SheetHit(modelMousePoint, hitCount, this.MultiSelection);
            }
        }

        /// <summary>
        /// Opens a change on the view model and hides the handles so they do not show a stale
        /// shape; it must be paired with CommitChangingShape, which shows them again.
        /// </summary>
        public virtual void BeginChangingShape()
        {
            EditorViewModel?.BeginChanges();
            foreach (var selection in Selections)
            {
                selection.HideHandles();
            }
        }

        public virtual void CommitChangingShape()
        {
            this.EditorViewModel?.CommitChanges();
            foreach (var selection in Selections)
            {
                selection.ShowHandles();
            }
        }

        /// <summary>
        /// Overridable gate; the base class always allows changes.
        /// </summary>
        public virtual bool CanPerformChangesOnDrag()
        {
            return true;
        }

        /// <summary>
        /// Checked by OnViewportChanged before it opens a change; returning false lets the drag
        /// continue without BeginChanges.
        /// </summary>
        public virtual bool CanPerformChangesOnViewPortChanged()
        {
            return true;
        }
        
        /// <summary>
        /// Overridable hook for ending a drag; the base class reports false.
        /// </summary>
        public virtual bool EndDragSelectedShape()
        {
            return false;
        }

        /// <summary>
        /// The base implementation ignores the drag start and moves the selection by the
        /// model-space offset alone.
        /// </summary>
        public virtual void DragSelectedShape(Point offsetInModel, Point dragStartInModel)
        {
            this.EditorViewModel?.ChangeSelectedShapePosition(offsetInModel);
        }

        /// <summary>
        /// Rebuilds the overlay list from the view model's selected ids plus their parents by
        /// computing the difference and replaying it as a selection change. Current {A,B} with
        /// needed {B,C} gives Unselected {A} and Selected {C}; Except also removes duplicate ids.
        /// </summary>
        protected virtual void ViewModel_ShapeSelectionNeedsRefresh(object sender, EventArgs e)
        {
            var necessaryIds = this.EditorViewModel.SelectedShapeIdsWithParents();
            var currentIds = new List<DocumentLibrary.ShapeIdType>();
            foreach (var selection in this.Selections)
            {
                currentIds.Add(selection.ShapeId);
            }

            var unselectIds = currentIds.Except(necessaryIds).ToList();
            var selectIds = necessaryIds.Except(currentIds).ToList();

            this.ViewModel_ShapeSelectionChanged(
                sender, new ShapeEditorViewModel.ShapeSelectionChangedEventArgs()
                {
                    Unselected = unselectIds,
                    Selected = selectIds
                });
        }

        /// <summary>
        /// Applies a selection diff: overlays for unselected ids are removed and disposed (ids with
        /// no overlay are skipped), a new overlay is appended for each selected id, and handles and
        /// external controls are refreshed.
        /// </summary>
        protected virtual void ViewModel_ShapeSelectionChanged(object sender, ShapeEditorViewModel.ShapeSelectionChangedEventArgs args)
        {
            foreach (var shapeId in args.Unselected)
            {
                var selection = Selections.Find(ss => ss.ShapeId == shapeId);
                if (selection != null)
                {
                    selection.Remove();
                    Selections.Remove(selection);
                }
            }
            
            // No check is made for an existing overlay with the same id, so callers must send only
            // ids that are not already shown.
            Selections.AddRange(args.Selected.Select(shapeId => new ShapeSelection(this, shapeId, applicationMode)));

            this.UpdateHandles();
            this.UpdateExternalControls();

            // Every handler is detached before being reattached, so each stays subscribed at most
            // once and is subscribed only while at least one overlay exists.
            this.EditorViewModel.ShapeChanged -= this.ViewModel_SelectedShapeChanged;

            this.EditorViewModel.OnBeginChanges -= this.ViewModel_OnBeginChanges;
            this.EditorViewModel.OnEndChanges -= this.ViewModel_OnEndChanges;

            this.EditorViewModel.CropStarted -= this.ViewModel_OnCropStarted;
            this.EditorViewModel.CropEnded -= this.ViewModel_OnCropEnded;

            this.EditorViewModel.ShapeGeometryChanged -= this.ViewModel_ShapeGeometryChanged;

            if (Selections.Count > 0)
            {
                this.EditorViewModel.ShapeChanged += this.ViewModel_SelectedShapeChanged;

                this.EditorViewModel.OnBeginChanges += this.ViewModel_OnBeginChanges;
                this.EditorViewModel.OnEndChanges += this.ViewModel_OnEndChanges;

                this.EditorViewModel.CropStarted += this.ViewModel_OnCropStarted;
                this.EditorViewModel.CropEnded += this.ViewModel_OnCropEnded;

                this.EditorViewModel.ShapeGeometryChanged += this.ViewModel_ShapeGeometryChanged;
            }
        }

        /// <summary>
        /// The draw function receives the image's current Source so it can reuse it, and its result
        /// becomes the new Source; a null image, such as CropImage after a crop ends, is skipped.
        /// </summary>
        private static void DrawToImage(Func<Size, Rect, ImageSource, ImageSource> drawFunc, Size pixelSize, Rect viewport, Image image)
        {
            if (image != null)
            {
                image.Source = drawFunc(pixelSize, viewport, image.Source);
            }
        }
        
        protected void DrawToHover(Func<Size, Rect, ImageSource, ImageSource> drawFunc, Size pixelSize, Rect viewport)
        {
            DrawToImage(drawFunc, pixelSize, viewport, this.HoverShape);
        }

        /// <summary>
        /// Shape previews and ink share HoverShape, so whichever draws last replaces the other's
        /// bitmap.
        /// </summary>
        protected void DrawShapes(Size pixelSize, Rect viewport)
        {
            this.DrawToHover(this.EditorViewModel.DrawSelectedShapes, pixelSize, viewport);
        }

        protected void DrawInk(Size pixelSize, Rect viewport)
        {
            this.DrawToHover(this.InkViewModel.DrawInk, pixelSize, viewport);
        }
        
        protected void DrawCrop(Size pixelSize, Rect viewport)
        {
            DrawToImage(this.EditorViewModel.DrawCrop, pixelSize, viewport, this.CropImage);
        }
        
        private void ViewModel_SelectedShapeChanged(object sender, EventArgs e)
        {
            this.Draw();
        }

        /// <summary>
        /// A new, non-hit-testable preview image is created for each change so pointer input
        /// reaches the elements beneath it.
        /// </summary>
        protected virtual void ViewModel_OnBeginChanges(object sender, EventArgs e)
        {
            this.HoverShape = new Image() {IsHitTestVisible = false};
            
            // Insert places the preview just before CropImage in crop mode, or just before
            // TextCursor otherwise, so those elements render above it; that element must be in
            // Children, since IndexOf returns -1 otherwise and Insert throws.
            Children.Insert(
                this.EditorViewModel.IsCrop
                    ? Children.IndexOf(CropImage)
                    : Children.IndexOf(TextCursor),
                this.HoverShape);
        }

        /// <summary>
        /// Removes the preview added by ViewModel_OnBeginChanges; the image itself is left in the
        /// field.
        /// </summary>
        protected virtual void ViewModel_OnEndChanges(object sender, EventArgs e)
        {
            Children.Remove(this.HoverShape);
        }

        private void RemoveExternalControl()
        {
            if (Selections != null && Selections.Count > 0)
            {
                foreach (var selection in Selections)
                {
                    selection.RemoveExternalControl();
                }
            }
        }

        /// <summary>
        /// Hook called when the first overlay has no external control yet; the base adds none.
        /// </summary>
        protected virtual void DoAddExternalControls()
        {
        }

        protected virtual void DoRefreshExternalControls()
        {
        }

        /// <summary>
        /// The base always removes, so overlays get no external controls unless a subclass returns
        /// false here.
        /// </summary>
        protected virtual bool ShouldRemoveExternalControls()
        {
            return true;
        }

        /// <summary>
        /// Removes, adds or refreshes the external controls of the overlays. An override of
        /// ShouldRemoveExternalControls that returns false must make sure Selections is non-empty,
        /// because the next branch reads Selections[0].
        /// </summary>
        protected void UpdateExternalControls()
        {
            if (ShouldRemoveExternalControls())
            {
                RemoveExternalControl();
            }
            else if (!this.Selections[0].HasExternalControl)
            {
                DoAddExternalControls();
            }
            else
            {
                DoRefreshExternalControls();
            }
        }

        /// <summary>
        /// Clears every overlay's handles and refreshes its borders, then gives handles only to a
        /// lone non-group overlay; a group plus one plain shape gives the plain shape handles,
        /// while two plain shapes get none.
        /// </summary>
        protected void UpdateHandles()
        {
            foreach (var selection in Selections)
            {
                selection.RemoveHandles();
                selection.UpdateShapeBorders();
            }

            var handledSelections = this.Selections.Where(s => !s.IsShapeGroup);
            if (handledSelections.Count() == 1)
            {
                handledSelections.First().AddHandles();
            }
        }

        /// <summary>
        /// Redraws each overlay, then the crop overlay if one exists.
        /// </summary>
        protected virtual void DrawSelections()
        {
            foreach (var selection in this.Selections)
            {
                selection.Draw();
            }

            this.DrawCropSelection();
        }

        #endregion

        #region Keyboard handling

        protected static bool IsArrowKeyDown
        {
            get
            {
                return (ARROW_KEYS.Any(Keyboard.IsKeyDown));
            }
        }

        /// <summary>
        /// Arrow keys held with Shift change the shape through SqueezeSelectedShape; without Shift
        /// they nudge it. Only one key is acted on per call, checked in the order Up, Down, Left,
        /// Right, and the change bracket is opened if it is not already.
        /// </summary>
        protected void HandleArrowKeysDown(bool RTL = false)
        {
            if (this.EditorViewModel == null) return;
            
            if (!this.EditorViewModel.IsPerformingChanges)
            {
                BeginChangingShape();
            }
            
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (Keyboard.IsKeyDown(Key.Up))
                {
                    this.EditorViewModel.SqueezeSelectedShape(true, false, true);
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    this.EditorViewModel.SqueezeSelectedShape(false, false, true);
                }
                else if (Keyboard.IsKeyDown(Key.Left))
                {
                    this.EditorViewModel.SqueezeSelectedShape(false, true, false);
                }
                else if (Keyboard.IsKeyDown(Key.Right))
                {
                    this.EditorViewModel.SqueezeSelectedShape(true, true, false);
                }
            }
            else
            {
                // In right-to-left layout the horizontal keys swap direction, so Right moves by
                // -MOVE_STEP.
                if (Keyboard.IsKeyDown(Key.Up))
                {
                    this.MoveByKeys.Y -= MOVE_STEP;
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    this.MoveByKeys.Y += MOVE_STEP;
                }
                else if ((Keyboard.IsKeyDown(Key.Left) && !RTL) || (RTL && Keyboard.IsKeyDown(Key.Right)))
                {
                    this.MoveByKeys.X -= MOVE_STEP;
                }
                else if ((Keyboard.IsKeyDown(Key.Right) && !RTL) || (RTL && Keyboard.IsKeyDown(Key.Left)))
                {
                    this.MoveByKeys.X += MOVE_STEP;
                }

                // The accumulated offset is passed each time, so three Right presses within one
                // change send (1,0), then (2,0), then (3,0) relative to where the shape was when
                // the change began.
                this.EditorViewModel.ChangeSelectedShapePosition(this.MoveByKeys);
            }
        }

        /// <summary>
        /// Releasing any arrow key closes an open change; the offset is reset first so the next
        /// change starts from zero.
        /// </summary>
        protected void HandleArrowKeysUp(Key key)
        {
            if (ARROW_KEYS.Any(k => k == key))
            {
                if (this.EditorViewModel?.IsPerformingChanges ?? false)
                {
                    this.MoveByKeys = new Point();
                    this.CommitChangingShape();
                }
            }
        }

        #endregion

        private void DrawCropSelection()
        {
            CropShapeSelection?.Draw();
        }

        /// <summary>
        /// Hook for subclasses; returning true makes AddShapeSelection treat the click as handled.
        /// </summary>
        public virtual bool HandleHyperlink(Point modelPoint)
        {
            return false;
        }

        /// <summary>
        /// Finds the overlay for the view model's primary selected shape; ?? binds tighter than ?:,
        /// so this yields null when no shape is selected or when no overlay has that id.
        /// </summary>
        private ShapeSelection SelectedShape
        {
            get
            {
                return EditorViewModel?.HasSelectedShape ?? false ? Selections.Find(ss => ss.ShapeId == EditorViewModel.SelectedShapeId) : null;
            }
        }

        /// <summary>
        /// Starts a crop for the selected shape's overlay and does nothing if there is none.
        /// </summary>
        protected virtual void ViewModel_OnCropStarted(object sender, EventArgs e)
        {
            var shape = this.SelectedShape?.ShapeId;
            if (shape == null)
            {
                return;
            }

            this.CropShapeSelection = new CropShapeSelection(this, shape, applicationMode);
            this.SelectedShape.ToggleCrop(true);

            // A fresh, non-hit-testable crop image is placed just below the text cursor.
            CropImage = new Image() {IsHitTestVisible = false};
            Children.Insert(Children.IndexOf(TextCursor), CropImage);
            
            // Opens the preview directly so HoverShape exists for the whole crop, then detaches
            // the begin and end handlers so changes made during the crop do not recreate or remove
            // it.
            this.ViewModel_OnBeginChanges(null, EventArgs.Empty);

            this.EditorViewModel.OnBeginChanges -= this.ViewModel_OnBeginChanges;
            this.EditorViewModel.OnEndChanges -= this.ViewModel_OnEndChanges;
        }

        /// <summary>
        /// Undoes ViewModel_OnCropStarted: removes the crop image, the crop overlay and the
        /// preview, then returns keyboard focus to the editor.
        /// </summary>
        protected virtual void ViewModel_OnCropEnded(object sender, EventArgs e)
        {
            if (CropImage != null)
            {
                Children.Remove(CropImage);
                CropImage = null;
            }
            
            this.CropShapeSelection?.Remove();
            this.CropShapeSelection = null;
            
            this.ViewModel_OnEndChanges(null, EventArgs.Empty);
            // The begin and end handlers are reattached only if a shape is still selected;
            // removing them before adding keeps each subscribed at most once.
            if (EditorViewModel?.HasSelectedShape ?? false)
            {
                this.SelectedShape?.ToggleCrop(false);
                this.EditorViewModel.OnBeginChanges -= this.ViewModel_OnBeginChanges;
                this.EditorViewModel.OnBeginChanges += this.ViewModel_OnBeginChanges;
                this.EditorViewModel.OnEndChanges -= this.ViewModel_OnEndChanges;
                this.EditorViewModel.OnEndChanges += this.ViewModel_OnEndChanges;
            }

            this.Focus();
        }

        /// <summary>
        /// A geometry change can move handles and external controls without changing the selection,
        /// so both are refreshed.
        /// </summary>
        private void ViewModel_ShapeGeometryChanged(object sender, EventArgs e)
        {
            this.UpdateHandles();
            this.UpdateExternalControls();
        }

        #region CanExecute

        /// <summary>
        /// Enabled whenever any crop is available, whereas Crop_Executed toggles cropping only when
        /// CanCrop holds.
        /// </summary>
        public void Crop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.AnyCropAvailable ?? false;
        }
        
        public void Crop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (EditorViewModel?.CanCrop ?? false)
            {
                this.EditorViewModel.ToggleCrop();
            }
        }
        
        public void CropStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanCrop ?? false;
        }
        
        /// <summary>
        /// Toggles cropping without checking CanCrop again; its CanExecute already requires it.
        /// </summary>
        public void CropStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.ToggleCrop();
        }
        
        public void CropToFill_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanCrop ?? false;
        }
        
        public void CropToFill_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.CropToFill();
        }
        
        public void CropToFit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanCrop ?? false;
        }
        
        public void CropToFit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.CropToFit();
        }
        
        public void CropToShape_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanCropToShape ?? false;
        }
        
        public void CropToShape_Executed(object sender, ExecutedRoutedEventArgs e)
        { }
        
        public void CropAspectRatio_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanCrop ?? false;
        }
        
        public void CropAspectRatio_Executed(object sender, ExecutedRoutedEventArgs e)
        { }
        
        /// <summary>
        /// The z-order commands each pair a view model capability flag with the matching reorder
        /// call, and every one does nothing without a view model.
        /// </summary>
        private void BringForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanBringForward ?? false;
        }
        
        private void BringForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.BringForward();
        }
        
        private void BringToFront_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanBringToFront ?? false;
        }
        
        private void BringToFront_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.BringToFront();
        }
        
        private void SendBackward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanSendBackward ?? false;
        }
        
        private void SendBackward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SendBackward();
        }
        
        private void SendToBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanSendToBack ?? false;
        }
        
        private void SendToBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SendToBack();
        }
        
        /// <summary>
        /// All six alignment commands share this check, and both distribution commands share the
        /// next.
        /// </summary>
        private void ShapeAlign_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanAlignShapes ?? false;
        }
        
        private void ShapeDistribute_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanDistributeShapes ?? false;
        }
        
        /// <summary>
        /// These two commands choose the reference that later alignments use instead of aligning
        /// anything themselves.
        /// </summary>
        private void ShapeAlignToAnchor_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanAlignToAnchorReference ?? false;
        }
        
        private void ShapeAlignSelectedObjects_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanAlignSelectedObjectsReference ?? false;
        }

        private void ShapeAlignLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.AlignSelectedShapes(DocumentLibrary.ShapeAlignment.ALIGN_LEFT);
        }

        private void ShapeAlignCenter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.AlignSelectedShapes(DocumentLibrary.ShapeAlignment.ALIGN_CENTER);
        }

        private void ShapeAlignRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.AlignSelectedShapes(DocumentLibrary.ShapeAlignment.ALIGN_RIGHT);
        }

        private void ShapeAlignTop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.AlignSelectedShapes(DocumentLibrary.ShapeAlignment.ALIGN_TOP);
        }

        private void ShapeAlignMiddle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.AlignSelectedShapes(DocumentLibrary.ShapeAlignment.ALIGN_MIDDLE);
        }

        private void ShapeAlignBottom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.AlignSelectedShapes(DocumentLibrary.ShapeAlignment.ALIGN_BOTTOM);
        }

        private void ShapeDistributeHorizontal_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.DistributeSelectedShapes(DocumentLibrary.ShapeDistribution.DISTRIBUTE_HORIZONTALLY);
        }

        private void ShapeDistributeVertical_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.DistributeSelectedShapes(DocumentLibrary.ShapeDistribution.DISTRIBUTE_VERTICALLY);
        }

        private void ShapeAlignToAnchor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SetShapeAlignmentReference(DocumentLibrary.ShapeAlignmentReference.ALIGN_TO_ANCHOR);
        }

        private void ShapeAlignSelectedObjects_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SetShapeAlignmentReference(DocumentLibrary.ShapeAlignmentReference.ALIGN_SELECTED_OBJECTS);
        }

        /// <summary>
        /// Grouping, ungrouping, duplication, select-all and the two picture-saving commands follow
        /// the same pattern: a flag from the view model for CanExecute and one view model call to
        /// execute.
        /// </summary>
        private void Group_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanGroup ?? false;
        }

        private void Group_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.Group();
        }

        private void Ungroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanUngroup ?? false;
        }

        private void Ungroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.Ungroup();
        }

        private void DuplicateShape_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanDuplicateShapes ?? false;
        }

        private void DuplicateShape_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.DuplicateShapes();
        }

        private void SelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanSelectAllShapes ?? false;
        }

        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SelectAllShapes();
        }

        private void SaveAsPicture_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanSaveAsPicture ?? false;
        }

        private void SaveAsPicture_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SaveAsPicture();
        }

        private void SaveOriginalPicture_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditorViewModel?.CanSaveOriginalPicture ?? false;
        }

        private void SaveOriginalPicture_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.EditorViewModel?.SaveOriginalPicture();
        }

        /// <summary>
        /// Starts a stroke at the current model point with the current stylus force and makes sure
        /// a preview image is on the canvas; appending it at the end draws it above the other
        /// children.
        /// </summary>
        public void BeginInkSubpath()
        {
            InkViewModel?.BeginInkSubpath(ModelPoint, StylusForcePlugin.StylusForce);

            if (this.HoverShape == null
                || !this.Children.Contains(this.HoverShape))
            {
                this.HoverShape = new Image() {IsHitTestVisible = false, Opacity = 1.0};

                Children.Add(this.HoverShape);
            }
        }

        public void AddInkPoint()
        {
            this.InkViewModel?.AddInkPoint(this.ModelPoint, this.StylusForcePlugin.StylusForce);
        }

        /// <summary>
        /// The preview is removed before the subpath is ended.
        /// </summary>
        public void EndInkSubpath()
        {
            if (this.HoverShape != null
                && this.Children.Contains(this.HoverShape))
            {
                this.Children.Remove(this.HoverShape);
            }

            this.InkViewModel?.EndInkSubpath();
        }

        public void EndInking()
        {
            this.InkViewModel?.EndInking();
        }

        /// <summary>
        /// Erases at the current point and returns the affected area as reported by the ink view
        /// model, or a default RectF when no ink view model is attached.
        /// </summary>
        public DocumentLibrary.RectF EraseInk()
        {
            return this.InkViewModel?.EraseInk(this.ModelPoint, this.StylusForcePlugin.StylusForce)
                   ?? new DocumentLibrary.RectF();
        }

        public void EndInkErasing()
        {
            this.InkViewModel?.EndInkErasing();
        }

        public void StopInkErasingMode()
        {
            this.InkViewModel?.StopInkErasingMode();
        }

        /// <summary>
        /// Returns the precise-eraser cursor only for a precise eraser; with no ink view model the
        /// comparison is null == ERASER_PRECISE, which is false, so the stroke cursor is returned.
        /// </summary>
        public Cursor EraserCursor
        {
            get
            {
                return this.InkViewModel?.Eraser.Type == DocumentLibrary.EraserType.ERASER_PRECISE
                   ? PRECISE_ERASEER_CURSOR.Value
                   : STROKE_ERASEER_CURSOR.Value;
            }
        }

        public void ClearInk()
        {
            this.InkViewModel?.ClearInk();
        }
        
        /// <summary>
        /// Callback from ShapeSelection.IPositionListener with the control's alignment; the base
        /// does nothing.
        /// </summary>
        public virtual void OnPositionChanged(ShapeSelection.HorizontalControlAlignment a_hAlign, ShapeSelection.VerticalControlAlignment a_vAlign)
        {
        }

        #endregion
    }
}
