/*
 * Draws a triangular arrow on one edge of a templated container so that popup content looks like a
 * callout. Once the template is applied, the control finds PART_Container and weakly listens to
 * its SizeChanged event, which invalidates arrange. Every arrange pass, and the Loaded event,
 * rebuilds the read-only Geometry, but only after the control has loaded. The arrow's tip is
 * placed from the container's actual size, ArrowPosition, ArrowBase, ArrowHeight, the corner
 * radii, the offsets and NudgedTranslation, and the shadow offsets are set to match. Hit testing
 * claims points inside the control's bounds that the container does not claim itself.
 */
using System.Windows;
using System.Windows.Media;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class Callout : OfficeSuitePopupContent
    {
        /// <summary>
        /// Holds the arrow path produced by GetArrowGeometry; the setter is private, and the value
        /// becomes null when the template has no container.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            nameof(Geometry),
            typeof(Geometry),
            typeof(Callout),
            new PropertyMetadata(null));

        /// <summary>
        /// Chooses which container edge carries the arrow, Left by default; AffectsMeasure starts a
        /// layout pass, and the arrange step of that pass rebuilds the geometry.
        /// </summary>
        public static readonly DependencyProperty ArrowPositionProperty = DependencyProperty.Register(
            nameof(ArrowPosition),
            typeof(ArrowPosition),
            typeof(Callout),
            new FrameworkPropertyMetadata(ArrowPosition.Left, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The popup's shift from its desired spot; it is subtracted from the arrow's centred
        /// position, so the tip moves the opposite way to the shift.
        /// </summary>
        public static readonly DependencyProperty NudgedTranslationProperty = DependencyProperty.Register(
            nameof(NudgedTranslation),
            typeof(Vector),
            typeof(Callout),
            new FrameworkPropertyMetadata(new Vector(0, 0), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Distance the tip reaches past the container edge, in device-independent units.
        /// </summary>
        public static readonly DependencyProperty ArrowHeightProperty = DependencyProperty.Register(
            nameof(ArrowHeight),
            typeof(double),
            typeof(Callout),
            new FrameworkPropertyMetadata(8.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Width of the arrow where it meets the edge, split equally on both sides of the tip.
        /// </summary>
        public static readonly DependencyProperty ArrowBaseProperty = DependencyProperty.Register(
            nameof(ArrowBase),
            typeof(double),
            typeof(Callout),
            new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty MeasurePathWithInfinityProperty = DependencyProperty.Register(
            nameof(MeasurePathWithInfinity),
            typeof(bool),
            typeof(Callout),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            nameof(Stretch),
            typeof(Stretch),
            typeof(Callout),
            new FrameworkPropertyMetadata(Stretch.None, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
            nameof(StrokeDashArray),
            typeof(DoubleCollection),
            typeof(Callout),
            new FrameworkPropertyMetadata(new DoubleCollection(), FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness),
            typeof(double),
            typeof(Callout),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// GetArrowGeometry writes both shadow offsets: ShadowBottomOffset equals ArrowHeight for
        /// Bottom, ShadowRightOffset equals ArrowHeight for Right, and both are 0 otherwise.
        /// </summary>
        public static readonly DependencyProperty ShadowRightOffsetProperty = DependencyProperty.Register(
            nameof(ShadowRightOffset),
            typeof(double),
            typeof(Callout),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty ShadowBottomOffsetProperty = DependencyProperty.Register(
            nameof(ShadowBottomOffset),
            typeof(double),
            typeof(Callout),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Plain metadata, so a change here does not invalidate layout; the new offset is applied
        /// at the next arrange pass.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            nameof(HorizontalOffset),
            typeof(double),
            typeof(Callout),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            nameof(VerticalOffset),
            typeof(double),
            typeof(Callout),
            new PropertyMetadata(0.0));

        /// <summary>
        /// The PART_Container template part; while it is null, GetArrowGeometry returns null and
        /// every in-bounds point hits the callout itself.
        /// </summary>
        private FrameworkElement container;

        static Callout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Callout), new FrameworkPropertyMetadata(typeof(Callout)));
        }

        public Callout()
        {
            // Needed because UpdateGeometry does nothing before IsLoaded is true, so geometry
            // requested during template application would be lost.
            Loaded += OnLoaded;
        }

        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            private set => SetValue(GeometryProperty, value);
        }

        public ArrowPosition ArrowPosition
        {
            get => (ArrowPosition)GetValue(ArrowPositionProperty);
            set => SetValue(ArrowPositionProperty, value);
        }

        public Vector NudgedTranslation
        {
            get => (Vector)GetValue(NudgedTranslationProperty);
            set => SetValue(NudgedTranslationProperty, value);
        }

        public double ArrowHeight
        {
            get => (double)GetValue(ArrowHeightProperty);
            set => SetValue(ArrowHeightProperty, value);
        }

        public double ArrowBase
        {
            get => (double)GetValue(ArrowBaseProperty);
            set => SetValue(ArrowBaseProperty, value);
        }

        public bool MeasurePathWithInfinity
        {
            get => (bool)GetValue(MeasurePathWithInfinityProperty);
            set => SetValue(MeasurePathWithInfinityProperty, value);
        }

        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        public double ShadowBottomOffset
        {
            get => (double)GetValue(ShadowBottomOffsetProperty);
            set => SetValue(ShadowBottomOffsetProperty, value);
        }

        public double ShadowRightOffset
        {
            get => (double)GetValue(ShadowRightOffsetProperty);
            set => SetValue(ShadowRightOffsetProperty, value);
        }

        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        public DoubleCollection StrokeDashArray
        {
            get => (DoubleCollection)GetValue(StrokeDashArrayProperty);
            set => SetValue(StrokeDashArrayProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            container = GetTemplateChild("PART_Container") as FrameworkElement;

            if (container != null)
            {
                // A size change leads to InvalidateArrange, then ArrangeOverride, then
                // UpdateGeometry; the weak handler keeps the container from holding this control
                // alive.
                WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(container, "SizeChanged", Container_SizeChanged);
            }

            // Has no effect if the control has not loaded yet; OnLoaded repeats the call.
            UpdateGeometry();
        }

        protected internal void UpdateGeometry()
        {
            if (!IsLoaded)
            {
                return;
            }

            Geometry = GetArrowGeometry();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Runs before the base arrange on every pass, so the arrow always follows the
            // container's latest ActualWidth and ActualHeight.
            UpdateGeometry();
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point hitPoint = hitTestParameters.HitPoint;
            // A null container also satisfies the null check. Points where neither the container
            // nor its children are hit, yet inside (0, ActualWidth] by (0, ActualHeight], are
            // claimed by the callout. This covers the area between the container and the control's
            // edges.
            if (container?.InputHitTest(hitTestParameters.HitPoint) == null && hitPoint.X > 0 && hitPoint.Y > 0 && hitPoint.X <= ActualWidth && hitPoint.Y <= ActualHeight)
            {
                return new PointHitTestResult(this, hitPoint);
            }

            return base.HitTestCore(hitTestParameters);
        }

        protected virtual Geometry GetArrowGeometry()
        {
            if (container == null)
            {
                return null;
            }

            var geometry = new PathGeometry();

            var containerWidth = container.ActualWidth;
            var containerHeight = container.ActualHeight;

            double arrowPointX = 0;
            double arrowPointY = 0;

            double arrowBaseStartX = 0;
            double arrowBaseStartY = 0;

            double arrowBaseEndX = 0;
            double arrowBaseEndY = 0;

            double translationX;

            // Under right-to-left flow, horizontal coordinates are mirrored, so the horizontal
            // shift is negated to move the tip the same way on screen.
            if (container.FlowDirection == FlowDirection.LeftToRight)
            {
                translationX = NudgedTranslation.X;
            }
            else
            {
                translationX = -NudgedTranslation.X;
            }

            switch (ArrowPosition)
            {
                case ArrowPosition.Bottom:
                    arrowPointX = containerWidth / 2;
                    // The tip is clamped so the arrow's base stays clear of the rounded corners.
                    // For example, with width 200, no shift, HorizontalOffset 30, corner radii 4
                    // and ArrowBase 16, max(100 - 30, 4 + 8) gives 70 and min(70, 200 - 4 - 8)
                    // keeps 70; with HorizontalOffset 100 it clamps up to 12.
                    arrowPointX = System.Math.Max(arrowPointX - translationX - HorizontalOffset, CornerRadius.BottomLeft + ArrowBase / 2);
                    arrowPointX = System.Math.Min(arrowPointX, containerWidth - CornerRadius.BottomRight - ArrowBase / 2);

                    // The tip sits ArrowHeight below the container, and its base lies on the
                    // bottom edge.
                    arrowPointY = containerHeight + ArrowHeight;

                    arrowBaseStartX = arrowPointX - ArrowBase / 2;
                    arrowBaseStartY = containerHeight;

                    arrowBaseEndX = arrowPointX + ArrowBase / 2;
                    arrowBaseEndY = containerHeight;

                    ShadowBottomOffset = ArrowHeight;
                    ShadowRightOffset = 0;
                    break;
                case ArrowPosition.Top:
                    arrowPointX = containerWidth / 2;
                    arrowPointX = System.Math.Max(arrowPointX - translationX - HorizontalOffset, CornerRadius.TopLeft + ArrowBase / 2);
                    arrowPointX = System.Math.Min(arrowPointX, containerWidth - CornerRadius.TopRight - ArrowBase / 2);

                    // A negative Y puts the tip above the container's top edge.
                    arrowPointY = -ArrowHeight;

                    arrowBaseStartX = arrowPointX - ArrowBase / 2;
                    arrowBaseStartY = 0;

                    arrowBaseEndX = arrowPointX + ArrowBase / 2;
                    arrowBaseEndY = 0;

                    ShadowBottomOffset = 0;
                    ShadowRightOffset = 0;
                    break;
                case ArrowPosition.Left:
                    arrowPointX = -ArrowHeight;
                    arrowPointY = containerHeight / 2;
                    // The vertical shift is used as-is, because flow direction affects only the
                    // horizontal axis; the same clamp to the corner radii applies, using the
                    // left-side corners.
                    arrowPointY = System.Math.Max(arrowPointY - NudgedTranslation.Y - VerticalOffset, CornerRadius.TopLeft + ArrowBase / 2);
                    arrowPointY = System.Math.Min(arrowPointY, containerHeight - CornerRadius.BottomLeft - ArrowBase / 2);

                    arrowBaseStartX = 0;
                    arrowBaseStartY = arrowPointY - ArrowBase / 2;

                    arrowBaseEndX = 0;
                    arrowBaseEndY = arrowPointY + ArrowBase / 2;

                    ShadowBottomOffset = 0;
                    ShadowRightOffset = 0;
                    break;
                case ArrowPosition.Right:
                    // The tip extends ArrowHeight past the right edge, and the base runs along
                    // that edge at x = containerWidth.
                    arrowPointX = containerWidth + ArrowHeight;
                    arrowPointY = containerHeight / 2;
                    arrowPointY = System.Math.Max(arrowPointY - NudgedTranslation.Y - VerticalOffset, CornerRadius.TopRight + ArrowBase / 2);
                    arrowPointY = System.Math.Min(arrowPointY, containerHeight - CornerRadius.BottomRight - ArrowBase / 2);

                    arrowBaseStartX = containerWidth;
                    arrowBaseStartY = arrowPointY - ArrowBase / 2;

                    arrowBaseEndX = containerWidth;
                    arrowBaseEndY = arrowPointY + ArrowBase / 2;

                    ShadowBottomOffset = 0;
                    ShadowRightOffset = ArrowHeight;
                    break;
            }

            // An open figure of two stroked lines, from base start to tip to base end; the base
            // edge is not a segment, so no stroke is drawn along the container's side.
            var figure = new PathFigure();
            figure.StartPoint = new Point(arrowBaseStartX, arrowBaseStartY);
            figure.Segments.Add(new LineSegment(new Point(arrowPointX, arrowPointY), true));
            figure.Segments.Add(new LineSegment(new Point(arrowBaseEndX, arrowBaseEndY), true));
            geometry.Figures.Add(figure);

            return geometry;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateGeometry();
        }

        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateArrange();
        }
    }
}
