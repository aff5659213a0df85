/*
 * Draws a marker for the current time of day across the day columns: a thin dashed line from the
 * left edge up to today's column, a thicker solid line across today's column, and a circle at the
 * solid line's start. Measure computes the vertical offset from the current time and the
 * horizontal extents from the day index, and arrange places the parts at the pixel-snapped
 * viewport position. A timer running between Loaded and Unloaded re-measures the panel only when
 * that snapped position would change.
 */
using QuareFen;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using QuareFen.Diagnostics;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

/// <summary>
/// This element represents the time of day indicator in the Day and Work Week Schedule view.
/// </summary>
/// <remarks>
/// No need for IDisposable here since the timer stops on Unload event.
/// </remarks>
class CurrentTimeIndicator : ScheduleViewPanel
{
	public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
		nameof(Brush),
		typeof(SolidColorBrush),
		typeof(CurrentTimeIndicator),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnBrushChanged));

	public SolidColorBrush Brush
	{
		get => (SolidColorBrush)GetValue(BrushProperty);
		set => SetValue(BrushProperty, value);
	}

	/// <summary>
	/// The child elements exist only after OnFirstMeasure, so before then a brush change just
	/// stores the value and the new brush is picked up when the children are created.
	/// </summary>
	private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var panel = (CurrentTimeIndicator)d;

		if (panel.dashedLine is not null)
		{
			panel.dashedLine.BorderBrush = panel.Brush is null ? null : DashBrushes.GetDashBrush(dashLength, dashSpace, panel.DevicePixelSnap, panel.Brush);
		}

		if (panel.solidLine is not null)
		{
			panel.solidLine.BorderBrush = panel.Brush;
		}

		if (panel.circle is not null)
		{
			panel.circle.Fill = panel.Brush;
		}
	}

	public static readonly DependencyProperty StrokeBrushProperty = DependencyProperty.Register(
		nameof(StrokeBrush),
		typeof(Brush),
		typeof(CurrentTimeIndicator),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, OnStrokeBrushChanged));

	public Brush StrokeBrush
	{
		get => (Brush)GetValue(StrokeBrushProperty);
		set => SetValue(StrokeBrushProperty, value);
	}

	/// <summary>
	/// Like OnBrushChanged, this does nothing until the circle has been created on first measure.
	/// </summary>
	private static void OnStrokeBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var panel = (CurrentTimeIndicator)d;

		if (panel.circle is not null)
		{
			panel.circle.Stroke = panel.StrokeBrush;
		}
	}

	private const double circleDiameter = 16;

	private const double dashedLineHeight = 1;
	private const double solidLineHeight = 2;
	private const double dashLength = 1;
	private const double dashSpace = 2;

	/// <summary>
	/// Created in OnFirstMeasure and null before it; MeasureOverride and ArrangeOverride use them
	/// without null checks.
	/// </summary>
	private Border dashedLine;
	private Border solidLine;
	private Ellipse circle;

	private readonly IDaysViewTimeGrid daysViewTimeGrid;
	private readonly DaysViewViewport daysViewViewport;

	/// <summary>
	/// Set in measure and read in arrange, so arrange can hide every part when today is not shown
	/// or the time is outside the viewport.
	/// </summary>
	private bool timeOfDayVisible;
	private double offset;
	/// <summary>
	/// Position last used for arranging; Timer_Tick compares a fresh value against it to decide
	/// whether a new layout pass is needed.
	/// </summary>
	private double pixelSnappedOffset;
	private double dashedLineWidth;
	private double solidLineWidth;

	private DispatcherTimer timer = new DispatcherTimer();

	public CurrentTimeIndicator(IDaysViewTimeGrid daysViewTimeGrid, DaysViewViewport daysViewViewport)
	{
		this.daysViewTimeGrid = daysViewTimeGrid;
		this.daysViewViewport = daysViewViewport;

		Loaded += CurrentTimeIndicator_Loaded;
		Unloaded += CurrentTimeIndicator_Unloaded;

		timer.Interval = TimeSpan.FromSeconds(10);
		timer.Tick += Timer_Tick;

		IsHitTestVisible = false;
	}

	/// <summary>
	/// Checks every 10 seconds whether the marker would move on screen. Layout is invalidated only
	/// when the snapped position differs, so layout runs at most once per visible pixel of
	/// movement. A tick does not check whether today is in the grid; MeasureOverride handles that.
	/// </summary>
	private void Timer_Tick(object sender, EventArgs e)
	{
		var ellapsedTime = DateTime.Now.TimeOfDay;

		var daysViewCellsCalculations = (IDaysViewCellsCalculations)ScheduleViewProperties.GetVerticalLayoutCalculations(this);

		if (daysViewCellsCalculations is not null)
		{
			var offset = GetOffset(ellapsedTime, daysViewCellsCalculations);

			if (daysViewViewport.IsVisible(offset))
			{
				var pixelSnappedOffsetNew = GetPixelSnappedViewportOffset(offset);
				if (QuareFen.DoubleUtil.AreClose(pixelSnappedOffset, pixelSnappedOffsetNew) is false)
				{
					InvalidateMeasure();
				}
			}
		}
	}

	private void CurrentTimeIndicator_Unloaded(object sender, RoutedEventArgs e)
	{
		timer.Stop();
	}

	private void CurrentTimeIndicator_Loaded(object sender, RoutedEventArgs e)
	{
		timer.Start();
	}

	protected override void OnFirstMeasure()
	{
		base.OnFirstMeasure();

		dashedLine = new Border();
		dashedLine.BorderBrush = DashBrushes.GetDashBrush(dashedLineHeight, dashSpace, DevicePixelSnap, Brush);
		dashedLine.BorderThickness = new Thickness(0, dashedLineHeight, 0, 0);

		solidLine = new Border();
		solidLine.BorderBrush = Brush;
		solidLine.BorderThickness = new Thickness(0, solidLineHeight, 0, 0);

		circle = new Ellipse();
		circle.Fill = Brush;
		circle.Width = circleDiameter;
		circle.Height = circleDiameter;
		circle.Stroke = StrokeBrush;
		circle.StrokeThickness = 2;

		Children.Add(dashedLine);
		Children.Add(solidLine);
		Children.Add(circle);
	}

	protected override Size MeasureOverride(Size availableSize)
	{
		base.MeasureOverride(availableSize);

		var now = DateTime.Now;
		var currentTime = now.TimeOfDay;
		var dayIndex = daysViewTimeGrid.GetDayIndex(now);

		// GetDayIndex returns -1 when today is not one of the shown days, and then the marker is
		// hidden.
		if (dayIndex > -1)
		{
			var daysViewCellsCalculations = (IDaysViewCellsCalculations)ScheduleViewProperties.GetVerticalLayoutCalculations(this);
			offset = GetOffset(currentTime, daysViewCellsCalculations);
			dashedLineWidth = availableSize.Width;
			solidLineWidth = 0;

			if (dayIndex > -1)
			{
				var horizontalLayoutCalculations = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
				// The dashed line runs from x = 0 to the start of today's column, and the solid
				// line covers that column's width.
				dashedLineWidth = horizontalLayoutCalculations.GetOffset(dayIndex);
				solidLineWidth = horizontalLayoutCalculations.GetLength(dayIndex);
			}

			// Visibility is tested on the unscrolled offset. It is converted to viewport
			// coordinates only in arrange.
			timeOfDayVisible = daysViewViewport.IsVisible(offset);
			if (timeOfDayVisible)
			{
				dashedLine.Measure(new Size(dashedLineWidth, DevicePixelSnap.SnapValue(dashedLineHeight)));
				solidLine.Measure(new Size(solidLineWidth, DevicePixelSnap.SnapValue(solidLineHeight)));
				circle.Measure(availableSize);
			}
		}
		else
		{
			timeOfDayVisible = false;
		}

		return availableSize;
	}

	/// <summary>
	/// Transform maps a content offset into the viewport, and snapping keeps the one-unit and
	/// two-unit lines on whole device pixels.
	/// </summary>
	private double GetPixelSnappedViewportOffset(double offset)
	{
		return DevicePixelSnap.SnapValue(daysViewViewport.Transform(offset));
	}

	/// <summary>
	/// Converts a time of day into a vertical content offset. For example, noon is 432,000,000,000
	/// ticks, so at 600,000,000 ticks per pixel (one minute per pixel) the offset is 720.
	/// </summary>
	private double GetOffset(TimeSpan timeSpan, IDaysViewCellsCalculations daysViewCellsCalculations)
	{
		DebugHelper.AssertWithoutMessage(timeSpan >= TimeSpan.Zero && timeSpan <= TimeSpan.FromDays(1));
		return timeSpan.Ticks / daysViewCellsCalculations.TicksPerPixel;
	}

	protected override Size ArrangeOverride(Size finalSize)
	{
		if (timeOfDayVisible)
		{
			pixelSnappedOffset = GetPixelSnappedViewportOffset(offset);
			dashedLine.Arrange(new Rect(0, pixelSnappedOffset, dashedLineWidth, DevicePixelSnap.SnapValue(dashedLineHeight)));

			// The solid line and circle are drawn only when today's column has a width. Otherwise
			// they get an empty rectangle, which hides them.
			if (solidLineWidth > 0)
			{
				solidLine.Arrange(new Rect(dashedLineWidth, pixelSnappedOffset, solidLineWidth, DevicePixelSnap.SnapValue(solidLineHeight)));
				// Moves the 16-unit circle up and left by 8 minus one device pixel, so it sits
				// roughly centred on the left end of the solid line.
				var verticalPadding = DevicePixelSnap.SnapValue(8 - DevicePixelSnap.PixelSize);
				circle.Arrange(new Rect(dashedLineWidth - verticalPadding, pixelSnappedOffset - verticalPadding, circle.DesiredSize.Width, circle.DesiredSize.Height));
			}
			else
			{
				solidLine.Arrange(new Rect());
				circle.Arrange(new Rect());
			}
		}
		else
		{
			// Arranging into an empty Rect collapses each part, which is how the marker disappears
			// without removing the children.
			dashedLine.Arrange(new Rect());
			solidLine.Arrange(new Rect());
			circle.Arrange(new Rect());
		}

		return finalSize;
	}
}
