// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.ScheduleView), which no registry serves here: only the members the
// suite calls. The schedule view's layout is not rebuilt: whatever lays out the appointments fills these.
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.ScheduleView
{
    public interface IAppointment
    {
    }

    /// <summary>
    /// A time range from Start up to, but not including, End.
    /// </summary>
    public class DateSpan
    {
        public DateSpan(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }

        public bool Contains(DateTime dateTime)
        {
            return dateTime >= Start && dateTime < End;
        }
    }

    /// <summary>
    /// One appointment as laid out, with the range it covers.
    /// </summary>
    public class AppointmentItem : ContentControl
    {
        public DateSpan ActualRange { get; set; }
    }

    /// <summary>
    /// The header of one group (such as a day): its Items are the group's appointments and
    /// __AppointmentItems the items laid out in it.
    /// </summary>
    public class GroupHeader : HeaderedItemsControl
    {
        public ObservableCollection<AppointmentItem> __AppointmentItems { get; } = new ObservableCollection<AppointmentItem>();
    }
}
