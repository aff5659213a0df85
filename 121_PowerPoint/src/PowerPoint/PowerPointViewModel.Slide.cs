using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using DocumentLibrary;
using MiraLor.Input;
using MiraLor.Utils;
using OnlineImageSearch;
using PointF = DocumentLibrary.PointF;
using Size = System.Windows.Size;

namespace PowerPoint
{
    /// <summary>
    /// The slide editor that IViewModelSlide describes: the selection of the current slide's shapes drawn, hit, moved,
    /// resized, rotated and cropped through the engine's shapes editor (074's ShapesSheetEditor), the text typed into
    /// the edited text box or shape (ITextEditor, on 074's TextEditor), pictures, backgrounds and tables, each through the engine's glue.
    /// </summary>
    public partial class PowerPointViewModel : IViewModelSlide, IViewModelInk, TextEditing.ICommonShapeEditor
    {
        private double zoom = 1;

        public event EventHandler OnBeginChanges;
        public event EventHandler OnEndChanges;
        public event EventHandler CropStarted;
        public event EventHandler CropEnded;
        public event EventHandler ShapeGeometryChanged;

        #region Drawing and selection

        public ImageSource DrawSelectedShapes(Size pixelSize, Rect slideViewport, ImageSource cache) =>
            MiraLor.Utils.ShapesSheetEditorExtensions.Draw(pixelSize, slideViewport, cache, shapesEditor.drawSelectedShapes);

        public ImageSource DrawInsertedShape(Size pixelSize, Rect slideViewport, ImageSource cache) =>
            MiraLor.Utils.ShapesSheetEditorExtensions.Draw(pixelSize, slideViewport, cache, shapesEditor.drawInsertedShape);

        public ImageSource DrawCrop(Size pixelSize, Rect slideViewport, ImageSource cache) =>
            MiraLor.Utils.ShapesSheetEditorExtensions.Draw(pixelSize, slideViewport, cache, shapesEditor.drawSelectedShapeCrop);

        /// <summary>Selects the shapes of the current slide inside the rectangle (model units).</summary>
        public void Select(RectF rect)
        {
            shapesEditor.clearShapeSelection();
            using (ShapeVector shapes = shapesEditor.getShapesInRect(rect, Idx))
            {
                foreach (Shape shape in shapes)
                {
                    using ShapeIdType shapeId = shape.getShapeId();
                    shapesEditor.addShapeSelection(shapeId, Idx);
                }
            }
            OnShapeSelectionChanged();
        }

        public IEnumerable<PointF> GetAdjustmentHandles() => HasSelectedShape ? shapesEditor.getSelectedShapeAdjustmentHandles().ToList() : new List<PointF>();

        public IEnumerable<PointF> GetTextAdjustmentHandles() => HasSelectedShape ? shapesEditor.getSelectedShapeTextWarpAdjHandles().ToList() : new List<PointF>();

        public (RectF, Matrix3) GetSelectionFrame(int selIdx)
        {
            var frame = new RectF();
            var transform = new Matrix3();
            shapesEditor.getSelectedShapeFrame(selIdx, frame, transform);
            return (frame, transform);
        }

        public (RectF, Matrix3) GetCropFrame()
        {
            var frame = new RectF();
            var transform = new Matrix3();
            shapesEditor.cropModeGetPictureFrame(frame, transform);
            return (frame, transform);
        }

        public RectF GetShapeFrame(ShapeIdType shapeId) => document.getShapeFrame(Idx, shapeId);

        public int SelectionIndex(ShapeIdType shapeId) => shapesEditor.getSelectionIndex(shapeId, Idx);

        public ShapeIdType SelectedShapeId => HasSelectedShape ? shapesEditor.getSelectedShapeID(0) : null;

        public bool IsLineOrArrow(ShapeIdType shapeId) => shapesEditor.isShapeLine(shapeId, Idx);

        public bool IsRotatable(ShapeIdType shapeId) => shapesEditor.isShapeRotatable(shapeId, Idx);

        public bool IsInsideShapeGroup => shapesEditor?.isSelectionInsideGroup() == true;

