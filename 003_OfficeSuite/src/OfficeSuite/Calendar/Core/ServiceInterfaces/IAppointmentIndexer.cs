/*
 * Indexer contract with async activation and deactivation, a WakeUp call, and an EventIndexed
 * notification.
 */
using OfficeSuite.Calendar.Core.EventArguments;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface IAppointmentIndexer
{
    event EventHandler<CalendarEventIndexedEventArgs>? EventIndexed;
    Task ActivateAsync();
    Task DeactivateAsync();
    void WakeUp();
}
