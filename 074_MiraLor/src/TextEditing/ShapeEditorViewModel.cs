/*
 * Provides the editing logic behind a shape sheet: hit testing, selection, crop mode, geometry
 * changes, z-order, alignment, grouping and clipboard text. It extends the text editor view model
 * and passes every call to the shape sheet editor exposed by the base class. Every selection
 * change goes through ModifyShapeSelection. That method snapshots the selected ids and the chart
 * element before running the change, then diffs them to raise ShapeSelectionChanged, crop and
 * alignment notifications and the AfterShapeSelect hook. Edits either open and commit their own
 * change (ChangeShapeProperty) or act only inside a change that is already open (ChangeShape).
 * Optional constructor delegates let the host replace the default behaviours.
 */
using DocumentLibrary;
using MiraLor.Commands;
using MiraLor.Utils;
using QuareFen.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using static DocumentLibrary.ShapesSheetEditor;

namespace TextEditing
{
    public class ShapeEditorViewModel : TextEditorViewModel
    {
        #region Members

        /// <summary>
        /// Tolerance passed to every point hit test and chart element lookup in this class.
        /// </summary>
        private const float HIT_TOLERANCE = 10.1f;

        /// <summary>
        /// Created on first access of CropAspectRatioCmd and reused afterwards.
        /// </summary>
        private System.Windows.Input.ICommand cropAspectRatioCmd;
        public event EventHandler CropStarted;

        public event EventHandler CropEnded;

        public event EventHandler ShapeGeometryChanged;
        #endregion

        #region Events

        /// <summary>
        /// Rised when shape selection changes with one or more items added/removed
        /// </summary>
        public event EventHandler<ShapeSelectionChangedEventArgs> ShapeSelectionChanged;
        /// <summary>
        /// Rised when shape selection must be refreshed because something beyond selection changed (e.g. a chart element to be selected)
        /// </summary>
        public event EventHandler ShapeSelectionNeedsRefresh;

        /// <summary>
        /// Public and settable after construction; the constructor default returns true for every
        /// index.
        /// </summary>
        public Func<int, bool> MustHideDecorations;

        /// <summary>
        /// Carries the ids that left and joined the selection, computed as set differences in
        /// ModifyShapeSelection; both start as empty arrays.
        /// </summary>
        public class ShapeSelectionChangedEventArgs : EventArgs
        {
            public IEnumerable<ShapeIdType> Unselected = Array.Empty<ShapeIdType>();

            public IEnumerable<ShapeIdType> Selected = Array.Empty<ShapeIdType>();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Casts the base class implementer; the constructor only accepts an ICommonShapeEditor, so
        /// the cast holds for anything passed through it.
        /// </summary>
        private ICommonShapeEditor ShapeImplementer => (ICommonShapeEditor)Implementer;

        protected int Idx => ShapeImplementer.Idx;
        /// <summary>
        /// Always reads selection slot 0, so callers check HasSelectedShape first or the selection
        /// is known to be non-empty.
        /// </summary>
        private Shape SelectedShape => ShapesSheetEditor.getSelectedShape(0);
        public ShapeIdType SelectedShapeId => SelectedShape.getShapeId();

        /// <summary>
        /// Returns false when nothing is selected, and also when the selected shape is null.
        /// </summary>
        public bool IsSelectedShapeTextBox => HasSelectedShape ? SelectedShape?.isTextBox() ?? false : false;

        private Action BeforeShapeSelect { get; }
        private Action<bool> AfterShapeSelect { get; }
        public Action<Point, int, bool> SheetHit { get; }
        public Action AfterSheetChange { get; }

        private Func<bool> CanGroupImpl { get; }

        private Func<ShapeIdType, bool> IsMedia { get; }

        public Func<bool> IsInsideRootShape { get; }
        public Action SwitchToRootShapeSelection { get; }

        private Func<List<ShapeIdType>> SelectedShapeIds { get; }

        #endregion
        /// <summary>
        /// Every optional delegate is replaced by a default, so members call them without null
        /// checks. The hooks default to no-ops, IsMedia and IsInsideRootShape default to false, and
        /// grouping defaults to the sheet editor's own check. The selection snapshot defaults to
        /// SelectedShapeIdsWithParents, and sheet hits default to SheetHitImpl.
        /// </summary>
        public ShapeEditorViewModel(ICommonShapeEditor implementer, Action afterBeginChanges = null, Action afterCommitChanges = null, Func<bool> canEditDocument = null, Action beforeShapeSelect = null, Action<bool> afterShapeSelect = null, Action afterShapeChange = null, Action afterSheetChange = null, Func<bool> canGroup = null, Func<ShapeIdType, bool> isMedia = null, Func<bool> isInsideRootShape = null, Func<List<ShapeIdType>> selectedShapeIds = null, Action switchToRootShapeSelection = null, Action<Point, int, bool> sheetHit = null, Func<int, bool> mustHideDecorations = null, IEditCommandFactory editCommandFactory = null)
            : base(implementer, afterBeginChanges, afterCommitChanges, afterShapeChange, canEditDocument, editCommandFactory)
        {
            BeforeShapeSelect = beforeShapeSelect ?? (() => { });
            AfterShapeSelect = afterShapeSelect ?? (_ => { });
            AfterSheetChange = afterSheetChange ?? (() => { });
            // The default requires editable document, a selection and the sheet editor's
            // permission, checked in that order.
            CanGroupImpl = canGroup ?? (() => CanEditDocumentF() && HasSelectedShape && ShapesSheetEditor.canGroupSelection());
            IsMedia = isMedia ?? (_ => false);
            IsInsideRootShape = isInsideRootShape ?? (() => false);
            SwitchToRootShapeSelection = switchToRootShapeSelection ?? (() => { });
            SelectedShapeIds = selectedShapeIds ?? SelectedShapeIdsWithParents;
            SheetHit = sheetHit ?? SheetHitImpl;
            MustHideDecorations = mustHideDecorations ?? (_ => true);
        }

