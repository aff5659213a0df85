/*
 * Shows one piece of hover action content in a ContentPresenter hosted on an adorner. It places
 * that content beside an anchor element and pins it near the right edge of a viewport rectangle
 * that a callback supplies. Show stores the anchor, content and template and makes the presenter
 * visible. Refresh arranges it again, or hides it once the anchor or the adorned element is no
 * longer in a presentation source. Hide clears all of that state. ArrangeOverride calls every
 * provider on each pass, so the placement follows a viewport or settings that change after
 * construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Spreadsheet.Behaviours
{
    public sealed class HoverActionAdorner : Adorner
    {
        private readonly ContentPresenter _presenter;
        private readonly Func<Rect> _viewportBoundsProvider;
        private readonly Func<double> _rightInsetProvider;
        private readonly Func<double> _rightMarginProvider;
        private readonly Func<double> _verticalOffsetProvider;
        private readonly Func<HoverActionVerticalAlignment> _verticalAlignmentProvider;
        private FrameworkElement? _anchor;

        public HoverActionAdorner(
            UIElement adornedElement,
            Func<Rect> viewportBoundsProvider,
            Func<double> rightInsetProvider,
            Func<double> rightMarginProvider,
            Func<double> verticalOffsetProvider,
            Func<HoverActionVerticalAlignment> verticalAlignmentProvider)
            : base(adornedElement)
        {
            IsHitTestVisible = true;
            _viewportBoundsProvider = viewportBoundsProvider;
            _rightInsetProvider = rightInsetProvider;
            _rightMarginProvider = rightMarginProvider;
            _verticalOffsetProvider = verticalOffsetProvider;
            _verticalAlignmentProvider = verticalAlignmentProvider;
            _presenter = new ContentPresenter
            {
                Visibility = Visibility.Collapsed
            };
            // The event fires only when the mouse leaves the presenter. IsMouseOverButton reads
            // the same presenter, so both describe the same surface.
            _presenter.MouseLeave += (_, _) => ActionSurfaceMouseLeave?.Invoke(this, EventArgs.Empty);
            // The handler is registered with handledEventsToo set to true. It marks every
            // bring-into-view request from the hosted content as handled, so ancestors that handle
            // this bubbling event in the usual way do not act on it.
            AddHandler(RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView), true);
            // The presenter is registered as both a visual and a logical child, which together
            // with the VisualChildrenCount and GetVisualChild overrides makes it render and take
            // part in hit testing.
            AddVisualChild(_presenter);
            AddLogicalChild(_presenter);
        }

        public event EventHandler? ActionSurfaceMouseLeave;

        public bool IsMouseOverButton => _presenter.IsMouseOver;

        public void Show(FrameworkElement anchor, object? content, DataTemplate? contentTemplate)
        {
            _anchor = anchor;
            _presenter.Content = content;
            _presenter.ContentTemplate = contentTemplate;
            _presenter.Visibility = Visibility.Visible;
            // New content can change the presenter's DesiredSize, which ArrangeOverride reads, so
            // a measure pass is requested before arranging.
            InvalidateMeasure();
            InvalidateArrange();
        }

        public void Refresh()
        {
            if (_anchor == null || _presenter.Visibility != Visibility.Visible)
            {
                return;
            }

            // An anchor that has left its presentation source cannot be translated to a meaningful
            // point, so the adorner hides instead.
            if (!IsAnchorConnected())
            {
                Hide();
                return;
            }

            InvalidateArrange();
        }

        public void Hide()
        {
            _anchor = null;
            _presenter.Content = null;
            _presenter.ContentTemplate = null;
            _presenter.Visibility = Visibility.Collapsed;
            InvalidateArrange();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return _presenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var renderSize = AdornedElement.RenderSize;
            // An infinite constraint falls back to the adorned element's render size. For example,
            // an infinite width with a render width of 300 gives 300, while NaN or a negative
            // value becomes 0.
            var availableWidth = double.IsInfinity(constraint.Width) ? renderSize.Width : constraint.Width;
            var availableHeight = double.IsInfinity(constraint.Height) ? renderSize.Height : constraint.Height;
            var sanitizedConstraint = new Size(
                double.IsNaN(availableWidth) || double.IsInfinity(availableWidth) ? 0 : Math.Max(0, availableWidth),
                double.IsNaN(availableHeight) || double.IsInfinity(availableHeight) ? 0 : Math.Max(0, availableHeight));

            _presenter.Measure(sanitizedConstraint);
            return sanitizedConstraint;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_anchor == null || _presenter.Visibility != Visibility.Visible)
            {
                _presenter.Arrange(new Rect(0, 0, 0, 0));
                return finalSize;
            }

            if (!IsAnchorConnected())
            {
                // Hide itself calls InvalidateArrange, so the next pass takes the first branch and
                // keeps the presenter at zero size.
                Hide();
                _presenter.Arrange(new Rect(0, 0, 0, 0));
                return finalSize;
            }

            var anchorOrigin = _anchor.TranslatePoint(new Point(0, 0), AdornedElement);
            var viewportBounds = _viewportBoundsProvider();
            var desiredSize = _presenter.DesiredSize;
            var rightInset = Math.Max(0.0, _rightInsetProvider());
            var rightMargin = Math.Max(0.0, _rightMarginProvider());
            var verticalOffset = _verticalOffsetProvider();
            // Worked example: a viewport from 0 to 400, an inset of 20, a margin of 8 and a
            // content width of 60 give left = 380 and minX = 312. In a narrower viewport, minX is
            // clamped to the left edge.
            var left = viewportBounds.Right - rightInset;
            var minX = Math.Max(viewportBounds.Left, left - desiredSize.Width - rightMargin);
            var y = CalculateVerticalOffset(anchorOrigin.Y, _anchor.ActualHeight, desiredSize.Height) + verticalOffset;
            // The content is clamped to stay inside the viewport vertically. For example, a
            // viewport from 0 to 200 and a height of 30 give maxY = 170, so a y of 185 becomes
            // 170. Content taller than the viewport gets maxY equal to Top and is pinned there.
            var maxY = Math.Max(viewportBounds.Top, viewportBounds.Bottom - desiredSize.Height);
            y = Math.Max(viewportBounds.Top, Math.Min(y, maxY));

            _presenter.Arrange(new Rect(new Point(minX, y), desiredSize));
            return finalSize;
        }

        private double CalculateVerticalOffset(double anchorTop, double anchorHeight, double contentHeight)
        {
            // Any value other than Top or Bottom centres the content. For example, an anchor top
            // of 50, anchor height of 20 and content height of 30 give 45.
            return _verticalAlignmentProvider() switch
            {
                HoverActionVerticalAlignment.Top => anchorTop,
                HoverActionVerticalAlignment.Bottom => anchorTop + anchorHeight - contentHeight,
                _ => anchorTop + (anchorHeight - contentHeight) / 2
            };
        }

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private bool IsAnchorConnected()
        {
            // The adorner counts as connected only when both the anchor and the adorned element
            // currently have a presentation source.
            return _anchor != null && PresentationSource.FromVisual(_anchor) != null && PresentationSource.FromVisual(AdornedElement) != null;
        }
    }
}
