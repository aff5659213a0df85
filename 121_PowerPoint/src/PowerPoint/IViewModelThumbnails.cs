/*
 * Declares the slide thumbnail panel contract on top of IViewModelBase: rendering a thumbnail by
 * index and width, Can flags paired with cut, copy, delete and duplicate actions, adding slides at
 * an index with or without a layout, moving slides, and per-slide transition and animation
 * queries.
 */
using System;
using System.Windows.Media;

namespace PowerPoint
{
    public interface IViewModelThumbnails : IViewModelBase
    {
        ImageSource DrawThumbnail(int idx, int width);

        event EventHandler<int> SlideHiddenChanged;

        bool CanChangeSlide { get; }

        bool CanAddSlide { get; }
        bool CanCutSlide { get; }
        bool CanCopySlide { get; }
        bool CanDeleteSlide { get; }
        bool CanDuplicateSlide { get; }
        void CutSlide();
        void CopySlide();
        void DeleteSlide();
        void DuplicateSlide();
        // Add an inplace slide
        void AddSlide(int at);
        // Add an inplace slide from a layout
        void AddSlide(int layoutId, int at);
        void MoveSlide(int to);

        bool HasTransition(int idx);
        bool HasAnimation(int idx);

        void SetLayout(int layoutId);

        /// <summary>
        /// Settable, as is SlideThumbnailManager, unlike every other property here.
        /// </summary>
        int PasteIndicatorPosition { get; set; }
        SlideThumbnailManager SlideThumbnailManager { get; set; }
    }
}
