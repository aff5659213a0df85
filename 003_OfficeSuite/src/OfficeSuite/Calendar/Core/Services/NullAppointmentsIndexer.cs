/*
 * Implements IAppointmentIndexer with no behavior: activation and deactivation complete at once,
 * WakeUp does nothing, and EventIndexed is never raised.
 */
namespace OfficeSuite.Calendar.Core.Services;

using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;

internal class NullAppointmentsIndexer : IAppointmentIndexer
{
    public event EventHandler<CalendarEventIndexedEventArgs>? EventIndexed;

    public Task ActivateAsync() => Task.CompletedTask;
    public Task DeactivateAsync() => Task.CompletedTask;
    public void WakeUp() { }
}
