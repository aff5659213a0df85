using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

/// <summary>
/// Hosts the all-day appointments in a scroll viewer whose height is capped by this panel's
/// MaxHeight.
/// </summary>
class DaysViewMonthsViewAppointmentsHost : ScheduleViewPanel
{
    static DaysViewMonthsViewAppointmentsHost()
    {
        // A new scroll target must trigger measure, because the scroll to it happens in
        // MeasureOverride.
        DaysView.ScrollToOccurrenceProperty.OverrideMetadata(typeof(DaysViewMonthsViewAppointmentsHost), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
    }

    MonthsViewHeaderScrollViewer scrollViewer;
    MonthsViewHeaderScrollbar externalScrollbar;

    MonthsViewAppointments monthsViewAppointments;

    public DaysViewMonthsViewAppointmentsHost(MonthsViewAppointments monthsViewAppointments)
    {
        this.monthsViewAppointments = monthsViewAppointments;
    }

    protected override void OnFirstMeasure()
    {
        scrollViewer = new MonthsViewHeaderScrollViewer();
        scrollViewer.Style = (Style)FindResource("DaysViewMonthsViewAppointmentsHostScrollViewerStyle");
        scrollViewer.Focusable = false;
        scrollViewer.Content = monthsViewAppointments;

        // Associate ScrollViewer's max height with this panel's max height,
        // so we can let scrollbar to show up only when ScrollViewer's content overflows available height.
        scrollViewer.SetBinding(MaxHeightProperty, new Binding() { Source = this, Path = new PropertyPath(MaxHeightProperty), Mode = BindingMode.OneWay });
        scrollViewer.PanningMode = PanningMode.None; // inner DaysView itself does all panning job.

        // Hook up attached scrollbar.
        var scrollbar = externalScrollbar;
        // Only the first scroll viewer is bound; AttachExternalScrollBar must have run before the
        // first measure, or this dereferences null.
        scrollbar.BoundScrollViewer ??= scrollViewer;

        // Bind calculations. 
        monthsViewAppointments.SetBinding(ScheduleViewProperties.VerticalLayoutCalculationsProperty, new Binding { Source = this, Path = new PropertyPath(ScheduleViewProperties.VerticalLayoutCalculationsProperty), Mode = BindingMode.OneWay });

        // Connect ScrollToOccurrence to outer ScrollToOccurrence.
        this.SetBinding(DaysView.ScrollToOccurrenceProperty, new Binding() { Source = ScheduleView, Path = new PropertyPath(DaysView.ScrollToOccurrenceProperty), Mode = BindingMode.TwoWay });

        Children.Add(scrollViewer);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        base.MeasureOverride(availableSize);

        scrollViewer.Measure(availableSize);

        var toScrollToOccurrenceId = DaysView.GetScrollToOccurrence(this);
        // Scrolling only makes sense when the height is bounded; under infinite height the request
        // stays pending for a later bounded measure.
        if (toScrollToOccurrenceId != null && !double.IsPositiveInfinity(availableSize.Height))
        {
            var slotIndex = monthsViewAppointments.GetSlotIndex(toScrollToOccurrenceId.Value);
            if (slotIndex > -1)
                scrollViewer.ScrollToSlotIndex(slotIndex);

            // The request is cleared even when the occurrence has no slot, so a missing occurrence
            // is not retried on every measure.
            DaysView.SetScrollToOccurrence(this, null);
        }

        if (!double.IsPositiveInfinity(availableSize.Height))
            return scrollViewer.DesiredSize;
        else
            // In case of infinity, we'll specifically return only the DesiredSize of
            // MonthsViewAppointments, which implicitly allows the DaysView parent
            // control to request infinite size and thus show all their downsize content.
            return monthsViewAppointments.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        scrollViewer.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
        return finalSize;
    }

    public void AttachExternalScrollBar(MonthsViewHeaderScrollbar scrollbar)
    {
        externalScrollbar = scrollbar;
    }
}
