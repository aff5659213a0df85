/*
 * Brings the base, hyperlink and freeform contracts together with slideshow drawing and settings.
 * A fullscreen view can then draw slides, follow links and take pen strokes through one object.
 */
using System.Windows;
using System.Windows.Media;
using DocumentLibrary;
using TextEditing;
using Color = System.Windows.Media.Color;

namespace PowerPoint
{
    public interface IViewModelFullscreen : IViewModelBase, IViewModelHyperlink, IViewModelFreeform
    {
        ImageSource DrawFullscreenSlide(int idx, Size pixelSize);

        /// <summary>
        /// The result is a Maybe, so a missing value comes back empty rather than as null.
        /// </summary>
        Maybe<Transition> Transition(int idx);

        bool LoopContinuously { get; set; }

        Color PenColor { get; set; }

        SlideshowAdvanceType AdvanceType { get; set; }

        int AutoAdvanceAfter { get; set; }

        PointerOptions Pointer { get; set; }

        Shape GetShape(DocumentLibrary.ShapeIdType shapeId, int slideIndex);

        MonitorInfo ShowPresentationOn { get; set; }

        bool UsePresenterView { get; set; }

        void ApplyRecordedTimings(SlideTimingVector timings);
    }
}