        /// <summary>
        /// Hit tests are refused while a change is open, unless that change is text editing, so a
        /// drag in progress is not interrupted by new hits.
        /// </summary>
        public bool CanHitTest => !IsPerformingChanges || IsEditingText;

        public Shape SheetHitShape(Point point) => SheetHitShape(point, Idx);
        /// <summary>
        /// Returns null when hit testing is not allowed or no sheet editor is set.
        /// </summary>
        public Shape SheetHitShape(Point point, int sheetIndex) =>
            CanHitTest ?
             ShapesSheetEditor?.getShape(point, sheetIndex, HIT_TOLERANCE) : null;

        public Shape SheetHitShapeIgnoreCompounds(Point point) =>
            CanHitTest ?
            ShapesSheetEditor?.getFirstShapeIgnoringCompoundShapes(point, Idx,HIT_TOLERANCE) : null;

        public Shape SheetHitMultiShape(Point point) =>
            CanHitTest ?
            ShapesSheetEditor?.getShapeForMultipleSelection(point, Idx, HIT_TOLERANCE) : null;

        public Shape SheetHitText(Point point) => SheetHitText(point, Idx);
        
        /// <summary>
        /// Finds the first hittable text at the point, then filters out chart element text unless
        /// it is the one being edited. Otherwise the chart must already have the selection inside
        /// it with that element selected. The first click on a chart therefore selects the chart
        /// rather than entering its labels.
        /// </summary>
        public Shape SheetHitText(Point point, int sheetIndex)
        {
            Shape text = SheetHitFirstHittableText(point, sheetIndex);
            if (text == null)
                return null;
            // text is chart element
            if (isShapeChartElement(text) && !ShapesSheetEditor.isEditingTextOfShape(text))
            {
                // A chart element is not hit, if the sheet selection is not inside the chart, or the chart element is not currently selected
                if (!ShapesSheetEditor.isSelectionInsideChart() || !ShapesSheetEditor.isShapeSelectedChartElement(text))
                    return null;
            }
            return text;
        }

        private Shape SheetHitFirstHittableText(Point point, int sheetIndex) =>
            CanHitTest ?
            ShapesSheetEditor?.getFirstHittableText(point, sheetIndex, HIT_TOLERANCE) : null;

        /// <summary>
        /// Null unless a shape is selected and the chart editor reports an element selection.
        /// </summary>
        public ChartElementId GetChartElementId() => HasSelectedShape && HasSelectedChartElement
             ? ShapesSheetEditor?.getSelectedChartElementId() : null;

        /// <summary>
        /// Asks the chart editor for details only when the current element id exists and reports
        /// itself valid.
        /// </summary>
        public ElementSelectionInfo GetChartElementSelectionInfo() =>
            GetChartElementId()?.valid() == true
            ? ChartEditor?.getElementSelectionInfo()
            : null;

        private IChartEditor ChartEditor => ShapesSheetEditor?.getChartEditor();
        public IChartEditor GetChartEditor() => ShapesSheetEditor?.getChartEditor();

        public bool HasSelectedChartElement => ChartEditor?.hasElementSelection() ?? false;

        public void SelectChartElement(ChartElementId elId)
        {
            // If we are editing the text of a chart title and we select another element stop text editing
            if (IsEditingText)
            {
                // Stops editing before the selection moves, so the edited text is not left open on
                // an element that is no longer selected.
                StopTextEditing();
            }

            ModifyShapeSelection(() => ShapesSheetEditor?.selectChartElement(elId));
        }

        /// <summary>
        /// True only when exactly one shape is selected, that shape is its own root (a top-level
        /// group), and the point hits a different shape under the same root. In other words, the
        /// pointer is over a child of the selected group. Example: group G selected, pointer over
        /// its child C: selRoot G equals the selected id G and C's root G, and C differs from G, so
        /// true.
        /// </summary>
        public bool IsOverSameShapeGroup(Point point)
        {
            int selIdx = ShapesSheetEditor.getSelectionCount();
            if (selIdx != 1) return false;
            var shape = SheetHitShape(point);
            if (shape == null) return false;
            var selectedShapeId = SelectedShape.getShapeId();
            var selRoot = ShapesSheetEditor.getSelectedShapeRoot(0).getShapeId();
            var shapeId = shape.getShapeId();
            var shapeRoot = shape.getRoot().getShapeId();
            return selRoot == selectedShapeId && selRoot == shapeRoot && shapeId != shapeRoot;
        }

        /// <summary>
        /// Looks for a chart element under the point only when the selection is inside a chart or
        /// the only selected shape is a chart. It returns true just when the selected chart element
        /// is the parent of the element found.
        /// </summary>
        public bool IsOverChildOfSelectedChartElement(Point pt)
        {
            // A chart element is selected we hit test only into this children
            if (ShapesSheetEditor == null)
                return false;

            if (ShapesSheetEditor.isSelectionInsideChart() || ShapesSheetEditor.isTheOnlySelectedShapeChart())
            {
                var childChartEltId = ShapesSheetEditor.getChartElementIdAtPosition(pt, HIT_TOLERANCE);
                if (childChartEltId != null)
                {
                    return ShapesSheetEditor.getChartEditor().isSelectedChartElementParentOf(childChartEltId);
                }
            }

            return false;
        }

