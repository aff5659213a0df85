/*
 * Abstract panel that marks today's area with two child borders: a faint background fill and an
 * outline drawn above it. The children are created on the first measure. Each measure asks the
 * subclass for today's rectangle, adds one snapped pixel to its height and sizes both children to
 * it, and arrange places them at that stored rectangle. Brush properties reach the children
 * through change callbacks, which do nothing until the children exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal abstract class TodayDecorationPanel : ScheduleViewPanel
{
    private Border border;
    private Border background;

    /// <summary>
    /// Set in MeasureOverride and read by ArrangeOverride, so arrange uses the rectangle from the
    /// latest measure.
    /// </summary>
    private Rect arrangeRect;

    public TodayDecorationPanel()
    {
    }

    public Brush BorderBrush
    {
        get => (Brush)GetValue(BorderBrushProperty);
        set => SetValue(BorderBrushProperty, value);
    }

    public Brush BackgroundBrush
    {
        get => (Brush)GetValue(BackgroundBrushProperty);
        set => SetValue(BackgroundBrushProperty, value);
    }

    protected override void OnFirstMeasure()
    {
        base.OnFirstMeasure();

        // The null check ensures the two borders are created and added only once.
        if (border is null)
        {
            border = new Border();
            // Current brushes are copied here because change callbacks that ran before the
            // children existed had nothing to update.
            border.BorderBrush = BorderBrush;
            border.Opacity = 1;
            border.IsHitTestVisible = false;

            background = new Border();
            // The very low opacity keeps the fill almost transparent, so whatever lies beneath
            // stays readable.
            background.Opacity = .024;
            background.Background = BackgroundBrush;
            background.IsHitTestVisible = false;

            // The background is added before the border so the outline renders on top of the fill.
            Children.Add(background);
            Children.Add(border);
        }
    }

    public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
        nameof(BorderBrush),
        typeof(Brush),
        typeof(TodayDecorationPanel),
        new FrameworkPropertyMetadata(
            null, 
            FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender | FrameworkPropertyMetadataOptions.AffectsRender, 
            OnBorderBrushChanged));

    public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register(
        nameof(BackgroundBrush),
        typeof(Brush),
        typeof(TodayDecorationPanel),
        new FrameworkPropertyMetadata(
            null,
            FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender | FrameworkPropertyMetadataOptions.AffectsRender,
            OnBackgroundBrushChanged));

    private static void OnBackgroundBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panel = (TodayDecorationPanel)d;
        // Before the first measure there is no child yet. The new value is picked up when the
        // child is created.
        if (panel.background is not null)
        {
            panel.background.Background = panel.BackgroundBrush;
        }
    }

    private static void OnBorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panel = (TodayDecorationPanel)d;
        if (panel.border is not null)
        {
            panel.border.BorderBrush = panel.BorderBrush;
        }
    }

    /// <summary>
    /// Extra height added to today's rectangle, one device-snapped pixel by default. Subclasses may
    /// change it.
    /// </summary>
    protected virtual double AdjustmentValue => DevicePixelSnap.SnapValue(1);

    protected virtual Thickness GetBorderThickness() => new(1);

    protected override Size MeasureOverride(Size availableSize)
    {
        base.MeasureOverride(availableSize);

        // Today is read on every measure, so the highlight moves to a new day only when the panel
        // is measured again.
        var now = DateTime.Now;
        arrangeRect = GetArrangeRect(now.Date, availableSize);
        // When the subclass reports Rect.Empty, both children are collapsed to a zero-size
        // rectangle at the origin instead.
        if (arrangeRect == Rect.Empty)
        {
            arrangeRect = new Rect(0, 0, 0, 0);
        }
        else
        {
            // fixed not tight the bottom of border always is visible
            arrangeRect = new Rect(
                location: arrangeRect.Location,
                size: new Size(arrangeRect.Width, arrangeRect.Height + AdjustmentValue));
        }

        // Reapplied each measure so an overridden GetBorderThickness takes effect.
        border.BorderThickness = GetBorderThickness();

        border.Measure(arrangeRect.Size);
        background.Measure(arrangeRect.Size);
        // The panel reports the whole available size, whatever size its children have.
        return availableSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        border.Arrange(arrangeRect);
        background.Arrange(arrangeRect);
        return finalSize;
    }

    /// <summary>
    /// Subclasses return the rectangle for the given date in panel coordinates, or Rect.Empty to
    /// hide the decoration.
    /// </summary>
    protected abstract Rect GetArrangeRect(DateTime today, Size availableSize);
}