        public bool IsSelectedShapeGroup(int selIdx) => shapesEditor.isSelectedShapeGroup(selIdx);

        /// <summary>The point is on a shape of the selection (a drag there moves the selection).</summary>
        public bool IsOverSameShapeGroup(Point modelPoint)
        {
            using Shape shape = shapesEditor.getShape(modelPoint, Idx, HitTolerance);
            if (shape == null)
                return false;
            using ShapeIdType shapeId = shape.getShapeId();
            return shapesEditor.isSelected(shapeId, Idx);
        }

        /// <summary>
        /// A click on the current slide: with multiSelection it adds the shape to the selection (or takes it out); a
        /// second click on a shape with text starts typing into it, at the point. A click in the text being edited puts
        /// the cursor there (a double click selects the word, a triple click the paragraph); one elsewhere ends the
        /// editing. The text editing goes through TextEditor, which tells the slide's shape editor where the text
        /// cursor and the selected text are. A click off the picture being cropped ends the crop.
        /// </summary>
        public void SlideHit(Point point, int hitCount, bool multiSelection)
        {
            if (IsCrop)
                ToggleCrop();
            if (!multiSelection)
            {
                if (IsEditingText && IsOverSameShapeGroup(point) && TextEditor.IsOverText(point))
                {
                    TextEditor.PositionCursor(point, hitCount);
                    return;
                }
                if (hitCount > 1 && HasSelectedShape && shapesEditor.canStartTextEditing())
                {
                    TextEditor.StartTextEditing(point);
                    TextEditor.RequestTextChanged();
                    NotifyPropertyChanged(nameof(SpellingSuggestions));
                    SlideChanged?.Invoke(this, EventArgs.Empty);
                    return;
                }
                TextEditor.StopTextEditing();
                SlideHit(point);
                return;
            }

            using Shape shape = shapesEditor.getShapeForMultipleSelection(point, Idx, HitTolerance);
            if (shape == null)
                return;
            using ShapeIdType shapeId = shape.getShapeId();
            if (shapesEditor.isSelected(shapeId, Idx))
                shapesEditor.removeShapeSelection(shapeId, Idx);
            else
                shapesEditor.addShapeSelection(shapeId, Idx);
            OnShapeSelectionChanged();
        }

