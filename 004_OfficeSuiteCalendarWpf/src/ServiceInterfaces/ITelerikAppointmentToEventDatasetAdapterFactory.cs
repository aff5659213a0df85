/*
 * Declares the factory contract that turns one CalendarAppointment into a
 * TelerikToEventDatasetAdapter.
 */
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces
{
    internal interface ITelerikAppointmentToEventDatasetAdapterFactory
    {
        TelerikToEventDatasetAdapter CreateAdapter(CalendarAppointment appointment);
    }
}
