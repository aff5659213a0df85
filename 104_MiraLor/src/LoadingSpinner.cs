/*
 * Draws a busy indicator as a faint full circle with a short gradient arc on top, and spins the
 * arc by animating a rotate transform around the canvas centre. Changes to size, brush, opacity,
 * thickness or arc angle rebuild the layout and geometry. Changes to duration, auto-play or repeat
 * count cancel the rotation and start it again. The Loaded handler runs both steps once the named
 * elements exist, and visibility changes start or stop the spin, so a hidden spinner does not keep
 * animating.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace MiraLor;

public partial class LoadingSpinner : UserControl
{
    #region Dependency Properties

    /// <summary>
    /// Side length in device-independent units of both the control and its canvas; the arc radius
    /// is derived from it.
    /// </summary>
    public static readonly DependencyProperty SpinnerSizeProperty =
        DependencyProperty.Register(nameof(SpinnerSize), typeof(double), typeof(LoadingSpinner),
            new PropertyMetadata(80.0, OnVisualPropChanged));

    /// <summary>
    /// Only a SolidColorBrush passes its colour to the arc gradient; the background circle uses the
    /// brush as given.
    /// </summary>
    public static readonly DependencyProperty SpinnerStrokeProperty =
        DependencyProperty.Register(nameof(SpinnerStroke), typeof(Brush), typeof(LoadingSpinner),
            new PropertyMetadata(Brushes.DodgerBlue, OnVisualPropChanged));

    public static readonly DependencyProperty CircleOpacityProperty =
        DependencyProperty.Register(nameof(CircleOpacity), typeof(double), typeof(LoadingSpinner),
            new PropertyMetadata(0.14, OnVisualPropChanged));

    public static readonly DependencyProperty StrokeThicknessProperty =
        DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(LoadingSpinner),
            new PropertyMetadata(6.0, OnVisualPropChanged));

    public static readonly DependencyProperty ArcAngleProperty =
        DependencyProperty.Register(nameof(ArcAngle), typeof(double), typeof(LoadingSpinner),
            new PropertyMetadata(60.0, OnVisualPropChanged));

    public static readonly DependencyProperty AnimationDurationProperty =
        DependencyProperty.Register(nameof(AnimationDuration), typeof(double), typeof(LoadingSpinner),
            new PropertyMetadata(1.0, OnAnimationPropChanged));

    public static readonly DependencyProperty AutoPlayProperty =
        DependencyProperty.Register(nameof(AutoPlay), typeof(bool), typeof(LoadingSpinner),
            new PropertyMetadata(true, OnAnimationPropChanged));

    /// <summary>
    /// A negative value spins forever (the default -1), zero turns the animation off, and a
    /// positive value spins that many turns.
    /// </summary>
    public static readonly DependencyProperty RepeatCountProperty =
        DependencyProperty.Register(nameof(RepeatCount), typeof(int), typeof(LoadingSpinner),
            new PropertyMetadata(-1, OnAnimationPropChanged));

    #endregion

    #region Properties

    public double SpinnerSize
    {
        get => (double)GetValue(SpinnerSizeProperty);
        set => SetValue(SpinnerSizeProperty, value);
    }

    public Brush SpinnerStroke
    {
        get => (Brush)GetValue(SpinnerStrokeProperty);
        set => SetValue(SpinnerStrokeProperty, value);
    }

    public double CircleOpacity
    {
        get => (double)GetValue(CircleOpacityProperty);
        set => SetValue(CircleOpacityProperty, value);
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

    public double AnimationDuration
    {
        get => (double)GetValue(AnimationDurationProperty);
        set => SetValue(AnimationDurationProperty, value);
    }

    public bool AutoPlay
    {
        get => (bool)GetValue(AutoPlayProperty);
        set => SetValue(AutoPlayProperty, value);
    }

    public int RepeatCount
    {
        get => (int)GetValue(RepeatCountProperty);
        set => SetValue(RepeatCountProperty, value);
    }

    #endregion

    /// <summary>
    /// Every instance gets the same default automation id, and a value set on a single instance
    /// still overrides it.
    /// </summary>
    static LoadingSpinner()
    {
        AutomationProperties.AutomationIdProperty.OverrideMetadata(
            typeof(LoadingSpinner),
            new FrameworkPropertyMetadata("LoadingSpinnerProgress"));
    }

    public LoadingSpinner()
    {
        InitializeComponent();

        // Geometry is built before the animation starts, so the rotation centre already sits at
        // the middle of the canvas when the spin begins.
        Loaded += (_, _) =>
        {
            UpdateLayoutAndGeometry();
            StartOrStopAnimation();
        };

        // Hiding the control cancels the spin, and showing it again starts a fresh turn from angle
        // 0.
        IsVisibleChanged += (_, _) =>
        {
            StartOrStopAnimation();
        };
    }

    #region Dependency Properties Changed Callbacks

    private static void OnVisualPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (LoadingSpinner)d;
        control.UpdateLayoutAndGeometry();
    }

    private static void OnAnimationPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (LoadingSpinner)d;
        control.StartOrStopAnimation();
    }

    private void UpdateLayoutAndGeometry()
    {
        // InitializeComponent assigns the named elements, so a property change that arrives before
        // then does nothing here and the Loaded handler picks it up.
        if (CircleBg == null || ArcPath == null || ArcRotate == null || SpinnerCanvas == null)
            return;

        double size = SpinnerSize;
        double thickness = StrokeThickness;
        double center = size / 2.0;

        // Update Layout
        Width = size;
        // Width and Height are set as local values, so SpinnerSize decides the control's size
        // rather than the parent's layout.
        Height = size;
        SpinnerCanvas.Width = size;
        SpinnerCanvas.Height = size;

        CircleBg.Width = size;
        CircleBg.Height = size;
        CircleBg.Stroke = SpinnerStroke;
        CircleBg.StrokeThickness = thickness;
        CircleBg.Opacity = CircleOpacity;

        // Setup gradient using theme stroke color
        Color strokeColor = Colors.Blue;
        // Any other brush type, such as a gradient brush, leaves the arc in plain blue.
        if (SpinnerStroke is SolidColorBrush scb)
        {
            strokeColor = scb.Color;
        }

        // The gradient runs left to right across the arc's bounding box and goes from transparent
        // to full strength at the middle and back, so both ends of the arc fade out.
        var gradientBrush = new LinearGradientBrush
        {
            StartPoint = new Point(0.0, 0.0),
            EndPoint = new Point(1.0, 0.0),
            MappingMode = BrushMappingMode.RelativeToBoundingBox
        };

        gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(0, strokeColor.R, strokeColor.G, strokeColor.B), 0.0));
        gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(136, strokeColor.R, strokeColor.G, strokeColor.B), 0.2));
        gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, strokeColor.R, strokeColor.G, strokeColor.B), 0.5));
        gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(136, strokeColor.R, strokeColor.G, strokeColor.B), 0.8));
        gradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(0, strokeColor.R, strokeColor.G, strokeColor.B), 1.0));

        ArcPath.Stroke = gradientBrush;
        ArcPath.StrokeThickness = thickness;

        // Setup ArcRotate around Canvas center
        ArcRotate.CenterX = center;
        // The arc turns around (center, center) and stays on the circle; without these values the
        // transform would pivot on its element's origin.
        ArcRotate.CenterY = center;

        // Generate ArcPath data
        double radius = center - (thickness / 2.0);
        // Pulling the radius in by half the stroke keeps the stroke inside the square; for size 80
        // and thickness 6, center is 40 and radius 37.
        double arc = ArcAngle;
        // The arc ends at angle 0 (three o'clock) and begins ArcAngle degrees before it. Screen y
        // grows downward, so with the default 60 the start is (40 + 37·0.5, 40 − 37·0.866) ≈
        // (58.5, 7.96) and the end is (77, 40).
        double startAngle = -arc;

        double startX = center + radius * Math.Cos(Math.PI * startAngle / 180.0);
        double startY = center + radius * Math.Sin(Math.PI * startAngle / 180.0);

        double endX = center + radius * Math.Cos(Math.PI * (startAngle + arc) / 180.0);
        double endY = center + radius * Math.Sin(Math.PI * (startAngle + arc) / 180.0);

        var pathFigure = new PathFigure
        {
            StartPoint = new Point(startX, startY),
            IsFilled = false
        };

        // Once the sweep passes 180 degrees, IsLargeArc has to be set; otherwise the segment takes
        // the shorter way between the same two points.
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

        ArcPath.Data = pathGeometry;
    }

    private void StartOrStopAnimation()
    {
        // Cancel existing animation
        ArcRotate?.BeginAnimation(RotateTransform.AngleProperty, null);

        // Check conditions to actually animate
        bool shouldAnimate = AutoPlay && IsVisible && (RepeatCount != 0);

        // With AutoPlay off, the control hidden or RepeatCount at 0, the angle stays at rest after
        // the cancel above.
        if (!shouldAnimate)
            return;

        // Start new animation
        var animation = new DoubleAnimation
        {
            From = 0.0,
            To = 360.0,
            Duration = TimeSpan.FromSeconds(AnimationDuration),
            EasingFunction = new CircleEase { EasingMode = EasingMode.EaseInOut }
        };

        // With a positive count, the default fill behaviour holds the angle at 360 after the last
        // turn, which looks the same as the starting position.
        if (RepeatCount < 0)
        {
            animation.RepeatBehavior = RepeatBehavior.Forever;
        }
        else if (RepeatCount > 0)
        {
            animation.RepeatBehavior = new RepeatBehavior(RepeatCount);
        }

        // This starts a 0-to-360 turn on the transform's Angle in place of the animation cleared
        // at the top. Each turn lasts AnimationDuration seconds and slows near both ends because
        // of the in-out circle easing.
        ArcRotate?.BeginAnimation(RotateTransform.AngleProperty, animation);
    }
    #endregion
}