        public bool IsOverShape(Point pt) => SheetHitShape(pt) != null;
        public bool IsOverText(System.Windows.Point pt) => SheetHitText(pt) != null;

        public bool IsCrop
        {
            // False when crop mode is not applicable or no editor exists; otherwise reports
            // whether crop mode is active.
            get => ShapesSheetEditor?.isCropModeApplicable() ?? false ? ShapesSheetEditor?.isCropModeActive() ?? false : false;
            set { }
        }

        /// <summary>
        /// Maps the screen point into the picture's own coordinates by inverting the crop matrix,
        /// then tests it against the picture frame. Outside the picture, the point still counts
        /// when the shape hit there is the currently selected one.
        /// </summary>
        public bool IsOverCropArea(Point point)
        {
            var pictureFrame = new RectF();
            var matrix = new Matrix3();
            ShapesSheetEditor?.cropModeGetPictureFrame(pictureFrame, matrix);
            matrix.invert();
            var p = new PointF((float)point.X, (float)point.Y);
            matrix.mapPointF(p);
            if (!pictureFrame.contains(p.x, p.y))
            {
                var currentSelection = SelectedShape.getShapeId();
                var shapeId = SheetHitShape(point)?.getShapeId();
                return currentSelection == shapeId;
            }
            else
                return true;

        }

        /// <summary>
        /// Snapshot-run-diff wrapper for any selection change. It calls the before hook and
        /// captures the selected ids, crop state and chart element id. Then it runs the action and
        /// diffs the ids. It raises ShapeSelectionChanged and the crop and alignment notifications,
        /// and passes the host hook whether the chart selection changed. Callers may pass
        /// selectedBefore when they captured the selection earlier themselves.
        /// </summary>
        public void ModifyShapeSelection(Action action, List<ShapeIdType> selectedBefore = null)
        {
            // Every change that modifies selection must pass this function
            // This function needs for the chart since the chart selection needs the master selected shape throught DLL
            BeforeShapeSelect();
            if (selectedBefore == null) selectedBefore = SelectedShapeIds();

            bool wasCrop = IsCrop;
            ChartElementId chartElId = GetChartElementId();
            action.Invoke();

            // Crop mode can be left as a side effect of the action (e.g. selecting another shape),
            // so listeners get CropEnded here.
            if (wasCrop && !IsCrop)
            {
                OnCropEnded();
            }
            ChartElementId newChartElId = GetChartElementId();

            var selectedAfter = SelectedShapeIds();
            var unselected = selectedBefore.Except(selectedAfter).ToList();
            var selected = selectedAfter.Except(selectedBefore).ToList();
            ShapeSelectionChanged?.Invoke(this, new ShapeSelectionChangedEventArgs() { Unselected = unselected, Selected = selected });
            NotifyCrop();

            // Change is true when ids were added or removed, or the order of the ids differs, or
            // any of type, index or secondary index of the chart element differs. Example: before
            // [A,B], after [B,A] gives empty diffs but SequenceEqual is false, so true. Two null
            // element ids compare equal on every part, so they count as unchanged.
            bool chartSelectionChanged = (unselected.Count > 0 || selected.Count > 0)
                || ((!selectedBefore.Select(id => id.getValue()).SequenceEqual(selectedAfter.Select(id => id.getValue()))) || (!(newChartElId?.getType() == chartElId?.getType() && newChartElId?.getIndex() == chartElId?.getIndex() && newChartElId?.getSecondaryIndex() == chartElId?.getSecondaryIndex())));
            if (chartSelectionChanged)
            {
                RaisePropertyChanged(nameof(IsOnlyChartSelected));
            }
            NotifyAlign();
            AfterShapeSelect(chartSelectionChanged);
        }

        /// <summary>
        /// The alignment availability and reference flags all depend on the selection, so they are
        /// refreshed together after each selection change and after changing the reference.
        /// </summary>
        private void NotifyAlign()
        {
            RaisePropertyChanged(nameof(CanAlignShapes));
            RaisePropertyChanged(nameof(CanDistributeShapes));
            RaisePropertyChanged(nameof(CanAlignToAnchorReference));
            RaisePropertyChanged(nameof(CanAlignSelectedObjectsReference));
            RaisePropertyChanged(nameof(IsShapeAlignToAnchor));
            RaisePropertyChanged(nameof(IsShapeAlignSelectedObjects));
        }

        /// <summary>
        /// When the selection is inside a group or chart, the root id is placed before the selected
        /// ids, so the container counts as selected too. Example: entering group G to select child
        /// C turns [G] into [G, C], and the diff reports only C as selected.
        /// </summary>
        public List<ShapeIdType> SelectedShapeIdsWithParents()
        {
            var selids = new List<ShapeIdType>();
            if (IsInsideShapeGroupOrChart)
            {
                selids.Add(SelectedShape.getRoot().getShapeId());
            }
            var selectedIds = ShapesSheetEditor.GetSelectedShapeIds();
            selids.AddRange(selectedIds);
            return selids;
        }

        public bool IsInsideShapeGroupOrChart => HasSelectedShape && (ShapesSheetEditor.isSelectionInsideGroup() || ShapesSheetEditor.isNestedShapeSelectionInsideChart());
        public bool IsInsideShapeGroup => HasSelectedShape && ShapesSheetEditor.isSelectionInsideGroup();
        public bool IsInsideChart => HasSelectedShape && ShapesSheetEditor.isNestedShapeSelectionInsideChart();

