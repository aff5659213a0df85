/*
 * Draws a fixed, non-animated progress ring: a full background circle with a solid-coloured arc
 * that starts at the top and runs clockwise for ArcAngle degrees. Every visual property change, as
 * well as Loaded and SizeChanged, calls the single rebuild method. That method sizes the control
 * and canvas and builds the arc geometry again from scratch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace MiraLor;

public partial class StaticProgressArc : UserControl
{
    #region Dependency Properties

    public static readonly DependencyProperty ArcSizeProperty =
        DependencyProperty.Register(nameof(ArcSize), typeof(double), typeof(StaticProgressArc),
            new PropertyMetadata(80.0, OnVisualPropChanged));

    public static readonly DependencyProperty StrokeThicknessProperty =
        DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(StaticProgressArc),
            new PropertyMetadata(6.0, OnVisualPropChanged));

    /// <summary>
    /// Degrees of sweep, 120 by default; values above 180 switch the segment to the large-arc form.
    /// </summary>
    public static readonly DependencyProperty ArcAngleProperty =
        DependencyProperty.Register(nameof(ArcAngle), typeof(double), typeof(StaticProgressArc),
            new PropertyMetadata(120.0, OnVisualPropChanged));

    public static readonly DependencyProperty ArcStrokeProperty =
        DependencyProperty.Register(nameof(ArcStroke), typeof(Brush), typeof(StaticProgressArc),
            new PropertyMetadata(Brushes.Red, OnVisualPropChanged));

    /// <summary>
    /// The default brush object is created once and serves as the default for every instance.
    /// </summary>
    public static readonly DependencyProperty BackgroundStrokeProperty =
        DependencyProperty.Register(nameof(BackgroundStroke), typeof(Brush), typeof(StaticProgressArc),
            new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0)), OnVisualPropChanged));

    public static readonly DependencyProperty CircleOpacityProperty =
        DependencyProperty.Register(nameof(CircleOpacity), typeof(double), typeof(StaticProgressArc),
            new PropertyMetadata(1.0, OnVisualPropChanged));

    #endregion

    #region Properties

    public double ArcSize
    {
        get => (double)GetValue(ArcSizeProperty);
        set => SetValue(ArcSizeProperty, value);
    }

    public double StrokeThickness
    {
        get => (double)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    public double ArcAngle
    {
        get => (double)GetValue(ArcAngleProperty);
        set => SetValue(ArcAngleProperty, value);
    }

    public Brush ArcStroke
    {
        get => (Brush)GetValue(ArcStrokeProperty);
        set => SetValue(ArcStrokeProperty, value);
    }

    public Brush BackgroundStroke
    {
        get => (Brush)GetValue(BackgroundStrokeProperty);
        set => SetValue(BackgroundStrokeProperty, value);
    }

    public double CircleOpacity
    {
        get => (double)GetValue(CircleOpacityProperty);
        set => SetValue(CircleOpacityProperty, value);
    }

    #endregion

    public StaticProgressArc()
    {
        InitializeComponent();

        Loaded += (_, _) => UpdateArc();
        // UpdateArc writes Width and Height from ArcSize, so a resize from outside is answered by
        // applying ArcSize as the size again.
        SizeChanged += (_, _) => UpdateArc();
    }

    private static void OnVisualPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (StaticProgressArc)d;
        control.UpdateArc();
    }

    private void UpdateArc()
    {
        // The named elements exist only after InitializeComponent, so property changes before then
        // are skipped and the Loaded handler draws the arc.
        if (CircleBg == null || ArcPath == null || ArcCanvas == null)
            return;

        double size = ArcSize;
        double thickness = StrokeThickness;
        double center = size / 2.0;

        // Layout
        Width = size;
        Height = size;
        ArcCanvas.Width = size;
        ArcCanvas.Height = size;

        CircleBg.Width = size;
        CircleBg.Height = size;
        CircleBg.Stroke = BackgroundStroke;
        CircleBg.StrokeThickness = thickness;
        CircleBg.Opacity = CircleOpacity;

        // The arc uses ArcStroke as given, with no gradient, so any brush type is drawn as it is.
        ArcPath.Stroke = ArcStroke;
        ArcPath.StrokeThickness = thickness;

        // Geometry
        double radius = center - (thickness / 2.0);
        // With size 80 and thickness 6 the radius is 37, which keeps the stroke inside the square.
        double arc = ArcAngle;
        // Because screen y grows downward, -90 degrees is twelve o'clock. With ArcAngle 120 the
        // end angle is 30, giving a start of (40, 3) and an end of (40 + 37·0.866, 40 + 37·0.5) ≈
        // (72.04, 58.5).
        double startAngle = -90.0; // Top
        double endAngle = startAngle + arc;

        double startX = center + radius * Math.Cos(Math.PI * startAngle / 180.0);
        double startY = center + radius * Math.Sin(Math.PI * startAngle / 180.0);

        double endX = center + radius * Math.Cos(Math.PI * endAngle / 180.0);
        double endY = center + radius * Math.Sin(Math.PI * endAngle / 180.0);

        var pathFigure = new PathFigure
        {
            StartPoint = new Point(startX, startY),
            IsFilled = false
        };

        // A clockwise sweep from the top makes the arc grow like a clock hand, and IsLargeArc past
        // 180 degrees makes it take the longer way round.
        var arcSegment = new ArcSegment
        {
            Point = new Point(endX, endY),
            Size = new Size(radius, radius),
            IsLargeArc = arc > 180.0,
            SweepDirection = SweepDirection.Clockwise
        };

        pathFigure.Segments.Add(arcSegment);

        var pathGeometry = new PathGeometry();
        pathGeometry.Figures.Add(pathFigure);

        // Each call replaces the old geometry with a new one, so nothing from an earlier ArcAngle
        // or size remains.
        ArcPath.Data = pathGeometry;
    }
}
