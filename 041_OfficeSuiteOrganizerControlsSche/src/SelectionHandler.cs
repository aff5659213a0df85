using System;
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Selects a period with the mouse: pressing the left button on a free slot of the surface
    /// anchors the selection there, dragging stretches it from the anchor to the slot under the
    /// mouse. Each change goes up from the surface as its SelectionPeriodChangedEvent, which the
    /// time panel stores as the view's SelectedPeriod.
    /// </summary>
    internal class SelectionHandler
    {
        private readonly ScheduleView scheduleView;
        private readonly TimePanel surface;
        private readonly ISelectedPeriodSource selectedPeriodSource;
        private DateTimeSpan anchor = DateTimeSpan.Null;
        private bool isSelecting;

        public SelectionHandler(ScheduleView scheduleView, TimePanel surface, ISelectedPeriodSource selectedPeriodSource)
        {
            this.scheduleView = scheduleView;
            this.surface = surface;
            this.selectedPeriodSource = selectedPeriodSource;

            surface.MouseLeftButtonDown += Surface_MouseLeftButtonDown;
            surface.MouseMove += Surface_MouseMove;
            surface.MouseLeftButtonUp += Surface_MouseLeftButtonUp;
            surface.LostMouseCapture += (sender, e) => isSelecting = false;
        }

        /// <summary>
        /// Takes the slot under the mouse again, after the slots under it moved (scrolling or a new
        /// layout), while a selection is being dragged.
        /// </summary>
        public void Refresh()
        {
            if (isSelecting)
            {
                SelectUpTo(surface.GetSpanAtPoint(Mouse.GetPosition, out _));
            }
        }

        /// <summary>
        /// Moves the anchor with the view when the view scrolls by the given time.
        /// </summary>
        public void MoveAnchor(TimeSpan offset)
        {
            if (anchor != DateTimeSpan.Null)
            {
                anchor = new DateTimeSpan(anchor.Start + offset, anchor.End + offset);
            }
        }

        private void Surface_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var span = surface.GetSpanAtPoint(e.GetPosition, out _);
            if (span != DateTimeSpan.Null)
            {
                anchor = span;
                isSelecting = surface.CaptureMouse();
                scheduleView.IsSelectionVisible = true;
                SelectUpTo(span);
            }
        }

        private void Surface_MouseMove(object sender, MouseEventArgs e)
        {
            if (isSelecting && e.LeftButton == MouseButtonState.Pressed)
            {
                SelectUpTo(surface.GetSpanAtPoint(e.GetPosition, out _));
            }
        }

        private void Surface_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isSelecting)
            {
                isSelecting = false;
                surface.ReleaseMouseCapture();
            }
        }

        private void SelectUpTo(DateTimeSpan span)
        {
            if (span == DateTimeSpan.Null || anchor == DateTimeSpan.Null)
            {
                return;
            }

            var period = new DateTimeSpan(span.Start < anchor.Start ? span.Start : anchor.Start, span.End > anchor.End ? span.End : anchor.End);
            if (period != selectedPeriodSource.SelectedPeriod)
            {
                surface.RaiseEvent(new SelectionPeriodChangedEventArgs(TimePanel.SelectionPeriodChangedEvent, period));
            }
        }
    }
}