        public bool IsChartElementSelected => ShapesSheetEditor?.hasChartElementSelection() ?? false;
        public bool IsOnlyChartSelected => ShapesSheetEditor?.hasChartSelection() ?? false;

        #region Crop
        /// <summary>
        /// Does nothing unless crop mode applies. When no editor exists both nullable comparisons
        /// are false, so neither branch runs.
        /// </summary>
        public virtual void ToggleCrop()
        {
            if (ShapesSheetEditor?.isCropModeApplicable() == true)
            {
                if (ShapesSheetEditor?.isCropModeActive() == false)
                {
                    StartCrop();
                }
                else if (ShapesSheetEditor?.isCropModeActive() == true)
                {
                    EndCrop();
                }
            }
        }

        public virtual void OnCropStarted()
        {
            CropStarted?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(IsCrop));
        }
        public virtual void OnCropEnded()
        {
            CropEnded?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(IsCrop));
        }
        public virtual void OnShapeGeometryChanged()
        {
            ShapeGeometryChanged?.Invoke(this, EventArgs.Empty);
        }

        private void StartCrop()
        {
            ShapesSheetEditor?.cropModeStart();
            OnCropStarted();
        }
        private void EndCrop()
        {
            ShapesSheetEditor?.cropModeEnd();
            OnCropEnded();
        }
        /// <summary>
        /// Runs the crop operation as a committed shape property change. The shape-changed
        /// notification follows only when crop mode was active before, since then the picture
        /// geometry moved.
        /// </summary>
        private void DoCropAction(Action action)
        {
            var wasCrop = IsCrop;
            ChangeShapeProperty(action);
            // restart text/audio highlighting, shape geometry changed
            if (wasCrop)
            {
                OnShapeChanged();
            }
        }

        public void CropToFill()
        {
            DoCropAction(() => ShapesSheetEditor?.cropModeFill());
        }

        public void CropToFit()
        {
            DoCropAction(() => ShapesSheetEditor?.cropModeFit());
        }

        public void CropToShape(ShapeType shapeType)
        {
            // Geometry listeners are raised inside the change, before it is committed.
            DoCropAction(() => { ShapesSheetEditor?.cropToShape(shapeType); OnShapeGeometryChanged(); });
        }

        /// <summary>
        /// Expects "width:height", e.g. "4:3" gives cropModeSetAspectRatio(4, 3). A value without a
        /// colon or with non-numeric parts throws from the index access or float.Parse.
        /// </summary>
        private void CropToAspect(string param)
        {
            DoCropAction(() => ShapesSheetEditor?.cropModeSetAspectRatio(float.Parse(param.Split(':')[0]), float.Parse(param.Split(':')[1])));
        }

        /// <summary>
        /// A command parameter that is not a string falls back to a 1:1 ratio.
        /// </summary>
        public System.Windows.Input.ICommand CropAspectRatioCmd => cropAspectRatioCmd ??= CreateEditCommand(new MiraLor.DelegateCommand(param => CropToAspect(param as string ?? "1:1")));

        #endregion Crop

        /// <summary>
        /// Adapts an action to the generic overload by returning a dummy 0.
        /// </summary>
        private void ChangeShapeProperty(Action action) => ChangeShapeProperty<int>(() => { action.Invoke(); return 0; });
        /// <summary>
        /// Extended to return the function result and work with a generic parameter
        /// </summary>
        private R ChangeShapeProperty<R>(Func<R> func)
        {
            // Wrap edit command, to permit only CommitAndContinue or if begin edit based on if is set or modified
            if (!BeginEditGate.TryPassEditGate())
            {
                return default;
            }
            R result = default;
            if (IsEditingText)
            {
                result = ChangeTextShapeProperty(func);
                // set shape modified
                OnShapeChanged();
            }
            else
            {
                if (HasSelectedShape && !IsPerformingChanges)
                {
                    var wasCrop = IsCrop;
                    ShapesSheetEditor?.beginChanges();
                    result = func();
                    ShapesSheetEditor?.commitChanges();
                    if (!wasCrop && IsCrop)
                        OnCropStarted();
                    else if (wasCrop && !IsCrop)
                        OnCropEnded();

                    AfterSheetChange();
                }
            }
            return result;
        }
        #region Hit Fuctions

        /// <summary>
        /// Reads the live keyboard state, not the state at the time of the input event.
        /// </summary>
        protected static bool CtrlDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

        /// <summary>
        /// Default SheetHit handler. Text hits win; otherwise, with a selection the directly hit
        /// shape is used, and without one the root of the hit shape is used. A first click on a
        /// group therefore selects the whole group, and later clicks can reach its children.
        /// Multi-selection uses the dedicated multi-shape hit test instead. Text properties are
        /// refreshed afterwards in both modes.
        /// </summary>
        public void SheetHitImpl(Point point, int hitCount, bool multiSelection)
        {

            // Place a null check for the sheet editor, this function was called when the currentSheetEditor is set to null, fatal
            if (ShapesSheetEditor == null)
                return;

            var textHit = SheetHitText(point);
            ShapeIdType idHit = multiSelection
              ? (SheetHitMultiShape(point)?.getShapeId())
             :
              textHit?.getShapeId() ?? (HasSelectedShape ? SheetHitShape(point)?.getShapeId() : SheetHitShape(point)?.getRoot()?.getShapeId());

            bool isTextHit = textHit != null;
            if (multiSelection)
            {
                SheetHitMultipleSelection(idHit, point, hitCount, isTextHit);
            }
            else
            {
                SheetHitSingleSelection(idHit, point, hitCount, isTextHit);
            }

            UpdateTextProps();
        }

