/*
 * Serves calendar sync requests by forwarding them to the calendar command executor. Every other
 * command comes from CommandsServiceBase, which receives the same executor.
 */
using System.Threading.Tasks;

using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Services;

namespace OfficeSuite.Calendar.Core.Services;

public class CalendarCommandsService : CommandsServiceBase, ICalendarCommandsService
{
    /// <summary>
    /// This typed reference is kept so the calendar-specific sync overloads can be called directly.
    /// </summary>
    private readonly ICalendarCommandsExecutor calendarCommandsExecutor;

    public CalendarCommandsService(ICalendarCommandsExecutor calendarCommandsExecutor)
        : base(calendarCommandsExecutor)
    {
        this.calendarCommandsExecutor = calendarCommandsExecutor;
    }

    /// <summary>
    /// The executor already catches cancellation for this call. Catching it here as well keeps any
    /// cancellation raised on the way from reaching the caller.
    /// </summary>
    public async Task SyncClientToServerAsync(ExecutionPriority executionPriority, System.Threading.CancellationToken cancellationToken = default)
    {
        try
        {
            await calendarCommandsExecutor.SyncClientToServerAsync(executionPriority, cancellationToken);
        }
        catch (System.OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }

    public async Task SyncServerToClientAsync(ExecutionPriority executionPriority, System.Threading.CancellationToken cancellationToken = default)
    {
        try
        {
            // Runs the folder-tree sync followed by the per-folder syncs described in the
            // executor.
            await calendarCommandsExecutor.SyncServerToClientAsync(executionPriority, cancellationToken);
        }
        catch (System.OperationCanceledException)
        {
            // Do not treat a cancelled operation as an exception.
        }
    }
}
