/*
 * Draws a callout body with a triangular arrow on one side, computing the arrow path in the
 * coordinates of the template part PART_Container and publishing it through Geometry for the
 * template to render. OnApplyTemplate finds the container and weakly listens to its SizeChanged,
 * which only requests a new arrange; ArrangeOverride then rebuilds the geometry before the base
 * arrange, so the arrow follows the container's size. UpdateGeometry does nothing until the
 * control is loaded, and OnLoaded runs it once at that point. Building the arrow also sets the two
 * shadow offsets, and hit testing counts the area around the container as the callout's own.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using GalreRex.Framework.Wpf.Controls.Popups;

namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    public class Callout : GalreRexPopupContent
    {
        /// <summary>
        /// The arrow path produced by GetArrowGeometry, or null when the template has no
        /// PART_Container; the CLR setter is private, so UpdateGeometry is its only writer in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty;

        public static readonly DependencyProperty ArrowPositionProperty;

        /// <summary>
        /// Amount subtracted from the centred arrow position along the arrow's edge, X for Top and
        /// Bottom and Y for Left and Right, before the result is clamped to the corners.
        /// </summary>
        public static readonly DependencyProperty NudgedTranslationProperty;

        public static readonly DependencyProperty ArrowHeightProperty;

        /// <summary>
        /// Width of the arrow where it meets the container edge, default 16; half of it is the
        /// margin the arrow keeps from each corner radius.
        /// </summary>
        public static readonly DependencyProperty ArrowBaseProperty;

        public static readonly DependencyProperty ArrowBaseOffsetProperty;

        public static readonly DependencyProperty MeasurePathWithInfinityProperty;

        public static readonly DependencyProperty StretchProperty;

        public static readonly DependencyProperty StrokeDashArrayProperty;

        public static readonly DependencyProperty StrokeThicknessProperty;

        /// <summary>
        /// GetArrowGeometry sets this to ArrowHeight for a Right arrow and to 0 otherwise, and sets
        /// ShadowBottomOffset the same way for Bottom; both use plain metadata with no layout
        /// flags.
        /// </summary>
        public static readonly DependencyProperty ShadowRightOffsetProperty;

        public static readonly DependencyProperty ShadowBottomOffsetProperty;

        /// <summary>
        /// PART_Container from the current template, or null; the arrow coordinates and the first
        /// hit test both depend on it.
        /// </summary>
        private FrameworkElement container;

        /// <summary>
        /// Properties that shape the arrow are registered with AffectsMeasure, so changing any of
        /// them schedules a layout pass.
        /// </summary>
        static Callout()
        {
            GeometryProperty = DependencyProperty.Register("Geometry",
                typeof(Geometry), typeof(Callout), new PropertyMetadata(null));

            ArrowPositionProperty = DependencyProperty.Register("ArrowPosition", typeof(ArrowPosition),
                typeof(Callout), new FrameworkPropertyMetadata(ArrowPosition.Left,
                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

            NudgedTranslationProperty = DependencyProperty.Register("NudgedTranslation", typeof(Vector),
               typeof(Callout), new FrameworkPropertyMetadata(new Vector(0, 0),
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

            ArrowHeightProperty = DependencyProperty.Register("ArrowHeight",
                typeof(double), typeof(Callout), new FrameworkPropertyMetadata((double)8,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

            ArrowBaseProperty = DependencyProperty.Register("ArrowBase",
                typeof(double), typeof(Callout), new FrameworkPropertyMetadata((double)16,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

            ArrowBaseOffsetProperty = DependencyProperty.Register("ArrowBaseOffset",
                typeof(double), typeof(Callout), new FrameworkPropertyMetadata((double)0,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

            MeasurePathWithInfinityProperty = DependencyProperty.Register("MeasurePathWithInfinity",
                typeof(bool), typeof(Callout), new FrameworkPropertyMetadata((bool)true,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));


            StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch),
                typeof(Callout), new FrameworkPropertyMetadata(Stretch.None,
                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

            // This DoubleCollection is held in the metadata, so every Callout without its own
            // value shares the same instance.
            StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection),
                typeof(Callout), new FrameworkPropertyMetadata(new DoubleCollection(), FrameworkPropertyMetadataOptions.AffectsMeasure));

            StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness",
              typeof(double), typeof(Callout), new FrameworkPropertyMetadata((double)1,
                                           FrameworkPropertyMetadataOptions.AffectsMeasure));


            ShadowRightOffsetProperty = DependencyProperty.Register("ShadowRightOffset",
                typeof(double), typeof(Callout), new PropertyMetadata((double)0));

            ShadowBottomOffsetProperty = DependencyProperty.Register("ShadowBottomOffset",
                typeof(double), typeof(Callout), new PropertyMetadata((double)0));

            // Makes the theme style keyed by Callout supply the template instead of the base
            // class's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Callout), new FrameworkPropertyMetadata(typeof(Callout)));
        }

        public Callout()
        {
            // UpdateGeometry ignores calls before loading, so the Loaded handler produces the
            // first geometry.
            this.Loaded += OnLoaded;
        }

        public Geometry Geometry
        {
            get { return ((Geometry)(this.GetValue(GeometryProperty))); }
            private set { this.SetValue(GeometryProperty, value); }
        }

        public ArrowPosition ArrowPosition
        {
            get { return ((ArrowPosition)(this.GetValue(ArrowPositionProperty))); }
            set { this.SetValue(ArrowPositionProperty, value); }
        }

        public Vector NudgedTranslation
        {
            get { return (Vector)this.GetValue(NudgedTranslationProperty); }
            set { this.SetValue(NudgedTranslationProperty, value); }
        }

        public double ArrowHeight
        {
            get { return ((double)(this.GetValue(ArrowHeightProperty))); }
            set { this.SetValue(ArrowHeightProperty, value); }
        }

        public double ArrowBase
        {
            get { return ((double)(this.GetValue(ArrowBaseProperty))); }
            set { this.SetValue(ArrowBaseProperty, value); }
        }

        public double ArrowBaseOffset
        {
            get { return ((double)(this.GetValue(ArrowBaseOffsetProperty))); }
            set { this.SetValue(ArrowBaseOffsetProperty, value); }
        }

        public bool MeasurePathWithInfinity
        {
            get { return ((bool)(this.GetValue(MeasurePathWithInfinityProperty))); }
            set { this.SetValue(MeasurePathWithInfinityProperty, value); }
        }

        public Stretch Stretch
        {
            get { return ((Stretch)(this.GetValue(StretchProperty))); }
            set { this.SetValue(StretchProperty, value); }
        }

        public double ShadowBottomOffset
        {
            get { return ((double)(this.GetValue(ShadowBottomOffsetProperty))); }
            set { this.SetValue(ShadowBottomOffsetProperty, value); }
        }

        public double ShadowRightOffset
        {
            get { return ((double)(this.GetValue(ShadowRightOffsetProperty))); }
            set { this.SetValue(ShadowRightOffsetProperty, value); }
        }

        public DoubleCollection StrokeDashArray
        {
            get { return ((DoubleCollection)(this.GetValue(StrokeDashArrayProperty))); }
            set { this.SetValue(StrokeDashArrayProperty, value); }
        }

        public double StrokeThickness
        {
            get { return ((double)(this.GetValue(StrokeThicknessProperty))); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part is optional: without it the arrow geometry is null and hit testing uses
            // only the bounds check.
            this.container = GetTemplateChild("PART_Container") as FrameworkElement;

            if (container != null)
            {
                // The weak subscription keeps the container's event from holding this control
                // alive; each size change leads to a new arrange and so a new arrow.
                WeakEventManager<FrameworkElement, System.Windows.SizeChangedEventArgs>.AddHandler(container, "SizeChanged", Container_SizeChanged);
            }

            this.UpdateGeometry();
        }

        private void Container_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.InvalidateArrange();
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
                return base.MeasureOverride(availableSize);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // GetArrowGeometry reads the container's ActualWidth and ActualHeight, which still
            // hold its last arranged size here; when that size then changes, the container's
            // SizeChanged requests one more arrange that draws the arrow at the new size.
            this.UpdateGeometry();
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point pointInCallout = hitTestParameters.HitPoint;

            // A point hits this control itself when no container element is under it and it lies
            // in (0, ActualWidth] by (0, ActualHeight]; on a 100 by 50 control, (0, 10) goes to
            // the base test while (100, 50) hits. With no container the null-conditional gives
            // null, so only the bounds check applies.
            if ((container?.InputHitTest(hitTestParameters.HitPoint) == null) && ((pointInCallout.X > 0) && (pointInCallout.Y > 0) && (pointInCallout.X <= this.ActualWidth) && (pointInCallout.Y <= this.ActualHeight)))
            {
                return new PointHitTestResult(this, pointInCallout);
            }

            return base.HitTestCore(hitTestParameters);
        }

        /// <summary>
        /// Builds the arrow as an open triangle in container coordinates: the tip (x1, y1) stands
        /// ArrowHeight outside the chosen edge and the two base points lie on that edge, ArrowBase
        /// apart. Along the edge the tip starts at the centre minus the nudge, is raised to at
        /// least the near corner radius plus half the base, then lowered to at most the far limit;
        /// since Min runs last, the far limit wins on a container too small for both. Any other
        /// ArrowPosition value leaves all three points at (0, 0).
        /// </summary>
        protected virtual Geometry GetArrowGeometry()
        {
            if (container == null)
            {
                return null;
            }

            var figures = new PathGeometry();

            double width = container.ActualWidth;
            double height = container.ActualHeight;

            double x1 = 0;
            double y1 = 0;

            double x2 = 0;
            double y2 = 0;

            double x3 = 0;
            double y3 = 0;

            switch (this.ArrowPosition)
            {
                case ArrowPosition.Bottom:
                    x1 = width / 2;
                    // Example: width 200, NudgedTranslation.X 150, bottom radii 4, ArrowBase 16:
                    // 100 - 150 = -50, raised to 4 + 8 = 12, kept since 12 <= 200 - 4 - 8 = 188;
                    // the base points land at 4 and 20 and the tip at height + 8 with the default
                    // ArrowHeight.
                    x1 = Math.Max(x1 - this.NudgedTranslation.X, this.CornerRadius.BottomLeft + (this.ArrowBase / 2));
                    x1 = Math.Min(x1, width - this.CornerRadius.BottomRight - (this.ArrowBase / 2));

                    y1 = height + this.ArrowHeight;

                    x2 = x1 - (this.ArrowBase / 2);
                    y2 = height;

                    x3 = x1 + (this.ArrowBase / 2);
                    y3 = height;

                    // Only the Bottom and Right cases put a non-zero value in a shadow offset,
                    // equal to how far the arrow reaches past that edge.
                    ShadowBottomOffset = ArrowHeight;
                    ShadowRightOffset = 0;

                    break;

                case ArrowPosition.Top:
                    x1 = width / 2;
                    x1 = Math.Max(x1 - this.NudgedTranslation.X, this.CornerRadius.TopLeft + (this.ArrowBase / 2));
                    x1 = Math.Min(x1, width - this.CornerRadius.TopRight - (this.ArrowBase / 2));

                    y1 = -this.ArrowHeight;

                    x2 = x1 - (this.ArrowBase / 2);
                    y2 = 0;

                    x3 = x1 + (this.ArrowBase / 2);
                    y3 = 0;

                    ShadowBottomOffset = 0;
                    ShadowRightOffset = 0;

                    break;

                case ArrowPosition.Left:
                    // Left and Right mirror the Top and Bottom logic on the vertical axis, nudged
                    // by NudgedTranslation.Y and clamped by the left or right corner radii.
                    x1 = -this.ArrowHeight;

                    y1 = height / 2;
                    y1 = Math.Max(y1 - this.NudgedTranslation.Y, this.CornerRadius.TopLeft + (this.ArrowBase / 2));
                    y1 = Math.Min(y1, height - this.CornerRadius.BottomLeft - (this.ArrowBase / 2));

                    x2 = 0;
                    y2 = y1 - (this.ArrowBase / 2);

                    x3 = 0;
                    y3 = y1 + (this.ArrowBase / 2);

                    ShadowBottomOffset = 0;
                    ShadowRightOffset = 0;

                    break;

                case ArrowPosition.Right:
                    x1 = width + this.ArrowHeight;

                    y1 = height / 2;
                    y1 = Math.Max(y1 - this.NudgedTranslation.Y, this.CornerRadius.TopRight + (this.ArrowBase / 2));
                    y1 = Math.Min(y1, height - this.CornerRadius.BottomRight - (this.ArrowBase / 2));

                    x2 = width;
                    y2 = y1 - (this.ArrowBase / 2);

                    x3 = width;
                    y3 = y1 + (this.ArrowBase / 2);

                    ShadowBottomOffset = 0;
                    ShadowRightOffset = ArrowHeight;

                    break;
            }

            //Design constructs triangle shape based on selected position.
            var polyLineSegment = new PathFigure();

            // The figure starts on one base point, runs to the tip and ends on the other;
            // PathFigure.IsClosed stays false, so the segment between the base points, which lies
            // on the container edge, is not stroked.
            polyLineSegment.StartPoint = new Point(x2, y2);
            polyLineSegment.Segments.Add(new LineSegment(new Point(x1, y1), true /* IsStroked */));
            polyLineSegment.Segments.Add(new LineSegment(new Point(x3, y3), true /* IsStroked */));
            figures.Figures.Add(polyLineSegment);

            return figures;
        }

        protected internal void UpdateGeometry()
        {
            if (!this.IsLoaded)
            {
                return;
            }

            this.Geometry = this.GetArrowGeometry();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdateGeometry();
        }
    }
}