        /// <summary>
        /// Sheet hit detection when control key was pressed
        /// </summary>
        /// <param name="shapeId"></param>
        /// <param name="point"></param>
        /// <param name="hitCount"></param>
        /// <param name="textHit"></param>
        public void SheetHitMultipleSelection(ShapeIdType shapeId, Point point, int hitCount, bool textHit)
        {
            // If editing text, selecting another shape with control down is like selecting it without pressing control,
            // or first left clicking on the edited text, than adding more shapes to the selection
            if (IsEditingText && textHit && (CtrlDown || SelectedShapeId == shapeId))
            {
                // Handled as a plain click so the text cursor moves instead of the shape being
                // toggled out of the selection.
                SheetHitSingleSelection(shapeId, point, hitCount, textHit);
                return;
            }

            // If editing text, when multi-selecting always stop the text editing
            if (IsEditingText)
            {
                StopTextEditing();
            }

            if (shapeId != null)
            {
                // A null id (empty area) leaves the selection unchanged in multi-selection mode.
                MultiSelectShape(shapeId, textHit);
            }
        }

        /// <summary>
        /// Sheet hit detection when no control key was pressed
        /// </summary>
        /// <param name="shapeId"></param>
        /// <param name="point"></param>
        /// <param name="hitCount"></param>
        /// <param name="textHit"></param>
        public void SheetHitSingleSelection(ShapeIdType shapeId, Point point, int hitCount, bool textHit)
        {
            // If editing text, handle text edition then forbid reselecting the shape if it is editable text
            // If the shape is as editable text, we don't need to reselect, it is perserved automatically
            if (IsEditingText)
            {
                // Editing continues only when the click lands on text of the shape already being
                // edited.
                if (!textHit || SelectedShape.getShapeId() != shapeId)
                {
                    StopTextEditing();
                }
            }

            ModifyShapeSelection(() =>
           {
               if (HasSelectedShape)
               {
                   // Replaces the current selection when the click hits nothing, hits text while
                   // several shapes are selected, or hits a shape outside the selection and its
                   // parents. A click on an already selected shape keeps the selection. Open
                   // changes are committed first so they are not lost with the selection.
                   if (shapeId == null || (ShapesSheetEditor.getSelectionCount() > 1 && textHit) || !SelectedShapeIdsWithParents().Contains(shapeId))
                   {
                       if (IsPerformingChanges)
                           CommitChanges();
                       if (shapeId == null)
                           ShapesSheetEditor.clearShapeSelection();
                       else
                           ShapesSheetEditor.removeShapeSelection();
                   }
               }

               // Runs after the removal above, so a new shape is added only when the selection
               // ended up empty.
               if (!HasSelectedShape && shapeId != null)
               {
                   WriteDebug($"Select shape {shapeId.getValue()}");
                   ShapesSheetEditor.addShapeSelection(shapeId, Idx);
               }
           });

            // Text editing starts on the first click that selects text, without waiting for a
            // double click.
            if (!IsEditingText && CanEditText && textHit)
            {
                //Always start Editing when first select the text to enter editing mode
                StartTextEditing();
            }



            if (IsEditingText)
            {
                //Moving the cursor to the clicked position
                //Setting also the selection 
                PositionCursor(point, hitCount);
            }


            // Chart elements are reached only when the clicked shape is a chart and it is the sole
            // selection.
            if (shapeId != null && IsSelectedShapeChart(SelectionIndex(shapeId)) && ShapesSheetEditor.getSelectionCount() == 1)
            {
                ChartHit(point);
            }
        }

        public void ChartHit(Point point)
        {
            var chartEltId = ShapesSheetEditor.getChartElementIdAtPosition(point, HIT_TOLERANCE);
            if (chartEltId != null)
            {
                SelectChartElement(chartEltId);
            }
        }

        /// <summary>
        /// Guards against the -1 returned by SelectionIndex for null or unselected ids.
        /// </summary>
        public bool IsSelectedShapeChart(int selIdx) => selIdx != -1 && HasSelectedShape && ShapesSheetEditor.isSelectedShapeChart(selIdx);

        /// <summary>
        /// Toggles membership: an unselected shape is added, and a selected one is removed by its
        /// selection slot unless the click was on its text.
        /// </summary>
        private void MultiSelectShape(ShapeIdType shapeId, bool onText)
        {
            // If shape is already selected, remove selection
            // Do not remove selection if it is hit on text (will start text editing)
            int selIndex = SelectionIndex(shapeId);
            if (selIndex >= 0)
            {
                if (!onText)
                {
                    ModifyShapeSelection(() =>
                    {
                        ShapesSheetEditor.removeShapeSelection(selIndex);
                    });
                }
            }

            // If shape is not selected add selection
            else
            {
                SelectShape(shapeId);
            }
        }
        #endregion

        /// <summary>
        /// Returns -1 for a null id without asking the sheet editor.
        /// </summary>
        public int SelectionIndex(ShapeIdType shapeId) => shapeId == null ? -1 : ShapesSheetEditor.getSelectionIndex(shapeId, Idx);

        public void Select(RectF rect) => SelectShapes(ShapesSheetEditor.getShapesInRect(rect, Idx).Select(shape => shape.getShapeId()));

        public void ClearShapeSelection()
        {
            if (HasSelectedShape)
                ModifyShapeSelection(() => ShapesSheetEditor.clearShapeSelection());
        }

        /// <summary>
        /// Select-all is unavailable while text is edited.
        /// </summary>
        public bool CanSelectAllShapes => CanEditDocumentF() && !IsEditingText;

