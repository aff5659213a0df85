/*
 * Implements that contract by building a new TelerikToEventDatasetAdapter on every call, pairing
 * the given appointment with the logger supplied once at construction.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class TelerikAppointmentToEventDatasetAdapterFactory : ITelerikAppointmentToEventDatasetAdapterFactory
    {
        private readonly ILogger logger;

        public TelerikAppointmentToEventDatasetAdapterFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public TelerikToEventDatasetAdapter CreateAdapter(CalendarAppointment appointment)
        {
            // Nothing is cached, so two calls with the same appointment yield two separate
            // adapters.
            return new TelerikToEventDatasetAdapter(appointment, logger);
        }
    }
}
