/*
 * Base for schedule view panels that hold appointments and a selection surface. Derived classes
 * supply the hit test, the appointments panel and the selection surface. The base catches
 * SelectionPeriodChangedEvent from itself or its children, passes the period through
 * OnSelectedPeriodChanging and stores the result in ScheduleView.SelectedPeriod. It forwards
 * occurrence add, remove and query calls to the appointments panel, and it builds a vertical lines
 * panel on the first measure pass that shares a container collection and follows this panel's
 * horizontal layout calculations. TimePanelHitTest always resolves to the single panel it was
 * built with.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using QuareFen;
using QuareFen.Diagnostics;
using QuareFen.Wpf.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal abstract class TimePanel : ScheduleViewPanel
    {
        /// <summary>
        /// Defaults to 0 and has no change callback here.
        /// </summary>
        public static readonly DependencyProperty ItemsCountProperty = DependencyProperty.Register(nameof(ItemsCount), typeof(int), typeof(TimePanel), new PropertyMetadata(0));

        /// <summary>
        /// Bubbles, so the handler added in the constructor receives the event whether it is raised
        /// on this panel or on any element inside it.
        /// </summary>
        internal static readonly RoutedEvent SelectionPeriodChangedEvent = EventManager.RegisterRoutedEvent("SelectionPeriodChangedEvent", RoutingStrategy.Bubble, typeof(SelectionPeriodChangedEventArgs), typeof(TimePanel));

        protected VerticalLinesPanel verticalLinesPanel;
        /// <summary>
        /// A detached container collection supplied by the caller; it is passed to each
        /// VerticalLinesPanel that CreateVerticalLinesPanel builds.
        /// </summary>
        private readonly ItemContainerGenerator<int, Border>.DetachedItemContainerCollection verticalLinesItemContainers;

        public abstract IOccurrenceIdGenerator OccurrenceIdGenerator { get; }
        protected abstract ITimePanelHitTest TimePanelHitTest { get; }
        public abstract AppointmentsPanel AppointmentsPanel { get; }
        public abstract Panel SelectionSurface { get; }

        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }

        public TimePanel(ItemContainerGenerator<int, Border>.DetachedItemContainerCollection verticalLinesItemContainers)
        {
            this.verticalLinesItemContainers = verticalLinesItemContainers;
            AddHandler(SelectionPeriodChangedEvent, new RoutedEventHandler(OnSelectionPeriodChanged));

            // The panel can take focus (OnMouseDown calls Focus) but no focus rectangle is drawn.
            Focusable = true;
            FocusVisualStyle = null;

            AddHandler(ScheduleView.OccurrenceSelectionChangedEvent, new RoutedEventHandler(OnOccurrenceSelectionChangedInternal));
        }

        /// <summary>
        /// The hit test first picks the panel under the input. getPoint then gives the position
        /// relative to that panel's SelectionSurface, and that panel's appointments panel turns the
        /// position into a span. Without a hit test the result is DateTimeSpan.Null and
        /// timePanelAtPoint is null.
        /// </summary>
        public DateTimeSpan GetSpanAtPoint(Func<IInputElement, Point> getPoint, out TimePanel timePanelAtPoint)
        {
            DateTimeSpan spanAtPoint = DateTimeSpan.Null;
            timePanelAtPoint = null;
            if (TimePanelHitTest != null)
            {
                timePanelAtPoint = TimePanelHitTest.GetPanel(getPoint);

                // The point is measured against the chosen panel's surface, not this one's,
                // because the hit test may return another panel.
                Point position = getPoint(timePanelAtPoint.SelectionSurface);
                spanAtPoint = timePanelAtPoint.AppointmentsPanel.TimeSpanHitTest.GetTimeSpanAtPosition(position);
            }

            return spanAtPoint;
        }

        private void OnOccurrenceSelectionChangedInternal(object sender, RoutedEventArgs e)
        {
            OnOccurrenceSelectionChanged(e);
        }

        protected virtual void OnOccurrenceSelectionChanged(RoutedEventArgs e)
        {
            // to be overridden by derived classes
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus is taken after the base handling so a click moves keyboard focus to this
            // panel.
            Focus();
        }

        /// <summary>
        /// CLR wrapper over the routed event, so handlers can be attached with ordinary event
        /// syntax.
        /// </summary>
        internal event RoutedEventHandler SelectionPeriodChanged
        {
            add { AddHandler(SelectionPeriodChangedEvent, value); }
            remove { RemoveHandler(SelectionPeriodChangedEvent, value); }
        }

        protected override void OnFirstMeasure()
        {
            base.OnFirstMeasure();

            // verticalLinesPanel stays null until the first measure pass creates it.
            verticalLinesPanel = CreateVerticalLinesPanel();
        }

        protected virtual VerticalLinesPanel CreateVerticalLinesPanel()
        {
            var panel = new VerticalLinesPanel(verticalLinesItemContainers) { StartWithOffset = true };

            // One-way binding, so the lines panel picks up every change to this panel's horizontal
            // layout calculations and never writes back.
            panel.SetBinding(ScheduleViewProperties.HorizontalLayoutCalculationsProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(ScheduleViewProperties.HorizontalLayoutCalculationsProperty),
                Mode = BindingMode.OneWay
            });

            return panel;
        }

        internal virtual bool RemoveOccurrence(Occurrence occurrence)
        {
            // Measure is invalidated before removal, whether or not the occurrence is found.
            InvalidateMeasure();
            return AppointmentsPanel.RemoveOccurrence(occurrence);
        }

        internal virtual bool TryAddOccurrence(Occurrence occurrence, bool trySquish)
        {
            InvalidateMeasure();
            bool occurrenceAdded = false;
            // The appointments panel's filter decides whether the occurrence belongs here; a
            // rejected occurrence is not added and false is returned, although measure has already
            // been invalidated.
            if (AppointmentsPanel.OccurrenceFilter(occurrence))
            {
                occurrenceAdded = true;
                AppointmentsPanel.AddOccurrence(occurrence, trySquish);
            }

            return occurrenceAdded;
        }

        internal virtual bool CanAddInlineOccurrence(Occurrence occurrence)
        {
            return AppointmentsPanel.CanAddInlineOccurrence(occurrence);
        }

        internal virtual bool ContainsOccurrence(Occurrence occurrence)
        {
            return AppointmentsPanel.ContainsOccurrence(occurrence);
        }

        private void OnSelectionPeriodChanged(object sender, RoutedEventArgs e)
        {
            // The cast expects every event arriving through this handler to carry
            // SelectionPeriodChangedEventArgs.
            var args = (SelectionPeriodChangedEventArgs)e;
            // Without an owning ScheduleView the change is dropped.
            if (ScheduleView != null)
            {
                // Derived panels may replace or adjust the period in OnSelectedPeriodChanging
                // before it is stored.
                ScheduleView.SelectedPeriod = OnSelectedPeriodChanging(args.DateTimeSpan);
            }
        }

        protected virtual DateTimeSpan OnSelectedPeriodChanging(DateTimeSpan newPeriod)
        {
            // to be overridden by derived classes
            return newPeriod;
        }
    }

    internal class TimePanelHitTest : ITimePanelHitTest
    {
        private readonly TimePanel timePanel;

        public TimePanelHitTest(TimePanel monthsView)
        {
            timePanel = monthsView;
        }

        /// <summary>
        /// getPosition is ignored; the result is always the panel given to the constructor.
        /// </summary>
        public TimePanel GetPanel(Func<IInputElement, Point> getPosition)
        {
            return timePanel;
        }
    }
}