        /// <summary>
        /// Because this function is a child of both Shape and TextBox editors, we need to override correct behaviour
        /// Shape editor does not want to deselect all after enter editing text of shape which was just added
        /// TextBox editor does not want to stop editing text after double-clicking a word
        /// </summary>
        public virtual void SelectAllShapes()
        {
            // Pending changes are committed before the selection is cleared and rebuilt from every
            // shape inside the rectangle.
            if (IsPerformingChanges)
                CommitChanges();
            ClearShapeSelection();
            Select(new RectF(-10000, -10000, 10000, 10000)); // select all shapes on page 
        }

        public void SelectShape(ShapeIdType shapeId)
        {
            SelectShapes(new[] { shapeId });
        }

        public void SelectShapes(IEnumerable<ShapeIdType> shapeIds)
        {
            // Each add passes through one ModifyShapeSelection call, so listeners get a single
            // combined event; with no sheet editor nothing happens.
            if (ShapesSheetEditor != null)
                ModifyShapeSelection(() =>
            {
                foreach (var shapeId in shapeIds)
                {
                    WriteDebug($"Select shape: {shapeId.getValue()}.");
                    ShapesSheetEditor.addShapeSelection(shapeId, Idx);
                }
            });
        }


        public bool IsSelectedShapeGroup(int selIdx) => HasSelectedShape && ShapesSheetEditor.isSelectedShapeGroup(selIdx);

        /// <summary>
        /// 3D rendering is turned off only while text or a text fill is being edited on a shape
        /// that has 3D; in every other case it is allowed. Returns null and logs when there is no
        /// selection.
        /// </summary>
        public ImageSource DrawSelectedShapes(Size pixelSize, Rect viewport, ImageSource cache)
        {
            if (HasSelectedShape)
            {

                bool canDraw3D = (ShapesSheetEditor.isEditingText() || ShapesSheetEditor.getTextFillEditor()?.isPerformingChanges() == true) ? !ShapesSheetEditor.selectedShapeHas3d() : true;
                return ShapesSheetEditor.DrawShapes(pixelSize, viewport, canDraw3D, cache);
            }
            else
            {
                WriteRelease("Could not draw selected shape!");
                return null;
            }
        }

        public ImageSource DrawCrop(Size pixelSize, Rect viewport, ImageSource cache)
        {
            if (HasSelectedShape)
            {
                return ShapesSheetEditor.DrawCrop(pixelSize, viewport, cache);
            }
            else
            {
                WriteRelease("Could not draw crop!");
                return null;
            }
        }

        public IEnumerable<PointF> GetAdjustmentHandles() =>
            ShapesSheetEditor?.GetAdjustmentHandles() ?? Array.Empty<PointF>();
        public IEnumerable<PointF> GetTextAdjustmentHandles() =>
            ShapesSheetEditor?.GetTextAdjustmentHandles() ?? Array.Empty<PointF>();

        /// <summary>
        /// A negative selIdx asks for the frame of the root shape, used when inside a root shape,
        /// group or chart; otherwise the frame of that selection slot is used. If neither applies,
        /// the default-constructed frame and matrix are returned. Groups get a margin of 7 divided
        /// by zoom on each side, so it stays constant on screen; at zoom 2 each edge moves 3.5
        /// units.
        /// </summary>
        public (RectF, Matrix3) GetSelectionFrame(int selIdx, double zoom)
        {
            var frame = new RectF();
            var matrix = new Matrix3();
            if (selIdx < 0 && (IsInsideRootShape() || IsInsideShapeGroupOrChart))
                ShapesSheetEditor?.getSelectedShapeRootFrame(frame, matrix);
            else if (selIdx >= 0)
                ShapesSheetEditor?.getSelectedShapeFrame(selIdx, frame, matrix);

            // groups get a margin around their frame
            if ((selIdx < 0 && IsInsideShapeGroup) || (selIdx >= 0 && IsSelectedShapeGroup(selIdx)))
            {
                float margin = (float)(7d / zoom);
                frame.top -= margin;
                frame.bottom += margin;
                frame.left -= margin;
                frame.right += margin;
            }
            return (frame, matrix);
        }

        public (RectF, Matrix3) GetCropFrame()
        {
            var frame = new RectF();
            var matrix = new Matrix3();
            ShapesSheetEditor?.cropModeGetPictureFrame(frame, matrix);
            return (frame, matrix);
        }

        public void ResizeShape(Point anchor, int selIdx, Point offset, bool keepAspect, bool symmetricResize) =>
            ChangeShape(() => ShapesSheetEditor.resizeSelectedShapes(anchor, selIdx, offset, keepAspect, symmetricResize));

        public void ResizeCrop(Point anchor, Point offset) =>
            ChangeShape(() => ShapesSheetEditor.cropModeResizePicture(anchor, offset, true));

        public void ChangeSelectedShapePosition(Point offset) =>
            ChangeShape(() => // Move
            {
                if (!IsCrop)
                    ShapesSheetEditor.changeSelectedShapePosition(offset);
                else
                    ShapesSheetEditor.cropModeChangePicturePosition(offset);
            });

        /// <summary>
        /// Chooses the increase or decrease method by flag and calls it with the same width and
        /// height flags.
        /// </summary>
        public void SqueezeSelectedShape(bool increase, bool width, bool height) =>
            ChangeShape(() => (increase ? (Action<bool, bool>)ShapesSheetEditor.increaseSelectedShapesSize : (Action<bool, bool>)ShapesSheetEditor.decreaseSelectedShapesSize)(width, height));

