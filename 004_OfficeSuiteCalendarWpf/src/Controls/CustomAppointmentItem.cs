/*
 * Subclasses the Telerik appointment item without adding any members, giving it a type of its own.
 */
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Controls
{
    public class CustomAppointmentItem : AppointmentItem { }
}