        private void OnShapeSelectionChanged()
        {
            NotifyPropertyChanged(nameof(HasSelectedShape));
            NotifyPropertyChanged(nameof(SpellingSuggestions));
            SlideChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        public double Zoom
        {
            get => zoom;
            set => SetProperty(ref zoom, value);
        }

        public bool CanStartSlideshow => Loaded && SlideCount > 0;

        public bool CanPlayTransition => Loaded && Idx < SlideCount && HasTransition(Idx);

        public void RefreshTextResultsInShape() => TextSearchResultsChanged?.Invoke(this, EventArgs.Empty);

        #endregion

        #region Changes: move, resize, rotate, adjust

        public void BeginChanges()
        {
            shapesEditor.beginChanges();
            OnBeginChanges?.Invoke(this, EventArgs.Empty);
        }

        public bool IsPerformingChanges => shapesEditor?.isPerformingChanges() == true;

        /// <summary>The open bracket changes the slide's shapes (not the text being typed).</summary>
        public bool IsPerformingSlideChanges => IsPerformingChanges && !shapesEditor.isEditingText();

        public void CommitChanges()
        {
            shapesEditor.commitChanges();
            OnEndChanges?.Invoke(this, EventArgs.Empty);
            OnSlideChanged();
        }

        public void ResizeShape(Point anchor, int selIdx, Point offset, bool keepAspect)
        {
            shapesEditor.resizeSelectedShapes(anchor, selIdx, offset, keepAspect);
            OnShapeGeometryChanged();
        }

        public void ResizeCrop(Point anchor, Point offset)
        {
            shapesEditor.cropModeResizePicture(anchor, offset);
            OnShapeGeometryChanged();
        }

        public void ApplyAdjustmentHandle(int idx, Point offset)
        {
            shapesEditor.applyAdjustmentHandle(idx, offset);
            OnShapeGeometryChanged();
        }

        public void ApplyTextAdjustmentHandle(int idx, Point offset)
        {
            shapesEditor.applyTextWarpAdjHandle(idx, offset);
            OnShapeGeometryChanged();
        }

        public void ChangeSelectedShapePosition(Point offset)
        {
            if (IsCrop)
                shapesEditor.cropModeChangePicturePosition(offset);
            else
                shapesEditor.changeSelectedShapePosition(offset);
            OnShapeGeometryChanged();
        }

        public void RotateSelectedShapes(Point positionInModel, int selIdx)
        {
            shapesEditor.rotateSelectedShapes(positionInModel, selIdx);
            OnShapeGeometryChanged();
        }

        private void OnShapeGeometryChanged()
        {
            ShapeGeometryChanged?.Invoke(this, EventArgs.Empty);
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Inserting shapes

        public void BeginInsertShape(ShapeType type, PointF startPoint) => shapesEditor.insertAutoShapeBegin(Idx, startPoint, type);

        public void BeginInsertTextBox(PointF startPoint) => shapesEditor.insertTextBoxBegin(Idx, startPoint);

        public void ResizeInsertShape(PointF offset, bool keepAspectRatio) => shapesEditor.insertShapeResize(offset, keepAspectRatio);

        #endregion

        #region Cut, copy, paste, duplicate

        public bool CanCutShape => CanEdit && HasSelectedShape && shapesEditor.canDeleteSelectedShapes();

        public bool CanCopyShape => Loaded && HasSelectedShape;

        public bool CanDuplicateShapes => CanEdit && HasSelectedShape;

        public void CutShape() => ChangeSelectedShapes(shapesEditor.cutSelectedShapes);

        public void CopyShape()
        {
            document.copySelectedShapes();
            RaiseCommandsChanged();
        }

        public void DuplicateShapes() => ChangeSelectedShapes(shapesEditor.duplicateSelectedShapes);

        private bool IsEditingText => TextEditor.IsEditingText;

        /// <summary>Text is edited or shapes are selected: Home's Cut and Copy act on them, not on the slides.</summary>
        private bool HasSlideSelection => HasSelectedShape || IsEditingText;

        /// <summary>
        /// The slide's Cut, Copy and Paste (SlideShapeEditor's bindings): while text is edited, the edited text's selection
        /// through the clipboard's text (074's ShapeEditorViewModel, as the spreadsheet's shape editor has it); else the
        /// selected shapes (the engine's clipboard; Paste as Home's).
        /// </summary>
        public bool CanCutSelection => IsEditingText ? TextEditor.CanCutText : CanCutShape;

        public bool CanCopySelection => IsEditingText ? TextEditor.CanCopyText : CanCopyShape;

        public bool CanPasteSelection => IsEditingText ? TextEditor.CanPaste : PasteCommand.CanExecute(null);

        public void CutSelection()
        {
            if (IsEditingText)
                TextEditor.DoCut(null, null);
            else
                CutShape();
        }

        public void CopySelection()
        {
            if (IsEditingText)
                TextEditor.DoCopy(null, null);
            else
                CopyShape();
        }

        public void PasteSelection()
        {
            if (IsEditingText)
                TextEditor.DoPaste(null, null);
            else
                Paste(0);
        }

        #endregion

        #region Pictures, video, backgrounds

        /// <summary>Writes the selected picture, as it was inserted, to the file.</summary>
        public void SaveAsPicture(string fileName) => shapesEditor.saveOriginalPicture(fileName);

        public void InsertPicture(string imagePath, string MIME)
        {
            if (!document.insertPictureOfType(Idx, imagePath, MIME))
            {
                MiraLor.MSWindow.ShowErrorMessage($"The presentation engine could not insert the picture {imagePath}.");
                return;
            }
            NotifyPropertyChanged(nameof(HasSelectedShape));
            OnSlideChanged();
        }

        /// <summary>The online picture gallery's chosen pictures (downloaded to their files), one after another.</summary>
        public void InsertOnlinePictures(IEnumerable<ImageResult> images)
        {
            foreach (ImageResult image in images)
                InsertPicture(image.Path, image.MIME);
        }

        private static readonly string[] OnlinePictureMimes = { "image/png", "image/jpeg", "image/gif", "image/bmp", "image/tiff", "image/svg+xml" };

        /// <summary>Opens the online gallery (it asks the Insert Online Picture lock) and inserts the pictures chosen there.</summary>
        private void InsertOnlinePicture()
        {
            var fileSystem = CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.FileSystemIO.IFileSystem>();
            using (var images = OnlineGallery.ShowGallery(OnlinePictureMimes, fileSystem, false, System.Windows.Application.Current?.MainWindow))
                InsertOnlinePictures(images);
        }

        public void PastePicture()
        {
            if (document.pastePicture(Idx))
                OnSlideChanged();
        }

        public bool IsEditingPicture => HasSelectedShape && shapesEditor.areAllSelectedShapesPictures();

        public void InsertPictureInSelectedShape()
        {
            string path = AskPicture();
            if (path == null || !HasSelectedShape)
                return;
            using ShapeIdType shapeId = shapesEditor.getSelectedShapeID(0);
            if (document.insertPictureInShape(Idx, shapeId, path))
                OnSlideChanged();
        }

        public bool InsertPictureInShape(Point point, string imagePath)
        {
            using Shape shape = shapesEditor.getShape(point, Idx, HitTolerance);
            if (shape == null)
                return false;
            using ShapeIdType shapeId = shape.getShapeId();
            if (!document.insertPictureInShape(Idx, shapeId, imagePath))
                return false;
            OnSlideChanged();
            return true;
        }

        /// <summary>The selection is a picture placeholder: the picture the user picks fills it.</summary>
        public bool TryInsertPictureInPlaceholder()
        {
            if (!CanEditSlide || !HasSelectedShape || !document.isSelectedShapePicturePlaceholder())
                return false;
            InsertPictureInSelectedShape();
            return true;
        }

        public bool SelectedShapeHasVideo => HasSelectedShape && document.selectedShapeHasVideo();

        public bool SelectedShapeHasAudio => HasSelectedShape && document.selectedShapeHasAudio();

        public MediaSource SelectedMediaURL => HasSelectedShape ? document.getMediaSource(Idx, SelectedShapeId) : null;

        public void SetBackgroundPicture()
        {
            string path = AskPicture();
            if (path != null && document.setSlideBackgroundPicture(Idx, path))
                OnSlideChanged();
        }

        public void PasteBackgroundPicture()
        {
            if (document.pasteSlideBackgroundPicture(Idx))
                OnSlideChanged();
        }

        public void ApplySlideBackgroundToAll()
        {
            document.applySlideBackgroundToAll(Idx);
            OnSlidesChanged();
        }

        public void ResetSlideBackground()
        {
            document.resetSlideBackground(Idx);
            OnSlideChanged();
        }

        public bool CanResetSlideBackground => CanEditSlide && document.slideHasCustomBackground(Idx);

        private static string AskPicture()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Pictures|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.emf;*.wmf;*.svg|All files|*.*" };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        #endregion

        #region Spelling

        /// <summary>The spell checker's suggestions for the misspelled word at the cursor (none when the word there is spelled right).</summary>
        public IList<string> SpellingSuggestions
        {
            get
            {
                using PPTSpellCheckResult result = getMisspelledWordAtCurrentCursor();
                return result == null ? new List<string>() : getSuggestionsForWord(result);
            }
        }

        private void ReplaceMisspelledWord(string suggestion)
        {
            using PPTSpellCheckResult result = getMisspelledWordAtCurrentCursor();
            if (result != null)
                ReplaceResult(result, suggestion);
            NotifyPropertyChanged(nameof(SpellingSuggestions));
        }

        #endregion

        #region Crop

        /// <summary>Through the shape editor view model, whose crop the slide's shape editor shows (its crop frame and handles).</summary>
        public void ToggleCrop()
        {
            bool wasCrop = IsCrop;
            TextEditor.ToggleCrop();
            if (IsCrop != wasCrop)
                (IsCrop ? CropStarted : CropEnded)?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(IsCrop));
            OnSlideChanged();
        }

        public bool IsCrop => shapesEditor?.isCropModeActive() == true;

        public bool IsOverCropArea(Point point)
        {
            (RectF frame, Matrix3 transform) = GetCropFrame();
            using (frame)
            using (transform)
            {
                PointF inFrame = point;
                if (transform.invert())
                    transform.mapPointF(inFrame);
                return frame.contains(inFrame.x, inFrame.y);
            }
        }

        public bool CanCrop => CanEdit && HasSelectedShape && shapesEditor.isCropModeApplicable();

        public bool CanCropToShape => CanEdit && HasSelectedShape && shapesEditor.isCropToShapeApplicable();

        public void CropToFill()
        {
            if (shapesEditor.cropModeFill())
                OnShapeGeometryChanged();
        }

        public void CropToFit()
        {
            if (shapesEditor.cropModeFit())
                OnShapeGeometryChanged();
        }

        #endregion

        #region Tables

        private void AskAndInsertTable()
        {
            var dialog = new SlideTableDialog { Owner = System.Windows.Application.Current?.MainWindow };
            if (dialog.ShowDialog() != true)
                return;
            if (!document.insertTable(Idx, dialog.Rows, dialog.Columns))
            {
                MiraLor.MSWindow.ShowErrorMessage("The presentation engine could not insert the table.");
                return;
            }
            OnShapeSelectionChanged();
            OnSlideChanged();
        }

        public ShapeIdType SelectedTableId => document.getSelectedTableId();

        public void SwitchToTableSelection()
        {
            document.switchToTableSelection();
            OnShapeSelectionChanged();
        }

        public void ResizeTableRow(int row, double pos)
        {
            document.resizeTableRow(row, pos);
            OnShapeGeometryChanged();
        }

        public int SelectedRowBorder(PointF pt) => document.getSelectedRowBorder(Idx, pt);

        public void ResizeTableColumn(int col, double pos)
        {
            document.resizeTableColumn(col, pos);
            OnShapeGeometryChanged();
        }

        public int SelectedColumnBorder(PointF pt) => document.getSelectedColumnBorder(Idx, pt);

        public void ExtendCellSelection(PointF pt)
        {
            document.extendTableCellSelection(Idx, pt);
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The selected cells of the table, as the rectangles that the engine gives (model units).</summary>
        public Geometry TableSelectionPath
        {
            get
            {
                var path = new GeometryGroup();
                using RectFVector rects = document.getTableSelectionRects();
                foreach (RectF rect in rects)
                    path.Children.Add(new RectangleGeometry(new Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top)));
                return path;
            }
        }

        public void SelectRow(PointF point)
        {
            document.selectTableRow(Idx, point);
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SelectColumn(PointF point)
        {
            document.selectTableColumn(Idx, point);
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsOverOutsideRowSelector(PointF point) => document.isOverOutsideTableRowSelector(Idx, point);

        public bool IsOverOutsideColumnSelector(PointF point) => document.isOverOutsideTableColumnSelector(Idx, point);

        public bool IsOverHorizontalTableBorder(PointF point) => document.isOverHorizontalTableBorder(Idx, point);

        public bool IsOverVerticalTableBorder(PointF point) => document.isOverVerticalTableBorder(Idx, point);

        public int SelectedOutsideRow(PointF point) => document.getOutsideTableRow(Idx, point);

        public int SelectedOutsideColumn(PointF point) => document.getOutsideTableColumn(Idx, point);

        public bool CanEditTable => CanEdit && document.canEditTable();

        public void TraverseTableCellLeft() => TraverseTableCell(document.traverseTableCellLeft);

        public void TraverseTableCellRight() => TraverseTableCell(document.traverseTableCellRight);

        public void TraverseTableCellTop() => TraverseTableCell(document.traverseTableCellTop);

        public void TraverseTableCellBottom() => TraverseTableCell(document.traverseTableCellBottom);

        private void TraverseTableCell(Action traverse)
        {
            traverse();
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        public Rect HorizontalBorderPos(int row, double pos) => ToRect(document.getTableRowBorderRect(row, pos));

        public Rect VerticalBorderPos(int col, double pos) => ToRect(document.getTableColumnBorderRect(col, pos));

        public bool IsOverTableCell(Point pt) => document.isOverTableCell(Idx, pt);

        public bool IsInsideTable => Loaded && document.isSelectionInsideTable();

        private static Rect ToRect(RectF rect)
        {
            using (rect)
                return new Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
        }

        #endregion

        #region Ink (IViewModelInk: the pen and eraser of the Review tab, on 074's InkViewModel)

        public void BeginInkSubpath(Point modelPoint, float? force = null) => Ink.BeginInkSubpath(modelPoint, force);

        public void AddInkPoint(Point modelPoint, float? force = null) => Ink.AddInkPoint(modelPoint, force);

        public void EndInkSubpath() => Ink.EndInkSubpath();

        public void EndInking() => Ink.EndInking();

        public bool IsInking => Ink.IsInking;

        public void ClearInk() => Ink.ClearInk();

        public RectF EraseInk(Point modelPoint, float? force = null) => Ink.EraseInk(modelPoint, force);

        public void EndInkErasing() => Ink.EndInkErasing();

        public void StopInkErasingMode() => Ink.StopInkErasingMode();

        public bool PendingEraseInk => Ink.PendingEraseInk;

        public TextEditing.Maybe<ImageSource> DrawInk(Size shapesPixelSize, Rect shapesViewPort, ImageSource source) =>
            new TextEditing.Maybe<ImageSource>(Ink.DrawInk(shapesPixelSize, shapesViewPort, source));

        public MiraLor.Controls.PresetEraser Eraser => Ink.Eraser;

        #endregion

        #region Font and paragraph (074's text editor view model on the slides' shapes editor)

        /// <summary>
        /// Home's Font and Paragraph groups: the font, its size and the alignment of the selection or the edited text; the
        /// slide's shape editor (SlideShapeEditor) resizes, rotates, adjusts and crops the selection through it.
        /// </summary>
        public TextEditing.ShapeEditorViewModel TextEditor { get; }

        ShapesSheetEditor TextEditing.ICommonTextEditor.ShapesSheetEditor => shapesEditor;

        public MiraLor.ColorItem ToColorItem(DrawMLColor c)
        {
            if (c == null)
                return null;
            uint argb = document.drawMLColorToRGB(c);
            return new MiraLor.DrawMLColorItem(c, System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
        }

        public DrawMLColor ToDrawMLColor(MiraLor.ColorItem colorItem) =>
            (colorItem as MiraLor.DrawMLColorItem)?.DrawMLColor ?? DrawMLColor.createFromColor(colorItem.Color.ToLibraryColor());

        public MiraLor.Controls.ThemeColorsViewModel ThemeColorsViewModel { get; } = new MiraLor.Controls.ThemeColorsViewModel();

        /// <summary>
        /// The selection or the edited text changed (the slide or the current slide changed): the text editor view model
        /// reads the selection's text properties again, so Home's font boxes show its font, as 074's shape editor does after a hit.
        /// </summary>
        private void UpdateTextProps()
        {
            if (shapesEditor != null)
                TextEditor.UpdateTextProps();
        }

        #endregion

        #region ITextEditor (IViewModelSlide's and IViewModelNotes'): the typing is 074's TextEditor's, which the text cursor types through

        public event Action TextChanged
        {
            add => TextEditor.TextChanged += value;
            remove => TextEditor.TextChanged -= value;
        }

        public event Action CompleteComposition
        {
            add => TextEditor.CompleteComposition += value;
            remove => TextEditor.CompleteComposition -= value;
        }

        public int MaxTextLoad
        {
            get => TextEditor.MaxTextLoad;
            set => TextEditor.MaxTextLoad = value;
        }

        public int GetTextLength() => TextEditor.GetTextLength();

        public string GetText(int startTextPosition, int endTextPosition) => TextEditor.GetText(startTextPosition, endTextPosition);

        public void ReplaceText(int start, int end, string newText, int compositionStart, int compositionEnd) =>
            TextEditor.ReplaceText(start, end, newText, compositionStart, compositionEnd);

        public (int startCursorPos, int endCursorPos, string kind) GetCursorLoad(TextSelection selection) => TextEditor.GetCursorLoad(selection);

        #endregion
    }
}
