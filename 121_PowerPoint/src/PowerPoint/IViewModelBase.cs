/*
 * Declares the shared contract a view model offers its views: change events for slides, selection,
 * slideshow state and editors, undo and redo, slide indexing and sizing, hit testing, and
 * read-only mode flags. IViewModelFullscreen and IViewModelTransitions both extend it, so any
 * member added here must be implemented by every class that implements either of them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DocumentLibrary;
using TextEditing;

namespace PowerPoint
{
    public interface IViewModelBase
    {
        event EventHandler<bool> SheetEditorChanged;
        event EventHandler SlideShowLoaded;
        event EventHandler SlideShowUnloaded;
        event EventHandler<IEnumerable<int>> SlidesDeleted;
        event EventHandler<IEnumerable<int>> SlidesAdded;
        /// <summary>
        /// Subscribers get the old and new location sequences together in one named tuple, not
        /// through two separate events.
        /// </summary>
        event EventHandler<(IEnumerable<int> oldLocations, IEnumerable<int> newLocations)> SlidesMoved;
        event EventHandler SlideChanged;
        event EventHandler<int> ThumbnailChanged;
        event EventHandler<int> HasTransitionOrAnimationChanged;
        event EventHandler SlideIndexChanged;
        event EventHandler SelectedAnimationsChanged;
        event EventHandler SlideShowChanged;
        event EventHandler PasteIndicatorRemoved;

        bool Loaded { get; }

        /// <summary>
        /// CanUndo and CanRedo are read-only checks paired with Undo and Redo, so callers can test
        /// before acting.
        /// </summary>
        bool CanUndo { get; }
        void Undo();

        bool CanRedo { get; }
        void Redo();

        /// <summary>
        /// Idx sets a single slide index, and Idxs sets a whole group; ToggleSlideSelection changes
        /// one index.
        /// </summary>
        int Idx { get; set; }
        IEnumerable<int> Idxs { get; set; }
        void ToggleSlideSelection(int idx);

        int SlideCount { get; }
        Size SlideSize { get; }

        Size FitViewportForSize(double parentWidth, double parentHeight);

        /// <summary>
        /// The slide index is passed in rather than read from Idx, and a miss comes back as an
        /// empty Maybe instead of null.
        /// </summary>
        Maybe<HyperlinkLocation> HitHyperlink(Point point, int idx);
        void StopAllEditing();

        Maybe<MediaSource> MediaURL(ShapeIdType shapeId, int slideIndex);

        bool IsShapeTableCell(ShapeIdType shapeId);

        bool IsShapeResizable(ShapeIdType shapeId);

        bool IsSelectedShapeTableCell();

        bool IsSearching { get; set; }
        bool IsInSlideshowMode { get; }
        void RemovePasteIndicator();
        bool IsViewMode { get; }
        bool IsSaving { get; }
        AnimationManager GetAnimationManager();
        void SlideShowStarted();
        void SlideShowEnded();

        bool IsPreviewingTransition { get; }
        bool IsPreviewingAnimations { get; }
        bool IsPreviewing { get; }
        bool IsSlideVisible(int idx);
        bool HasSelectedShape { get; }
        bool IsEditingNoteText { get; }

        void NotifyPreview();
        SheetType ActiveSlideEditorType { get; }
    }
}
