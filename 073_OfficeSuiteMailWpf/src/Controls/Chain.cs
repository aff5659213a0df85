/*
 * Draws one link of a vertical chain: a thin rectangle as the line, with an ellipse on top of it,
 * both hosted in the control's own VisualCollection rather than a template. MeasureOverride takes
 * the constraint where it is finite, and otherwise falls back to the larger child size.
 * ArrangeOverride centres the ellipse horizontally over the line. ChainPosition trims the line so
 * that a First link starts at the ellipse centre, a Last link ends there, and a Middle link spans
 * the full height. EllipseStyle reaches the ellipse only through its change callback.
 */
using OfficeSuite.Framework.Wpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OfficeSuite.Mail.Wpf.Controls;

public class Chain : Control
{
    /// <summary>
    /// Bound to the separator's Width in the constructor, so the line is exactly this many units
    /// wide; the default of 0 makes it invisible.
    /// </summary>
    public static readonly DependencyProperty LineThicknessProperty =
        DependencyProperty.Register(nameof(LineThickness), typeof(double), typeof(Chain), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
    public static readonly DependencyProperty LineColorProperty =
        DependencyProperty.Register(nameof(LineColor), typeof(Brush), typeof(Chain), new FrameworkPropertyMetadata(Brushes.Black));
    /// <summary>
    /// The change callback copies the new value onto the ellipse, because the ellipse has no
    /// binding of its own to this property.
    /// </summary>
    public static readonly DependencyProperty EllipseStyleProperty =
        DependencyProperty.Register(nameof(EllipseStyle), typeof(Style), typeof(Chain), new FrameworkPropertyMetadata(default, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnEllipseStylePropertyChanged));
    /// <summary>
    /// Top edge of the ellipse inside the control; ArrangeOverride also uses it to find the ellipse
    /// centre, where First and Last links cut the line.
    /// </summary>
    public static readonly DependencyProperty EllipseVerticalOffsetProperty =
        DependencyProperty.Register(nameof(EllipseVerticalOffset), typeof(double), typeof(Chain), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
    public static readonly DependencyProperty ChainPositionProperty =
        DependencyProperty.Register(nameof(ChainPosition), typeof(ChainPosition), typeof(Chain), new FrameworkPropertyMetadata(ChainPosition.Middle, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Holds the separator first and the ellipse second; VisualChildrenCount and GetVisualChild
    /// read from it, and the later child renders above the earlier one.
    /// </summary>
    private VisualCollection visualCollection;
    private Rectangle separator;
    private Ellipse ellipse;

    public Chain()
    {
        visualCollection = new VisualCollection(this);

        separator = new Rectangle();
        separator.CreateBinding(Shape.FillProperty, this, nameof(LineColor));
        // The line height follows the control's own Height property.
        separator.CreateBinding(ContentControl.HeightProperty, this, nameof(ContentControl.Height));
        separator.CreateBinding(WidthProperty, this, nameof(LineThickness));
        // The negative margins let the rectangle reach 2 units beyond the top and bottom of the
        // slot it is arranged in.
        separator.Margin = new Thickness(0, -2, 0, -2);

        ellipse = new Ellipse();

        visualCollection.Add(separator);
        visualCollection.Add(ellipse);
    }

    public double LineThickness
    {
        get => (double)GetValue(LineThicknessProperty);
        set => SetValue(LineThicknessProperty, value);
    }

    public Brush LineColor
    {
        get => (Brush)GetValue(LineColorProperty);
        set => SetValue(LineColorProperty, value);
    }

    public Style EllipseStyle
    {
        get => (Style)GetValue(EllipseStyleProperty);
        set => SetValue(EllipseStyleProperty, value);
    }

    public double EllipseVerticalOffset
    {
        get => (double)GetValue(EllipseVerticalOffsetProperty);
        set => SetValue(EllipseVerticalOffsetProperty, value);
    }

    public ChainPosition ChainPosition
    {
        get => (ChainPosition)GetValue(ChainPositionProperty);
        set => SetValue(ChainPositionProperty, value);
    }

    protected override int VisualChildrenCount => visualCollection.Count;

    protected override Size MeasureOverride(Size constraint)
    {
        separator.Measure(constraint);
        ellipse.Measure(constraint);

        var size = constraint;

        // A finite constraint is returned unchanged, so the control takes all the space it is
        // offered; only an infinite axis shrinks to the larger child.
        if (double.IsInfinity(constraint.Height))
            size.Height = Math.Max(separator.DesiredSize.Height, ellipse.DesiredSize.Height);

        if (double.IsInfinity(constraint.Width))
            size.Width = Math.Max(separator.DesiredSize.Width, ellipse.DesiredSize.Width);

        return size;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        double zoom = VisualTreeHelper.GetDpi(this).DpiScaleX;

        double ellipseDesiredWidthDpi = ellipse.DesiredSize.Width * zoom;
        double separatorDesiredWidthDpi = separator.DesiredSize.Width * zoom;

        // The DPI factor multiplies in here and divides out on the next line, so the offset is
        // (line width - ellipse width) / 2. A 10-wide ellipse on a 2-wide line gives -4, which
        // places the ellipse 4 units left of the line so that their centres align.
        double centerOffsetDpi = -((ellipseDesiredWidthDpi / 2) - (separatorDesiredWidthDpi / 2));

        double centermarginLeft = centerOffsetDpi / zoom;

        // With offset 6 and ellipse height 10, a First link starts its line at 11, and a Last
        // link's line is 11 tall, ending at the ellipse centre.
        var separatorTopMargin = ChainPosition == ChainPosition.First ? (EllipseVerticalOffset + (ellipse.DesiredSize.Height / 2)) : 0;
        var separatorHeight = ChainPosition == ChainPosition.Last ? EllipseVerticalOffset + (ellipse.DesiredSize.Height / 2) : arrangeBounds.Height;

        separator.Arrange(new(0, separatorTopMargin, separator.DesiredSize.Width, separatorHeight));
        ellipse.Arrange(new(centermarginLeft, EllipseVerticalOffset, ellipse.DesiredSize.Width, ellipse.DesiredSize.Height));

        return arrangeBounds;
    }

    protected override Geometry GetLayoutClip(Size layoutSlotSize)
    {
        // Returning null when ClipToBounds is off means no layout clip, so the ellipse can draw
        // outside the control at its negative left offset.
        if (ClipToBounds)
            return new RectangleGeometry(new(RenderSize));

        return null;
    }

    protected override Visual GetVisualChild(int index) => visualCollection[index];

    private static void OnEllipseStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((Chain)d).ellipse.Style = e.NewValue as Style;
    }
}