        public void RotateSelectedShapes(Point positionInModel, int selIdx) =>
            ChangeShape(() => ShapesSheetEditor.rotateSelectedShapes(positionInModel, selIdx));
        public void RotateSelectedShapes(int degrees) =>
            ChangeShape(() => ShapesSheetEditor.rotateSelectedShapes(degrees));
        public void SetSelectedShapesFlip(bool flipH, bool flipV) =>
            ChangeShape(() => ShapesSheetEditor.setSelectedShapesFlip(flipH, flipV));
        public void ApplyAdjustmentHandle(int index, Point offsetInModel) =>
            ChangeShape(() => ShapesSheetEditor.applyAdjustmentHandle(index, offsetInModel));
        public void ApplyTextAdjustmentHandle(int index, Point offsetInModel) =>
            ChangeShape(() => ShapesSheetEditor.applyTextWarpAdjHandle(index, offsetInModel));
        /// <summary>
        /// Unlike ChangeShapeProperty, this only applies edits during a change that is already open
        /// (e.g. during a drag) and opens none itself; outside one the action is dropped. The
        /// shape-changed notification runs synchronously on the UI dispatcher.
        /// </summary>
        internal void ChangeShape(Action action)
        {
            IsHighlighting = false;
            if (HasSelectedShape && IsPerformingChanges)
            {
                action();
                // set shape modified
                Application.Current.Dispatcher.Invoke(OnShapeChanged);
            }
        }

        public void ResizeShapeAutoAspect(Point anchor, int selIdx, Point offset) =>
            ChangeShape(() => ShapesSheetEditor.resizeSelectedShapesAutoAspect(anchor, selIdx, offset));

        /// <summary>
        /// Checks only selection slot 0.
        /// </summary>
        public bool IsEditingPicture => HasSelectedShape && ShapesSheetEditor.isSelectedShapePicture(0);

        public bool IsLineOrArrow(ShapeIdType shapeId) => ShapesSheetEditor.isShapeConnector(shapeId, Idx) || ShapesSheetEditor.isShapeLine(shapeId, Idx);
        public virtual bool IsShapeResizable(ShapeIdType shapeId) => ShapesSheetEditor.isShapeResizable(shapeId, Idx);

        public void SwitchToShapeGroupSelection()
        {
            // Replaces the inner selection with the root of the first selected shape, going back
            // from a child to its group or chart.
            ModifyShapeSelection(() => ShapesSheetEditor.selectShape(SelectedShape.getRoot().getShapeId(), Idx)); // Change the selection inside the shape / chart to the shape / chart 
        }

        public void ClearElementSelection() => ModifyShapeSelection(() => ShapesSheetEditor?.clearChartElementSelection());
        /// <summary>
        /// Lines, connectors and media shapes are excluded even when the sheet editor reports them
        /// as rotatable.
        /// </summary>
        public bool IsRotatable(ShapeIdType shapeId)
        =>
            ShapesSheetEditor.isShapeRotatable(shapeId, Idx) && !IsLineOrArrow(shapeId) && !IsMedia(shapeId);

        #region Shape alignment

        /// <summary>
        /// Stops text editing first; the z-order action runs without a begin/commit pair of its
        /// own, and the host is notified afterwards.
        /// </summary>
        private void ChangeShapeZOrder(Action action)
        {
            if (IsEditingText)
            {
                StopTextEditing();
            }
            action();
            AfterSheetChange();
        }

        /// <summary>
        /// Uses the same sheet editor check as CanBringForward.
        /// </summary>
        public bool CanBringToFront => CanEditDocumentF() && HasSelectedShape && ShapesSheetEditor.canBringSelectedShapesForward();
        public void BringToFront()
        {
            WriteDebug("Bring To Front");
            ChangeShapeZOrder(() => ShapesSheetEditor.bringSelectedShapesToFront());
        }
        /// <summary>
        /// Uses the same sheet editor check as CanSendBackward.
        /// </summary>
        public bool CanSendToBack => CanEditDocumentF() && HasSelectedShape && ShapesSheetEditor.canSendSelectedShapesBackward();
        public void SendToBack()
        {
            WriteDebug("Send To Back");
            ChangeShapeZOrder(() => ShapesSheetEditor.sendSelectedShapesToBack());
        }
        public bool CanBringForward => CanEditDocumentF() && HasSelectedShape && ShapesSheetEditor.canBringSelectedShapesForward();
        public void BringForward()
        {
            WriteDebug("Bring Forward");
            ChangeShapeZOrder(() => ShapesSheetEditor.bringSelectedShapesForward());
        }
        public bool CanSendBackward => CanEditDocumentF() && HasSelectedShape && ShapesSheetEditor.canSendSelectedShapesBackward();
        public void SendBackward()
        {
            WriteDebug("Send Backward");
            ChangeShapeZOrder(() => ShapesSheetEditor.sendSelectedShapesBackward());
        }

        /// <summary>
        /// The boolean result of the alignment call is discarded; the wrapper is used for its gate
        /// and begin/commit handling.
        /// </summary>
        private void ChangeShapeAlignment(Func<bool> action) => ChangeShapeProperty<bool>(action);

        private bool CanChangeShapeAlignment(Func<bool> canChange) => CanEditDocumentF() && HasSelectedShape && canChange();

