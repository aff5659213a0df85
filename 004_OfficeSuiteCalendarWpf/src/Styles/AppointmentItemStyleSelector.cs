/*
 * Chooses an appointment item's style from the proxied appointment's all-day flag, returning
 * AllDayAppointmentStyle or RegularAppointmentStyle. Any other item is left to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Styles
{
    internal class AppointmentItemStyleSelector : StyleSelector
    {
        public Style AllDayAppointmentStyle { get; set; }

        public Style RegularAppointmentStyle { get; set; }
        
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is AppointmentItemProxy appointmentItemProxy)
            {
                // A style property that was never set is returned as null.
                if (appointmentItemProxy.Appointment.IsAllDayEvent)
                {
                    return AllDayAppointmentStyle;
                }

                return RegularAppointmentStyle;
            }

            return base.SelectStyle(item, container);
        }
    }
}
