using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DocumentLibrary;
using MiraLor;
using MiraLor.Controls;
using MiraLor.Utils;
using TextEditing;
using Color = System.Windows.Media.Color;
using PointF = DocumentLibrary.PointF;

namespace PowerPoint
{
    /// <summary>
    /// The presentation editor's view model: the engine's presentation (DocumentLibrary's PowerPointDocument, opened,
    /// created, written and exported by SlidesDocumentViewModel) as the ribbon, the slide area, the thumbnails, the find
    /// dialog and the slide show use it. The current slide is Idx, the selected ones Idxs; every change goes through the
    /// engine, and DocumentChanged tells the document that the presentation changed.
    /// </summary>
    public partial class PowerPointViewModel : ViewModelBase, IViewModelBase, IViewModelSearch, IViewModelFindReplace, IViewModelThumbnails, IViewModelFullscreen, IReplaceControlAdapter,
        IViewModelHyperlink, IViewModelFreeform, IViewModelThemes, IViewModelTransitions, IViewModelShapeGuides, IViewModelAnimations, IViewModelSpellcheck
    {
        /// <summary>The distance in model units within which a click hits a shape.</summary>
        private const float HitTolerance = 10.1f;

        private readonly Func<bool> isViewMode;
        private readonly Func<bool> isSaving;
        private readonly List<MiraLor.DelegateCommand> commands = new List<MiraLor.DelegateCommand>();

        private PowerPointDocument document;
        private ShapesSheetEditor shapesEditor;
        private InkEditor inkEditor;
        private int idx;
        private List<int> idxs = new List<int>();
        private int pasteIndicatorPosition = -1;
        private bool isSearching;
        private int searchResultsCount;
        private int currentSearchResult = -1;
        private (string Text, bool MatchCase, bool WholeWords) lastSearch;
        private bool isInSlideshowMode;
        private bool isApplyingFormatPainter;
        private bool isInsertingTextBox;
        private ShapeType? pendingShapeType;
        private PointerOptions pointer = PointerOptions.Arrow;
        private MonitorInfo showPresentationOn;
        private bool usePresenterView;
        private IEnumerable<GroupThumbnailInfoViewModel<LayoutInfoWin>> layoutGroups;
        private CollectionViewSource jumps;

        public PowerPointViewModel(Func<bool> isViewMode, Func<bool> isSaving, MiraLor.Commands.IEditCommandFactory editCommandFactory)
        {
            this.isViewMode = isViewMode;
            this.isSaving = isSaving;
            FindReplace = new ReplaceControlViewModel(this);
            Ink = new InkViewModel(() => inkEditor, () => Idx, () => Ink.IsEditingInk = false);
            SlideThumbnailManager = new SlideThumbnailManager(this);

            NewSlideCommand = Command(() => AddSlide(Idx + 1), () => CanAddSlide);
            DuplicateSlideCommand = Command(DuplicateSlide, () => CanDuplicateSlide);
            DeleteSlideCommand = Command(DeleteSlide, () => CanDeleteSlide);
            CutSlideCommand = Command(CutSlide, () => CanCutSlide);
            CopySlideCommand = Command(CopySlide, () => CanCopySlide);
            CutCommand = Command(() => { if (HasSlideSelection) CutSelection(); else CutSlide(); }, () => HasSlideSelection ? CanCutSelection : CanCutSlide);
            CopyCommand = Command(() => { if (HasSlideSelection) CopySelection(); else CopySlide(); }, () => HasSlideSelection ? CanCopySelection : CanCopySlide);
            PasteCommand = Command(option => Paste(Convert.ToInt32(option)), _ => CanEdit && document.canPaste());
            MoveSlideUpCommand = Command(() => MoveSlide(Idxs.Min() - 1), () => CanChangeSlide && Idxs.Min() > 0);
            MoveSlideDownCommand = Command(() => MoveSlide(Idxs.Min() + 1), () => CanChangeSlide && Idxs.Max() < SlideCount - 1);
            SetLayoutCommand = Command(layoutId => SetLayout((int)layoutId), layoutId => CanChangeSlide && layoutId is int);
            UndoCommand = Command(Undo, () => CanUndo);
            RedoCommand = Command(Redo, () => CanRedo);
            FormatPainterCommand = Command(() => IsApplyingFormatPainter = !IsApplyingFormatPainter, () => CanEdit && (IsApplyingFormatPainter || HasSelectedShape));
            ApplyThemeCommand = Command(theme => ApplyTheme(Themes.IndexOf((string)theme)), theme => CanEdit && theme is string);
            ViewSlideMasterCommand = Command(() => SetActiveSlideEditorType(SheetType.Master), () => Loaded && ActiveSlideEditorType != SheetType.Master);
            CloseMasterViewCommand = Command(() => SetActiveSlideEditorType(SheetType.Slide), () => Loaded && ActiveSlideEditorType != SheetType.Slide);
            DrawWithPenCommand = Command(DrawWithPen, () => CanEdit);
            EraseInkCommand = Command(EraseInk, () => CanEdit);
            StopInkingCommand = Command(() =>
            {
                Ink.IsEditingInk = false;
                OnInkChanged();
            }, () => Ink.IsEditingInk);
            TogglePresenterViewCommand = Command(() => UsePresenterView = !UsePresenterView, () => Loaded);
            ParagraphLTRCommand = Command(() => SetParagraphDirection(ParagraphDirection.LTR), () => CanEdit && HasSelectedShape);
            ParagraphRTLCommand = Command(() => SetParagraphDirection(ParagraphDirection.RTL), () => CanEdit && HasSelectedShape);
            BringForwardCommand = Command(BringForward, () => CanBringForward);
            BringToFrontCommand = Command(BringToFront, () => CanBringToFront);
            SendBackwardCommand = Command(SendBackward, () => CanSendBackward);
            SendToBackCommand = Command(SendToBack, () => CanSendToBack);
            GroupCommand = Command(Group, () => CanGroup);
            UngroupCommand = Command(Ungroup, () => CanUngroup);
            ApplyTransitionToAllCommand = Command(ApplyToAll, CanApplyToAll);
            RemoveAnimationCommand = Command(RemoveAnimation, () => CanEdit && HasSelectedAnimation);
            InsertPictureCommand = Command(InsertPicture, () => CanEditSlide);
            InsertVideoCommand = Command(InsertVideo, () => CanEditSlide);
            InsertHyperlinkCommand = Command(AskAndInsertHyperlink, () => CanEdit && SelectedShapeSupportsHyperlink);
            RemoveHyperlinkCommand = Command(RemoveHyperlink, () => CanEdit && HasHyperlink);
            InsertOnlinePictureCommand = Command(InsertOnlinePicture, () => CanEditSlide);
            InsertTableCommand = Command(AskAndInsertTable, () => CanEditSlide);
            TextEditor = new ShapeEditorViewModel(this, afterCommitChanges: OnSlideChanged, canEditDocument: () => CanEdit,
                afterShapeChange: OnSlideChanged, editCommandFactory: editCommandFactory);
            SlideChanged += (sender, e) => UpdateTextProps();
            TextEditor.TextSelectionChanged += (sender, e) =>
            {
                NotifyPropertyChanged(nameof(SpellingSuggestions));
                // Home's Cut and Copy follow the edited text's selection.
                RaiseCommandsChanged();
            };
            SlideIndexChanged += (sender, e) => UpdateTextProps();
            CropCommand = Command(ToggleCrop, () => IsCrop || CanCrop);
            BoldCommand = Command(() => TextEditor.ToggleBold(), () => CanEdit && HasSelectedShape);
            ItalicCommand = Command(() => TextEditor.ToggleItalic(), () => CanEdit && HasSelectedShape);
            UnderlineCommand = Command(() => TextEditor.ToggleUnderline(), () => CanEdit && HasSelectedShape);
            ReplaceMisspelledWordCommand = Command(suggestion => ReplaceMisspelledWord((string)suggestion), suggestion => CanEdit && suggestion is string);
        }

        #region Events

        public event EventHandler<bool> SheetEditorChanged;
        public event EventHandler SlideShowLoaded;
        public event EventHandler SlideShowUnloaded;
        public event EventHandler<IEnumerable<int>> SlidesDeleted;
        public event EventHandler<IEnumerable<int>> SlidesAdded;
        public event EventHandler<(IEnumerable<int> oldLocations, IEnumerable<int> newLocations)> SlidesMoved;
        public event EventHandler SlideChanged;
        public event EventHandler<int> ThumbnailChanged;
        public event EventHandler<int> HasTransitionOrAnimationChanged;
        public event EventHandler SlideIndexChanged;
        public event EventHandler SelectedAnimationsChanged;
        public event EventHandler SlideShowChanged;
        public event EventHandler PasteIndicatorRemoved;
        public event EventHandler<int> SlideHiddenChanged;
        public event EventHandler TextSearchChanged;
        public event EventHandler TextSearchResultsChanged;
        public event EventHandler CurrentTextSearchResultChanged;
        public event CanFindChanged CanFindChanged;
        public event CanReplaceChanged CanReplaceChanged;

        /// <summary>The presentation changed (the document asks the engine whether it is modified).</summary>
        public event EventHandler DocumentChanged;

        /// <summary>A shape of the gallery is to be inserted (the Home tab shows it as the pending tool).</summary>
        public event EventHandler<InsertAutoShapeEventArgs> InsertAutoShape;

        #endregion

        #region Commands

        public ICommand NewSlideCommand { get; }
        public ICommand DuplicateSlideCommand { get; }
        public ICommand DeleteSlideCommand { get; }
        public ICommand CutSlideCommand { get; }
        public ICommand CopySlideCommand { get; }

        /// <summary>Home's Cut and Copy: the edited text or the selected shapes (as the slide's Ctrl+X and Ctrl+C), else the selected slides.</summary>
        public ICommand CutCommand { get; }
        public ICommand CopyCommand { get; }

        /// <summary>Pastes the clipboard with the paste option of its parameter (0, the destination's theme, when none).</summary>
        public ICommand PasteCommand { get; }
        public ICommand MoveSlideUpCommand { get; }
        public ICommand MoveSlideDownCommand { get; }

        /// <summary>Gives the selected slides the layout whose id is the parameter.</summary>
        public ICommand SetLayoutCommand { get; }
        public ICommand UndoCommand { get; }
        public ICommand RedoCommand { get; }
        public ICommand FormatPainterCommand { get; }

        /// <summary>Applies the built-in theme named by the parameter (one of Themes).</summary>
        public ICommand ApplyThemeCommand { get; }
        public ICommand ViewSlideMasterCommand { get; }
        public ICommand CloseMasterViewCommand { get; }
        public ICommand DrawWithPenCommand { get; }
        public ICommand EraseInkCommand { get; }
        public ICommand StopInkingCommand { get; }
        public ICommand TogglePresenterViewCommand { get; }

        /// <summary>The paragraphs of the selection (its text, or all the selected shape's) read left to right.</summary>
        public ICommand ParagraphLTRCommand { get; }
        public ICommand ParagraphRTLCommand { get; }

        /// <summary>The Home tab's arrange and group commands on the selected shapes.</summary>
        public ICommand BringForwardCommand { get; }
        public ICommand BringToFrontCommand { get; }
        public ICommand SendBackwardCommand { get; }
        public ICommand SendToBackCommand { get; }
        public ICommand GroupCommand { get; }
        public ICommand UngroupCommand { get; }

        /// <summary>Shape Format's Crop: the selected picture's crop on (its crop handles on the slide) or off.</summary>
        public ICommand CropCommand { get; }

        /// <summary>The Transitions tab's Apply To All: the current slide's transition on every slide.</summary>
        public ICommand ApplyTransitionToAllCommand { get; }

        /// <summary>The Animations tab's Remove: the selected animation of the current slide.</summary>
        public ICommand RemoveAnimationCommand { get; }

        /// <summary>The Insert tab's Pictures and Video: a file the user picks, on the current slide.</summary>
        public ICommand InsertPictureCommand { get; }
        public ICommand InsertVideoCommand { get; }

        /// <summary>The Insert tab's Link: the hyperlink dialog's link on the selection; and its Remove Link.</summary>
        public ICommand InsertHyperlinkCommand { get; }
        public ICommand RemoveHyperlinkCommand { get; }

        /// <summary>The Insert tab's Online Pictures: the online gallery's pictures on the current slide.</summary>
        public ICommand InsertOnlinePictureCommand { get; }

        /// <summary>The Insert tab's Table: a table of the columns and rows that the table dialog asks, on the current slide.</summary>
        public ICommand InsertTableCommand { get; }

        /// <summary>Home's Font group: the selection's (or the edited text's) bold, italic and underline, through 074's text editor view model.</summary>
        public ICommand BoldCommand { get; }
        public ICommand ItalicCommand { get; }
        public ICommand UnderlineCommand { get; }

        /// <summary>The Review tab's Spelling: the misspelled word at the cursor replaced by the suggestion of the parameter.</summary>
        public ICommand ReplaceMisspelledWordCommand { get; }

        #endregion

        #region The presentation

        public bool Loaded => document != null;

        public bool IsModified => document?.isModified() == true;

        public bool IsViewMode => isViewMode();

        public bool IsSaving => isSaving();

        /// <summary>The slides' shapes editor (the slide area draws the selection and the inserted shape with it).</summary>
        public ShapesSheetEditor ShapesEditor => shapesEditor;

        /// <summary>Pen and eraser on the current slide (the Review tab's inking).</summary>
        public InkViewModel Ink { get; }

        /// <summary>The find dialog's text, options and commands, which find and replace through this view model.</summary>
        public ReplaceControlViewModel FindReplace { get; }

        private bool CanEdit => Loaded && !IsViewMode && !IsInSlideshowMode;

        /// <summary>Creates a new blank presentation in the engine (its files under the temporary folder).</summary>
        internal void New(string tempFolder) => Load(created => created.createNew(tempFolder));

        internal void Open(string filePath, string tempDir) => Load(created => created.open(filePath, tempDir));

        /// <summary>Writes the presentation to the file, in the format of the file type (its extension).</summary>
        internal void Save(string filePath, string fileType)
        {
            if (!document.save(filePath, fileType))
                throw new IOException($"The presentation engine could not write {filePath}.");
            RaiseDocumentChanged();
        }

        /// <summary>Writes the presentation as a PDF, with the watermark that a free user's export carries.</summary>
        internal void ExportToPdf(string filePath, bool watermark)
        {
            if (!document.exportToPdf(filePath, watermark))
                throw new IOException($"The presentation engine could not export {filePath}.");
        }

        internal void Close()
        {
            if (document == null)
                return;

            Ink.IsEditingInk = false;
            AbortSearch();
            document.Dispose();
            document = null;
            shapesEditor = null;
            inkEditor = null;
            OnPresentationReplaced();
        }

        private void Load(Func<PowerPointDocument, bool> load)
        {
            Close();
            var created = new PowerPointDocument();
            if (!load(created))
            {
                created.Dispose();
                throw new InvalidDataException("The presentation engine could not load the presentation.");
            }

            document = created;
            shapesEditor = document.getShapesEditor();
            inkEditor = document.getInkEditor();
            AllShapes.AutoShapes = document.getAutoShapes();
            OnPresentationReplaced();
        }

        private void OnPresentationReplaced()
        {
            idx = 0;
            idxs = Loaded && SlideCount > 0 ? new List<int> { 0 } : new List<int>();
            layoutGroups = null;
            Themes = Loaded ? Enumerable.Range(0, document.getThemesCount()).Select(document.getThemeName).ToList() : new List<string>();
            jumps = null;
            SlideThumbnailManager?.Reload();
            // Every binding reads the new presentation.
            NotifyPropertyChanged(string.Empty);
            SlideIndexChanged?.Invoke(this, EventArgs.Empty);
            SlideChanged?.Invoke(this, EventArgs.Empty);
            CanFindChanged?.Invoke();
            CanReplaceChanged?.Invoke();
            RaiseCommandsChanged();
        }

        #endregion

        #region Slides

        public int Idx
        {
            get => idx;
            set
            {
                if (idx == value && idxs.Count == 1 && idxs[0] == value)
                    return;

                idx = value;
                idxs = new List<int> { value };
                OnSelectionChanged();
            }
        }

        public IEnumerable<int> Idxs
        {
            get => idxs;
            set
            {
                idxs = value.Distinct().OrderBy(i => i).ToList();
                if (idxs.Count > 0 && !idxs.Contains(idx))
                    idx = idxs[0];
                OnSelectionChanged();
            }
        }

        public void ToggleSlideSelection(int idx)
        {
            // The last selected slide stays selected: a selection is never empty.
            if (idxs.Contains(idx) && idxs.Count > 1)
                Idxs = idxs.Where(i => i != idx);
            else if (!idxs.Contains(idx))
                Idxs = idxs.Concat(new[] { idx });
        }

        public int SlideCount => Loaded ? document.getSlidesCount() : 0;

        public Size SlideSize
        {
            get
            {
                if (!Loaded)
                    return Size.Empty;
                using SizeF size = document.getSlideSize();
                return new Size(size.width, size.height);
            }
        }

        /// <summary>The slide's size scaled to fit the area, its proportions kept.</summary>
        public Size FitViewportForSize(double parentWidth, double parentHeight)
        {
            Size slide = SlideSize;
            if (slide.IsEmpty || slide.Width <= 0 || slide.Height <= 0)
                return new Size(0, 0);
            double scale = Math.Min(parentWidth / slide.Width, parentHeight / slide.Height);
            return new Size(slide.Width * scale, slide.Height * scale);
        }

        /// <summary>The current slide's notes, as the window's notes pane edits them.</summary>
        public string NotesText
        {
            get => Loaded && Idx < SlideCount ? document.getSlideNotes(Idx) : string.Empty;
            set
            {
                if (!CanEdit || value == NotesText)
                    return;
                document.setSlideNotes(Idx, value);
                RaiseDocumentChanged();
            }
        }

        public bool CanChangeSlide => CanEdit && idxs.Count > 0;

        public bool CanAddSlide => CanEdit && ActiveSlideEditorType == SheetType.Slide;

        public bool CanCutSlide => CanDeleteSlide;

        public bool CanCopySlide => Loaded && idxs.Count > 0 && ActiveSlideEditorType == SheetType.Slide;

        /// <summary>A presentation keeps one slide at least.</summary>
        public bool CanDeleteSlide => CanAddSlide && idxs.Count > 0 && idxs.Count < SlideCount;

        public bool CanDuplicateSlide => CanAddSlide && idxs.Count > 0;

        public void AddSlide(int at)
        {
            document.insertSlide(at);
            OnSlidesAdded(new[] { at });
        }

        public void AddSlide(int layoutId, int at)
        {
            document.insertSlide(layoutId, at);
            OnSlidesAdded(new[] { at });
        }

        public void DeleteSlide()
        {
            var deleted = idxs.ToList();
            using (SlideSelection selection = CreateSelection())
                document.deleteSlides(selection);
            idx = Math.Min(deleted[0], SlideCount - 1);
            idxs = new List<int> { idx };
            SlidesDeleted?.Invoke(this, deleted);
            OnSlidesChanged();
        }

        public void DuplicateSlide()
        {
            var duplicated = idxs.ToList();
            using (SlideSelection selection = CreateSelection())
                document.duplicateSlides(selection);
            int first = duplicated.Last() + 1;
            OnSlidesAdded(Enumerable.Range(first, duplicated.Count));
        }

        public void CutSlide()
        {
            CopySlide();
            DeleteSlide();
        }

        public void CopySlide()
        {
            using SlideSelection selection = CreateSelection();
            document.copySlides(selection);
            RaiseCommandsChanged();
        }

        /// <summary>Pastes the clipboard: slides land at the paste indicator (after the current slide when none shows), shapes and text on the current slide.</summary>
        public void Paste(int pasteOption)
        {
            int at = PasteIndicatorPosition >= 0 ? PasteIndicatorPosition : Idx + 1;
            int pastedSlides = document.paste(Idx, at, pasteOption);
            RemovePasteIndicator();
            if (pastedSlides > 0)
                OnSlidesAdded(Enumerable.Range(at, pastedSlides));
            else
                OnSlideChanged();
        }

        /// <summary>Moves the selected slides so that the first of them stands at the index.</summary>
        public void MoveSlide(int to)
        {
            var oldLocations = idxs.ToList();
            if (to < 0 || to + oldLocations.Count > SlideCount)
                return;

            using (SlideSelection selection = CreateSelection())
                document.moveSlides(selection, to);
            var newLocations = Enumerable.Range(to, oldLocations.Count).ToList();
            idx = newLocations[0];
            idxs = newLocations;
            SlidesMoved?.Invoke(this, (oldLocations, newLocations));
            OnSlidesChanged();
        }

        /// <summary>Goes to the slide of the page number (from 1); a page out of the presentation is refused.</summary>
        public bool GoToPage(int pageNumber)
        {
            if (pageNumber < 1 || pageNumber > SlideCount)
                return false;
            Idx = pageNumber - 1;
            return true;
        }

        public bool HasTransition(int idx) => document.slideHasTransition(idx);

        public bool HasAnimation(int idx) => document.slideHasAnimations(idx);

        public bool IsSlideVisible(int idx) => !document.isSlideHidden(idx);

        public void SetLayout(int layoutId)
        {
            using (SlideSelection selection = CreateSelection())
                document.setSlidesLayout(selection, layoutId);
            foreach (int changed in idxs)
                ThumbnailChanged?.Invoke(this, changed);
            OnSlideChanged();
        }

        /// <summary>The layouts of the presentation's masters, a group a master, each with its picture.</summary>
        public IEnumerable<GroupThumbnailInfoViewModel<LayoutInfoWin>> LayoutGroups => layoutGroups ??= Loaded
            ? Enumerable.Range(0, document.getMastersCount()).Select(master => new GroupThumbnailInfoViewModel<LayoutInfoWin>
            {
                Name = document.getMasterName(master),
                Items = Enumerable.Range(0, document.getLayoutsCount(master)).Select(layout => document.getLayoutId(master, layout)).Select(layoutId => new LayoutInfoWin
                {
                    ItemID = layoutId,
                    Name = document.getLayoutName(layoutId),
                    AutomationId = $"Layout{layoutId}Item",
                    Image = DrawSheet(ThumbnailSize(96), (pixels, width, height, matrix, info) => document.drawLayout(layoutId, pixels, width, height, matrix, info)),
                }).ToArray(),
            }).ToList()
            : Enumerable.Empty<GroupThumbnailInfoViewModel<LayoutInfoWin>>();

        public int PasteIndicatorPosition
        {
            get => pasteIndicatorPosition;
            set => SetProperty(ref pasteIndicatorPosition, value);
        }

        public void RemovePasteIndicator()
        {
            PasteIndicatorPosition = -1;
            PasteIndicatorRemoved?.Invoke(this, EventArgs.Empty);
        }

        public SlideThumbnailManager SlideThumbnailManager { get; set; }

        public ImageSource DrawThumbnail(int idx, int width) =>
            DrawSheet(ThumbnailSize(width), (pixels, w, h, matrix, info) => document.drawSlide(idx, pixels, w, h, matrix, info));

        /// <summary>The current slide drawn for the view's box (slideViewport, in model units) at the pixel size.</summary>
        public ImageSource DrawSlide(Size pixelSize, Rect slideViewport, ImageSource cache) =>
            ShapesSheetEditorExtensions.Draw(pixelSize, slideViewport, cache, (pixels, width, height, matrix, info) => document.drawSlide(Idx, pixels, width, height, matrix, info));

        public SheetType ActiveSlideEditorType => Loaded ? document.getActiveSheetType() : SheetType.Slide;

        private void SetActiveSlideEditorType(SheetType sheetType)
        {
            document.setActiveSheetType(sheetType);
            idx = 0;
            idxs = new List<int> { 0 };
            SheetEditorChanged?.Invoke(this, sheetType != SheetType.Slide);
            NotifyPropertyChanged(nameof(ActiveSlideEditorType));
            SlideThumbnailManager?.Reload();
            OnSelectionChanged();
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The built-in themes, by name, that ApplyThemeCommand applies.</summary>
        public List<string> Themes { get; private set; } = new List<string>();

        private void ApplyTheme(int themeIndex)
        {
            document.applyTheme(themeIndex);
            layoutGroups = null;
            NotifyPropertyChanged(nameof(LayoutGroups));
            OnSlidesChanged();
        }

        private SlideSelection CreateSelection()
        {
            if (idxs.Count == 1)
                return new SlideSelection(idxs[0]);

            var indexes = new IntVector();
            foreach (int selected in idxs)
                indexes.Add(selected);
            return new SlideSelection(indexes, false);
        }

        private void OnSlidesAdded(IEnumerable<int> added)
        {
            var addedSlides = added.ToList();
            idx = addedSlides[0];
            idxs = addedSlides;
            SlidesAdded?.Invoke(this, addedSlides);
            OnSlidesChanged();
        }

        /// <summary>The slides changed (added, deleted, moved, undone): the thumbnails are made again.</summary>
        private void OnSlidesChanged()
        {
            jumps = null;
            SlideThumbnailManager?.Reload();
            SlideIndexChanged?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(Idx));
            NotifyPropertyChanged(nameof(SlideCount));
            OnSlideChanged();
        }

        private void OnSelectionChanged()
        {
            selectedAnimationId = null;
            NotifyPropertyChanged(nameof(SlideAnimations));
            NotifyPropertyChanged(nameof(Idx));
            NotifyPropertyChanged(nameof(Idxs));
            NotifyPropertyChanged(nameof(NotesText));
            SlideIndexChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        /// <summary>The current slide's picture changed: the views draw it again, and the document is told.</summary>
        private void OnSlideChanged()
        {
            NotifyPropertyChanged(nameof(NotesText));
            SlideChanged?.Invoke(this, EventArgs.Empty);
            ThumbnailChanged?.Invoke(this, Idx);
            HasTransitionOrAnimationChanged?.Invoke(this, Idx);
            RaiseDocumentChanged();
        }

        private void RaiseDocumentChanged()
        {
            DocumentChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        #endregion

        #region Undo

        public bool CanUndo => CanEdit && document.canUndo();

        public void Undo()
        {
            document.undo();
            OnSlidesChanged();
        }

        public bool CanRedo => CanEdit && document.canRedo();

        public void Redo()
        {
            document.redo();
            OnSlidesChanged();
        }

        #endregion

        #region Shapes

        public bool HasSelectedShape => shapesEditor?.hasSelectedShape() == true;

        /// <summary>The gallery's shape that the next drag on the slide inserts; null when none is pending.</summary>
        public ShapeType? PendingShapeType
        {
            get => pendingShapeType;
            private set => SetProperty(ref pendingShapeType, value);
        }

        /// <summary>The next drag on the slide inserts a text box (the Home and Insert tabs' Text Box button).</summary>
        public bool IsInsertingTextBox
        {
            get => isInsertingTextBox;
            set
            {
                if (SetProperty(ref isInsertingTextBox, value) && value)
                    PendingShapeType = null;
            }
        }

        /// <summary>
        /// A shape chosen in a gallery: a pen's tap inserts it at once in the middle of the slide; otherwise the next
        /// drag on the slide inserts it.
        /// </summary>
        public void OnInsertAutoShape(InsertAutoShapeEventArgs e)
        {
            if (!CanEdit)
                return;

            IsInsertingTextBox = false;
            if (e.Immediately)
            {
                Size slide = SlideSize;
                PendingShapeType = e.ShapeType;
                BeginInsertShape(new Point(slide.Width * 3 / 8, slide.Height * 3 / 8));
                ResizeInsertShape(new Point(slide.Width * 5 / 8, slide.Height * 5 / 8), false);
                EndInsertShape();
            }
            else
            {
                PendingShapeType = e.ShapeType;
            }
            InsertAutoShape?.Invoke(this, e);
        }

        /// <summary>True while a text box or a gallery's shape waits for its drag on the slide.</summary>
        public bool IsInsertPending => CanEdit && (IsInsertingTextBox || PendingShapeType.HasValue);

        /// <summary>Starts inserting the pending shape (or text box) at the point, in model units.</summary>
        public void BeginInsertShape(Point modelPoint)
        {
            if (PendingShapeType is ShapeType type)
                shapesEditor.insertAutoShapeBegin(Idx, modelPoint, type);
            else
                shapesEditor.insertTextBoxBegin(Idx, modelPoint);
        }

        public void ResizeInsertShape(Point modelPoint, bool keepAspectRatio) => shapesEditor.insertShapeResize(modelPoint, keepAspectRatio);

        public bool IsInsertingShape => shapesEditor?.isInsertingShape() == true;

        public void EndInsertShape()
        {
            using (shapesEditor.insertShapeEnd(Idx))
            {
            }
            PendingShapeType = null;
            IsInsertingTextBox = false;
            OnSlideChanged();
        }

        /// <summary>Selects the shape at the point of the current slide (none there clears the selection); the format painter paints it.</summary>
        public void SlideHit(Point modelPoint)
        {
            using Shape shape = shapesEditor.getShape(modelPoint, Idx, HitTolerance);
            if (shape == null)
            {
                shapesEditor.clearShapeSelection();
            }
            else
            {
                using ShapeIdType shapeId = shape.getShapeId();
                shapesEditor.selectShape(shapeId, Idx);
                if (IsApplyingFormatPainter)
                {
                    document.pasteFormat();
                    OnSlideChanged();
                }
            }
            NotifyPropertyChanged(nameof(HasSelectedShape));
            SlideChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        public void DeleteShape()
        {
            if (shapesEditor.deleteSelectedShapes())
                OnSlideChanged();
        }

        /// <summary>The format painter is on: the format of the selection when it was turned on is painted on each shape clicked.</summary>
        public bool IsApplyingFormatPainter
        {
            get => isApplyingFormatPainter;
            set
            {
                if (value && !isApplyingFormatPainter)
                    document.copyFormat();
                SetProperty(ref isApplyingFormatPainter, value);
                RaiseCommandsChanged();
            }
        }

        /// <summary>The Home tab's paste options are open.</summary>
        public bool PasteOptionsRibbonShown { get; set; }

        /// <summary>The slide's context menu shows the paste options.</summary>
        public bool PasteOptionsContextShown { get; set; }

        public bool IsShapeTableCell(ShapeIdType shapeId) => document.isShapeTableCell(shapeId);

        public bool IsShapeResizable(ShapeIdType shapeId) => shapesEditor.isShapeResizable(shapeId, Idx);

        public bool IsSelectedShapeTableCell() => document.isSelectedShapeTableCell();

        public Maybe<MediaSource> MediaURL(ShapeIdType shapeId, int slideIndex) => new Maybe<MediaSource>(document.getMediaSource(slideIndex, shapeId));

        public Shape GetShape(ShapeIdType shapeId, int slideIndex) => document.getShape(slideIndex, shapeId);

        public AnimationManager GetAnimationManager() => document.getAnimationManager();

        /// <summary>Ends what is being edited on the slide: the text being typed, a shape being inserted, the pen.</summary>
        public void StopAllEditing()
        {
            if (shapesEditor?.isEditingText() == true)
                TextEditor.StopTextEditing();
            if (IsInsertingShape)
                shapesEditor.insertShapeCancel(Idx);
            PendingShapeType = null;
            IsInsertingTextBox = false;
            IsApplyingFormatPainter = false;
            Ink.IsEditingInk = false;
        }

        /// <summary>The shapes editor edits the current slide's notes (after a hit in them, IViewModelNotes.NotesHit).</summary>
        public bool IsEditingNoteText => document?.isEditingNotes() == true;

        /// <summary>A stroke of the pen or the eraser changed the current slide's ink.</summary>
        public void OnInkChanged() => OnSlideChanged();

        private void SetParagraphDirection(ParagraphDirection direction)
        {
            if (shapesEditor.setParagraphDirection(direction))
                OnSlideChanged();
        }

        /// <summary>The pen draws on the current slide (inking starts with the brush, once ink editing is on).</summary>
        private void DrawWithPen()
        {
            Ink.StopInkErasingMode();
            Ink.IsEditingInk = true;
            Ink.InkBrush = new PresetBrush(InkBrushType.Pen, Colors.Black, 3, false);
            RaiseCommandsChanged();
        }

        private void EraseInk()
        {
            Ink.IsEditingInk = true;
            Ink.Eraser = new PresetEraser { Type = EraserType.ERASER_SUBPATH, Width = 12 };
            RaiseCommandsChanged();
        }

        #endregion

        #region Pictures and video

        /// <summary>The current slide can be edited: the presentation is open for editing, in the slides' editor.</summary>
        public bool CanEditSlide => CanEdit && Idx < SlideCount;

        /// <summary>Asks for a picture file and inserts it on the current slide.</summary>
        public void InsertPicture()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Pictures|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.emf;*.wmf;*.svg|All files|*.*" };
            if (dialog.ShowDialog() == true)
                InsertPicture(dialog.FileName);
        }

        public void InsertPicture(string imagePath)
        {
            if (!document.insertPicture(Idx, imagePath))
            {
                MSWindow.ShowErrorMessage($"The presentation engine could not insert the picture {imagePath}.");
                return;
            }
            NotifyPropertyChanged(nameof(HasSelectedShape));
            OnSlideChanged();
        }

        /// <summary>Asks for a video file and inserts it on the current slide.</summary>
        public void InsertVideo()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Videos|*.mp4;*.m4v;*.mov;*.wmv;*.avi;*.mpg;*.mpeg|All files|*.*" };
            if (dialog.ShowDialog() != true)
                return;
            if (!document.insertVideo(Idx, dialog.FileName))
            {
                MSWindow.ShowErrorMessage($"The presentation engine could not insert the video {dialog.FileName}.");
                return;
            }
            NotifyPropertyChanged(nameof(HasSelectedShape));
            OnSlideChanged();
        }

        #endregion

        #region Arrange and group

        public bool CanBringForward => CanEdit && HasSelectedShape && shapesEditor.canBringSelectedShapesForward();

        public bool CanBringToFront => CanBringForward;

        public bool CanSendBackward => CanEdit && HasSelectedShape && shapesEditor.canSendSelectedShapesBackward();

        public bool CanSendToBack => CanSendBackward;

        public bool CanGroup => CanEdit && HasSelectedShape && shapesEditor.canGroupSelection();

        public bool CanUngroup => CanEdit && HasSelectedShape && shapesEditor.canUngroupSelection();

        public void BringForward() => ChangeSelectedShapes(shapesEditor.bringSelectedShapesForward);

        public void BringToFront() => ChangeSelectedShapes(shapesEditor.bringSelectedShapesToFront);

        public void SendBackward() => ChangeSelectedShapes(shapesEditor.sendSelectedShapesBackward);

        public void SendToBack() => ChangeSelectedShapes(shapesEditor.sendSelectedShapesToBack);

        public void Group() => ChangeSelectedShapes(shapesEditor.groupSelection);

        public void Ungroup() => ChangeSelectedShapes(shapesEditor.ungroupSelection);

        /// <summary>A change of the selected shapes that the engine made (it says so) redraws the slide; the selection may have changed too.</summary>
        private void ChangeSelectedShapes(Func<bool> change)
        {
            if (change())
                OnSlideChanged();
            NotifyPropertyChanged(nameof(HasSelectedShape));
        }

        #endregion

        #region Themes, transitions, guides, animations, spelling

        public void SetTheme(ThemeID themeId)
        {
            document.setTheme(themeId);
            layoutGroups = null;
            NotifyPropertyChanged(nameof(LayoutGroups));
            OnSlidesChanged();
        }

        /// <summary>The engine's transition editor on the selected slides; the document keeps its slide show and undo stack.</summary>
        private SlideTransitionEditor CreateTransitionEditor() => new SlideTransitionEditor(document, document.getSlideShow(), document.getUndoStack());

        public bool CanApplyToAll()
        {
            if (!CanChangeSlide || ActiveSlideEditorType != SheetType.Slide)
                return false;
            using SlideTransitionEditor editor = CreateTransitionEditor();
            return editor.canApplyToAll();
        }

        public void ApplyToAll()
        {
            using (SlideTransitionEditor editor = CreateTransitionEditor())
            {
                if (!editor.applyTransitionToAllSlides())
                    return;
            }
            for (int slide = 0; slide < SlideCount; slide++)
                HasTransitionOrAnimationChanged?.Invoke(this, slide);
            OnSlidesChanged();
        }

        /// <summary>The current slide's position guides.</summary>
        public IEnumerable<PPGuide> PositionGuides
        {
            get
            {
                if (!Loaded)
                    return Enumerable.Empty<PPGuide>();
                using PPGuideVector guides = document.getGuides(Idx);
                return guides.ToList();
            }
        }

        private int? selectedAnimationId;

        /// <summary>The Animations tab is shown: its list and its commands are on the current slide's animations.</summary>
        public bool IsEditingAnimations { get; set; }

        public IEnumerable<AnimationInfo> SlideAnimations => Loaded && Idx < SlideCount
            ? Enumerable.Range(0, document.getSlideAnimationsCount(Idx)).Select(index => document.getSlideAnimation(Idx, index)).ToList()
            : Enumerable.Empty<AnimationInfo>();

        public bool HasSelectedAnimation => SelectedAnimationId.HasValue;

        public int? SelectedAnimationId => selectedAnimationId;

        public void SelectAnimation(AnimationInfo aa)
        {
            selectedAnimationId = aa?.getId();
            OnSelectedAnimationsChanged();
        }

        public bool IsAnimationSelected(AnimationInfo aa) => aa != null && selectedAnimationId == aa.getId();

        public void UnselectAnimations()
        {
            selectedAnimationId = null;
            OnSelectedAnimationsChanged();
        }

        public void RemoveAnimation()
        {
            document.removeSlideAnimation(Idx, selectedAnimationId.Value);
            selectedAnimationId = null;
            NotifyPropertyChanged(nameof(SlideAnimations));
            OnSelectedAnimationsChanged();
            OnSlideChanged();
        }

        private void OnSelectedAnimationsChanged()
        {
            NotifyPropertyChanged(nameof(HasSelectedAnimation));
            NotifyPropertyChanged(nameof(SelectedAnimationId));
            SelectedAnimationsChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        public event EventHandler SpellcheckChanged;

        public PPTSpellCheckResult getMisspelledWordAtCurrentCursor() => Loaded ? document.getMisspelledWordAtCursor() : null;

        public IList<string> getSuggestionsForWord(PPTSpellCheckResult result)
        {
            using StringVector suggestions = document.getSpellingSuggestions(result);
            return suggestions.ToList();
        }

        public void ReplaceResult(PPTSpellCheckResult result, string replaceString)
        {
            document.replaceMisspelledWord(result, replaceString);
            SpellcheckChanged?.Invoke(this, EventArgs.Empty);
            OnSlideChanged();
        }

        /// <summary>The underlines of the current slide's (or its notes') misspelled words, in model units.</summary>
        public IEnumerable<IEnumerable<Point>> SpellcheckResults(bool isNotes) => Loaded && Idx < SlideCount
            ? Enumerable.Range(0, document.getSpellcheckResultsCount(Idx, isNotes)).Select(result =>
            {
                using PointFVector outline = document.getSpellcheckResultOutline(Idx, isNotes, result);
                return (IEnumerable<Point>)outline.Select(point => (Point)point).ToList();
            }).ToList()
            : Enumerable.Empty<IEnumerable<Point>>();

        #endregion

        #region Hyperlinks

        public Maybe<HyperlinkLocation> HitHyperlink(Point point, int idx) => new Maybe<HyperlinkLocation>(document.hitHyperlink(idx, point));

        private T FromSelectionHyperlink<T>(Func<PPHyperlink, T> read, T none)
        {
            if (!Loaded)
                return none;
            using PPHyperlink hyperlink = document.getSelectionHyperlink();
            return hyperlink == null ? none : read(hyperlink);
        }

        public int HyperlinkType => FromSelectionHyperlink(hyperlink => hyperlink.getType(), -1);

        public string DisplayText => FromSelectionHyperlink(hyperlink => hyperlink.getDisplayText(), string.Empty);

        public string EmailAddress => FromSelectionHyperlink(hyperlink => hyperlink.getType() == 1 ? hyperlink.getAddress() : string.Empty, string.Empty);

        public string Subject => FromSelectionHyperlink(hyperlink => hyperlink.getSubject(), string.Empty);

        public string WebAddress => FromSelectionHyperlink(hyperlink => hyperlink.getType() == 0 ? hyperlink.getAddress() : string.Empty, string.Empty);

        /// <summary>The slides a jump hyperlink may go to, by number.</summary>
        public CollectionViewSource Jumps => jumps ??= new CollectionViewSource
        {
            Source = Enumerable.Range(0, SlideCount).Select(slide => new Item((slide + 1).ToString(), document.getSlideId(slide), slide)).ToList(),
        };

        public Item Jump => Jumps.View?.CurrentItem as Item;

        public bool HasHyperlink => shapesEditor?.selectedShapeHasHyperlink() == true;

        public bool SelectedShapeSupportsHyperlink => shapesEditor?.selectedShapeSupportsHyperlink() == true;

        public void AddEmailHyperlink(string email, string subject, string textToDisplay) => ChangeHyperlink(() => document.addEmailHyperlink(email, subject, textToDisplay));

        public void AddJumpHyperlink(int slideID, int originalSlideIndex, string textToDisplay) => ChangeHyperlink(() => document.addJumpHyperlink(slideID, originalSlideIndex, textToDisplay));

        public void AddSpecialJumpHyperlink(int location, string textToDisplay) => ChangeHyperlink(() => document.addSpecialJumpHyperlink(location, textToDisplay));

        public void AddUrlHyperlink(string url, string textToDisplay) => ChangeHyperlink(() => document.addUrlHyperlink(url, textToDisplay));

        public void RemoveHyperlink() => ChangeHyperlink(document.removeHyperlink);

        /// <summary>The link that the hyperlink dialog fills in, of its kind (IViewModelHyperlink.HyperlinkType's numbers), on the selection.</summary>
        public void InsertHyperlink(ViewModelHyperlink vm)
        {
            switch (vm.HyperlinkType)
            {
                case 0:
                    AddUrlHyperlink(vm.WebAddress, vm.DisplayText);
                    break;
                case 1:
                    AddEmailHyperlink(vm.EmailAddress, vm.Subject, vm.DisplayText);
                    break;
                case 2:
                    if (vm.Jump != null)
                        AddJumpHyperlink(vm.Jump.SlideId, vm.Jump.SlideIndex, vm.DisplayText);
                    break;
                default:
                    AddSpecialJumpHyperlink(vm.SpecialLocation, vm.DisplayText);
                    break;
            }
        }

        /// <summary>Shows the hyperlink dialog on the selection's link (a new web address where it has none) and inserts what it says.</summary>
        private void AskAndInsertHyperlink()
        {
            var hyperlink = new ViewModelHyperlink
            {
                HyperlinkType = HasHyperlink ? Math.Max(0, Math.Min(HyperlinkType, 2)) : 0,
                DisplayText = DisplayText,
                WebAddress = WebAddress,
                EmailAddress = EmailAddress,
                Subject = Subject,
            };
            var slides = Enumerable.Range(0, SlideCount).Select(slide => new Item((slide + 1).ToString(), document.getSlideId(slide), slide)).ToList();
            var dialog = new HyperlinkDialog(hyperlink, slides) { Owner = Application.Current?.MainWindow };
            if (dialog.ShowDialog() == true)
                InsertHyperlink(hyperlink);
        }

        private void ChangeHyperlink(Action change)
        {
            change();
            NotifyPropertyChanged(nameof(HasHyperlink));
            OnSlideChanged();
        }

        /// <summary>Follows the hyperlink: a slide (or a jump from the current slide) goes to the handler, an address or e-mail opens in its program.</summary>
        public void HandleHyperlink(HyperlinkHandler handler, HyperlinkLocation location, int currentSlideIdx)
        {
            using PPHyperlink hyperlink = location.getHyperlink();
            int target = hyperlink.getTargetSlideIndex(currentSlideIdx);
            if (target >= 0)
            {
                handler(target);
                return;
            }

            string address = hyperlink.getAddress();
            if (string.IsNullOrEmpty(address))
                return;
            if (hyperlink.getType() == 1 && !address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                address = "mailto:" + address + (string.IsNullOrEmpty(hyperlink.getSubject()) ? string.Empty : "?subject=" + Uri.EscapeDataString(hyperlink.getSubject()));
            Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
        }

        public string SlideTooltipText(HyperlinkLocation location)
        {
            using PPHyperlink hyperlink = location.getHyperlink();
            return hyperlink.getTooltip();
        }

        public string FullscreenTooltipText(HyperlinkLocation location) => SlideTooltipText(location);

        #endregion

        #region Find and replace

        /// <summary>The find dialog is open; closing it (false) ends the search.</summary>
        public bool IsSearching
        {
            get => isSearching;
            set
            {
                if (!value)
                    AbortSearch();
                else if (!isSearching)
                    SetProperty(ref isSearching, true);
            }
        }

        public bool CanFind => Loaded;

        public bool CanReplace => CanEdit;

        public Task FindNext() => Find(1);

        public Task FindPrev() => Find(-1);

        /// <summary>A find runs at once: there is nothing left to cancel.</summary>
        public void CancelFind()
        {
        }

        /// <summary>Replaces the current result, then goes to the next one.</summary>
        public Task ReplaceNext()
        {
            SearchIfChanged();
            if (currentSearchResult >= 0 && document.replaceSearchResult(currentSearchResult, FindReplace.ReplaceText ?? string.Empty))
            {
                int slide = document.getSearchResultSlideIndex(currentSearchResult);
                ThumbnailChanged?.Invoke(this, slide);
                lastSearch = default;
                SearchIfChanged();
                currentSearchResult = searchResultsCount == 0 ? -1 : Math.Min(currentSearchResult, searchResultsCount - 1) - 1;
                OnSlideChanged();
            }
            return Find(1);
        }

        public Task ReplaceAll()
        {
            if (!string.IsNullOrEmpty(FindReplace.FindText) && Loaded)
            {
                SearchIfChanged();
                if (document.replaceAllSearchResults(FindReplace.ReplaceText ?? string.Empty) > 0)
                {
                    ClearSearch();
                    OnSlidesChanged();
                }
            }
            return Task.CompletedTask;
        }

        public void AbortSearch()
        {
            ClearSearch();
            SetProperty(ref isSearching, false, nameof(IsSearching));
        }

        private void ClearSearch()
        {
            if (Loaded)
                document.clearSearch();
            searchResultsCount = 0;
            currentSearchResult = -1;
            lastSearch = default;
            TextSearchChanged?.Invoke(this, EventArgs.Empty);
            TextSearchResultsChanged?.Invoke(this, EventArgs.Empty);
            CurrentTextSearchResultChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Goes to the next (or previous) result, on its slide; the search runs again when its text or options changed.</summary>
        private Task Find(int step)
        {
            SearchIfChanged();
            if (searchResultsCount > 0)
            {
                currentSearchResult = currentSearchResult < 0 && step < 0
                    ? searchResultsCount - 1
                    : (currentSearchResult + step + searchResultsCount) % searchResultsCount;
                Idx = document.getSearchResultSlideIndex(currentSearchResult);
                CurrentTextSearchResultChanged?.Invoke(this, EventArgs.Empty);
            }
            return Task.CompletedTask;
        }

        private void SearchIfChanged()
        {
            var search = (FindReplace.FindText ?? string.Empty, FindReplace.FlagCaseSensitive, FindReplace.FlagMatchWholeWords);
            if (!Loaded || search.Equals(lastSearch))
                return;

            lastSearch = search;
            searchResultsCount = string.IsNullOrEmpty(search.Item1) ? 0 : document.findText(search.Item1, search.Item2, search.Item3);
            currentSearchResult = -1;
            TextSearchChanged?.Invoke(this, EventArgs.Empty);
            TextSearchResultsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The outlines of the results on the current slide (or its notes), in model units.</summary>
        public IEnumerable<IEnumerable<Point>> AllTextSearchResults(bool isNotes) =>
            Enumerable.Range(0, searchResultsCount).Where(result => IsOnCurrentSlide(result, isNotes)).Select(SearchResultOutline).ToList();

        public IEnumerable<IEnumerable<Point>> CurrentTextSearchResult(bool isNotes) =>
            currentSearchResult >= 0 && IsOnCurrentSlide(currentSearchResult, isNotes)
                ? new[] { SearchResultOutline(currentSearchResult) }
                : Enumerable.Empty<IEnumerable<Point>>();

        IEnumerable<IEnumerable<Point>> IViewModelSearch.AllTextSearchResults => AllTextSearchResults(false);

        IEnumerable<IEnumerable<Point>> IViewModelSearch.CurrentTextSearchResult => CurrentTextSearchResult(false);

        private bool IsOnCurrentSlide(int result, bool isNotes) =>
            document.getSearchResultSlideIndex(result) == Idx && document.isSearchResultInNotes(result) == isNotes;

        private IEnumerable<Point> SearchResultOutline(int result)
        {
            using PointFVector outline = document.getSearchResultOutline(result);
            return outline.Select(point => (Point)point).ToList();
        }

        #endregion

        #region Slide show

        public bool IsInSlideshowMode
        {
            get => isInSlideshowMode;
            private set => SetProperty(ref isInSlideshowMode, value);
        }

        public void SlideShowStarted()
        {
            StopAllEditing();
            document.slideShowStarted();
            IsInSlideshowMode = true;
            SlideShowLoaded?.Invoke(this, EventArgs.Empty);
            SlideShowChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        public void SlideShowEnded()
        {
            document.slideShowEnded();
            IsInSlideshowMode = false;
            SlideShowUnloaded?.Invoke(this, EventArgs.Empty);
            SlideShowChanged?.Invoke(this, EventArgs.Empty);
            RaiseCommandsChanged();
        }

        /// <summary>No transition or animation preview plays in this editor.</summary>
        public bool IsPreviewingTransition => false;

        public bool IsPreviewingAnimations => false;

        public bool IsPreviewing => IsPreviewingTransition || IsPreviewingAnimations;

        public void NotifyPreview() => SlideChanged?.Invoke(this, EventArgs.Empty);

        public ImageSource DrawFullscreenSlide(int idx, Size pixelSize) =>
            ShapesSheetEditorExtensions.Draw(pixelSize, new Rect(SlideSize), null, (pixels, width, height, matrix, info) => document.drawSlide(idx, pixels, width, height, matrix, info));

        public Maybe<Transition> Transition(int idx) => new Maybe<Transition>(document.getSlideTransition(idx));

        public bool LoopContinuously
        {
            get => Loaded && document.isLoopContinuously();
            set
            {
                document.setLoopContinuously(value);
                NotifyPropertyChanged();
                RaiseDocumentChanged();
            }
        }

        public Color PenColor
        {
            get
            {
                uint argb = Loaded ? document.getPenColor() : 0xFFFF0000;
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            set
            {
                document.setPenColor((uint)value.A << 24 | (uint)value.R << 16 | (uint)value.G << 8 | value.B);
                NotifyPropertyChanged();
            }
        }

        public SlideshowAdvanceType AdvanceType
        {
            get => Loaded ? document.getAdvanceType() : SlideshowAdvanceType.Manually;
            set
            {
                document.setAdvanceType(value);
                NotifyPropertyChanged();
                RaiseDocumentChanged();
            }
        }

        public int AutoAdvanceAfter
        {
            get => Loaded ? document.getAutoAdvanceAfter() : 0;
            set
            {
                document.setAutoAdvanceAfter(value);
                NotifyPropertyChanged();
                RaiseDocumentChanged();
            }
        }

        /// <summary>What the mouse does in the slide show: points (and follows links), or draws with the pen.</summary>
        public PointerOptions Pointer
        {
            get => pointer;
            set => SetProperty(ref pointer, value);
        }

        /// <summary>The monitors that the slide show may run on.</summary>
        public IEnumerable<MonitorInfo> Monitors => MonitorInfo.All;

        /// <summary>The monitor of the slide show: with the presenter view, another monitor than the main one where there is one.</summary>
        public MonitorInfo ShowPresentationOn
        {
            get => showPresentationOn ?? (UsePresenterView ? Monitors.FirstOrDefault(monitor => !monitor.IsPrimary) : null) ?? Monitors.First(monitor => monitor.IsPrimary);
            set => SetProperty(ref showPresentationOn, value);
        }

        /// <summary>The slide show shows the presenter (the next slide and the notes) on the main monitor.</summary>
        public bool UsePresenterView
        {
            get => usePresenterView;
            set
            {
                if (SetProperty(ref usePresenterView, value))
                    NotifyPropertyChanged(nameof(ShowPresentationOn));
            }
        }

        public void ApplyRecordedTimings(SlideTimingVector timings)
        {
            document.applySlideTimings(timings);
            NotifyPropertyChanged(nameof(AdvanceType));
            RaiseDocumentChanged();
        }

        public bool HasUnsavedFreeforms() => document.hasUnsavedFreeforms();

        public void BeginFreeform(int slideIndex, Point modelPoint, DrawMLColor lineColor) => document.beginFreeform(slideIndex, modelPoint, lineColor);

        public void AddFreeformPoint(Point modelPoint) => document.addFreeformPoint(modelPoint);

        public void EndFreeform() => document.endFreeform();

        public void SaveFreeforms()
        {
            document.saveFreeforms(false);
            OnSlidesChanged();
        }

        public void SaveFreeformsFromSlideShow()
        {
            document.saveFreeforms(true);
            OnSlidesChanged();
        }

        public void ClearFreeForms() => document.clearFreeforms();

        /// <summary>The pending freeforms of the current slide drawn for the view's box, over a picture of its size.</summary>
        public ImageSource DrawFreeforms(Size shapesPixelSize, Rect shapesViewPort, ImageSource source) =>
            ShapesSheetEditorExtensions.Draw(shapesPixelSize, shapesViewPort, source, (pixels, width, height, matrix, info) => document.drawFreeforms(Idx, pixels, width, height, matrix, info));

        #endregion

        private Size ThumbnailSize(int width)
        {
            Size slide = SlideSize;
            return new Size(width, slide.Width > 0 ? Math.Max(1, width * slide.Height / slide.Width) : width);
        }

        private ImageSource DrawSheet(Size pixelSize, Action<IntPtr, int, int, Matrix3, DisplayInfo> draw) =>
            ShapesSheetEditorExtensions.Draw(pixelSize, new Rect(SlideSize), null, draw);

        private MiraLor.DelegateCommand Command(Action execute, Func<bool> canExecute) => Command(_ => execute(), _ => canExecute());

        private MiraLor.DelegateCommand Command(Action<object> execute, Func<object, bool> canExecute)
        {
            var command = new MiraLor.DelegateCommand(execute, canExecute);
            commands.Add(command);
            return command;
        }

        private void RaiseCommandsChanged()
        {
            foreach (MiraLor.DelegateCommand command in commands)
                command.RaiseCanExecuteChanged();
        }
    }
}
