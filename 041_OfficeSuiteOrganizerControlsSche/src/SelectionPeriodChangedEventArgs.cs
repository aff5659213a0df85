/*
 * Carries the newly chosen period on a routed event; TimePanel casts the arguments of
 * SelectionPeriodChangedEvent to this type to read it.
 */
using System.Windows;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class SelectionPeriodChangedEventArgs : RoutedEventArgs
    {
        public SelectionPeriodChangedEventArgs(RoutedEvent routedEvent, DateTimeSpan dateTimeSpan) : base(routedEvent)
        {
            DateTimeSpan = dateTimeSpan;
        }

        public DateTimeSpan DateTimeSpan { get; }
    }
}
