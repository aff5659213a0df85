/*
 * A non-focusable day cell control whose left click raises MonthViewDayTextClickedEvent with its
 * day's date and marks the mouse event handled; its DataContext must be a MonthsViewDayItem,
 * otherwise the cast throws.
 */
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Organizer.Controls.ScheduleView.Extensions;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewDayItemContainer : Control
    {
        public MonthsViewDayItemContainer()
        {
            Focusable = false;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var contextDay = (MonthsViewDayItem)DataContext;

            RaiseEvent(new DateOnlyEventArgs(ScheduleView.MonthViewDayTextClickedEvent, contextDay.Date));
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }
    }
}
