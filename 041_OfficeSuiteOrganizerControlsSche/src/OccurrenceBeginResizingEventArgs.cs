/*
 * Routed event data that pairs an occurrence with the mouse event behind it and a TimeBoundary
 * value. All three are set once in the constructor and exposed read-only, and the routed event
 * itself goes to the base class.
 */
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class OccurrenceBeginResizingEventArgs : RoutedEventArgs
    {
        public OccurrenceBeginResizingEventArgs(RoutedEvent routedEvent, TimeBoundary timeBoundary, MouseEventArgs mouseEventArgs, Occurrence occurrence)
            : base(routedEvent)
        {
            TimeBoundary = timeBoundary;
            MouseEventArgs = mouseEventArgs;
            Occurrence = occurrence;
        }

        public TimeBoundary TimeBoundary { get; }
        public MouseEventArgs MouseEventArgs { get; }
        public Occurrence Occurrence { get; }
    }
}
