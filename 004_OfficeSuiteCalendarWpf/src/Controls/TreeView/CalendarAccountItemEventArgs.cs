/*
 * Event data that carries the calendar account item view model an event concerns.
 */
using System;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView
{
    public class CalendarAccountItemEventArgs: EventArgs
    {
        public CalendarAccountItemEventArgs(CalendarAccountItemViewModel item)
        {
            this.Item = item;
        }
        public CalendarAccountItemViewModel Item { get; set; }
    }
}
