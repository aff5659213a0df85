using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PDF.Controls
{
    using Rect = System.Windows.Rect;

    /// <summary>
    /// Stacks every child over the full panel area and hands all scrolling to the first child that
    /// implements IScrollInfo.
    /// </summary>
    public class LayersContainer : Panel, IScrollInfo
    {
        public LayersContainer()
        {
        }

        /// <summary>
        /// Chosen fresh on every access; null when no child scrolls, and then every member below
        /// throws.
        /// </summary>
        IScrollInfo ScrollInfo
        {
            get
            {
                foreach (var child in Children)
                {
                    if (child is IScrollInfo container)
                    {
                        return container;
                    }
                }

                return null;
            }
        }

        public bool CanHorizontallyScroll
        {
            get => ScrollInfo.CanHorizontallyScroll;
            set => ScrollInfo.CanHorizontallyScroll = value;
        }

        public bool CanVerticallyScroll
        {
            get => ScrollInfo.CanVerticallyScroll;
            set => ScrollInfo.CanVerticallyScroll = value;
        }

        public double ExtentHeight => ScrollInfo.ExtentHeight;

        public double ExtentWidth => ScrollInfo.ExtentWidth;

        public double HorizontalOffset => ScrollInfo.HorizontalOffset;

        public ScrollViewer ScrollOwner
        {
            get => ScrollInfo.ScrollOwner;
            set => ScrollInfo.ScrollOwner = value;
        }

        public double VerticalOffset => ScrollInfo.VerticalOffset;

        public double ViewportHeight => ScrollInfo.ViewportHeight;

        public double ViewportWidth => ScrollInfo.ViewportWidth;

        public void LineDown() => ScrollInfo.LineDown();

        public void LineLeft() => ScrollInfo.LineLeft();

        public void LineRight() => ScrollInfo.LineRight();

        public void LineUp() => ScrollInfo.LineUp();

        public Rect MakeVisible(Visual visual, Rect rectangle) => ScrollInfo.MakeVisible(visual, rectangle);

        public void MouseWheelDown() => ScrollInfo.MouseWheelDown();

        public void MouseWheelLeft() => ScrollInfo.MouseWheelLeft();

        public void MouseWheelRight() => ScrollInfo.MouseWheelRight();

        public void MouseWheelUp() => ScrollInfo.MouseWheelUp();

        public void PageDown() => ScrollInfo.PageDown();

        public void PageLeft() => ScrollInfo.PageLeft();

        public void PageRight() => ScrollInfo.PageRight();

        public void PageUp() => ScrollInfo.PageUp();

        public void SetHorizontalOffset(double offset) => ScrollInfo.SetHorizontalOffset(offset);

        public void SetVerticalOffset(double offset) => ScrollInfo.SetVerticalOffset(offset);

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                // Each child gets the whole final size, so the layers overlap exactly.
                child.Arrange(new Rect(finalSize));
            }

            return base.ArrangeOverride(finalSize);
        }
    }
}
