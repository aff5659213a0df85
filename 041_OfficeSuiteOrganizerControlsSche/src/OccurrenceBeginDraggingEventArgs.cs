/*
 * Routed event data that pairs an occurrence with the mouse event behind it. Both are set once in
 * the constructor and are read-only, and the routed event goes to the base class.
 */
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class OccurrenceBeginDraggingEventArgs : RoutedEventArgs
    {
        public OccurrenceBeginDraggingEventArgs(RoutedEvent routedEvent, MouseEventArgs mouseEventArgs, Occurrence occurrence)
            : base(routedEvent)
        {
            MouseEventArgs = mouseEventArgs;
            Occurrence = occurrence;
        }

        public MouseEventArgs MouseEventArgs { get; }
        public Occurrence Occurrence { get; }
    }
}
