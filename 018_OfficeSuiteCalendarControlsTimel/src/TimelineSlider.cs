/*
 * A scrollbar whose position stands for a date. StartDate is computed from AnchorDate by stepping
 * back half of Maximum intervals through the owning Timeline's DateService. Each slider value maps
 * to StartDate plus that many intervals. Scrolling raises TimeOffsetChange with the date under the
 * thumb. When the left button is released with the thumb in the outer tenth of the range,
 * AnchorDate shifts by the overflow and Value is recomputed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Calendar.Controls.Timeline;

#region TimelineSlider

public class TimelineSlider : ScrollBar
{
    public TimelineSlider()
    {
        Minimum = 0;
        Maximum = 800;
        Scroll += TimelineSlider_Scroll;

        Loaded += TimelineSlider_Loaded;
    }

    public DateTime StartDate { get; private set; }

    protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
    {
        TryFitValueInRange();
        base.OnPreviewMouseLeftButtonUp(e);
    }

    public bool TryFitValueInRange()
    {
        bool HasChanged = false;

        // The margin is a tenth of Maximum, 80 for 800. Values below 80 or above 720 trigger a
        // shift; for example, Value 30 gives a shift of -50.
        double startEndOffset = Maximum / 10;
        long shiftValueIfOutBound = 0;

        if (Value < startEndOffset)
        {
            shiftValueIfOutBound = (long)(Value - startEndOffset);
        }
        else if (Value > Maximum - startEndOffset)
        {
            shiftValueIfOutBound = (long)(Value - (Maximum - startEndOffset));
        }

        if (shiftValueIfOutBound != 0)
        {
            // The date at the shift value minus StartDate is the time span of the overflow.
            // Assigning AnchorDate runs the change callback, which recomputes StartDate before the
            // next line reads it.
            DateTime newAnchorDate = GetDateAtValue(shiftValueIfOutBound);
            AnchorDate = AnchorDate.Add(newAnchorDate - StartDate);
            Value = Owner.DateService.GetIntervalAtDate(StartDate, owner.VisiblePeriodStart);
            HasChanged = true;
        }

        // Raised whether or not a shift happened.
        ValueFitInRange?.Invoke(this, new EventArgs());

        return HasChanged;
    }

    public static readonly DependencyProperty AnchorDateProperty = DependencyProperty.Register(
        nameof(AnchorDate),
        typeof(DateTime),
        typeof(TimelineSlider),
        new PropertyMetadata(DateTime.MinValue, OnAnchorDateChanged, OnAnchorDateCoerceValue));

    private Timeline owner;

    public DateTime AnchorDate
    {
        get => (DateTime)GetValue(AnchorDateProperty);
        set => SetValue(AnchorDateProperty, value);
    }

    public Timeline Owner
    {
        get
        {
            // The parent lookup result is cached, so later calls reuse the first Timeline found.
            owner ??= this.FindParent<Timeline>(false);
            return owner;
        }
    }

    private void TimelineSlider_Loaded(object sender, RoutedEventArgs e)
    {
        UpdateSlider();
    }

    private static object OnAnchorDateCoerceValue(DependencyObject d, object baseValue)
    {
        var value = (DateTime)baseValue;
        // The anchor is rounded by DateService before it is stored, so StartDate is always derived
        // from a rounded date.
        return ((TimelineSlider)d).Owner.DateService.RoundDateInterval(value, true);
    }

    private static void OnAnchorDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TimelineSlider slider)
        {
            slider.InitializeAnchor(slider.AnchorDate);
            slider.AnchorChange?.Invoke(slider, slider.AnchorDate);
        }
    }

    public void UpdateStartDate()
    {
        InitializeAnchor(AnchorDate);
    }

    private void InitializeAnchor(DateTime anchorDate)
    {
        // With Maximum 800, StartDate falls 400 intervals before the anchor, which puts the anchor
        // at value 400, the middle of the range.
        StartDate = Owner.DateService.GetValueAtInterval(anchorDate, -(long)Maximum / 2);
    }

    public void ScrollToCenter()
    {
        Value = (Maximum - Minimum) / 2;
        ScrollToValue(Value);
    }

    public void ScrollToPrevious()
    {
        // Moves by one interval, and Value stays within Minimum and Maximum.
        Value--;
        ScrollToValue(Value);
    }

    public void ScrollToNext()
    {
        Value++;
        ScrollToValue(Value);
    }

    private void UpdateSlider()
    {
        // The thumb covers an eighth of the range, which is 100 for 0 to 800.
        ViewportSize = (Maximum - Minimum) / 8;
    }

    private void TimelineSlider_Scroll(object sender, ScrollEventArgs e)
    {
        ScrollToValue(Value);
    }

    public event EventHandler<DateTime> TimeOffsetChange;
    public event EventHandler<DateTime> AnchorChange;
    public event EventHandler ValueFitInRange;

    public DateTime GetDateAtValue(long value)
    {
        return Owner.DateService.GetValueAtInterval(StartDate, value);
    }

    public void ScrollToValue(double value)
    {
        DateTime newDate = GetDateAtValue((long)value);
        TimeOffsetChange?.Invoke(this, newDate);
    }
}
#endregion