        public bool CanAlignShapes => CanChangeShapeAlignment(() => ShapesSheetEditor.canAlignSelectedShapes());
        public bool CanDistributeShapes => CanChangeShapeAlignment(() => ShapesSheetEditor.canDistributeSelectedShapes());
        public bool CanAlignToAnchorReference => CanChangeShapeAlignment(() => ShapesSheetEditor.canUseShapeAlignmentReference(ShapeAlignmentReference.ALIGN_TO_ANCHOR));
        public bool CanAlignSelectedObjectsReference => CanChangeShapeAlignment(() => ShapesSheetEditor.canUseShapeAlignmentReference(ShapeAlignmentReference.ALIGN_SELECTED_OBJECTS));
        public bool IsShapeAlignToAnchor => ShapesSheetEditor.getEffectiveShapeAlignmentReference() == ShapeAlignmentReference.ALIGN_TO_ANCHOR;
        public bool IsShapeAlignSelectedObjects => ShapesSheetEditor.getEffectiveShapeAlignmentReference() == ShapeAlignmentReference.ALIGN_SELECTED_OBJECTS;
        public void AlignSelectedShapes(ShapeAlignment alignment) => ChangeShapeAlignment(() => ShapesSheetEditor.alignSelectedShapes(alignment));
        public void DistributeSelectedShapes(ShapeDistribution distribution) => ChangeShapeAlignment(() => ShapesSheetEditor.distributeSelectedShapes(distribution));
        /// <summary>
        /// Not wrapped in a change; only the dependent alignment flags are refreshed.
        /// </summary>
        public void SetShapeAlignmentReference(ShapeAlignmentReference reference)
        {
            ShapesSheetEditor.setShapeAlignmentReference(reference);
            NotifyAlign();
        }

        #endregion Shape alignment

        #region Group

        public bool CanGroup => CanGroupImpl(); 
        public void Group() => ModifyShapeSelection(() => ShapesSheetEditor.groupSelection());

        public bool CanUngroup => CanEditDocumentF() && HasSelectedShape && ShapesSheetEditor.canUngroupSelection();
        /// <summary>
        /// Text editing and crop mode are left before ungrouping, so neither stays bound to a shape
        /// whose group disappears.
        /// </summary>
        public void Ungroup()
        {
            if (IsEditingText)
                StopTextEditing();

            if (IsCrop)
                ToggleCrop();

            ModifyShapeSelection(() => ShapesSheetEditor.ungroupSelection());
        }
        #endregion Group


        #region Duplicate
        public bool CanDuplicateShapes => HasSelectedShape && CanEditDocumentF() && !IsPerformingChanges && !IsEditingText;
        public void DuplicateShapes()
        {
            // Routed through ModifyShapeSelection because duplication changes which shapes are
            // selected.
            ModifyShapeSelection(() => ShapesSheetEditor.duplicateSelectedShapes());
        }
        #endregion Duplicate

        #region Clipboard of the edited text (the spreadsheet's and the presentations' Cut, Copy and Paste)

        /// <summary>
        /// Requires text editing, an editable document and text on the clipboard.
        /// </summary>
        public bool CanPaste => IsEditingText && CanEditDocumentF() && Clipboard.ContainsText();

        public void DoCopy(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the range between the text selection's start and end positions.
            Clipboard.SetText(GetText(Start.getTextPosition(), End.getTextPosition()));
        }

        public void DoCut(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies before cutting, because the selected text is gone once CutText runs.
            DoCopy(sender, e);
            CutText();
        }

        /// <summary>The clipboard's text replaces the selected text, and the cursor stands after it.</summary>
        public void DoPaste(object sender, ExecutedRoutedEventArgs e)
        {
            string text = Clipboard.GetText();
            int start = Start.getTextPosition();
            // Both cursor arguments are start plus the pasted length. Example: a selection
            // starting at 5 with clipboard "abc" leaves the cursor at 8.
            ReplaceText(start, End.getTextPosition(), text, start + text.Length, start + text.Length);
        }

        #endregion
        
        public bool CanSaveAsPicture => HasSelectedShape;
        public void SaveAsPicture() => ShapesSheetEditor.SaveAsPicture();
        public bool CanSaveOriginalPicture => IsEditingPicture;
        public void SaveOriginalPicture() => ShapesSheetEditor.SaveOriginalPicture();

        #region Picture Insertion in the Shape Background

        public void InsertPictureInSelectedShape(string imagePath, string mime = null)
        {
            WriteRelease("Insert Picture In Shape. Image path: " + imagePath + ".");
            // Goes through ChangeShapeProperty, so nothing is inserted while another change is
            // open or without a selection. Crop listeners are notified afterwards in either case.
            ChangeShapeProperty(() => ShapesSheetEditor.AddPictureInSelectedShape(imagePath, mime));
            NotifyCrop();
        }
        #endregion

        #region Debug

        private static void WriteDebug(string msg) => Log.WriteDebug(nameof(ShapeEditorViewModel), msg);
        private static void WriteRelease(string msg) => Log.WriteRelease(nameof(ShapeEditorViewModel), msg);

        #endregion Debug


        #region Chart element text editing

        /// <summary>
        /// IsInsideChart is read before the base commit, because the commit changes the chart
        /// selection. Afterwards the host is asked to rebuild its selection and the chart-only flag
        /// is refreshed.
        /// </summary>
        protected override void CommitChangesPrv()
        {
            var wasInsideChart = IsInsideChart;
            base.CommitChangesPrv();
            // Chart element text editing shape is removed from the chart on commit, so now we must refresh the shape selection
            if (wasInsideChart)
            {
                RefreshShapeSelection();
                RaisePropertyChanged(nameof(IsOnlyChartSelected));
            }
        }

        /// <summary>
        /// Raised when the selection must be redrawn although the selected ids may not have
        /// changed.
        /// </summary>
        public void RefreshShapeSelection()
        {
            ShapeSelectionNeedsRefresh?.Invoke(this, EventArgs.Empty);
        }

        #endregion Chart element text editing
    }
}
